// Stand-in for the SSIS designer interfaces (Microsoft.SqlServer.Dts.Runtime.Design,
// .Pipeline.Design, .Design): the services a component's or connection manager's editor asks for.
using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Design;

namespace Microsoft.SqlServer.Dts.Runtime.Design
{
    public class ConnectionManagerUIArgs
    {
    }

    public interface IDtsConnectionManagerUI
    {
        void Initialize(ConnectionManager connectionManager, IServiceProvider serviceProvider);
        bool New(IWin32Window parentWindow, Connections connections, ConnectionManagerUIArgs connectionUIArgs);
        bool Edit(IWin32Window parentWindow, Connections connections, ConnectionManagerUIArgs connectionUIArg);
        void Delete(IWin32Window parentWindow);
    }

    public interface IDtsConnectionBaseService
    {
        Connections GetConnections();
        ArrayList CreateConnection(string connectionType);
    }

    public interface IDtsConnectionService : IDtsConnectionBaseService
    {
    }
}

namespace Microsoft.SqlServer.Dts.Pipeline.Design
{
    public interface IDtsComponentUI
    {
        void Initialize(IDTSComponentMetaData100 dtsComponentMetadata, IServiceProvider serviceProvider);
        void Help(IWin32Window parentWindow);
        void New(IWin32Window parentWindow);
        void Delete(IWin32Window parentWindow);
        bool Edit(IWin32Window parentWindow, Variables vars, Connections cons);
    }
}

namespace Microsoft.SqlServer.Dts.Design
{
    public interface IDtsClipboardService
    {
        bool IsPasteActive { get; }
    }

    /// <summary>
    /// What the package designer does when a connection manager or a data-flow component is opened: it
    /// loads the editor by the UITypeName of the object's attribute alone (Type.GetType), initializes it
    /// and runs Edit with the package's variables and connections.
    /// </summary>
    public static class DesignerHost
    {
        public static bool EditConnection(Package package, ConnectionManager manager, IServiceProvider services, IWin32Window owner = null)
        {
            var attr = (DtsConnectionAttribute)Attribute.GetCustomAttribute(manager.InnerObject.GetType(), typeof(DtsConnectionAttribute));
            var ui = (IDtsConnectionManagerUI)CreateEditor(attr.UITypeName);
            ui.Initialize(manager, services);
            return ui.Edit(owner, package.Connections, new ConnectionManagerUIArgs());
        }

        public static bool EditComponent(DataFlow flow, IDTSComponentMetaData100 component, IServiceProvider services, IWin32Window owner = null)
        {
            Type componentType = ((ComponentMetaData)component).Component.GetType();
            var attr = (DtsPipelineComponentAttribute)Attribute.GetCustomAttribute(componentType, typeof(DtsPipelineComponentAttribute));
            var ui = (IDtsComponentUI)CreateEditor(attr.UITypeName);
            ui.Initialize(component, services);
            return ui.Edit(owner, flow.Package.Variables, flow.Package.Connections);
        }

        private static object CreateEditor(string uiTypeName)
        {
            Type type = Type.GetType(uiTypeName, true);
            // .NET Framework binds the name to an assembly of that name, version and key token; Mono takes an
            // assembly already loaded by its simple name, so the rest of the identity is held to here.
            var named = new System.Reflection.AssemblyName(uiTypeName.Substring(uiTypeName.IndexOf(',') + 1).Trim());
            if (!string.Equals(named.FullName, type.Assembly.FullName, StringComparison.OrdinalIgnoreCase))
                throw new System.IO.FileLoadException("Could not load " + named.FullName + "; the assembly found is " + type.Assembly.FullName + ".");
            return Activator.CreateInstance(type);
        }
    }
}
