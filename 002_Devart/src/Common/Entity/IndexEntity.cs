/*
 * Represents an index as a named string list with no members of its own. Create builds instances
 * because the constructor is protected.
 */
namespace Devart.Common.Entity
{
    using System;

    internal class IndexEntity : StringListBase
    {
        protected IndexEntity()
            : base()
        {
        }

        #region Factory constructor

        [System.Obsolete("Do not use this constructor explicitly. Use DbObjectFactory for creating an instance of this class.")]
        public static IndexEntity Create()
        {
            return new IndexEntity();
        }
        #endregion
    }
}
