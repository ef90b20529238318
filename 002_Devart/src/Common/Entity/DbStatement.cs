/*
 * Command definition that wraps one expression tree together with the parameter list it uses, and
 * reports ResultSet as its return mode. The expression can be swapped after construction, while
 * the parameter list reference is fixed but its contents can change.
 */
namespace Devart.Common.Entity
{
    internal class DbStatement : CommandDefinition
    {
        private DbExpression2 expression;
        private System.Collections.Generic.List<DbParameter2> parameters;
        /// <summary>
        /// The constructor does not set this, so it stays 0 until Limit is assigned.
        /// </summary>
        private int limit;

        public DbStatement(DbExpression2 expression, System.Collections.Generic.List<DbParameter2> parameters)
        {
            this.Expression = expression;
            this.Parameters = parameters;
        }

        public DbExpression2 Expression
        {
            get
            {
                return this.expression;
            }

            set
            {
                this.expression = value;
            }
        }

        public System.Collections.Generic.List<DbParameter2> Parameters
        {
            get
            {
                return this.parameters;
            }

            private set
            {
                this.parameters = value;
            }
        }

        /// <summary>
        /// Constant, whatever the expression or parameters are.
        /// </summary>
        public override ReturnMode Kind
        {
            get
            {
                return ReturnMode.ResultSet;
            }
        }

        public int Limit
        {
            get
            {
                return this.limit;
            }

            set
            {
                this.limit = value;
            }
        }
    }
}
