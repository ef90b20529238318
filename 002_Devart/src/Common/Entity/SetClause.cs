/*
 * Pairs a property binding with the value expression to assign to it, as a node of kind Set that
 * dispatches to visitors and rewriters with its own type.
 */
namespace Devart.Common.Entity
{
    using System.Runtime.CompilerServices;

    internal class SetClause : DbExpression2
    {
        private VariableBinding property;
        private DbExpression2 value;

        /// <summary>
        /// Both parts can be replaced after construction through SetProperty and SetValue; neither
        /// is checked for null here.
        /// </summary>
        public SetClause(VariableBinding property, DbExpression2 value)
          : base(ExpressionKind2.Set)
        {
            this.SetProperty(property);
            this.SetValue(value);
        }

        public VariableBinding GetProperty()
        {
            return this.property;
        }

        public void SetProperty(VariableBinding value)
        {
            this.property = value;
        }

        public DbExpression2 GetValue()
        {
            return this.value;
        }

        public void SetValue(DbExpression2 value)
        {
            this.value = value;
        }

        public override void Visit(VoidExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override TResultType Accept<TResultType>(ResultExpressionVisitor<TResultType> visitor)
        {
            return visitor.Visit(this);
        }

        public override DbExpression2 Rewrite(ExpressionRewriter rewriter)
        {
            return rewriter.Rewrite(this);
        }
    }
}
