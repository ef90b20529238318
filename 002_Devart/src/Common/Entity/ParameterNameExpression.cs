/*
 * Leaf expression of the ParameterName kind that carries only a parameter name string and has no
 * child nodes. Visitors and rewriters receive it through their ParameterNameExpression overloads.
 */
namespace Devart.Common.Entity
{
    internal class ParameterNameExpression : DbExpression2
    {
        private string parameterName;

        public ParameterNameExpression(string parameterName) : base(global::Devart.Common.Entity.ExpressionKind2.ParameterName)
        {
            this.ParameterName = parameterName;
        }

        /// <summary>
        /// The name is kept exactly as passed, with no trimming or validation, and it can be
        /// replaced later through the setter.
        /// </summary>
        public string ParameterName
        {
            get
            {
                return this.parameterName;
            }
            set
            {
                this.parameterName = value;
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
