using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Devart.Common.Design.WizardBase;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Common.Design.DataSetWizard
{
	/// <summary>What offers the design connections a wizard's dialogs pick from, and takes new ones.</summary>
	public interface IDswConnectionsProvider
	{
		ArrayList GetConnections();
		void AddConnection(string name, DesignConnection cnDesc);
	}

	/// <summary>
	/// A provider's side of the DataSet wizard: the provider's classes and names, its schema
	/// queries, and how it builds a table's commands. The wizard (DataSetWizard) does the rest.
	/// </summary>
	public abstract class DbDswHelperService : IDataSetHelperService
	{
		public abstract bool ShowViews(IDbConnection connection);
		public abstract bool ShowProcedures(IDbConnection connection);
		public abstract bool ShowFunctions(IDbConnection connection);
		/// <summary>Whether database (a schema where UseSchemaInsteadOfDatabase) is the connection's own.</summary>
		public abstract bool IsDbCurrent(IDbConnection connection, string database);
		public abstract Component CreateConnection();
		public abstract IDbCommand CreateCommand(string commandText, IDbConnection connection);
		public abstract IComponent CreateDataAdapter(IDbCommand selectCommand);
		public abstract global::Devart.Common.DbCommandBuilder CreateCommandBuilder(IDbDataAdapter adapter);
		public abstract DataSet CreateDataSet();
		public abstract DataTable CreateDataTable();
		public abstract void PrepareAdapters(IDbDataAdapter[] adapters);
		public abstract void PrepareDataSet(DataSet dataSet);
		public abstract DataAdapterEditorForm CreateDataAdapterEditorForm(DataSetWizard wizard, string tableName, bool hideUpdate);
		public abstract ConnectionEditorForm CreateConnectionEditorForm();
		public abstract DataTable GetSchema(IDbConnection connection, string collectionName, string[] restrictionValues);
		public abstract string QuoteName(string name);
		/// <summary>The schemas (users) under a connection: its own, or all where expandAll.</summary>
		public abstract DataTable ExpandConnectionNode(IDbConnection connection, bool expandAll);
		public abstract void ConvertSelectCommand(IDbCommand command);
		public abstract void DeriveParameters(IDbCommand command);
		public abstract string RemovePassword(string connectionString);
		public abstract bool IsFatalException(Exception ex);
		public abstract void ParseName(string fullName, string defaultDatabase, out string database, out string name);
		public abstract void ParseUnquotedName(string fullName, string defaultDatabase, out string database, out string name);
		public abstract ConnectionHelperService CreateConnectionHelper(IServiceProvider serviceProvider, IIdeProject project);
		public abstract bool CompareConnectionStrings(string connString1, string connString2);
		public abstract void GenerateUpdateCommands(IDbDataAdapter adapter, global::Devart.Common.RefreshRowMode refreshRowMode, ConflictOption conflictOption);
		public abstract void GenerateUniqueConstraints(IDbConnection conn, DataTable table, string schemaName);

		public abstract string ProviderName { get; }
		public abstract Type ConnectionType { get; }
		public abstract Type DataAdapterType { get; }
		public abstract Type CommandBuilderType { get; }
		public abstract string CommandName { get; }
		public abstract string DataAdapterName { get; }
		public abstract string CommandBuilderName { get; }
		public abstract string ConnectionName { get; }
		public abstract string HelpPrefix { get; }
		public abstract string AssemblyName { get; }
		/// <summary>The custom tool that writes the typed DataSet class of a schema file.</summary>
		public abstract string GeneratorName { get; }
		public abstract string ProviderPrefix { get; }
		public abstract string DbToolsProviderGuid { get; }
		public abstract Type DataSetType { get; }
		public abstract Type ProviderFactoryType { get; }
		public abstract string ProviderGuid { get; }
		public abstract string InvariantProviderName { get; }
		public abstract bool UseSchemaInsteadOfDatabase { get; }

		/// <summary>The connections the wizard offers: the provider's connections on the designer, then the wizard's own.</summary>
		public static ArrayList GetWizardConnections(DataSetWizard wizard)
		{
			ArrayList result = new ArrayList();
			if (wizard.DesignerHost != null)
				foreach (IComponent component in wizard.DesignerHost.Container.Components)
					if (wizard.Provider.ConnectionType.IsInstanceOfType(component))
					{
						DbConnection connection = (DbConnection)component;
						result.Add(new DesignConnection(connection.ConnectionString, component.Site.Name, component.Site.Name, SourceType.Component, connection, null));
					}
			result.AddRange(wizard.Connections);
			return result;
		}

		/// <summary>Adds a connection to the wizard's own; its component, where it has no site yet, joins the wizard's container under name.</summary>
		public static void AddWizardConnection(DataSetWizard wizard, string name, DesignConnection cnDesc)
		{
			if (cnDesc.Connection != null && cnDesc.Connection.Site == null)
				wizard.Container.Add(cnDesc.Connection, name);
			wizard.Connections.Add(cnDesc);
		}
	}

	/// <summary>
	/// The DataSet wizard: on one page the user picks a connection and the tables (and views) of
	/// its schema and the stored procedures that return cursors; Finish builds, through the
	/// provider's helper service, the select, insert, update and delete commands (a procedure's
	/// call alone) and a table of the result's schema for each - a provider table keeps the
	/// commands, a plain one gets a data adapter -, puts them into the DataSet and writes the
	/// DataSet's schema file into the project, run by the provider's typed DataSet generator. An
	/// adapter the wizard is started on adds its table.
	/// </summary>
	public class DataSetWizard : DesignWizard
	{
		private readonly DbDswHelperService provider;
		private readonly IDbDataAdapter dataAdapter;
		private readonly DataSet dataSet;
		private readonly Container container = new Container();
		private readonly ArrayList connections = new ArrayList();
		private readonly ArrayList adapters = new ArrayList();
		private readonly ArrayList procedures = new ArrayList();
		private TablesPage tablesPage;

		public DataSetWizard(DbDswHelperService provider, IDbDataAdapter dataAdapter, DataSet dataSet)
		{
			this.provider = provider;
			this.dataAdapter = dataAdapter;
			this.dataSet = dataSet ?? provider.CreateDataSet();
			providerName = provider.ProviderName;
		}

		public DbDswHelperService Provider
		{
			get { return provider; }
		}

		public DataSet DataSet
		{
			get { return dataSet; }
		}

		/// <summary>Holds what the wizard makes (connections, commands) until Finish hands it to the designer.</summary>
		public IContainer Container
		{
			get { return container; }
		}

		internal ArrayList Connections
		{
			get { return connections; }
		}

		/// <summary>The adapters that fill the DataSet's tables: the one the wizard was started on, and those made for plain tables (a provider table holds its commands itself).</summary>
		public IDbDataAdapter[] Adapters
		{
			get { return (IDbDataAdapter[])adapters.ToArray(typeof(IDbDataAdapter)); }
		}

		protected override WizardPageBase AddPages(ArrayList pages)
		{
			tablesPage = new TablesPage(this);
			pages.Add(tablesPage);
			Parent = new WizardForm { Text = provider.ProviderPrefix + " DataSet Wizard" };
			return tablesPage;
		}

		/// <summary>The user's tables, views and procedures (those the provider shows) of a connection, as owner-qualified names.</summary>
		public ArrayList GetTableNames(IDbConnection connection)
		{
			ArrayList names = new ArrayList();
			OpenConnection(connection);
			foreach (DataRow user in provider.ExpandConnectionNode(connection, false).Rows)
			{
				string owner = (string)user["Name"];
				AddNames(names, provider.GetSchema(connection, "Tables", new string[] { owner }), null);
				if (provider.ShowViews(connection))
					AddNames(names, provider.GetSchema(connection, "Views", new string[] { owner }), null);
				if (provider.ShowProcedures(connection))
					AddNames(names, provider.GetSchema(connection, "Procedures", new string[] { owner }), procedures);
				if (provider.ShowFunctions(connection))
					AddNames(names, provider.GetSchema(connection, "Functions", new string[] { owner }), procedures);
			}
			return names;
		}

		private static void AddNames(ArrayList names, DataTable schema, ArrayList routines)
		{
			foreach (DataRow row in schema.Rows)
			{
				string name = row["Schema"] + "." + row["Name"];
				names.Add(name);
				if (routines != null)
					routines.Add(name);
			}
		}

		private static void OpenConnection(IDbConnection connection)
		{
			if (connection.State != ConnectionState.Open)
				connection.Open();
		}

		/// <summary>
		/// Adds a table of the database (a "schema.name" or a name of the connection's schema) to
		/// the DataSet: an adapter selects all its columns, the provider generates its insert,
		/// update and delete commands, and the table takes the columns, key and unique
		/// constraints. A provider table (DbDataTable) keeps the commands itself.
		/// </summary>
		public DataTable AddTable(IDbConnection connection, string tableName, global::Devart.Common.RefreshRowMode refreshMode, ConflictOption conflictOption)
		{
			OpenConnection(connection);
			string schema, name;
			provider.ParseName(tableName, null, out schema, out name);
			IDbCommand select = provider.CreateCommand("SELECT * FROM " + provider.QuoteName(tableName), connection);
			IDbDataAdapter adapter = (IDbDataAdapter)provider.CreateDataAdapter(select);
			provider.GenerateUpdateCommands(adapter, refreshMode, conflictOption);
			DataTable table = provider.CreateDataTable();
			table.TableName = UniqueTableName(name);
			((DbDataAdapter)adapter).FillSchema(table, SchemaType.Source);
			provider.GenerateUniqueConstraints(connection, table, string.IsNullOrEmpty(schema) ? null : schema);
			AddTable(table, adapter);
			return table;
		}

		/// <summary>
		/// Adds the result of a stored procedure ("schema.[package.]name") that returns a cursor:
		/// its call with the parameters the provider derives, and a table of the result's schema.
		/// </summary>
		public DataTable AddProcedure(IDbConnection connection, string procedureName)
		{
			OpenConnection(connection);
			IDbCommand select = provider.CreateCommand(procedureName, connection);
			select.CommandType = CommandType.StoredProcedure;
			provider.ConvertSelectCommand(select);
			IDbDataAdapter adapter = (IDbDataAdapter)provider.CreateDataAdapter(select);
			DataTable table = provider.CreateDataTable();
			table.TableName = UniqueTableName(procedureName.Substring(procedureName.LastIndexOf('.') + 1));
			((DbDataAdapter)adapter).FillSchema(table, SchemaType.Source);
			AddTable(table, adapter);
			return table;
		}

		private string UniqueTableName(string name)
		{
			string unique = name;
			for (int i = 1; dataSet.Tables.Contains(unique); i++)
				unique = name + i;
			return unique;
		}

		private void AddTable(DataTable table, IDbDataAdapter adapter)
		{
			DbDataTable dbTable = table as DbDataTable;
			if (dbTable != null)
			{
				dbTable.SelectCommand = (DbCommand)adapter.SelectCommand;
				dbTable.InsertCommand = (DbCommand)adapter.InsertCommand;
				dbTable.UpdateCommand = (DbCommand)adapter.UpdateCommand;
				dbTable.DeleteCommand = (DbCommand)adapter.DeleteCommand;
			}
			else
			{
				((DbDataAdapter)adapter).TableMappings.Add("Table", table.TableName);
				adapters.Add(adapter);
			}
			dataSet.Tables.Add(table);
		}

		/// <summary>Adds the table of the adapter the wizard was started on, named as its mapping of "Table" says.</summary>
		private void AddAdapterTable()
		{
			DbDataAdapter adapter = (DbDataAdapter)dataAdapter;
			string name = adapter.TableMappings.Contains("Table") ? adapter.TableMappings["Table"].DataSetTable : "Table";
			if (dataSet.Tables.Contains(name))
				return;
			DataTable table = provider.CreateDataTable();
			table.TableName = name;
			adapter.FillSchema(table, SchemaType.Source);
			adapters.Add(dataAdapter);
			dataSet.Tables.Add(table);
		}

		/// <summary>
		/// Writes the DataSet's schema to the project's folder (its name the DataSet's) as an item
		/// run by the provider's generator, and puts the DataSet and what the wizard made on the designer.
		/// </summary>
		public override void Finish()
		{
			try
			{
				if (dataAdapter != null && dataAdapter.SelectCommand != null && dataAdapter.SelectCommand.Connection != null)
					AddAdapterTable();
				foreach (string table in tablesPage.CheckedTables)
					if (procedures.Contains(table))
						AddProcedure(tablesPage.Connection, table);
					else
						AddTable(tablesPage.Connection, table, global::Devart.Common.RefreshRowMode.None, ConflictOption.OverwriteChanges);
				string name = tablesPage.DataSetName;
				if (Project != null)
				{
					DataSetSchemaContext context = new DataSetSchemaContext();
					context.Adapters.AddRange(Adapters);
					string file = Path.Combine(Path.GetDirectoryName(Project.Path), name + ".xsd");
					if (!DataSetHelpers.CreateDataSetProjectItem(dataSet, name, file, Project, true, provider.GeneratorName, "DataSet Wizard", context, provider))
						return;
				}
				dataSet.DataSetName = name;
				if (DesignerHost != null)
					MoveToDesigner(name);
			}
			catch (Exception ex)
			{
				ShowErrorMessage(ex.Message);
				return;
			}
			base.Finish();
		}

		// The wizard's components and the DataSet join the designer's container under free names.
		private void MoveToDesigner(string dataSetName)
		{
			IContainer target = DesignerHost.Container;
			foreach (IComponent component in new ArrayList(container.Components))
			{
				string name = component.Site.Name;
				container.Remove(component);
				target.Add(component, DataTableDesigner.GetUniqueName(target.Components, name));
			}
			if (dataSet.Site == null)
				target.Add(dataSet, DataTableDesigner.GetUniqueName(target.Components, char.ToLowerInvariant(dataSetName[0]) + dataSetName.Substring(1)));
			for (int i = 0; i < adapters.Count; i++)
				if (((IComponent)adapters[i]).Site == null)
					target.Add((IComponent)adapters[i], DataTableDesigner.GetUniqueName(target.Components, provider.DataAdapterName + (i + 1)));
		}

		/// <summary>The wizard's page: the DataSet's name, the connection, and the tables to add.</summary>
		private class TablesPage : InteriorPage
		{
			private readonly TextBox edName = new TextBox();
			private readonly ComboBox cbConnection = new ComboBox();
			private readonly Button btNew = new Button();
			private readonly CheckedListBox lbTables = new CheckedListBox();

			public TablesPage(DataSetWizard wizard) : base(wizard)
			{
				lbHeaderTitle.Text = "Tables";
				lbHeaderSubtitle.Text = "Choose the connection and the tables of the DataSet.";
				Label lbName = new Label { Text = "DataSet name:", AutoSize = true, Location = new Point(16, 11) };
				Label lbConnection = new Label { Text = "Connection:", AutoSize = true, Location = new Point(16, 39) };
				edName.Text = "DataSet1";
				edName.SetBounds(112, 8, 200, 20);
				cbConnection.DropDownStyle = ComboBoxStyle.DropDownList;
				cbConnection.SetBounds(112, 36, 264, 20);
				cbConnection.SelectedIndexChanged += delegate { FillTables(); };
				btNew.Text = "New...";
				btNew.SetBounds(384, 35, 80, 23);
				btNew.Click += delegate { NewConnection(); };
				lbTables.CheckOnClick = true;
				lbTables.SetBounds(16, 64, 448, 180);
				pnPage.Controls.AddRange(new Control[] { lbName, edName, lbConnection, cbConnection, btNew, lbTables });
			}

			private DataSetWizard DswWizard
			{
				get { return (DataSetWizard)Wizard; }
			}

			public string DataSetName
			{
				get { return edName.Text.Trim(); }
			}

			public IDbConnection Connection
			{
				get { return cbConnection.SelectedItem == null ? null : ((DesignConnection)cbConnection.SelectedItem).Connection; }
			}

			public ICollection CheckedTables
			{
				get { return lbTables.CheckedItems; }
			}

			protected override bool OnActivate(bool forward)
			{
				cbConnection.Items.Clear();
				cbConnection.Items.AddRange(DbDswHelperService.GetWizardConnections(DswWizard).ToArray());
				if (cbConnection.Items.Count > 0)
					cbConnection.SelectedIndex = 0;
				return true;
			}

			protected override bool OnDeactivate(bool forward)
			{
				if (DataSetName.Length == 0)
				{
					Wizard.ShowErrorMessage("Enter the name of the DataSet.");
					return false;
				}
				return true;
			}

			private void FillTables()
			{
				lbTables.Items.Clear();
				if (Connection == null)
					return;
				try
				{
					lbTables.Items.AddRange(DswWizard.GetTableNames(Connection).ToArray());
				}
				catch (Exception ex)
				{
					Wizard.ShowErrorMessage(ex.Message);
				}
			}

			// A connection made in the provider's connection editor joins the wizard's own.
			private void NewConnection()
			{
				DataSetWizard wizard = DswWizard;
				DbConnection connection = (DbConnection)wizard.Provider.CreateConnection();
				using (ConnectionEditorForm form = wizard.Provider.CreateConnectionEditorForm())
				{
					form.Component = connection;
					if (form.ShowDialog(this) != DialogResult.OK)
						return;
				}
				string name = DataTableDesigner.GetUniqueName(wizard.Container.Components, wizard.Provider.ConnectionName + "1");
				DesignConnection cnDesc = new DesignConnection(connection.ConnectionString, name, name, SourceType.Internal, connection, null);
				DbDswHelperService.AddWizardConnection(wizard, name, cnDesc);
				cbConnection.SelectedIndex = cbConnection.Items.Add(cnDesc);
			}
		}
	}

	/// <summary>
	/// Where a wizard's adapter editor has a command without a connection: picks one among the
	/// connections a provider of them (the wizard) offers.
	/// </summary>
	public static class DataAdapterDesigner
	{
		/// <summary>Sets the command's connection to the one picked (the only one, or one chosen in a list); keepCurrent leaves a connection it has. False where there is none to pick or none is picked.</summary>
		public static bool PickConnection(IDbCommand command, bool keepCurrent, IDswConnectionsProvider connections)
		{
			if (keepCurrent && command.Connection != null)
				return true;
			ListBox list = new ListBox { Dock = DockStyle.Fill };
			foreach (DesignConnection connection in connections.GetConnections())
				if (connection.Connection != null)
					list.Items.Add(connection);
			IWin32Window owner = connections as IWin32Window;
			if (list.Items.Count == 0)
			{
				MessageBox.Show(owner, "There is no connection to pick.", "Connections", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			list.SelectedIndex = 0;
			if (list.Items.Count > 1)
				using (Form form = new Form { Text = "Connections", ClientSize = new Size(260, 200), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false })
				{
					Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
					form.Controls.Add(list);
					form.Controls.Add(ok);
					form.AcceptButton = ok;
					if (form.ShowDialog(owner) != DialogResult.OK)
						return false;
				}
			command.Connection = ((DesignConnection)list.SelectedItem).Connection;
			return true;
		}
	}

	/// <summary>Designer of a command builder: an adapter removed from the designer is cleared from the builder.</summary>
	public class CommandBuilderDesigner : CRComponentDesigner
	{
		protected override void ComponentRemoved(object sender, ComponentEventArgs ce)
		{
			base.ComponentRemoved(sender, ce);
			System.Data.Common.DbCommandBuilder builder = (System.Data.Common.DbCommandBuilder)Component;
			if (ce.Component != null && builder.DataAdapter == ce.Component)
				builder.DataAdapter = null;
		}
	}

	/// <summary>
	/// The typed DataSet generator, the custom tool of the DataSet's schema file: writes the typed
	/// DataSet class of the schema, derived from the provider's DataSet class (with a constructor
	/// taking the provider's connection), its table classes from the provider's table class, and,
	/// for a provider table that holds commands, their initialization with their parameters.
	/// </summary>
	public abstract class DataSetGenerator : IVsSingleFileGenerator
	{
		private static readonly string[] commandProperties = { "SelectCommand", "InsertCommand", "UpdateCommand", "DeleteCommand" };
		private CodeDomProvider codeProvider = new Microsoft.CSharp.CSharpCodeProvider();

		protected abstract string DataSetClassName { get; }
		protected abstract string DataTableClassName { get; }
		protected abstract string ConnectionClassName { get; }

		/// <summary>Completes the statements that initialize a parameter (name, DbType, direction, source column) with what only the provider knows.</summary>
		protected abstract void ExtendParameterInit(DbParameter param, CodeStatementCollection statements);

		/// <summary>The typed DataSet classes of dataSet in namespace namespaceName.</summary>
		public CodeNamespace Generate(DataSet dataSet, string namespaceName)
		{
			CodeNamespace ns = new CodeNamespace(namespaceName);
#pragma warning disable 618
			TypedDataSetGenerator.Generate(dataSet, ns, codeProvider.CreateGenerator());
#pragma warning restore 618
			foreach (CodeTypeDeclaration type in ns.Types)
			{
				if (!Retarget(type, typeof(DataSet), DataSetClassName))
					continue;
				CodeConstructor constructor = new CodeConstructor { Attributes = MemberAttributes.Public };
				constructor.Parameters.Add(new CodeParameterDeclarationExpression(ConnectionClassName, "connection"));
				// An empty argument chains the DataSet's own constructor: ": this()".
				constructor.ChainedConstructorArgs.Add(new CodeSnippetExpression(""));
				constructor.Statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(new CodeThisReferenceExpression(), "Connection"), new CodeArgumentReferenceExpression("connection")));
				type.Members.Add(constructor);
				foreach (CodeTypeMember member in type.Members)
				{
					CodeTypeDeclaration tableType = member as CodeTypeDeclaration;
					if (tableType == null || !Retarget(tableType, typeof(DataTable), DataTableClassName))
						continue;
					foreach (DataTable table in dataSet.Tables)
						if (table is DbDataTable && SafeName(table.TableName) + "datatable" == SafeName(tableType.Name))
							foreach (CodeTypeMember tableMember in tableType.Members)
								if (tableMember is CodeMemberMethod && tableMember.Name == "InitClass")
									WriteCommands((DbDataTable)table, ((CodeMemberMethod)tableMember).Statements);
				}
			}
			return ns;
		}

		/// <summary>The code of the typed DataSet of an .xsd schema.</summary>
		public string GenerateCode(string schema, string defaultNamespace)
		{
			DataSet dataSet = new DataSet();
			dataSet.ReadXmlSchema(new StringReader(schema));
			StringWriter writer = new StringWriter();
			codeProvider.GenerateCodeFromNamespace(Generate(dataSet, defaultNamespace), writer, new CodeGeneratorOptions());
			return writer.ToString();
		}

		// Makes the class derive from baseClass where it derives from type.
		private static bool Retarget(CodeTypeDeclaration type, Type from, string baseClass)
		{
			for (int i = 0; i < type.BaseTypes.Count; i++)
				if (type.BaseTypes[i].BaseType == from.FullName)
				{
					type.BaseTypes[i] = new CodeTypeReference(baseClass);
					return true;
				}
			return false;
		}

		private static string SafeName(string name)
		{
			StringBuilder safe = new StringBuilder();
			foreach (char c in name)
				if (char.IsLetterOrDigit(c))
					safe.Append(char.ToLowerInvariant(c));
			return safe.ToString();
		}

		// this.XCommand = new Cmd(); its text, type and each parameter, as the table holds them.
		private void WriteCommands(DbDataTable table, CodeStatementCollection statements)
		{
			CodeThisReferenceExpression self = new CodeThisReferenceExpression();
			foreach (string property in commandProperties)
			{
				DbCommand command = (DbCommand)typeof(DbDataTable).GetProperty(property).GetValue(table, null);
				if (command == null || string.IsNullOrEmpty(command.CommandText))
					continue;
				CodePropertyReferenceExpression target = new CodePropertyReferenceExpression(self, property);
				statements.Add(new CodeAssignStatement(target, new CodeObjectCreateExpression(command.GetType())));
				statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(target, "CommandText"), new CodePrimitiveExpression(command.CommandText)));
				statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(target, "CommandType"), EnumValue(command.CommandType)));
				for (int i = 0; i < command.Parameters.Count; i++)
				{
					DbParameter param = command.Parameters[i];
					string variable = property.Substring(0, property.Length - "Command".Length).ToLowerInvariant() + "Param" + i;
					CodeVariableReferenceExpression p = new CodeVariableReferenceExpression(variable);
					CodeStatementCollection init = new CodeStatementCollection();
					init.Add(new CodeVariableDeclarationStatement(param.GetType(), variable, new CodeObjectCreateExpression(param.GetType())));
					init.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(p, "ParameterName"), new CodePrimitiveExpression(param.ParameterName)));
					init.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(p, "DbType"), EnumValue(param.DbType)));
					init.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(p, "Direction"), EnumValue(param.Direction)));
					if (!string.IsNullOrEmpty(param.SourceColumn))
						init.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(p, "SourceColumn"), new CodePrimitiveExpression(param.SourceColumn)));
					ExtendParameterInit(param, init);
					init.Add(new CodeMethodInvokeExpression(new CodePropertyReferenceExpression(target, "Parameters"), "Add", p));
					statements.AddRange(init);
				}
			}
		}

		private static CodeExpression EnumValue(Enum value)
		{
			return new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(value.GetType()), value.ToString());
		}

		int IVsSingleFileGenerator.DefaultExtension(out string pbstrDefaultExtension)
		{
			pbstrDefaultExtension = "." + codeProvider.FileExtension;
			return VSConstants.S_OK;
		}

		int IVsSingleFileGenerator.Generate(string wszInputFilePath, string bstrInputFileContents, string wszDefaultNamespace, IntPtr[] rgbOutputFileContents, out uint pcbOutput, IVsGeneratorProgress pGenerateProgress)
		{
			byte[] bytes;
			try
			{
				bytes = Encoding.UTF8.GetBytes(GenerateCode(bstrInputFileContents, wszDefaultNamespace));
			}
			catch (Exception ex)
			{
				if (pGenerateProgress != null)
					pGenerateProgress.GeneratorError(0, 0, ex.Message, 0, 0);
				rgbOutputFileContents[0] = IntPtr.Zero;
				pcbOutput = 0;
				return VSConstants.E_FAIL;
			}
			rgbOutputFileContents[0] = Marshal.AllocCoTaskMem(bytes.Length);
			Marshal.Copy(bytes, 0, rgbOutputFileContents[0], bytes.Length);
			pcbOutput = (uint)bytes.Length;
			return VSConstants.S_OK;
		}
	}
}
