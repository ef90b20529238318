/*
 * Action node of kind LabelNode that holds one label string, read and written through the Label()
 * and Label(string) method pair, and passes itself to a SchemaVisitor through VisitMoveTable.
 */
using System;

namespace Devart.Common.Entity
{
	internal partial class LabelNode : ColumnBase
	{
		#region Constructors

		[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
		public static LabelNode Create()
		{
			return new LabelNode();
		}

		/// <summary>
		/// Fixes the kind once and hands it to ColumnBase.
		/// </summary>
		protected LabelNode()
			: base(ActionKind.LabelNode)
		{ 
		}

		#endregion Constructors

		#region Properties

		public string Label()
		{
			return label;
		}

		public void Label(string __paramValue)
		{
			label = __paramValue;
		}

		#endregion Properties

		#region Overrides

		public override void Execute(SchemaVisitor __paramVisitor)
		{
			__paramVisitor.VisitMoveTable(this);
		}

		#endregion Overrides
	}
}
