/*
 * Action node of kind Wildcard, derived from ViewBase, with no state of its own; Execute passes it
 * to the visitor's VisitColumnName.
 */
using System;

namespace Devart.Common.Entity
{
	internal class Wildcard : ViewBase
	{
		#region Constructors

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static Wildcard Create()
		{
			return new Wildcard();
		}

		protected Wildcard()
			: base(ActionKind.Wildcard)
		{
		}

		#endregion Constructors

		#region Overrides

		public override void Execute(SchemaVisitor __paramVisitor)
		{
			__paramVisitor.VisitColumnName(this);
		}

		#endregion Overrides
	}
}
