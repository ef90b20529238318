/*
 * Routes design-time database actions from component designers to an IDE database tools service:
 * showing data, running or editing SQL, editing tables and routines, locating connections in the
 * explorer, and listing the IDE's connections. Most entry points first call InitPackageService,
 * which keeps one static DbForgeServiceHandle and rebuilds it only when the requested provider
 * GUID differs from the cached one. A handle whose IDE service could not be resolved turns every
 * action into a no-op, and a GUID whose lookup threw is remembered and never retried. Handle
 * methods check their arguments and then swallow IDE errors, except EditDatabaseObject, which lets
 * them propagate. The SQL source objects passed to the IDE hold a notifier and relay rename,
 * removal and change events of the designer component back to it.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Devart.DbForge;
using Devart.Shell;
using Devart.Common;
using Devart.Data.Design;
using Devart.Data;

namespace Devart.Common.Design
{
  public partial class DatabaseTools
  {
    public static IDbForgeService GetStoredProviderSupport(string designServiceId)
    {
      throw new NotImplementedException("Not implemented, replace this with ConnectionInfo.");
    }

    public static bool GetIsSupportedStudio()
    {
      // True only for the four listed IDE versions; DetectIdeVersion is called again for each
      // comparison until one matches.
      return DesignHelpers.DetectIdeVersion() == VsVersion.VS2008 ||
        DesignHelpers.DetectIdeVersion() == VsVersion.VS2010 ||
        DesignHelpers.DetectIdeVersion() == VsVersion.VS2011 ||
        DesignHelpers.DetectIdeVersion() == VsVersion.VS2012;
    }

    public static bool GetIsAvailable(IIde ideInstance, string designServiceId)
    {
      // Initializing first makes the cached handle match designServiceId, so IsAvailable reports
      // on this provider rather than on whichever provider was used last.
      InitPackageService(ideInstance, designServiceId);
      return _packageService.IsAvailable;
    }

    internal static bool IsServiceAvailable(IServiceProvider serviceProvider,  string designServiceId)
    {
      InitPackageService(serviceProvider, designServiceId);
      return _packageService.IsAvailable;
    }

    internal static bool IsProviderAvailable(DbToolsProviderHelper providerHelper, IServiceProvider serviceProvider)
    {
      // Available means the IDE returned a service object for the provider's GUID; a GUID that
      // failed before stays unavailable for the rest of the session.
      if (IsServiceAvailable(serviceProvider, providerHelper.DbToolsProviderGuid))
        return true;

      return false;
    }

    public static void GetConnections(IServiceProvider serviceProvider, string dbToolsProviderGuid, IList connections)
    {
      InitPackageService(serviceProvider, dbToolsProviderGuid);
      _packageService.GetConnections(connections);
    }

    public static void GetConnections(IIdeProject ideProject, string dbToolsProviderGuid, IList connections)
    {
      // The project must implement IServiceProvider and supply an IIde, or the casts throw before
      // any lookup happens.
      InitPackageService((IIde)((IServiceProvider)ideProject).GetService(typeof(IIde)), dbToolsProviderGuid);
      _packageService.GetConnections(connections);
    }

    internal static void ExecuteCommand(IDbCommand command, DataAccessAdapter designerHelper)
    {
      // The designer helper provides both the service provider and the provider GUID, so the
      // handle is re-resolved if this designer uses a different provider than the previous call.
      InitPackageService(designerHelper.DesignParamsProvider, designerHelper.DbToolsProvider.DbToolsProviderGuid);
      _packageService.ShowData(command, designerHelper);
    }

    internal static void RunScript(DbScript script, DataAccessAdapter designerHelper)
    {
      InitPackageService(designerHelper.DesignParamsProvider, designerHelper.DbToolsProvider.DbToolsProviderGuid);
      _packageService.ShowData(script, designerHelper);
    }

    internal static void RunComponentDump(Component dump, DataAccessAdapter designerHelper)
    {
      InitPackageService(designerHelper.DesignParamsProvider, designerHelper.DbToolsProvider.DbToolsProviderGuid);
      _packageService.ShowData(dump, designerHelper);
    }

    internal static void ExecuteProcedure(IDbCommand command, DataAccessAdapter designerHelper, bool executable)
    {
      InitPackageService(designerHelper.DesignParamsProvider, designerHelper.DbToolsProvider.DbToolsProviderGuid);
      _packageService.EditSql(command, designerHelper, executable);
    }

    internal static void ExecuteCommandAndActivate(IDbCommand command, DataAccessAdapter designerHelper)
    {
      InitPackageService(designerHelper.DesignParamsProvider, designerHelper.DbToolsProvider.DbToolsProviderGuid);
      // The two-argument EditSql passes a Text command as a command source and any other command
      // type as a table source, then runs it without the editable flag.
      _packageService.EditSql(command, designerHelper);
      // Activation runs after the SQL is sent so the result window comes to the front; a failure
      // to activate is ignored and does not undo the SQL call.
      TryActivateToolWindow(designerHelper.DesignParamsProvider);
    }

    internal static void TryActivateToolWindow(IServiceProvider serviceProvider)
    {
      // Errors from the window lookup or activation are discarded because activation is only
      // cosmetic.
      try
      {
        ActivateToolWindow(serviceProvider);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Returns null when the provider is unavailable or the editor cannot be created, so callers
    /// must handle a missing control.
    /// </summary>
    internal static Control CreateSqlEditor2(IDbConnection connection, IServiceProvider serviceProvider, string dbToolsProviderGuid)
    {
      InitPackageService(serviceProvider, dbToolsProviderGuid);
      return _packageService.AttachSqlEditor(connection);
    }

    internal static void FindConnectionInExplorer(IComponent component, IServiceProvider serviceProvider, string dbToolsProviderGuid)
    {
      InitPackageService(serviceProvider, dbToolsProviderGuid);
      _packageService.MoveConnection(component);
    }

    /// <summary>
    /// designerName and id let the explorer pick a specific object; FindConnectionInExplorer passes
    /// null for both.
    /// </summary>
    internal static void FindInDatabaseExplorer2(IComponent component, IServiceProvider serviceProvider, string dbToolsProviderGuid, string designerName, string id)
    {
      InitPackageService(serviceProvider, dbToolsProviderGuid);
      _packageService.MoveConnection(component, designerName, id);
    }

    internal static void EditDatabaseObject2(IDbCommand command, DataAccessAdapter designerHelper)
    {
      InitPackageService(designerHelper.DesignParamsProvider, designerHelper.DbToolsProvider.DbToolsProviderGuid);
      _packageService.EditDatabaseObject(command, designerHelper);
    }

    internal static void ExecuteCommandText(IDbCommand command, DataAccessAdapter designerHelper)
    {
      InitPackageService(designerHelper.DesignParamsProvider, designerHelper.DbToolsProvider.DbToolsProviderGuid);
      _packageService.ExecuteSql(command, designerHelper);
    }

    internal static void RunScriptSource(DbScript script, DataAccessAdapter designerHelper)
    {
      InitPackageService(designerHelper.DesignParamsProvider, designerHelper.DbToolsProvider.DbToolsProviderGuid);
      _packageService.ExecuteSql(script, designerHelper);
    }

    internal static void RunComponentDumpSource(Component dump, DataAccessAdapter designerHelper)
    {
      InitPackageService(designerHelper.DesignParamsProvider, designerHelper.DbToolsProvider.DbToolsProviderGuid);
      _packageService.ExecuteSql(dump, designerHelper);
    }

    internal static void EditCommandSql(IDbCommand command, DataAccessAdapter designerHelper)
    {
      InitPackageService(designerHelper.DesignParamsProvider, designerHelper.DbToolsProvider.DbToolsProviderGuid);
      _packageService.EditCommandSql(command, designerHelper);
    }

    internal static void NotifyDesignerClosing(string designerName, IServiceProvider serviceProvider, string dbToolsProviderGuid)
    {
      InitPackageService(serviceProvider, dbToolsProviderGuid);
      _packageService.CloseDesigner(designerName);
    }

    private static void InitPackageService(IServiceProvider serviceProvider, string dbToolsProviderGuid)
    {
      // The comparison ignores case under the invariant culture, so a handle created for "ABCD..."
      // is reused for "abcd...". The unavailable handle has a null DesignServiceId, which differs
      // from any non-null GUID, so lookup is attempted again on the next call. A matching handle
      // is reused even when a different service provider is passed.
      if ((_packageService == null) || (String.Compare(_packageService.DesignServiceId, dbToolsProviderGuid, true, CultureInfo.InvariantCulture) != 0))
      {
        _packageService = DbForgeServiceHandle.Create(serviceProvider, dbToolsProviderGuid);
      }
    }

    private static void InitPackageService(IIde ideInstance, string dbToolsProviderGuid)
    {
      if ((_packageService == null) || (String.Compare(_packageService.DesignServiceId, dbToolsProviderGuid, true, CultureInfo.InvariantCulture) != 0))
      {
        // Same caching rule as the IServiceProvider overload; the two overloads share one cached
        // handle.
        _packageService = DbForgeServiceHandle.Create(ideInstance, dbToolsProviderGuid);
      }
    }

    private static void ActivateToolWindow(IServiceProvider serviceProvider)
    {
      // The tool window is found by a fixed GUID through the global window service, not through
      // the given service provider; when the window is absent nothing happens.
      IToolWindow dockPanel = ServiceManager.Windows.FindToolWindow(new Guid("6B4050CF-886B-47b7-8980-890EA0061F4B"));
      if (dockPanel != null)
        dockPanel.Activate();
    }

    /// <summary>
    /// One handle for the whole process, replaced whenever another provider GUID is requested;
    /// every method using it must call an InitPackageService overload first.
    /// </summary>
    private static DbForgeServiceHandle _packageService;

    public static Hashtable ProviderCache = new Hashtable();

    private partial class DbForgeServiceHandle
    {
      /// <summary>
      /// The IDE's database tools service, later cast to IDbForgeService; null marks the
      /// unavailable handle, and every public method then does nothing.
      /// </summary>
      private readonly object _ideService;
      /// <summary>
      /// The provider GUID the handle was created for, compared by InitPackageService to decide
      /// reuse.
      /// </summary>
      private readonly string _designServiceId;

      private DbForgeServiceHandle(object ideService, string designServiceId)
      {
        _ideService = ideService;
        _designServiceId = designServiceId;
      }

      /// <summary>
      /// A null provider throws before the blacklist is consulted. Any exception while resolving,
      /// such as a malformed GUID string making new Guid throw FormatException, adds the GUID to
      /// _badDbToolsProviders. A lookup that only returns no service is not blacklisted and can
      /// succeed later.
      /// </summary>
      public static DbForgeServiceHandle Create(IServiceProvider serviceProvider, string dbToolsProviderGuid)
      {
        if (serviceProvider == null)
          throw new ArgumentNullException("serviceProvider");

        // A GUID that threw once is skipped without another lookup for the lifetime of the
        // process.
        if (_badDbToolsProviders.Contains(dbToolsProviderGuid))
          return none;

        try
        {
          return InitDbToolsProvider(serviceProvider, dbToolsProviderGuid);
        }
        catch
        {
          _badDbToolsProviders.Add(dbToolsProviderGuid);
          return none;
        }
      }

      /// <summary>
      /// Same blacklist and fallback rules as the IServiceProvider overload, with the service
      /// requested by GUID string from the IDE instance.
      /// </summary>
      public static DbForgeServiceHandle Create(IIde ideInstance, string dbToolsProviderGuid)
      {
        if (ideInstance == null)
          throw new ArgumentNullException("ideInstancer");

        if (_badDbToolsProviders.Contains(dbToolsProviderGuid))
          return none;

        try
        {
          return InitDbToolsProvider(ideInstance, dbToolsProviderGuid);
        }
        catch
        {
          _badDbToolsProviders.Add(dbToolsProviderGuid);
          return none;
        }
      }

      /// <summary>
      /// Returns null instead of throwing when the handle is unavailable or the IDE call fails.
      /// </summary>
      public Control AttachSqlEditor(IDbConnection connection)
      {
        try
        {
          return _ideService == null ? null : _AttachSqlEditor(connection);
        }
        catch
        {
          return null;
        }
      }

      /// <summary>
      /// Adds to the caller's list without clearing it; on an unavailable handle or an error the
      /// list is left as it was.
      /// </summary>
      public void GetConnections(IList connections)
      {
        try
        {
          if (_ideService != null)
            _GetConnections(connections);
        }
        catch
        {
        }
      }

      /// <summary>
      /// A null command throws, but IDE failures are swallowed, so callers cannot tell whether the
      /// data window opened.
      /// </summary>
      public void ShowData(IDbCommand command, DataAccessAdapter designerHelper)
      {
        if (command == null)
          throw new ArgumentNullException("command");

        try
        {
          // Stored procedures are wrapped as procedure sources with the flag set to false; all
          // other command types become plain command sources. The result is shown editable through
          // the one-argument _ShowData.
          if (_ideService != null)
            _ShowData(command.CommandType == CommandType.StoredProcedure ? (ISqlSource)_SqlSourceForProcedure.FromProcedureCommand(command, designerHelper, false) : (ISqlSource)_SqlSourceForCommand.FromCommand(command, designerHelper));
        }
        catch
        {
        }
      }

      public void ShowData(DbScript script, DataAccessAdapter designerHelper)
      {
        if (script == null)
          throw new ArgumentNullException("script");

        try
        {
          if (_ideService != null)
            _ShowData(_SqlSourceFromScript.FromScript(script, designerHelper));
        }
        catch
        {
        }
      }

      public void ShowData(Component dump, DataAccessAdapter designerHelper)
      {
        if (dump == null)
          throw new ArgumentNullException("dump");

        try
        {
          if (_ideService != null)
            _ShowData(_SqlSourceFromDump.FromDump(dump, designerHelper));
        }
        catch
        {
        }
      }

      /// <summary>
      /// Only stored procedure calls are accepted; any other command type throws
      /// InvalidOperationException before the IDE is contacted.
      /// </summary>
      public void EditSql(IDbCommand command, DataAccessAdapter designerHelper, bool executable)
      {
        if (command == null)
          throw new ArgumentNullException("command");

        if (command.CommandType != CommandType.StoredProcedure)
          throw new InvalidOperationException("This action is valid only for stored procedure call.");

        try
        {
          // The procedure source is built with the flag set to true, and executable is passed on
          // as the editable argument of ExecuteSql.
          if (_ideService != null)
            _ShowData(_SqlSourceForProcedure.FromProcedureCommand(command, designerHelper, true), executable);
        }
        catch
        {
        }
      }

      public void EditSql(IDbCommand command, DataAccessAdapter designerHelper)
      {
        if (command == null)
          throw new ArgumentNullException("command");

        try
        {
          // Text commands are sent as command text; TableDirect and other non-text types are
          // wrapped as table sources. Both are run through _ExecuteSql, that is, not editable.
          if (_ideService != null)
            _ExecuteSql(command.CommandType == CommandType.Text ? (ISqlSource)_SqlSourceForCommand.FromCommand(command, designerHelper) : (ISqlSource)_SqlSourceForTable.FromCommand(command, designerHelper));
        }
        catch
        {
        }
      }

      /// <summary>
      /// Tells the IDE a designer is going away so it can close windows tied to that designer name.
      /// </summary>
      public void CloseDesigner(string designerName)
      {
        try
        {
          if (_ideService != null)
            _CloseDesigner(designerName);
        }
        catch
        {
        }
      }

      /// <summary>
      /// The component must be an IDbConnection, since only its connection string is sent to the
      /// explorer; a wrong type throws InvalidCastException, which is swallowed.
      /// </summary>
      public void MoveConnection(IComponent connection)
      {
        if (connection == null)
          throw new ArgumentNullException("connection");

        try
        {
          if (_ideService != null)
            _MoveConnection(connection, null, null);
        }
        catch
        {
        }
      }

      public void MoveConnection(IComponent connection, string designerName, string id)
      {
        if (connection == null)
          throw new ArgumentNullException("connection");

        try
        {
          if (_ideService != null)
            _MoveConnection(connection, designerName, id);
        }
        catch
        {
        }
      }

      /// <summary>
      /// ExecuteSql overloads run the source read-only, which distinguishes them from the ShowData
      /// overloads that pass editable true.
      /// </summary>
      public void ExecuteSql(IDbCommand command, DataAccessAdapter designerHelper)
      {
        if (command == null)
          throw new ArgumentNullException("command");

        try
        {
          if (_ideService != null)
            _ExecuteSql(_SqlSourceForCommand.FromCommand(command, designerHelper));
        }
        catch
        {
        }
      }

      public void ExecuteSql(DbScript script, DataAccessAdapter designerHelper)
      {
        if (script == null)
          throw new ArgumentNullException("script");

        try
        {
          if (_ideService != null)
            _ExecuteSql(_SqlSourceFromScript.FromScript(script, designerHelper));
        }
        catch
        {
        }
      }

      public void ExecuteSql(Component dump, DataAccessAdapter designerHelper)
      {
        if (dump == null)
          throw new ArgumentNullException("dump");

        try
        {
          if (_ideService != null)
            _ExecuteSql(_SqlSourceFromDump.FromDump(dump, designerHelper));
        }
        catch
        {
        }
      }

      public void EditCommandSql(IDbCommand command, DataAccessAdapter designerHelper)
      {
        if (command == null)
          throw new ArgumentNullException("command");

        try
        {
          if (_ideService != null)
            _EditSql(command, designerHelper);
        }
        catch
        {
        }
      }

      /// <summary>
      /// Unlike the other wrappers, exceptions from the IDE or from reading the schema are rethrown
      /// to the caller.
      /// </summary>
      public void EditDatabaseObject(IDbCommand command, DataAccessAdapter designerHelper)
      {
        if (command == null)
          throw new ArgumentNullException("command");

        try
        {
          if (_ideService != null)
            _EditDatabaseObject(command, designerHelper);
        }
        catch
        {
          throw;
        }
      }

      /// <summary>
      /// Returns the unavailable handle for a null provider or empty GUID, and when the service
      /// provider has no service of the COM type registered under that CLSID.
      /// </summary>
      private static DbForgeServiceHandle InitDbToolsProvider(IServiceProvider serviceProvider, string dbToolsProviderGuid)
      {
        if (serviceProvider != null && !Utils.IsEmpty(dbToolsProviderGuid))
        {
          // The GUID string is turned into a COM type so it can be used as a service key; a badly
          // formed string throws here and the caller blacklists it.
          Type serviceType = Type.GetTypeFromCLSID(new Guid(dbToolsProviderGuid));
          object dbToolsProvider = serviceProvider.GetService(serviceType);
          if (dbToolsProvider != null)
            return new DbForgeServiceHandle(dbToolsProvider, dbToolsProviderGuid);
          else
            return none;
        }
        else
          return none;
      }

      private static DbForgeServiceHandle InitDbToolsProvider(IIde ideInstance, string dbToolsProviderGuid)
      {
        if (ideInstance != null && !Utils.IsEmpty(dbToolsProviderGuid))
        {
          // The IIde lookup takes the GUID string directly, so no CLSID conversion is involved in
          // this path.
          object dbToolsProvider = ideInstance.GetService(dbToolsProviderGuid);

          if (dbToolsProvider != null)
            return new DbForgeServiceHandle(dbToolsProvider, dbToolsProviderGuid);
          else
            return none;
        }
        else
          return none;
      }

      /// <summary>
      /// Creates an IDE SQL editor, binds it to the connection string (null when there is no
      /// connection), and wraps the editor's native window.
      /// </summary>
      private Control _AttachSqlEditor(IDbConnection connection)
      {
        ISqlEditor sqlEditor;
        ((IDbForgeService)_ideService).CreateSqlEditor(null, out sqlEditor);
        sqlEditor.SetConnection((connection == null) ? null : connection.ConnectionString);

        // Control.FromHandle returns null when the handle does not belong to a Windows Forms
        // control.
        return System.Windows.Forms.Control.FromHandle(sqlEditor.Handle);
      }

      /// <summary>
      /// Each IDE connection becomes a design-time connection whose display name gets a suffix,
      /// e.g. a connection named "Local" is listed as "Local (Database Tools)". A null list is
      /// skipped before the IDE is queried.
      /// </summary>
      private void _GetConnections(IList connections)
      {
        if (connections != null)
        {
          ConnectionInfo[] connsInfo = ((IDbForgeService)_ideService).GetConnections();
          if (connections == null) return;
          
          foreach (ConnectionInfo conn in connsInfo)
          {
            DesignConnection connection = new DesignConnection(conn.ConnectionString, conn.Name, conn.Name + " (Database Tools)", SourceType.DesignTime, null, null);
            connections.Add(connection);
          }
        }
      }

      /// <summary>
      /// ShowData path: the source is executed with editable set to true, and the returned notifier
      /// is not kept.
      /// </summary>
      private void _ShowData(ISqlSource source)
      {
        ISqlSourceNotifier notifier;
        ((IDbForgeService)_ideService).ExecuteSql(source, true, out notifier);
      }

      private void _ShowData(ISqlSource source, bool editable)
      {
        ISqlSourceNotifier notifier;
        ((IDbForgeService)_ideService).ExecuteSql(source, editable, out notifier);
      }

      /// <summary>
      /// Execute path: editable is false, and the notifier is likewise not kept.
      /// </summary>
      private void _ExecuteSql(ISqlSource source)
      {
        ISqlSourceNotifier notifier;
        ((IDbForgeService)_ideService).ExecuteSql(source, false, out notifier);
      }

      private void _CloseDesigner(string designerName)
      {
        ((IDbForgeService)_ideService).DesignerClosing(designerName);
      }

      /// <summary>
      /// Only the connection string identifies the connection to the explorer.
      /// </summary>
      private void _MoveConnection(IComponent connection, string designerName, string id)
      {
        ((IDbForgeService)_ideService).FindInDatabaseExplorer(((IDbConnection)connection).ConnectionString, designerName, id);
      }

      private void _EditSql(SqlSourceBase source)
      {
        ISqlSourceNotifier notifier;
        ((IDbForgeService)_ideService).EditSql(source, false, out notifier);
        source._SetNotifier(notifier);
      }

      /// <summary>
      /// Builds a command source, opens it editable, and stores the returned notifier in the
      /// source.
      /// </summary>
      private void _EditSql(IDbCommand command, DataAccessAdapter designerHelper)
      {
        ISqlSourceNotifier notifier;
        SqlSourceBase source = _SqlSourceForCommand.FromCommand(command, designerHelper);
        ((IDbForgeService)_ideService).EditSql(source, true, out notifier);
        // Without the notifier, the source's component event handlers have nothing to call and
        // designer changes would not reach the IDE editor.
        source._SetNotifier(notifier);
      }

      /// <summary>
      /// Opens the IDE editor for the single table behind a query, the named table of a TableDirect
      /// command, or the routine of a stored procedure command. When no single table can be
      /// determined, nothing is opened.
      /// </summary>
      private void _EditDatabaseObject(IDbCommand command, DataAccessAdapter designerHelper)
      {
        // Checked before the connection is touched so that State and Open are never called on
        // null.
        if (command.Connection == null)
          throw new InvalidOperationException("Connection not specified.");

        // The connection must be open before ExecuteReader. It is opened only when closed, and a
        // connection opened here is closed again on exit.
        bool openedHere = command.Connection.State == ConnectionState.Closed;
        if (openedHere)
          command.Connection.Open();
        try
        {
        // Non-procedure commands are read with SchemaOnly so the base table of each result column
        // can be learned without fetching data.
        if (command.CommandType != CommandType.StoredProcedure)
        {
          string tableName = null;
          string ownerName = null;

          IDataReader reader = null;
          try 
          { 
            // A reader failure is shown to the user and ends the method; the finally block still
            // closes a connection opened here.
            reader = command.ExecuteReader(CommandBehavior.SchemaOnly); 
          }
          catch(Exception exception)
          {
            MessageBox.Show(exception.Message, "Devart", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
          }
          try
          {
            // Every column must come from the same base table and schema. For a join such as
            // "SELECT a.x, b.y FROM a JOIN b", the rows report "a" and then "b", so both names are
            // cleared and the loop stops.
            foreach (DataRow schemaRow in reader.GetSchemaTable().Rows)
            {
              // The first row fixes the candidate table; later rows only confirm it.
              if (tableName == null)
              {
                tableName = schemaRow[SchemaTableColumn.BaseTableName].ToString();
                ownerName = schemaRow[SchemaTableColumn.BaseSchemaName].ToString();
              }
              else
              {
                if (!Utils.Compare(tableName, schemaRow[SchemaTableColumn.BaseTableName].ToString()) ||
                  !Utils.Compare(ownerName, schemaRow[SchemaTableColumn.BaseSchemaName].ToString()))
                {
                  tableName = null;
                  ownerName = null;
                  break;
                }
              }
            }
          }
          finally
          {
            reader.Close();
          }

          string table = "";
          // A single detected table is qualified with its schema, e.g. owner "dbo" and table
          // "Orders" give "dbo.Orders"; without an owner the bare table name is used.
          if (!Utils.IsEmpty(tableName))
          {
            if (!Utils.IsEmpty(ownerName))
              ownerName = ownerName + ".";

            table = ownerName + tableName;
          }
          else if (command.CommandType == CommandType.TableDirect)
          {
            // TableDirect commands whose schema gave no single table fall back to parsing the
            // command text; a missing owner is replaced by the connection's default schema. If
            // parsing fails, the raw command text is used as the name.
            if (designerHelper.DbToolsProvider.ParseTableName(command.CommandText, out ownerName, out tableName))
            {
              if (Utils.IsEmpty(ownerName))
                ownerName = designerHelper.DbToolsProvider.GetDefaultSchema(command.Connection);
              if (!Utils.IsEmpty(ownerName))
                ownerName = ownerName + ".";

              table = ownerName + tableName;
            }
            else
              table = command.CommandText;
          }
          
          // An empty name skips the IDE call, so a multi-table Text query just closes the
          // connection and returns.
          if (!Utils.IsEmpty(table))
          {
            ((IDbForgeService)_ideService).EditDatabaseObject(command.Connection.ConnectionString, "Table,View", table);
            return;
          }
        }
        else
        {
          // For stored procedures the command text is quoted by the provider, and the editor is
          // asked to look among functions and procedures.
          string procName = designerHelper.DbToolsProvider.GetQuotedRoutineName(command.CommandText);
          ((IDbForgeService)_ideService).EditDatabaseObject(command.Connection.ConnectionString, "Function,Procedure", procName);
          return;
        }
        }
        finally
        {
          if (openedHere)
            command.Connection.Close();
        }
      }

      public string DesignServiceId
      {
        get { return _designServiceId; }
      }

      /// <summary>
      /// Shared unavailable handle, with null service and null id, returned whenever resolution
      /// fails.
      /// </summary>
      private static DbForgeServiceHandle none = new DbForgeServiceHandle(null, null);

      /// <summary>
      /// GUIDs whose resolution threw; they are added to and never removed, so such a provider
      /// stays unavailable until the process restarts.
      /// </summary>
      private static ArrayList _badDbToolsProviders = new ArrayList();

      public bool IsAvailable
      {
        get { return _ideService != null; }
      }

      /// <summary>
      /// Base for the SQL sources given to the IDE. It captures the designer name at construction,
      /// listens to the component's rename, removal and change events, and forwards them through
      /// the notifier once one is set. Close must be called to unsubscribe and drop the map entry.
      /// </summary>
      private abstract class SqlSourceBase : ISqlSource
      {
        protected readonly System.ComponentModel.IComponent Component;
        protected readonly DataAccessAdapter DesignerHelper;
        private readonly string _designerName;

        public abstract void GetParameter(int index, out CommandParameterInfo info);
        public abstract void SetParameter(int index, CommandParameterInfo info);

        public abstract string ConnectionString { get; }

        public abstract int ParameterCount { get; set; }
        public abstract string Sql { get; set; }

        /// <summary>
        /// Both arguments are required; a component without a Site still works, but gets no
        /// designer name and no event subscriptions.
        /// </summary>
        protected SqlSourceBase(System.ComponentModel.IComponent component, DataAccessAdapter designerHelper)
        {
          if (component == null)
            throw new ArgumentNullException("component");
          if (designerHelper == null)
            throw new ArgumentNullException("designerHelper");

          Component = component;
          DesignerHelper = designerHelper;
          IDesignerHost designerHost = component.Site == null ? null : (IDesignerHost)component.Site.GetService(typeof(IDesignerHost));
          // The designer name is the site name of the designer's root component, or null when any
          // link in that chain is missing.
          _designerName = (designerHost == null || designerHost.RootComponent == null || designerHost.RootComponent.Site == null) ? null : designerHost.RootComponent.Site.Name;

          IComponentChangeService componentChangeService = component.Site == null ? null : (IComponentChangeService)component.Site.GetService(typeof(IComponentChangeService));
          if (componentChangeService != null)
          {
            componentChangeService.ComponentRename += new ComponentRenameEventHandler(_OnComponentRename);
            componentChangeService.ComponentRemoved += new ComponentEventHandler(_OnComponentRemoved);
            componentChangeService.ComponentChanged += new ComponentChangedEventHandler(_OnComponentChanged);
          }
          // Only the first source created for a designer host subscribes to DesignerDisposed;
          // later sources on the same host rely on it to send the closing notice.
          if (designerHost != null && !_CloseOnDisposed.Contains(designerHost))
          {
            IDesignerEventService designerEventService = component.Site == null ? null : (IDesignerEventService)component.Site.GetService(typeof(IDesignerEventService));
            if (designerEventService != null)
            {
              designerEventService.DesignerDisposed += new DesignerEventHandler(_OnDesignerDisposed);
              _CloseOnDisposed.Add(designerHost);
            }
          }
        }

        /// <summary>
        /// Maps WeakReference keys to sources so a lookup does not keep components alive.
        /// WeakReference compares by reference, so lookup by component requires scanning the keys.
        /// </summary>
        private static Hashtable _SourceMap = new Hashtable();
        /// <summary>
        /// Designer hosts that already have a DesignerDisposed subscription, used to send one
        /// closing notice per host.
        /// </summary>
        private static ArrayList _CloseOnDisposed = new ArrayList();


        /// <summary>
        /// Returns the source registered for the component, or null. Collected entries seen during
        /// the scan are removed afterwards, since the table cannot be changed while it is being
        /// enumerated.
        /// </summary>
        protected static SqlSourceBase _FindSource(object component)
        {
          if (component == null)
            throw new ArgumentNullException("component");

          ArrayList deadKeys = null;
          SqlSourceBase source = null;

          foreach (WeakReference key in _SourceMap.Keys)
          {
            if (!key.IsAlive)
            {
              if (deadKeys == null)
                deadKeys = new ArrayList();

              deadKeys.Add(key);
            }
            else if (key.Target == component)
            {
              source = (SqlSourceBase)_SourceMap[key];
              break;
            }
          }

          if (deadKeys != null)
          {
            //Remove dead keys
            foreach (object key in deadKeys)
              _SourceMap.Remove(key);
          }

          return source;
        }

        /// <summary>
        /// Adding registers a new weak key, so the same component can be added twice and
        /// _FindSource returns whichever live entry it meets first.
        /// </summary>
        protected static void _AddSource(object component, ISqlSource source)
        {
          _SourceMap.Add(new WeakReference(component), source);
        }

        /// <summary>
        /// Clearing the notifier first stops the event handlers from calling the IDE while the rest
        /// of the teardown runs.
        /// </summary>
        public void Close()
        {
          _Notifier = null;

          // The loop breaks right after Remove, so the enumerator is not advanced over the changed
          // table.
          foreach (DictionaryEntry entry in _SourceMap)
          {
            if (entry.Value == this)
            {
              _SourceMap.Remove(entry.Key);
              break;
            }
          }

          // Unsubscribing with new delegates works because delegates compare equal on the same
          // target and method.
          IComponentChangeService componentChangeService = Component.Site == null ? null : (IComponentChangeService)Component.Site.GetService(typeof(IComponentChangeService));
          if (componentChangeService != null)
          {
            componentChangeService.ComponentRename -= new ComponentRenameEventHandler(_OnComponentRename);
            componentChangeService.ComponentRemoved -= new ComponentEventHandler(_OnComponentRemoved);
            componentChangeService.ComponentChanged -= new ComponentChangedEventHandler(_OnComponentChanged);
          }
          
          IDesignerEventService designerEventService = Component.Site == null ? null : (IDesignerEventService)Component.Site.GetService(typeof(IDesignerEventService));
          if (designerEventService != null)
          {
            designerEventService.DesignerDisposed -= new DesignerEventHandler(_OnDesignerDisposed);
          }
        }

        /// <summary>
        /// Kept so that component events can be reported to the IDE; null disables forwarding.
        /// </summary>
        public void _SetNotifier(ISqlSourceNotifier notifier)
        {
          _Notifier = notifier;
        }

        /// <summary>
        /// Runs once per host in _CloseOnDisposed, then removes the host, so a second
        /// DesignerDisposed for it is ignored.
        /// </summary>
        private void _OnDesignerDisposed(object sender, DesignerEventArgs e)
        {
          if (e.Designer != null && _CloseOnDisposed.Contains(e.Designer))
          {
            DatabaseTools.NotifyDesignerClosing(_designerName, DesignerHelper.DesignParamsProvider, DesignerHelper.DbToolsProvider.DbToolsProviderGuid);
            _CloseOnDisposed.Remove(e.Designer);
          }
        }

        /// <summary>
        /// The flag makes _OnComponentChanged ignore change events raised by this call, so a change
        /// made for the IDE is not echoed back to it.
        /// </summary>
        protected void _CallComponentChanged()
        {
          try
          {
            _InComponentChanged = true;

            CRComponentDesigner designer = DesignerHelper.DesignParamsProvider as CRComponentDesigner;
            if (designer != null)
              designer.ComponentChanged();
          }
          finally
          {
            _InComponentChanged = false;
          }
        }

        private void _OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
          try
          {
            // A change counts when it affects the component itself or a DbDataTable or
            // DbDataAdapter whose SelectCommand is that component.
            if (!_InComponentChanged && _Notifier != null && (e.Component == Component ||
               (e.Component is DbDataTable && ((DbDataTable)e.Component).SelectCommand == Component) ||
               (e.Component is System.Data.Common.DbDataAdapter && ((System.Data.Common.DbDataAdapter)e.Component).SelectCommand == Component)))
            {
              // Changes to Name or TrayLocation are not reported; renames arrive through
              // _OnComponentRename. A change with no member is always reported.
              if (e.Member == null || (e.Member.Name != "Name" && e.Member.Name != "TrayLocation") ||
                   e.Member == null)
                _Notifier.OnSqlSourceChanged();
            }
          }
          catch
          {
            // When a notifier call throws, the notifier is dropped and later events for this
            // source are no longer sent.
            _Notifier = null;
          }
        }

        /// <summary>
        /// Only removal of this source's own component is reported.
        /// </summary>
        private void _OnComponentRemoved(object sender, ComponentEventArgs e)
        {
          try
          {
            if (_Notifier != null && e.Component == Component)
              _Notifier.OnSqlSourceDeleted();
          }
          catch
          {
            _Notifier = null;
          }
        }

        /// <summary>
        /// The old name is passed so the IDE can find the window it opened under that name.
        /// </summary>
        private void _OnComponentRename(object sender, ComponentRenameEventArgs e)
        {
          try
          {
            if (_Notifier != null && e.Component == Component)
              _Notifier.OnSqlSourceRenamed(e.OldName);
          }
          catch
          {
            _Notifier = null;
          }
        }

        /// <summary>
        /// Set only through _SetNotifier and cleared by Close or after a failed notification.
        /// </summary>
        private ISqlSourceNotifier _Notifier = null;
        /// <summary>
        /// True only while _CallComponentChanged runs; the finally block resets it even when the
        /// designer throws.
        /// </summary>
        private bool _InComponentChanged;

        public string DesignerName
        {
          get { return _designerName; }
        }

        public string Name
        {
          get { return (Component.Site == null) ? null : Component.Site.Name; }
        }

        /// <summary>
        /// Always null for sources built on this base.
        /// </summary>
        public string Id
        {
          get { return null; }
        }
      }
    }

    /// <summary>
    /// Declares a COM interface with IUnknown-based calls.
    /// </summary>
    private class ComInterfaces
    {
      /// <summary>
      /// QueryService takes a service GUID and an interface GUID by reference and returns the
      /// service as an IUnknown pointer marshaled to object.
      /// </summary>
      [System.Runtime.InteropServices.Guid("6D5140C1-7436-11CE-8034-00AA006009FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
      public interface IComServiceQuery
      {
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object QueryService(ref Guid guidService, ref Guid riid);
      }
    }
  }
}
