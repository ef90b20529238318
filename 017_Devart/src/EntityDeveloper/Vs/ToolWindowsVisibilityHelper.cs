/*
 * Remembers, for each document command-UI context and separately for design and debug mode,
 * whether each of three tool windows should be shown, and reapplies that choice when the active
 * document frame or the debugger mode changes. The constructor attaches a WindowStatus listener to
 * every tool window frame it finds. It then reads the stored visibility from a current-user
 * registry key, or seeds defaults, and subscribes to selection and debugger events.
 * OnElementValueChanged and OnModeChange update the current context cookie or mode and call
 * ApplyWindowVisibility. Frame show and hide notifications flow back through WindowStatus into
 * ChangeWindowShowHideState, which records what the user did. Dispose writes the stores back to
 * the registry and unsubscribes.
 */
using Devart.Shell;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;

namespace Devart.EntityDeveloper.Vs
{
  /// <summary>
  /// Synchronizes visibility of some tool windows according to the selected tab in DiagramDocument.
  /// </summary>
  internal sealed class ToolWindowsVisibilityHelper : IVsSelectionEvents, IVsDebuggerEvents, IDisposable
  {
    /// <summary>
    /// Pairs a tool window with its frame listener and two maps from command-UI context cookie to
    /// wanted visibility: one for design mode and one for debug mode. A cookie missing from a map
    /// counts as hidden.
    /// </summary>
    private sealed class WindowVisibility
    {
      internal readonly Dictionary<uint, bool> ViewModeStore;
      internal readonly Dictionary<uint, bool> DebugModeStore;
      internal readonly IToolWindow Window;
      internal readonly WindowStatus Status;

      internal WindowVisibility(IToolWindow window, WindowStatus status)
      {
        ViewModeStore = new Dictionary<uint, bool>();
        DebugModeStore = new Dictionary<uint, bool>();
        Window = window;
        Status = status;
      }
    }
    /// <summary>
    /// Receives frame show and hide notifications for one tool window and forwards to the helper
    /// only those that the helper did not cause itself. The two counters hold how many upcoming
    /// notifications will come from the helper's own ShowNoActivate or Close calls, so those can be
    /// swallowed.
    /// </summary>
    private sealed class WindowStatus : IVsWindowFrameNotify3, IDisposable
    {
      private IToolWindow m_window;
      private ToolWindowsVisibilityHelper m_helper;
      private bool m_disposed;
      /// <summary>
      /// True while the window is an auto-hide tab that has slid away; a hide in that state is not
      /// treated as the user closing the window.
      /// </summary>
      private bool m_autoHidden;
      /// <summary>
      /// Pending WinShown notifications expected from ApplyWindowVisibility showing this window;
      /// each one that arrives is consumed instead of recorded.
      /// </summary>
      private int m_ignoreOperations;
      /// <summary>
      /// Pending WinHidden notifications expected from ApplyWindowVisibility closing this window.
      /// </summary>
      private int m_processedOperations;

      internal WindowStatus(ToolWindowsVisibilityHelper helper, IToolWindow window)
      {
        m_helper = helper;
        m_window = window;
      }

      public void Dispose()
      {
        if (!this.m_disposed)
        {
          this.m_helper = null;
          this.m_window = null;
          this.m_disposed = true;
        }
      }
      /// <summary>
      /// Called by ApplyWindowVisibility right after it shows (true) or closes (false) the window,
      /// so the matching notification is not stored as a user choice.
      /// </summary>
      internal void SwitchWindow(bool ignore)
      {
        if (ignore)
          this.m_ignoreOperations++;
        else
          this.m_processedOperations++;
      }
      /// <summary>
      /// Drops pending expectations when the active document changes, so leftover counts cannot
      /// swallow a later real user action in the new context.
      /// </summary>
      internal void Reset()
      {
        this.m_processedOperations = this.m_ignoreOperations = 0;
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
        if (!this.m_disposed)
        {
          // Tab deactivate and activate only track auto-hide sliding. Shown and hidden either
          // consume a pending expected notification or report a user change to the helper. Other
          // show codes are ignored.
          switch (fShow)
          {
            case (int)__FRAMESHOW.FRAMESHOW_TabDeactivated:
              m_autoHidden = true;
              break;
            case (int)__FRAMESHOW.FRAMESHOW_TabActivated:
              m_autoHidden = false;
              break;
            case (int)__FRAMESHOW.FRAMESHOW_WinShown:
              if (this.m_ignoreOperations > 0)
                this.m_ignoreOperations--;
              else
                this.m_helper.ChangeWindowShowHideState(true, m_window.Id);
              break;
            case (int)__FRAMESHOW.FRAMESHOW_WinHidden:
              // Example: ApplyWindowVisibility closes the window and m_processedOperations becomes
              // 1. The resulting WinHidden drops it to 0 and nothing is stored. A later close by
              // the user finds 0 and stores false for the current context.
              if (!m_autoHidden && !m_window.AutoHides)
              {
                if (this.m_processedOperations > 0)
                  this.m_processedOperations--;
                else
                  this.m_helper.ChangeWindowShowHideState(false, m_window.Id);
              }
              break;
          }
        }
        return VSConstants.S_OK;
      }
      public int OnSize(int x, int y, int w, int h)
      {
        return VSConstants.S_OK;
      }
    }
    /// <summary>
    /// Path under HKEY_CURRENT_USER, built from the shell registry root plus "WindowsVisibility",
    /// holding one subkey per window GUID.
    /// </summary>
    private string m_registryKey;
    /// <summary>
    /// Cookies of the two command-UI contexts used as default keys; FindCommandContexts fills them
    /// before any defaults are seeded.
    /// </summary>
    private uint m_primaryContextCookie;
    private uint m_secondaryContextCookie;
    private bool m_disposed;
    /// <summary>
    /// Set while ApplyWindowVisibility runs, so ChangeWindowShowHideState ignores notifications
    /// raised synchronously by its own show and close calls.
    /// </summary>
    private bool m_ignoreChanges;
    /// <summary>
    /// Selects DebugModeStore over ViewModeStore for both lookup and recording.
    /// </summary>
    private bool m_debugMode;
    private uint m_vsSelectionEventsCookie;
    private uint m_vsDebuggerEventsCookie;
    /// <summary>
    /// Cookie of the active document frame's command-UI context. It is null when no frame is active
    /// or its cookie can't be obtained; null makes every window hidden on apply and stops
    /// recording.
    /// </summary>
    private uint? m_cookieCurrentCommandContext;
    private List<WindowStatus> m_windowStatuses;
    private Dictionary<Guid, WindowVisibility> m_windowVisibilities;
    private EnvDTE.DTE m_environmentDte;
    private IVsMonitorSelection m_vsMonitorSelection;
    private IVsDebugger m_vsDebugger;

    internal ToolWindowsVisibilityHelper(IServiceProvider serviceProvider)
    {
      m_windowStatuses = new List<WindowStatus>();
      m_windowVisibilities = new Dictionary<Guid, WindowVisibility>();
      m_registryKey = System.IO.Path.Combine(ServiceManager.Shell.RegistryRoot,
        "WindowsVisibility");
      m_vsMonitorSelection = serviceProvider.GetService(typeof(SVsShellMonitorSelection))
        as IVsMonitorSelection;
      m_environmentDte = (EnvDTE.DTE)serviceProvider.GetService(typeof(EnvDTE.DTE));
      m_vsDebugger = (IVsDebugger)serviceProvider.GetService(typeof(IVsDebugger));

      IVsUIShell vsUIShell = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
      // A window whose frame or IToolWindow can't be found is skipped, and nothing later tracks
      // it.
      this.AddWindow(vsUIShell, typeof(ModelExplorerToolWindow).GUID);
      this.AddWindow(vsUIShell, typeof(DatabaseExplorerToolWindow).GUID);
      this.AddWindow(vsUIShell, typeof(DiagramOverviewToolWindow).GUID);
      // The context cookies must be known before SetInitialWindowVisibilityInfo, which uses them
      // as keys.
      this.FindCommandContexts();

      // Defaults are used only when the key is missing or reading it throws; a key that exists but
      // names none of the windows still counts as loaded.
      if (!this.LoadWindowVisibilityInfo())
      {
        this.SetInitialWindowVisibilityInfo();
      }

      // Subscribing comes last, so no event is handled before the stores are filled.
      m_vsMonitorSelection.AdviseSelectionEvents(this, out this.m_vsSelectionEventsCookie);
      m_vsDebugger.AdviseDebuggerEvents(this, out m_vsDebuggerEventsCookie);
    }

    /// <summary>
    /// Model and database explorers default to visible in both contexts, and the diagram overview
    /// only in the secondary one. Debug stores start empty, so all three windows are hidden while
    /// debugging until the user shows them.
    /// </summary>
    internal void SetInitialWindowVisibilityInfo()
    {
      WindowVisibility windowVisibility;
      if (this.m_windowVisibilities.TryGetValue(typeof(ModelExplorerToolWindow).GUID, out windowVisibility))
      {
        windowVisibility.ViewModeStore.Clear();
        windowVisibility.DebugModeStore.Clear();
        windowVisibility.ViewModeStore[this.m_secondaryContextCookie] = true;
        windowVisibility.ViewModeStore[this.m_primaryContextCookie] = true;
      }

      if (this.m_windowVisibilities.TryGetValue(typeof(DatabaseExplorerToolWindow).GUID, out windowVisibility))
      {
        windowVisibility.ViewModeStore.Clear();
        windowVisibility.DebugModeStore.Clear();
        windowVisibility.ViewModeStore[this.m_secondaryContextCookie] = true;
        windowVisibility.ViewModeStore[this.m_primaryContextCookie] = true;
      }

      if (this.m_windowVisibilities.TryGetValue(typeof(DiagramOverviewToolWindow).GUID, out windowVisibility))
      {
        windowVisibility.ViewModeStore.Clear();
        windowVisibility.DebugModeStore.Clear();
        windowVisibility.ViewModeStore[this.m_secondaryContextCookie] = true;
      }
    }
    /// <summary>
    /// For each tracked window, looks up the wanted visibility for the current context and mode and
    /// shows or closes the window when it differs from the actual state.
    /// </summary>
    internal void ApplyWindowVisibility()
    {
      this.m_ignoreChanges = true;
      try
      {
        foreach (WindowVisibility visibility in m_windowVisibilities.Values)
        {
          // Stays false when there is no current context or no stored entry, so the window is
          // hidden.
          bool isVisible = false;
          if (m_cookieCurrentCommandContext.HasValue)
          {
            if (this.m_debugMode)
              visibility.DebugModeStore.TryGetValue(m_cookieCurrentCommandContext.Value, out isVisible);
            else
              visibility.ViewModeStore.TryGetValue(m_cookieCurrentCommandContext.Value, out isVisible);
          }
          bool isVisibleNow = visibility.Window.Visible;
          bool autoHidden = visibility.Window.AutoHides;
          // A window that should be hidden is closed when it is auto-hidden, even if Visible is
          // already false. Example: wanted false, Visible false, AutoHides true, so Close is still
          // called.
          if ((isVisibleNow != isVisible) || (!isVisible && autoHidden))
          {
            if (isVisible)
              visibility.Window.ShowNoActivate();
            else
              visibility.Window.Close();
            // Tells the listener to swallow the notification this change triggers; m_ignoreChanges
            // only covers notifications raised synchronously inside this loop.
            visibility.Status.SwitchWindow(isVisible);
          }
        }
      }
      finally
      {
        this.m_ignoreChanges = false;
      }
    }
    /// <summary>
    /// m_disposed is set first, so a second call does nothing; the stores are saved before
    /// unsubscribing.
    /// </summary>
    public void Dispose()
    {
      if (!m_disposed)
      {
        m_disposed = true;
        this.SaveWindowVisibilityInfo();
        m_vsMonitorSelection.UnadviseSelectionEvents(this.m_vsSelectionEventsCookie);
        m_vsMonitorSelection = null;
        m_vsDebugger.UnadviseDebuggerEvents(this.m_vsDebuggerEventsCookie);
        m_vsDebugger = null;
        foreach (WindowStatus status in m_windowStatuses)
          status.Dispose();
        m_windowStatuses.Clear();
        m_windowStatuses = null;
      }
    }

    #region IVsDebuggerEvents Members
    /// <summary>
    /// Run and break both count as debugging, so visibility is reapplied only when switching
    /// between design and debugging.
    /// </summary>
    public int OnModeChange(DBGMODE dbgmodeNew)
    {
      bool debugMode = dbgmodeNew != DBGMODE.DBGMODE_Design;
      if (this.m_debugMode != debugMode)
      {
        this.m_debugMode = debugMode;
        ApplyWindowVisibility();
      }
      return VSConstants.S_OK;
    }
    #endregion
    #region IVsSelectionEvents Members
    public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
    {
      return VSConstants.E_NOTIMPL;
    }
    /// <summary>
    /// Reacts only to a change of the active document frame. It clears the pending counters, takes
    /// the new frame's context cookie, and reapplies visibility.
    /// </summary>
    public int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
    {
      if (elementid == (uint)VSConstants.VSSELELEMID.SEID_DocumentFrame)
      {
        foreach (WindowStatus status in m_windowStatuses)
          status.Reset();
        if (varValueNew != null)
          m_cookieCurrentCommandContext = GetCommandContextCookie((IVsWindowFrame)varValueNew);
        else
          m_cookieCurrentCommandContext = null;
        ApplyWindowVisibility();
      }
      return VSConstants.S_OK;
    }
    public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld,
      IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew,
      IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
    {
      return VSConstants.E_NOTIMPL;
    }
    #endregion

    /// <summary>
    /// Returns false when the key is absent, can't be opened because of disposed, argument or
    /// security errors (other errors propagate), or reading it throws; the caller then seeds
    /// defaults.
    /// </summary>
    private bool LoadWindowVisibilityInfo()
    {
      RegistryKey key = null;
      try
      {
        key = Registry.CurrentUser.OpenSubKey(m_registryKey, false);
      }
      catch (Exception err)
      {
        if (!((err is ObjectDisposedException) || (err is ArgumentException) || (err is SecurityException)))
          throw;
      }
      if (key == null)
        return false;
      try
      {
        foreach (string subKeyName in key.GetSubKeyNames())
        {
          Guid id;
          WindowVisibility visibility;
          // Subkeys that are not GUIDs, or are GUIDs of windows not being tracked, are skipped.
          if (TryParseGuid(subKeyName, out id) && this.m_windowVisibilities.TryGetValue(id, out visibility))
          {
            using (RegistryKey windowKey = key.OpenSubKey(subKeyName))
            {
              this.LoadWindowVisibilityInfo(windowKey, visibility.ViewModeStore);
              // Debug-mode values live in an optional "Debug" subkey under the window's key.
              if (windowKey.SubKeyCount > 0)
              {
                using (RegistryKey debugModeKey = windowKey.OpenSubKey("Debug"))
                {
                  if (debugModeKey != null)
                    this.LoadWindowVisibilityInfo(debugModeKey, visibility.DebugModeStore);
                }
              }
            }
          }
        }
        return true;
      }
      catch
      {
        return false;
      }
      finally
      {
        key.Close();
      }
    }
    /// <summary>
    /// Value names are context cookies as decimal text, and values are strings. "1" means visible
    /// and any other non-empty string means hidden; empty or non-string values are skipped.
    /// Example: value "12" = "1" stores cookie 12 as true.
    /// </summary>
    private void LoadWindowVisibilityInfo(RegistryKey key, Dictionary<uint, bool> visibilityStore)
    {
      foreach (string valueName in key.GetValueNames())
      {
        uint cookie;
        if (uint.TryParse(valueName, out cookie))
        {
          string str = key.GetValue(valueName) as string;
          if (!string.IsNullOrEmpty(str))
            visibilityStore[cookie] = (str == "1");
        }
      }
    }
    /// <summary>
    /// Creates the key if it is missing. Each window's subkey is deleted and rewritten, so entries
    /// no longer in the stores do not survive. Errors while writing are swallowed.
    /// </summary>
    private void SaveWindowVisibilityInfo()
    {
      RegistryKey key = null;
      try
      {
        key = Registry.CurrentUser.OpenSubKey(m_registryKey, true);
        if (key == null)
          key = Registry.CurrentUser.CreateSubKey(m_registryKey);

      }
      catch (Exception err)
      {
        if (!((err is ObjectDisposedException) || (err is ArgumentException) || (err is SecurityException)))
          throw;
      }
      if (key == null)
        return;
      try
      {
        foreach (WindowVisibility visibility in m_windowVisibilities.Values)
        {
          string subKeyName = visibility.Window.Id.ToString();
          RegistryKey oldWindowKey = key.OpenSubKey(subKeyName);
          if (oldWindowKey != null)
          {
            oldWindowKey.Close();
            key.DeleteSubKeyTree(subKeyName);
          }
          using (RegistryKey windowKey = key.CreateSubKey(subKeyName))
          {
            this.SaveWindowVisibilityInfo(windowKey, visibility.ViewModeStore);
            // "Debug" is written only when the debug store has entries, matching the optional
            // subkey the loader reads.
            if (visibility.DebugModeStore.Count > 0)
            {
              using (RegistryKey debugModeKey = windowKey.CreateSubKey("Debug"))
              {
                this.SaveWindowVisibilityInfo(debugModeKey, visibility.DebugModeStore);
              }
            }
          }
        }
      }
      catch
      {
      }
      finally
      {
        key.Close();
      }
    }
    /// <summary>
    /// Writes 1 or 0 as string values, the format the loader compares against "1".
    /// </summary>
    private void SaveWindowVisibilityInfo(RegistryKey key, Dictionary<uint, bool> visibilityStore)
    {
      foreach (KeyValuePair<uint, bool> item in visibilityStore)
        key.SetValue(item.Key.ToString(), item.Value ? 1 : 0, RegistryValueKind.String);
    }
    /// <summary>
    /// Records a user show or hide for the current context in the store of the current mode. It
    /// does nothing while ApplyWindowVisibility runs or when there is no current context.
    /// </summary>
    private void ChangeWindowShowHideState(bool isVisible, Guid windowId)
    {
      if (!this.m_ignoreChanges)
      {
        WindowVisibility windowVisibility = m_windowVisibilities[windowId];
        if (m_cookieCurrentCommandContext.HasValue)
        {
          if (this.m_debugMode)
            windowVisibility.DebugModeStore[m_cookieCurrentCommandContext.Value] = isVisible;
          else
            windowVisibility.ViewModeStore[m_cookieCurrentCommandContext.Value] = isVisible;
        }
      }
    }
    /// <summary>
    /// Reads the frame's command-UI GUID and converts it to a cookie through the selection monitor;
    /// returns null if either call fails.
    /// </summary>
    private uint? GetCommandContextCookie(IVsWindowFrame frame)
    {
      Guid id;
      uint cookie;
      if ((frame.GetGuidProperty((int)__VSFPROPID.VSFPROPID_CmdUIGuid, out id) == VSConstants.S_OK) && (m_vsMonitorSelection.GetCmdUIContextCookie(ref id, out cookie) == VSConstants.S_OK))
        return cookie;
      return null;
    }
    /// <summary>
    /// Parses by trying the Guid constructor; any exception yields false and Guid.Empty.
    /// </summary>
    private static bool TryParseGuid(string str, out Guid guid)
    {
      try
      {
        guid = new Guid(str);
        return true;
      }
      catch
      {
        guid = Guid.Empty;
        return false;
      }
    }

    /// <summary>
    /// FTW_fFindFirst looks only for an existing frame, so a window without a frame is not
    /// registered.
    /// </summary>
    private void AddWindow(IVsUIShell vsUiShell, Guid windowId)
    {
      Guid localWindowId = windowId;
      IVsWindowFrame windowFrame;
      if (vsUiShell.FindToolWindow((uint)__VSFINDTOOLWIN.FTW_fFindFirst, ref localWindowId, out windowFrame) != VSConstants.S_OK)
        return;
      IToolWindow window = ServiceManager.Windows.FindToolWindow(windowId);
      if (window == null)
        return;
      WindowStatus windowStatus = new WindowStatus(this, window);
      // Setting the view helper makes the frame send its IVsWindowFrameNotify3 calls to the
      // WindowStatus; a failure throws.
      ErrorHandler.ThrowOnFailure(windowFrame.SetProperty((int)(__VSFPROPID.VSFPROPID_ViewHelper), windowStatus));
      m_windowStatuses.Add(windowStatus);
      m_windowVisibilities.Add(windowId, new WindowVisibility(window, windowStatus));
    }
    /// <summary>
    /// Looks up the cookies for both context GUIDs; the return codes are ignored.
    /// </summary>
    private void FindCommandContexts()
    {
      Guid guid = Guids.OtherDocUI;
      m_vsMonitorSelection.GetCmdUIContextCookie(ref guid, out m_primaryContextCookie);
      guid = Guids.EdDocumentUI;
      m_vsMonitorSelection.GetCmdUIContextCookie(ref guid, out m_secondaryContextCookie);
    }
  }
}
