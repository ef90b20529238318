/*
 * Literal expression node holding a value of any type, plus the primitive type kind and size it
 * inherits from TypedValueExpression. The shorter constructors chain to the full one, passing
 * Default as the kind and the shared DefaultSize as the size.
 */
namespace Devart.Common.Entity
{
	using System;

	internal class ConstantExpression : TypedValueExpression
	{
		private object value;

		public ConstantExpression(object value) :this(value, PrimitiveTypeKind.Default, TypedValueExpression.DefaultSize) 
		{
		}

		public ConstantExpression(object value, PrimitiveTypeKind typeKind) :this(value, typeKind, TypedValueExpression.DefaultSize) 
		{
		}

		public ConstantExpression(object value, PrimitiveTypeKind typeKind, int size) : base(DbExpressionKind.Constant, typeKind, size)
		{
			this.Value = value;
		}

		public static ConstantExpression Create(object value, PrimitiveTypeKind typeKind, int size, Type clrType)
		{
			return new ConstantExpression(value, typeKind, size);
		}

		public object Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}

		/// <summary>
		/// Overridden so that visitors receive this node through their ConstantExpression overload
		/// instead of the base one.
		/// </summary>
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
