/*
 * A UITypeEditor base that edits a property by picking from a drop-down list that subclasses fill
 * through GetItems. EditValue builds the list once: it takes the items, labels each one with
 * GetItemLabel, and passes everything to the ListEditorBase. Later calls reuse that list unless
 * the refresh flag is set. On each edit it preselects the current value, shows the list, and
 * passes a changed pick to CommitValue, whose default simply replaces the value.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Devart.SSIS.Common.Design
{
	internal abstract class DropDownTypeEditor : UITypeEditor
	{
		private ListEditorBase listEditor;

		/// <summary>
		/// EditValue reads this flag but never clears it, so while it is true every edit rebuilds
		/// the list.
		/// </summary>
		private bool needsRefresh;

		protected bool initialized = false;

		protected IServiceProvider serviceProvider;

		protected IWindowsFormsEditorService editorService;

		protected IComponentChangeService changeService;

		/// <summary>
		/// Captured only when the list is built, so a different instance is seen only after a
		/// refresh.
		/// </summary>
		protected object editingInstance;

		public const string NoneText = "(none)";

		public const string NewText = "New...";

		public const string ExistingText = "Existing";

		/// <summary>
		/// Uses the plain list box editor by default; subclasses can pass another ListEditorBase.
		/// </summary>
		public DropDownTypeEditor()
			: this(new DropDownListEditor())
		{
		}

		protected DropDownTypeEditor(ListEditorBase listEditor)
		{
			this.listEditor = listEditor;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// A drop-down is offered only when there is an object being edited; otherwise the base
			// style applies.
			if (context != null && context.Instance != null)
			{
				return UITypeEditorEditStyle.DropDown;
			}
			return base.GetEditStyle(context);
		}

		protected bool GetNeedsRefresh()
		{
			return needsRefresh;
		}

		protected void SetNeedsRefresh(bool value)
		{
			needsRefresh = value;
		}

		protected abstract ArrayList GetItems(object instance);

		public override bool IsDropDownResizable
		{
			get
			{
				return true;
			}
		}

		protected virtual int[] GetSelectedIndexes(object instance)
		{
			return null;
		}

		protected virtual void CommitValue(ITypeDescriptorContext context, object selected, ref object value)
		{
			value = selected;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Without a context instance, a provider or an editor service, the incoming value is
			// returned unchanged.
			if (context != null && context.Instance != null && provider != null)
			{
				serviceProvider = provider;
				editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if (editorService != null)
				{
					if (!initialized || GetNeedsRefresh())
					{
						// A new control is created before binding, so rebuilt items never pile up
						// in an old list box.
						listEditor.CreateControl();
						editingInstance = context.Instance;
						initialized = true;
						ArrayList items = GetItems(editingInstance);
						ArrayList labels = new ArrayList();
						for (int i = 0; i < items.Count; i++)
						{
							labels.Add(GetItemLabel(items[i]));
						}
						ImageList images;
						ArrayList imageIndexes;
						GetItemImages(out images, out imageIndexes);
						// The default GetItemImages gives null images and indexes, which the base
						// SetItems ignores.
						listEditor.SetItems(items, labels, images, imageIndexes);
					}
					listEditor.SetValue(value);
					// CommitValue runs only when the user picked a different, valid item.
					if (listEditor.ShowDropDown(editorService))
					{
						CommitValue(context, listEditor.GetValue(), ref value);
					}
				}
			}
			return value;
		}

		protected virtual void GetItemImages(out ImageList images, out ArrayList imageIndexes)
		{
			images = null;
			imageIndexes = null;
		}

		protected virtual string GetItemLabel(object item)
		{
			// Null items show the same "(none)" label that ValuesEqual treats as matching a null
			// value.
			if (item == null)
			{
				return "(none)";
			}
			// Sited components are labelled by their site name, not by ToString.
			if (item is IComponent && ((IComponent)item).Site != null)
			{
				return ((IComponent)item).Site.Name;
			}
			return item.ToString();
		}

		public ListEditorBase GetListEditor()
		{
			return listEditor;
		}
	}
}
