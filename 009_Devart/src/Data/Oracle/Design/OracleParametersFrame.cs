/*
 * Oracle-specific parameter editor panel built on the shared ParametersFrame. It adds an
 * array-length box, an object-type-name combo and an All Types filter. The inherited loadingParam
 * flag is set while controls are filled from a parameter, so change handlers do not write back or
 * mark the frame modified. ParameterDbTypeChanged is the central place that enables controls for
 * the chosen OracleDbType and pushes ArrayLength and ObjectTypeName into the selected parameter.
 * edLength_Leave routes back through it. The object type list is queried lazily on the first
 * drop-down and cached until All Types is toggled.
 */
namespace Devart.Data.Oracle.Design
{
  using System;
  using System.Collections;
  using System.Data;
  using System.Data.SqlTypes;
  using System.Drawing;
  using System.Windows.Forms;
  using System.Text;
  using System.Globalization;
  using Devart.Data.Oracle;
  using Devart.Common;
  using Devart.Common.Design;

  internal class OracleParametersFrame : ParametersFrame
  {
    private System.Windows.Forms.Label lbLength;
    private System.Windows.Forms.TextBox edLength;
    private System.Windows.Forms.CheckBox cbAllTypes;
    private System.Windows.Forms.ComboBox cbObjectTypeName;
    private System.Windows.Forms.Label lbObjectTypeName;

    /// <summary>
    /// Set after any failure loading object types, so later drop-downs stop retrying for the
    /// frame's lifetime. Toggling All Types does not reset it.
    /// </summary>
    private bool typesLoadFailed = false;
    /// <summary>
    /// Set by PrepareForWeb. It limits the type list to a fixed subset and keeps the direction
    /// controls enabled.
    /// </summary>
    private bool isWebEnvironment = false;
    private System.ComponentModel.IContainer components = null;

    // Constructor
    public OracleParametersFrame() : base()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      lbSize.TabIndex = 15;
      cbIsNullMapping.TabIndex = 9;
      lbParameterName.SendToBack();
    }

    protected override void Dispose2(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Typed view of the base selection; the cast assumes the frame only ever holds OracleParameter
    /// instances.
    /// </summary>
    public OracleParameter SelectedOracleParameter
    {
      get { return (OracleParameter)base.SelectedParameter; }
    }

    public override void ResetControls()
    {
      if (Command.Parameters.Count == 0)
        edLength.Text = "";

      // Clearing the combo under loadingParam keeps cbObjectTypeName_TextChanged from writing an
      // empty type name or setting Modified.
      loadingParam = true;
      try
      {
        cbObjectTypeName.Text = "";
      }
      finally
      {
        loadingParam = false;
      }

      FillControls();
    }

    protected override void EnableFrameControls(bool enable)
    {
      if (ReadOnly)
        enable = false;

      lbLength.Enabled = enable;
      edLength.Enabled = enable;

      // The object-type controls start disabled here. OnParameterSelected and
      // ParameterDbTypeChanged enable them only for Object, Array and Table types.
      lbObjectTypeName.Enabled = false;
      cbObjectTypeName.Enabled = false;

      cbAllTypes.Enabled = false;

      base.EnableControls(enable);
    }

    protected override void OnParameterSelected(int index)
    {
      base.SelectedParameterChanged(index);

      loadingParam = true;
      try
      {
        edLength.Text = ((OracleParameter)this[index]).ArrayLength.ToString();

        // A parameter with a nonzero ArrayLength holds multiple values, so the single-value text
        // box stays disabled; CreateValueEditor opens the array editor instead.
        edValue.Enabled = !ReadOnly && edValue.Enabled && ((OracleParameter)this[index]).ArrayLength == 0;

        OracleDbType oracleDbType = ((OracleParameter)this[index]).OracleDbType;
        switch (oracleDbType)
        {
          case OracleDbType.Object:
          case OracleDbType.Array:
          case OracleDbType.Table:
            cbObjectTypeName.Text = ((OracleParameter)this[index]).ObjectTypeName;
            cbObjectTypeName.Enabled = !ReadOnly;

            cbAllTypes.Enabled = !ReadOnly;
            break;
          default:
            cbObjectTypeName.Text = "";
            cbObjectTypeName.Enabled = false;

            cbAllTypes.Enabled = false;
            break;
        }
      }
      finally
      {
        loadingParam = false;
      }
    }

    /// <summary>
    /// The web subset is a fixed list of 13 types; otherwise every OracleDbType value is offered.
    /// </summary>
    protected override System.Array GetDbTypeValues()
    {
      if (isWebEnvironment)
      {
        return new ArrayList{OracleDbType.Boolean,
                             OracleDbType.Char,
                             OracleDbType.Cursor,
                             OracleDbType.Date,
                             OracleDbType.Double,
                             OracleDbType.Float,
                             OracleDbType.Integer,
                             OracleDbType.Long,
                             OracleDbType.NChar,
                             OracleDbType.NVarChar,
                             OracleDbType.Number,
                             OracleDbType.RowId,
                             OracleDbType.VarChar}.ToArray(typeof(OracleDbType));
      }

      return Enum.GetValues(typeof(OracleDbType));
    }

    protected override Enum GetParameterDbType(int i)
    {
      return (Enum)((OracleCommand)Command).Parameters[i].OracleDbType;
    }

    protected override void SetParameterDbType(int i, Enum value)
    {
      ((OracleCommand)Command).Parameters[i].OracleDbType = (OracleDbType)value;
    }

    protected override void ParameterDbTypeChanged(Enum enumDbType)
    {
      OracleDbType oracleDbType = (OracleDbType)enumDbType;
      // isObject also covers Ref, which disables array length and the value box but not the
      // object-type name.
      bool isObject = (oracleDbType == OracleDbType.Array) || (oracleDbType == OracleDbType.Object) || (oracleDbType == OracleDbType.Ref) || (oracleDbType == OracleDbType.Table);

      // Array Length
      this.edLength.Enabled = !ReadOnly &&
                       (!isObject &&
                        oracleDbType != OracleDbType.Long &&
                        oracleDbType != OracleDbType.LongRaw);

      this.lbLength.Enabled = this.edLength.Enabled;
      // Object types keep their existing ArrayLength even though the box shows "0"; only scalar
      // types are reset.
      if (!this.edLength.Enabled)
      {
        this.edLength.Text = "0";

        if (!isObject)
          SelectedOracleParameter.ArrayLength = 0;
      }
      else
      {
        if (!loadingParam)
        {
          try
          {
            SelectedOracleParameter.ArrayLength = Convert.ToInt32(this.edLength.Text);
          }
          catch
          {
            // An unparsable length is reset to 0, and edLength_Leave then re-runs this method. On
            // that pass, "0" parses cleanly, so the recursion stops after one level.
            SelectedOracleParameter.ArrayLength = 0;
            this.edLength.Text = "0";

            edLength_Leave(null, null);
          }
        }
      }

      // Value
      bool isLongData = (oracleDbType == OracleDbType.BFile) ||
                        (oracleDbType == OracleDbType.Blob) ||
                        (oracleDbType == OracleDbType.LongRaw) ||
                        (oracleDbType == OracleDbType.Raw) ||
                        (oracleDbType == OracleDbType.Cursor);

      this.btValue.Enabled = !ReadOnly &&
                             !(oracleDbType == OracleDbType.Object ||
                               isLongData);


      // One expression enables the combo, the All Types box and the label. The label's state then
      // decides whether the combo text is written back or the type name is cleared.
      this.cbObjectTypeName.Enabled = cbAllTypes.Enabled = lbObjectTypeName.Enabled =
        !ReadOnly &&
        (oracleDbType == OracleDbType.Object ||
         oracleDbType == OracleDbType.Array ||
         oracleDbType == OracleDbType.Table);

      if (lbObjectTypeName.Enabled)
      {
        if (!loadingParam)
          SelectedOracleParameter.ObjectTypeName = this.cbObjectTypeName.Text;
      }
      else
        SelectedOracleParameter.ObjectTypeName = "";

      this.edValue.Enabled = !ReadOnly &&
                             (!isObject && !isLongData) &&
                             (SelectedOracleParameter.ArrayLength == 0);

      this.lbValue.Enabled = edValue.Enabled;

      this.cbNull.Enabled = edValue.Enabled || btValue.Enabled;

      // Direction
      if (oracleDbType == OracleDbType.Cursor)
        this.cbDirection.SelectedIndex = this.cbDirection.Items.IndexOf(ParameterDirection.Output);
      this.cbDirection.Enabled = !ReadOnly && !(oracleDbType == OracleDbType.Cursor);
      this.lbDirection.Enabled = cbDirection.Enabled;

      // Size
      this.lbSize.Enabled = (!ReadOnly && (oracleDbType == OracleDbType.Char ||
                                          oracleDbType == OracleDbType.VarChar ||
                                          oracleDbType == OracleDbType.NChar ||
                                          oracleDbType == OracleDbType.NVarChar ||
                                          oracleDbType == OracleDbType.Raw));
      edSize.Enabled = lbSize.Enabled;

      if (isWebEnvironment)
      {
        // In web mode the direction controls are re-enabled even for Cursor and in read-only mode.
        this.cbDirection.Enabled = lbDirection.Enabled = true;
      }
    }

    protected override Form CreateValueEditor()
    {
      OracleDbType oracleDbType = SelectedOracleParameter.OracleDbType;
      // Array-bound parameters and Array or Table types get the Oracle multi-value editor; other
      // parameters use the base editor.
      if ((SelectedOracleParameter.ArrayLength > 0) ||
          (oracleDbType == OracleDbType.Array) ||
          (oracleDbType == OracleDbType.Table))
      {
        return new OracleValueEditorForm(this);
      }
      else
      {
        return base.CreateParamValueEditor();
      }
    }

    protected override void DisplayValue(IDbDataParameter param)
    {
      OracleParameter oracleParam = (OracleParameter)param;

      // Array-bound values are shown inline, each element followed by "; ". For example,
      // ArrayLength 3 holding 1, null and 3 displays "1; (null); 3; ".
      if ((oracleParam.Value != null) && (oracleParam.ArrayLength > 0))
      {
        StringBuilder builder = new StringBuilder(256);

        for (int i = 0; i < oracleParam.ArrayLength; i++)
        {
          object value = oracleParam[i];
          if (Utils.IsNull(value))
            builder.Append("(null)");
          else
            builder.Append(value.ToString());

          builder.Append("; ");
        }

        edValue.Text = builder.ToString();
      }
      else
      {
        base.DisplayValue(param);
      }
    }

    /// <summary>
    /// Creates the five Oracle-only controls, shifts the inherited controls to make room, and wires
    /// the length and object-type handlers.
    /// </summary>
    private void InitializeComponent()
    {
      this.lbLength = new System.Windows.Forms.Label();
      this.edLength = new System.Windows.Forms.TextBox();
      this.lbObjectTypeName = new System.Windows.Forms.Label();
      this.cbAllTypes = new System.Windows.Forms.CheckBox();
      this.cbObjectTypeName = new System.Windows.Forms.ComboBox();
      panel1.SuspendLayout();
      SuspendLayout();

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
          this.edLength
          });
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
      this.cbObjectTypeName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.cbObjectTypeName.Location = new System.Drawing.Point(8, 216);
      this.cbObjectTypeName.Name = "cbObjectTypeName";
      this.cbObjectTypeName.Size = new System.Drawing.Size(136, 21);
      this.cbObjectTypeName.TabIndex = 20;
      this.cbObjectTypeName.DropDown += new System.EventHandler(this.cbObjectTypeName_DropDown);
      this.cbObjectTypeName.TextChanged += new System.EventHandler(this.cbObjectTypeName_TextChanged);
      this.cbObjectTypeName.SelectedIndexChanged += new System.EventHandler(this.cbObjectTypeName_TextChanged);
      this.cbObjectTypeName.Leave += new System.EventHandler(this.cbObjectTypeName_Leave);

      //
      // OracleParametersFrame
      //
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
          this.btRemove,
          this.btAdd,
          this.lbParameterName,
          this.lvParamName,
          panel1
         });
      this.Name = "OracleParametersFrame";
      this.Size = new System.Drawing.Size(481, 273);
      panel1.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    private void edLength_Leave(object sender, EventArgs e)
    {
      if (loadingParam)
        return;

      // Empty or unparsable text becomes length 0 and the box is reset to "0".
      int Len = 0;
      try
      {
        if (edLength.Text != "")
          Len = Convert.ToInt32(edLength.Text);
      }
      catch
      {
      }

      if (Len == 0)
      {
        edLength.Text = "0";
      }

      try
      {
        SelectedOracleParameter.ArrayLength = Len;
      }
      catch (Exception exc)
      {
        // If the ArrayLength setter throws, its message is shown and the length falls back to 0.
        MessageBox.Show(exc.Message, "dotConnect for Oracle");

        SelectedOracleParameter.ArrayLength = 0;
      }

      // Re-evaluates control states, since a nonzero length disables the single value box, then
      // refreshes the shown value and the null flag.
      ParameterDbTypeChanged(SelectedOracleParameter.OracleDbType);
      DisplayValue(SelectedOracleParameter);
      cbNull.Checked = Utils.IsNull(SelectedOracleParameter.Value);
    }

    private void edLength_TextChanged(object sender, System.EventArgs e)
    {
      if (loadingParam)
        return;

      // Only marks the frame modified; the length is parsed and stored on Leave.
      Modified = true;
    }

    private void cbAllTypes_CheckedChanged(object sender, EventArgs e)
    {
      // Clearing the cache makes the next drop-down query again with the new owner filter.
      cbObjectTypeName.Items.Clear();
    }

    private void cbObjectTypeName_DropDown(object sender, EventArgs e)
    {
      if (typesLoadFailed || cbObjectTypeName.Items.Count > 0)
        return;

      try
      {
        if (Command.Connection != null)
        {
          if (Command.Connection.State != ConnectionState.Open)
            Command.Connection.Open();

          // All owners are used when the box is checked or when the connection has no UserId,
          // because the :usr filter needs that id upper-cased.
          bool allTypes = cbAllTypes.Checked || ((OracleConnection)Command.Connection).UserId == null;

          string sql;
          if (allTypes)
            sql = "select owner, type_name from sys.all_types where owner IS NOT NULL order by 1";
          else
            sql = "select owner, type_name from sys.all_types where owner = :usr order by 1";

          OracleCommand cmd = new OracleCommand(sql, (OracleConnection)Command.Connection);
          if (!allTypes)
            cmd.Parameters.Add("usr", ((OracleConnection)Command.Connection).UserId.ToUpper(CultureInfo.InvariantCulture));

          try
          {
            OracleDataReader r = cmd.ExecuteReader();
            try
            {
              while (r.Read())
                cbObjectTypeName.Items.Add(OracleUtils.QuoteIfNeed((string)r[0]) + "." + OracleUtils.QuoteIfNeed((string)r[1]));
            }
            finally
            {
              r.Close();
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
        // Any error, including failing to open the connection, leaves the list as loaded so far
        // and blocks further attempts.
        typesLoadFailed = true;
      }
    }

    private void cbObjectTypeName_Leave(object sender, System.EventArgs e)
    {
      if (loadingParam)
        return;

      if (cbObjectTypeName.Enabled)
      {
        SelectedOracleParameter.ObjectTypeName = cbObjectTypeName.Text;
      }
    }

    /// <summary>
    /// Also handles SelectedIndexChanged, so picking from the list and typing both update the
    /// parameter.
    /// </summary>
    private void cbObjectTypeName_TextChanged(object sender, System.EventArgs e)
    {
      if (loadingParam)
        return;

      if (cbObjectTypeName.Enabled)
      {
        SelectedOracleParameter.ObjectTypeName = cbObjectTypeName.Text;
      }

      Modified = true;
    }

    public override void PrepareForWeb()
    {
      // The flag is set before base initialization so that later GetDbTypeValues and
      // ParameterDbTypeChanged calls see web mode.
      isWebEnvironment = true;

      base.InitializeForWebEnvironment();
    }

  }
}
