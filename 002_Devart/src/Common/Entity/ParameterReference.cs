/*
 * A value node for a query parameter, built with the Parameter kind. Constructors not given a type
 * or flags fill in PrimitiveKind.Unknown and ValueNodeBase.DefaultFlags. Unlike its base, it
 * dispatches to visitor and rewriter overloads that take ParameterReference.
 */
namespace Devart.Common.Entity
{
	internal class ParameterReference : ValueNodeBase
	{
		public ParameterReference()
			: this(PrimitiveKind.Unknown, ValueNodeBase.DefaultFlags)
		{
		}
		public ParameterReference(PrimitiveKind valueType)
			: this(valueType, ValueNodeBase.DefaultFlags)
		{
		}
		public ParameterReference(PrimitiveKind valueType, int flags)
			: base(ExpressionKind2.Parameter, valueType, flags)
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
			return rewriter.Rewrite(this);
		}
	}
}
