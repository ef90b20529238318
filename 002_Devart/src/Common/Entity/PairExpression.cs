/*
 * Joins two variable bindings and one expression into a node whose kind is chosen by the caller,
 * so one class serves several kinds of paired expression.
 */
namespace Devart.Common.Entity
{
    internal class PairExpression : DbExpression2
    {
        private VariableBinding first;
        private VariableBinding second;
        private DbExpression2 expression;

        /// <summary>
        /// Unlike BetweenExpression or SetClause, the kind comes from the caller, so a visitor
        /// given a PairExpression has to check its kind to tell the uses apart.
        /// </summary>
        public PairExpression(ExpressionKind2 kind, VariableBinding first, VariableBinding second, DbExpression2 expression)
          : base(kind)
        {
            this.SetFirst(first);
            this.SetSecond(second);
            this.SetExpression(expression);
        }

        public VariableBinding GetFirst()
        {
            return this.first;
        }

        public void SetFirst(VariableBinding value)
        {
            this.first = value;
        }

        public VariableBinding GetSecond()
        {
            return this.second;
        }

        public void SetSecond(VariableBinding value)
        {
            this.second = value;
        }

        public DbExpression2 GetExpression()
        {
            return this.expression;
        }

        /// <summary>
        /// All three parts stay replaceable after construction, so rewriters can change them in
        /// place.
        /// </summary>
        public void SetExpression(DbExpression2 value)
        {
            this.expression = value;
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
