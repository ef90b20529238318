/*
 * Abstract base for expression nodes that carry a value. It stores a primitive kind and an integer
 * flags word and exposes both through ColumnMapping. There, PrimitiveTypeKind reads the kind, and
 * DatabaseSpecificType reads and writes the same flags field. Its Visit and Accept pass the node
 * as a plain DbExpression2.
 */
namespace Devart.Common.Entity
{
	internal abstract class ValueNodeBase : DbExpression2, ColumnMapping
	{
		/// <summary>
		/// Static and not initialized here, so it starts at 0.
		/// </summary>
		internal static int DefaultFlags;
		private PrimitiveKind valueType;
		private int flags;
		public ValueNodeBase(ExpressionKind2 kind, PrimitiveKind valueType, int flags)
			: base(kind)
		{
			this.SetValueType(valueType);
			this.SetFlags(flags);
		}
		public PrimitiveKind GetValueType()
		{
			return this.valueType;
		}
		PrimitiveKind ColumnMapping.PrimitiveTypeKind
		{
			get { return this.GetValueType(); }
		}
		public void SetValueType(PrimitiveKind value)
		{
			this.valueType = value;
		}
		public int GetFlags()
		{
			return this.flags;
		}
		int ColumnMapping.DatabaseSpecificType
		{
			get { return this.GetFlags(); }
			// Writing through the interface changes the same field that GetFlags returns.
			set { this.SetFlags(value); }
		}
		public void SetFlags(int value)
		{
			this.flags = value;
		}
		public override void Visit(VoidExpressionVisitor visitor)
		{
			visitor.Visit((DbExpression2)this);
		}
		public override TResultType Accept<TResultType>(ResultExpressionVisitor<TResultType> visitor)
		{
			return visitor.Visit((DbExpression2)this);
		}
	}
}
