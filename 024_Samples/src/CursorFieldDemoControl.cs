/*
 * Shows departments in an upper grid and each department's employees, loaded from the CURSOR
 * column of the query, in a lower grid. Fill loads Dept and binds the detail grid through the
 * DeptEmp relation; Update saves departments through the adapter with the command builder, then
 * employees through oraDataAdapterEmp's own commands.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Devart.Data.Oracle;


namespace Samples
{
	public class CursorFieldDemoControl : Samples.BaseDemoControl
	{
		private System.Windows.Forms.DataGrid masterGrid;
		private System.Windows.Forms.Splitter splitter;
		private System.Windows.Forms.DataGrid detailGrid;
		private System.Windows.Forms.Panel topPanel;
		private System.Windows.Forms.Button btUpdate;
		private System.Windows.Forms.Button btClear;
		private System.Windows.Forms.Button btFill;
		private Devart.Data.Oracle.OracleCommand oraCommand;
		private Devart.Data.Oracle.OracleDataAdapter oraDataAdapter;
		private Devart.Data.Oracle.OracleCommandBuilder oraCommandBuilder;
		private System.Data.DataSet dataSet;
		private Devart.Data.Oracle.OracleCommand oraCommandIns;
		/// <summary>
		/// Its WHERE parameter reads the Original EMPNO, so a row whose key was edited still finds
		/// its stored record; the delete command does the same.
		/// </summary>
		private Devart.Data.Oracle.OracleCommand oraCommandUpd;
		private Devart.Data.Oracle.OracleCommand oraCommandDel;
		private Devart.Data.Oracle.OracleDataAdapter oraDataAdapterEmp;
	
		private System.ComponentModel.IContainer components = null;

		public CursorFieldDemoControl()
		{
			InitializeComponent();
		}

		public CursorFieldDemoControl(OracleConnection connection): this()
		{
			oraCommand.Connection = connection;
			oraCommandIns.Connection = connection;
			oraCommandUpd.Connection = connection;
			oraCommandDel.Connection = connection;
		}
		
		protected override void Dispose(bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.masterGrid = new System.Windows.Forms.DataGrid();
			this.splitter = new System.Windows.Forms.Splitter();
			this.detailGrid = new System.Windows.Forms.DataGrid();
			this.topPanel = new System.Windows.Forms.Panel();
			this.btUpdate = new System.Windows.Forms.Button();
			this.btClear = new System.Windows.Forms.Button();
			this.btFill = new System.Windows.Forms.Button();
			this.oraCommand = new Devart.Data.Oracle.OracleCommand();
			this.oraDataAdapter = new Devart.Data.Oracle.OracleDataAdapter();
			this.oraCommandBuilder = new Devart.Data.Oracle.OracleCommandBuilder();
			this.dataSet = new System.Data.DataSet();
			this.oraCommandIns = new Devart.Data.Oracle.OracleCommand();
			this.oraCommandUpd = new Devart.Data.Oracle.OracleCommand();
			this.oraCommandDel = new Devart.Data.Oracle.OracleCommand();
			this.oraDataAdapterEmp = new Devart.Data.Oracle.OracleDataAdapter();
			((System.ComponentModel.ISupportInitialize)(this.masterGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.detailGrid)).BeginInit();
			this.topPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataSet)).BeginInit();
			this.SuspendLayout();
			// 
			// masterGrid
			// 
			this.masterGrid.AllowNavigation = false;
			this.masterGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.masterGrid.CaptionVisible = false;
			this.masterGrid.DataMember = "";
			this.masterGrid.DataSource = this.dataSet;
			this.masterGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.masterGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.masterGrid.Location = new System.Drawing.Point(0, 24);
			this.masterGrid.Name = "masterGrid";
			this.masterGrid.Size = new System.Drawing.Size(400, 125);
			this.masterGrid.TabIndex = 15;
			// 
			// splitter
			// 
			this.splitter.Cursor = System.Windows.Forms.Cursors.HSplit;
			this.splitter.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter.Location = new System.Drawing.Point(0, 149);
			this.splitter.MinExtra = 50;
			this.splitter.MinSize = 50;
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(400, 3);
			this.splitter.TabIndex = 17;
			this.splitter.TabStop = false;
			// 
			// detailGrid
			// 
			this.detailGrid.AllowNavigation = false;
			this.detailGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.detailGrid.CaptionVisible = false;
			this.detailGrid.DataMember = "";
			this.detailGrid.DataSource = this.dataSet;
			this.detailGrid.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.detailGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.detailGrid.Location = new System.Drawing.Point(0, 152);
			this.detailGrid.Name = "detailGrid";
			this.detailGrid.Size = new System.Drawing.Size(400, 128);
			this.detailGrid.TabIndex = 16;
			// 
			// topPanel
			// 
			this.topPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																																					 this.btUpdate,
																																					 this.btClear,
																																					 this.btFill});
			this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.topPanel.Name = "topPanel";
			this.topPanel.Size = new System.Drawing.Size(400, 24);
			this.topPanel.TabIndex = 14;
			// 
			// btUpdate
			// 
			this.btUpdate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btUpdate.Location = new System.Drawing.Point(152, 0);
			this.btUpdate.Name = "btUpdate";
			this.btUpdate.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.btUpdate.TabIndex = 4;
			this.btUpdate.Text = "Update";
			this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
			// 
			// btClear
			// 
			this.btClear.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btClear.Location = new System.Drawing.Point(76, 0);
			this.btClear.Name = "btClear";
			this.btClear.TabIndex = 3;
			this.btClear.Text = "Clear";
			this.btClear.Click += new System.EventHandler(this.btClear_Click);
			// 
			// btFill
			// 
			this.btFill.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btFill.Name = "btFill";
			this.btFill.TabIndex = 2;
			this.btFill.Text = "Fill";
			this.btFill.Click += new System.EventHandler(this.btFill_Click);
			// 
			// oraCommand
			// 
			this.oraCommand.CommandText = "SELECT Dept.*, CURSOR(SELECT * FROM Scott.Emp WHERE Emp.DeptNo = Dept.DeptNo) a" +
				"s Emp FROM Scott.Dept";
			this.oraCommand.Name = "oraCommand";
			this.oraCommand.Owner = this;
			// 
			// oraDataAdapter
			// 
			this.oraDataAdapter.TableMappings.AddRange(new System.Data.Common.DataTableMapping[] {
																																															new System.Data.Common.DataTableMapping("Table", "DEPT", new System.Data.Common.DataColumnMapping[] {
																																																																																													new System.Data.Common.DataColumnMapping("DEPTNO", "DEPTNO"),
																																																																																													new System.Data.Common.DataColumnMapping("DNAME", "DNAME"),
																																																																																													new System.Data.Common.DataColumnMapping("LOC", "LOC"),
																																																																																													new System.Data.Common.DataColumnMapping("EMP", "EMP")})});
			this.oraDataAdapter.SelectCommand = this.oraCommand;
			// 
			// oraCommandBuilder
			// 
			this.oraCommandBuilder.DataAdapter = this.oraDataAdapter;
			this.oraCommandBuilder.UpdatingFields = "";
			// 
			// dataSet
			// 
			this.dataSet.DataSetName = "Dept";
			this.dataSet.Locale = new System.Globalization.CultureInfo("en-US");
			// 
			// oraCommandIns
			// 
			this.oraCommandIns.CommandText = @"INSERT INTO EMP(EMPNO, ENAME, JOB, MGR, HIREDATE, SAL, COMM, DEPTNO) VALUES (:p1, :p2, :p3, :p4, :p5, :p6, :p7, :p8)";
			this.oraCommandIns.Name = "oraCommandIns";
			this.oraCommandIns.Parameters.Add(new Devart.Data.Oracle.OracleParameter("p1", Devart.Data.Oracle.OracleDbType.Number, 0, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "EMPNO", DataRowVersion.Current, null));
			this.oraCommandIns.Parameters.Add(new Devart.Data.Oracle.OracleParameter("p2", Devart.Data.Oracle.OracleDbType.VarChar, 0, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "ENAME", DataRowVersion.Current, null));
			this.oraCommandIns.Parameters.Add(new Devart.Data.Oracle.OracleParameter("p3", Devart.Data.Oracle.OracleDbType.VarChar, 0, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "JOB", DataRowVersion.Current, null));
			this.oraCommandIns.Parameters.Add(new Devart.Data.Oracle.OracleParameter("p4", Devart.Data.Oracle.OracleDbType.Number, 0, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "MGR", DataRowVersion.Current, null));
			this.oraCommandIns.Parameters.Add(new Devart.Data.Oracle.OracleParameter("p5", Devart.Data.Oracle.OracleDbType.Date, 0, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "HIREDATE", DataRowVersion.Current, null));
			this.oraCommandIns.Parameters.Add(new Devart.Data.Oracle.OracleParameter("p6", Devart.Data.Oracle.OracleDbType.Float, 0, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "SAL", DataRowVersion.Current, null));
			this.oraCommandIns.Parameters.Add(new Devart.Data.Oracle.OracleParameter("p7", Devart.Data.Oracle.OracleDbType.Float, 0, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "COMM", DataRowVersion.Current, null));
			this.oraCommandIns.Parameters.Add(new Devart.Data.Oracle.OracleParameter("p8", Devart.Data.Oracle.OracleDbType.Number, 0, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "DEPTNO", DataRowVersion.Current, null));
			this.oraCommandIns.UpdatedRowSource = System.Data.UpdateRowSource.None;
			this.oraCommandIns.Owner = this;
			// 
			// oraCommandUpd
			// 
			this.oraCommandUpd.CommandText = @"UPDATE EMP SET EMPNO = :p1, ENAME = :p2, JOB = :p3, MGR = :p4, HIREDATE = :p5, SAL = :p6, COMM = :p7, DEPTNO = :p8 WHERE EMPNO = :p9";
			this.oraCommandUpd.Name = "oraCommandUpd";
			this.oraCommandUpd.Parameters.Add(new Devart.Data.Oracle.OracleParameter("p1", Devart.Data.Oracle.OracleDbType.Number, 0, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "EMPNO", DataRowVersion.Current, null));
			this.oraCommandUpd.Parameters.Add(new Devart.Data.Oracle.OracleParameter("p2", Devart.Data.Oracle.OracleDbType.VarChar, 0, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "ENAME", DataRowVersion.Current, null));
			this.oraCommandUpd.Parameters.Add(new Devart.Data.Oracle.OracleParameter("p3", Devart.Data.Oracle.OracleDbType.VarChar, 0, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "JOB", DataRowVersion.Current, null));
			this.oraCommandUpd.Parameters.Add(new Devart.Data.Oracle.OracleParameter("p4", Devart.Data.Oracle.OracleDbType.Number, 0, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "MGR", DataRowVersion.Current, null));
			this.oraCommandUpd.Parameters.Add(new Devart.Data.Oracle.OracleParameter("p5", Devart.Data.Oracle.OracleDbType.Date, 0, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "HIREDATE", DataRowVersion.Current, null));
			this.oraCommandUpd.Parameters.Add(new Devart.Data.Oracle.OracleParameter("p6", Devart.Data.Oracle.OracleDbType.Float, 0, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "SAL", DataRowVersion.Current, null));
			this.oraCommandUpd.Parameters.Add(new Devart.Data.Oracle.OracleParameter("p7", Devart.Data.Oracle.OracleDbType.Float, 0, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "COMM", DataRowVersion.Current, null));
			this.oraCommandUpd.Parameters.Add(new Devart.Data.Oracle.OracleParameter("p8", Devart.Data.Oracle.OracleDbType.Number, 0, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "DEPTNO", DataRowVersion.Current, null));
			this.oraCommandUpd.Parameters.Add(new Devart.Data.Oracle.OracleParameter("p9", Devart.Data.Oracle.OracleDbType.Number, 0, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "EMPNO", DataRowVersion.Original, null));
			this.oraCommandUpd.UpdatedRowSource = System.Data.UpdateRowSource.None;
			this.oraCommandUpd.Owner = this;
			// 
			// oraCommandDel
			// 
			this.oraCommandDel.CommandText = "DELETE FROM EMP WHERE EMPNO = :p1";
			this.oraCommandDel.Name = "oraCommandDel";
			this.oraCommandDel.Parameters.Add(new Devart.Data.Oracle.OracleParameter("p1", Devart.Data.Oracle.OracleDbType.Number, 0, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "EMPNO", DataRowVersion.Original, null));
			this.oraCommandDel.UpdatedRowSource = System.Data.UpdateRowSource.None;
			this.oraCommandDel.Owner = this;
			// 
			// oraDataAdapterEmp
			// 
			this.oraDataAdapterEmp.TableMappings.AddRange(new System.Data.Common.DataTableMapping[] {
																																																new System.Data.Common.DataTableMapping("Table", "EMP", new System.Data.Common.DataColumnMapping[] {
																																																																																													new System.Data.Common.DataColumnMapping("EMPNO", "EMPNO"),
																																																																																													new System.Data.Common.DataColumnMapping("ENAME", "ENAME"),
																																																																																													new System.Data.Common.DataColumnMapping("JOB", "JOB"),
																																																																																													new System.Data.Common.DataColumnMapping("MGR", "MGR"),
																																																																																													new System.Data.Common.DataColumnMapping("HIREDATE", "HIREDATE"),
																																																																																													new System.Data.Common.DataColumnMapping("SAL", "SAL"),
																																																																																													new System.Data.Common.DataColumnMapping("COMM", "COMM"),
																																																																																													new System.Data.Common.DataColumnMapping("DEPTNO", "DEPTNO")})});
			this.oraDataAdapterEmp.InsertCommand = this.oraCommandIns;
			this.oraDataAdapterEmp.UpdateCommand = this.oraCommandUpd;
			this.oraDataAdapterEmp.DeleteCommand = this.oraCommandDel;
			// 
			// CursorFieldDemoControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																 this.masterGrid,
																																 this.splitter,
																																 this.detailGrid,
																																 this.topPanel});
			this.Name = "CursorFieldDemoControl";
			this.Size = new System.Drawing.Size(400, 280);
			((System.ComponentModel.ISupportInitialize)(this.masterGrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.detailGrid)).EndInit();
			this.topPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataSet)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void btFill_Click(object sender, System.EventArgs e)
		{
			oraDataAdapter.Fill(dataSet, "Dept");
			this.masterGrid.DataMember = "Dept";
			this.detailGrid.DataMember = "Dept.DeptEmp";
		}

		private void btClear_Click(object sender, System.EventArgs e)
		{
			// Clear removes the rows but keeps the tables and the relation, so both grids stay
			// bound and Fill can run again.
			dataSet.Clear();
		}

		private void btUpdate_Click(object sender, System.EventArgs e)
		{
			oraDataAdapter.Update(dataSet, "Dept");
			oraDataAdapterEmp.Update(dataSet, "DeptEmp");
		}
	}
}
