using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Devart.Common.Design
{
	/// <summary>Property editor that edits the value in a dialog built by CreateForm; OK takes GetValue.</summary>
	public abstract class ModalEditor : UITypeEditor
	{
		protected IServiceProvider provider;
		protected Form form;
		protected object component;

		protected abstract Form CreateForm(object instance);

		protected abstract object GetValue();

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService edSvc = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (edSvc == null)
				return value;
			this.provider = provider;
			component = context != null && context.Instance != null ? context.Instance : value;
			form = CreateForm(component);
			try
			{
				if (edSvc.ShowDialog(form) == DialogResult.OK)
				{
					if (context != null)
						context.OnComponentChanged();
					return GetValue();
				}
				return value;
			}
			finally
			{
				form.Dispose();
				form = null;
			}
		}
	}

	/// <summary>Property editor that offers the values of GetValues in a drop-down list.</summary>
	public abstract class PopUpEditor : UITypeEditor
	{
		protected IWindowsFormsEditorService edSvc;
		protected object component;
		/// <summary>Set where the list depends on the component's state, so it is read anew on each edit.</summary>
		protected bool DynamicValueList;
		private ArrayList values;

		protected abstract ArrayList GetValues(object instance);

		protected virtual void SetValue(ITypeDescriptorContext context, object listItem, ref object value)
		{
			value = listItem;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			edSvc = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (edSvc == null)
				return value;
			component = context == null ? null : context.Instance;
			if (values == null || DynamicValueList)
				values = GetValues((object)context ?? component);
			ListBox list = new ListBox();
			list.BorderStyle = BorderStyle.None;
			foreach (object item in values)
				list.Items.Add(item);
			list.SelectedItem = value;
			list.Click += delegate { edSvc.CloseDropDown(); };
			edSvc.DropDownControl(list);
			if (list.SelectedItem != null && !object.Equals(list.SelectedItem, value))
				SetValue(context, list.SelectedItem, ref value);
			return value;
		}
	}

	/// <summary>
	/// Drop-down list of database objects read through the component's connection: the user's
	/// own objects, or, with "all schemas" checked, every schema's.
	/// </summary>
	public abstract class DropDownDatadaseObjectEditor : UITypeEditor
	{
		protected IWindowsFormsEditorService edSvc;
		/// <summary>The context of the edit in progress (the grid's component and container).</summary>
		protected ITypeDescriptorContext currentContext;
		protected bool DynamicValueList;
		private IList items;
		private bool itemsAllSchema;

		protected abstract IList GetItems(bool allSchema, object instance);

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			edSvc = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (edSvc == null || context == null || context.Instance == null)
				return value;
			object instance = context.Instance;
			currentContext = context;
			Panel panel = new Panel();
			ListBox list = new ListBox();
			CheckBox all = new CheckBox();
			all.Text = "All schemas";
			all.Dock = DockStyle.Bottom;
			list.Dock = DockStyle.Fill;
			list.BorderStyle = BorderStyle.None;
			panel.Controls.Add(list);
			panel.Controls.Add(all);
			EventHandler fill = delegate
			{
				if (items == null || DynamicValueList || itemsAllSchema != all.Checked)
				{
					itemsAllSchema = all.Checked;
					items = GetItems(itemsAllSchema, instance);
				}
				list.Items.Clear();
				foreach (object item in items)
					list.Items.Add(item);
				list.SelectedItem = value;
			};
			fill(null, EventArgs.Empty);
			all.CheckedChanged += fill;
			list.Click += delegate { edSvc.CloseDropDown(); };
			edSvc.DropDownControl(panel);
			if (list.SelectedItem != null)
				value = list.SelectedItem;
			return value;
		}
	}

	/// <summary>
	/// Drop-down checked list of database objects read through the component's connection (all
	/// schemas' with the check box below checked), checked as GetCheckedItems says; gives back the
	/// checked names joined by ';'.
	/// </summary>
	public abstract class DropDownDatabaseObjectMultiselectEditor : UITypeEditor
	{
		protected IWindowsFormsEditorService edSvc;
		protected bool DynamicValueList;
		private IList items;
		private bool itemsAllSchemas;

		protected abstract IList GetItems(bool allSchemas, object instance);

		protected abstract string[] GetCheckedItems(object instance);

		/// <summary>The caption of the all-schemas check box.</summary>
		protected virtual string CheckText
		{
			get { return "All schemas"; }
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			edSvc = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (edSvc == null || context == null || context.Instance == null)
				return value;
			object instance = context.Instance;
			ArrayList checkedNames = new ArrayList(GetCheckedItems(instance));
			Panel panel = new Panel();
			CheckedListBox list = new CheckedListBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None, CheckOnClick = true };
			CheckBox all = new CheckBox { Text = CheckText, Dock = DockStyle.Bottom };
			panel.Controls.Add(list);
			panel.Controls.Add(all);
			EventHandler fill = delegate
			{
				// The choices made in the list shown so far carry over to the refilled list.
				for (int i = 0; i < list.Items.Count; i++)
				{
					checkedNames.Remove(list.Items[i]);
					if (list.GetItemChecked(i))
						checkedNames.Add(list.Items[i]);
				}
				if (items == null || DynamicValueList || itemsAllSchemas != all.Checked)
				{
					itemsAllSchemas = all.Checked;
					items = GetItems(itemsAllSchemas, instance);
				}
				list.Items.Clear();
				foreach (object item in items)
					list.Items.Add(item, checkedNames.Contains(item));
			};
			fill(null, EventArgs.Empty);
			all.CheckedChanged += fill;
			edSvc.DropDownControl(panel);
			string[] result = new string[list.CheckedItems.Count];
			for (int i = 0; i < result.Length; i++)
				result[i] = list.CheckedItems[i].ToString();
			string newValue = string.Join(";", result);
			if (newValue == value as string)
				return value;
			context.OnComponentChanged();
			return newValue;
		}
	}

	/// <summary>Tree of the design's components that a ParentTypeEditor offers.</summary>
	public class TreeViewControl : TreeView
	{
		public const string NoneText = "(none)";
		private readonly bool allowNone;

		public TreeViewControl(bool allowNone)
		{
			this.allowNone = allowNone;
			BorderStyle = BorderStyle.None;
		}

		/// <summary>Lists the components of componentType that container holds, each under its own node; the current one selected.</summary>
		public void Fill(IContainer container, Type componentType, object current)
		{
			Nodes.Clear();
			if (allowNone)
				Nodes.Add(new TreeNode(NoneText));
			if (container == null)
				return;
			foreach (IComponent component in container.Components)
			{
				if (!componentType.IsInstanceOfType(component))
					continue;
				TreeNode node = new TreeNode(component.Site == null ? component.ToString() : component.Site.Name);
				node.Tag = component;
				Nodes.Add(node);
				if (component == current)
					SelectedNode = node;
			}
		}
	}

	/// <summary>Property editor that picks, from the design's components of parentComponentType, the one the property refers to.</summary>
	public abstract class ParentTypeEditor : UITypeEditor
	{
		protected Type parentComponentType;
		protected TreeViewControl treeView;

		protected ParentTypeEditor(TreeViewControl treeView)
		{
			this.treeView = treeView;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService edSvc = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (edSvc == null)
				return value;
			IContainer container = null;
			if (context != null && context.Container != null)
				container = context.Container;
			else
			{
				IDesignerHost host = (IDesignerHost)provider.GetService(typeof(IDesignerHost));
				if (host != null)
					container = host.Container;
			}
			treeView.Fill(container, parentComponentType, value);
			TreeNode before = treeView.SelectedNode;
			TreeViewEventHandler picked = delegate { edSvc.CloseDropDown(); };
			treeView.AfterSelect += picked;
			edSvc.DropDownControl(treeView);
			treeView.AfterSelect -= picked;
			TreeNode selected = treeView.SelectedNode;
			if (selected == null || selected == before)
				return value;
			return selected.Tag;
		}
	}
}
