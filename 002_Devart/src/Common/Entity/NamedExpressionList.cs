/*
 * Base for an expression list that can carry an alias, which stays null until SetAlias is called.
 */
namespace Devart.Common.Entity
{
    using System.Collections.Generic;

    internal abstract class NamedExpressionList
    {
        private IList<DbExpression2> expressions;
        private string alias;

        /// <summary>
        /// The constructor accepts only a List, while SetExpressions later accepts any IList.
        /// </summary>
        internal NamedExpressionList(List<DbExpression2> expressions)
        {
            this.SetExpressions(expressions);
        }

        public IList<DbExpression2> GetExpressions()
        {
            return this.expressions;
        }

        public void SetExpressions(IList<DbExpression2> value)
        {
            this.expressions = value;
        }

        public string GetAlias()
        {
            return this.alias;
        }

        public void SetAlias(string value)
        {
            this.alias = value;
        }
    }
}
