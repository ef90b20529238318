/*
 * Abstract root of the expression tree. Every node carries an ExpressionKind2 tag set by its
 * constructor, and each node must implement three double-dispatch hooks: one for void visitors,
 * one for result visitors and one for rewriters. IsKind and IsAnyKind let callers test the tag
 * instead of the runtime type.
 */
namespace Devart.Common.Entity
{
    internal abstract class DbExpression2
    {
        private ExpressionKind2 expressionKind;

        public abstract void Visit(VoidExpressionVisitor visitor);

        public abstract TResultType Accept<TResultType>(ResultExpressionVisitor<TResultType> visitor);

        public abstract DbExpression2 Rewrite(ExpressionRewriter rewriter);

        public DbExpression2(ExpressionKind2 kind)
        {
            ExpressionKind = kind;
        }

        /// <summary>
        /// Gets the node type of this expression.
        /// </summary>
        public ExpressionKind2 ExpressionKind
        {
            get
            {
                return expressionKind;
            }

            private set
            {
                expressionKind = value;
            }
        }

        /// <summary>
        /// Lets subclasses change the tag after construction, because the property setter is
        /// private.
        /// </summary>
        protected void SetExpressionKind(ExpressionKind2 kind)
        {
            ExpressionKind = kind;
        }

        public bool IsKind(ExpressionKind2 kind)
        {
            return ExpressionKind == kind;
        }

        /// <summary>
        /// Stops at the first matching kind; an empty argument list returns false.
        /// </summary>
        public bool IsAnyKind(params ExpressionKind2[] kinds)
        {
            foreach (ExpressionKind2 kind in kinds)
            {
                if (ExpressionKind == kind)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Delegates to ExpressionExtensions.AsSelect, passing this node.
        /// </summary>
        public ColumnMapping ToSql()
        {
            return ExpressionExtensions.AsSelect(this);
        }
    }
}
