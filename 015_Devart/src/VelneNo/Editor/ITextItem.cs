using VelneNo.Common;

namespace VelneNo.Editor
{
	/// <summary>
	/// Editable item with text, tooltip and caption strings.
	/// </summary>
	internal interface ITextItem : IEditableItem, EditorPanel
	{
		string get_Text();

		void set_Text(string value);

		string get_ToolTip();

		void set_ToolTip(string value);

		string get_Caption();

		void set_Caption(string value);
	}
}
