/*
 * Supplies the Oracle-specific pieces of a data source designer: each factory override returns a
 * new Oracle command, connection, data adapter, parameter or editor form for the shared base class
 * to work with. Parameter handling is adapted too, deriving command parameters through the Oracle
 * command builder and turning web parameters that name the Oracle cursor type into cursor
 * parameters. A private editor subclass titles its window with the string it is given.
 */
#region Using Directives

using System;
using System.Data.Common;
using System.Data;
using System.Security;
using System.Security.Permissions;
using System.Web.UI.WebControls;

using Devart.Common.Design;

#endregion

namespace Devart.Data.Oracle.Design
{
  /// <summary>
  /// Code access security demands unmanaged-code permission from every caller before this designer
  /// can be used.
  /// </summary>
  [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
  internal class OracleDataSourceDesigner : DataSourceDesignerBase
  {
    internal override DbCommand CreateDbCommand()
    {
      return new OracleCommand();
    }

    internal override DbConnection CreateConnection()
    {
      return new OracleConnection();
    }

    internal override Devart.Common.DbDataAdapter CreateDataAdapter()
    {
      return new OracleDataAdapter();
    }

    internal override CommandEditorForm CreateCommandEditorForm()
    {
      return new OracleCommandEditorForm();
    }

    internal override DbParameter CreateDbParameter()
    {
      return new OracleParameter();
    }

    /// <summary>
    /// The provider name is passed on as the editor's second constructor argument, which ends up in
    /// the editor's window title.
    /// </summary>
    internal override DataAdapterEditorForm CreateDataAdapterEditorForm(System.ComponentModel.IContainer container, string providerName)
    {
      return new DataAdapterEditor(container, providerName);
    }

    protected override void DeriveParameters(string ns, DbCommand command)
    {
      // Only this exact namespace string selects the Oracle builder, and the command is then cast
      // to OracleCommand, so another command type would throw here; any other namespace falls back
      // to the base behaviour.
      if (ns == "Devart.Data.Oracle")
        OracleCommandBuilder.DeriveParameters((OracleCommand)command);
      else
        base.DeriveParameters(ns, command);
    }

    protected override DbParameter CreateParameterFromWebParameter(Parameter p)
    {
      OracleParameter parameter = (OracleParameter)base.CreateParameterFromWebParameter(p);
      
      // A web parameter declared as DbType.Object whose default value is exactly the OracleCursor
      // type name becomes a cursor parameter; every other parameter keeps what the base produced.
      if (p.DbType == DbType.Object && p.DefaultValue == "Devart.Data.Oracle.OracleCursor")
        parameter.OracleDbType = OracleDbType.Cursor;

      return parameter;
    }

    public override ConnectionHelperService ConnectionHelperService
    {
      get
      {
        // A fresh helper is built on every read, bound to the component's site.
        return new OracleConnectionHelperService(Component.Site, null);
      }
    }

    private class DataAdapterEditor : OracleDataAdapterEditorForm
    {
      public DataAdapterEditor(System.ComponentModel.IContainer container, string connectionString)
        : base(true)
      {
        this.container = container;
        this.connectionString = connectionString;
        // The fields are assigned first so their values are already in place when adapter
        // initialization runs.
        InitDataAdapter();
      }

      protected override System.ComponentModel.IContainer GetContainer()
      {
        return container;
      }

      protected override void InitializeEditor()
      {
        base.Init();

        Text = "OracleDataSource Editor: " + connectionString;
      }
    }
  }
}
