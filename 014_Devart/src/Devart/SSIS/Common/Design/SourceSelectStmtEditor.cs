/*
 * Modal property editor that opens the component's designer dialog and returns the select
 * statement built there. It finds the component metadata and designer host from the context, takes
 * variables from the host's root package and connections from the connection service, then asks
 * the helper found for the metadata to create the designer. It returns null when the root is not a
 * package or no helper is found, the new statement on OK, and the original value otherwise.
 */
using System;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Devart.SSIS.Common;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Design;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization.Formatters;

namespace  Devart.SSIS.Common.Design
{
    class SourceSelectStmtEditor : System.Drawing.Design.UITypeEditor
    {
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IDTSComponentMetaData100 mc = DesignerHelpers.GetComponentMetadata(context);
            IDesignerHost host = DesignerHelpers.GetDesignerHost(context);
          IDtsConnectionService svc = (IDtsConnectionService)host.GetService(typeof(Microsoft.SqlServer.Dts.Runtime.Design.IDtsConnectionService));
          Package package = host.RootComponent as Package;

          if (package == null) {
            return null;
          }
          
          Variables vars = package.Variables;
 
          SsisComponentBase helper = SsisHelper.GetDesignObjectHelper(mc);
            if (helper == null)
            {
                return null;
            }

            ComponentDesigner f =  helper.CreateDesigner(provider, mc, vars, svc.GetConnections(), false);
 
            if (f.ShowDialog() == DialogResult.OK)
            {
                return f.GetSelectStmt();
            }

            return value;           
        }
    }

}
