using System;
using System.Windows.Forms;
using VelneNo.Common;

namespace VelneNo.Editor
{
	/// <summary>
	/// Group of editable items that exposes styles, count, sort and read-only state.
	/// </summary>
	internal interface IItemGroup : IEditableItem, EditorPanel
	{
		void Clear();

		IStyleSpec GetDefaultStyle();

		IStyleSpec GetStyleAt(int index);

		void RemoveAt(int index);

		void Sort();

		IStyleSpec[] get_Styles();

		int get_Count();

		/// <summary>
		/// Count has a setter as well as a getter.
		/// </summary>
		void set_Count(int value);

		bool get_IsReadOnly();

		void set_IsReadOnly(bool value);

		string get_Name();

		void set_Name(string value);

		bool get_IsSorted();

		void set_IsSorted(bool value);

		void AddChanged(EventHandler handler);

		void RemoveChanged(EventHandler handler);
	}
}
