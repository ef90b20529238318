/*
 * Adds an identifier string to EntityBase and stores it as given, including null or empty values.
 */
namespace Devart.Common.Entity
{
    internal abstract class NamedBase : EntityBase
    {
        public NamedBase()
            : base()
        {
        }
        
        #region Properties
        
        private string identifier;

        public string GetIdentifier()
        {
            return identifier;
        }

        public void SetIdentifier(string value)
        {
            identifier = value;
        }
        
        #endregion
    }
}
