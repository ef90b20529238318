/*
 * Designer for OracleDataSet. Initialize registers a ComponentEventMonitor on the data set's
 * Connection property and switches on the shared design-mode flag. The class also gives the base
 * designer the Oracle table editor form, the data set type and the provider prefix.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Data;
using System.Windows.Forms;
using System.Reflection;
using System.Data.Common;
using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Design
{
  public class OracleDataSetDesigner : DbDataSetDesigner
  {
    private ComponentEventMonitor monitor;

    public override void Initialize(IComponent component)
    {
      base.Initialize(component);
      // ccs is available only after base.Initialize, which is why this call follows it. The lookup
      // uses DeclaredOnly, so Connection must be declared on OracleDataSet itself.
      monitor = ComponentEventMonitor.RegisterEvent(ccs, 
                typeof(OracleDataSet),
                true,
                typeof(OracleDataSet).GetProperty("Connection", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly));
      // Static setting shared by every component, not kept per designer.
      Devart.Common.Utils.DesignMode = true;
    }

    #region DataSet properties

    protected override Form CreateTableEditorForm(DbDataTable table)
    {
      // The cast throws unless the table is an OracleDataTable.
      OracleDataTableEditorForm tableForm = new OracleDataTableEditorForm((OracleDataTable)table);
      // The form receives the designer host before it is returned for display.
      tableForm.DesignerHost = (IDesignerHost)GetService(typeof(IDesignerHost));
      return tableForm;
    }

    #endregion DataSet properties

    #region Misc methods

    protected override Type DataSetType
    {
      get { return typeof(OracleDataSet); }
    }

    protected override String ProviderPrefix
    {
      get { return "Oracle"; }
    }

    #endregion
  }
}
