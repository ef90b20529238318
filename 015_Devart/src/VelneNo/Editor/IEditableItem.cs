/*
 * Contract for an editable item built on EditorPanel. It covers an edit lifecycle through
 * BeginEdit, IsEditing and EndEdit, along with selection, locking and deletion. Placement comes
 * through a size and through location, anchor and offset Points. It exposes an owning
 * ISyntaxCollection, a parent Control, an ImageList, visibility, enablement and DisplayFlags
 * alignment. Several handler kinds attach through Add and Remove method pairs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	internal interface IEditableItem : EditorPanel
	{
		void BeginEdit();

		void SetSize(int width, int height);

		void MoveTo(Point position);

		void set_Selected(bool value);

		void set_Locked(bool value);

		bool IsEditing();

		void EndEdit();

		void Select();

		void Deselect();

		void Delete();

		ISyntaxCollection get_Owner();

		void set_Owner(ISyntaxCollection value);

		bool get_Visible();

		void set_Visible(bool value);

		bool get_Enabled();

		void set_Enabled(bool value);

		ImageList get_Icons();

		void set_Icons(ImageList value);

		DisplayFlags get_Alignment();

		void set_Alignment(DisplayFlags value);

		Control get_Parent();

		void set_Parent(Control value);

		Point get_Location();

		void set_Location(Point value);

		Point get_Anchor();

		void set_Anchor(Point value);

		Point get_Offset();

		void set_Offset(Point value);

		void AddEventRelay(VelneNo.Syntax.NodeExpandingEventHandler handler);

		void RemoveEventRelay(VelneNo.Syntax.NodeExpandingEventHandler handler);

		void AddTextLookup(NodeEventHandler2 handler);

		void RemoveTextLookup(NodeEventHandler2 handler);

		/// <summary>
		/// A standard EventHandler event, unlike the explicit Add and Remove method pairs around
		/// it.
		/// </summary>
		event EventHandler Disposed;

		void AddEditorEvent(EditorEventHandler handler);

		void RemoveEditorEvent(EditorEventHandler handler);
	}
}
