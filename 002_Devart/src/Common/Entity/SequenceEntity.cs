/*
 * Models a sequence as a named string list with an enabled flag and a text value, built through
 * Create.
 */
namespace Devart.Common.Entity
{
    using System;
    
    internal class SequenceEntity : StringListBase
    {
        protected SequenceEntity()
            : base()
        {
        }
        
        #region Factory constructor
        
        [System.Obsolete("Do not use this constructor explicitly. Use DbObjectFactory for creating an instance of this class.")]
        public static SequenceEntity Create()
        {
            return new SequenceEntity();
        }

        #endregion
        #region Properties
        
        /// <summary>
        /// Defaults to false, so a new sequence reads as disabled until SetEnabled(true) is called;
        /// text likewise starts null.
        /// </summary>
        private bool enabled;

        public bool GetEnabled()
        {
            return enabled;
        }

        public void SetEnabled(bool value)
        {
            enabled = value;
        }
        
        private string text;

        public string GetText()
        {
            return text;
        }

        public void SetText(string value)
        {
            text = value;
        }
        #endregion
    }
}
