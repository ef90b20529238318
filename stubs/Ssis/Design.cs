// Stand-in for the SSIS designer interfaces (Microsoft.SqlServer.Dts.Runtime.Design,
// .Pipeline.Design, .Design): the services a component's or connection manager's editor asks for.
using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;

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
}
