/*
 * Dialog that edits the value of an Oracle parameter that is array-bound or of Array or Table type
 * as a one-column grid, one row per element; other parameters fall back to the base editor. Each
 * row pairs a display string with an ArrayElementValue holding the real element value. The
 * ColumnChanging handler converts edits of the string column into that value. LoadValue fills the
 * table from the parameter and SaveValue writes the rows back. The array branch of LoadValue binds
 * dataGrid1, which only CreateEditorControl creates, so that call must come first.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using Devart.Common;
using Devart.Data.Oracle;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Design
{
	internal class OracleParameterValueEditorForm : ParameterValueEditorForm
	{
		private System.ComponentModel.Container components;
		private DataGrid dataGrid1;
		private DataTable dataTable1;
		private DataColumn stringValueColumn;
		private DataColumn nativeValueColumn;

		public OracleParameterValueEditorForm(object param) : base(param)
		{
			InitializeComponent();
			// Rows are fixed by default, because an array-bound parameter's element count is its
			// ArrayLength; CreateEditorControl lifts this for Array and Table types.
			dataTable1.DefaultView.AllowDelete = false;
			dataTable1.DefaultView.AllowNew = false;
		}

		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		protected override Control CreateEditorControl()
		{
			OracleDbType type = ((OracleParameter)parameter).OracleDbType;

			if (((OracleParameter)parameter).ArrayLength > 0 || type == OracleDbType.Array || type == OracleDbType.Table)
			{
        if (type == OracleDbType.Array || type == OracleDbType.Table)
        {
          dataTable1.DefaultView.AllowDelete = true;
          dataTable1.DefaultView.AllowNew = true;
        }

        this.dataGrid1 = new System.Windows.Forms.DataGrid();

				dataGrid1.CaptionVisible = false;
				dataGrid1.ColumnHeadersVisible = false;
				// The style maps to the table named "Table" in InitializeComponent and shows only
				// the string column; the native value column stays hidden.
				DataGridTableStyle dataGridTableStyle = new DataGridTableStyle();
				dataGridTableStyle.MappingName = "Table";
				dataGridTableStyle.GridColumnStyles.Add(new DataGridTextBoxColumn());
				dataGridTableStyle.GridColumnStyles[0].MappingName = 
					stringValueColumn.ColumnName;
				dataGrid1.TableStyles.Add(dataGridTableStyle);
				return dataGrid1;
			}
			return base.CreateEditorControl();
		}

		protected override void LoadValue()
		{
			OracleParameter param = (OracleParameter)parameter;
			OracleDbType type = ((OracleParameter)parameter).OracleDbType;

			if (param.ArrayLength > 0 || type == OracleDbType.Array || type == OracleDbType.Table)
			{
        ArrayElementValue val;
        // Builds one row per element, from 0 to ArrayLength - 1, so an Array or Table parameter
        // with ArrayLength 0 starts with no rows. A null Value and a DBNull element both end up as
        // a null raw value and an empty cell.
        for (int i = 0; i < param.ArrayLength; i++)
        {
          if (param.Value != null)
          {
            val = new ArrayElementValue(param.OracleDbType, param[i]);
            if (val.GetRawValue() == DBNull.Value)
              val.SetRawValue(null);
          }
          else
            val = new ArrayElementValue(param.OracleDbType, null);

          DataRow row = dataTable1.NewRow();
          if (val.GetRawValue() == null)
            row[stringValueColumn] = DBNull.Value;
          else
            row[stringValueColumn] = val.GetDisplayString();
          row[nativeValueColumn] = val;
          dataTable1.Rows.Add(row);
        }
        dataTable1.ColumnChanged += new System.Data.DataColumnChangeEventHandler(dataTable1_ColumnChanged);
				dataTable1.ColumnChanging += new System.Data.DataColumnChangeEventHandler(this.dataTable1_ColumnChanging);

				// dataGrid1 exists here only if CreateEditorControl ran first, since both take the
				// array branch for the same parameter kinds.
				dataGrid1.DataSource = dataTable1.DefaultView;
				return;
			}
			base.LoadValue();
		}

		protected override void SaveValue()
		{
			OracleParameter param = (OracleParameter)parameter;
			OracleDbType type = ((OracleParameter)parameter).OracleDbType;

			if (param.ArrayLength > 0 || type == OracleDbType.Array || type == OracleDbType.Table)
			{
				// If the parameter had no value and every row is still null, the parameter is left
				// unchanged, so opening and closing the editor does not turn a null value into an
				// array of nulls.
				if (param.Value == null)
				{
					bool b = true;
					foreach (DataRow row in dataTable1.Rows)
					{
						if (((ArrayElementValue)row[nativeValueColumn]).GetRawValue() != null)
						{
							b = false;
							break;
						}
					}

					if (b)
						return;
				}

        param.Value = null;
				param.OracleDbType = param.OracleDbType;
				// ArrayLength follows the row count, which can differ from the loaded count only
				// for Array and Table types, where rows can be added and deleted. Each element is
				// then written from its row's raw value.
				param.ArrayLength = dataTable1.Rows.Count;
				for (int i = 0; i < dataTable1.Rows.Count; i++)
				{
					param[i] = ((ArrayElementValue)dataTable1.Rows[i][nativeValueColumn]).GetRawValue();
				}
				return;
			}
			base.SaveValue();
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// The single column is sized to the grid width less a fixed 39 pixels, both here and
			// on every resize.
			if (dataGrid1 != null)
				dataGrid1.TableStyles[0].GridColumnStyles[0].Width = dataGrid1.Width - 39;
		}

		private void InitializeComponent()
		{
      this.dataTable1 = new System.Data.DataTable();
      this.stringValueColumn = new System.Data.DataColumn();
      this.nativeValueColumn = new System.Data.DataColumn();
      ((System.ComponentModel.ISupportInitialize)(this.dataTable1)).BeginInit();
      this.SuspendLayout();
      // 
      // dataTable1
      // 
      this.dataTable1.Columns.AddRange(new System.Data.DataColumn[] {
      this.stringValueColumn,
      this.nativeValueColumn});
      this.dataTable1.TableName = "Table";
      // 
      // stringValueColumn
      // 
      this.stringValueColumn.ColumnName = "String Value";
      // 
      // nativeValueColumn
      // 
      this.nativeValueColumn.ColumnName = "Native Value";
      this.nativeValueColumn.DataType = typeof(object);
      // 
      // OracleParameterValueEditorForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
      this.ClientSize = new System.Drawing.Size(556, 234);
      this.Name = "OracleParameterValueEditorForm";
      this.Resize += new System.EventHandler(this.OracleParameterValueEditorForm_Resize);
      ((System.ComponentModel.ISupportInitialize)(this.dataTable1)).EndInit();
      this.ResumeLayout(false);

		}
		#region Event handlers
		private void dataTable1_ColumnChanged(object sender, DataColumnChangeEventArgs e)
		{
		}

		/// <summary>
		/// Converts each edit of the string column into the row's ArrayElementValue. A row added
		/// through the grid has no native value yet, so one is created with VarChar type. A cleared
		/// cell stores null. If conversion throws, the error is shown and the proposed text is
		/// replaced with the element's current display string, so the cell reverts.
		/// </summary>
		private void dataTable1_ColumnChanging(object sender, DataColumnChangeEventArgs e)
		{
			if (e.Column == stringValueColumn)
			{
				ArrayElementValue val;
				if (Convert.IsDBNull(e.Row[nativeValueColumn]))
				{
					val = new ArrayElementValue(OracleDbType.VarChar, "");
					e.Row[nativeValueColumn] = val;
				}
				else
					val = (ArrayElementValue)e.Row[nativeValueColumn];

				try
				{
					if (e.ProposedValue == DBNull.Value)
						val.SetRawValue(null);
					else
						val.SetStringValue((string)e.ProposedValue);
				}
				catch (Exception exp)
				{
					MessageBox.Show(exp.Message, this.Text, 
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					e.ProposedValue = val.GetDisplayString();
				}
			}
		}
		#endregion Event handlers

		private void OracleParameterValueEditorForm_Resize(object sender, System.EventArgs e)
		{
			if (dataGrid1 != null)
				dataGrid1.TableStyles[0].GridColumnStyles[0].Width = dataGrid1.Width - 39;
		}
	}

  /// <summary>
  /// Holds one array element's value together with the Oracle type used to parse text typed for it.
  /// </summary>
  internal class ArrayElementValue
  {
    private OracleDbType _type;
    private object _val;

    public ArrayElementValue(OracleDbType type, object val)
    {
      _type = type;
      _val = val;
    }

    internal object GetRawValue()
    {
      return _val;
    }

    internal void SetRawValue(object value)
    {
      _val = value;
    }

    public string GetDisplayString()
    {
      return OracleUtils.OracleValueToString(_val);
    }

    /// <summary>
    /// For Array and Table element types the text is stored as is; otherwise it is converted for
    /// _type. Any exception from that conversion reaches the caller, which is the grid's
    /// ColumnChanging handler.
    /// </summary>
    public void SetStringValue(string value)
    {
      if (value == null)
      {
        _val = null;
        return;
      }

      if (_type == OracleDbType.Array || _type == OracleDbType.Table)
        _val = value;
      else
        _val = OracleUtils.ObjectToOracleValue(value, _type);
    }
  }
}
