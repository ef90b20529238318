/*
 * Extends IStatusBar with open, close and clear control, an open flag, a title, a font style and a
 * text color, plus page-changed subscription through LinkClickedEventHandler.
 */
using System.Drawing;

namespace VelneNo.Editor
{
	internal interface IRecordView : IStatusBar
	{
		void CopyFrom(IRecordView source);

		void SetTitle(string title);

		void Open();

		void Close();

		void Clear();

		bool get_IsOpen();

		void set_IsOpen(bool value);

		void set_FontStyle(FontStyle value);

		void set_TextColor(Color value);

		Color get_TextColor();

		FontStyle get_FontStyle();

		void AddPageChanged(LinkClickedEventHandler handler);

		void RemovePageChanged(LinkClickedEventHandler handler);
	}
}
