/*
 * Wraps a design-time dataset editor control in a user control with a bordered toolbar and a table
 * context menu, and passes each toolbar or menu action on to that inner editor. The inner editor
 * reports selection and dataset changes through two callbacks, and these enable, disable or hide
 * toolbar buttons and menu items. A static handler finds the tool window through its static
 * Instance, optionally shows it, hands the inner editor a dataset with its callbacks, and updates
 * the window caption.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

using Devart.Data;
using Devart.Data.Design;
using Devart.Common.Design;

namespace Devart.Common.Vs
{
  // 015 holds a namespace Devart.Common.Devart, which would hide the root Devart here.
  using Devart = global::Devart;
  internal class DataSetEditorControl : UserControl
  {
    /// <summary>
    /// Created in the constructor after InitializeComponent, not by the designer code, so every
    /// handler that uses it depends on the constructor getting past that point.
    /// </summary>
    private Devart.Common.Design.DataSetEditorControl ctlDataSetEditorVS;
    private IContainer components;
    private ContextMenuStrip contextMenuStrip1;
    private ToolStripMenuItem configureDataTableToolStripMenuItem;
    private ToolStripMenuItem previewDataToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripMenuItem renameToolStripMenuItem;
    private ToolStripMenuItem showPropertiesToolStripMenuItem;
    private ToolStripMenuItem removeToolStripMenuItem;
    private ToolStripMenuItem createColumnsToolStripMenuItem;
    private Panel borderToolBarPanel;
    private Panel toolBarPanel;
    private ToolStrip toolStrip;
    private ToolStripButton tsbAddTable;
    private ToolStripButton tsbRemoveTable;
    private ToolStripSeparator tsSeparator1;
    private ToolStripButton tsbEditRelations;
    private ToolStripButton tsbSaveSchema;
    private ToolStripSeparator tsSeparator2;
    private ToolStripSplitButton tssbView;
    private ToolStripMenuItem thumnailToolStripMenuItem;
    private ToolStripMenuItem largeIconsToolStripMenuItem;
    private ToolStripMenuItem iconsToolStripMenuItem;
    private ToolStripMenuItem listToolStripMenuItem;
    private ToolStripMenuItem detailsToolStripMenuItem;
    /// <summary>
    /// Indexes 0, 1 and 2 hold the PreviewData, Rename and Properties images keyed in
    /// InitializeComponent; the constructor assigns them to context menu items by index.
    /// </summary>
    private ImageList cmsTableImages;

    public DataSetEditorControl()
    {
      // Any exception while building the control is shown in a message box and not rethrown, so
      // the control can still be created in a partly set up state.
      try
      {
        InitializeComponent();

        ctlDataSetEditorVS = new Devart.Common.Design.DataSetEditorControl();
        // The inner editor receives the toolbar and two handlers, and calls the handlers when the
        // selection or the edited dataset changes.
        ctlDataSetEditorVS.SetDataSetCallbacks(toolStrip,
            new System.EventHandler(ctlDataSetEditor_SelectionChanged), new EventHandler(ctlDataSetEditor_DataSetChanged));
        ctlDataSetEditorVS.Dock = DockStyle.Fill;
        // The inner editor's own menu is detached so that right-clicking the table list shows this
        // control's menu, whose items forward to the same editor.
        ctlDataSetEditorVS.DetachContextMenu();
        ctlDataSetEditorVS.GetTableListView().ContextMenuStrip = this.contextMenuStrip1;

        // WinForms docks controls from the back of the z-order forward. Re-adding the toolbar
        // panel after the editor puts it at the back, so it takes the top strip first and the Fill
        // editor gets the remaining area below it.
        this.Controls.Remove(this.borderToolBarPanel);
        this.Controls.Add(ctlDataSetEditorVS);
        this.Controls.Add(this.borderToolBarPanel);

        // Starts in Details view; the handler ignores its sender and args, so nulls are fine here.
        this.detailsToolStripMenuItem_Click(null, null);

        // set same renderer instance for tool strip and context men-item
        ToolStripProfessionalRenderer renderer = new ToolStripProfessionalRenderer(new DataSetManagerColorTable());
        this.contextMenuStrip1.Renderer = this.toolStrip.Renderer = renderer;

        previewDataToolStripMenuItem.Image = cmsTableImages.Images[0];
        renameToolStripMenuItem.Image = cmsTableImages.Images[1];
        showPropertiesToolStripMenuItem.Image = cmsTableImages.Images[2];
        removeToolStripMenuItem.Image = tsbRemoveTable.Image;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Devart DataSet Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// A non-null EventArgs enables the add, remove and relations buttons and shows the rename,
    /// remove and create-columns menu items; a null one disables and hides them.
    /// </summary>
    private void ctlDataSetEditor_SelectionChanged(object sender, EventArgs e)
    {
      this.tsbAddTable.Enabled = this.tsbRemoveTable.Enabled = this.tsbEditRelations.Enabled =
        removeToolStripMenuItem.Visible = renameToolStripMenuItem.Visible = createColumnsToolStripMenuItem.Visible = e != null;
    }

    private void ctlDataSetEditor_DataSetChanged(object sender, EventArgs e)
    {
      // Save and view are enabled only for a non-null EventArgs. Save is then turned off unless
      // the dataset's direct base class is DbDataSet: a class Foo : DbDataSet keeps it on, while a
      // plain DbDataSet or a subclass of Foo turns it off.
      this.tsbSaveSchema.Enabled = this.tssbView.Enabled = e != null;
      // Assumes the sender is the inner editor, which is true for the callbacks registered in the
      // constructor.
      object editedDataSet = ((Devart.Common.Design.DataSetEditorControl)sender).EditedDataSet;
      if (editedDataSet != null && editedDataSet.GetType().BaseType != typeof(DbDataSet))
        this.tsbSaveSchema.Enabled = false;
    }

    private void contextMenuStrip1_VisibleChanged(object sender, EventArgs e)
    {
      // Runs both when the menu opens and when it closes; each table item is enabled exactly when
      // the list view has at least one selected row.
      configureDataTableToolStripMenuItem.Enabled = previewDataToolStripMenuItem.Enabled = renameToolStripMenuItem.Enabled =
        showPropertiesToolStripMenuItem.Enabled = createColumnsToolStripMenuItem.Enabled = removeToolStripMenuItem.Enabled =
        this.ctlDataSetEditorVS.GetTableListView().SelectedItems.Count > 0;
    }

    /// <summary>
    /// The context menu handlers pass sender and args straight to the inner editor without catching
    /// errors. The toolbar handlers below wrap each call and show failures in a message box.
    /// </summary>
    private void configureDataTableToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.ctlDataSetEditorVS.ConfigureTable(sender, e);
    }

    private void previewDataToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.ctlDataSetEditorVS.PreviewTableData(sender, e);
    }

    private void createColumnsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.ctlDataSetEditorVS.CreateColumns(sender, e);
    }

    private void tsbAddTable_Click(object sender, EventArgs e)
    {
      try
      {
        this.ctlDataSetEditorVS.AddTable();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Devart DataSet Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void tsbRemoveTable_Click(object sender, EventArgs e)
    {
      try
      {
        this.ctlDataSetEditorVS.RemoveSelectedTable();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Devart DataSet Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void tsbEditRelations_Click(object sender, EventArgs e)
    {
      try
      {
        this.ctlDataSetEditorVS.EditRelations();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Devart DataSet Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void tsbSaveSchema_Click(object sender, EventArgs e)
    {
      try
      {
        this.ctlDataSetEditorVS.SaveSchema();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Devart DataSet Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Each view handler sets the list mode, clears all five check marks and then checks its own
    /// item, so exactly one view item stays checked.
    /// </summary>
    private void detailsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.ctlDataSetEditorVS.SetListViewMode(View.Details);

      iconsToolStripMenuItem.Checked = thumnailToolStripMenuItem.Checked = largeIconsToolStripMenuItem.Checked = listToolStripMenuItem.Checked = detailsToolStripMenuItem.Checked = false;
      detailsToolStripMenuItem.Checked = true;
    }

    private void listToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.ctlDataSetEditorVS.SetListViewMode(View.List);

      iconsToolStripMenuItem.Checked = thumnailToolStripMenuItem.Checked = largeIconsToolStripMenuItem.Checked = listToolStripMenuItem.Checked = detailsToolStripMenuItem.Checked = false;
      listToolStripMenuItem.Checked = true;
    }

    private void iconsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.ctlDataSetEditorVS.SetListViewMode(View.SmallIcon);

      iconsToolStripMenuItem.Checked = thumnailToolStripMenuItem.Checked = largeIconsToolStripMenuItem.Checked = listToolStripMenuItem.Checked = detailsToolStripMenuItem.Checked = false;
      iconsToolStripMenuItem.Checked = true;
    }

    private void largeIconsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.ctlDataSetEditorVS.SetListViewMode(View.LargeIcon);

      iconsToolStripMenuItem.Checked = thumnailToolStripMenuItem.Checked = largeIconsToolStripMenuItem.Checked = listToolStripMenuItem.Checked = detailsToolStripMenuItem.Checked = false;
      largeIconsToolStripMenuItem.Checked = true;
    }

    private void thumnailToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.ctlDataSetEditorVS.SetListViewMode(View.Tile);

      iconsToolStripMenuItem.Checked = thumnailToolStripMenuItem.Checked = largeIconsToolStripMenuItem.Checked = listToolStripMenuItem.Checked = detailsToolStripMenuItem.Checked = false;
      thumnailToolStripMenuItem.Checked = true;
    }

    private void showPropertiesToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.ctlDataSetEditorVS.ShowPropertiesWindow(sender, e);
    }

    private void removeToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.ctlDataSetEditorVS.RemoveTable(sender, e);
    }

    private void renameToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.ctlDataSetEditorVS.RenameTable(sender, e);
    }

    /// <summary>
    /// Gives DataSetEditorHandler access to the inner editor so it can assign the dataset.
    /// </summary>
    internal Devart.Common.Design.DataSetEditorControl GetItemView()
    {
      return this.ctlDataSetEditorVS;
    }

    /// <summary>
    /// Draws a one-pixel ButtonShadow border around the whole 150x26 panel. The inner toolbar panel
    /// sits at x=1 with width 148, so the left and right border pixels stay visible.
    /// </summary>
    private void borderToolBarPanel_Paint(object sender, PaintEventArgs e)
    {
      using (Graphics graphics = this.borderToolBarPanel.CreateGraphics())
      {
        Rectangle bounds = new Rectangle(0, 0, this.borderToolBarPanel.Width, this.borderToolBarPanel.Height);
        ControlPaint.DrawBorder(graphics, bounds, SystemColors.ButtonShadow, ButtonBorderStyle.Solid);
      }
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataSetEditorControl));
      this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.configureDataTableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.previewDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.createColumnsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.renameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.showPropertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.borderToolBarPanel = new System.Windows.Forms.Panel();
      this.toolBarPanel = new System.Windows.Forms.Panel();
      this.toolStrip = new System.Windows.Forms.ToolStrip();
      this.tsbAddTable = new System.Windows.Forms.ToolStripButton();
      this.tsbRemoveTable = new System.Windows.Forms.ToolStripButton();
      this.tsSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.tsbEditRelations = new System.Windows.Forms.ToolStripButton();
      this.tsbSaveSchema = new System.Windows.Forms.ToolStripButton();
      this.tsSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.tssbView = new System.Windows.Forms.ToolStripSplitButton();
      this.thumnailToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.largeIconsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.iconsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.listToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.detailsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.cmsTableImages = new System.Windows.Forms.ImageList(this.components);
      this.contextMenuStrip1.SuspendLayout();
      this.borderToolBarPanel.SuspendLayout();
      this.toolBarPanel.SuspendLayout();
      this.toolStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // contextMenuStrip1
      // 
      this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.configureDataTableToolStripMenuItem,
            this.previewDataToolStripMenuItem,
            this.createColumnsToolStripMenuItem,
            this.toolStripSeparator1,
            this.renameToolStripMenuItem,
            this.showPropertiesToolStripMenuItem,
            this.removeToolStripMenuItem});
      this.contextMenuStrip1.Name = "contextMenuStrip1";
      this.contextMenuStrip1.Size = new System.Drawing.Size(200, 142);
      this.contextMenuStrip1.VisibleChanged += new System.EventHandler(this.contextMenuStrip1_VisibleChanged);
      // 
      // configureDataTableToolStripMenuItem
      // 
      this.configureDataTableToolStripMenuItem.Name = "configureDataTableToolStripMenuItem";
      this.configureDataTableToolStripMenuItem.Size = new System.Drawing.Size(199, 22);
      this.configureDataTableToolStripMenuItem.Text = "&Configure Data Table...";
      this.configureDataTableToolStripMenuItem.Click += new EventHandler(this.configureDataTableToolStripMenuItem_Click);
      // 
      // previewDataToolStripMenuItem
      // 
      this.previewDataToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.previewDataToolStripMenuItem.Name = "previewDataToolStripMenuItem";
      this.previewDataToolStripMenuItem.Size = new System.Drawing.Size(199, 22);
      this.previewDataToolStripMenuItem.Text = "&Preview Data...";
      this.previewDataToolStripMenuItem.Click += new EventHandler(this.previewDataToolStripMenuItem_Click);
      // 
      // createColumnsToolStripMenuItem
      // 
      this.createColumnsToolStripMenuItem.Name = "createColumnsToolStripMenuItem";
      this.createColumnsToolStripMenuItem.Size = new System.Drawing.Size(199, 22);
      this.createColumnsToolStripMenuItem.Text = "Cr&eate Columns";
      this.createColumnsToolStripMenuItem.Click += new EventHandler(this.createColumnsToolStripMenuItem_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Margin = new System.Windows.Forms.Padding(10, 0, 0, 0);
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(196, 6);
      // 
      // renameToolStripMenuItem
      // 
      this.renameToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.renameToolStripMenuItem.Name = "renameToolStripMenuItem";
      this.renameToolStripMenuItem.Size = new System.Drawing.Size(199, 22);
      this.renameToolStripMenuItem.Text = "&Rename";
      this.renameToolStripMenuItem.Click += new EventHandler(this.renameToolStripMenuItem_Click);
      // 
      // showPropertiesToolStripMenuItem
      // 
      this.showPropertiesToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.showPropertiesToolStripMenuItem.Name = "showPropertiesToolStripMenuItem";
      this.showPropertiesToolStripMenuItem.Size = new System.Drawing.Size(199, 22);
      this.showPropertiesToolStripMenuItem.Text = "Pr&operties";
      this.showPropertiesToolStripMenuItem.Click += new EventHandler(this.showPropertiesToolStripMenuItem_Click);
      // 
      // removeToolStripMenuItem
      // 
      this.removeToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
      this.removeToolStripMenuItem.Size = new System.Drawing.Size(199, 22);
      this.removeToolStripMenuItem.Text = "Re&move";
      this.removeToolStripMenuItem.Click += new EventHandler(this.removeToolStripMenuItem_Click);
      // 
      // borderToolBarPanel
      // 
      this.borderToolBarPanel.Controls.Add(this.toolBarPanel);
      this.borderToolBarPanel.Dock = System.Windows.Forms.DockStyle.Top;
      this.borderToolBarPanel.Location = new System.Drawing.Point(0, 0);
      this.borderToolBarPanel.Name = "borderToolBarPanel";
      this.borderToolBarPanel.Size = new System.Drawing.Size(150, 26);
      this.borderToolBarPanel.TabIndex = 6;
      this.borderToolBarPanel.Paint += new PaintEventHandler(this.borderToolBarPanel_Paint);
      // 
      // toolBarPanel
      // 
      this.toolBarPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.toolBarPanel.BackColor = System.Drawing.SystemColors.Window;
      this.toolBarPanel.Controls.Add(this.toolStrip);
      this.toolBarPanel.Location = new System.Drawing.Point(1, 0);
      this.toolBarPanel.Name = "toolBarPanel";
      this.toolBarPanel.Size = new System.Drawing.Size(148, 26);
      this.toolBarPanel.TabIndex = 6;
      // 
      // toolStrip
      // 
      this.toolStrip.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.toolStrip.AutoSize = false;
      this.toolStrip.Dock = System.Windows.Forms.DockStyle.None;
      this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbAddTable,
            this.tsbRemoveTable,
            this.tsSeparator1,
            this.tsbEditRelations,
            this.tsbSaveSchema,
            this.tsSeparator2,
            this.tssbView});
      this.toolStrip.Location = new System.Drawing.Point(-1, 0);
      this.toolStrip.Name = "toolStrip";
      this.toolStrip.Size = new System.Drawing.Size(170, 27);
      this.toolStrip.TabIndex = 3;
      // 
      // tsbAddTable
      // 
      this.tsbAddTable.AutoSize = false;
      this.tsbAddTable.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbAddTable.Enabled = false;
      this.tsbAddTable.Image = ((System.Drawing.Image)(resources.GetObject("tsbAddTable.Image")));
      this.tsbAddTable.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tsbAddTable.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
      this.tsbAddTable.Name = "tsbAddTable";
      this.tsbAddTable.Size = new System.Drawing.Size(23, 22);
      this.tsbAddTable.Text = "Add Table";
      this.tsbAddTable.ToolTipText = "Add new table to DataSet";
      this.tsbAddTable.Click += new EventHandler(this.tsbAddTable_Click);
      // 
      // tsbRemoveTable
      // 
      this.tsbRemoveTable.AutoSize = false;
      this.tsbRemoveTable.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbRemoveTable.Enabled = false;
      this.tsbRemoveTable.Image = ((System.Drawing.Image)(resources.GetObject("tsbRemoveTable.Image")));
      this.tsbRemoveTable.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tsbRemoveTable.Name = "tsbRemoveTable";
      this.tsbRemoveTable.Size = new System.Drawing.Size(23, 22);
      this.tsbRemoveTable.Text = "toolStripButton2";
      this.tsbRemoveTable.ToolTipText = "Remove table from DataSet";
      this.tsbRemoveTable.Click += new EventHandler(this.tsbRemoveTable_Click);
      // 
      // tsSeparator1
      // 
      this.tsSeparator1.AutoSize = false;
      this.tsSeparator1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.tsSeparator1.Name = "tsSeparator1";
      this.tsSeparator1.Size = new System.Drawing.Size(2, 27);
      // 
      // tsbEditRelations
      // 
      this.tsbEditRelations.AutoSize = false;
      this.tsbEditRelations.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbEditRelations.Enabled = false;
      this.tsbEditRelations.Image = ((System.Drawing.Image)(resources.GetObject("tsbEditRelations.Image")));
      this.tsbEditRelations.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tsbEditRelations.Name = "tsbEditRelations";
      this.tsbEditRelations.Size = new System.Drawing.Size(23, 22);
      this.tsbEditRelations.ToolTipText = "Edit DataSet relations";
      this.tsbEditRelations.Click += new EventHandler(this.tsbEditRelations_Click);
      // 
      // tsbSaveSchema
      // 
      this.tsbSaveSchema.AutoSize = false;
      this.tsbSaveSchema.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tsbSaveSchema.Enabled = false;
      this.tsbSaveSchema.Image = ((System.Drawing.Image)(resources.GetObject("tsbSaveSchema.Image")));
      this.tsbSaveSchema.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tsbSaveSchema.Name = "tsbSaveSchema";
      this.tsbSaveSchema.Size = new System.Drawing.Size(23, 22);
      this.tsbSaveSchema.Text = "toolStripButton4";
      this.tsbSaveSchema.ToolTipText = "Save DataSet schema";
      this.tsbSaveSchema.Click += new EventHandler(this.tsbSaveSchema_Click);
      // 
      // tsSeparator2
      // 
      this.tsSeparator2.AutoSize = false;
      this.tsSeparator2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.tsSeparator2.Name = "tsSeparator2";
      this.tsSeparator2.Size = new System.Drawing.Size(2, 27);
      // 
      // tssbView
      // 
      this.tssbView.AutoSize = false;
      this.tssbView.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.tssbView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.thumnailToolStripMenuItem,
            this.largeIconsToolStripMenuItem,
            this.iconsToolStripMenuItem,
            this.listToolStripMenuItem,
            this.detailsToolStripMenuItem});
      this.tssbView.Enabled = false;
      this.tssbView.Image = ((System.Drawing.Image)(resources.GetObject("tssbView.Image")));
      this.tssbView.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tssbView.Name = "tssbView";
      this.tssbView.Size = new System.Drawing.Size(32, 22);
      this.tssbView.ToolTipText = "Change view";
      // 
      // thumnailToolStripMenuItem
      // 
      this.thumnailToolStripMenuItem.Name = "thumnailToolStripMenuItem";
      this.thumnailToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
      this.thumnailToolStripMenuItem.Text = "&Tiles";
      this.thumnailToolStripMenuItem.Click += new EventHandler(this.thumnailToolStripMenuItem_Click);
      // 
      // largeIconsToolStripMenuItem
      // 
      this.largeIconsToolStripMenuItem.Name = "largeIconsToolStripMenuItem";
      this.largeIconsToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
      this.largeIconsToolStripMenuItem.Text = "&Large Icons";
      this.largeIconsToolStripMenuItem.Click += new EventHandler(this.largeIconsToolStripMenuItem_Click);
      // 
      // iconsToolStripMenuItem
      // 
      this.iconsToolStripMenuItem.Name = "iconsToolStripMenuItem";
      this.iconsToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
      this.iconsToolStripMenuItem.Text = "&Icons";
      this.iconsToolStripMenuItem.Click += new EventHandler(this.iconsToolStripMenuItem_Click);
      // 
      // listToolStripMenuItem
      // 
      this.listToolStripMenuItem.Name = "listToolStripMenuItem";
      this.listToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
      this.listToolStripMenuItem.Text = "L&ist";
      this.listToolStripMenuItem.Click += new EventHandler(this.listToolStripMenuItem_Click);
      // 
      // detailsToolStripMenuItem
      // 
      this.detailsToolStripMenuItem.Name = "detailsToolStripMenuItem";
      this.detailsToolStripMenuItem.ShortcutKeyDisplayString = "";
      this.detailsToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
      this.detailsToolStripMenuItem.Text = "&Details";
      this.detailsToolStripMenuItem.Click += new EventHandler(this.detailsToolStripMenuItem_Click);
      // 
      // cmsTableImages
      // 
      this.cmsTableImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("cmsTableImages.ImageStream")));
      this.cmsTableImages.TransparentColor = System.Drawing.Color.Transparent;
      this.cmsTableImages.Images.SetKeyName(0, "PreviewData.bmp");
      this.cmsTableImages.Images.SetKeyName(1, "Rename.bmp");
      this.cmsTableImages.Images.SetKeyName(2, "Properties.bmp");
      // 
      // DataSetEditorControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.borderToolBarPanel);
      this.Name = "DataSetEditorToolWindowControl";
      this.contextMenuStrip1.ResumeLayout(false);
      this.borderToolBarPanel.ResumeLayout(false);
      this.toolBarPanel.ResumeLayout(false);
      this.toolStrip.ResumeLayout(false);
      this.toolStrip.PerformLayout();
      this.ResumeLayout(false);

    }
  }

  /// <summary>
  /// Static entry point that connects a dataset being designed to the DataSet Editor tool window.
  /// </summary>
  public class DataSetEditorHandler
  {
    /// <summary>
    /// Shows the window if asked and a UI service exists. If the window already has an instance, it
    /// passes the dataset, table image, service and three action callbacks to the inner editor,
    /// makes the window visible when activating, and sets the caption.
    /// </summary>
    public static void InitializeEditor(DbDataSet dataSet, Image tableImage, IUIService uiSvc, EventHandler onConfigureDataTable,
      EventHandler onPreviewDataTable, EventHandler onCreateColumns, bool activateWindow)
    {
      // The window is found by the GUID of the DataSetEditorToolWindow type.
      if (activateWindow && uiSvc != null)
        // show tool window
        uiSvc.ShowToolWindow(typeof(DataSetEditorToolWindow).GUID);

      // When no instance exists yet, the dataset is not assigned and the caption is not changed.
      if (DataSetEditorToolWindow.Instance != null)
      {
        DataSetEditorToolWindow.Instance.ControlEditor.GetItemView().SetDataSet(dataSet, tableImage, uiSvc, onConfigureDataTable,
          onPreviewDataTable, onCreateColumns);
        if (activateWindow)
          DesignHelpers.SetToolWindowVisible(DataSetEditorToolWindow.Instance.GetType().GUID, true);

        // A null dataset gives "DataSet Editor", and a dataset sited as dataSet1 gives "DataSet
        // Editor - dataSet1". A non-null dataset with no site leaves the previous caption in
        // place.
        if (dataSet == null)
          DataSetEditorToolWindow.Instance.Caption = "DataSet Editor";
        else if (dataSet.Site != null)
          DataSetEditorToolWindow.Instance.Caption = "DataSet Editor - " + dataSet.Site.Name;
      }
    }
  }
}
