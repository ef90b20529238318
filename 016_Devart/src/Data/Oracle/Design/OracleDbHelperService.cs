/*
 * Provides design-time support for the Oracle provider in the dataset wizard, component designers
 * and the property grid. OracleDswHelperService answers the shared wizard's provider questions: it
 * creates Oracle connections, commands, adapters and datasets, runs schema queries, quotes and
 * parses names, and generates update commands and unique constraints. Its nested form places the
 * wizard's adapter editor inside the wizard's container. OracleDataSetGenerator rewrites generated
 * parameter code for cursor parameters. The remaining classes are property editors and designers.
 * The Home and Server editors read a Direct flag from the connection, from
 * ConnectionPropertyHelper or from a connection string builder, and use it to turn their
 * drop-downs on or off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.InteropServices;
using CodeDom = System.CodeDom;

using System.Data.Common;
using Devart.Common.Design;
using Devart.Common.Design.DataSetWizard;
using Devart.Common.Design.WizardBase;
using Microsoft.Data.ConnectionUI;
 using System.Globalization;
using ConnectionDesigner = Devart.Common.Design.DbConnectionDesigner;

namespace Devart.Data.Oracle.Design
{
  /// <summary>
  /// Most members cast their arguments to the Oracle types, so passing another provider's objects
  /// throws InvalidCastException.
  /// </summary>
  public class OracleDswHelperService : DbDswHelperService
  {
    public override bool ShowViews(IDbConnection connection)
    {
      return true;
    }

    /// <summary>
    /// The database name is compared with the connection's UserId, ignoring case under the
    /// invariant culture, so "scott" matches "SCOTT"; this fits UseSchemaInsteadOfDatabase being
    /// true.
    /// </summary>
    public override bool IsDbCurrent(IDbConnection connection, string database)
    {
      return String.Compare(((OracleConnection)connection).UserId, database, true, CultureInfo.InvariantCulture) == 0;
    }

    public override bool ShowProcedures(IDbConnection connection)
    {
      return true;
    }

    public override bool ShowFunctions(IDbConnection connection)
    {
      // Functions are not offered, although GetSchema still answers a "Functions" request.
      return false;
    }

    public override Component CreateConnection()
    {
      return new OracleConnection();
    }

    public override IDbCommand CreateCommand(string commandText, IDbConnection connection)
    {
      return new OracleCommand(commandText, (OracleConnection)connection);
    }

    public override IComponent CreateDataAdapter(IDbCommand selectCommand)
    {
      return new OracleDataAdapter((OracleCommand)selectCommand);
    }

    public override Devart.Common.DbCommandBuilder CreateCommandBuilder(IDbDataAdapter adapter)
    {
      return new OracleCommandBuilder((OracleDataAdapter)adapter);
    }

    public override DataSet CreateDataSet()
    {
      return new OracleDataSet();
    }

    public override DataTable CreateDataTable()
    {
      return new OracleDataTable();
    }

    /// <summary>
    /// No Oracle-specific preparation is applied to adapters here or to datasets in PrepareDataSet.
    /// </summary>
    public override void PrepareAdapters(IDbDataAdapter[] adapters)
    {
    }

    public override void PrepareDataSet(DataSet dataSet)
    {
    }

		/// <summary>
		/// The form's constructor runs before DesignerHost and Project are copied from the wizard.
		/// </summary>
		public override DataAdapterEditorForm CreateDataAdapterEditorForm(DataSetWizard wizard, string tableName, bool hideUpdate)
		{
			WizardAdapterEditorForm form = new WizardAdapterEditorForm(wizard, tableName, hideUpdate);
			form.DesignerHost = wizard.DesignerHost;
			form.Project = wizard.Project;
			return form;
		}

		public override ConnectionEditorForm CreateConnectionEditorForm()
		{
			return new OracleConnectionEditorForm(null);
		}

    /// <summary>
    /// Procedures and Functions are answered by a query from Procedures. Only restrictionValues[0]
    /// is read, so the array needs at least one element. The name filter is "%", which matches
    /// every routine in that schema. The other collections go to the connection's own GetSchema.
    /// </summary>
    public override DataTable GetSchema(IDbConnection connection, string collectionName, string[] restrictionValues)
    {
      if (collectionName == "Procedures")
      {
				string schema = restrictionValues[0];
        string package = "%";
        string name = "%";
        string commandText = OracleDswHelperService.Procedures(1, schema, package, name);
        OracleDataAdapter adapter = new OracleDataAdapter(commandText, (OracleConnection)connection);
        DataTable dataTable = new DataTable();
        adapter.Fill(dataTable);

        return dataTable;
      }
      if (collectionName == "Functions")
      {
				string schema = restrictionValues[0];
        string package = "%";
        string name = "%";
        string commandText = OracleDswHelperService.Procedures(2, schema, package, name);
        OracleDataAdapter adapter = new OracleDataAdapter(commandText, (OracleConnection)connection);
        DataTable dataTable = new DataTable();
        adapter.Fill(dataTable);

        return dataTable;
      }

      // The restrictions are reordered from [a, b, c] to [a, c, a, b], which needs at least three
      // elements. For example, {"S","T","I"} becomes {"S","I","S","T"}.
      if (collectionName == "IndexColumns")
      {
        restrictionValues = new string[] { restrictionValues[0], restrictionValues[2], restrictionValues[0], restrictionValues[1] };
      }
      DataTable result = ((OracleConnection)connection).GetSchema(collectionName, restrictionValues);
      // When no index columns come back, primary key columns are used instead, with the reordered
      // restrictions[0] and [1] ({"S","I"} in the example). They are reshaped into Index and Name
      // columns. A non-empty IndexColumns result is returned in the shape the connection gave it.
      if (collectionName == "IndexColumns" && result.Rows.Count == 0)
      {
        result = ((OracleConnection)connection).GetSchema("PrimaryKeyColumns", new string[] { restrictionValues[0], restrictionValues[1] });
        DataTable dt = new DataTable();
        dt.Columns.Add("Index", typeof(string));
        dt.Columns.Add("Name", typeof(string));
        foreach (DataRow row in result.Rows)
          dt.Rows.Add(new object[] { row["ConstraintName"], row["Name"] });
        result = dt;
      }
      else if (collectionName == "ForeignKeyColumns")
      {
        // Foreign key columns are reduced to two columns: ForeignKey, taken from Constraint, and
        // Name.
        DataTable dt = new DataTable();
        dt.Columns.Add("ForeignKey", typeof(string));
        dt.Columns.Add("Name", typeof(string));
        foreach (DataRow row in result.Rows)
          dt.Rows.Add(new object[] { row["Constraint"], row["Name"] });
        result = dt;
      }

      return result;
    }

    /// <summary>
    /// The two SELECTs over sys.all_arguments return arguments that are REF CURSOR OUT or IN/OUT,
    /// for standalone and packaged routines. Packaged routines are named PACKAGE.NAME, and UNION
    /// leaves each routine once even if it has several such arguments. Both SELECTs get the same
    /// filter through {0}. With owner "SCOTT" and name "%", {0} becomes " AND  OWNER='SCOTT'  AND
    /// object_name LIKE '%' ". With a null owner and an empty name there is no filter, so every
    /// schema is listed.
    /// </summary>
    static private string Procedures(int iDataSource, string owner, string package_name, string object_name)
    {
      string procedure_sql = "  SELECT OWNER \"Schema\", OBJECT_NAME \"Name\"  FROM sys.all_arguments  WHERE DATA_TYPE='REF CURSOR' AND IN_OUT IN ('OUT', 'IN/OUT') AND PACKAGE_NAME IS NULL {0} " +
        "  UNION  SELECT OWNER \"Schema\", PACKAGE_NAME || '.' || OBJECT_NAME \"Name\"  FROM sys.all_arguments  WHERE DATA_TYPE='REF CURSOR' AND IN_OUT IN ('OUT', 'IN/OUT') AND PACKAGE_NAME IS NOT NULL {0} ";

      string like = "";
      if (owner != null)
      {
        // Single quotes are doubled so that the owner stays inside its SQL literal.
        like = " OWNER='" + owner.Replace("'", "''") + "' ";
      }
      if (object_name != null && object_name.Length > 0)
      {
        if (like != "")
          like += " AND ";
        // The name is upper-cased before quoting and compared with LIKE, so % and _ in it act as
        // wildcards.
        like += " object_name LIKE '" + object_name.ToUpper(CultureInfo.InvariantCulture).Replace("'", "''") + "' ";
      }
      if (like != "")
        like = " AND " + like;
      return String.Format(procedure_sql, new string[] { like }); ;
    }

    /// <summary>
    /// Every '.' splits the name, and each part is wrapped in double quotes only when
    /// OracleNameHelper says quoting is required. For A.B where only B needs quoting, the result is
    /// A."B".
    /// </summary>
    public override string QuoteName(string name)
    {
      string[] subNames = name.Split('.');
      string quotedName = "";
      for (int i = 0; i < subNames.Length; ++i)
      {
        if (quotedName != "")
          quotedName += ".";

        if (OracleNameHelper.IsIdentifierQuotingRequired(subNames[i]))
          quotedName += '"' + subNames[i] + '"';
        else
          quotedName += subNames[i];
      }
      return quotedName;
    }

    public override DataTable ExpandConnectionNode(IDbConnection connection, bool expandAll)
    {
      // Only the current user's node is listed, with the upper-cased UserId ("scott" becomes
      // "SCOTT"). All users are listed, with "%", when expandAll is set or UserId is empty.
      return ((OracleConnection)connection).GetSchema("users",
        new string[] { expandAll ? "%" : ((OracleConnection)connection).UserId == string.Empty ? "%" : ((OracleConnection)connection).UserId.ToUpper(CultureInfo.InvariantCulture) }
      );
    }

    public override void ConvertSelectCommand(IDbCommand command)
    {
      // A TableDirect command gets its text prepared by OracleNameHelper and returns early. Any
      // other command type has its parameters derived by the command builder.
      if (command.CommandType == CommandType.TableDirect)
      {
        OracleNameHelper.PrepareCommand((OracleCommand)command);
        return;
      }
      OracleCommandBuilder.DeriveParameters((OracleCommand)command);
    }

    public override void DeriveParameters(IDbCommand command)
    {
      // Any failure is replaced by a plain Exception whose message holds only the command text.
      try
      {
        OracleCommandBuilder.DeriveParameters((OracleCommand)command);
      }
      catch
      {
        throw new Exception(string.Format("Cannot derive parameters for stored procedure {0}", command.CommandText));
      }
    }

    public override string RemovePassword(string connectionString)
    {
			// The password is blanked by rebuilding the string through the connection string
			// builder.
			OracleConnectionStringBuilder csb = new OracleConnectionStringBuilder(connectionString);
      csb.Password = "";
      return csb.ToString();
    }

		public override string ProviderName
		{
			get { return "dotConnect for Oracle"; }
		}

		public override Type ConnectionType
		{
			get { return typeof(OracleConnection); }
		}
		public override Type DataAdapterType
		{
			get { return typeof(OracleDataAdapter); }
		}
		public override Type CommandBuilderType
		{
      get { return typeof(OracleCommandBuilder); }
		}

    /// <summary>
    /// These are the base names for new components. CreateCommand2 adds a counter to them, giving
    /// for example oracleCommand1.
    /// </summary>
    public override string CommandName
    {
      get { return "oracleCommand"; }
    }

    public override string DataAdapterName
    {
      get { return "oracleDataAdapter"; }
    }

    public override string CommandBuilderName
    {
      get { return "oracleCommandBuilder"; }
    }

    public override string ConnectionName
    {
      get { return "oracleConnection"; }
    }

    public override string HelpPrefix
    {
      get { return "ms-help://Devart.Data.Oracle/dcOracle/DataSetWizard.html#step"; }
    }

    public override string AssemblyName
    {
      get { return "Devart.Data.Oracle"; }
    }

    public override string GeneratorName
    {
      get { return "dcOracleDataSetGenerator"; }
    }

    public override string ProviderPrefix
    {
      get { return "Oracle"; }
    }

		public override string DbToolsProviderGuid
		{
			get { return OracleDbToolsProviderHelper.Instance.DbToolsProviderGuid; }
		}

		public override Type DataSetType
		{
			get { return typeof(OracleDataSet); }
		}

		public override string ToString()
		{
			return ProviderName;
		}

    public override bool IsFatalException(Exception ex)
    {
      // Only an OracleException can count as fatal, and Oci.IsFatalError decides which ones do.
      if (!(ex is OracleException))
        return false;

      return Oci.IsFatalError((OracleException)ex);
    }

    public override void ParseName(string fullName, string defaultDatabase, out string database, out string name)
    {
      OracleNameHelper.ParseQualifiedName(fullName, out database, out name);
      // When parsing gives no schema part, defaultDatabase is used. So "EMP" with default "SCOTT"
      // gives database "SCOTT".
      if (database == null || database.Length == 0)
        database = defaultDatabase;
    }

    public override void ParseUnquotedName(string fullName, string defaultDatabase, out string database, out string name)
    {
      // The name is not split and the default is ignored, so "SCOTT.EMP" comes back whole with a
      // null database.
      database = null;
      name = fullName;
    }

    public override Type ProviderFactoryType
    {
			get { return typeof(OracleProviderFactory); }
    }

		public override string ProviderGuid 
		{
			get { return OracleConnectionHelperService.ProviderGuidText; }
    }

		public override ConnectionHelperService CreateConnectionHelper(IServiceProvider serviceProvider, IIdeProject project)
		{
			return new OracleConnectionHelperService(serviceProvider, project);
		}

		public override bool CompareConnectionStrings(string connString1, string connString2)
		{
			// Both whole strings are lower-cased with the current culture before parsing, so
			// values differing only in case count as equal. Blanking both passwords makes strings
			// that differ only in password compare equal as well. A null argument throws at
			// ToLower.
			OracleConnectionStringBuilder csb1 = new OracleConnectionStringBuilder(connString1.ToLower());
			OracleConnectionStringBuilder csb2 = new OracleConnectionStringBuilder(connString2.ToLower());
			csb1.Password = String.Empty;
			csb2.Password = String.Empty;
			return csb1.EquivalentTo(csb2);
		}

		public override string InvariantProviderName
		{
			get { return "Devart.Data.Oracle"; }
		}

    public override bool UseSchemaInsteadOfDatabase
    {
      get { return true; }
    }

    public override void GenerateUpdateCommands(IDbDataAdapter adapter, Devart.Common.RefreshRowMode refreshRowMode, ConflictOption conflictOption)
    {
      // The builder uses the requested refresh mode and conflict option and quotes identifiers.
      // Only commands the adapter does not already have are generated. A command the builder fails
      // to produce stays null, and the remaining commands are still tried.
      OracleCommandBuilder builder = new OracleCommandBuilder((OracleDataAdapter)adapter);
      builder.RefreshMode = refreshRowMode;
      builder.ConflictOption = conflictOption;
      builder.Quoted = true;
      if (adapter.InsertCommand == null)
      {
        try
        {
          adapter.InsertCommand = builder.GetInsertCommand(true);
        }
        catch
        {
        }
      }
      if (adapter.UpdateCommand == null)
      {
        try
        {
          adapter.UpdateCommand = builder.GetUpdateCommand(true);
        }
        catch
        {
        }
      }
      if (adapter.DeleteCommand == null)
      {
        try
        {
          adapter.DeleteCommand = builder.GetDeleteCommand(true);
        }
        catch
        {
        }
      }
    }

    public override void GenerateUniqueConstraints(IDbConnection conn, DataTable table, string schemaName)
    {
      // These calls go to the connection's GetSchema, not to the override above, so their
      // restrictions are in the connection's own order.
      DataTable Indexes = ((OracleConnection)conn).GetSchema("Indexes", new string[] { null, null, schemaName, table.TableName });
      DataTable IndexColumns = ((OracleConnection)conn).GetSchema("IndexColumns", new string[] { null, null, schemaName, table.TableName, null });
      ArrayList PrimaryKey = new ArrayList();
      foreach (DataColumn column_pk in table.PrimaryKey)
        PrimaryKey.Add(column_pk.ColumnName);

      ArrayList uniqueIndexNames = new ArrayList();
      foreach (DataRow rowIndexes in Indexes.Rows)
      {
         // Only indexes whose IsUnique value is exactly "Yes" are taken.
         if ((string)rowIndexes["IsUnique"]=="Yes")
           uniqueIndexNames.Add((string)rowIndexes["Name"]);
      }
      Hashtable uniqueIndexColumns = new Hashtable();
      foreach (string str in uniqueIndexNames)
      {
        ArrayList ac = new ArrayList();
        foreach (DataRow dr in IndexColumns.Rows)
        {
          if ((string)dr["Index"] == str)
            ac.Add((string)dr["Name"]);
        }
        // Hashtable.Add throws if the Indexes result lists the same unique index name twice.
        uniqueIndexColumns.Add(str, ac);
      }

      foreach (string str in uniqueIndexColumns.Keys)
      {
        int PKmatch = 0;
        ArrayList ac = (ArrayList)uniqueIndexColumns[str];
        List<DataColumn> columns = new List<DataColumn>();
        for (int i = 0; i < ac.Count; i++)
        {
          if (PrimaryKey.Contains((string)ac[i]))
            PKmatch++;
          if (table.Columns[(string)ac[i]] != null)
            columns.Add(table.Columns[(string)ac[i]]);
        }
        // An index is skipped when its columns include every primary key column. With PK (ID),
        // indexes on (ID) and on (ID, EMAIL) are skipped, and one on (EMAIL) is added. A table
        // without a primary key never skips.
        if (!(PKmatch == table.PrimaryKey.Length && table.PrimaryKey.Length != 0))
        {
          // An index is added only if every one of its columns exists in the DataTable; one
          // missing column drops the whole index.
          if (columns.Count != 0 && columns.Count == ac.Count)
            table.Constraints.Add(new UniqueConstraint(columns.ToArray()));
        }
      }
    }

		#region IDataAdapterEditor

		/// <summary>
		/// This adapter editor runs inside the dataset wizard. Its IDswConnectionsProvider methods
		/// list the wizard's connections and add new ones to it.
		/// </summary>
		private class WizardAdapterEditorForm : OracleDataAdapterEditorForm, IDswConnectionsProvider
		{
			protected override IContainer GetContainer()
			{
				// The designer host's container is used when there is a host; otherwise the
				// wizard's own container is used.
				if (wizard.DesignerHost != null) return wizard.DesignerHost.Container;
				return wizard.Container;
			}

			private DataSetWizard wizard;

			private string tableName;
			/// <summary>
			/// wizard and tableName are assigned before InitDataAdapter, so any override that runs
			/// during it can read them.
			/// </summary>
			public WizardAdapterEditorForm(DataSetWizard wizard_, string tableName_, bool hideUpdate) : base(false)
			{
				if (hideUpdate)
				{
					HideUpdateTabs();
				}
				wizard = wizard_;
				tableName = tableName_;
				InitDataAdapter();
			}

			public System.Collections.ArrayList GetConnections()
			{
				return DbDswHelperService.GetWizardConnections(wizard);
			}

			public void AddConnection(string name, DesignConnection cnDesc)
			{
				DbDswHelperService.AddWizardConnection(wizard, name, cnDesc);
			}

			protected override IDbCommand CreateCommand2(string commandNameSuffix)
			{
				// The connection is the dataset's own when the wizard's DataSet is a DbDataSet;
				// otherwise it is null.
				IDbCommand command = wizard.Provider.CreateCommand(String.Empty, wizard.DataSet is Devart.Common.DbDataSet ? ((Devart.Common.DbDataSet)wizard.DataSet).Connection : null);
        string commandName;
        if (commandNameSuffix != String.Empty)
          commandName = DesignHelpers.GetCommandName(command) + commandNameSuffix;
        else
          commandName = wizard.Provider.CommandName;
        // The counter starts at 1 and grows until the name is free. The designer host's container
        // is searched first, and only when a host exists; then the wizard's container is searched.
        // If oracleCommand1 and oracleCommand2 are taken, the result is oracleCommand3.
        int iteration = 1;
		    string uniqueName = commandName + iteration.ToString();
        if (wizard.DesignerHost != null)
        while (wizard.DesignerHost.Container.Components[uniqueName] != null)
        {
          iteration++;
          uniqueName = commandName + iteration.ToString();
        }
        while (wizard.Container.Components[uniqueName] != null)
        {
          iteration++;
		      uniqueName = commandName + iteration.ToString();
        }
		    // The command is registered only in the wizard's container.
		    wizard.Container.Add((command as IComponent), uniqueName);
		    return command;
			}

			protected override void PreviewAdapter()
			{
				PreviewDataAdapter(wizard.Project);
			}

			protected override bool PickAdapterConnection()
			{
				// After a connection is picked for the select command, it is copied to the insert,
				// update and delete commands, so all three must already exist.
				if (DataAdapterDesigner.PickConnection(localDataAdapter.SelectCommand, false, this))
				{
					localDataAdapter.InsertCommand.Connection = localDataAdapter.SelectCommand.Connection;
					localDataAdapter.UpdateCommand.Connection = localDataAdapter.SelectCommand.Connection;
					localDataAdapter.DeleteCommand.Connection = localDataAdapter.SelectCommand.Connection;
					return true;
				}

				return false;
			}

			protected override void InitializeForm()
			{
				// The caption read before base.Init is kept as the prefix. A caption C with table
				// EMP becomes "C: EMP".
				string text = Text;
				base.Init ();
				if (tableName != null && tableName != String.Empty)
					Text = text + ": " + tableName;
			}
		}
		#endregion
  }

  /// <summary>
  /// The Guid attribute gives the generator a fixed COM identity. The class name strings below are
  /// the full names written into generated code.
  /// </summary>
  [Guid("A784636A-1C5D-EB37-5CDD-3340E4CF3515")]
  public sealed class OracleDataSetGenerator : DataSetGenerator
  {
    protected override string DataSetClassName
    {
      get { return "Devart.Data.Oracle.OracleDataSet"; }
    }

    protected override string DataTableClassName
    {
      get { return "Devart.Data.Oracle.OracleDataTable"; }
    }

    protected override string ConnectionClassName
    {
      get { return "Devart.Data.Oracle.OracleConnection"; }
    }

    /// <summary>
    /// Only Cursor parameters are changed. The first generated assignment to a property named
    /// DbType is rewritten to set OracleDbType to OracleDbType.Cursor, and the loop then stops. All
    /// other parameters keep the base output.
    /// </summary>
    protected override void ExtendParameterInit(DbParameter param, CodeDom.CodeStatementCollection statements)
    {
      OracleParameter prm = (OracleParameter)param;
      if (prm.OracleDbType == OracleDbType.Cursor)
      {
        foreach (Object o in statements)
        {
          if (o is CodeDom.CodeAssignStatement)
          {
            CodeDom.CodeAssignStatement assignStatement = (CodeDom.CodeAssignStatement)o;
            if (assignStatement.Left is CodeDom.CodePropertyReferenceExpression)
            {
              CodeDom.CodePropertyReferenceExpression leftExpr = (CodeDom.CodePropertyReferenceExpression)assignStatement.Left;
              if (leftExpr.PropertyName == "DbType")
              {
                leftExpr.PropertyName = "OracleDbType";
                assignStatement.Right = new CodeDom.CodeFieldReferenceExpression(new CodeDom.CodeTypeReferenceExpression(typeof(OracleDbType)), prm.OracleDbType.ToString());
                break;
              }
            }
          }
        }
      }
    }
  }

	public class OracleConnectionStringEditor : ModalEditor
	{
		protected override Form CreateForm(object instance)
		{
			// The form receives the editor's service provider and a DesignConnection built from
			// the component's current connection string. The component's Name is used for both
			// name arguments.
			OracleConnectionEditorForm form = new OracleConnectionEditorForm(provider);
			form.Component = (OracleConnection)instance;
			string name = ((OracleConnection)instance).Name;
			DesignConnection cnnDesignerInfo = new DesignConnection(((OracleConnection)instance).ConnectionString, name, name, SourceType.Component, (DbConnection)instance, null);
			form.DesignConnection = cnnDesignerInfo;

			IDesignerHost designerHost = (IDesignerHost)provider.GetService(typeof(IDesignerHost));
			ConnectionDesigner designer = (ConnectionDesigner)designerHost.GetDesigner((IComponent)instance);

			return form;
		}

		protected override object GetValue()
		{
			// The edited value is read back from the form's component after the form closes.
			return ((OracleConnection)((OracleConnectionEditorForm)form).Component).ConnectionString;
		}
	}

	public class OracleNumberMappingValueTypeEditor : PopUpEditor
	{
		/// <summary>
		/// The list always holds the same 12 CLR numeric and bool types, in this order.
		/// </summary>
		protected override ArrayList GetValues(object instance)
		{
			ArrayList valueList = new ArrayList();
			valueList.AddRange(new object[] {
				typeof(sbyte), typeof(byte), typeof(short), typeof(int), typeof(long),
				typeof(ushort), typeof(uint), typeof(ulong), typeof(float), typeof(double),
				typeof(decimal), typeof(bool)});
			return valueList;
		}
	}

	/// <summary>
	/// Reads the Direct and Home entries from connection properties. These come from the instance
	/// itself or from the Instance of a type descriptor context. Anything else has no properties,
	/// which gives false and "".
	/// </summary>
	internal class ConnectionPropertyHelper
	{
		public static bool IsDirectConnection(object instance)
		{
			IDataConnectionProperties properties = GetProps(instance);
			if (properties != null)
				return properties.Contains("Direct") && (bool)properties["Direct"];
			return false;
		}

		public static string GetHomeName(object instance)
		{
			IDataConnectionProperties properties = GetProps(instance);
			if (properties != null)
				return properties.Contains("Home") && !String.IsNullOrEmpty(properties["Home"] as string) ? properties["Home"] as string : "";
			return "";
		}

		private static IDataConnectionProperties GetProps(object instance)
		{
			IDataConnectionProperties properties = instance as IDataConnectionProperties;
			if (properties != null)
			{
				return properties;
			}
			else
			{
				ITypeDescriptorContext context = instance as ITypeDescriptorContext;
				if (context != null)
					properties = context.Instance as IDataConnectionProperties;
				return properties;
			}
		}
	}

	public class OracleConnectionHomeEditor : PopUpEditor
	{
		private const string defOption = "(Default)";

		/// <summary>
		/// "(Default)" always comes first, followed by the name of each installed home.
		/// </summary>
		protected override ArrayList GetValues(object instance)
		{
			ArrayList values = new ArrayList();
			values.Add(defOption);
			foreach (OracleHome oracleHome in OracleConnection.Homes)
				values.Add(oracleHome.Name);
			return values;
		}

		protected override void SetValue(ITypeDescriptorContext context, object listItem, ref object value)
		{
			// Choosing "(Default)" stores an empty string, not the label.
			if ((string)listItem == defOption)
				value = String.Empty;
			else
				value = listItem;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// A drop-down is shown at once for an OracleConnection without Direct. Otherwise the
			// helper decides, and its result returns from inside the try. The builder check below
			// is reached only after a FileNotFoundException, and anything unrecognised gets no
			// editor.
			if (context == null || context.Instance == null)
				return UITypeEditorEditStyle.None;

			OracleConnection connection = context.Instance as OracleConnection;
			if (connection != null && !connection.Direct)
				return UITypeEditorEditStyle.DropDown;

		  try
		  {
		    if (ConnectionPropertyHelper.IsDirectConnection(context))
		      return UITypeEditorEditStyle.None;
		    else
		      return UITypeEditorEditStyle.DropDown;
      }
      catch(System.IO.FileNotFoundException)
      {
      }

			OracleConnectionStringBuilder csb = context.Instance as OracleConnectionStringBuilder;
			if (csb != null)
			{
				if (csb.Direct)
					return UITypeEditorEditStyle.None;
				else
					return UITypeEditorEditStyle.DropDown;
			}

			return UITypeEditorEditStyle.None;
		}
	}

	public class OracleConnectionServerEditor : PopUpEditor
	{
		protected override ArrayList GetValues(object instance)
		{
			// The list is rebuilt on every call. Any Direct flag, from the connection, the helper
			// or the builder, returns an empty list. Later sources replace the home: the helper's
			// non-empty Home replaces the connection's, and a builder's Home replaces both. The
			// servers for the final home are then listed.
			DynamicValueList = true;
			ArrayList values = new ArrayList();

			string home = "";

			OracleConnection connection = component as OracleConnection;
			if (connection != null)
			{
				home = connection.Home;
				if (connection.Direct)
					return values;
			}

		  try
		  {
        if (ConnectionPropertyHelper.IsDirectConnection(instance))
				  return values;
			  else {
          string customHome = ConnectionPropertyHelper.GetHomeName(instance);
				  if (!string.IsNullOrEmpty(customHome))
					  home = customHome;
        }
      }
      catch(System.IO.FileNotFoundException)
      {
      }

			OracleConnectionStringBuilder csb = component as OracleConnectionStringBuilder;
			if (csb != null)
			{
				home = csb.Home;
				if (csb.Direct)
					return values;
			}

			String[] serverInfo = OracleConnection.GetServerList(home);
			for(int i = 0; i < serverInfo.Length; i++)
				values.Add(serverInfo[i]);

			return values;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// The same decision order as OracleConnectionHomeEditor.GetEditStyle applies here.
			if (context == null || context.Instance == null)
				return UITypeEditorEditStyle.None;

			OracleConnection connection = context.Instance as OracleConnection;
			if (connection != null && !connection.Direct)
				return UITypeEditorEditStyle.DropDown;

		  try
		  {
		    if (ConnectionPropertyHelper.IsDirectConnection(context))
		      return UITypeEditorEditStyle.None;
		    else
		      return UITypeEditorEditStyle.DropDown;
      }
      catch(System.IO.FileNotFoundException)
      {
      }

			OracleConnectionStringBuilder csb = context.Instance as OracleConnectionStringBuilder;
			if (csb != null)
			{
				if (csb.Direct)
					return UITypeEditorEditStyle.None;
				else
					return UITypeEditorEditStyle.DropDown;
			}

			return UITypeEditorEditStyle.None;
		}
  }

  public class OracleCommandBuilderDesigner : CommandBuilderDesigner
  {
    /// <summary>
    /// New command builders get ConflictOption.OverwriteChanges before the base initialization
    /// runs.
    /// </summary>
    public override void InitializeNewComponent(IDictionary defaultValues)
    {
      ((OracleCommandBuilder)Component).ConflictOption = ConflictOption.OverwriteChanges;
      base.InitializeNewComponent(defaultValues);
    }
  }

  public class OracleCommandTextEditor : ModalEditor
  {
    /// <summary>
    /// This opens the shared command editor on its text tab; OracleCommandParametersEditor opens
    /// the same form on its parameters tab.
    /// </summary>
    protected override Form CreateForm(object instance)
    {
      OracleCommandEditorForm commandDesigner = new OracleCommandEditorForm();
      commandDesigner.Component = (OracleCommand)instance;
      commandDesigner.SelectTextTab();
      return commandDesigner;
    }

    protected override object GetValue()
    {
      return ((OracleCommand)((OracleCommandEditorForm)form).Component).CommandText;
    }
  }

  public class OracleCommandParametersEditor : ModalEditor
  {
    protected override Form CreateForm(object instance)
    {
      OracleCommandEditorForm commandDesigner = new OracleCommandEditorForm();
      commandDesigner.Component = (OracleCommand)instance;
      commandDesigner.SelectParametersTab();
      return commandDesigner;
    }

    protected override object GetValue()
    {
      return ((OracleCommand)((OracleCommandEditorForm)form).Component).Parameters;
    }
  }

  public class OracleScriptTextEditor : ModalEditor
  {
    protected override Form CreateForm(object instance)
    {
      OracleScriptEditorForm scriptDesigner = new OracleScriptEditorForm(provider);
      scriptDesigner.Component = (OracleScript)instance;
      return scriptDesigner;
    }

    protected override object GetValue()
    {
      return ((OracleScript)((OracleScriptEditorForm)form).Component).ScriptText;
    }
  }

  public class OraclePackageNameEditor : DropDownDatadaseObjectEditor
  {
    /// <summary>
    /// A null connection gives an empty list. Otherwise the connection is opened and package names
    /// are read from all_objects as OWNER.NAME when allSchema is set, or from user_objects. Decode
    /// marks invalid packages, so SCOTT.PKG becomes "SCOTT.PKG (INVALID)", and the list is sorted
    /// by that text.
    /// </summary>
    protected override IList GetItems(bool allSchema, object instance)
    {
      ArrayList ret = new ArrayList();
      DynamicValueList = true;

      OracleConnection conn = ((OraclePackage)instance).Connection;
      if (conn != null)
      {
        conn.Open();

        string sql;
        if (allSchema)
          sql = "SELECT owner || '.' || object_name || " +
                "Decode(status, 'INVALID', ' (INVALID)', '') " +
                "package_name FROM all_objects WHERE object_type = 'PACKAGE' ORDER BY 1";
        else
          sql = "SELECT object_name || " +
                "Decode(status, 'INVALID', ' (INVALID)', '') " +
                "package_name FROM user_objects WHERE object_type = 'PACKAGE' ORDER BY 1";

        OracleCommand cmd = new OracleCommand(sql, conn);
        OracleDataReader reader = cmd.ExecuteReader();
        while (reader.Read())
          ret.Add(reader.GetString(0));
      }
      return ret;
    }
  }

  public class OracleLoaderTableNameEditor : DropDownDatadaseObjectEditor
  {
    protected override IList GetItems(bool allSchema, object instance)
    {
      DynamicValueList = true;

      // Table names come from OracleNameHelper for the loader's connection, and the list is
      // rebuilt on every call.
      return OracleNameHelper.GetTableNames(((OracleLoader)instance).Connection, allSchema);
    }
  }

  public class OracleMonitorDesigner : DbMonitorDesigner
  {
  }

}
