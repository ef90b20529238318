/*
 * Editable item carrying text, tooltip and caption strings.
 */
using VelneNo.Common;

namespace VelneNo.Editor
{
	internal interface ITextItem : IEditableItem, EditorPanel
	{
		string Text { get; set; }

		string ToolTip { get; set; }

		string Caption { get; set; }
	}
}
