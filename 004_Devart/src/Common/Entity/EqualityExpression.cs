/*
 * Two-operand comparison node whose kind is given at construction and can later be switched in
 * place between Equals and NotEquals, without rebuilding the node.
 */
namespace Devart.Common.Entity
{
	using System;

	internal class EqualityExpression : BinaryExpression
	{
		public EqualityExpression(DbExpressionKind kind, ExpressionNode left, ExpressionNode right) : base(kind, left, right)
		{
		}

		/// <summary>
		/// OrToInConverter collects only nodes of kind Equals, so switching the kind changes
		/// whether this node can be merged into an IN list.
		/// </summary>
		public void ChangeToEquals()
		{
			this.SetExpressionKind(DbExpressionKind.Equals);
		}

		public void ChangeToNotEquals()
		{
			this.SetExpressionKind(DbExpressionKind.NotEquals);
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
