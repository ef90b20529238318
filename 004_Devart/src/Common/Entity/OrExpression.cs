/*
 * Binary node fixed to kind Or. OrToInConverter collapses trees of these into IN lists, and builds
 * left-deep chains of them when it splits large collections.
 */
namespace Devart.Common.Entity
{
	internal class OrExpression : BinaryExpression
	{
		public OrExpression(ExpressionNode left, ExpressionNode right) : base(DbExpressionKind.Or, left, right)
		{
		}

		public override void Accept(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override T Accept<T>(ExpressionVisitor<T> visitor)
		{
			return visitor.Visit(this);
		}

		public override ExpressionNode Accept(DbExpressionVisitor2 visitor)
		{
			return visitor.Visit(this);
		}
	}
}
