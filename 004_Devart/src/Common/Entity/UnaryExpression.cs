/*
 * Base for single-operand expression nodes. The operand can be replaced after construction, which
 * SplitLargeCollections uses to swap an oversized collection for an OR chain.
 */
namespace Devart.Common.Entity
{
	internal abstract class UnaryExpression : ExpressionNode
	{
		private ExpressionNode operand;

		public UnaryExpression(DbExpressionKind kind, ExpressionNode operand) : base(kind)
		{
			this.SetOperand(operand);
		}

		public ExpressionNode GetOperand()
		{
			return this.operand;
		}

		public void SetOperand(ExpressionNode value)
		{
			this.operand = value;
		}

		public override void Accept(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override T Accept<T>(ExpressionVisitor<T> visitor)
		{
			return visitor.Visit(this);
		}
	}
}
