/*
 * Schema action node of kind AliasNode that holds one alias string and, in Execute, passes itself
 * to a SchemaVisitor through VisitResetTable.
 */
using System;

namespace Devart.Common.Entity
{
	internal partial class AliasNode : ColumnBase
	{
		#region Constructors

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static AliasNode Create()
		{
			return new AliasNode();
		}

		protected AliasNode()
			: base(ActionKind.AliasNode)
		{
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Alias() and Alias(string) serve as the getter and setter of the alias field.
		/// </summary>
		public string Alias()
		{
			return alias;
		}

		public void Alias(string __paramValue)
		{
			alias = __paramValue;
		}

		#endregion Properties

		#region Overrides

		/// <summary>
		/// Double dispatch: the visitor gets this exact node, so it can read its alias.
		/// </summary>
		public override void Execute(SchemaVisitor __paramVisitor)
		{
			__paramVisitor.VisitResetTable(this);
		}

		#endregion Overrides
	}
}
