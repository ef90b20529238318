/*
 * Provides a report query designer that embeds the data tools' graphical query builder as a COM
 * control when the provider name maps to a non-empty provider GUID, and falls back to a plain
 * multiline text box otherwise. The host must set ServiceProvider, Connection and Command before
 * calling InitializeQueryDesigner, which passes the connection string, command text and timeout
 * into QueryBuilderControl and keeps the builder's IOleCommandTarget. Toolbar clicks send command
 * IDs to that target, and a 500 ms timer polls its status to enable and check the buttons and to
 * raise EnableAltDesignerChanged as focus moves. Reading Command copies the edited SQL back into
 * the command.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Microsoft.VisualStudio.Data.Interop;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.DataTools.Interop;
using Microsoft.DataWarehouse.Design;
using Microsoft.ReportingServices.DataProcessing;
using Microsoft.ReportingServices.Interfaces;
using Microsoft.ReportingServices.QueryDesigners;

using Devart.Data.Oracle;

namespace Devart.Common.AnalysisServices
{
  /// <summary>
  /// Acts as the designer object for a report data set, exposing either the query builder or the
  /// text box through QueryDesigner and the toolbar through ToolBar.
  /// </summary>
  internal class DbQueryDesigner : IQueryDesigner, IDisposable, IExtension, IDbCommandAnalysis
  {
    private ToolStripButton tbAddTable;
    /// <summary>
    /// Command group used only for the Add Table command; every other toolbar command goes through
    /// VsStandardCommandSet97.
    /// </summary>
    private static Guid DaVinciDataToolsCommandSet = new Guid("732abe75-cd80-11d0-a2db-00aa00a3efff");
    private ToolStripButton tbRemoveFilter;
    private ToolStripButton tbRun;
    private ToolStripSeparator tbSeparator;
    private ToolStripButton tbShowDiagramPane;
    private ToolStripButton tbShowGridPane;
    private ToolStripButton tbShowResultPane;
    private ToolStripButton tbShowSQLPane;
    private ToolStripButton tbSortAscending;
    private ToolStripButton tbSortDescending;
    private ToolStripButton tbUseGroupBy;
    private ToolStripButton tbVerfiySQL;
    /// <summary>
    /// Set by the host through the Command property and read without null checks in several places,
    /// so it must be assigned before initialization.
    /// </summary>
    private IDbCommand command;
    private IDbConnection connection;
    /// <summary>
    /// Command IDs sent to oleCmdTarget; each click handler and the QueryStatus table pass these
    /// values, some written as literals that equal the constants.
    /// </summary>
    private const uint CmdIdAddTableViewForQRY = 39u;
    private const uint CmdIdHidePane = 165u;
    private const uint CmdIdRemoveFilter = 164u;
    private const uint CmdIdRunQuery = 201u;
    private const uint CmdIdShowDataPane = 133u;
    private const uint CmdIdShowGraphicalPane = 132u;
    private const uint CmdIdShowQBEPane = 134u;
    private const uint CmdIdShowSQLPane = 131u;
    private const uint CmdIdSortAscending = 112u;
    private const uint CmdIdSortDescending = 113u;
    private const uint CmdIdTotals = 121u;
    private const uint CmdIdVerifySQL = 107u;
    /// <summary>
    /// Null until InitQueryBuilder succeeds; every command handler checks it, so clicks before then
    /// only refocus the toolbar.
    /// </summary>
    private IOleCommandTarget oleCmdTarget;
    protected string providerInvariantName;
    /// <summary>
    /// Exactly one of qbCtrl and queryTextBox is in use after initialization; the text box path
    /// sets qbCtrl to null, and QueryDesigner, Command and the timer branch on that.
    /// </summary>
    private QueryBuilderControl qbCtrl;
    private TextBox queryTextBox;
    private System.IServiceProvider serviceProvider;
    private static Guid VsStandardCommandSet97 = new Guid("5efc7975-14bc-11cf-9b2b-00aa00573819");
    /// <summary>
    /// Created only on the first successful builder initialization; it keeps toolbar state and view
    /// activation in step with the builder.
    /// </summary>
    private Timer timerQueryStatus;
    private ImageList tbImageList;
    private ToolStrip tbQueryBuilder;

    public event EnableEventHandler EnableAltDesignerChanged;

    /// <summary>
    /// Leaves the provider name null, which makes GetVSProviderGuid decide the path from that null
    /// name.
    /// </summary>
    public DbQueryDesigner()
      : this(null)
    {

    }

    /// <summary>
    /// Gives the control empty settings here; the real connection string, DML and service provider
    /// are only pushed in by InitializeQueryDesigner, once the host has set them.
    /// </summary>
    public DbQueryDesigner(string providerInvariantName)
    {
      this.providerInvariantName = providerInvariantName;
      qbCtrl = new QueryBuilderControl();
      qbCtrl.SetConnString(null);
      qbCtrl.InitDml = null;
      qbCtrl.ServiceProvider = null;
    }

    /// <summary>
    /// Releases the timer first so no further Tick can call QueryStatus or touch the controls being
    /// disposed below.
    /// </summary>
    public void Dispose()
    {
      connection.Close();
      if (timerQueryStatus != null)
      {
        timerQueryStatus.Enabled = false;
        timerQueryStatus.Dispose();
      }
      if (tbImageList != null)
      {
        tbImageList.Dispose();
      }
      if (qbCtrl != null)
      {
        qbCtrl.Dispose();
        qbCtrl = null;
      }
      if (queryTextBox != null)
      {
        queryTextBox.Dispose();
        queryTextBox = null;
      }
    }

    /// <summary>
    /// Returns the builder's InitQueryBuilder result on the builder path, or true after creating
    /// the text box on the fallback path.
    /// </summary>
    public bool InitializeQueryDesigner()
    {
      Guid vSProviderGuid = DataSourceUtilities.GetVSProviderGuid(providerInvariantName, serviceProvider);
      if (vSProviderGuid != Guid.Empty)
      {
        IOleCommandTarget oleCmdTarget = null;
        if (this.oleCmdTarget != null)
        {
          oleCmdTarget = this.oleCmdTarget;
        }
        qbCtrl.ServiceProvider = serviceProvider;
        qbCtrl.SetConnString(connection.ConnectionString);
        qbCtrl.InitDml = ((command != null) ? command.CommandText : null);
        // The timeout is only applied by InitQueryBuilder when it is greater than zero.
        qbCtrl.SetQueryTimeout(command.CommandTimeout);
        qbCtrl.SetVSDataProviderGuid(DataSourceUtilities.GetVSProviderGuid(providerInvariantName, serviceProvider));
        bool result = qbCtrl.InitQueryBuilder();
        // Becomes null if InitQueryBuilder failed or the builder does not implement
        // IOleCommandTarget, which disables all commands and greys the toolbar in QueryStatus.
        this.oleCmdTarget = qbCtrl.OleCommandTarget;

        // Full initialization should occur ONLY ONCE - by the 1st call
        // (otherwise the tool bar will be duplicated).
        if (oleCmdTarget == null)
        {
          CreateImageList();
          CreateToolBar();
          // The handlers are not yet attached here, so this first call's Unbind is a no-op and its
          // finally block is what wires the toolbar clicks.
          QueryStatus();
          timerQueryStatus = new Timer();
          timerQueryStatus.Interval = 500;
          timerQueryStatus.Tick += timerQueryStatus_Tick;
          timerQueryStatus.Enabled = true;
        }
        // Executes the Show Data Pane command (133) so the results pane is requested each time
        // initialization succeeds.
        ShowResultPane();
        return result;
      }
      // Fallback when no provider GUID is found: a plain editor seeded with the command text,
      // whose Enter and Leave events stand in for the timer's focus polling.
      queryTextBox = new TextBox();
      queryTextBox.Multiline = true; 
      queryTextBox.Text = ((command != null) ? command.CommandText : string.Empty);
      queryTextBox.Leave += queryTextBox_Leave;
      queryTextBox.Enter += queryTextBox_Enter;
      qbCtrl = null;
      return true;
    }


		/// <summary>
		/// Hands back the command's own collection, so changes made through it apply to the command
		/// directly.
		/// </summary>
		public IDataParameterCollection GetParameters()
		{
			return command.Parameters;
		}

    /// <summary>
    /// Raised with true when the designer gains focus; the timer calls this every tick while focus
    /// stays inside, so listeners receive repeated events.
    /// </summary>
    public void OnActivateView()
    {
      if (EnableAltDesignerChanged != null)
      {
        EnableAltDesignerChanged(this, new EnableEventArgs(true));
      }
    }

    public void OnDeactivateView()
    {
      if (EnableAltDesignerChanged != null)
      {
        EnableAltDesignerChanged(this, new EnableEventArgs(false));
      }
    }

    /// <summary>
    /// Updates toolbar state from the builder only while the toolbar exists and is visible; the
    /// handlers are detached during the update and reattached in finally, so each button keeps
    /// exactly one handler even if a status call throws.
    /// </summary>
    private void QueryStatus()
    {
      if (tbQueryBuilder != null && tbQueryBuilder.Visible)
      {
        try
        {
          UnbindToolStripButtonEvent();
          if (qbCtrl.QueryBuilder != null && oleCmdTarget != null)
          {
            tbQueryBuilder.Enabled = true;
            var array = new OLECMD[1];
            OLECMD oLECMD = default(OLECMD);
            array[0] = oLECMD;
            // Order matches toolbar items 0-3 and 5-10, one command per button; Add Table at item
            // 11 is never queried, so it stays enabled.
            uint[] array2 = new uint[]{
              CmdIdShowGraphicalPane,
              CmdIdShowQBEPane,
              CmdIdShowSQLPane,
              CmdIdShowDataPane,
              CmdIdRunQuery,
              CmdIdVerifySQL,
              CmdIdSortAscending,
              CmdIdSortDescending,
              CmdIdRemoveFilter,
              CmdIdTotals
            };
            for (int i = 0; i < 10; i++)
            {
              array[0].cmdID = array2[i];
              int num = oleCmdTarget.QueryStatus(ref VsStandardCommandSet97, 1u, array, IntPtr.Zero);
              // The OLECMDF bits are tested here: 1 means supported, 2 enabled and 4 latched.
              bool flag = 0u != (1u & array[0].cmdf);
              bool flag2 = 0u != (2u & array[0].cmdf);
              bool flag3 = 0u != (4u & array[0].cmdf);
              int index = i;
              // Skips the separator at item 4; for example i = 4 (CmdIdRunQuery) maps to item 5,
              // tbRun, and i = 9 (CmdIdTotals) maps to item 10, tbUseGroupBy.
              if (i >= 4)
              {
                index++;
              }
              var toolStripButton = tbQueryBuilder.Items[index] as ToolStripButton;
              // A button is enabled only if the command is both supported and enabled and
              // QueryStatus returned 0.
              toolStripButton.Enabled = (flag && flag2 && num == 0);
              if (toolStripButton.CheckOnClick)
              {
                // Only toggle buttons mirror the latched state, so Run, Verify SQL and Remove
                // Filter never show as checked.
                toolStripButton.Checked = flag3;
              }
            }
          }
          else
          {
            tbQueryBuilder.Enabled = false;
          }
        }
        finally
        {
          BindToolStripButtonEvent();
        }
      }
    }

    private void queryTextBox_Enter(object sender, EventArgs e)
    {
      OnActivateView();
    }

    private void queryTextBox_Leave(object sender, EventArgs e)
    {
      OnDeactivateView();
    }

    /// <summary>
    /// Forwards to the connection, which must implement IExtension or the cast throws; a null
    /// connection is ignored.
    /// </summary>
    public void SetConfiguration(string configuration)
    {
      if (connection != null)
      {
        ((IExtension)connection).SetConfiguration(configuration);
      }
    }

    private void ShowResultPane()
    {
      if (oleCmdTarget != null)
      {
        oleCmdTarget.Exec(ref VsStandardCommandSet97, 133u, 0u, IntPtr.Zero, IntPtr.Zero);
      }
    }

    /// <summary>
    /// Each click handler follows the same pattern: send one command if the builder target exists,
    /// then return focus to the toolbar and select the clicked button.
    /// </summary>
    private void tbAddTable_Click(object sender, EventArgs e)
    {
      if (oleCmdTarget != null)
      {
        oleCmdTarget.Exec(ref DaVinciDataToolsCommandSet, 39u, 0u, IntPtr.Zero, IntPtr.Zero);
      }
      tbQueryBuilder.Focus();
      tbAddTable.Select();
    }

    private void tbRemoveFilter_Click(object sender, EventArgs e)
    {
      if (oleCmdTarget != null)
      {
        oleCmdTarget.Exec(ref VsStandardCommandSet97, 164u, 0u, IntPtr.Zero, IntPtr.Zero);
      }
      tbQueryBuilder.Focus();
      tbRemoveFilter.Select();
    }

    private void tbRun_Click(object sender, EventArgs e)
    {
      if (oleCmdTarget != null)
      {
        oleCmdTarget.Exec(ref VsStandardCommandSet97, 201u, 0u, IntPtr.Zero, IntPtr.Zero);
      }
      tbQueryBuilder.Focus();
      tbRun.Select();
    }

    private void tbShowDiagramPane_Click(object sender, EventArgs e)
    {
      if (oleCmdTarget != null)
      {
        oleCmdTarget.Exec(ref VsStandardCommandSet97, 132u, 0u, IntPtr.Zero, IntPtr.Zero);
      }
      tbQueryBuilder.Focus();
      tbShowDiagramPane.Select();
    }

    private void tbShowGridPane_Click(object sender, EventArgs e)
    {
      if (oleCmdTarget != null)
      {
        oleCmdTarget.Exec(ref VsStandardCommandSet97, 134u, 0u, IntPtr.Zero, IntPtr.Zero);
      }
      tbQueryBuilder.Focus();
      tbShowGridPane.Select();
    }

    /// <summary>
    /// Reuses ShowResultPane, so this button sends the same Show Data Pane command that
    /// initialization sends.
    /// </summary>
    private void tbShowResultPane_Click(object sender, EventArgs e)
    {
      ShowResultPane();
      tbQueryBuilder.Focus();
      tbShowResultPane.Select();
    }

    private void tbShowSQLPane_Click(object sender, EventArgs e)
    {
      if (oleCmdTarget != null)
      {
        oleCmdTarget.Exec(ref VsStandardCommandSet97, 131u, 0u, IntPtr.Zero, IntPtr.Zero);
      }
      tbQueryBuilder.Focus();
      tbShowSQLPane.Select();
    }

    private void tbSortAscending_Click(object sender, EventArgs e)
    {
      if (oleCmdTarget != null)
      {
        oleCmdTarget.Exec(ref VsStandardCommandSet97, 112u, 0u, IntPtr.Zero, IntPtr.Zero);
      }
      // Ascending and descending are both toggle buttons, so clicking one clears the other's
      // check; the next status poll then sets both from the builder's latched state.
      tbSortDescending.Checked = false;
      tbQueryBuilder.Focus();
      tbSortAscending.Select();
    }

    private void tbSortDescending_Click(object sender, EventArgs e)
    {
      if (oleCmdTarget != null)
      {
        oleCmdTarget.Exec(ref VsStandardCommandSet97, 113u, 0u, IntPtr.Zero, IntPtr.Zero);
      }
      tbSortAscending.Checked = false;
      tbQueryBuilder.Focus();
      tbSortDescending.Select();
    }

    private void tbUseGroupBy_Click(object sender, EventArgs e)
    {
      if (oleCmdTarget != null)
      {
        oleCmdTarget.Exec(ref VsStandardCommandSet97, 121u, 0u, IntPtr.Zero, IntPtr.Zero);
      }
      tbQueryBuilder.Focus();
      tbUseGroupBy.Select();
    }

    private void tbVerfiySQL_Click(object sender, EventArgs e)
    {
      if (oleCmdTarget != null)
      {
        oleCmdTarget.Exec(ref VsStandardCommandSet97, 107u, 0u, IntPtr.Zero, IntPtr.Zero);
      }
      tbQueryBuilder.Focus();
      tbVerfiySQL.Select();
    }

    /// <summary>
    /// Must stay paired with UnbindToolStripButtonEvent; calling it twice without an unbind would
    /// attach each handler twice and send each command twice per click.
    /// </summary>
    private void BindToolStripButtonEvent()
    {
      tbShowDiagramPane.Click += tbShowDiagramPane_Click;
      tbShowGridPane.Click += tbShowGridPane_Click;
      tbShowSQLPane.Click += tbShowSQLPane_Click;
      tbShowResultPane.Click += tbShowResultPane_Click;
      tbRun.Click += tbRun_Click;
      tbVerfiySQL.Click += tbVerfiySQL_Click;
      tbSortAscending.Click += tbSortAscending_Click;
      tbSortDescending.Click += tbSortDescending_Click;
      tbRemoveFilter.Click += tbRemoveFilter_Click;
      tbUseGroupBy.Click += tbUseGroupBy_Click;
      tbAddTable.Click += tbAddTable_Click;
    }

    private void UnbindToolStripButtonEvent()
    {
      tbShowDiagramPane.Click -= tbShowDiagramPane_Click;
      tbShowGridPane.Click -= tbShowGridPane_Click;
      tbShowSQLPane.Click -= tbShowSQLPane_Click;
      tbShowResultPane.Click -= tbShowResultPane_Click;
      tbRun.Click -= tbRun_Click;
      tbVerfiySQL.Click -= tbVerfiySQL_Click;
      tbSortAscending.Click -= tbSortAscending_Click;
      tbSortDescending.Click -= tbSortDescending_Click;
      tbRemoveFilter.Click -= tbRemoveFilter_Click;
      tbUseGroupBy.Click -= tbUseGroupBy_Click;
      tbAddTable.Click -= tbAddTable_Click;
    }

    /// <summary>
    /// Image order sets the ImageIndex values 0-10 used in CreateToolBar, so both lists must change
    /// together.
    /// </summary>
    private void CreateImageList()
    {
      tbImageList = new ImageList();
      tbImageList.ColorDepth = ColorDepth.Depth24Bit;
      tbImageList.Images.Add(DataWarehouseIcons.ShowDiagramPane);
      tbImageList.Images.Add(DataWarehouseIcons.ShowGridPane);
      tbImageList.Images.Add(DataWarehouseIcons.ShowSQLPane);
      tbImageList.Images.Add(DataWarehouseIcons.ShowResultPane);
      tbImageList.Images.Add(DataWarehouseIcons.Run);
      tbImageList.Images.Add(DataWarehouseIcons.VerifySQL);
      tbImageList.Images.Add(DataWarehouseIcons.SortAscending);
      tbImageList.Images.Add(DataWarehouseIcons.SortDescending);
      tbImageList.Images.Add(DataWarehouseIcons.RemoveFilter);
      tbImageList.Images.Add(DataWarehouseIcons.GroupBy);
      tbImageList.Images.Add(DataWarehouseIcons.AddTable);
    }

    /// <summary>
    /// Item positions in the AddRange array are relied on by QueryStatus, which addresses buttons
    /// by index and assumes the separator is at position 4.
    /// </summary>
    private void CreateToolBar()
    {
      tbQueryBuilder = new ToolStrip();
      tbShowDiagramPane = new ToolStripButton();
      tbShowGridPane = new ToolStripButton();
      tbShowSQLPane = new ToolStripButton();
      tbShowResultPane = new ToolStripButton();
      tbSeparator = new ToolStripSeparator();
      tbRun = new ToolStripButton();
      tbVerfiySQL = new ToolStripButton();
      tbSortAscending = new ToolStripButton();
      tbSortDescending = new ToolStripButton();
      tbRemoveFilter = new ToolStripButton();
      tbUseGroupBy = new ToolStripButton();
      tbAddTable = new ToolStripButton();
      tbQueryBuilder.AccessibleName = "QueryBuilderToolBar";
      tbQueryBuilder.ImageList = tbImageList;
      ToolStripItemCollection items = tbQueryBuilder.Items;
      ToolStripItem[] toolStripItems = new ToolStripItem[]{
        tbShowDiagramPane,
        tbShowGridPane,
        tbShowSQLPane,
        tbShowResultPane,
        tbSeparator,
        tbRun,
        tbVerfiySQL,
        tbSortAscending,
        tbSortDescending,
        tbRemoveFilter,
        tbUseGroupBy,
        tbAddTable
      };
      items.AddRange(toolStripItems);
      tbShowDiagramPane.ImageIndex = 0;
      tbShowDiagramPane.CheckOnClick = true;
      tbShowDiagramPane.ToolTipText = "Show/Hide Diagram Pane";
      tbShowDiagramPane.AccessibleName = "Show/Hide Diagram Pane";
      tbShowGridPane.ImageIndex = 1;
      tbShowGridPane.CheckOnClick = true;
      tbShowGridPane.ToolTipText = "Show/Hide Grid Pane";
      tbShowGridPane.AccessibleName = "Show/Hide Grid Pane";
      tbShowSQLPane.ImageIndex = 2;
      tbShowSQLPane.CheckOnClick = true;
      tbShowSQLPane.ToolTipText = "Show/Hide SQL Pane";
      tbShowSQLPane.AccessibleName = "Show/Hide SQL Pane";
      tbShowResultPane.ImageIndex = 3;
      tbShowResultPane.CheckOnClick = true;
      tbShowResultPane.ToolTipText = "Show/Hide Result Pane";
      tbShowResultPane.AccessibleName = "Show/Hide Result Pane";
      tbSeparator.ToolTipText = "";
      tbRun.ImageIndex = 4;
      tbRun.ToolTipText = "Run";
      tbRun.AccessibleName = "Run";
      tbVerfiySQL.ImageIndex = 5;
      tbVerfiySQL.ToolTipText = "Verify SQL";
      tbVerfiySQL.AccessibleName = "Verify SQL";
      tbSortAscending.ImageIndex = 6;
      tbSortAscending.CheckOnClick = true;
      tbSortAscending.ToolTipText = "Sort Ascending";
      tbSortAscending.AccessibleName = "Sort Ascending";
      tbSortDescending.ImageIndex = 7;
      tbSortDescending.CheckOnClick = true;
      tbSortDescending.ToolTipText = "Sort Descending";
      tbSortDescending.AccessibleName = "Sort Descending";
      tbRemoveFilter.ImageIndex = 8;
      tbRemoveFilter.ToolTipText = "Remove Filter";
      tbRemoveFilter.AccessibleName = "Remove Filter";
      tbUseGroupBy.ImageIndex = 9;
      tbUseGroupBy.CheckOnClick = true;
      tbUseGroupBy.ToolTipText = "Use Group By";
      tbUseGroupBy.AccessibleName = "Use Group By";
      tbAddTable.ImageIndex = 10;
      tbAddTable.ToolTipText = "Add Table";
      tbAddTable.AccessibleName = "Add Table";
    }

    /// <summary>
    /// Runs every 500 ms: refreshes button state, then reports activation according to whether the
    /// active editor holds focus.
    /// </summary>
    private void timerQueryStatus_Tick(object sender, EventArgs e)
    {
      QueryStatus();
      if (((qbCtrl == null) ? queryTextBox.ContainsFocus : qbCtrl.ContainsFocus))
      {
        OnActivateView();
        return;
      }
      OnDeactivateView();
    }

    /// <summary>
    /// The getter has a side effect: it overwrites CommandText with the builder's current DML, or
    /// the text box contents, before returning the command.
    /// </summary>
    public IDbCommand Command
    {
      get
      {
        // FinalDml yields an empty string when the builder was never created, so a failed builder
        // initialization produces empty command text.
        command.CommandText = ((qbCtrl != null) ? qbCtrl.FinalDml : queryTextBox.Text);
        return command;
      }
      set
      {
        command = value;
      }
    }

    public IDbConnection Connection
    {
      set
      {
        connection = value;
      }
    }

    /// <summary>
    /// Returns null when no connection has been set; otherwise the connection must implement
    /// IExtension.
    /// </summary>
    [Obsolete]
    public string LocalizedName
    {
      get
      {
        if (connection == null)
        {
          return null;
        }
        return ((IExtension)connection).LocalizedName;
      }
    }

    /// <summary>
    /// Returns the builder control, or the text box after a fallback; before
    /// InitializeQueryDesigner this is the uninitialized builder control.
    /// </summary>
    public Control QueryDesigner
    {
      get
      {
        if (qbCtrl != null)
        {
          return qbCtrl;
        }
        return queryTextBox;
      }
    }

    public System.IServiceProvider ServiceProvider
    {
      set
      {
        serviceProvider = value;
      }
    }

    /// <summary>
    /// Null on the fallback path and until the first successful builder initialization, since only
    /// that path calls CreateToolBar.
    /// </summary>
    public Control ToolBar
    {
      get
      {
        return tbQueryBuilder;
      }
    }

    /// <summary>
    /// Loads each icon once, on first use of the class, from manifest resources in the assembly
    /// that defines DataSourceUtilities; a missing resource fails that class's static
    /// initialization.
    /// </summary>
    internal sealed class DataWarehouseIcons
    {
      public static readonly Icon AddTable = new Icon(typeof(DataSourceUtilities).Assembly.GetManifestResourceStream("Microsoft.DataWarehouse.Graphics.AddTable.ico"));
      public static readonly Icon GroupBy = new Icon(typeof(DataSourceUtilities).Assembly.GetManifestResourceStream("Microsoft.DataWarehouse.Graphics.GroupBy.ico"));
      public static readonly Icon RemoveFilter = new Icon(typeof(DataSourceUtilities).Assembly.GetManifestResourceStream("Microsoft.DataWarehouse.Graphics.RemoveFilter.ico"));
      public static readonly Icon Run = new Icon(typeof(DataSourceUtilities).Assembly.GetManifestResourceStream("Microsoft.DataWarehouse.Graphics.Run.ico"));
      public static readonly Icon ShowDiagramPane = new Icon(typeof(DataSourceUtilities).Assembly.GetManifestResourceStream("Microsoft.DataWarehouse.Graphics.ShowDiagramPane.ico"));
      public static readonly Icon ShowGridPane = new Icon(typeof(DataSourceUtilities).Assembly.GetManifestResourceStream("Microsoft.DataWarehouse.Graphics.ShowGridPane.ico"));
      public static readonly Icon ShowResultPane = new Icon(typeof(DataSourceUtilities).Assembly.GetManifestResourceStream("Microsoft.DataWarehouse.Graphics.ShowResultPane.ico"));
      public static readonly Icon ShowSQLPane = new Icon(typeof(DataSourceUtilities).Assembly.GetManifestResourceStream("Microsoft.DataWarehouse.Graphics.ShowSQLPane.ico"));
      public static readonly Icon SortAscending = new Icon(typeof(DataSourceUtilities).Assembly.GetManifestResourceStream("Microsoft.DataWarehouse.Graphics.SortAscending.ico"));
      public static readonly Icon SortDescending = new Icon(typeof(DataSourceUtilities).Assembly.GetManifestResourceStream("Microsoft.DataWarehouse.Graphics.SortDescending.ico"));
      public static readonly Icon VerifySQL = new Icon(typeof(DataSourceUtilities).Assembly.GetManifestResourceStream("Microsoft.DataWarehouse.Graphics.VerifySQL.ico"));

      /// <summary>
      /// Private constructor so the class only serves as a holder for the static icons.
      /// </summary>
      private DataWarehouseIcons()
      {

      }
    }

    /// <summary>
    /// Windows Forms host for the COM query builder; settings are stored through the setters and
    /// only take effect when InitQueryBuilder runs.
    /// </summary>
    internal class QueryBuilderControl : UserControl
    {
      /// <summary>
      /// Data tools option IDs written through IDBToolsOptionProvider in InitQueryBuilder.
      /// </summary>
      private const int DBTOOLS_OPTION_AllowChangeType = 1295;
      private const int DBTOOLS_OPTION_QueryTimeOutSeconds = 1282;
      private string connectionString;

      private string dml;

      private Guid providerGuid;

      private IDTQueryBuilder queryBuilder;

      private int queryTimeout;

      private System.IServiceProvider serviceProvider;

      internal QueryBuilderControl()
      {
        InitializeComponent();
        BorderStyle = BorderStyle.Fixed3D;
      }

      protected override void Dispose(bool disposing)
      {
        if (disposing)
        {
          // Drops the reference to the COM builder so FinalDml, QueryBuilder and OleCommandTarget
          // no longer reach it.
          queryBuilder = null;
        }
        base.Dispose(disposing);
      }

      private void InitializeComponent()
      {
        Name = "QueryBuilderCtl";
        Size = new Size(448, 360);
      }

      /// <summary>
      /// Resolves the connection manager, the data connection, the tool factory provider and the
      /// query builder factory in order, throwing at the first missing piece; all failures except a
      /// cancelled connection open are shown through IUIService, and every failure returns false.
      /// </summary>
      public bool InitQueryBuilder()
      {
        try
        {
          if (ServiceProvider == null)
          {
            throw new InvalidOperationException("serviceProvider should not be null.");
          }
          if (connectionString == null)
          {
            throw new InvalidOperationException("Need to set ConnectionString property before calling Init.");
          }
          var vsDataConnectionManager = ServiceProvider.GetService(typeof(IVsDataConnectionManager)) as IVsDataConnectionManager;
          if (vsDataConnectionManager == null)
          {
            throw new InvalidOperationException("Unable to get IVsDataConnectionManager.");
          }
          // Uses providerGuid from SetVSDataProviderGuid together with the connection string to
          // obtain the data connection the builder edits.
          IVsDataConnection dataConnection = vsDataConnectionManager.GetDataConnection(ref providerGuid, connectionString, false);
          if (dataConnection == null)
          {
            throw new InvalidOperationException("Unable to get IVsDataConnection.");
          }
          var iDTDocToolFactoryProvider = ServiceProvider.GetService(typeof(IDTDocToolFactoryProvider)) as IDTDocToolFactoryProvider;
          if (iDTDocToolFactoryProvider == null)
          {
            throw new InvalidOperationException("Unable to get IDTDocToolFactoryProvider");
          }
          Guid guidQueryBuilderFactory = typeof(IDTQueryBuilderFactory).GUID;
          var iDTQueryBuilderFactory = ((IDTDocToolFactoryProvider)iDTDocToolFactoryProvider).CreateToolFactory(dataConnection, ref guidQueryBuilderFactory) as IDTQueryBuilderFactory;
          if (iDTQueryBuilderFactory == null)
          {
            throw new InvalidOperationException("Unable to get IDTQueryBuilderFactory");
          }

          var iDBToolsOptionProvider = ServiceProvider.GetService(typeof(IDBToolsOptionProvider)) as IDBToolsOptionProvider;
          // A timeout of zero or less leaves the tool's own timeout setting unchanged.
          if (queryTimeout > 0)
          {
            iDBToolsOptionProvider = ServiceProvider.GetService(typeof(IDBToolsOptionProvider)) as IDBToolsOptionProvider;
            object oQueryTimeout = queryTimeout;
            
            iDBToolsOptionProvider.GetDBToolsOptionReaderWriter().SetDBToolsOption(DBTOOLS_OPTION_QueryTimeOutSeconds, ref oQueryTimeout);
          }
          // Writes false to the AllowChangeType option before the builder is created, whatever the
          // timeout.
          object vtrue = false;
          iDBToolsOptionProvider.GetDBToolsOptionReaderWriter().SetDBToolsOption(DBTOOLS_OPTION_AllowChangeType, ref vtrue);
          // InitDml seeds the builder's SQL; null is passed through as is when the command was
          // null.
          queryBuilder = ((IDTQueryBuilderFactory)iDTQueryBuilderFactory).EditQueryDml(InitDml, ServiceProvider);
          if (queryBuilder == null)
          {
            throw new InvalidOperationException("Unable to create query builder");
          }
          object pUnk;
          // Reading Handle creates this control's window if needed, and the ATL call attaches the
          // COM builder inside it; a null container means the attach failed and the builder is not
          // initialized.
          NativeMethods.AtlAxAttachControl(queryBuilder, Handle, out pUnk);
          if (pUnk == null)
          {
            return false;
          }
          queryBuilder.Initialize();
          return true;
        }
        catch (DataConnectionOpenCanceledException)
        {
        }
        catch (Exception exception)
        {
          if (ServiceProvider != null)
          {
            var uIService = ServiceProvider.GetService(typeof(IUIService)) as IUIService;
            uIService.ShowError(exception);
          }
        }
        return false;
      }

      /// <summary>
      /// Returns true only for Ctrl+Tab that the base class handles; every other dialog key is
      /// reported as unprocessed, so Tab, Enter and Escape reach the hosted builder instead of
      /// moving focus.
      /// </summary>
      protected override bool ProcessDialogKey(Keys keyData)
      {
        Keys keys = keyData & Keys.KeyCode;
        return (keys == Keys.Tab && (keyData & Keys.Control) == Keys.Control && base.ProcessDialogKey(keyData));
      }

      internal void SetConnString(string value)
      {
        connectionString = value;
      }

      internal void SetVSDataProviderGuid(Guid value)
      {
        providerGuid = value;
      }

      internal void SetQueryTimeout(int value)
      {
        queryTimeout = value;
      }

      /// <summary>
      /// Reads the builder's current DML each time, so it reflects edits made after initialization.
      /// </summary>
      public string FinalDml
      {
        get
        {
          if (queryBuilder != null)
          {
            return queryBuilder.Dml;
          }
          return string.Empty;
        }
      }

      internal string InitDml
      {
        get
        {
          return dml;
        }
        set
        {
          dml = value;
        }
      }

      /// <summary>
      /// Null when no builder exists or it does not support IOleCommandTarget.
      /// </summary>
      internal IOleCommandTarget OleCommandTarget
      {
        get
        {
          return queryBuilder as IOleCommandTarget;
        }
      }

      internal IDTQueryBuilder QueryBuilder
      {
        get
        {
          return queryBuilder;
        }
      }

      internal System.IServiceProvider ServiceProvider
      {
        get
        {
          return serviceProvider;
        }
        set
        {
          serviceProvider = value;
        }
      }

      /// <summary>
      /// Holds the P/Invoke declaration for the ATL host-attach function; the private constructor
      /// prevents instances.
      /// </summary>
      private class NativeMethods
      {
        [DllImport("atl.dll", CharSet = CharSet.Auto)]
        public static extern int AtlAxAttachControl([MarshalAs(UnmanagedType.Interface)] object pUnk, IntPtr hWndHost, [MarshalAs(UnmanagedType.Interface)] out object ppUnkContainer);

        private NativeMethods()
        {

        }
      }
    }
  }
}
