/*
 * Grid state: a read-only check, row and column moves that report success, refresh, dirty and
 * locked flags, and zoom.
 */
namespace VelneNo.Editor
{
	internal interface IGridState
	{
		bool IsReadOnly();

		bool TryMoveTo(int row, int column);

		int GetRowCount();

		void Refresh();

		void Reset2();

		bool get_IsDirty();

		void set_IsDirty(bool value);

		bool get_IsLocked();

		void set_IsLocked(bool value);

		int get_Zoom();
	}
}
