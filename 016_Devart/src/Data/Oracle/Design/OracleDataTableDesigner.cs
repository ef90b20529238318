/*
 * Oracle variant of the data table designer: it supplies the Oracle editor form and command, hands
 * out an Oracle connection helper through its service lookup, and uses the shared Oracle tools
 * helper instance. On initialization it registers a component event monitor for OracleDataTable
 * over its command and connection properties, and switches the shared utilities into design mode.
 */
#region Using Directives

using System;
using System.ComponentModel.Design;
using System.Reflection;
using System.Data;
using System.Windows.Forms;
using System.Security;
using System.Security.Permissions;

using Devart.Common;
using Devart.Common.Design;

using EnvDTE;
using VSLangProj;

#endregion

namespace Devart.Data.Oracle.Design
{
  internal class OracleDataTableDesigner : DataTableDesigner
  {
    private IDesignerHost host;
    private ComponentEventMonitor eventMonitor;

    protected override Form CreateEditorForm(DbDataTable dbTable, IDesignerHost h)
    {
      // The cast assumes the designed table is an OracleDataTable; the designer host is handed to
      // the form along with it.
      return new OracleDataTableEditorForm((OracleDataTable)dbTable) { DesignerHost = h };
    }

    protected override IDbCommand CreateCommand()
    {
      return new OracleCommand();
    }

    public override void Initialize(System.ComponentModel.IComponent component)
    {
      // The base must initialize first, because the host cached next is read from its DesignerHost
      // property.
      base.Initialize(component);
      host = DesignerHost;

      // DeclaredOnly limits each lookup to properties declared on OracleDataTable itself; a
      // property that is only inherited would yield null in this array.
      eventMonitor = ComponentEventMonitor.RegisterEvent(host, typeof(OracleDataTable), true, new PropertyInfo[] {
        typeof(OracleDataTable).GetProperty("SelectCommand", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly),
        typeof(OracleDataTable).GetProperty("UpdateCommand", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly),
        typeof(OracleDataTable).GetProperty("InsertCommand", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly),
        typeof(OracleDataTable).GetProperty("DeleteCommand", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly),
        typeof(OracleDataTable).GetProperty("Connection", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)}
      );

      // This sets a static flag, so it affects all code reading Utils.DesignMode, not only this
      // designer.
      Utils.DesignMode = true;
    }

    protected override object GetService(Type serviceType)
    {
      // A new helper is created on each request, with this designer passed in; other service types
      // go to the base lookup.
      if (serviceType == typeof(ConnectionHelperService))
        return new OracleConnectionHelperService(this, null);

      return base.GetService(serviceType);
    }

    protected override DbToolsProviderHelper DbToolsProviderHelper
    {
      get
      {
        return OracleDbToolsProviderHelper.Instance;
      }
    }
  }
}
