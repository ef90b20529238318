/*
 * Base for expression nodes that carry a primitive type kind and a size. The PrimitiveTypeKind and
 * DatabaseSpecificType properties are views over those two fields, so a write through either name
 * changes the same value.
 */
namespace Devart.Common.Entity
{
	internal abstract class TypedValueExpression : ExpressionNode, TypedExpression
	{
		/// <summary>
		/// Static and not readonly, so changing it alters the size given to every
		/// ConstantExpression created afterwards without an explicit size.
		/// </summary>
		internal static int DefaultSize;

		private PrimitiveTypeKind typeKind;

		private int size;

		public TypedValueExpression(DbExpressionKind kind, PrimitiveTypeKind typeKind, int size) : base(kind)
		{
			this.SetTypeKind(typeKind);
			this.SetSize(size);
		}

		public PrimitiveTypeKind GetTypeKind()
		{
			return this.typeKind;
		}

		public PrimitiveTypeKind PrimitiveTypeKind
		{
			get { return this.GetTypeKind(); }
			set { this.SetTypeKind(value); }
		}

		public void SetTypeKind(PrimitiveTypeKind value)
		{
			this.typeKind = value;
		}

		public int GetSize()
		{
			return this.size;
		}

		public int DatabaseSpecificType
		{
			get { return this.GetSize(); }
			set { this.SetSize(value); }
		}

		public void SetSize(int value)
		{
			this.size = value;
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
