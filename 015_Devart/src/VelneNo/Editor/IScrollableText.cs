/*
 * Scrollable text contract covering scrolling to the start, the end or the caret, the
 * RichTextBoxScrollBars choice, line, column and selection start, and the horizontal and vertical
 * ScrollBar controls. Undo and redo history are exposed as IRowList lists beside CanUndo and
 * CanRedo. Text, selection and scroll changes are subscribed through Add and Remove method pairs.
 */
using System;
using System.Windows.Forms;

namespace VelneNo.Editor
{
	internal interface IScrollableText
	{
		void CopyFrom(IScrollableText source);

		void ScrollToStart();

		void ScrollToEnd();

		void ScrollToCaret();

		RichTextBoxScrollBars get_ScrollBars();

		void set_ScrollBars(RichTextBoxScrollBars value);

		int get_Line();

		void set_Line(int value);

		int get_Column();

		void set_Column(int value);

		int get_SelectionStart();

		void set_SelectionStart(int value);

		ScrollBar get_HorizontalBar();

		ScrollBar get_VerticalBar();

		bool get_IsMultiline();

		bool get_IsWordWrap();

		IRowList get_Undo();

		IRowList get_Redo();

		SelectionFlags get_Alignment();

		void set_Alignment(SelectionFlags value);

		bool get_CanUndo();

		bool get_CanRedo();

		void AddTextChanged(EventHandler handler);

		void RemoveTextChanged(EventHandler handler);

		void AddSelectionChanged(EventHandler handler);

		void RemoveSelectionChanged(EventHandler handler);

		void AddScrolled(EventHandler handler);

		void RemoveScrolled(EventHandler handler);
	}
}
