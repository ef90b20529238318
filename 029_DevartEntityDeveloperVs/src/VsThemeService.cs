/*
 * Gives the rest of the program access to IDE theming. For IDE versions above 10 it reads tree
 * view and tool window colors from IVsUIShell5 into a snapshot. It rebuilds that snapshot when
 * either of two broadcast message numbers arrives, and then raises ThemeChanged. For version 10
 * and below no broadcast subscription is made, the snapshot stays null and UseThemedColors is
 * false. ShowContextMenu maps a ContextMenuKind to a command id in the Guids.guidEd_VsCmdSet
 * command set and asks the shell to show that menu at a screen point.
 */
using System;
using System.Drawing;

using EntityDeveloper.NetShell;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using POINTS = Microsoft.VisualStudio.Shell.Interop.POINTS;

namespace Devart.EntityDeveloper.Vs
{
    /// <summary>
    /// Represents a helper for VisualStudio theme operations.
    /// </summary>
    internal sealed class VsThemeService : IVsThemeService, IVsBroadcastMessageEvents, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VsThemeService" /> class.
        /// </summary>
        /// <param name="serviceProvider">The IDE service provider.</param>
        public VsThemeService(IServiceProvider serviceProvider, int ideVersion)
        {
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");
            _syncRoot = new Object();
            _ideVersion = ideVersion;
            
            _services = serviceProvider;
            _verShell = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
            
            // Only versions above 10 subscribe to broadcasts; Dispose treats a non-null _vsShell
            // as the sign that it must unadvise.
            if (ideVersion > 10)
            {
                _verShell5 = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell5;

                _vsShell = serviceProvider.GetService(typeof(SVsShell)) as IVsShell;
                _vsShell.AdviseBroadcastMessages(this, out _adviseCookie);

                // Fills the snapshot once at start, so GetSnapshot has colors before any broadcast
                // arrives.
                CacheThemePrefferences();
            }
        }

        /// <summary>
        /// Does work only when the service subscribed, that is for versions above 10; a second call
        /// finds _vsShell null and does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_vsShell != null)
            {
                _vsShell.UnadviseBroadcastMessages(_adviseCookie);
                _vsShell = null;

                _verShell5 = null;
                _services = null;
            }
        }
        public int OnBroadcastMessage(uint msg, IntPtr wParam, IntPtr lParam)
        {
            // Only these two message numbers trigger a refresh. The snapshot is rebuilt before
            // ThemeChanged is raised, so handlers that call GetSnapshot see the new colors.
            if (msg == 0x031A || msg == 0x0015)
            {
                CacheThemePrefferences();
                if (ThemeChanged != null)
                    ThemeChanged(this, EventArgs.Empty);
            }
            return VSConstants.S_OK;
        }

        public event EventHandler ThemeChanged;

        public bool UseThemedColors
        {
            get { return _ideVersion > 10; }
        }

        /// <summary>
        /// Returns the current snapshot object, which is null for versions 10 and below. Each
        /// refresh creates a new object, so a snapshot obtained earlier keeps the old colors.
        /// </summary>
        public IVsThemeSnapshot GetSnapshot()
        {
            return _cache;
        }
        
        /// <summary>
        /// Each listed kind maps to one fixed command id. An unlisted kind throws
        /// NotSupportedException before the shell is called. The coordinates are passed through
        /// unchanged as the menu's screen position.
        /// </summary>
        public void ShowContextMenu(ContextMenuKind kind, short screenX, short screenY)
        {
            int menuId = 0;
            switch (kind)
            {
                case ContextMenuKind.Diagram:
                    menuId = 1536;
                    break;
                case ContextMenuKind.DiagramNode:
                    menuId = 1538;
                    break;
                case ContextMenuKind.ConfigureDataService:
                    menuId = 1539;
                    break;
                case ContextMenuKind.ConfigureEntityModel:
                    menuId = 1540;
                    break;
                case ContextMenuKind.ConfigureAccessService:
                    menuId = 1541;
                    break;
                case ContextMenuKind.ConfigureSchema:
                    menuId = 1542;
                    break;
                case ContextMenuKind.ReverseEngineerDataService:
                    menuId = 1543;
                    break;
                case ContextMenuKind.ReverseEngineerAccessService:
                    menuId = 1544;
                    break;
                case ContextMenuKind.ReverseEngineerProject:
                    menuId = 1545;
                    break;
                case ContextMenuKind.ViewData:
                    menuId = 1546;
                    break;
                case ContextMenuKind.EditData:
                    menuId = 1553;
                    break;
                case ContextMenuKind.EditDSData:
                    menuId = 1554;
                    break;
                case ContextMenuKind.ModelExplorer:
                    menuId = 1549;
                    break;
                case ContextMenuKind.ModelExplorerViews:
                    menuId = 1550;
                    break;
                case ContextMenuKind.ModelExplorerAssociations:
                    menuId = 1551;
                    break;
                case ContextMenuKind.ModelExplorerView:
                    menuId = 1547;
                    break;
                case ContextMenuKind.ModelExplorerEntityType:
                    menuId = 1548;
                    break;
                case ContextMenuKind.ModelExplorerComplexType:
                    menuId = 1555;
                    break;
                case ContextMenuKind.ModelExplorerFunctionImport:
                    menuId = 1552;
                    break;
                case ContextMenuKind.ModelExplorerAge:
                    menuId = 1556;
                    break;
                case ContextMenuKind.ModelExplorerMappingDirective:
                    menuId = 1557;
                    break;
                case ContextMenuKind.ModelExplorerContainedEntitySet:
                    menuId = 1558;
                    break;
                case ContextMenuKind.ModelExplorerAssociation:
                    menuId = 1559;
                    break;
                case ContextMenuKind.ModelExplorerContainer:
                    menuId = 1560;
                    break;
                case ContextMenuKind.ModelExplorerAgeGroup:
                    menuId = 1561;
                    break;
                case ContextMenuKind.ModelExplorerFunctionImportMapping:
                    menuId = 1562;
                    break;
                case ContextMenuKind.ModelExplorerModificationFunctionMapping:
                    menuId = 1563;
                    break;
                case ContextMenuKind.ModelExplorerNavigationProperty:
                    menuId = 1564;
                    break;
                case ContextMenuKind.ModelExplorerModificationFunctions:
                    menuId = 1565;
                    break;
                case ContextMenuKind.DatabaseExplorer:
                    menuId = 1566;
                    break;
                case ContextMenuKind.DatabaseExplorerColumn:
                    menuId = 1569;
                    break;
                case ContextMenuKind.DatabaseExplorerColumns:
                    menuId = 1570;
                    break;
                case ContextMenuKind.DatabaseExplorerForeignKey:
                    menuId = 1584;
                    break;
                case ContextMenuKind.ModelExplorerRepositoryService:
                    menuId = 1585;
                    break;
                default:
                    throw new NotSupportedException(String.Format("Unknown menu kind '{0}'.", kind));
            }
            POINTS cmdPnt = new POINTS();
            cmdPnt.x = (short) (screenX);
            cmdPnt.y = (short) (screenY);
            Guid cmdSet = Guids.guidEd_VsCmdSet;
            // The shell takes an array of points; a one-element array carries the requested
            // position.
            _verShell.ShowContextMenu(0U, ref cmdSet, menuId, new POINTS[] { cmdPnt }, null);
        }

        /// <summary>
        /// Builds a new snapshot and replaces _cache with it. It needs _verShell5, so it is only
        /// called when the version is above 10.
        /// </summary>
        private void CacheThemePrefferences()
        {
            _cache = new ThemeSnapshot();

            _cache.NoBorders = true;

            // The tree view
            _cache.TreeViewBgColor = GetThemedColor(TreeViewColors.GroupGuid, TreeViewColors.BackgroundKey);
            _cache.TreeViewForeColor = GetThemedSystemColor(TreeViewColors.GroupGuid, TreeViewColors.BackgroundKey);
            _cache.TreeViewSelectedItemActiveBgColor = GetThemedColor(TreeViewColors.GroupGuid, TreeViewColors.SelectedItemActiveKey);
            _cache.TreeViewSelectedItemActiveForeColor = GetThemedSystemColor(TreeViewColors.GroupGuid, TreeViewColors.SelectedItemActiveKey);
            _cache.TreeViewSelectedItemInactiveBgColor = GetThemedColor(TreeViewColors.GroupGuid, TreeViewColors.SelectedItemInactiveKey);
            _cache.TreeViewSelectedItemInactiveForeColor = GetThemedSystemColor(TreeViewColors.GroupGuid, TreeViewColors.SelectedItemInactiveKey);

            // Tool window colors
            _cache.ToolWindowForeColor = GetThemedColor(EnvironmentColors.GroupGuid, EnvironmentColors.ToolWindowTextKey);
            _cache.ToolWindowBackgroundColor = GetThemedColor(EnvironmentColors.GroupGuid, EnvironmentColors.ToolWindowBackgroundKey);
        }
        /// <summary>
        /// Takes red from the low byte, green from the second, blue from the third and alpha from
        /// the top byte. For example, 0xFF332211 gives A=255, R=0x11, G=0x22, B=0x33.
        /// </summary>
        private Color GetThemedColor(Guid group, string key)
        {
            int color = (int)_verShell5.GetThemedColor(ref group, key, 0U);
            return Color.FromArgb((color >> 24) & 0xFF, color & 0xFF, (color >> 8) & 0xFF, (color >> 16) & 0xFF);
        }
        /// <summary>
        /// Same byte reordering as GetThemedColor, but asks for color type 1 instead of 0 for the
        /// given group and key.
        /// </summary>
        private Color GetThemedSystemColor(Guid group, string key)
        {
            int color = (int)_verShell5.GetThemedColor(ref group, key, 1U);
            return Color.FromArgb((color >> 24) & 0xFF, color & 0xFF, (color >> 8) & 0xFF, (color >> 16) & 0xFF);
        }

        /// <summary>
        /// Non-null only while subscribed to broadcast messages.
        /// </summary>
        private IVsShell _vsShell;
        /// <summary>
        /// Obtained for every IDE version and used by ShowContextMenu.
        /// </summary>
        private IVsUIShell _verShell;
        /// <summary>
        /// Set only for versions above 10 and needed by both color readers.
        /// </summary>
        private IVsUIShell5 _verShell5;
        private IServiceProvider _services;
        /// <summary>
        /// Replaced as a whole on each refresh; null for versions 10 and below.
        /// </summary>
        private ThemeSnapshot _cache;
        private Object _syncRoot;
        private UInt32 _adviseCookie;
        private Int32 _ideVersion;

        /// <summary>
        /// Key names within the color group identified by GroupGuid, passed to GetThemedColor and
        /// GetThemedSystemColor.
        /// </summary>
        private sealed class TreeViewColors
        {
            public static readonly Guid GroupGuid = new Guid("92ecf08e-8b13-4cf4-99e9-ae2692382185");
            public const string BackgroundKey = "Background";
            public const string SelectedItemActiveKey = "SelectedItemActive";
            public const string SelectedItemInactiveKey = "SelectedItemInactive";
        }
        /// <summary>
        /// Key names for tool window text and background within their own color group.
        /// </summary>
        private sealed class EnvironmentColors
        {
            public static readonly Guid GroupGuid = new Guid("624ed9c3-bdfd-41fa-96c3-7c824ea32e3d");
            public const string ToolWindowBackgroundKey = "ToolWindowBackground";
            public const string ToolWindowTextKey = "ToolWindowText";
        }

        /// <summary>
        /// Plain holder of the cached colors; CacheThemePrefferences sets NoBorders to true on
        /// every refresh.
        /// </summary>
        private sealed class ThemeSnapshot : IVsThemeSnapshot
        {
            public bool NoBorders { get; set; }
            public Color TreeViewBgColor { get; set; }
            public Color TreeViewForeColor { get; set; }
            public Color TreeViewSelectedItemActiveBgColor { get; set; }
            public Color TreeViewSelectedItemActiveForeColor { get; set; }
            public Color TreeViewSelectedItemInactiveBgColor { get; set; }
            public Color TreeViewSelectedItemInactiveForeColor { get; set; }
            public Color ToolWindowForeColor { get; set; }
            public Color ToolWindowBackgroundColor { get; set; }
        }
    }
}
