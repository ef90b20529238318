/*
 * Table editor for OracleDataTable built on the Oracle adapter editor form. It makes the inherited
 * controls visible, and it becomes read-only when it edits a table whose type derives directly
 * from OracleDataTable.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System;
using Devart.Common;
using Devart.Common.Design;
using System.ComponentModel.Design;


namespace Devart.Data.Oracle.Design
{
  internal class OracleDataTableEditorForm : OracleDataAdapterEditorForm
  {
    private System.ComponentModel.Container components = null;

    public OracleDataTableEditorForm(OracleDataTable table) : base((DbDataTable)table)
    {
      if (table != null)
      {
        Type type = table.GetType();
        // Only a type whose immediate base is OracleDataTable counts. A plain OracleDataTable,
        // whose BaseType is its own parent, and a deeper subclass both stay editable.
        if (type.BaseType == typeof(OracleDataTable))
          ReadOnly = true;
      }

      InitializeComponent();
    }

    // Clean up any resources being used.
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.tabControl.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dgFields)).BeginInit();
      this.SuspendLayout();
      // 
      // tabControl
      // 
      this.tabControl.Visible = true;
      // 
      // btPreview
      // 
      this.btPreview.Visible = true;
      // 
      // selectCommandTextFrame
      // 
      this.selectCommandTextFrame.Name = "selectCommandTextFrame";
      // 
      // selectParametersFrame
      // 
      this.selectParametersFrame.Name = "selectParametersFrame";
      // 
      // chkDelete
      // 
      this.chkDelete.Visible = true;
      // 
      // chkUpdate
      // 
      this.chkUpdate.Visible = true;
      // 
      // chkInsert
      // 
      this.chkInsert.Visible = true;
      // 
      // chkQuoteNames
      // 
      this.chkQuoteNames.Visible = true;
      // 
      // cbTableName
      // 
      this.cbTableName.ItemHeight = 13;
      this.cbTableName.Visible = true;
      // 
      // dgFields
      // 
      this.dgFields.AccessibleName = "DataGrid";
      this.dgFields.AccessibleRole = System.Windows.Forms.AccessibleRole.Table;
      this.dgFields.Visible = true;
      // 
      // chkInsertRefresh
      // 
      this.chkInsertRefresh.Visible = true;
      // 
      // chkUpdateRefresh
      // 
      this.chkUpdateRefresh.Visible = true;
      // 
      // btCancel
      // 
      this.btCancel.Visible = true;
      // 
      // btOK
      // 
      this.btOK.Visible = true;
      // 
      // OracleDataTableEditorForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
      this.ClientSize = new System.Drawing.Size(504, 350);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                  this.btPreview,
                                                                  this.tabControl,
                                                                  this.btCancel,
                                                                  this.btOK});
      this.Name = "OracleDataTableEditorForm";
      this.Text = "OracleDataTable Editor";
      this.tabControl.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.dgFields)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion
  }
}
