/*
 * Tab item adding activation, selected state and tab index to an editable item that also
 * implements IRenderHost.
 */
using System.Windows.Forms;
using VelneNo.Common;

namespace VelneNo.Editor
{
	internal interface ITabItem : IEditableItem, EditorPanel, IRenderHost
	{
		void Activate();

		void Deactivate();

		bool get_IsSelected();

		void set_IsSelected(bool value);

		int get_TabIndex();

		void set_TabIndex(int value);
	}
}
