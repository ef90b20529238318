/*
 * Factory overrides give the base designer Oracle commands, connections, adapters, parameters and
 * editor forms. Parameter derivation and parameter creation add Oracle handling on top of the base
 * behavior. The adapter editor is a nested form that holds the designer's container and shows the
 * component name in its title.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Data;
using System.Data.Common;
using Devart.Data.Oracle;
using Devart.Common;
using Devart.Common.Design;

using System.Web.UI.WebControls;

namespace Devart.Data.Oracle.Design
{
  [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
  internal class OracleDataSourceDesigner : DbDataSourceDesigner
  {
    internal override DbCommand NewCommand() { return new OracleCommand(); }

    internal override DbConnection NewConnection() { return new OracleConnection(); }

    internal override Devart.Common.DbDataAdapter NewDataAdapter() { return new OracleDataAdapter(); }

    internal override CommandEditorForm NewCommandEditorForm() { return new OracleCommandEditorForm(); }
    internal override DbParameter NewParameter() { return new OracleParameter(); }
    internal override DataAdapterEditorForm  NewDataAdapterEditorForm(IContainer container, string componentName) { return new DataSourceAdapterEditorForm(container, componentName); }

    private class DataSourceAdapterEditorForm : OracleDataAdapterEditorForm
    {
      private IContainer container;
      private readonly string componentName;

      public DataSourceAdapterEditorForm(IContainer container, string componentName) : base(true)
      {
        this.container = container;
        this.componentName = componentName;
        // Both fields are assigned before this call, so the Form and Init overrides see them if
        // the call reaches them.
        InitDataAdapter();
      }

      /// <summary>
      /// Returns the container passed in by the designer, not one the form creates.
      /// </summary>
      protected override IContainer Form { get { return container; } }

      protected override void Init()
      {
        base.Init();

        Text = "OracleDataSource Editor: " + componentName;
      }

    }

    protected override void DeriveParameters(string providerName, DbCommand command)
    {
      // Only this exact provider name uses Oracle's command builder, and the cast expects an
      // OracleCommand; any other name falls back to the base.
      if (providerName == "Devart.Data.Oracle")
      {
        Devart.Data.Oracle.OracleCommandBuilder.DeriveParameters((Devart.Data.Oracle.OracleCommand)command);
      }
      else
        base.DeriveParameters(providerName, command);
    }

    protected override DbParameter NewParameter(Parameter param)
    {
      OracleParameter result = (OracleParameter)base.NewParameter(param);

      // For example, DbType.Object with default value "Devart.Data.Oracle.OracleCursor" becomes a
      // Cursor parameter; any other combination keeps the base settings.
      if (param.DbType == DbType.Object && param.DefaultValue == "Devart.Data.Oracle.OracleCursor")
        result.OracleDbType = Devart.Data.Oracle.OracleDbType.Cursor;

      return result;
    }

    /// <summary>
    /// Each read builds a new helper service from the component's site, with no IDE project.
    /// </summary>
    public override ConnectionHelperService ConnectionHelperService { get { return new OracleConnectionHelperService((IServiceProvider)Component.Site, (IIdeProject)null); } }

  }
}
