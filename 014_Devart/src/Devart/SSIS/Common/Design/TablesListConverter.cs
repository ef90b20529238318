/*
 * Supplies the drop-down values for a property listing table names or lookup-table columns. It
 * takes the pipeline component stored in the metadata's DesignObject custom property, binds the
 * runtime connections to the package connection managers, and opens the connection. A
 * LookupComponent then returns its lookup table columns; any other component, cast to
 * DestinationComponentBase, returns its table names. Any failure yields an empty list, and when
 * metadata was found the bindings are cleared in the finally block.
 */
using System;
using System.ComponentModel;
using Devart.SSIS.Common;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Design;
using System.ComponentModel.Design;

namespace Devart.SSIS.Common.Design
{
  class TablesListConverter : ValueListConverterBase
  {
    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      string[] values = new string[] {};
      IDTSComponentMetaData100 mc = DesignerHelpers.GetComponentMetadata(context);
      IDesignerHost host = DesignerHelpers.GetDesignerHost(context);

      if (mc != null) {
        try {
              try {
                // DesignObject holds the live component instance, stored there by
                // ProvideComponentProperties and Initialize.
                IDTSCustomProperty100 cp = mc.CustomPropertyCollection["DesignObject"];
                PipelineComponentBase component = (PipelineComponentBase)cp.Value;
                IDtsConnectionService svc = (Microsoft.SqlServer.Dts.Runtime.Design.IDtsConnectionService)host.GetService(typeof(Microsoft.SqlServer.Dts.Runtime.Design.IDtsConnectionService));
                Connections cs = svc.GetConnections();
                DesignerHelpers.BindConnectionManagers(mc, cs);

                component.AcquireConnections(null);
                   if (component is LookupComponent) {
                    values = ((LookupComponent)component).GetLookupTableColumns();
                   } else {
                    values = ((DestinationComponentBase)component).GetTableNames();
                }                                                
                component.ReleaseConnections();
              } catch (Exception ) { 
              }
        } finally {
          DesignerHelpers.ClearConnectionManagers(mc);
        }
      }

      return new StandardValuesCollection(values);      
    }
  }
}
