/*
 * Adds a source string to a schema action. The kind passes unchanged to SchemaAction, and the
 * source is null until SetSource stores a value.
 */
namespace Devart.Common.Entity
{
    using System.Data.Common;
    using System.Transactions;
    
    internal abstract class ViewBase : SchemaAction
    {
        protected ViewBase(ActionKind kind) : base(kind)
        {
        }
        
        #region Properties
        
        private string source;

        public string GetSource()
        {
            return source;
        }

        public void SetSource(string value)
        {
            source = value;
        }
        #endregion
    }
}
