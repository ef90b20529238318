namespace Devart.Common.Entity
{
    /// <summary>
    /// CAST of an operand to a primitive type (DbCastExpression); the target type is the node's
    /// value type and flags.
    /// </summary>
    internal class CastExpression2 : ValueNodeBase
    {
        public CastExpression2(DbExpression2 operand, PrimitiveKind valueType, int flags)
            : base(ExpressionKind2.Cast, valueType, flags)
        {
            Operand = operand;
        }

        public DbExpression2 Operand { get; set; }

        public DbExpression2 GetArgument()
        {
            return Operand;
        }

        public DbExpression2 CastArgument
        {
            get { return Operand; }
        }

        /// <summary>
        /// True when the operand is a single value rather than a row or collection.
        /// </summary>
        public bool IsUnary
        {
            get { return Operand is ValueNodeBase; }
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
