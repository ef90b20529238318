/*
 * Provides a base list view for CRM records: a toolbar with Create, Edit and Delete buttons, plus
 * grid double-click and keyboard shortcuts, all routed to NewRow, EditRow and DeleteRow. These act
 * on the inherited dataLink's current row. Derived classes supply the grid through ListView and
 * the edit form's content through CreateEditControl. ControlsEnabled records whether a connection
 * is open, and that flag gates the keyboard shortcuts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Devart.Data;
using Devart.Common;

namespace CrmDemo {
  public class BaseListControl : BaseControl {
    public ToolStrip toolStrip;
    /// <summary>
    /// All three buttons start disabled in InitializeComponent, and this class never enables them.
    /// </summary>
    internal ToolStripButton btCreate;
    private ToolStripSeparator tsSeparator;
    internal ToolStripButton btEdit;
    internal ToolStripButton btDelete;

    /// <summary>
    /// Set by ControlsEnabled; only the grid's keyboard shortcuts check it, not the buttons or
    /// double-click.
    /// </summary>
    private bool connectionOpen;

    public BaseListControl() {
      InitializeComponent();
    }

    protected override void Dispose( bool disposing ) {
      if(disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }

    private DataGridView listView;

    private IContainer components = null;

// Windows Form Designer generated code

    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseListControl));
      this.toolStrip = new System.Windows.Forms.ToolStrip();
      this.btCreate = new System.Windows.Forms.ToolStripButton();
      this.tsSeparator = new System.Windows.Forms.ToolStripSeparator();
      this.btEdit = new System.Windows.Forms.ToolStripButton();
      this.btDelete = new System.Windows.Forms.ToolStripButton();
      ((ISupportInitialize)(this.dataLink)).BeginInit();
      this.toolStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // toolStrip
      // 
      this.toolStrip.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btCreate,
            this.tsSeparator,
            this.btEdit,
            this.btDelete});
      this.toolStrip.Location = new System.Drawing.Point(0, 0);
      this.toolStrip.Name = "toolStrip";
      this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
      this.toolStrip.Size = new System.Drawing.Size(341, 25);
      this.toolStrip.TabIndex = 0;
      this.toolStrip.Text = "toolStrip";
      // 
      // btCreate
      // 
      this.btCreate.Enabled = false;
      this.btCreate.Image = ((System.Drawing.Image)(resources.GetObject("btCreate.Image")));
      this.btCreate.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btCreate.Name = "btCreate";
      this.btCreate.Size = new System.Drawing.Size(58, 22);
      this.btCreate.Text = "Create";
      this.btCreate.ToolTipText = "Create (Ins)";
      this.btCreate.Click += new System.EventHandler(this.btCreate_Click);
      // 
      // tsSeparator
      // 
      this.tsSeparator.Name = "tsSeparator";
      this.tsSeparator.Size = new System.Drawing.Size(6, 25);
      // 
      // btEdit
      // 
      this.btEdit.Enabled = false;
      this.btEdit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btEdit.Image = ((System.Drawing.Image)(resources.GetObject("btEdit.Image")));
      this.btEdit.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btEdit.Name = "btEdit";
      this.btEdit.Size = new System.Drawing.Size(23, 22);
      this.btEdit.Text = "Edit";
      this.btEdit.ToolTipText = "Edit (Ctrl+Enter)";
      this.btEdit.Click += new System.EventHandler(this.btEdit_Click);
      // 
      // btDelete
      // 
      this.btDelete.Enabled = false;
      this.btDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btDelete.Image = ((System.Drawing.Image)(resources.GetObject("btDelete.Image")));
      this.btDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btDelete.Name = "btDelete";
      this.btDelete.Size = new System.Drawing.Size(23, 22);
      this.btDelete.Text = "Delete";
      this.btDelete.ToolTipText = "Delete (Del)";
      this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
      // 
      // BaseListControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Controls.Add(this.toolStrip);
      this.Name = "BaseListControl";
      this.Size = new System.Drawing.Size(341, 294);
      ((ISupportInitialize)(this.dataLink)).EndInit();
      this.toolStrip.ResumeLayout(false);
      this.toolStrip.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    internal virtual void ControlsEnabled(bool state) {
      connectionOpen = state;
    }

    /// <summary>
    /// Hosts the CreateEditControl result in a modal EditForm; callers commit or cancel the pending
    /// edit based on the returned result.
    /// </summary>
    protected virtual DialogResult ShowEditForm(bool newRow) {
      EditForm editForm = new EditForm();
      editForm.SetEditControl(CreateEditControl());
      return editForm.ShowDialog();
    }

    /// <summary>
    /// Adds the row first so the edit form binds to it; OK commits it with EndEdit, while any other
    /// result or an exception discards it with CancelEdit, so true means committed.
    /// </summary>
    protected virtual bool NewRow() {
      try {
        dataLink.AddNew();
        if (ShowEditForm(true) == DialogResult.OK) {
          dataLink.EndEdit();
          return true;
        }
        dataLink.CancelEdit();
        return false;
      }
      catch (System.Exception exc) {
        MessageBox.Show(exc.Message, 
          "dotConnect for Oracle CRM Demo", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        dataLink.CancelEdit();
        return false;
      }
    }

    protected virtual bool EditRow() {
      // With no current row the dialog is skipped and control falls through to CancelEdit.
      if ((dataLink.Current != null) && (ShowEditForm(false) == DialogResult.OK)) {
        try {
          dataLink.EndEdit();
          return true;
        }
        catch (System.Exception exc) {
          MessageBox.Show(exc.Message, 
            "dotConnect for Oracle CRM Demo", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
      }
      // Reached on no current row, a non-OK dialog or a failed EndEdit, so pending changes are
      // discarded in each case.
      dataLink.CancelEdit();
      return false;
    }

    protected virtual void DeleteRow() {
      try {
        dataLink.RemoveCurrent();
      }
      catch (System.Exception exc) {
        MessageBox.Show(exc.Message, 
          "dotConnect for Oracle CRM Demo", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
    }

    /// <summary>
    /// Requires dataLink.DataSource to be a DataTable; e.g. "CategoryID = 3" leaves only matching
    /// rows in its DefaultView.
    /// </summary>
    protected void SetFilter(string filter) {
      ((DataTable)dataLink.DataSource).DefaultView.RowFilter = filter;
    }

    /// <summary>
    /// Derived lists override this; the default is an empty BaseControl.
    /// </summary>
    protected virtual Control CreateEditControl() {
      return new BaseControl();
    }

    /// <summary>
    /// Write-only; each assignment subscribes the double-click and key-up handlers on the given
    /// grid.
    /// </summary>
    protected DataGridView ListView {
      set {
        listView = value;
        listView.CellDoubleClick += 
          new System.Windows.Forms.DataGridViewCellEventHandler(listView_CellDoubleClick);
        listView.KeyUp += new KeyEventHandler(listView_KeyUp);
      }
    }

    private void listView_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e) {
      // RowIndex is -1 for the column header, so header double-clicks do not open the editor.
      if (e.RowIndex != -1)
        EditRow();
    }

    /// <summary>
    /// Insert creates a row and Ctrl+Enter edits the current one, but only while connectionOpen is
    /// true.
    /// </summary>
    private void listView_KeyUp(object sender, KeyEventArgs e) {
      if (connectionOpen) {
        if (e.KeyCode == Keys.Insert)
          NewRow();
        else if (e.Control && (e.KeyCode == Keys.Return))
          EditRow();
      }
    }

    private void btCreate_Click(object sender, EventArgs e) {
      NewRow();
    }

    private void btEdit_Click(object sender, EventArgs e) {
      EditRow();
    }

    private void btDelete_Click(object sender, EventArgs e) {
      DeleteRow();
    }
  }
}
