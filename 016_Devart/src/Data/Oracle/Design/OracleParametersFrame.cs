/*
 * Adds Oracle-specific controls to the generic parameter-editing frame: an array length box, and
 * an object type name combo with an All Types switch. On selection or type change,
 * ParameterDbTypeChanged recomputes which controls are enabled and writes ArrayLength and
 * ObjectTypeName back to the current OracleParameter. While code fills controls, loadingParam is
 * raised, so the TextChanged, Leave and SelectedIndexChanged handlers neither write back nor set
 * Modified. Object type names are queried from sys.all_types and kept in the combo until All Types
 * is toggled. InitializeForWebEnvironment narrows the type list and keeps Direction editable.
 */
#pragma warning disable
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using Devart.Common;
using Devart.Common.Design;
using Devart.Data.Oracle;

namespace Devart.Data.Oracle.Design
{
	internal class OracleParametersFrame : Devart.Common.Design.ParametersFrame
	{
		public OracleParametersFrame()
		{
			InitializeComponent();

			// These override the tab positions set by the designer, so lbSize and cbIsNullMapping
			// sit among the Oracle controls numbered 11, 12 and 19 to 21.
			lbSize.TabIndex = 15;
			cbIsNullMapping.TabIndex = 9;

			lbParameterName.SendToBack();
		}

		#region Component Designer generated code

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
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
			this.lbArrayLength = new System.Windows.Forms.Label();
			this.edArrayLength = new System.Windows.Forms.TextBox();
			this.lbObjectTypeName = new System.Windows.Forms.Label();
			this.cbAllTypes = new System.Windows.Forms.CheckBox();
			this.cbObjectTypeName = new System.Windows.Forms.ComboBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lvParamName
			// 
			this.lvParamName.Size = new System.Drawing.Size(152, 205);
			// 
			// btRemove
			// 
			this.btRemove.Location = new System.Drawing.Point(88, 239);
			// 
			// btAdd
			// 
			this.btAdd.Location = new System.Drawing.Point(8, 239);
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.lbArrayLength,
																				 this.lbObjectTypeName,
																				 this.cbObjectTypeName,
																				 this.cbAllTypes,
																				 this.edArrayLength});
			this.panel1.Size = new System.Drawing.Size(272, 257);
			// 
			// lbSourceVersion
			// 
			this.lbSourceVersion.Location = new System.Drawing.Point(152, 157);
			this.lbSourceVersion.TabIndex = 15;
			// 
			// lbSourceColumn
			// 
			this.lbSourceColumn.Location = new System.Drawing.Point(8, 157);
			this.lbSourceColumn.TabIndex = 13;
			// 
			// cbSourceVersion
			// 
			this.cbSourceVersion.TabIndex = 16;
			// 
			// cbSourceColumn
			// 
			this.cbSourceColumn.TabIndex = 14;
			// 
			// lbSize
			// 
			this.lbSize.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
			this.lbSize.Location = new System.Drawing.Point(8, 115);
			// 
			// edSize
			// 
			this.edSize.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.edSize.Location = new System.Drawing.Point(8, 132);
			this.edSize.Size = new System.Drawing.Size(136, 21);
			// 
			// cbNull
			// 
			this.cbNull.Location = new System.Drawing.Point(8, 96);
			this.cbNull.Size = new System.Drawing.Size(80, 16);
			// 
			// cbIsNullMapping
			// 
			this.cbIsNullMapping.Location = new System.Drawing.Point(152, 96);
			this.cbIsNullMapping.Size = new System.Drawing.Size(101, 20);
			// 
			// lbValue
			// 
			this.lbValue.Location = new System.Drawing.Point(8, 55);
			// 
			// edValue
			// 
			this.edValue.Location = new System.Drawing.Point(8, 71);
			// 
			// btValue
			// 
			this.btValue.Location = new System.Drawing.Point(234, 71);
			// 
			// lbArrayLength
			// 
			this.lbArrayLength.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.lbArrayLength.AutoSize = true;
			this.lbArrayLength.Location = new System.Drawing.Point(152, 115);
			this.lbArrayLength.Name = "lbLength";
			this.lbArrayLength.Size = new System.Drawing.Size(69, 14);
			this.lbArrayLength.TabIndex = 11;
			this.lbArrayLength.Text = "Array Length";
			// 
			// edArrayLength
			// 
			this.edArrayLength.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.edArrayLength.Location = new System.Drawing.Point(152, 132);
			this.edArrayLength.Name = "edLength";
			this.edArrayLength.Size = new System.Drawing.Size(110, 21);
			this.edArrayLength.TabIndex = 12;
			this.edArrayLength.Text = "";
			this.edArrayLength.TextChanged += new System.EventHandler(this.edArrayLength_TextChanged);
			this.edArrayLength.Leave += new System.EventHandler(this.edArrayLength_Leave);
			// 
			// lbObjectTypeName
			// 
			this.lbObjectTypeName.AutoSize = true;
			this.lbObjectTypeName.Location = new System.Drawing.Point(8, 199);
			this.lbObjectTypeName.Name = "lbObjectTypeName";
			this.lbObjectTypeName.Size = new System.Drawing.Size(97, 14);
			this.lbObjectTypeName.TabIndex = 19;
			this.lbObjectTypeName.Text = "Object Type Name";
			// 
			// cbAllTypes
			// 
			this.cbAllTypes.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cbAllTypes.Location = new System.Drawing.Point(152, 215);
			this.cbAllTypes.Name = "cbAllTypes";
			this.cbAllTypes.TabIndex = 21;
			this.cbAllTypes.Text = "All Types";
			this.cbAllTypes.CheckedChanged += new System.EventHandler(this.cbAllTypes_CheckedChanged);
			// 
			// cbObjectTypeName
			// 
			this.cbObjectTypeName.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right));
			this.cbObjectTypeName.Location = new System.Drawing.Point(8, 216);
			this.cbObjectTypeName.Name = "cbObjectTypeName";
			this.cbObjectTypeName.Size = new System.Drawing.Size(136, 21);
			this.cbObjectTypeName.TabIndex = 20;
			this.cbObjectTypeName.DropDown += new System.EventHandler(this.cbObjectTypeName_DropDown);
			this.cbObjectTypeName.TextChanged += new System.EventHandler(this.cbObjectTypeName_TextChanged);
			this.cbObjectTypeName.SelectedIndexChanged += new System.EventHandler(this.cbObjectTypeName_SelectedIndexChanged);
			this.cbObjectTypeName.Leave += new System.EventHandler(this.cbObjectTypeName_Leave);
			// 
			// OracleParametersFrame
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btRemove,
																		  this.btAdd,
																		  this.lbParameterName,
																		  this.lvParamName,
																		  this.panel1});
			this.Name = "OracleParametersFrame";
			this.Size = new System.Drawing.Size(481, 273);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private Label lbArrayLength;

		private TextBox edArrayLength;
		private Label lbObjectTypeName;
		private CheckBox cbAllTypes;
		private ComboBox cbObjectTypeName;
		/// <summary>
		/// Set when the type query in cbObjectTypeName_DropDown fails; nothing shown here resets
		/// it, so the query is not retried.
		/// </summary>
		private bool trueTypesError = false;
		/// <summary>
		/// Set only by InitializeForWebEnvironment; it narrows GetDbTypes and forces Direction on
		/// in ParameterDbTypeChanged.
		/// </summary>
		private bool isForDataSource = false;
		private IContainer components;

		public OracleParameter CurrentParameter
		{
			get { return (OracleParameter)base.SelectedParameter; }
		}

		public override void FillControls()
		{
			if (Command.Parameters.Count == 0)
				edArrayLength.Text = "";
			// The combo is cleared under loadingParam, so its TextChanged handler neither touches
			// a parameter nor sets Modified.
			loadingParam = true;
			try
			{
				cbObjectTypeName.Text = "";
			}
			finally
			{
				loadingParam = false;
			}
			base.FillControls();
		}

		protected override void EnableControls(bool enable)
		{
			if(ReadOnly)
				enable = false;
			lbArrayLength.Enabled = enable;
			edArrayLength.Enabled = enable;
			// The object type controls start disabled here, and only SelectedParameterChanged or
			// ParameterDbTypeChanged re-enable them, for Object, Array and Table.
			lbObjectTypeName.Enabled = false;
			cbObjectTypeName.Enabled = false;
			cbAllTypes.Enabled = false;
			
			base.EnableControls(enable);
		}

		protected override void SelectedParameterChanged(int value)
		{
			base.SelectedParameterChanged(value);
			loadingParam = true;
			try
			{
				edArrayLength.Text = ((OracleParameter)base[value]).ArrayLength.ToString();
				// A non-zero ArrayLength disables the single-value box, because
				// CreateParamValueEditor sends such parameters to the array editor.
				edValue.Enabled = !ReadOnly && edValue.Enabled && ((OracleParameter)base[value]).ArrayLength == 0;

				OracleDbType type = ((OracleParameter)base[value]).OracleDbType;
				if (type == OracleDbType.Object || type == OracleDbType.Array || type == OracleDbType.Table)
				{
					cbObjectTypeName.Text = ((OracleParameter)base[value]).ObjectTypeName;
					cbObjectTypeName.Enabled = !ReadOnly;
					cbAllTypes.Enabled = !ReadOnly;
				}
				else
				{
					cbObjectTypeName.Text = "";
					cbObjectTypeName.Enabled = false;
					cbAllTypes.Enabled = false;
				}
			}
			finally
			{
				loadingParam = false;
			}
		}

		protected override Array GetDbTypes()
		{
			// In web mode only these thirteen types are offered; otherwise every OracleDbType
			// value is listed.
			if(isForDataSource)
			{
				ArrayList r = new ArrayList();
				r.Add(OracleDbType.Boolean);
				r.Add(OracleDbType.Char);
				r.Add(OracleDbType.Cursor);
				r.Add(OracleDbType.Date);
				r.Add(OracleDbType.Double);
				r.Add(OracleDbType.Float);
				r.Add(OracleDbType.Integer);
				r.Add(OracleDbType.Long);
				r.Add(OracleDbType.NChar);
				r.Add(OracleDbType.NVarChar);
				r.Add(OracleDbType.Number);
				r.Add(OracleDbType.RowId);
				r.Add(OracleDbType.VarChar);
				return r.ToArray(typeof(OracleDbType));
			}
			else
			return Enum.GetValues(typeof(OracleDbType));
		}

		protected override Enum GetParameterDbType(int index)
		{
			return (Enum)((OracleCommand)Command).Parameters[index].OracleDbType;
		}
		
		protected override void SetParameterDbType(int index, Enum value)
		{
			((OracleCommand)Command).Parameters[index].OracleDbType = (OracleDbType)value;
		}
		
		protected override void ParameterDbTypeChanged(Enum dbType)
		{
			OracleDbType type = (OracleDbType)dbType;
			// The structured types, plus Long and LongRaw, take no array length. For example,
			// choosing Long sets the box to 0.
			bool limitedParam = type == OracleDbType.Array || type == OracleDbType.Object || type == OracleDbType.Ref || type == OracleDbType.Table;
			edArrayLength.Enabled = !ReadOnly && (!limitedParam
				&& type != OracleDbType.Long && type != OracleDbType.LongRaw);
			lbArrayLength.Enabled = edArrayLength.Enabled;
			if (!edArrayLength.Enabled)
			{
				edArrayLength.Text = "0";
				// For structured types only the box shows 0; the stored ArrayLength is left as it
				// was.
				if (!limitedParam)
					CurrentParameter.ArrayLength = 0;
			}
			else
			{
				// On a user type change the box text is applied. Text such as "abc" makes Convert
				// throw, so the length falls back to 0 and edArrayLength_Leave reapplies the
				// write-back and display.
				if (!loadingParam)
				{
					try
					{
						CurrentParameter.ArrayLength = Convert.ToInt32(edArrayLength.Text);
					}
					catch
					{ 
						CurrentParameter.ArrayLength = 0;
						edArrayLength.Text = "0";
						edArrayLength_Leave(null, null);
					}
				}
			}

			bool noTextValue = type == OracleDbType.BFile || type == OracleDbType.Blob || type == OracleDbType.LongRaw
				|| type == OracleDbType.Raw || type == OracleDbType.Cursor;
			// The value button is off for Object and the binary, file and cursor types, but stays
			// on for Array, Table and Ref, even though the edit box below is off for them.
			btValue.Enabled = !ReadOnly &&
				!(type == OracleDbType.Object || noTextValue);

			bool objectTypeEnabled;
			// One chained assignment switches the label, the combo and All Types together. Leaving
			// these types clears ObjectTypeName even while loading.
			lbObjectTypeName.Enabled = objectTypeEnabled = cbAllTypes.Enabled = cbObjectTypeName.Enabled = !ReadOnly && (type == OracleDbType.Object || type == OracleDbType.Array ||
				type == OracleDbType.Table);
			if (objectTypeEnabled)
			{
				if (!loadingParam)
					CurrentParameter.ObjectTypeName = cbObjectTypeName.Text;
			}
			else
			{
				CurrentParameter.ObjectTypeName = "";
			}


			edValue.Enabled = !ReadOnly && !(limitedParam || noTextValue)
				&& CurrentParameter.ArrayLength == 0;
			lbValue.Enabled = edValue.Enabled;
			// Null can be set whenever either the edit box or the value button is available.
			cbNull.Enabled = edValue.Enabled || btValue.Enabled;

			// Cursor parameters are forced to Output and the direction list is locked, but web
			// mode re-enables it below.
			if (type == OracleDbType.Cursor)
				cbDirection.SelectedIndex = cbDirection.Items.IndexOf(ParameterDirection.Output);
			cbDirection.Enabled = !ReadOnly && !(type == OracleDbType.Cursor);
			lbDirection.Enabled = cbDirection.Enabled;

			// Size applies only to the character types and Raw.
			lbSize.Enabled = !ReadOnly && (type == OracleDbType.Char || type == OracleDbType.VarChar ||
				type == OracleDbType.NChar || type == OracleDbType.NVarChar || type == OracleDbType.Raw);
			edSize.Enabled = lbSize.Enabled;
			if (isForDataSource)
			{
				cbDirection.Enabled = lbDirection.Enabled = true;
			}
		}

		protected override Form CreateParamValueEditor()
		{
			OracleDbType type = CurrentParameter.OracleDbType;
			// For example, a Number parameter with ArrayLength 3 opens the array editor.
			if(CurrentParameter.ArrayLength > 0 || type == OracleDbType.Array || type == OracleDbType.Table)
				return new OracleParameterArrayEditorForm(this);
			else
				return base.CreateParamValueEditor();
		}
		
		protected override void DisplayValue(IDbDataParameter param)
		{
			OracleParameter p = (OracleParameter)param;
			if(p.Value != null && p.ArrayLength > 0)
			{
				StringBuilder SB = new StringBuilder(256);
				
				// Each element is shown followed by "; ", so the values 1, null and 3 display as
				// "1; (null); 3; ".
				for(int i = 0; i < p.ArrayLength; i++)
				{
					object val = p[i];
					if(Utils.IsNull(val))
						SB.Append("(null)");
					else
						SB.Append(val);
					SB.Append("; ");
				}
				edValue.Text = SB.ToString();
			}
			else
				base.DisplayValue(param);
		}
		
		private void edArrayLength_Leave(object sender, EventArgs e)
		{
			if (loadingParam)
				return;
			// Empty or unparsable text counts as 0 and the box is normalised to "0". If the
			// parameter rejects the length, its message is shown and 0 is stored instead.
			int val = 0;
			try
			{
				if (edArrayLength.Text != "")
					val = Convert.ToInt32(edArrayLength.Text);
			}
			catch { }

			if (val == 0)
				edArrayLength.Text = "0";

			try
			{
				CurrentParameter.ArrayLength = val;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "dotConnect for Oracle");
				CurrentParameter.ArrayLength = 0;
			}
			
			// The type rules are reapplied so the value box follows the new length, then the shown
			// value and the null check box are refreshed.
			ParameterDbTypeChanged(CurrentParameter.OracleDbType);
			DisplayValue(CurrentParameter);
			cbNull.Checked = Utils.IsNull(((OracleParameter)CurrentParameter).Value);
		}

		private void cbAllTypes_CheckedChanged(object sender, EventArgs e)
		{
			// Emptying the list makes the next drop-down rerun the query with the new owner
			// filter.
			cbObjectTypeName.Items.Clear();
		}

		private void cbObjectTypeName_DropDown(object sender, EventArgs e)
		{
			// The query runs only while the list is empty and no earlier attempt has failed.
			if (trueTypesError || cbObjectTypeName.Items.Count > 0)
				return;

			try
			{
				if (Command.Connection != null)
				{
					if (Command.Connection.State != ConnectionState.Open)
						Command.Connection.Open();
					// Without All Types, only types owned by the connection's user id are listed,
					// upper-cased with the invariant culture to match Oracle's stored names for
					// unquoted identifiers. A null user id falls back to all owners.
					bool noRestriction = cbAllTypes.Checked || ((OracleConnection)Command.Connection).UserId == null;
					string cmdText;

					if (noRestriction)
					{
						cmdText = "select owner, type_name from sys.all_types where owner IS NOT NULL order by 1";
					}
					else
					{
						cmdText = "select owner, type_name from sys.all_types where owner = :usr order by 1";
					}

					using (OracleCommand cmd = new OracleCommand(cmdText, (OracleConnection)Command.Connection))
					{
						if (!noRestriction)
							cmd.Parameters.Add("usr", ((OracleConnection)Command.Connection).UserId.ToUpper(CultureInfo.InvariantCulture));

						using (OracleDataReader r = cmd.ExecuteReader())
						{
							while (r.Read())
							{
								// Each entry reads owner.type_name, with each part quoted by
								// QuoteIfNeed where needed.
								cbObjectTypeName.Items.Add(OracleUtils.QuoteIfNeed(((string)r[0])) + '.' + OracleUtils.QuoteIfNeed((string)r[1]));
							}
						}
					}
				}
			}
			catch
			{
				// Any failure, including a failed Open, blocks later attempts, and items already
				// added stay in the list.
				trueTypesError = true;
			}
		}

		private void cbObjectTypeName_Leave(object sender, EventArgs e)
		{
			if (loadingParam)
				return;

			if (cbObjectTypeName.Enabled)
				CurrentParameter.ObjectTypeName = cbObjectTypeName.Text;
		}

		/// <summary>
		/// TextChanged and SelectedIndexChanged both write the name and set Modified, whereas Leave
		/// only writes.
		/// </summary>
		private void cbObjectTypeName_TextChanged(object sender, EventArgs e)
		{
			if (loadingParam)
				return;

			if (cbObjectTypeName.Enabled)
				CurrentParameter.ObjectTypeName = cbObjectTypeName.Text;

			Modified = true;
		}

		private void cbObjectTypeName_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (loadingParam)
				return;

			if (cbObjectTypeName.Enabled)
				CurrentParameter.ObjectTypeName = cbObjectTypeName.Text;
			Modified = true;
		}

		private void edArrayLength_TextChanged(object sender, EventArgs e)
		{
			if(loadingParam)
				return;
			// Only user edits mark the frame modified; the value itself is applied on Leave.
			this.Modified = true;
		}

		public override void InitializeForWebEnvironment()
		{
			isForDataSource = true;
			base.InitializeForWebEnvironment ();
		}
	}
}
