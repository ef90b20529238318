/*
 * Adapts the Visual Studio shell to IVsThemeService. It exposes the IDE's current theme colors as
 * a snapshot, raises ThemeChanged when the IDE broadcasts a theme or system-color change, and
 * opens command-set context menus by kind. For IDE versions above 10, the constructor subscribes
 * to shell broadcast messages and builds the first snapshot. OnBroadcastMessage rebuilds the
 * snapshot through RefreshSnapshot before firing ThemeChanged, so handlers read the new colors
 * from GetSnapshot. Dispose ends the subscription with the cookie the constructor stored. For
 * version 10 or lower no subscription is made, UseThemedColors is false and GetSnapshot returns
 * null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using IVsUIShell = Microsoft.VisualStudio.Shell.Interop.IVsUIShell;

namespace Devart.EntityDeveloper.Vs
{
  internal sealed class VsThemeService : global::EntityDeveloper.NetShell.IVsThemeService, IVsBroadcastMessageEvents, IDisposable
  {
    public VsThemeService(IServiceProvider serviceProvider, int ideVersion)
    {
      // Only a null provider throws. The UI shell service is fetched with as, so a missing service
      // leaves m_UIShell null instead of throwing.
      if (serviceProvider == null)
        throw new ArgumentNullException("serviceProvider");

      this.m_SyncRoot = new object();
      this.m_IdeVersion = ideVersion;
      this.m_ServiceProvider = serviceProvider;
      this.m_UIShell = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;

      // Theme support starts above version 10, the same threshold UseThemedColors reports. At or
      // below it, m_VsUIShell5 stays null and RefreshSnapshot is never reached.
      if (ideVersion > 10)
      {
        //setup events firing on theme changed
        this.m_VsUIShell5 = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell5;
        this.m_VsShell = serviceProvider.GetService(typeof(SVsShell)) as IVsShell;
        // The cookie returned here is the only handle Dispose has for UnadviseBroadcastMessages.
        // From this call on, the shell can invoke OnBroadcastMessage.
        this.m_VsShell.AdviseBroadcastMessages(this, out this.m_BroadcastMessageCookie);
        // Builds the first snapshot so GetSnapshot has colors before any theme change arrives.
        this.RefreshSnapshot();
      }
    }

    #region Dispose
    public void Dispose()
    {
      // Runs only when the constructor subscribed. Nulling m_VsShell makes a second Dispose call
      // do nothing. m_UIShell and the last snapshot are kept.
      if (this.m_VsShell != null)
      {
        this.m_VsShell.UnadviseBroadcastMessages(this.m_BroadcastMessageCookie);
        this.m_VsShell = null;
        this.m_VsUIShell5 = null;
        this.m_ServiceProvider = null;
      }
    }
    #endregion

    #region IVsBroadcastMessageEvents Members
    /// <summary>
    /// Only the two messages named by the constants cause work; S_OK is returned for every message.
    /// </summary>
    public int OnBroadcastMessage(uint msg, IntPtr wParam, IntPtr lParam)
    {
      // WM_SYSCOLORCHANGE  = 0x0015
      // WM_THEMECHANGED    = 0x031A
      if (msg == WM_THEMECHANGED || msg == WM_SYSCOLORCHANGE)
      {
        // The snapshot is replaced before ThemeChanged fires, so handlers that call GetSnapshot
        // see the new colors.
        this.RefreshSnapshot();
        // Fire event
        if (this.m_ThemeChanged != null)
          this.m_ThemeChanged(this, EventArgs.Empty);
      }
      return VSConstants.S_OK;
    }
    #endregion

    #region IVsThemeService Members
    public event EventHandler ThemeChanged
    {
      // Lock-free subscribe. It reads the current delegate, combines the handler into a new one
      // and publishes it with CompareExchange only if the field still holds what was read. If
      // another thread changed the field meanwhile, CompareExchange returns that newer delegate
      // and the loop retries from it.
      add
      {
        EventHandler handler = this.m_ThemeChanged;
        EventHandler previous;
        do
        {
          previous = handler;
          EventHandler value2 = (EventHandler)Delegate.Combine(previous, value);
          handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.m_ThemeChanged, value2, previous);
        }
        while (handler != previous);
      }
      remove
      {
        // Same retry loop as add, using Delegate.Remove. Removing a handler that is not subscribed
        // yields the same delegate, so the exchange succeeds at once and nothing changes.
        EventHandler handler = this.m_ThemeChanged;
        EventHandler previous;
        do
        {
          previous = handler;
          EventHandler value2 = (EventHandler)Delegate.Remove(previous, value);
          handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.m_ThemeChanged, value2, previous);
        }
        while (handler != previous);
      }
    }

    /// <summary>
    /// True exactly when the constructor subscribed to theme changes and built a snapshot.
    /// </summary>
    public bool UseThemedColors
    {
      get
      {
        return this.m_IdeVersion > 10;
      }
    }

    /// <summary>
    /// Returns the current snapshot object, or null for IDE version 10 or lower. A caller holding
    /// an earlier snapshot keeps the old colors, because RefreshSnapshot replaces the object
    /// instead of updating it.
    /// </summary>
    public global::EntityDeveloper.NetShell.IVsThemeSnapshot GetSnapshot()
    {
      return this.m_Snapshot;
    }

    /// <summary>
    /// Maps each ContextMenuKind to a command id in the guidEd_VsCmdSet group and has the UI shell
    /// show that menu at the given screen position. A kind with no case throws
    /// NotSupportedException before anything is shown.
    /// </summary>
    public void ShowContextMenu(global::EntityDeveloper.NetShell.ContextMenuKind kind, short screenX, short screenY)
    {
      int menuId = 0;
      switch (kind)
      {
        case global::EntityDeveloper.NetShell.ContextMenuKind.CONNECTDATABASE:
          menuId = 0x600;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.ADD_ASSOCIATION:
          menuId = 0x602;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.ADD_INHERITANCE:
          menuId = 0x603;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.ADD_TPCINHERITANCE:
          menuId = 0x604;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.ADD_PROCEDURE_MODEL:
          menuId = 0x605;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.ADD_FUNCTION:
          menuId = 0x606;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.ADD_FUNCTION_IMPORT:
          menuId = 0x607;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.USE_UPDATE_MODEL_FROM_DATABASE:
          menuId = 0x608;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.ADD_COMMENT:
          menuId = 0x609;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.ADD_REAL_ASSOCIATION:
          menuId = 0x60A;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.ADD_FUNCTION_IMPORT_MAPPING:
          menuId = 0x611;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.ADD_SP_MODEL:
          menuId = 0x612;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.UPDATEMODELFROMDATABASEMENU:
          menuId = 0x60D;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.ERCODEGENERATION:
          menuId = 0x60E;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.GENERATECODEMENU:
          menuId = 0x60F;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.GENERATEDBMENU:
          menuId = 0x60B;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.DATAVIEW:
          menuId = 0x60C;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.VALIDATEMODEL:
          menuId = 0x613;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.EFVALIDATEMODEL:
          menuId = 0x610;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.HBMVALIDATEMODEL:
          menuId = 0x614;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.DATABASEPROJECTREGISTRYMENU:
          menuId = 0x615;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.NETTOOLS:
          menuId = 0x616;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.DIAGRAM:
          menuId = 0x617;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.DIAGRAM_OPEN:
          menuId = 0x618;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.DIAGRAM_PROPERTIES:
          menuId = 0x619;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.PASTEMENU:
          menuId = 0x61A;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.ADD_ANNOTATIONSET:
          menuId = 0x61B;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.DELETE_ANNOTATIONSET:
          menuId = 0x61C;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.ADD_ANNOTATION:
          menuId = 0x61D;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.DELETE_ANNOTATION:
          menuId = 0x61E;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.REFACTORING:
          menuId = 0x621;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.OPENURLPAGE:
          menuId = 0x622;
          break;
        case global::EntityDeveloper.NetShell.ContextMenuKind.SETADOTNETDATAPROVIDERMENU:
          menuId = 0x630;
          break;
        default:
          throw new NotSupportedException(String.Format("Unknown menu kind '{0}'.", kind));
      }
      // The shell takes the position as a one-element POINTS array holding the screen coordinates.
      POINTS[] defaultPosition = new POINTS[] { new POINTS() { x = screenX, y = screenY } };
      Guid menuGroup = Guids.guidEd_VsCmdSet;
      this.m_UIShell.ShowContextMenu(0, ref menuGroup, menuId, defaultPosition, null);
    }
    #endregion

    /// <summary>
    /// Builds a fresh ThemeSnapshot on each call. Background fields come from GetThemedColor and
    /// the tree view fore fields from GetThemedSysColor, each reading the foreground part of an
    /// entry whose background part fills a bg field. Both tool window colors use GetThemedColor
    /// with separate keys.
    /// </summary>
    private void RefreshSnapshot()
    {
      this.m_Snapshot = new ThemeSnapshot();
      this.m_Snapshot.NoBorders = true;
      this.m_Snapshot.TreeViewBgColor = GetThemedColor(TreeViewColors.GuidTreeView, TreeViewColors.KeyBackground);
      this.m_Snapshot.TreeViewForeColor = GetThemedSysColor(TreeViewColors.GuidTreeView, TreeViewColors.KeyBackground);
      this.m_Snapshot.TreeViewSelectedItemActiveBgColor = GetThemedColor(TreeViewColors.GuidTreeView, TreeViewColors.KeySelectedItemActive);
      this.m_Snapshot.TreeViewSelectedItemActiveForeColor = GetThemedSysColor(TreeViewColors.GuidTreeView, TreeViewColors.KeySelectedItemActive);
      this.m_Snapshot.TreeViewSelectedItemInactiveBgColor = GetThemedColor(TreeViewColors.GuidTreeView, TreeViewColors.KeySelectedItemInactive);
      this.m_Snapshot.TreeViewSelectedItemInactiveForeColor = GetThemedSysColor(TreeViewColors.GuidTreeView, TreeViewColors.KeySelectedItemInactive);

      this.m_Snapshot.ToolWindowForeColor = GetThemedColor(EnvironmentColors.GuidEnvironmentTheme, EnvironmentColors.KeyToolWindowText);
      this.m_Snapshot.ToolWindowBackgroundColor = GetThemedColor(EnvironmentColors.GuidEnvironmentTheme, EnvironmentColors.KeyToolWindowBackground);
    }
    /// <summary>
    /// Asks for the background part (color type 0) of the named entry and unpacks the value. Alpha
    /// is in the top byte, then blue, then green, with red in the low byte. For example, 0xFF336699
    /// gives A=0xFF, R=0x99, G=0x66, B=0x33.
    /// </summary>
    private Color GetThemedColor(Guid theme, string name)
    {
      var clr = (int)this.m_VsUIShell5.GetThemedColor(ref theme, name, 0);
      return Color.FromArgb((clr >> 0x18) & 0xFF, clr & 0xFF, (clr >> 8) & 0xFF, (clr >> 0x10) & 0xFF);
    }
    /// <summary>
    /// Same unpacking as GetThemedColor, but with color type 1, the foreground part of the named
    /// entry.
    /// </summary>
    private Color GetThemedSysColor(Guid theme, string name)
    {
      var clr = (int)this.m_VsUIShell5.GetThemedColor(ref theme, name, 1);
      return Color.FromArgb((clr >> 0x18) & 0xFF, clr & 0xFF, (clr >> 8) & 0xFF, (clr >> 0x10) & 0xFF);
  }

    /// <summary>
    /// Category GUID and entry names passed to GetThemedColor for the tree view colors.
    /// </summary>
    private static class TreeViewColors
    {
      internal static readonly Guid GuidTreeView = new Guid("92ecf08e-8b13-4cf4-99e9-ae2692382185");
      internal const string KeyBackground = "Background";
      internal const string KeySelectedItemActive = "SelectedItemActive";
      internal const string KeySelectedItemInactive = "SelectedItemInactive";
    }
    /// <summary>
    /// Category GUID and entry names passed to GetThemedColor for the tool window colors.
    /// </summary>
    private static class EnvironmentColors
    {
      internal static readonly Guid GuidEnvironmentTheme = new Guid("624ed9c3-bdfd-41fa-96c3-7c824ea32e3d");
      internal const string KeyToolWindowBackground = "ToolWindowBackground";
      internal const string KeyToolWindowText = "ToolWindowText";
    }

    /// <summary>
    /// Property bag that RefreshSnapshot fills once per theme change; callers only read it through
    /// IVsThemeSnapshot.
    /// </summary>
    private sealed class ThemeSnapshot : global::EntityDeveloper.NetShell.IVsThemeSnapshot
    {
      public bool NoBorders
      {
        get { return m_NoBorders; }
        set { m_NoBorders = value; }
      }

      public Color TreeViewBgColor
      {
        get { return m_TreeViewBgColor; }
        set { m_TreeViewBgColor = value; }
      }

      public Color TreeViewForeColor
      {
        get { return m_TreeViewForeColor; }
        set { m_TreeViewForeColor = value; }
      }

      public Color TreeViewSelectedItemActiveBgColor
      {
        get { return m_TreeViewSelectedItemActiveBgColor; }
        set { m_TreeViewSelectedItemActiveBgColor = value; }
      }

      public Color TreeViewSelectedItemActiveForeColor
      {
        get { return m_TreeViewSelectedItemActiveForeColor; }
        set { m_TreeViewSelectedItemActiveForeColor = value; }
      }

      public Color TreeViewSelectedItemInactiveBgColor
      {
        get { return m_TreeViewSelectedItemInactiveBgColor; }
        set { m_TreeViewSelectedItemInactiveBgColor = value; }
      }

      public Color TreeViewSelectedItemInactiveForeColor
      {
        get { return m_TreeViewSelectedItemInactiveForeColor; }
        set { m_TreeViewSelectedItemInactiveForeColor = value; }
      }

      public Color ToolWindowForeColor
      {
        get { return m_ToolWindowForeColor; }
        set { m_ToolWindowForeColor = value; }
      }

      public Color ToolWindowBackgroundColor
      {
        get { return m_ToolWindowBackgroundColor; }
        set { m_ToolWindowBackgroundColor = value; }
      }

      private bool m_NoBorders;
      private Color m_TreeViewBgColor;
      private Color m_TreeViewForeColor;
      private Color m_TreeViewSelectedItemActiveBgColor;
      private Color m_TreeViewSelectedItemActiveForeColor;
      private Color m_TreeViewSelectedItemInactiveBgColor;
      private Color m_TreeViewSelectedItemInactiveForeColor;
      private Color m_ToolWindowForeColor;
      private Color m_ToolWindowBackgroundColor;
    }

    /// <summary>
    /// Message ids matched in OnBroadcastMessage.
    /// </summary>
    private const uint WM_SYSCOLORCHANGE = 0x0015;
    private const uint WM_THEMECHANGED = 0x031A;

    private IVsShell m_VsShell;
    private IVsUIShell m_UIShell;
    private IVsUIShell5 m_VsUIShell5;
    private IServiceProvider m_ServiceProvider;

    /// <summary>
    /// Replaced as a whole by RefreshSnapshot; null unless the IDE version is above 10.
    /// </summary>
    private ThemeSnapshot m_Snapshot;
    private object m_SyncRoot;
    /// <summary>
    /// Filled by AdviseBroadcastMessages and passed back to UnadviseBroadcastMessages in Dispose.
    /// </summary>
    private uint m_BroadcastMessageCookie;
    /// <summary>
    /// Compared with 10 by both the constructor and UseThemedColors, so the two always agree.
    /// </summary>
    private int m_IdeVersion;
    /// <summary>
    /// Backing delegate for ThemeChanged, written only through the CompareExchange loops in add and
    /// remove.
    /// </summary>
    private EventHandler m_ThemeChanged;
  }
}
