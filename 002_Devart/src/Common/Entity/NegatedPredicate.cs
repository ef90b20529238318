/*
 * Action node of kind NegatedPredicate, derived from ViewBase, holding a single negation flag that
 * is written with IsNegated(bool) and read with IsNegated(); Execute passes it to the visitor's
 * VisitDropSequence.
 */
using System;

namespace Devart.Common.Entity
{
	internal partial class NegatedPredicate : ViewBase
	{
		#region Constructors

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static NegatedPredicate Create()
		{
			return new NegatedPredicate();
		}

		protected NegatedPredicate()
			: base(ActionKind.NegatedPredicate)
		{
		}

		#endregion Constructors

		#region Properties

		public bool IsNegated()
		{
			return isNegated;
		}

		/// <summary>
		/// The flag is stored as given; nothing in this class reacts to a change.
		/// </summary>
		public void IsNegated(bool __paramValue)
		{
			isNegated = __paramValue;
		}

		#endregion Properties

		#region Overrides

		public override void Execute(SchemaVisitor __paramVisitor)
		{
			__paramVisitor.VisitDropSequence(this);
		}

		#endregion Overrides
	}
}
