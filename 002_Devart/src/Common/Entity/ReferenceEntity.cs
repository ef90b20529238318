/*
 * A named entity with a target string, built through Create because the constructor is protected.
 * It inherits identifier and label from NamedBase and EntityBase, and the target starts null and
 * is stored without checks.
 */
namespace Devart.Common.Entity
{
    using System;

    internal class ReferenceEntity : NamedBase
    {
        protected ReferenceEntity()
            : base()
        {
        }
        
        #region Factory constructor
        
        [System.Obsolete("Do not use this constructor explicitly. Use DbObjectFactory for creating an instance of this class.")]
        public static ReferenceEntity Create()
        {
            return new ReferenceEntity();
        }

        #endregion

        #region Properties

        private string target;

        public string GetTarget()
        {
            return target;
        }

        public void SetTarget(string value)
        {
            target = value;
        }
        #endregion
    }
}
