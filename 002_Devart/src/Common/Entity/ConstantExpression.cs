namespace Devart.Common.Entity
{
    using System;

    /// <summary>
    /// Literal value with its value type and flags (DbConstantExpression).
    /// </summary>
    internal class ConstantExpression : ValueNodeBase
    {
        public ConstantExpression(object value, PrimitiveKind valueType)
            : this(value, valueType, ValueNodeBase.DefaultFlags)
        {
        }

        public ConstantExpression(object value, PrimitiveKind valueType, int flags)
            : base(ExpressionKind2.Constant, valueType, flags)
        {
            Value = value;
        }

        /// <summary>
        /// The CLR type of the model value; null when it is not known.
        /// </summary>
        public Type ClrType { get; set; }

        public object Value { get; set; }

        public object GetValue()
        {
            return Value;
        }

        public static ConstantExpression Create(object value, PrimitiveKind valueType, int flags, Type clrType)
        {
            ConstantExpression result = new ConstantExpression(value, valueType, flags);
            result.ClrType = clrType;
            return result;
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
