/*
 * Supplies the table names shown as standard values for a component property at design time. It
 * takes the component instance from the "DesignObject" custom property, gives it the designer's
 * package connections and acquires the connection. It then asks a LookupComponent for its
 * available tables, or any other component, cast as DestinationComponentBase, for its table names.
 * Any failure yields an empty list, and the finally block resets the connections on the metadata
 * whether or not the lookup succeeded.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Design;

namespace Devart.SSIS.Common.Design
{
    internal class TablesListConverter : StandardValuesConverterBase
    {
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            string[] strArray = new string[0];
            IDTSComponentMetaData100 componentMetaData = DesignServices.GetComponentMetaData(context);
            IDesignerHost host = DesignServices.GetDesignerHost(context);
            if (componentMetaData != null)
            {
                try
                {
                    PipelineComponentBase component = (PipelineComponentBase)componentMetaData.CustomPropertyCollection["DesignObject"].Value;
                    // The designer host's connection service provides the package's connection
                    // managers, which are registered on the metadata before AcquireConnections
                    // resolves one.
                    Connections connections = ((IDtsConnectionBaseService)(IDtsConnectionService)host.GetService(typeof(IDtsConnectionService))).GetConnections();
                    DesignServices.SetConnections(componentMetaData, connections);
                    component.AcquireConnections(null);
                    if (component is LookupComponent)
                        strArray = ((LookupComponent)component).GetAvailableTables();
                    else
                        strArray = ((DestinationComponentBase)component).GetTableNames();
                    component.ReleaseConnections();
                }
                catch (Exception)
                {
                }
                finally
                {
                    DesignServices.ResetConnections(componentMetaData);
                }
            }
            return new StandardValuesCollection((ICollection)strArray);
        }
    }
}
