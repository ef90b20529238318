/*
 * Supplies the modal editor for a source component's SelectStatement property: it gathers the
 * component metadata, the package variables and the available connections from the design-time
 * context, opens the helper's editor form, and returns the edited query text.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Microsoft.SqlServer.Dts.Runtime.Design;

namespace Devart.SSIS.Common.Design
{
  class SourceSelectStmtEditor : UITypeEditor
  {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      IDTSComponentMetaData100 metaData = context.GetComponentMetaData();
      IDesignerHost designer = context.GetDesignerHost();

      IDtsConnectionService connectionService = (IDtsConnectionService)designer.GetService(typeof(IDtsConnectionService));

      // Without a Package as root component there are no variables to pass to the form, so the
      // edit returns null rather than the original value.
      Package package = designer.RootComponent as Package;
      if (package == null)
        return null;
      Variables variables = package.Variables;

      ComponentBase helper = ComponentUtils.GetHelper(metaData);
      if (helper == null)
        return null;

      SourceEditorForm form = helper.CreateEditor(provider, metaData, variables, connectionService.GetConnections(), false);

      // Cancelling the dialog keeps the property's previous value.
      if (form.ShowDialog() == DialogResult.OK)
        return form.QueryText;

      return value;
    }
  }

}
