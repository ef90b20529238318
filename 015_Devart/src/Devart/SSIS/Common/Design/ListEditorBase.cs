/*
 * The shared base for the list controls a DropDownTypeEditor shows: it stores the item and label
 * lists and the editor service, and decides whether a value matches an item. Subclasses create the
 * control, bind the lists, and report the selected value.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Devart.SSIS.Common.Design
{
	internal abstract class ListEditorBase
	{
		protected IWindowsFormsEditorService editorService;

		protected ArrayList displayTexts;

		protected ArrayList items;

		protected const string NoneText = "(none)";

		protected const string NewText = "New...";

		public abstract object GetValue();

		public abstract void SetValue(object value);

		public abstract void CreateControl();

		/// <summary>
		/// The base ignores images and imageIndexes and only binds items and labels.
		/// </summary>
		public virtual void SetItems(ArrayList items, ArrayList displayTexts, ImageList images, ArrayList imageIndexes)
		{
			BindItems(items, displayTexts);
		}

		public virtual void BindItems(ArrayList items, ArrayList displayTexts)
		{
			this.displayTexts = displayTexts;
			this.items = items;
		}

		public virtual bool ShowDropDown(IWindowsFormsEditorService editorService)
		{
			// Subclasses must call this to have editorService set before they open their control;
			// the base itself shows nothing and reports no change.
			this.editorService = editorService;
			return false;
		}

		protected bool ValuesEqual(object value, object item)
		{
			if (value == null)
			{
				// A null value matches a null item, an empty string, or the "(none)" label.
				return item == null || item as string == "" || item as string == "(none)";
			}
			if (item == null)
			{
				return false;
			}
			if (value is IComponent && item is IComponent)
			{
				// Two components match only if they are the same object.
				return value == item;
			}
			// Anything else is compared by text, so the value 5 and the item "5" match.
			return value.ToString() == item.ToString();
		}
	}
}
