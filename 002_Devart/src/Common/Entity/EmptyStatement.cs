/*
 * Action node of kind EmptyStatement with no state of its own; Execute only passes it to the
 * visitor's VisitRenameTable.
 */
using System;

namespace Devart.Common.Entity
{
	internal class EmptyStatement : ColumnBase
	{
		#region Constructors

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static EmptyStatement Create()
		{
			return new EmptyStatement();
		}

		/// <summary>
		/// Protected, so instances come from Create or from derived types.
		/// </summary>
		protected EmptyStatement()
			: base(ActionKind.EmptyStatement)
		{
		}

		#endregion Constructors

		#region Overrides

		public override void Execute(SchemaVisitor __paramVisitor)
		{
			__paramVisitor.VisitRenameTable(this);
		}

		#endregion Overrides
	}
}
