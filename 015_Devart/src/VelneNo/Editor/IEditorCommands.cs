/*
 * Editor commands for copying and pasting ISyntaxCollection items, optionally at a Point, plus hit
 * testing, line text by index, selection-change subscription and delimiter setup.
 */
using System.Drawing;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	internal interface IEditorCommands
	{
		void CopyItem(ISyntaxCollection item);

		void CopyItemAt(ISyntaxCollection item, Point position);

		void PasteItem(ISyntaxCollection item);

		void PasteItemAt(ISyntaxCollection item, Point position);

		bool HitTest(Point position);

		string GetLineText(int index);

		void AddSelectionChanged(SelectionChangedHandler handler);

		void RemoveSelectionChanged(SelectionChangedHandler handler);

		void SetDelimiters(char[] delimiters);
	}
}
