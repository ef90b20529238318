/*
 * Shows and hides three tool windows according to the command UI context of the active document
 * frame and whether the debugger is in design mode. For each window it keeps two maps from context
 * cookie to a visible flag, one for design mode and one for debugging. The maps are filled from
 * the registry at start, or from defaults, and are written back in Dispose. Selection events set
 * the active context and debugger events flip the mode, and both then call UpdateToolWindows to
 * apply the maps. A WindowStatus registered as each frame's view helper reports user shows and
 * hides, which are stored against the active context, while changes made by the helper itself are
 * suppressed.
 */
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE;
using System;
using System.IO;
using System.Collections.Generic;

using Devart.Shell;
using Microsoft.Win32;

using ErrorHandler = Microsoft.VisualStudio.ErrorHandler;

namespace Devart.EntityDeveloper.Vs
{
    /// <summary>
    /// Subscribes to selection and debugger events in the constructor and must be disposed, both to
    /// unsubscribe and to persist the maps.
    /// </summary>
    internal sealed class ToolWindowsVisibilityHelper : IVsSelectionEvents, IVsDebuggerEvents, IDisposable
    {
        /// <summary>
        /// Registry path under HKEY_CURRENT_USER that holds one subkey per window, named by the
        /// window's GUID.
        /// </summary>
        private string _persistentRegKeyName;

        /// <summary>
        /// Context cookies resolved in InitRegistry; InitDefaults uses them as the keys that make
        /// windows visible by default.
        /// </summary>
        private uint _shellDocUICookie;
        private uint _edDocUICookie;

        private bool _disposed;
        /// <summary>
        /// Set only while UpdateToolWindows runs, so frame notifications caused by its own
        /// ShowNoActivate or Close are not recorded as user choices.
        /// </summary>
        private bool _ignoreCookieChanges;

        /// <summary>
        /// True whenever the debugger mode is anything other than design (zero).
        /// </summary>
        private bool _debugMode;
        private uint _debuggerCookie;

        private uint _selectionCookie;
        /// <summary>
        /// Cookie of the active document frame's command UI context. It is null when no document
        /// frame is active or its cookie could not be obtained, and then UpdateToolWindows hides
        /// every window.
        /// </summary>
        private uint? _activeContext;

        /// <summary>
        /// Kept alongside _windows so Dispose can release every status object.
        /// </summary>
        private List<WindowStatus> _windowStatuses;
        /// <summary>
        /// Keyed by tool window type GUID; only windows that InitWindow found are present.
        /// </summary>
        private Dictionary<Guid, WindowVisibility> _windows;

        private DTE _dte;
        private IVsMonitorSelection _selSvc;
        private IVsDebugger _debugger;

        internal ToolWindowsVisibilityHelper(IServiceProvider serviceProvider)
        {
            _windowStatuses = new List<WindowStatus>();
            _windows = new Dictionary<Guid, WindowVisibility>();
            _persistentRegKeyName = Path.Combine(ServiceManager.Shell.RegistryRoot, "WindowsVisibility");
            _selSvc = serviceProvider.GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
            _dte = (DTE)serviceProvider.GetService(typeof(DTE));
            _debugger = (IVsDebugger)serviceProvider.GetService(typeof(IVsDebugger));

            IVsUIShell shell = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
            // A window whose frame or IToolWindow cannot be found is left out of _windows, and
            // InitDefaults then skips it.
            InitWindow(shell, typeof(ModelExplorerToolWindow).GUID);
            InitWindow(shell, typeof(DatabaseExplorerToolWindow).GUID);
            InitWindow(shell, typeof(DiagramOverviewToolWindow).GUID);

            InitRegistry();

            // LoadVisibilityFromRegistry returns true once the key opens and its subkeys are read,
            // even if none match a window, so defaults apply only when there is no readable saved
            // state.
            if (!LoadVisibilityFromRegistry())
                InitDefaults();

            // Events are advised last, after the maps are ready, because each notification runs
            // UpdateToolWindows over them.
            _selSvc.AdviseSelectionEvents(this, out _selectionCookie);
            _debugger.AdviseDebuggerEvents(this, out _debuggerCookie);
        }

        /// <summary>
        /// Resets each present window to its default. The first two windows are visible in design
        /// mode for both cookies; the diagram overview is visible only for _edDocUICookie. All
        /// three are hidden for every context while debugging, because the debug maps are left
        /// empty.
        /// </summary>
        internal void InitDefaults()
        {
            WindowVisibility visibility;
            if (_windows.TryGetValue(typeof(ModelExplorerToolWindow).GUID, out visibility))
            {
                visibility.ShellWindow.Clear();
                visibility.DebugWindow.Clear();
                visibility.ShellWindow[_edDocUICookie] = true;
                visibility.ShellWindow[_shellDocUICookie] = true;
            }

            if (_windows.TryGetValue(typeof(DatabaseExplorerToolWindow).GUID, out visibility))
            {
                visibility.ShellWindow.Clear();
                visibility.DebugWindow.Clear();
                visibility.ShellWindow[_edDocUICookie] = true;
                visibility.ShellWindow[_shellDocUICookie] = true;
            }

            if (_windows.TryGetValue(typeof(DiagramOverviewToolWindow).GUID, out visibility))
            {
                visibility.ShellWindow.Clear();
                visibility.DebugWindow.Clear();
                visibility.ShellWindow[_edDocUICookie] = true;
            }
        }

        /// <summary>
        /// Applies the map of the current mode for the active context, and a missing entry means
        /// hidden. For example, in debug mode with empty DebugWindow maps every window is closed.
        /// </summary>
        internal void UpdateToolWindows()
        {
            _ignoreCookieChanges = true;
            try
            {
                foreach (WindowVisibility visibility in _windows.Values)
                {
                    bool isVisible = false;
                    if (_activeContext.HasValue)
                    {
                        if (_debugMode)
                            visibility.DebugWindow.TryGetValue(_activeContext.Value, out isVisible);
                        else
                            visibility.ShellWindow.TryGetValue(_activeContext.Value, out isVisible);
                    }

                    bool state = visibility.Window.Visible;
                    bool autoHides = visibility.Window.AutoHides;
                    // A window is touched only when Visible differs from the wanted state, except
                    // that a window that should be hidden but auto-hides is closed even if Visible
                    // already matches.
                    if (state != isVisible || (!isVisible && autoHides))
                    {
                        if (isVisible)
                            visibility.Window.ShowNoActivate();
                        else
                            visibility.Window.Close();

                        // Counts the notification this change will produce, so WindowStatus.OnShow
                        // swallows it instead of recording it, even if it arrives after the flag
                        // is cleared.
                        visibility.Status.OnStateChanged(isVisible);
                    }
                }
            }
            finally
            {
                _ignoreCookieChanges = false;
            }
        }

        /// <summary>
        /// Saves before unadvising, and a second call does nothing. Disposing the statuses makes
        /// them ignore any later frame notifications.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;

                SaveVisibilityToRegistry();

                _selSvc.UnadviseSelectionEvents(_selectionCookie);
                _selSvc = null;

                _debugger.UnadviseDebuggerEvents(_debuggerCookie);
                _debugger = null;

                foreach (WindowStatus status in _windowStatuses)
                    status.Dispose();

                _windowStatuses.Clear();
                _windowStatuses = null;
            }
        }

        public int OnModeChange(DBGMODE dbgmodeNew)
        {
            // Any mode other than design (value 0) counts as debugging; only an actual change of
            // this flag triggers an update.
            bool mode = (dbgmodeNew != 0);
            if (_debugMode != mode)
            {
                _debugMode = mode;
                UpdateToolWindows();
            }
            return 0;
        }

        public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
        {
            // Only changes of the active document frame matter; other selection elements are
            // ignored.
            if (elementid == (uint)VSConstants.VSSELELEMID.SEID_DocumentFrame)
            {
                // Pending ignore counts from the previous document are dropped, so they cannot
                // swallow a real user show or hide in the new context.
                foreach (WindowStatus status in _windowStatuses)
                    status.ClearCounts();

                _activeContext = varValueNew != null ? GetContextCookie((IVsWindowFrame)varValueNew) : null;

                UpdateToolWindows();
            }
            return 0;
        }

        public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
        {
            return VSConstants.E_NOTIMPL;
        }

        /// <summary>
        /// Reads each window subkey's values into ShellWindow and its "Debug" subkey into
        /// DebugWindow. Returns false when the key is missing or cannot be opened for one of the
        /// three listed exception types, and other exceptions propagate. It also returns false when
        /// any read fails, which can leave a window's maps partly filled.
        /// </summary>
        private bool LoadVisibilityFromRegistry()
        {
            RegistryKey rootKey = null;
            try
            {
                rootKey = Registry.CurrentUser.OpenSubKey(_persistentRegKeyName);
            }
            catch (Exception ex)
            {
                if (ex is ObjectDisposedException || ex is System.ArgumentException || ex is System.Security.SecurityException)
                    return false;
                else
                    throw;
            }

            if (rootKey == null)
                return false;

            try
            {
                foreach (string windowName in rootKey.GetSubKeyNames())
                {
                    Guid windowId;
                    WindowVisibility visibility;
                    // Subkeys that are not GUIDs, or that belong to windows not in _windows, are
                    // skipped.
                    if (ParseGuid(windowName, out windowId) && _windows.TryGetValue(windowId, out visibility))
                    {
                        using (RegistryKey windowKey = rootKey.OpenSubKey(windowName))
                        {
                            LoadVisibility(windowKey, visibility.ShellWindow);
                            if (windowKey.SubKeyCount > 0)
                            {
                                using (RegistryKey debugKey = windowKey.OpenSubKey("Debug"))
                                {
                                    if (debugKey != null)
                                        LoadVisibility(debugKey, visibility.DebugWindow);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                rootKey.Close();
            }
            return true;
        }

        /// <summary>
        /// Value names are decimal cookies and the values are strings: "1" means visible and any
        /// other non-empty string means hidden. For example, name "42" with value "0" sets dict[42]
        /// = false. Names that do not parse as uint, and empty or non-string values, are skipped.
        /// </summary>
        private void LoadVisibility(RegistryKey key, Dictionary<uint, bool> dict)
        {
            foreach (string name in key.GetValueNames())
            {
                uint cookie;
                if (!uint.TryParse(name, out cookie))
                    continue;
                string value = key.GetValue(name) as string;
                if (String.IsNullOrEmpty(value))
                    continue;
                dict[cookie] = (value == "1");
            }
        }

        /// <summary>
        /// Uses the same layout as loading. If opening or creating the root fails with one of the
        /// three listed exception types, saving is skipped. Any error while writing the windows is
        /// swallowed, so saving may stop part way.
        /// </summary>
        private void SaveVisibilityToRegistry()
        {
            RegistryKey rootKey = null;
            try
            {
                rootKey = Registry.CurrentUser.OpenSubKey(_persistentRegKeyName, true);
                if (rootKey == null)
                    rootKey = Registry.CurrentUser.CreateSubKey(_persistentRegKeyName);
            }
            catch (Exception ex)
            {
                if (ex is ObjectDisposedException || ex is System.ArgumentException || ex is System.Security.SecurityException)
                    return;
                else
                    throw;
            }

            if (rootKey == null)
                return;

            try
            {
                foreach (WindowVisibility visibility in _windows.Values)
                {
                    string windowName = visibility.Window.Id.ToString();
                    // Each window's subkey is deleted first so that cookies no longer in the maps
                    // do not survive from an earlier save.
                    rootKey.DeleteSubKeyTree(windowName, false);
                    using (RegistryKey windowKey = rootKey.CreateSubKey(windowName))
                    {
                        SaveVisibility(windowKey, visibility.ShellWindow);
                        // The Debug subkey is written only when the debug map has entries, which
                        // is why loading checks SubKeyCount before opening it.
                        if (visibility.DebugWindow.Count > 0)
                        {
                            using (RegistryKey debugKey = windowKey.CreateSubKey("Debug"))
                                SaveVisibility(debugKey, visibility.DebugWindow);
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                rootKey.Close();
            }
        }

        private void SaveVisibility(RegistryKey key, Dictionary<uint, bool> dict)
        {
            // With RegistryValueKind.String the integer is stored as "1" or "0", matching the
            // comparison in LoadVisibility.
            foreach (KeyValuePair<uint, bool> data in dict)
                key.SetValue(data.Key.ToString(), data.Value ? 1 : 0, RegistryValueKind.String);
        }

        /// <summary>
        /// Records a user-driven show or hide against the active context in the current mode's map.
        /// Nothing is stored while no context is active or while UpdateToolWindows is running.
        /// </summary>
        private void OnWindowVisibleChanged(bool state, Guid windowId)
        {
            if (_ignoreCookieChanges)
                return;

            WindowVisibility visibility = _windows[windowId];
            if (_activeContext.HasValue)
            {
                if (_debugMode)
                    visibility.DebugWindow[_activeContext.Value] = state;
                else
                    visibility.ShellWindow[_activeContext.Value] = state;
            }
        }

        /// <summary>
        /// Maps a frame to the cookie of its command UI context GUID; returns null if the frame has
        /// no such GUID or the selection service gives no cookie.
        /// </summary>
        private uint? GetContextCookie(IVsWindowFrame frame)
        {
            Guid cmdUIGuid;
            uint cookie;
            if (frame.GetGuidProperty((int)__VSFPROPID.VSFPROPID_CmdUIGuid, out cmdUIGuid) == VSConstants.S_OK && _selSvc.GetCmdUIContextCookie(ref cmdUIGuid, out cookie) == VSConstants.S_OK)
                return cookie;
            return null;
        }

        /// <summary>
        /// Any string the Guid constructor rejects yields false and Guid.Empty.
        /// </summary>
        private static bool ParseGuid(string value, out Guid result)
        {
            try
            {
                result = new Guid(value);
                return true;
            }
            catch
            {
                result = Guid.Empty;
                return false;
            }
        }

        /// <summary>
        /// Registers a window only when both the shell frame and the IToolWindow are found;
        /// otherwise it returns without adding anything.
        /// </summary>
        private void InitWindow(IVsUIShell shell, Guid windowType)
        {
            Guid tmpGuid = windowType;
            IVsWindowFrame frame;
            if (shell.FindToolWindow((uint)__VSFINDTOOLWIN.FTW_fFindFirst, ref tmpGuid, out frame) != VSConstants.S_OK)
            {
                return;
            }
            IToolWindow tw = ServiceManager.Windows.FindToolWindow(windowType);
            if (tw == null)
            {
                return;
            }
            WindowStatus status = new WindowStatus(this, tw);
            // Setting the status as the frame's view helper routes the frame's
            // IVsWindowFrameNotify3 calls to it; a failure HRESULT throws out of the constructor.
            ErrorHandler.ThrowOnFailure(frame.SetProperty((int)__VSFPROPID.VSFPROPID_ViewHelper, status));
            _windowStatuses.Add(status);
            _windows.Add(windowType, new WindowVisibility(tw, status));
        }

        /// <summary>
        /// Only resolves the two context cookies that InitDefaults uses; the return codes of the
        /// lookups are not checked.
        /// </summary>
        private void InitRegistry()
        {
            Guid tmpGuid = Guids.OtherDocUI;
            _selSvc.GetCmdUIContextCookie(ref tmpGuid, out _shellDocUICookie);
            tmpGuid = Guids.EdDocumentUI;
            _selSvc.GetCmdUIContextCookie(ref tmpGuid, out _edDocUICookie);
        }

        /// <summary>
        /// Per-window state: the design-mode and debug-mode maps keyed by context cookie, plus the
        /// window and its status notifier.
        /// </summary>
        private sealed class WindowVisibility
        {
            internal readonly Dictionary<uint, bool> ShellWindow;
            internal readonly Dictionary<uint, bool> DebugWindow;

            internal readonly IToolWindow Window;
            internal readonly WindowStatus Status;

            internal WindowVisibility(IToolWindow window, WindowStatus status)
            {
                ShellWindow = new Dictionary<uint, bool>();
                DebugWindow = new Dictionary<uint, bool>();
                Window = window;
                Status = status;
            }
        }

        /// <summary>
        /// Receives frame notifications for one tool window and forwards genuine user shows and
        /// hides to the helper. _ignoreShow and _ignoreClose count changes made by
        /// UpdateToolWindows whose notifications are still pending. _autoHides tracks whether an
        /// auto-hide tab has slid out of view.
        /// </summary>
        private sealed class WindowStatus : IVsWindowFrameNotify3, IDisposable
        {
            private IToolWindow _window;
            private ToolWindowsVisibilityHelper _helper;
            private bool _disposed;
            private bool _autoHides;
            private int _ignoreShow;
            private int _ignoreClose;

            internal WindowStatus(ToolWindowsVisibilityHelper helper, IToolWindow window)
            {
                _helper = helper;
                _window = window;
            }

            /// <summary>
            /// Called by UpdateToolWindows after it shows (visible true) or closes the window; each
            /// call makes OnShow skip one later matching notification without recording it.
            /// </summary>
            internal void OnStateChanged(bool visible)
            {
                if (visible)
                    _ignoreShow++;
                else
                    _ignoreClose++;
            }

            internal void ClearCounts()
            {
                _ignoreClose = _ignoreShow = 0;
            }

            public int OnClose(ref uint pgrfSaveOptions)
            {
                return VSConstants.S_OK;
            }

            public int OnDockableChange(int fDockable, int x, int y, int w, int h)
            {
                return VSConstants.S_OK;
            }

            public int OnMove(int x, int y, int w, int h)
            {
                return VSConstants.S_OK;
            }

            public int OnShow(int fShow)
            {
                if (!_disposed)
                {
                    switch ((__FRAMESHOW)fShow)
                    {
                        case __FRAMESHOW.FRAMESHOW_WinShown :
                            // A pending ignore count consumes this show; otherwise the show came
                            // from the user and is recorded as visible.
                            if (_ignoreShow > 0)
                                _ignoreShow--;
                            else
                                _helper.OnWindowVisibleChanged(true, _window.Id);
                            break;
                        // Tab deactivation and activation only update the auto-hide state that the
                        // WinHidden case checks.
                        case __FRAMESHOW.FRAMESHOW_TabDeactivated:
                            _autoHides = true;
                            break;
                        case __FRAMESHOW.FRAMESHOW_TabActivated:
                            _autoHides = false;
                            break;
                        case __FRAMESHOW.FRAMESHOW_WinHidden:
                            // A hide while the window auto-hides or while its tab is slid away is
                            // not recorded as a close.
                            if (!_autoHides && !_window.AutoHides)
                            {
                                if (_ignoreClose > 0)
                                    _ignoreClose--;
                                else
                                    _helper.OnWindowVisibleChanged(false, _window.Id);
                            }
                            break;
                        default: 
                            break;
                    }
                }
                return VSConstants.S_OK;
            }

            public int OnSize(int x, int y, int w, int h)
            {
                return VSConstants.S_OK;
            }

            /// <summary>
            /// After disposal, OnShow ignores all notifications and the references to the helper
            /// and window are released.
            /// </summary>
            public void Dispose()
            {
                if (!_disposed)
                {
                    _helper = null;
                    _window = null;
                    _disposed = true;
                }
            }
        }
    }
}
