/*
 * Shows the DataTables of a DbDataSet in a list inside the designer and lets the user add, rename,
 * remove, configure, preview and create columns for them through a context menu and keys.
 * SetDataSet is the entry point: it stores the data set, fills the list, keeps the caller's
 * handlers, and subscribes to the designer's component change service so that table edits refresh
 * the list. Selecting a row pushes that table into the designer selection service; an empty
 * selection falls back, after a 100 ms timer, to selecting the data set itself.
 * ignoreSelectionChanges makes SetDataSet do nothing while this control is driving the selection.
 * SaveSchema deactivates the tables and offers to create missing columns and mappings. It then
 * picks an .xsd path, builds a project item through a provider helper listed in the registry, and
 * swaps the component for an instance of the generated typed data set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Microsoft.Win32;
using Devart.Common.Vs;

namespace Devart.Common.Design
{
  /// <summary>
  /// Designer control that edits the table collection of EditedDataSet. Every list row's Tag holds
  /// the DataTable it shows.
  /// </summary>
  internal class DataSetEditorControl : UserControl
  {
    public ListView TableListView;
    private ImageList tableImageList;
    private IContainer components;
    private ContextMenu tableContextMenu;
    private MenuItem renameMenuItem;
    private MenuItem propertiesMenuItem;
    private MenuItem removeMenuItem;
    private MenuItem configureMenuItem;
    private MenuItem previewMenuItem;
    private MenuItem separatorMenuItem;
    private ColumnHeader tableColumnHeader;
    private Panel listViewPanel;
    private ColumnHeader tableTypeColumnHeader;
    private MenuItem largeIconsMenuItem;
    private MenuItem createColumnsMenuItem;
    private Panel listViewContainerPanel;
    /// <summary>
    /// Called from SetDataSet with null EventArgs when there is no data set and with a new
    /// EventArgs otherwise, so the presence of arguments carries the state.
    /// </summary>
    private EventHandler dataSetStateChanged;
    /// <summary>
    /// Called from SetDataSet with null EventArgs when there is no data set or it already has a
    /// known schema file, and with a new EventArgs otherwise.
    /// </summary>
    private EventHandler saveSchemaStateChanged;
    /// <summary>
    /// Taken from the current data set's designer host; SetDataSet unsubscribes from the old
    /// service before it subscribes to the new one.
    /// </summary>
    private IComponentChangeService componentChangeService;
    /// <summary>
    /// Enabled only while a data set is being edited.
    /// </summary>
    private Control dependentControl;
    /// <summary>
    /// Set around the selection and container changes this control makes itself, so SetDataSet
    /// returns early during them.
    /// </summary>
    private bool ignoreSelectionChanges;
    internal DbDataSet EditedDataSet;
    private IUIService uiService;
    /// <summary>
    /// One-shot timer that selects the data set itself after the list selection becomes empty; a
    /// new row selection disposes it before it fires.
    /// </summary>
    private Timer selectionTimer;
    private const string Caption = "Devart DataSet Editor";

    /// <summary>
    /// Called with the selected DataTable as sender and null args; the other two handlers below
    /// follow the same convention.
    /// </summary>
    private event EventHandler configureTableHandler;
    private event EventHandler previewDataHandler;
    private event EventHandler createColumnsHandler;

    /// <summary>
    /// The Popup handler is attached after InitializeComponent because that is where the menu is
    /// created.
    /// </summary>
    public DataSetEditorControl()
    {
      InitializeComponent();
      tableContextMenu.Popup += new EventHandler(TableContextMenu_Popup);
    }

    /// <summary>
    /// Should be called before SetDataSet so that the state callbacks and the dependent control are
    /// updated on the first data set.
    /// </summary>
    public void SetDataSetCallbacks(Control control, EventHandler saveSchemaStateChanged, EventHandler dataSetStateChanged)
    {
      this.dependentControl = control;
      this.saveSchemaStateChanged = saveSchemaStateChanged;
      this.dataSetStateChanged = dataSetStateChanged;
    }

    /// <summary>
    /// Replaces the whole image list, so index 0, which FillTableList gives every row, is always
    /// the new image. The top-left pixel, with its alpha dropped, becomes the transparent color.
    /// Any exception from reading the pixel or adding the image is swallowed and leaves the list
    /// empty. SetDataSet passes its image straight through, so a null image makes SetDataSet throw
    /// as well.
    /// </summary>
    public void SetTableImage(Image tableImage)
    {
      if (tableImage == null)
        throw new ArgumentNullException("tableImage");

      tableImageList.Images.Clear();
      Bitmap bitmap = new Bitmap(tableImage);
      try
      {
        Color pixel = bitmap.GetPixel(0, 0);
        tableImageList.Images.Add(bitmap, Color.FromArgb(pixel.R, pixel.G, pixel.B));
      }
      catch
      {
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();

      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the menus and the nested panels. The inner panel sits 1 pixel inside the outer one,
    /// leaving room for the border drawn by ListViewPanel_Paint. The list starts hidden until
    /// FillTableList sees a data set. largeIconsMenuItem is not among tableContextMenu's items.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new Container();
      this.tableImageList = new ImageList(this.components);
      this.tableContextMenu = new ContextMenu();
      this.configureMenuItem = new MenuItem();
      this.previewMenuItem = new MenuItem();
      this.createColumnsMenuItem = new MenuItem();
      this.separatorMenuItem = new MenuItem();
      this.renameMenuItem = new MenuItem();
      this.propertiesMenuItem = new MenuItem();
      this.removeMenuItem = new MenuItem();
      this.listViewPanel = new Panel();
      this.listViewContainerPanel = new Panel();
      this.TableListView = new ListView();
      this.tableColumnHeader = new ColumnHeader();
      this.tableTypeColumnHeader = new ColumnHeader();
      this.largeIconsMenuItem = new MenuItem();
      this.listViewPanel.SuspendLayout();
      this.listViewContainerPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // tableImageList
      // 
      this.tableImageList.ImageSize = new Size(16, 16);
      this.tableImageList.TransparentColor = Color.Magenta;
      // 
      // tableContextMenu
      // 
      this.tableContextMenu.MenuItems.AddRange(new MenuItem[] {
        this.configureMenuItem,
        this.previewMenuItem,
        this.createColumnsMenuItem,
        this.separatorMenuItem,
        this.renameMenuItem,
        this.propertiesMenuItem,
        this.removeMenuItem});
      // 
      // configureMenuItem
      // 
      this.configureMenuItem.DefaultItem = true;
      this.configureMenuItem.Index = 0;
      this.configureMenuItem.Text = "&Configure Data Table...";
      this.configureMenuItem.Click += new EventHandler(this.ConfigureTable);
      // 
      // previewMenuItem
      // 
      this.previewMenuItem.Index = 1;
      this.previewMenuItem.Text = "&Preview Data...";
      this.previewMenuItem.Click += new EventHandler(this.PreviewTableData);
      // 
      // createColumnsMenuItem
      // 
      this.createColumnsMenuItem.Index = 2;
      this.createColumnsMenuItem.Text = "Cre&ate columns";
      this.createColumnsMenuItem.Click += new EventHandler(this.CreateColumns);
      // 
      // separatorMenuItem
      // 
      this.separatorMenuItem.Index = 3;
      this.separatorMenuItem.Text = "-";
      // 
      // renameMenuItem
      // 
      this.renameMenuItem.Index = 4;
      this.renameMenuItem.Text = "&Rename";
      this.renameMenuItem.Click += new EventHandler(this.RenameTable);
      // 
      // propertiesMenuItem
      // 
      this.propertiesMenuItem.Index = 5;
      this.propertiesMenuItem.Text = "&Show properties";
      this.propertiesMenuItem.Click += new EventHandler(this.ShowPropertiesWindow);
      // 
      // removeMenuItem
      // 
      this.removeMenuItem.Index = 6;
      this.removeMenuItem.Text = "Re&move";
      this.removeMenuItem.Click += new EventHandler(this.RemoveTable);
      // 
      // listViewPanel
      // 
      this.listViewPanel.Controls.Add(this.listViewContainerPanel);
      this.listViewPanel.Dock = DockStyle.Fill;
      this.listViewPanel.Location = new Point(0, 0);
      this.listViewPanel.Name = "pnListView";
      this.listViewPanel.Size = new Size(150, 150);
      this.listViewPanel.TabIndex = 3;
      this.listViewPanel.Paint += new PaintEventHandler(this.ListViewPanel_Paint);
      // 
      // listViewContainerPanel
      // 
      this.listViewContainerPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.listViewContainerPanel.Controls.Add(this.TableListView);
      this.listViewContainerPanel.Location = new Point(1, 1);
      this.listViewContainerPanel.Name = "panelListViewContainer";
      this.listViewContainerPanel.Size = new Size(148, 148);
      this.listViewContainerPanel.TabIndex = 5;
      // 
      // TableListView
      // 
      this.TableListView.AllowDrop = true;
      this.TableListView.BorderStyle = BorderStyle.None;
      this.TableListView.Columns.AddRange(new ColumnHeader[] {
        this.tableColumnHeader,
        this.tableTypeColumnHeader});
      this.TableListView.ContextMenu = this.tableContextMenu;
      this.TableListView.Dock = DockStyle.Fill;
      this.TableListView.FullRowSelect = true;
      this.TableListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
      this.TableListView.LabelEdit = true;
      this.TableListView.LargeImageList = this.tableImageList;
      this.TableListView.Location = new Point(0, 0);
      this.TableListView.MultiSelect = false;
      this.TableListView.Name = "lvTables";
      this.TableListView.Size = new Size(148, 148);
      this.TableListView.SmallImageList = this.tableImageList;
      this.TableListView.TabIndex = 4;
      this.TableListView.Visible = false;
      this.TableListView.KeyDown += new KeyEventHandler(this.TableListView_KeyDown);
      this.TableListView.DoubleClick += new EventHandler(this.TableListView_DoubleClick);
      this.TableListView.AfterLabelEdit += new LabelEditEventHandler(this.TableListView_AfterLabelEdit);
      this.TableListView.Leave += new EventHandler(this.TableListView_Leave);
      this.TableListView.SelectedIndexChanged += new EventHandler(this.TableListView_SelectedIndexChanged);
      // 
      // tableColumnHeader
      // 
      this.tableColumnHeader.Text = "Table";
      this.tableColumnHeader.Width = 120;
      // 
      // tableTypeColumnHeader
      // 
      this.tableTypeColumnHeader.Text = "Table type";
      this.tableTypeColumnHeader.Width = 120;
      // 
      // largeIconsMenuItem
      // 
      this.largeIconsMenuItem.Checked = true;
      this.largeIconsMenuItem.Index = -1;
      this.largeIconsMenuItem.RadioCheck = true;
      this.largeIconsMenuItem.Text = "&Large Icons";
      // 
      // DataSetEditorControl
      // 
      this.Controls.Add(this.listViewPanel);
      this.Name = "DataSetEditorControl";
      this.listViewPanel.ResumeLayout(false);
      this.listViewContainerPanel.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Mirrors the list selection into the designer selection service; errors are shown in a
    /// message box instead of being raised.
    /// </summary>
    private void TableListView_SelectedIndexChanged(object sender, EventArgs e)
    {
      try
      {
        // Each lookup tolerates a missing data set, site or host, and in that case nothing is
        // selected.
        IDesignerHost designerHost = (EditedDataSet == null || EditedDataSet.Site == null) ? null : (IDesignerHost)EditedDataSet.Site.GetService(typeof(IDesignerHost));
        ISelectionService selectionService = designerHost == null ? null : (ISelectionService)designerHost.GetService(typeof(ISelectionService));
        if (selectionService != null)
        {
          // A new row selection cancels any pending fallback timer, so a deselect immediately
          // followed by a select never ends up selecting the data set.
          if (TableListView.SelectedItems.Count > 0)
          {
            try
            {
              // Raised before the selection call so that SetDataSet, if reached during it, keeps
              // the current data set; the finally block clears it even when the selection call
              // throws.
              ignoreSelectionChanges = true;
              if (selectionTimer != null)
              {
                selectionTimer.Dispose();
                selectionTimer = null;
              }
              selectionService.SetSelectedComponents(new object[] { TableListView.SelectedItems[0].Tag as IComponent });
              selectionService.SetSelectedComponents(new object[] { TableListView.SelectedItems[0].Tag as IComponent });
              // Returning here skips the timer setup below; the finally block still runs.
              return;
            }
            finally
            {
              ignoreSelectionChanges = false;
            }
          }

          // An empty selection starts the timer only once; further empty notifications within 100
          // ms reuse the pending one.
          if (selectionTimer == null)
          {
            selectionTimer = new Timer();
            selectionTimer.Interval = 100;
            selectionTimer.Tick += new EventHandler(SelectionTimer_Tick);
            selectionTimer.Start();
          }
        }
      }
      catch (Exception ex)
      {
        ShowError(ex);
      }
    }

    /// <summary>
    /// Disposes the timer first so each fallback fires at most once, then selects EditedDataSet
    /// with the same guard flag as the row path.
    /// </summary>
    private void SelectionTimer_Tick(object sender, EventArgs e)
    {
      if (selectionTimer != null)
      {
        selectionTimer.Dispose();
        selectionTimer = null;
      }

      IDesignerHost designerHost = (EditedDataSet == null || EditedDataSet.Site == null) ? null : (IDesignerHost)EditedDataSet.Site.GetService(typeof(IDesignerHost));
      ISelectionService selectionService = designerHost == null ? null : (ISelectionService)designerHost.GetService(typeof(ISelectionService));
      if (selectionService != null)
      {
        ignoreSelectionChanges = true;
        try
        {
          selectionService.SetSelectedComponents(new object[] { EditedDataSet });
          selectionService.SetSelectedComponents(new object[] { EditedDataSet });
        }
        finally
        {
          ignoreSelectionChanges = false;
        }
      }
    }

    /// <summary>
    /// Reports an unspecified change (no member, no old or new value) for the component; it does
    /// nothing without a change service or component.
    /// </summary>
    private void NotifyComponentChanged(IComponent component)
    {
      if (componentChangeService != null && component != null)
        componentChangeService.OnComponentChanged(component, null, null, null);
    }

    /// <summary>
    /// Rebuilds the rows from scratch in table order, each using image 0 and showing the runtime
    /// type name in gray in the second column. With no data set the list is only hidden, so its old
    /// rows stay in Items.
    /// </summary>
    private void FillTableList()
    {
      if (EditedDataSet != null)
      {
        TableListView.Visible = true;
        TableListView.Items.Clear();
        foreach (DataTable table in EditedDataSet.Tables)
        {
          ListViewItem item = new ListViewItem(table.TableName, 0);
          item.Tag = table;
          item.SubItems.Add(table.GetType().Name, SystemColors.GrayText, TableListView.BackColor, TableListView.Font);
          TableListView.Items.Add(item);
        }
      }
      else
      {
        TableListView.Visible = false;
      }
    }

    /// <summary>
    /// Appends an increasing number until no component's site name matches. For example, with
    /// "Table" and "Table1" present, "Table" matches and becomes "Table1", the scan restarts, then
    /// it becomes "Table2", which matches nothing. Setting i to -1 makes the loop's increment
    /// restart at 0, so every name is rechecked against each new candidate.
    /// </summary>
    private static string GetUniqueComponentName(string baseName, ComponentCollection components)
    {
      if (components == null || components.Count == 0)
        return baseName;

      string name = baseName;
      int counter = 0;
      for (int i = 0; i < components.Count; i++)
      {
        if (components[i].Site.Name == name)
        {
          counter++;
          name = baseName + counter.ToString();
          i = -1;
        }
      }
      return name;
    }

    /// <summary>
    /// The table name only has to be unique within the data set, while the component name must be
    /// unique across the whole designer container, so the two can differ. The table joins the data
    /// set's Tables before it is added to the container, and it inherits the data set's connection.
    /// The data set must have a site here, because Site is dereferenced without a check.
    /// </summary>
    internal void AddTable()
    {
      if (EditedDataSet == null)
        return;

      string tableName = GetUniqueTableName("Table");
      DbDataTable table = EditedDataSet.CreateTable();
      table.TableName = tableName;
      IDesignerHost designerHost = (IDesignerHost)EditedDataSet.Site.GetService(typeof(IDesignerHost));
      EditedDataSet.Tables.Add(table);
      table.Connection = EditedDataSet.Connection;
      if (designerHost != null)
      {
        tableName = GetUniqueComponentName(tableName, designerHost.Container.Components);
        designerHost.Container.Add(table, tableName);
        table.DesignTimeVisible = false;
      }
      NotifyComponentChanged(EditedDataSet);
      FillTableList();
    }

    /// <summary>
    /// The table is removed from both the data set and the container only when a designer host
    /// exists. Without one, the list is just refreshed. The guard flag covers selection changes
    /// that the removal may raise.
    /// </summary>
    internal void RemoveSelectedTable()
    {
      if (TableListView.SelectedItems.Count == 0 || EditedDataSet == null)
        return;

      DataTable table = (DataTable)TableListView.SelectedItems[0].Tag;
      IDesignerHost designerHost = (IDesignerHost)EditedDataSet.Site.GetService(typeof(IDesignerHost));
      if (designerHost != null)
      {
        ignoreSelectionChanges = true;
        try
        {
          EditedDataSet.Tables.Remove(table);
          designerHost.Container.Remove(table);
        }
        finally
        {
          ignoreSelectionChanges = false;
        }
      }
      FillTableList();
      NotifyComponentChanged(EditedDataSet);
    }

    /// <summary>
    /// Gets the UITypeEditor registered for the Relations collection and runs it with
    /// RelationsEditorContext as both context and service provider. The change is then reported for
    /// the data set.
    /// </summary>
    internal void EditRelations()
    {
      if (EditedDataSet == null)
        return;

      UITypeEditor editor = TypeDescriptor.GetEditor(EditedDataSet.Relations, typeof(UITypeEditor)) as UITypeEditor;
      if (editor != null)
      {
        RelationsEditorContext context = new RelationsEditorContext(EditedDataSet);
        editor.EditValue(context, context, EditedDataSet.Relations);
        NotifyComponentChanged(EditedDataSet);
      }
    }

    /// <summary>
    /// Maps source table "Table", the default source table name DbDataAdapter uses when filling, to
    /// the table's own name, with an identity mapping for every existing column.
    /// </summary>
    private void CreateColumnMappings(DbDataTable table)
    {
      table.TableMapping.DataSetTable = table.TableName;
      table.TableMapping.SourceTable = "Table";
      table.TableMapping.ColumnMappings.Clear();
      foreach (DataColumn column in table.Columns)
        table.TableMapping.ColumnMappings.Add(column.ColumnName, column.ColumnName);
    }

    /// <summary>
    /// Runs in a fixed order: deactivate the tables, ensure columns and mappings, choose the schema
    /// file, find the provider helper, create the project item, then replace the component with the
    /// generated type. Returning at any of the checks leaves the data set in the designer
    /// unchanged, apart from deactivated tables and any columns and mappings already created.
    /// </summary>
    internal void SaveSchema()
    {
      if (EditedDataSet == null)
        return;

      IIdeProject project = EditedDataSet.Site == null ? null : IdeFactory.CreateProject((IDesignerHost)EditedDataSet.Site.GetService(typeof(IDesignerHost)));
      if (project == null)
      {
        MessageBox.Show("Unable save schema. No project selected.", this.Parent == null ? "DataSet" : this.Parent.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return;
      }

      // Constraints are turned off while the tables are deactivated and then restored to their
      // previous value.
      bool enforceConstraints = EditedDataSet.EnforceConstraints;
      EditedDataSet.EnforceConstraints = false;
      foreach (DataTable table in EditedDataSet.Tables)
      {
        DbDataTable dbTable = table as DbDataTable;
        if (dbTable != null)
          dbTable.Active = false;
      }
      EditedDataSet.EnforceConstraints = enforceConstraints;

      ArrayList tablesWithoutColumns = new ArrayList();
      ArrayList tablesWithColumns = new ArrayList();
      StringBuilder tableNames = new StringBuilder();
      // The column check runs only when a create-columns handler was supplied; non-DbDataTable
      // tables are skipped.
      if (createColumnsHandler != null)
      {
        foreach (DataTable table in EditedDataSet.Tables)
        {
          if (!(table is DbDataTable))
            continue;

          if (table.Columns.Count == 0)
          {
            tablesWithoutColumns.Add(table);
            if (tableNames.Length > 0)
              tableNames.AppendFormat(", '{0}'", table.TableName);
            else
              tableNames.AppendFormat("'{0}'", table.TableName);
          }
          else
          {
            tablesWithColumns.Add(table);
          }
        }

        if (tablesWithoutColumns.Count > 0)
        {
          // With two empty tables A and B the message reads "Tables 'A', 'B' have no columns.";
          // with one it reads "Table 'A' has no columns."
          string message = string.Format("Table{0} {1} ha{2} no columns.\r\nDo you want to create them automatically?",
            tablesWithoutColumns.Count > 1 ? "s" : "", tableNames.ToString(), tablesWithoutColumns.Count > 1 ? "ve" : "s");
          if (MessageBox.Show(message, Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
          {
            foreach (DataTable table in tablesWithoutColumns)
            {
              createColumnsHandler(table, null);
              // Stops at the first table that still has no columns; tables handled before it keep
              // the columns and mappings created for them.
              if (table.Columns.Count == 0)
              {
                MessageBox.Show(string.Format("Colums of table '{0}' were not created.\r\nCannot save DataSet schema without columns.", table.TableName), Caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
              }
              CreateColumnMappings((DbDataTable)table);
            }
          }
          else
          {
            MessageBox.Show("Cannot save DataSet schema without columns.", Caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return;
          }
        }

        // Tables that already had columns get mappings only when they have none, so existing
        // mappings are kept.
        foreach (DataTable table in tablesWithColumns)
        {
          if (((DbDataTable)table).TableMapping.ColumnMappings.Count == 0)
            CreateColumnMappings((DbDataTable)table);
        }
      }

      string schemaFileName = null;
      Type dataSetType = EditedDataSet.GetType();
      Type baseDataSetType = typeof(DbDataSet);
      // A typed data set is a class derived from a DbDataSet subclass, not from DbDataSet
      // directly; its schema file is looked up by full type name in the project.
      bool isTypedDataSet = dataSetType.IsSubclassOf(baseDataSetType) && dataSetType.BaseType != baseDataSetType;
      if (isTypedDataSet)
      {
        Hashtable typedDataSets = new Hashtable();
        TypeHelpers.GetTypedDataSetInfo(project, typeof(DbDataSet), typedDataSets);
        schemaFileName = typedDataSets[EditedDataSet.GetType().FullName] as string;
      }

      // An untyped data set, or a typed one with no registered file, needs a file chosen by the
      // user.
      if (dataSetType.BaseType == baseDataSetType || schemaFileName == null)
      {
        SaveFileDialog saveFileDialog = new SaveFileDialog();
        saveFileDialog.Filter = "DataSet schema files (*.xsd)|*.xsd";
        saveFileDialog.FilterIndex = 0;
        // The default file is the project directory plus DataSetName plus ".xsd". If that exists,
        // DataSetName1.xsd, DataSetName2.xsd and so on are tried until a free name is found.
        string fileNameFormat = Path.GetDirectoryName(project.Path) + Path.DirectorySeparatorChar.ToString() + EditedDataSet.DataSetName + "{0}.xsd";
        string fileName = string.Format(fileNameFormat, "");
        saveFileDialog.FileName = fileName;
        if (File.Exists(fileName))
        {
          int index = 1;
          while (File.Exists(saveFileDialog.FileName = string.Format(fileNameFormat, index)))
            index++;
        }
        if (saveFileDialog.ShowDialog() == DialogResult.OK)
        {
          schemaFileName = saveFileDialog.FileName;
          // The data set takes the chosen file's name, which later also forms the generated type
          // name.
          EditedDataSet.DataSetName = Path.GetFileNameWithoutExtension(schemaFileName);
        }
      }

      if (schemaFileName == null)
        return;

      // For a type chain MyDs : XDataSet : DbDataSet the loop stops at XDataSet and the tool
      // becomes "dcXDataSetGenerator". A plain DbDataSet keeps "MSDataSetGenerator", and
      // providerDataSetType stays DbDataSet for the helper match below.
      string customTool = "MSDataSetGenerator";
      Type providerDataSetType = EditedDataSet.GetType();
      if (providerDataSetType.IsSubclassOf(typeof(DbDataSet)))
      {
        while (providerDataSetType.BaseType != typeof(DbDataSet))
          providerDataSetType = providerDataSetType.BaseType;
        customTool = "dc" + providerDataSetType.Name + "Generator";
      }

      // Only tables with a select command contribute an adapter to the schema context.
      List<IDbDataAdapter> adapters = new List<IDbDataAdapter>();
      foreach (DataTable table in EditedDataSet.Tables)
      {
        DbDataTable dbTable = table as DbDataTable;
        if (dbTable != null && dbTable.SelectCommand != null)
          adapters.Add(new TableDataAdapter(dbTable));
      }

      DataSetSchemaContext schemaContext = new DataSetSchemaContext();
      schemaContext.Adapters.AddRange(adapters);
      schemaContext.ShareConnection = true;

      ArrayList helperServices = new ArrayList();
      // Each subkey of this HKEY_LOCAL_MACHINE key may name a helper service to load; entries that
      // fail to load are skipped.
      RegistryKey providersKey = Registry.LocalMachine.OpenSubKey("Software\\Devart\\dotConnect");
      if (providersKey != null)
      {
        foreach (string subKeyName in providersKey.GetSubKeyNames())
        {
          using (RegistryKey providerKey = providersKey.OpenSubKey(subKeyName))
          {
            IDataSetHelperService helperService = DataSetHelpers.LoadDataSetHelper((string)providerKey.GetValue("DswHelperServiceNET2"));
            if (helperService != null)
              helperServices.Add(helperService);
          }
        }
      }

      IDataSetHelperService dataSetHelper = null;
      foreach (IDataSetHelperService helperService in helperServices)
      {
        if (helperService.DataSetType == providerDataSetType)
        {
          dataSetHelper = helperService;
          break;
        }
      }
      // The first helper whose DataSetType equals providerDataSetType is used; without one, saving
      // fails with an exception.
      if (dataSetHelper == null)
        throw new InvalidOperationException("Cannot load provider helper.");

      if (!DataSetHelpers.CreateDataSetProjectItem(EditedDataSet, EditedDataSet.DataSetName, schemaFileName, project, true, customTool, "DataSet Editor", schemaContext, dataSetHelper))
        return;

      // Container, host, site name and target type name are captured before the component is
      // removed, because removal takes away its site.
      IContainer container = EditedDataSet.Site.Container;
      IDesignerHost designerHost = (IDesignerHost)EditedDataSet.Site.GetService(typeof(IDesignerHost));
      string componentName = EditedDataSet.Site.Name;
      // For an untyped data set the generated class is expected at the project's default namespace
      // plus the new DataSetName.
      string typeName = isTypedDataSet ? EditedDataSet.GetType().FullName : project.DefaultNamespace + "." + EditedDataSet.DataSetName;
      container.Remove(EditedDataSet);

      foreach (IIdeProjectItem item in (IEnumerable)project.Items)
      {
        if (item.Path == schemaFileName)
        {
          // Running the custom tool on the new schema item produces the class resolved just below.
          item.RunCustomTool();
          break;
        }
      }

      // When the generated type resolves, a new instance replaces EditedDataSet. Otherwise the old
      // instance is added back under the same component name.
      Type generatedType = designerHost == null ? null : designerHost.GetType(typeName);
      if (generatedType != null)
        EditedDataSet = (DbDataSet)Activator.CreateInstance(generatedType);

      if (EditedDataSet != null)
      {
        container.Add(EditedDataSet, componentName);
        ISelectionService selectionService = (ISelectionService)designerHost.GetService(typeof(ISelectionService));
        if (selectionService != null)
          selectionService.SetSelectedComponents(new IComponent[] { EditedDataSet });
      }
    }

    /// <summary>
    /// Same restart scheme as GetUniqueComponentName, but checked against table names: with "Table"
    /// present the result is "Table1".
    /// </summary>
    private string GetUniqueTableName(string baseName)
    {
      if (EditedDataSet == null)
        return baseName;

      string name = baseName;
      int counter = 0;
      for (int i = 0; i < EditedDataSet.Tables.Count; i++)
      {
        if (EditedDataSet.Tables[i].TableName == name)
        {
          counter++;
          name = baseName + counter.ToString();
          i = -1;
        }
      }
      return name;
    }

    /// <summary>
    /// e.Label is null when the edit ends without a change, so nothing is renamed. If the TableName
    /// setter throws, for example on a name already used in the data set, the error is shown and
    /// the edit is cancelled so the label reverts.
    /// </summary>
    private void TableListView_AfterLabelEdit(object sender, LabelEditEventArgs e)
    {
      try
      {
        DataTable table = TableListView.Items[e.Item].Tag as DataTable;
        if (table != null && e.Label != null)
        {
          table.TableName = e.Label;
          NotifyComponentChanged(table);
        }
      }
      catch (Exception ex)
      {
        ShowError(ex);
        e.CancelEdit = true;
      }
    }

    /// <summary>
    /// Only starts the in-place edit; the rename itself happens in TableListView_AfterLabelEdit.
    /// </summary>
    internal void RenameTable(object sender, EventArgs e)
    {
      if (TableListView.SelectedItems.Count > 0)
        TableListView.SelectedItems[0].BeginEdit();
    }

    /// <summary>
    /// Reuses the selection handler to push the selected table into the designer selection before
    /// the property browser is shown.
    /// </summary>
    internal void ShowPropertiesWindow(object sender, EventArgs e)
    {
      Vs.DesignHelpers.ShowToolWindow();
      TableListView_SelectedIndexChanged(sender, e);
      if (uiService != null)
      {
        uiService.ShowToolWindow(StandardToolWindows.PropertyBrowser);
        Vs.DesignHelpers.SetToolWindowVisible(StandardToolWindows.PropertyBrowser, true);
      }
    }

    /// <summary>
    /// The menu, key and double-click entry points below catch exceptions and show them rather than
    /// letting them escape the event.
    /// </summary>
    internal void RemoveTable(object sender, EventArgs e)
    {
      try
      {
        RemoveSelectedTable();
      }
      catch (Exception ex)
      {
        ShowError(ex);
      }
    }

    /// <summary>
    /// Also reached by double-clicking a row; it does nothing without a handler or a selection.
    /// </summary>
    internal void ConfigureTable(object sender, EventArgs e)
    {
      try
      {
        if (configureTableHandler != null && TableListView.SelectedItems.Count > 0)
          configureTableHandler(TableListView.SelectedItems[0].Tag, null);
      }
      catch (Exception ex)
      {
        ShowError(ex);
      }
    }

    internal void CreateColumns(object sender, EventArgs e)
    {
      try
      {
        if (TableListView.SelectedItems.Count > 0 && createColumnsHandler != null)
          createColumnsHandler(TableListView.SelectedItems[0].Tag, null);
      }
      catch (Exception ex)
      {
        ShowError(ex);
      }
    }

    internal void PreviewTableData(object sender, EventArgs e)
    {
      try
      {
        if (previewDataHandler != null && TableListView.SelectedItems.Count > 0)
          previewDataHandler(TableListView.SelectedItems[0].Tag, null);
      }
      catch (Exception ex)
      {
        ShowError(ex);
      }
    }

    /// <summary>
    /// F2 starts a rename and Delete removes the selected table; other keys are ignored.
    /// </summary>
    private void TableListView_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.F2)
      {
        RenameTable(this, null);
        return;
      }
      if (e.KeyCode == Keys.Delete)
        RemoveTable(this, null);
    }

    private void TableListView_DoubleClick(object sender, EventArgs e)
    {
      ConfigureTable(sender, e);
    }

    /// <summary>
    /// Returns without change while ignoreSelectionChanges is set, which is during the selection
    /// and removal calls this control makes itself. Otherwise it loads the data set, updates the
    /// image, focus, dependent control and state callbacks, stores the handlers, and moves the
    /// component change subscription to the new designer host.
    /// </summary>
    internal void SetDataSet(DbDataSet dataSet, Image tableImage, IUIService uiService, EventHandler configureTable, EventHandler previewData, EventHandler createColumns)
    {
      if (ignoreSelectionChanges)
        return;

      EditedDataSet = dataSet;
      FillTableList();
      SetTableImage(tableImage);
      if (dataSet != null)
        TableListView.Focus();
      if (dependentControl != null)
        dependentControl.Enabled = dataSet != null;
      if (dataSetStateChanged != null)
        dataSetStateChanged(this, dataSet == null ? null : new EventArgs());

      if (saveSchemaStateChanged != null)
      {
        // A typed data set counts as having a schema when the project lists a schema file for its
        // type. Without a project, any typed data set keeps the true value.
        bool hasSchema = dataSet != null && dataSet.GetType().IsSubclassOf(typeof(DbDataSet)) && dataSet.GetType().BaseType != typeof(DbDataSet);
        if (hasSchema)
        {
          IIdeProject project = dataSet.Site == null ? null : IdeFactory.CreateProject((IDesignerHost)dataSet.Site.GetService(typeof(IDesignerHost)));
          Hashtable typedDataSets = new Hashtable();
          if (project != null)
          {
            TypeHelpers.GetTypedDataSetInfo(project, typeof(DbDataSet), typedDataSets);
            hasSchema = typedDataSets[dataSet.GetType().FullName] is string;
          }
        }
        saveSchemaStateChanged(this, dataSet == null || hasSchema ? null : new EventArgs());
      }

      this.uiService = uiService;
      configureTableHandler = configureTable;
      previewDataHandler = previewData;
      createColumnsHandler = createColumns;

      // Unsubscribing first keeps the handler from being attached twice and stops notifications
      // from a previous designer host.
      if (componentChangeService != null)
        componentChangeService.ComponentChanged -= new ComponentChangedEventHandler(ComponentChangeService_ComponentChanged);

      IDesignerHost designerHost = (dataSet == null || dataSet.Site == null) ? null : (IDesignerHost)dataSet.Site.GetService(typeof(IDesignerHost));
      componentChangeService = designerHost == null ? null : (IComponentChangeService)designerHost.GetService(typeof(IComponentChangeService));
      if (componentChangeService != null)
        componentChangeService.ComponentChanged += new ComponentChangedEventHandler(ComponentChangeService_ComponentChanged);
    }

    /// <summary>
    /// Refreshes only for tables that belong to the edited data set; other component changes are
    /// ignored.
    /// </summary>
    private void ComponentChangeService_ComponentChanged(object sender, ComponentChangedEventArgs e)
    {
      DataTable table = e.Component as DataTable;
      if (EditedDataSet != null && table != null && table.DataSet == EditedDataSet)
        FillTableList();
    }

    internal void ShowError(Exception exception)
    {
      MessageBox.Show(exception.Message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }

    internal void SetListViewMode(View view)
    {
      TableListView.View = view;
    }

    /// <summary>
    /// Fills the outer panel and draws a 1-pixel shadow border around it, which frames the inset
    /// container panel.
    /// </summary>
    private void ListViewPanel_Paint(object sender, PaintEventArgs e)
    {
      using (Graphics graphics = listViewPanel.CreateGraphics())
      {
        Rectangle bounds = new Rectangle(0, 0, listViewPanel.Width, listViewPanel.Height);
        graphics.FillRectangle(new SolidBrush(listViewPanel.BackColor), bounds);
        ControlPaint.DrawBorder(graphics, bounds, SystemColors.ButtonShadow, ButtonBorderStyle.Solid);
      }
    }

    /// <summary>
    /// Every menu item is enabled only when a row is selected.
    /// </summary>
    private void TableContextMenu_Popup(object sender, EventArgs e)
    {
      bool hasSelection = TableListView.SelectedItems.Count > 0;
      renameMenuItem.Enabled = hasSelection;
      removeMenuItem.Enabled = hasSelection;
      propertiesMenuItem.Enabled = hasSelection;
      largeIconsMenuItem.Enabled = hasSelection;
      createColumnsMenuItem.Enabled = hasSelection;
      previewMenuItem.Enabled = hasSelection;
      configureMenuItem.Enabled = hasSelection;
    }

    /// <summary>
    /// Leaving the list hands the designer selection back to the data set.
    /// </summary>
    private void TableListView_Leave(object sender, EventArgs e)
    {
      if (EditedDataSet == null)
        return;

      IDesignerHost designerHost = EditedDataSet.Site == null ? null : (IDesignerHost)EditedDataSet.Site.GetService(typeof(IDesignerHost));
      ISelectionService selectionService = designerHost == null ? null : (ISelectionService)designerHost.GetService(typeof(ISelectionService));
      if (selectionService != null)
        selectionService.SetSelectedComponents(new object[] { EditedDataSet });
    }

    /// <summary>
    /// After this call the list has no context menu and tableContextMenu is null, so the popup
    /// handler no longer runs.
    /// </summary>
    internal void DetachContextMenu()
    {
      TableListView.ContextMenu = null;
      tableContextMenu.Dispose();
      tableContextMenu = null;
    }

    internal ListView GetTableListView()
    {
      return TableListView;
    }

    /// <summary>
    /// Minimal context and service provider that lets the Relations editor run outside a property
    /// grid, with the data set as the edited instance.
    /// </summary>
    private class RelationsEditorContext : System.IServiceProvider, IWindowsFormsEditorService, ITypeDescriptorContext
    {
      private DataSet dataSet;
      public RelationsEditorContext(DataSet dataSet)
      {
        if (dataSet == null)
          throw new ArgumentNullException("dataSet");

        this.dataSet = dataSet;
      }

      /// <summary>
      /// Services are resolved in order: this object for the editor service, then the data set's
      /// site, then a new instance of a concrete type with a public parameterless constructor.
      /// Anything else throws NotSupportedException.
      /// </summary>
      object System.IServiceProvider.GetService(Type serviceType)
      {
        if (serviceType == typeof(IWindowsFormsEditorService))
          return this;

        object service = (dataSet.Site != null) ? dataSet.Site.GetService(serviceType) : null;
        if (service != null)
          return service;

        // create object
        if (!serviceType.IsAbstract && !serviceType.IsInterface)
        {
          service = Activator.CreateInstance(serviceType);

          if (service != null)
            return service;
        }

        throw new NotSupportedException(string.Format("Type {0} not supported by EditorHelper.GetService().", serviceType.FullName));
      }

      // IWindowsFormsEditorService
      void IWindowsFormsEditorService.CloseDropDown()
      {
      }

      void IWindowsFormsEditorService.DropDownControl(Control control)
      {
      }

      /// <summary>
      /// The dialog is shown modally with no owner window.
      /// </summary>
      DialogResult IWindowsFormsEditorService.ShowDialog(Form dialog)
      {
        return dialog.ShowDialog();
      }

      // ITypeDescriptorContext
      IContainer ITypeDescriptorContext.Container
      {
        get
        {
          return (dataSet.Site != null ? dataSet.Site.Container : null);
        }
      }

      Object ITypeDescriptorContext.Instance
      {
        get
        {
          return dataSet;
        }
      }

      void ITypeDescriptorContext.OnComponentChanged()
      {
      }

      /// <summary>
      /// Always allows the change; EditRelations reports it once the editor returns.
      /// </summary>
      bool ITypeDescriptorContext.OnComponentChanging()
      {
        return true;
      }

      /// <summary>
      /// Looked up by name, so it is null if the data set exposes no Relations property descriptor.
      /// </summary>
      PropertyDescriptor ITypeDescriptorContext.PropertyDescriptor
      {
        get
        {
          return TypeDescriptor.GetProperties(dataSet)["Relations"];
        }
      }
    }

    /// <summary>
    /// Presents a DbDataTable as a data adapter for the schema context, so its commands and
    /// mappings are seen through IDbDataAdapter.
    /// </summary>
    private class TableDataAdapter : DbDataAdapter, IDbDataAdapter
    {
      private readonly DbDataTable table;
      public TableDataAdapter(DbDataTable AdoNetAdapter)
      {
        this.table = AdoNetAdapter;

        // Re-create TableMappings
        this.TableMappings.Clear();
        // Copies the table's mapping into a new mapping object, so later changes to the table's
        // mapping do not reach this adapter.
        DataTableMapping dtm = new DataTableMapping(AdoNetAdapter.TableMapping.SourceTable, AdoNetAdapter.TableMapping.DataSetTable);
        foreach (DataColumnMapping dcm in AdoNetAdapter.TableMapping.ColumnMappings)
        {
          dtm.ColumnMappings.Add(dcm.SourceColumn, dcm.DataSetColumn);
        }
        this.TableMappings.Add(dtm);
      }

      /// <summary>
      /// The setters cast to DbCommand, so assigning an IDbCommand of another kind throws
      /// InvalidCastException; the other three commands behave the same way.
      /// </summary>
      IDbCommand IDbDataAdapter.SelectCommand
      {
        get
        {
          return table.SelectCommand;
        }
        set
        {
          table.SelectCommand = (System.Data.Common.DbCommand)value;
        }
      }
      IDbCommand IDbDataAdapter.InsertCommand
      {
        get
        {
          return table.InsertCommand;
        }
        set
        {
          table.InsertCommand = (System.Data.Common.DbCommand)value;
        }
      }
      IDbCommand IDbDataAdapter.UpdateCommand
      {
        get
        {
          return table.UpdateCommand;
        }
        set
        {
          table.UpdateCommand = (System.Data.Common.DbCommand)value;
        }
      }
      IDbCommand IDbDataAdapter.DeleteCommand
      {
        get
        {
          return table.DeleteCommand;
        }
        set
        {
          table.DeleteCommand = (System.Data.Common.DbCommand)value;
        }
      }
    }
  }
}
