/*
 * Shows the dept table in a grid and in two text boxes, one value per line, and writes the boxes
 * back with one array-bound UPDATE. Fill loads the rows and enables Execute, Clear drops the data
 * set and disables Execute, and Update saves grid edits through the adapter.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Devart.Data.Oracle;

namespace Samples
{
	public class ArrayBindDemoControl : Samples.BaseDemoControl
	{
		private System.Windows.Forms.Panel pnTop;
		private System.Windows.Forms.Button btUpdate;
		private System.Windows.Forms.Button btClear;
		private System.Windows.Forms.Button btFill;
		private System.Windows.Forms.Button btExecute;
		private System.Data.DataSet dataSet;
		private Devart.Data.Oracle.OracleCommand oraCommand;
		private Devart.Data.Oracle.OracleDataAdapter oraDataAdapter;
		private Devart.Data.Oracle.OracleCommand oraUpdateCommand;
		private System.Windows.Forms.Panel pnMiddle;
		private System.Windows.Forms.TextBox tbDeptno;
		private System.Windows.Forms.Splitter splitterVert;
		private System.Windows.Forms.TextBox tbDname;
		private System.Windows.Forms.Splitter splitterHor;
		private System.Windows.Forms.DataGrid dataGrid;
		private Devart.Data.Oracle.OracleCommandBuilder oracleCommandBuilder;

		private System.ComponentModel.IContainer components = null;

		public ArrayBindDemoControl()
		{
			InitializeComponent();
		}

		public ArrayBindDemoControl(OracleConnection connection) : this()
		{
			oraCommand.Connection = connection;
			oraUpdateCommand.Connection = connection;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.pnTop = new System.Windows.Forms.Panel();
			this.btExecute = new System.Windows.Forms.Button();
			this.btUpdate = new System.Windows.Forms.Button();
			this.btClear = new System.Windows.Forms.Button();
			this.btFill = new System.Windows.Forms.Button();
			this.dataSet = new System.Data.DataSet();
			this.oraCommand = new Devart.Data.Oracle.OracleCommand();
			this.oraDataAdapter = new Devart.Data.Oracle.OracleDataAdapter();
			this.oraUpdateCommand = new Devart.Data.Oracle.OracleCommand();
			this.pnMiddle = new System.Windows.Forms.Panel();
			this.tbDeptno = new System.Windows.Forms.TextBox();
			this.splitterVert = new System.Windows.Forms.Splitter();
			this.tbDname = new System.Windows.Forms.TextBox();
			this.splitterHor = new System.Windows.Forms.Splitter();
			this.dataGrid = new System.Windows.Forms.DataGrid();
			this.oracleCommandBuilder = new Devart.Data.Oracle.OracleCommandBuilder();
			this.pnTop.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataSet)).BeginInit();
			this.pnMiddle.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// pnTop
			// 
			this.pnTop.Controls.AddRange(new System.Windows.Forms.Control[] {
																																				this.btExecute,
																																				this.btUpdate,
																																				this.btClear,
																																				this.btFill});
			this.pnTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnTop.Name = "pnTop";
			this.pnTop.Size = new System.Drawing.Size(400, 24);
			this.pnTop.TabIndex = 2;
			// 
			// btExecute
			// 
			this.btExecute.Enabled = false;
			this.btExecute.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btExecute.Location = new System.Drawing.Point(264, 0);
			this.btExecute.Name = "btExecute";
			this.btExecute.TabIndex = 6;
			this.btExecute.Text = "Execute";
			this.btExecute.Click += new System.EventHandler(this.btExecute_Click);
			// 
			// btUpdate
			// 
			this.btUpdate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btUpdate.Location = new System.Drawing.Point(152, 0);
			this.btUpdate.Name = "btUpdate";
			this.btUpdate.TabIndex = 2;
			this.btUpdate.Text = "Update";
			this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
			// 
			// btClear
			// 
			this.btClear.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btClear.Location = new System.Drawing.Point(76, 0);
			this.btClear.Name = "btClear";
			this.btClear.TabIndex = 1;
			this.btClear.Text = "Clear";
			this.btClear.Click += new System.EventHandler(this.btClear_Click);
			// 
			// btFill
			// 
			this.btFill.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btFill.Name = "btFill";
			this.btFill.TabIndex = 0;
			this.btFill.Text = "Fill";
			this.btFill.Click += new System.EventHandler(this.btFill_Click);
			// 
			// dataSet
			// 
			this.dataSet.DataSetName = "NewDataSet";
			this.dataSet.Locale = new System.Globalization.CultureInfo("ru-RU");
			// 
			// oraCommand
			// 
			this.oraCommand.CommandText = "SELECT * FROM dept";
			this.oraCommand.Name = "oraCommand";
			this.oraCommand.Owner = this;
			// 
			// oraDataAdapter
			// 
			this.oraDataAdapter.SelectCommand = this.oraCommand;
			// 
			// oraUpdateCommand
			// 
			this.oraUpdateCommand.CommandText = "UPDATE dept SET dname = :dname_p WHERE deptno = :deptno_p\n";
			this.oraUpdateCommand.Name = "oraUpdateCommand";
			this.oraUpdateCommand.Parameters.Add(new Devart.Data.Oracle.OracleParameter("dname_p", Devart.Data.Oracle.OracleDbType.VarChar, 0, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "", DataRowVersion.Current, null));
			this.oraUpdateCommand.Parameters.Add(new Devart.Data.Oracle.OracleParameter("deptno_p", Devart.Data.Oracle.OracleDbType.Number, 0, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "", DataRowVersion.Current, null));
			this.oraUpdateCommand.Owner = this;
			// 
			// pnMiddle
			// 
			this.pnMiddle.Controls.AddRange(new System.Windows.Forms.Control[] {
																																					 this.tbDname,
																																					 this.splitterVert,
																																					 this.tbDeptno});
			this.pnMiddle.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnMiddle.Location = new System.Drawing.Point(0, 24);
			this.pnMiddle.Name = "pnMiddle";
			this.pnMiddle.Size = new System.Drawing.Size(400, 100);
			this.pnMiddle.TabIndex = 6;
			// 
			// tbDeptno
			// 
			this.tbDeptno.BackColor = System.Drawing.SystemColors.Window;
			this.tbDeptno.Dock = System.Windows.Forms.DockStyle.Left;
			this.tbDeptno.Enabled = false;
			this.tbDeptno.Multiline = true;
			this.tbDeptno.Name = "tbDeptno";
			this.tbDeptno.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbDeptno.Size = new System.Drawing.Size(176, 100);
			this.tbDeptno.TabIndex = 5;
			this.tbDeptno.Text = "";
			// 
			// splitterVert
			// 
			this.splitterVert.Location = new System.Drawing.Point(176, 0);
			this.splitterVert.Name = "splitterVert";
			this.splitterVert.Size = new System.Drawing.Size(3, 100);
			this.splitterVert.TabIndex = 6;
			this.splitterVert.TabStop = false;
			// 
			// tbDname
			// 
			this.tbDname.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbDname.Location = new System.Drawing.Point(179, 0);
			this.tbDname.Multiline = true;
			this.tbDname.Name = "tbDname";
			this.tbDname.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbDname.Size = new System.Drawing.Size(221, 100);
			this.tbDname.TabIndex = 7;
			this.tbDname.Text = "";
			// 
			// splitterHor
			// 
			this.splitterHor.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitterHor.Location = new System.Drawing.Point(0, 124);
			this.splitterHor.Name = "splitterHor";
			this.splitterHor.Size = new System.Drawing.Size(400, 3);
			this.splitterHor.TabIndex = 7;
			this.splitterHor.TabStop = false;
			// 
			// dataGrid
			// 
			this.dataGrid.AllowNavigation = false;
			this.dataGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dataGrid.CaptionVisible = false;
			this.dataGrid.DataMember = "";
			this.dataGrid.DataSource = this.dataSet;
			this.dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGrid.GridLineColor = System.Drawing.SystemColors.ActiveBorder;
			this.dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid.Location = new System.Drawing.Point(0, 127);
			this.dataGrid.Name = "dataGrid";
			this.dataGrid.Size = new System.Drawing.Size(400, 153);
			this.dataGrid.TabIndex = 8;
			// 
			// oracleCommandBuilder
			// 
			this.oracleCommandBuilder.DataAdapter = this.oraDataAdapter;
			this.oracleCommandBuilder.UpdatingFields = "";
			// 
			// ArrayBindDemoControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																	this.dataGrid,
																																	this.splitterHor,
																																	this.pnMiddle,
																																	this.pnTop});
			this.Name = "ArrayBindDemoControl";
			this.Size = new System.Drawing.Size(400, 280);
			this.pnTop.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataSet)).EndInit();
			this.pnMiddle.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void btFill_Click(object sender, System.EventArgs e)
		{
			// Line i of tbDeptno and line i of tbDname come from the same row; a second Fill
			// appends another copy of the lines.
			oraDataAdapter.Fill(dataSet, "Table");
			this.dataGrid.DataMember = "Table";
			for(int i = 0; i < dataSet.Tables["Table"].Rows.Count; i++)
			{
				this.tbDeptno.Text += dataSet.Tables["Table"].Rows[i]["deptno"].ToString() + "\r\n";
				this.tbDname.Text += dataSet.Tables["Table"].Rows[i]["dname"].ToString() + "\r\n";
			}
			this.btExecute.Enabled = true;
		}

		private void btClear_Click(object sender, System.EventArgs e)
		{
			// DataMember is reset before the data set is swapped so the grid is not left pointing
			// at a table the new, empty set lacks.
			this.dataGrid.DataMember = string.Empty;
			dataSet = new System.Data.DataSet();
			dataGrid.DataSource = dataSet;
			this.tbDeptno.Text = string.Empty;
			this.tbDname.Text = string.Empty;
			this.btExecute.Enabled = false;
		}

		private void btUpdate_Click(object sender, System.EventArgs e)
		{
			// Before Fill or after Clear the data set has no table, and the update is skipped.
			if(dataSet.Tables.Count != 0)
				oraDataAdapter.Update(dataSet, "Table");
		}

		private void btExecute_Click(object sender, System.EventArgs e)
		{
			int rowCount = 0;
			OracleCommand command = new OracleCommand("SELECT count(*) FROM dept", oraCommand.Connection);
			try
			{
				rowCount = System.Convert.ToInt32(command.ExecuteScalar());
			}
			finally
			{
				if(command != null) ((IDisposable)command).Dispose();
			}
		
			int[] deptno = new int[rowCount];
			string[] dname = new string[rowCount];
			for(int i = 0; i < rowCount; i++)
			{
				// Each box needs at least rowCount lines and each deptno line must hold a number;
				// with 4 rows, Fill leaves four values and an empty last line, and only the first
				// four are read.
				deptno[i] = int.Parse(this.tbDeptno.Lines[i]);
				dname[i] = tbDname.Lines[i];
			}
				
			// Each parameter gets a whole array; ExecuteArray(rowCount) runs the UPDATE once per
			// index, pairing dname[i] with deptno[i].
			oraUpdateCommand.Parameters["deptno_p"].Value = deptno;
			oraUpdateCommand.Parameters["dname_p"].Value = dname;
	
			oraUpdateCommand.ExecuteArray(rowCount);
		}
	}
}
