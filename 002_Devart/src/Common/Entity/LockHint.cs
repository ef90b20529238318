/*
 * Action node of kind LockHint, derived from ConstraintBase, that carries a hint text and a
 * for-update flag through getter/setter method pairs and passes itself to the visitor's
 * VisitIdentifier.
 */
using System;

namespace Devart.Common.Entity
{
	internal partial class LockHint : ConstraintBase
	{
		#region Constructors

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static LockHint Create()
		{
			return new LockHint();
		}

		protected LockHint()
			: base(ActionKind.LockHint)
		{
		}

		#endregion Constructors

		#region Overrides

		public override void Execute(SchemaVisitor __paramVisitor)
		{
			__paramVisitor.VisitIdentifier(this);
		}

		#endregion Overrides

		#region Properties

		public bool IsForUpdate()
		{
			return isForUpdate;
		}

		public void IsForUpdate(bool __paramValue)
		{
			isForUpdate = __paramValue;
		}

		/// <summary>
		/// The text is returned exactly as last stored; neither accessor checks or changes it.
		/// </summary>
		public string HintText()
		{
			return hintText;
		}

		public void HintText(string __paramValue)
		{
			hintText = __paramValue;
		}

		#endregion Properties
	}
}
