using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Devart.Common.Design
{
	/// <summary>
	/// Property editor of a ';'-separated field list: drops down the fields of the component's
	/// select (its table's columns, else the columns the select command returns) as a checked list,
	/// checked as GetCheckedItems says, and gives back the checked names joined by ';'.
	/// </summary>
	public abstract class FieldsEditorBase : UITypeEditor
	{
		/// <summary>The fields now in the list, as the property holds them.</summary>
		protected abstract string[] GetCheckedItems(object instance);

		/// <summary>The select command whose result columns are the fields to choose from.</summary>
		protected abstract IDbCommand GetSelectCommand(object instance);

		/// <summary>The fields offered; a table's own columns where it has any.</summary>
		protected virtual string[] GetFields(object instance)
		{
			DataTable table = instance as DataTable;
			if (table != null && table.Columns.Count > 0)
			{
				string[] columns = new string[table.Columns.Count];
				for (int i = 0; i < columns.Length; i++)
					columns[i] = table.Columns[i].ColumnName;
				return columns;
			}
			return ReadFields(GetSelectCommand(instance));
		}

		/// <summary>The names of the columns the command returns, read for schema only (the connection is opened where closed).</summary>
		protected static string[] ReadFields(IDbCommand command)
		{
			if (command == null || command.Connection == null || Utils.IsEmpty(command.CommandText))
				return new string[0];
			bool opened = command.Connection.State == ConnectionState.Closed;
			if (opened)
				command.Connection.Open();
			try
			{
				using (IDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly))
				{
					string[] fields = new string[reader.FieldCount];
					for (int i = 0; i < fields.Length; i++)
						fields[i] = reader.GetName(i);
					return fields;
				}
			}
			finally
			{
				if (opened)
					command.Connection.Close();
			}
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService edSvc = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (edSvc == null || context == null || context.Instance == null)
				return value;
			object instance = context.Instance;
			string[] fields;
			try
			{
				fields = GetFields(instance);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Devart", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return value;
			}
			ArrayList checkedItems = new ArrayList();
			foreach (string item in GetCheckedItems(instance))
				checkedItems.Add(item.Trim());
			using (CheckedListBox list = new CheckedListBox())
			{
				list.CheckOnClick = true;
				list.BorderStyle = BorderStyle.None;
				foreach (string field in fields)
					list.Items.Add(field, Contains(checkedItems, field));
				// Checked names that the select no longer returns are kept, so nothing is lost unseen.
				foreach (string item in checkedItems)
					if (item.Length > 0 && !Contains(new ArrayList(fields), item))
						list.Items.Add(item, true);
				list.Height = Math.Min(list.ItemHeight * (list.Items.Count + 1), 200);
				edSvc.DropDownControl(list);
				string[] result = new string[list.CheckedItems.Count];
				for (int i = 0; i < result.Length; i++)
					result[i] = (string)list.CheckedItems[i];
				string newValue = string.Join(";", result);
				if (newValue == (string)value || (Utils.IsEmpty(newValue) && Utils.IsEmpty((string)value)))
					return value;
				context.OnComponentChanged();
				return newValue;
			}
		}

		private static bool Contains(ArrayList names, string name)
		{
			foreach (string item in names)
				if (string.Equals(item, name, StringComparison.OrdinalIgnoreCase) || string.Equals(item, "\"" + name + "\"", StringComparison.Ordinal))
					return true;
			return false;
		}
	}

	/// <summary>A command builder's key or updating fields, chosen among its adapter's select columns.</summary>
	public abstract class CommandBuilderFieldsEditor : FieldsEditorBase
	{
		protected override IDbCommand GetSelectCommand(object instance)
		{
			System.Data.Common.DbCommandBuilder builder = (System.Data.Common.DbCommandBuilder)instance;
			return builder.DataAdapter == null ? null : builder.DataAdapter.SelectCommand;
		}
	}

	/// <summary>A data table's key or updating fields, chosen among its columns or its select's columns.</summary>
	public abstract class DbDataTableFieldsEditor : FieldsEditorBase
	{
		protected override IDbCommand GetSelectCommand(object instance)
		{
			return ((DbDataTable)instance).SelectCommand;
		}
	}

	/// <summary>A data table's refreshing fields (read back after insert and update), the ones the user checked.</summary>
	public abstract class DbDataTableRefreshFieldsEditor : DbDataTableFieldsEditor
	{
		protected abstract string[] GetUserCheckedItems(object instance);

		protected override string[] GetCheckedItems(object instance)
		{
			return GetUserCheckedItems(instance);
		}
	}
}
