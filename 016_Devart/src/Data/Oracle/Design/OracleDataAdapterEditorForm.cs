/*
 * Oracle version of the data adapter editor form. The shared base form drives the dialog, and this
 * class supplies the Oracle adapter, command, parameter derivation, command editor, frames and
 * name quoting through the overridden factory methods. Each constructor first lays out the
 * controls and then attaches a new OracleCommandBuilder to the base form's localDataAdapter.
 */
using System;
using System.Data;
using System.Drawing;
using Devart.Common;
using Devart.Common.Design;
using System.Data.Common;
using System.Windows.Forms;

namespace Devart.Data.Oracle.Design
{
  internal class OracleDataAdapterEditorForm : Devart.Common.Design.DataAdapterEditorForm
  {
    private System.ComponentModel.Container components = null;

    internal OracleDataAdapterEditorForm(DbDataTable table) :
      base(table)
    {
      InitializeComponent();
      commandBuilder = new OracleCommandBuilder();
      // This cast throws InvalidCastException if the base form's localDataAdapter is not an
      // OracleDataAdapter.
      commandBuilder.DataAdapter = (OracleDataAdapter)localDataAdapter;
    }

    internal OracleDataAdapterEditorForm(bool bSimple) :
      base(bSimple)
    {
      InitializeComponent();
      commandBuilder = new OracleCommandBuilder();
      commandBuilder.DataAdapter = (OracleDataAdapter)localDataAdapter;
    }

    public OracleDataAdapterEditorForm()
    {
      InitializeComponent();
      commandBuilder = new OracleCommandBuilder();
      commandBuilder.DataAdapter = (OracleDataAdapter)localDataAdapter;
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

    protected override IDbDataAdapter CreateDataAdapter2()
    {
      return new OracleDataAdapter();
    }

    protected override IDbCommand CreateCommand2(String selectCmdText)
    {
      return new OracleCommand();
    }

    protected override void DeriveParameters2(IDbCommand command)
    {
      // The cast requires an OracleCommand, which is the type CreateCommand2 returns.
      OracleCommandBuilder.DeriveParameters((OracleCommand)command);
    }

    protected override CommandEditorForm CreateCommandEditor()
    {
      return new OracleCommandEditorForm();
    }

    protected override void CreateFrames()
    {
      // Only the select text and parameter frames are Oracle-specific; the base form places them
      // and uses them.
      selectCommandTextFrame = new OracleCommandTextEditor2();
      selectParametersFrame = new OracleParametersFrame();
    }

    protected override String QuoteName(String name)
    {
      // When the box is checked, the name is wrapped in double quotes and keeps its case, so Emp
      // becomes "Emp"; when unchecked, the name is returned unchanged.
      if (chkQuoteNames.Checked)
        return "\"" + name + "\"";
      else
        return name;
    }

    #region Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.tabControl.SuspendLayout();
      this.SuspendLayout();
      // 
      // OracleDataAdapterEditorForm
      // 
      this.Name = "OracleDataAdapterEditorForm";
      this.Text = "OracleDataAdapter Editor";
      this.MinimumSize = new System.Drawing.Size(512, 377);
      this.tabControl.ItemSize = new System.Drawing.Size(42, 18);
      this.tabControl.Size = new System.Drawing.Size(489, 299);
      this.btPreview.Location = new System.Drawing.Point(8, 318);
      this.btCancel.Location = new System.Drawing.Point(416, 318);
      this.btOK.Location = new System.Drawing.Point(336, 318);
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
      this.ClientSize = new System.Drawing.Size(504, 350);
      this.tabControl.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion
  }
}
