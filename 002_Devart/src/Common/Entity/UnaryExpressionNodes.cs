/*
 * Defines two command-tree node types that add no state and pass their kind and operand to
 * UnaryExpressionBase. Each override hands the node back to the given visitor or rewriter, so the
 * call is resolved for the concrete node type.
 */
namespace Devart.Common.Entity
{
    using Devart.Data;

    /// <summary>
    /// Represents a unary expression in the command tree.
    /// </summary>
    internal class ColumnNode : UnaryExpressionBase
    {
        public ColumnNode(ExpressionKind2 kind, DbExpression2 operand)
            : base(kind, operand)
        {
        }

        public override void Visit(VoidExpressionVisitor visitor)
        {
            // Overload resolution uses the static type ColumnNode at compile time, so each
            // subclass must repeat this override.
            visitor.Visit(this);   
        }

        public override TResultType Accept<TResultType>(ResultExpressionVisitor<TResultType> visitor)
        {
            return visitor.Visit(this);
        }

        public override DbExpression2 Rewrite(ExpressionRewriter rewriter)
        {
            // The node may be replaced by whatever expression the rewriter returns.
            return rewriter.Rewrite(this);
        }
    }

    /// <summary>
    /// Represents a unary expression in the command tree.
    /// </summary>
    internal class FilterNode : UnaryExpressionBase
    {
        public FilterNode(ExpressionKind2 kind, DbExpression2 operand)
            : base(kind, operand)
        {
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
            // The caller should keep the returned expression, since it may not be this node.
            return rewriter.Rewrite(this);
        }
    }
}
