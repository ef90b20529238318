using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Devart.Common.Design
{
	/// <summary>
	/// Designer of a data adapter: a new adapter gets the provider's four commands; the editor verb opens
	/// the provider's data adapter editor on it, the DataSet verb the DataSet wizard with the provider's
	/// helper service.
	/// </summary>
	public abstract class DataAdapterDesignerBase : CRComponentDesigner
	{
		public const string EditorVerbCaption = "Configure Data Adapter...";
		public const string DataSetVerbCaption = "Generate DataSet...";

		protected DataAdapterDesignerBase()
		{
		}

		protected abstract Form CreateDataAdapterEditorForm();

		protected abstract object CreateCommandBuilder(object dataAdapter);

		protected abstract IDbCommand CreateCommand();

		/// <summary>The type name ("type, assembly") of the provider's DataSet wizard helper.</summary>
		protected abstract string DswHelperServiceFullName { get; }

		protected abstract DbToolsProviderHelper DbToolsProviderHelper { get; }

		/// <summary>A new adapter gets an empty command of the provider, in the design, for each of its four commands.</summary>
		public override void InitializeNewComponent(System.Collections.IDictionary defaultValues)
		{
			base.InitializeNewComponent(defaultValues);
			IDbDataAdapter adapter = (IDbDataAdapter)Component;
			if (adapter.SelectCommand == null)
				adapter.SelectCommand = CreateDesignCommand();
			if (adapter.InsertCommand == null)
				adapter.InsertCommand = CreateDesignCommand();
			if (adapter.UpdateCommand == null)
				adapter.UpdateCommand = CreateDesignCommand();
			if (adapter.DeleteCommand == null)
				adapter.DeleteCommand = CreateDesignCommand();
		}

		/// <summary>A command of the provider added to the design, so it is saved with the adapter that refers to it.</summary>
		private IDbCommand CreateDesignCommand()
		{
			IDbCommand command = CreateCommand();
			DesignerHost.Container.Add((IComponent)command);
			return command;
		}

		protected override void CreateVerbs(DesignerVerbCollection verbs)
		{
			verbs.Add(new DesignerVerb(EditorVerbCaption, new EventHandler(OnEditor)));
			verbs.Add(new DesignerVerb(DataSetVerbCaption, new EventHandler(OnDataSetWizard)));
		}

		/// <summary>The editor works on a copy of the commands; OK writes them to the adapter and tells the host.</summary>
		protected virtual void OnEditor(object sender, EventArgs e)
		{
			using (Form form = CreateDataAdapterEditorForm())
			{
				DataAdapterEditorForm editor = (DataAdapterEditorForm)form;
				editor.DesignerHost = DesignerHost;
				editor.DataAdapter = (IDbDataAdapter)Component;
				IUIService ui = (IUIService)GetService(typeof(IUIService));
				if ((ui != null ? ui.ShowDialog(form) : form.ShowDialog()) == DialogResult.OK)
					ComponentChanged();
			}
		}

		protected virtual void OnDataSetWizard(object sender, EventArgs e)
		{
			IDesignerHost host = DesignerHost;
			IIdeProjectItem item = IdeFactory.CreateProjectItem(host);
			global::Devart.Data.Design.DataSetWizardLauncherService.ActivateDataSetWizard(host, item == null ? null : item.Project, IdeFactory.CreateIde(host),
				item == null ? string.Empty : item.Name, (IDbDataAdapter)Component, null, DswHelperServiceFullName);
		}
	}

	/// <summary>
	/// Designer of a provider's DataSet: its verb edits a table of the set (picked from a list where it holds
	/// several) in the provider's table editor. A typed DataSet (a class derived from DataSetType) is shown read-only.
	/// </summary>
	public abstract class DbDataSetDesigner : CRComponentDesigner
	{
		public const string EditorVerbCaption = "Edit Tables...";

		protected abstract Form CreateTableEditorForm(DbDataTable table);

		protected abstract Type DataSetType { get; }

		/// <summary>The provider's name as the editor's captions show it ("Oracle").</summary>
		protected abstract string ProviderPrefix { get; }

		protected override void CreateVerbs(DesignerVerbCollection verbs)
		{
			verbs.Add(new DesignerVerb(EditorVerbCaption, new EventHandler(OnEditTables)));
		}

		private void OnEditTables(object sender, EventArgs e)
		{
			DataSet dataSet = (DataSet)Component;
			DbDataTable table = PickTable(dataSet);
			if (table == null)
				return;
			using (Form form = CreateTableEditorForm(table))
			{
				if (Component.GetType() != DataSetType)
					((DataAdapterEditorForm)form).ReadOnly = true;
				IUIService ui = (IUIService)GetService(typeof(IUIService));
				if ((ui != null ? ui.ShowDialog(form) : form.ShowDialog()) == DialogResult.OK)
				{
					if (ccs != null && table.Site != null)
					{
						ccs.OnComponentChanging(table, null);
						ccs.OnComponentChanged(table, null, null, null);
					}
					ComponentChanged();
				}
			}
		}

		/// <summary>The set's only provider table, or the one picked in a list; null where it has none or nothing is picked.</summary>
		protected virtual DbDataTable PickTable(DataSet dataSet)
		{
			ListBox list = new ListBox { Dock = DockStyle.Fill };
			foreach (DataTable table in dataSet.Tables)
				if (table is DbDataTable)
					list.Items.Add(table);
			if (list.Items.Count <= 1)
				return list.Items.Count == 0 ? null : (DbDataTable)list.Items[0];
			list.DisplayMember = "TableName";
			list.SelectedIndex = 0;
			using (Form form = new Form { Text = ProviderPrefix + "DataSet Tables", ClientSize = new Size(260, 200), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false })
			{
				Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
				form.Controls.Add(list);
				form.Controls.Add(ok);
				form.AcceptButton = ok;
				IUIService ui = (IUIService)GetService(typeof(IUIService));
				if ((ui != null ? ui.ShowDialog(form) : form.ShowDialog()) != DialogResult.OK)
					return null;
				return (DbDataTable)list.SelectedItem;
			}
		}
	}
}
