/*
 * Group of editable items holding IStyleSpec styles, with default and indexed style lookup,
 * removal by index, sorting and clearing. It also has count, name, read-only and sorted
 * properties, plus change subscription.
 */
using System;
using System.Windows.Forms;
using VelneNo.Common;

namespace VelneNo.Editor
{
	internal interface IItemGroup : IEditableItem, EditorPanel
	{
		void Clear();

		IStyleSpec GetDefaultStyle();

		IStyleSpec GetStyleAt(int index);

		void RemoveAt(int index);

		void Sort();

		IStyleSpec[] Styles { get; }

		int Count { get; set; }

		bool IsReadOnly { get; set; }

		string Name { get; set; }

		bool IsSorted { get; set; }

		void AddChanged(EventHandler handler);

		void RemoveChanged(EventHandler handler);
	}
}
