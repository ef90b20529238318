/*
 * Action node of kind LimitClause, derived from ViewBase, with no fields of its own; Execute
 * passes it to the visitor's VisitDropTrigger.
 */
using System;

namespace Devart.Common.Entity
{
	internal class LimitClause : ViewBase
	{
		#region Constructors

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static LimitClause Create()
		{
			return new LimitClause();
		}

		protected LimitClause()
			: base(ActionKind.LimitClause)
		{
		}

		#endregion Constructors

		#region Overrides

		public override void Execute(SchemaVisitor __paramVisitor)
		{
			__paramVisitor.VisitDropTrigger(this);
		}

		#endregion Overrides
	}
}
