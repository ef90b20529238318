/*
 * Abstract base for two-operand expression nodes. It keeps a left and a right child, and both can
 * be replaced after construction, so tree rewrites can swap an operand in place.
 */
namespace Devart.Common.Entity
{
	internal abstract class BinaryExpression : ExpressionNode
	{
		private ExpressionNode left;

		private ExpressionNode right;

		public BinaryExpression(DbExpressionKind kind, ExpressionNode left, ExpressionNode right) : base(kind)
		{
			this.SetLeft(left);
			this.SetRight(right);
		}

		public ExpressionNode GetLeft()
		{
			return this.left;
		}

		public void SetLeft(ExpressionNode value)
		{
			this.left = value;
		}

		public ExpressionNode GetRight()
		{
			return this.right;
		}

		public void SetRight(ExpressionNode value)
		{
			this.right = value;
		}

		/// <summary>
		/// Overload resolution uses the static type of this, so each subclass overrides Accept to
		/// reach its own Visit overload.
		/// </summary>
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
