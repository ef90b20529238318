/*
 * Edits the value of an OracleParameter. When the parameter has ArrayLength above zero or an
 * OracleDbType of Array or Table, the base editor is replaced by a one-column DataGrid over
 * parray. Each row of parray holds a display string and an OracleNativeValue. LoadValue builds the
 * rows from param[i], OnColumnChanging turns each edited string into the native value, and
 * SaveValue copies the native values back into the parameter. For other parameters every step
 * defers to the base form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security;

namespace Devart.Data.Oracle.Design
{
	/// <exclude/>
	internal class OracleParameterArrayEditorForm : Devart.Common.Design.ParameterValueEditorForm
	{
		public OracleParameterArrayEditorForm(object inst) : base(inst)
		{
			InitializeComponent();
			// Rows are fixed by default; CreateEditorControl reopens add and delete only for Array
			// and Table types.
			parray.DefaultView.AllowDelete = false;
			parray.DefaultView.AllowNew = false;
		}

		protected override void Dispose(bool disp)
		{
			if (disp)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disp);
		}

		protected override Control CreateEditorControl()
		{
			OracleDbType dbtype = ((OracleParameter)parameter).OracleDbType;
			if (((OracleParameter)parameter).ArrayLength > 0 || dbtype == OracleDbType.Array || dbtype == OracleDbType.Table)
			{
				if (dbtype == OracleDbType.Array || dbtype == OracleDbType.Table)
				{
					parray.DefaultView.AllowDelete = true;
					parray.DefaultView.AllowNew = true;
				}
				// LoadValue and the sizing handlers cast aframe to DataGrid, so they rely on this
				// method having created it.
				aframe = new DataGrid();
				((DataGrid)aframe).CaptionVisible = false;
				((DataGrid)aframe).ColumnHeadersVisible = false;
				DataGridTableStyle style = new DataGridTableStyle();
				// Must equal parray.TableName for the style to apply. The single column style
				// shows only the string column and hides the native one.
				style.MappingName = "Table";
				style.GridColumnStyles.Add(new DataGridTextBoxColumn());
				style.GridColumnStyles[0].MappingName = pstrVal.ColumnName;
				((DataGrid)aframe).TableStyles.Add(style);
				return (Control)aframe;
			}
			return base.CreateEditorControl();
		}

		protected override void LoadValue()
		{
			OracleParameter param = (OracleParameter)parameter;
			OracleDbType dbtype = ((OracleParameter)parameter).OracleDbType;
			if (param.ArrayLength > 0 || dbtype == OracleDbType.Array || dbtype == OracleDbType.Table)
			{
				int i;
				// For an Array or Table with ArrayLength 0 the loop is skipped and the grid starts
				// empty.
				for (i = 0; i < param.ArrayLength; i++)
				{
					OracleNativeValue value;
					if (param.Value != null)
					{
						value = new OracleNativeValue(param.OracleDbType, param[i]);
						// DBNull is normalised to null, so null alone means "no value" in the
						// native column and SaveValue's null test works.
						if (value.GetValue() == DBNull.Value)
						{
							value.SetValue(null);
						}
					}
					else
					{
						value = new OracleNativeValue(param.OracleDbType, null);
					}
					DataRow row = parray.NewRow();
					if (value.GetValue() == null)
					{
						row[pstrVal] = DBNull.Value;
					}
					else
					{
						row[pstrVal] = value.ToDisplayString();
					}
					row[pnative] = value;
					parray.Rows.Add(row);
				}
				// Handlers are attached after the fill, so the rows built above are not
				// reconverted.
				parray.ColumnChanged += new DataColumnChangeEventHandler(OnColumnChanged);
				parray.ColumnChanging += new DataColumnChangeEventHandler(OnColumnChanging);
				((DataGrid)aframe).DataSource = parray.DefaultView;
			}
			else
			{
				base.LoadValue();
			}
		}

		protected override void SaveValue()
		{
			OracleParameter param = (OracleParameter)parameter;
			OracleDbType dbtype = ((OracleParameter)parameter).OracleDbType;
			if (param.ArrayLength > 0 || dbtype == OracleDbType.Array || dbtype == OracleDbType.Table)
			{
				// If the parameter had no value and every row is still null, the parameter is left
				// untouched instead of gaining an array of nulls.
				if (param.Value == null)
				{
					bool all_nulls = true;
					foreach (DataRow row in parray.Rows)
					{
						if (((OracleNativeValue)row[pnative]).GetValue() != null)
						{
							all_nulls = false;
							break;
						}
					}
					if (all_nulls)
					{
						return;
					}
				}
				param.Value = null;
				param.OracleDbType = param.OracleDbType;
				// The array is resized to the grid's row count, e.g. 3 rows gives ArrayLength 3
				// and fills param[0] to param[2].
				param.ArrayLength = parray.Rows.Count;
				for (int i = 0; i < parray.Rows.Count; i++)
				{
					param[i] = ((OracleNativeValue)parray.Rows[i][pnative]).GetValue();
				}
			}
			else
			{
				base.SaveValue();
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// Keeps the single column as wide as the grid minus a fixed margin; the resize handler
			// repeats this.
			if (aframe != null)
			{
				((DataGrid)aframe).TableStyles[0].GridColumnStyles[0].Width = ((DataGrid)aframe).Width - 39;
			}
		}
		
		#region Win Forms Designer
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.DataGrid aframe;
		private System.Data.DataTable parray;

		private void InitializeComponent()
		{
			this.parray = new System.Data.DataTable();
			this.pstrVal = new System.Data.DataColumn();
			this.pnative = new System.Data.DataColumn();
			((System.ComponentModel.ISupportInitialize)(this.parray)).BeginInit();
			this.SuspendLayout();
			// parray
			this.parray.Columns.AddRange(new System.Data.DataColumn[] {this.pstrVal,
            this.pnative});
			this.parray.TableName = "Table";
			// pstrVal
			this.pstrVal.ColumnName = "String Value";
			// pnative
			this.pnative.ColumnName = "Native Value";
			this.pnative.DataType = typeof(object);
			// OracleParameterValueEditorForm
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(556, 234);
			this.Name = "OracleParameterValueEditorForm";
			this.Resize += new System.EventHandler(this.OracleParameterValueEditorForm_Resize);
			((System.ComponentModel.ISupportInitialize)(this.parray)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void OracleParameterValueEditorForm_Resize(object sender, System.EventArgs e)
		{
			if (aframe != null)
			{
				((DataGrid)aframe).TableStyles[0].GridColumnStyles[0].Width = ((DataGrid)aframe).Width - 39;
			}
		}

		private void OnColumnChanged(object sender, System.Data.DataColumnChangeEventArgs e)
		{
		}

		private void OnColumnChanging(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			// Only edits to the string column are converted; writes to the native column itself
			// pass through.
			if (e.Column == pstrVal)
			{
				OracleNativeValue value;
				// A row added by the user has no native value yet, so one is created as VarChar
				// holding an empty string.
				if (Convert.IsDBNull(e.Row[pnative]))
				{
					value = new OracleNativeValue(OracleDbType.VarChar, "");
					e.Row[pnative] = value;
				}
				else
				{
					value = (OracleNativeValue)e.Row[pnative];
				}
				try
				{
					if (e.ProposedValue == DBNull.Value)
					{
						value.SetValue(null);
					}
					else
					{
						value.SetStringValue((string)e.ProposedValue);
					}
				}
				catch (Exception ex)
				{
					// On a failed conversion the proposed text is replaced by the value still
					// held, so the cell reverts rather than keeping text that no longer matches.
					MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					e.ProposedValue = value.ToDisplayString();
				}
			}
		}
		private System.Data.DataColumn pstrVal;
		private System.Data.DataColumn pnative;

	}

	/// <exclude/>
	internal class OracleNativeValue
	{
		/// <summary>
		/// Pairs a value with the type that governs how SetStringValue converts text into it; null
		/// means no value.
		/// </summary>
		private OracleDbType type;
		private object underlying;

		public OracleNativeValue(OracleDbType type, object underlying)
		{
			this.type = type;
			this.underlying = underlying;
		}

		internal object GetValue()
		{
			return underlying;
		}

		internal void SetValue(object value)
		{
			underlying = value;
		}

		public string ToDisplayString()
		{
			return OracleUtils.OracleValueToString(underlying);
		}

		public void SetStringValue(string value)
		{
			if (value == null)
			{
				underlying = null;
				return;
			}
			// Array and Table values keep the raw string; other types are converted through
			// OracleUtils according to type.
			if (type == OracleDbType.Array || type == OracleDbType.Table)
			{
				underlying = value;
			}
			else
			{
				underlying = OracleUtils.ObjectToOracleValue(value, type);
			}
		}
	}
}
