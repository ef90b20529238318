/*
 * An expression-tree node with a left operand, a right operand and a negation flag, built with the
 * Binary kind. Visitors and rewriters reach it by double dispatch through Visit, Accept and
 * Rewrite.
 */
namespace Devart.Common.Entity
{
	internal class BinaryExpression : DbExpression2
	{
		private DbExpression2 left;
		private DbExpression2 right;
		private bool isNegated;
		public BinaryExpression(DbExpression2 left, DbExpression2 right, bool isNegated)
			: base(ExpressionKind2.Binary)
		{
			// The operands are not checked, so a null left or right is stored as given.
			this.SetLeft(left);
			this.SetRight(right);
			this.SetIsNegated(isNegated);
		}
		public DbExpression2 GetLeft()
		{
			return this.left;
		}
		public void SetLeft(DbExpression2 value)
		{
			this.left = value;
		}
		public DbExpression2 GetRight()
		{
			return this.right;
		}
		public void SetRight(DbExpression2 value)
		{
			this.right = value;
		}
		public bool GetIsNegated()
		{
			return this.isNegated;
		}
		public void SetIsNegated(bool value)
		{
			this.isNegated = value;
		}
		public override void Visit(VoidExpressionVisitor visitor)
		{
			// Passing this as BinaryExpression selects the visitor's BinaryExpression overload, so
			// visitors tell node types apart without casts.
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
