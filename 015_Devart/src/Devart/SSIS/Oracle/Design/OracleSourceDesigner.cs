/*
 * Designer form for the Oracle source component that fills the base editor's object browser and
 * builds queries from what the user picks. LoadTables and LoadColumns query Oracle's ALL_TABLES,
 * ALL_VIEWS and ALL_TAB_COLUMNS dictionary views on the given connection and return quoted names.
 * These queries are limited to the connected user's schema unless the show-all-schemas button is
 * checked. BuildTableSelect and BuildViewSelect turn a chosen node into a SELECT * query and add
 * the schema prefix only in show-all mode. LoadSchemaData wraps the current query text in an
 * adapter after replacing its variable tokens, and IsSupportedConnection limits the choice to
 * Oracle connection managers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Devart.Common;
using Devart.Data.Oracle;
using Devart.SSIS.Common.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Oracle.Design
{
  //UIForm for Oracle Source
  internal class OracleSourceDesigner : SourceEditorForm
  {
    /// <summary>
    /// {0} is either empty or a schema followed by a dot, and {1} is the object name. For example,
    /// schema HR and table EMP in show-all mode give SELECT * FROM HR.EMP, using the names as
    /// stored in the nodes.
    /// </summary>
    private const string SelectQueryFormat = "SELECT * FROM {0}{1}";

    public OracleSourceDesigner(IServiceProvider serviceProvider, IDTSComponentMetaData100 metaData, Variables variables, Connections connections, bool executingInDesigner)
      : base(serviceProvider, metaData, variables, connections, executingInDesigner)
    {
      Icon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Oracle.Images.oraclesource.ico"));
    }

    //overriden
    public override DbDataAdapter LoadSchemaData(IDbConnection conn)
    {
      // The cast throws if a non-Oracle connection is passed in.
      return new OracleDataAdapter(product.ReplaceVariableTokens(variables, QueryText), (OracleConnection)conn);
    }

    //overriden
    protected override List<BrowserNode> LoadTables(IDbConnection connection)
    {
      // Stays empty when the connection is not an OracleConnection.
      List<BrowserNode> ret = new List<BrowserNode>();

      OracleConnection conn = connection as OracleConnection;
      if (conn != null)
      {
        // In show-all mode OWNER is compared with itself, which matches every row. Otherwise the
        // user name is upper-cased and its single quotes doubled so it fits inside a SQL literal,
        // e.g. o'neil becomes 'O''NEIL'.
        string ownerFilter = showAllSchemasButton.Checked ? "t1.OWNER" : String.Format("'{0}'", conn.GetUserName().ToUpper().Replace("'", "''"));

        string queryTables = String.Format("SELECT t1.OWNER AS \"Schema\", t1.TABLE_NAME AS \"Name\" FROM SYS.All_Tables t1 WHERE t1.OWNER={0} ORDER BY t1.OWNER, t1.TABLE_NAME", ownerFilter);
        string queryViews = String.Format("SELECT t1.OWNER AS \"Schema\", t1.VIEW_NAME AS \"Name\" FROM SYS.all_views t1 WHERE OWNER={0}", ownerFilter);
        OracleCommand cmd = new OracleCommand(queryTables, conn);
        BrowserNode tn;

        using (OracleDataReader reader = cmd.ExecuteReader())
        {
          while (reader.Read())
          {
            tn = new TableNode(NameUtil.QuoteName(reader.GetString("Name")))
            {
              Schema = NameUtil.QuoteName(reader.GetString("Schema"))
            };
            ret.Add(tn);
          }
        }

        // The same command is reused for views. The first reader has already been disposed, so the
        // second execution can run.
        cmd.CommandText = queryViews;

        using (OracleDataReader reader = cmd.ExecuteReader())
        {
          while (reader.Read())
          {
            tn = new ViewNode(NameUtil.QuoteName(reader.GetString("Name")))
            {
              Schema = NameUtil.QuoteName(reader.GetString("Schema"))
            };
            ret.Add(tn);
          }
        }
      }
      return ret;
    }

    //overriden
    protected override List<ColumnNode> LoadColumns(IDbConnection connection)
    {
      List<ColumnNode> ret = new List<ColumnNode>();
      OracleConnection conn = connection as OracleConnection;
      if (conn != null)
      {
        // Uses the same owner filter as LoadTables, so the columns always match the listed tables.
        string ownerFilter = showAllSchemasButton.Checked ? "t1.OWNER" : String.Format("'{0}'", conn.GetUserName().ToUpper().Replace("'", "''"));

        OracleCommand cmd = new OracleCommand(String.Format(@"
           SELECT t1.OWNER AS ""Schema"", t1.TABLE_NAME AS ""Table"", t1.COLUMN_NAME AS ""Name"", DATA_TYPE AS ""DataType"", NULLABLE AS ""Nullable""
           FROM SYS.ALL_TAB_COLUMNS t1
           WHERE t1.OWNER={0}
           ORDER BY t1.OWNER, t1.TABLE_NAME", ownerFilter), conn);
        using (OracleDataReader reader = cmd.ExecuteReader())
        {
          while (reader.Read())
          {
            ColumnNode cn = new ColumnNode(NameUtil.QuoteName(reader.GetString("Name")),
              reader.GetString("DataType"))
              {
                Schema = NameUtil.QuoteName(reader.GetString("Schema")),
                Parent = NameUtil.QuoteName(reader.GetString("Table")),
                Nullable = String.Equals(reader.GetString("Nullable"), "y", StringComparison.InvariantCultureIgnoreCase)
              };
            ret.Add(cn);
          }
        }
      }
      return ret;
    }

    //overriden
    protected override bool IsSupportedConnection(ConnectionManager connectionManager)
    {
      if (connectionManager == null)
        return false;
      return connectionManager.InnerObject is OracleConnectionManager;
    }

    //overriden
    protected override string BuildTableSelect(TableNode table)
    {
      // The schema prefix is added only in show-all mode. Otherwise the name resolves against the
      // connected user's default schema.
      string ownerStr = showAllSchemasButton.Checked ? (table.Schema + ".") : string.Empty;
      return String.Format(SelectQueryFormat, ownerStr, table.Name);
    }

    //overriden
    protected override string BuildViewSelect(ViewNode view)
    {
      string ownerStr = showAllSchemasButton.Checked ? (view.Schema + ".") : string.Empty;
      return String.Format(SelectQueryFormat, ownerStr, view.Name);
    }
  }
}
