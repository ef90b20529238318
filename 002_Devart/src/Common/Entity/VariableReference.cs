/*
 * Expression node, tagged VariableReference, that names a variable. VariableBinding reads its
 * Name, and the ExpressionRewriterBase rewriters return it unchanged.
 */
namespace Devart.Common.Entity
{
    internal class VariableReference : DbExpression2
    {
        private string name;

        public VariableReference(string name) : base(ExpressionKind2.VariableReference)
        {
            this.Name = name;
        }

        public string Name
        {
            get
            {
                return name;
            }

            // Mutable: a binding that holds this node reports the new name at once, because
            // VariableBinding reads it on each access.
            set
            {
                name = value;
            }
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
