/*
 * Holds a data type string and an expression string for a schema action. The kind goes straight to
 * SchemaAction, and both strings start null and are stored and returned without checks.
 */
namespace Devart.Common.Entity
{
    using System.Data.Common;
    using System.Transactions;
    
    internal abstract class ColumnBase : SchemaAction
    {
        protected ColumnBase(ActionKind kind) : base(kind)
        {
        }
        
        #region Properties
        
        private string dataType;

        public string GetDataType()
        {
            return dataType;
        }

        public void SetDataType(string value)
        {
            dataType = value;
        }
        
        private string expression;

        public string GetExpression()
        {
            return expression;
        }

        public void SetExpression(string value)
        {
            expression = value;
        }
        #endregion
    }
}
