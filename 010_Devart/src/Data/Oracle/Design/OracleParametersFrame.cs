/*
 * Oracle-specific page of the parameter editor. It adds an array length box and an object type
 * name picker to the base frame and decides which controls apply to each OracleDbType.
 * ParameterDbTypeChanged holds the enable rules and keeps ArrayLength and ObjectTypeName on the
 * selected parameter in step with them. The inherited loadingParam flag is raised while controls
 * are filled from a parameter, so change handlers neither write back nor mark the frame modified.
 * Array-bound, Array and Table parameters are edited through OracleParameterValueEditorForm.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Common;
using Devart.Data;
using Devart.Data.Oracle;
using System.Globalization;
using Devart.Common.Design;

namespace Devart.Data.Oracle.Design
{
	internal class OracleParametersFrame : ParametersFrame 
	{
		private Label lbLength;
		private TextBox edLength;
		private CheckBox cbAllTypes;
		private ComboBox cbObjectTypeName;
		/// <summary>
		/// Set once a type list query fails; from then on the drop-down stops querying for the life
		/// of the frame.
		/// </summary>
		private bool typeListFailed;
		private Label lbObjectTypeName;
    /// <summary>
    /// Set by InitializeForWebEnvironment; it narrows the type list and keeps Direction editable.
    /// </summary>
    private bool webEnvironment;
		private IContainer components;

    public OracleParametersFrame()
		{
			InitializeComponent();
			// Adjusts the tab order of inherited controls after the layout is built.
			lbSize.TabIndex = 15;
			cbIsNullMapping.TabIndex = 9;
      this.lbParameterName.SendToBack();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		public OracleParameter CurrentParameter
		{
			get { return (OracleParameter)SelectedParameter; }
		}

		#region Abstract members implementation

		/// <summary>
		/// A web environment is offered a fixed subset of thirteen types; otherwise every
		/// OracleDbType value is offered.
		/// </summary>
		protected override System.Array GetDbTypeValues()
		{
      if (webEnvironment)
        return new ArrayList {OracleDbType.Boolean, OracleDbType.Char, OracleDbType.Cursor,
          OracleDbType.Date, OracleDbType.Double, OracleDbType.Float, OracleDbType.Integer, OracleDbType.Long,
          OracleDbType.NChar, OracleDbType.NVarChar, OracleDbType.Number, OracleDbType.RowId, OracleDbType.VarChar}.ToArray(typeof (OracleDbType));
      return Enum.GetValues(typeof (OracleDbType));
		}
		
		protected override Enum GetDbType(int paramIndex)
		{
			return (Enum)(((OracleCommand)Command).Parameters[paramIndex].OracleDbType);
		}

		protected override void SetDbType(int paramIndex, Enum dbType)
		{
			((OracleCommand)Command).Parameters[paramIndex].OracleDbType = (OracleDbType)dbType;
		}

		/// <summary>
		/// The type name is cleared under loadingParam so its TextChanged handler does not write an
		/// empty ObjectTypeName into a parameter before the base fills the rest.
		/// </summary>
		public override void FillControls()
		{
			if (Command.Parameters.Count == 0)
				edLength.Text = "";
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

		/// <summary>
		/// ReadOnly overrides the requested state. The object type controls are always disabled
		/// here, and SelectedParameterChanged or ParameterDbTypeChanged enable them again for
		/// Object, Array and Table types.
		/// </summary>
		protected override void EnableControls(bool enable)
		{
			if (ReadOnly)
				enable = false;
			lbLength.Enabled =
			edLength.Enabled = enable;
			lbObjectTypeName.Enabled = 
			cbObjectTypeName.Enabled = 
			cbAllTypes.Enabled = false;

			base.EnableControls(enable);
		}

    protected override void SelectedParameterChanged(int index)
    {
      base.SelectedParameterChanged(index);

      loadingParam = true;
      try
      {
        edLength.Text = ((OracleParameter)this[index]).ArrayLength.ToString();
        // edValue stays usable only for a non-array parameter, because array elements are edited
        // in the grid editor instead.
        edValue.Enabled = !ReadOnly && edValue.Enabled && ((OracleParameter)this[index]).ArrayLength == 0;

        OracleDbType type = ((OracleParameter)this[index]).OracleDbType;
        bool b_enabled = type == OracleDbType.Object || type == OracleDbType.Array || type == OracleDbType.Table;

        if (b_enabled)
        {
          cbObjectTypeName.Text = ((OracleParameter)this[index]).ObjectTypeName;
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

		protected override void ParameterDbTypeChanged(Enum dbType)
		{
			OracleDbType type = (OracleDbType)dbType;

			bool b_objectType = (type == OracleDbType.Array || type == OracleDbType.Object || type == OracleDbType.Ref || type == OracleDbType.Table);

			// Array length is editable except for object types (Array, Object, Ref, Table), Long
			// and LongRaw. When disabled, the box shows 0 and ArrayLength is reset only for
			// non-object types. When enabled and not loading, the typed text is applied; text such
			// as "abc" sets 0 and reruns edLength_Leave to refresh the dependent controls.
			edLength.Enabled = !ReadOnly && (!b_objectType &&
				type != OracleDbType.Long && type != OracleDbType.LongRaw);

			lbLength.Enabled = edLength.Enabled;

			if (!edLength.Enabled)
			{
				edLength.Text = "0";
				if (!b_objectType)
					CurrentParameter.ArrayLength = 0;
			}
			else
			{
				if (!loadingParam)
				{
					try
					{
						CurrentParameter.ArrayLength = Convert.ToInt32(edLength.Text);
					}
					catch
					{
						CurrentParameter.ArrayLength = 0;
						edLength.Text = "0";
						edLength_Leave(null, null);
					}
				}
			}

			// Blob, BFile, LongRaw, Raw and Cursor values can't be typed. The value button is also
			// off for Object but stays on for Array and Table, which open the grid editor. The
			// text box is off for object types and for any array-bound parameter.
			bool noEditableValue = type == OracleDbType.BFile || type == OracleDbType.Blob || type == OracleDbType.LongRaw || type == OracleDbType.Raw || type == OracleDbType.Cursor;
			btValue.Enabled = !ReadOnly && !(type == OracleDbType.Object | noEditableValue);

			bool b_enabled = !ReadOnly && (type == OracleDbType.Object || type == OracleDbType.Array || type == OracleDbType.Table);
			cbAllTypes.Enabled = cbObjectTypeName.Enabled = b_enabled;
			lbObjectTypeName.Enabled = b_enabled;
			if (b_enabled)
			{
				if (!loadingParam)
					CurrentParameter.ObjectTypeName = cbObjectTypeName.Text;
			}
			else
				CurrentParameter.ObjectTypeName = "";

			edValue.Enabled = !ReadOnly && !(b_objectType | noEditableValue) && CurrentParameter.ArrayLength == 0;
			lbValue.Enabled = edValue.Enabled;
			cbNull.Enabled = edValue.Enabled || btValue.Enabled;

			// A Cursor parameter is forced to Output and its direction locked. The web environment
			// check at the end re-enables direction for every type, because it runs last.
			if (type == OracleDbType.Cursor)
				cbDirection.SelectedIndex = cbDirection.Items.IndexOf(ParameterDirection.Output);

			cbDirection.Enabled = !ReadOnly && !(type == OracleDbType.Cursor);
			lbDirection.Enabled = cbDirection.Enabled;

			// Size is editable only for the character types and Raw.
			lbSize.Enabled =
				!ReadOnly && (type == OracleDbType.Char || type == OracleDbType.VarChar ||
				type == OracleDbType.NChar || type == OracleDbType.NVarChar ||
				type == OracleDbType.Raw);
			edSize.Enabled = lbSize.Enabled;

      if (this.webEnvironment)
      {
        cbDirection.Enabled = lbDirection.Enabled = true;
      }
		}

    protected override Form CreateParamValueEditor()
    {
      OracleDbType type = CurrentParameter.OracleDbType;

      if (CurrentParameter.ArrayLength > 0 || type == OracleDbType.Array || type == OracleDbType.Table)
        return new OracleParameterValueEditorForm(this);

      return base.CreateParamValueEditor();
    }

    /// <summary>
    /// Shows an array-bound value as its elements joined by "; ", using "(null)" for null elements
    /// and keeping a trailing separator. For example, ArrayLength 2 holding 1 and null gives "1;
    /// (null); ". A null Value or ArrayLength 0 uses the base display.
    /// </summary>
    protected override void DisplayValue(IDbDataParameter parameter)
    {
      OracleParameter p = (OracleParameter)parameter;

      if (p.Value == null || p.ArrayLength <= 0)
      {
        base.DisplayValue(parameter);
        return;
      }

      System.Text.StringBuilder sb = new System.Text.StringBuilder(256);
      for (int i = 0; i < p.ArrayLength; i++)
      {
        object obj = p[i];
        if (Utils.IsNull(obj))
          sb.Append("(null)");
        else
          sb.Append(obj.ToString());
        sb.Append("; ");
      }
      edValue.Text = sb.ToString();
    }

		#endregion Abstract members implementation

		#region Event handlers

		/// <summary>
		/// Commits the typed array length: blank or unparsable text becomes 0, and a length the
		/// parameter rejects is reported and replaced by 0. It then reruns the type rules, since
		/// ArrayLength decides whether edValue is usable, and refreshes the value text and the null
		/// box.
		/// </summary>
		private void edLength_Leave(object sender, System.EventArgs e)
		{
			if (loadingParam)
				return;

			int len = 0;
			try
			{
				if (edLength.Text != "")
					len = Convert.ToInt32(edLength.Text);
			}
			catch {}

			if (len == 0)
				edLength.Text = "0";

			try
			{
				CurrentParameter.ArrayLength = len;
			}
			catch (Exception exp) 
			{
				MessageBox.Show(exp.Message, "dotConnect for Oracle");
				CurrentParameter.ArrayLength = 0;
			}

			ParameterDbTypeChanged(CurrentParameter.OracleDbType);
			DisplayValue(CurrentParameter);
			cbNull.Checked = Utils.IsNull(CurrentParameter.Value);
		}

		private void edLength_TextChanged(object sender, System.EventArgs e)
		{
			if (loadingParam)
				return;

			Modified = true;
		}

		#endregion Event handlers

		private void InitializeComponent()
    {
      this.lbLength = new System.Windows.Forms.Label();
      this.edLength = new System.Windows.Forms.TextBox();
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
      this.lbLength,
      this.lbObjectTypeName,
      this.cbObjectTypeName,
      this.cbAllTypes,
      this.edLength});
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
      this.edSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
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
      // lbLength
      // 
      this.lbLength.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.lbLength.AutoSize = true;
      this.lbLength.Location = new System.Drawing.Point(152, 115);
      this.lbLength.Name = "lbLength";
      this.lbLength.Size = new System.Drawing.Size(69, 14);
      this.lbLength.TabIndex = 11;
      this.lbLength.Text = "Array Length";
      // 
      // edLength
      // 
      this.edLength.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.edLength.Location = new System.Drawing.Point(152, 132);
      this.edLength.Name = "edLength";
      this.edLength.Size = new System.Drawing.Size(110, 21);
      this.edLength.TabIndex = 12;
      this.edLength.Text = "";
      this.edLength.TextChanged += new System.EventHandler(this.edLength_TextChanged);
      this.edLength.Leave += new System.EventHandler(this.edLength_Leave);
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
      this.cbAllTypes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.cbAllTypes.Location = new System.Drawing.Point(152, 215);
      this.cbAllTypes.Name = "cbAllTypes";
      this.cbAllTypes.TabIndex = 21;
      this.cbAllTypes.Text = "All Types";
      this.cbAllTypes.CheckedChanged += new System.EventHandler(this.cbAllTypes_CheckedChanged);
      // 
      // cbObjectTypeName
      // 
      this.cbObjectTypeName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.cbObjectTypeName.Location = new System.Drawing.Point(8, 216);
      this.cbObjectTypeName.Name = "cbObjectTypeName";
      this.cbObjectTypeName.Size = new System.Drawing.Size(136, 21);
      this.cbObjectTypeName.TabIndex = 20;
      this.cbObjectTypeName.DropDown += new System.EventHandler(this.cbObjectOwner_DropDown);
      this.cbObjectTypeName.TextChanged += new System.EventHandler(this.cbObjectOwner_TextChanged);
      this.cbObjectTypeName.SelectedIndexChanged += new System.EventHandler(this.cbObjectOwner_SelectedIndexChanged);
      this.cbObjectTypeName.Leave += new System.EventHandler(this.cbObjectOwner_Leave);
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

		/// <summary>
		/// Clearing the items makes the next drop-down query again with the new filter.
		/// </summary>
		private void cbAllTypes_CheckedChanged(object sender, EventArgs e)
		{
			cbObjectTypeName.Items.Clear();
		}

		/// <summary>
		/// Loads names on the first opening of an empty list, opening the connection if needed. All
		/// owners are listed when All Types is checked or UserId is null; otherwise only types
		/// owned by the uppercased user id are listed. Each item is OWNER.TYPE, with each part
		/// quoted if needed. Any failure, including connecting, is swallowed and sets
		/// typeListFailed.
		/// </summary>
		private void cbObjectOwner_DropDown(object sender, EventArgs e)
		{
			if (typeListFailed || cbObjectTypeName.Items.Count > 0)
				return;

			try
			{
				if (Command.Connection != null)
				{
					if (Command.Connection.State != ConnectionState.Open)
						Command.Connection.Open();
					bool b_all = cbAllTypes.Checked || ((OracleConnection)Command.Connection).UserId == null;

					string sql;
					if (b_all)
						sql = "select owner, type_name from sys.all_types where owner IS NOT NULL order by 1";
					else
						sql = "select owner, type_name from sys.all_types where owner = :usr order by 1";
					OracleCommand cmd 	= new OracleCommand(sql, 
						(OracleConnection)Command.Connection);
	
					if (!b_all)
						cmd.Parameters.Add("usr", ((OracleConnection)Command.Connection).UserId.ToUpper(CultureInfo.InvariantCulture));
					try
					{
						OracleDataReader dr = cmd.ExecuteReader();
						try
						{
							while(dr.Read())
							{
								cbObjectTypeName.Items.Add(OracleUtils.QuoteIfNeed((string)dr[0]) + "." + 
									OracleUtils.QuoteIfNeed((string)dr[1]));
							}
						}
						finally
						{
							dr.Close();
						}
					}
					finally
					{
						cmd.Dispose();
					}
				}
			}
			catch 
			{ 
				typeListFailed = true; 
			}
		}

		/// <summary>
		/// Leave, TextChanged and SelectedIndexChanged each copy the text into ObjectTypeName when
		/// the box is enabled and not loading; the last two also mark the frame modified.
		/// </summary>
		private void cbObjectOwner_Leave(object sender, System.EventArgs e)
		{
			if (loadingParam)
				return;
			if (cbObjectTypeName.Enabled)
				CurrentParameter.ObjectTypeName = cbObjectTypeName.Text;
		}

		private void cbObjectOwner_TextChanged(object sender, System.EventArgs e)
		{
			if (loadingParam)
				return;
			if (cbObjectTypeName.Enabled)
				CurrentParameter.ObjectTypeName = cbObjectTypeName.Text;

			Modified = true;
		}

		private void cbObjectOwner_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (loadingParam)
				return;

			if (cbObjectTypeName.Enabled)
				CurrentParameter.ObjectTypeName = cbObjectTypeName.Text;

			Modified = true;
		}
	  
    public override void InitializeForWebEnvironment()
    {
      // The flag is set before the base web setup runs, so any callback into GetDbTypeValues or
      // ParameterDbTypeChanged made during it already sees the web settings.
      this.webEnvironment = true;
      base.InitializeForWebEnvironment();
    }

  }
}
