/*
 * Extends the table entity with a reference, a sizing NumericSpec and active and locked flags. Its
 * constructor is public, unlike TableEntity's, so it can be created with new while still running
 * the base setup of empty entries and the registry description default.
 */
namespace Devart.Data.Oracle.Entity
{
	using Devart.Common.Entity;
    
    internal class OracleTableEntity : TableEntity
    {
        public OracleTableEntity()
            : base()
        {
        }
        
        #region Properties
        
        private ReferenceEntity reference;

        public ReferenceEntity GetReference()
        {
            return reference;
        }

        public void SetReference(ReferenceEntity value)
        {
            reference = value;
        }
        
        private NumericSpec sizing;

        public NumericSpec GetSizing()
        {
            return sizing;
        }

        public void SetSizing(NumericSpec value)
        {
            sizing = value;
        }
        
        /// <summary>
        /// Both flags start false and are stored independently.
        /// </summary>
        private bool active;

        public bool GetActive()
        {
            return active;
        }

        public void SetActive(bool value)
        {
            active = value;
        }
        
        private bool locked;

        public bool GetLocked()
        {
            return locked;
        }

        public void SetLocked(bool value)
        {
            locked = value;
        }
        
        #endregion
    }
}
