/*
 * Root of the expression tree. Each node carries a kind and offers three Accept overloads, so
 * void, value-returning and node-returning visitors can dispatch on its concrete type.
 */
namespace Devart.Common.Entity
{
	internal abstract class ExpressionNode
	{
		private DbExpressionKind expressionKind;

		public ExpressionNode(DbExpressionKind kind)
		{
			this.ExpressionKind = kind;
		}

		public DbExpressionKind ExpressionKind
		{
			get
			{
				return this.expressionKind;
			}
			private set
			{
				this.expressionKind = value;
			}
		}

		/// <summary>
		/// The kind setter is private, so a subclass can change an existing node's kind only
		/// through this method.
		/// </summary>
		protected void SetExpressionKind(DbExpressionKind kind)
		{
			this.ExpressionKind = kind;
		}

		public abstract void Accept(VoidExpressionVisitor visitor);

		public abstract T Accept<T>(ExpressionVisitor<T> visitor);

		public abstract ExpressionNode Accept(DbExpressionVisitor2 visitor);

		public bool IsKind(DbExpressionKind kind)
		{
			return this.ExpressionKind == kind;
		}

		/// <summary>
		/// An empty kinds array yields false.
		/// </summary>
		public bool IsAnyKind(params DbExpressionKind[] kinds)
		{
			foreach (DbExpressionKind kind in kinds)
			{
				if (this.ExpressionKind == kind)
				{
					return true;
				}
			}
			return false;
		}

		public TypedExpression GetTypeUsage()
		{
			return DbExpressionExtensions.AsResultExpression(this);
		}
	}
}
