/*
 * Lets a user edit an SSIS lookup component's metadata: the connection manager, the lookup object,
 * pairs of input and reference columns for the referential constraint, and which object columns
 * become outputs. The constructor copies the saved input and output column properties into two
 * lists. When the form is shown, LoadEditor restores the connection and object, loads the object's
 * schema columns and rebuilds the grid from those lists. Picking a different connection only sets
 * a flag, so the object list is reloaded on the next drop-down. OK validates the choices, then
 * rebuilds the input and output column collections through the component wrapper, between
 * AcquireConnections and ReleaseConnections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Design;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.Common.Design
{
	/// <summary>
	/// The designer-built controls live in InitializeComponent. All other state is the component
	/// metadata plus the data sources below, which are filled in the constructor and the Shown
	/// handler.
	/// </summary>
	internal class LookupEditorForm : Form
	{
		private IContainer components;

    private Label lbConnection;
    private ComboBox cbConnection;
    private Panel pnMainF;
    private Panel pnMain;
    private CheckedListBox clbLookup;
    private Label lbLookup;
    protected DataGridView constraintGrid;
    private Label lbConstraint;
    private Label lbObject;
    private ComboBox cbObjects;
    private Panel pnBottom;
    private Button btOk;
    private Button btCancel;
    private DataGridViewComboBoxColumn InputColumns;
    private DataGridViewComboBoxColumn ReferenceColumns;

    private IDTSComponentMetaData100 metadata;
    private IServiceProvider serviceProvider;
    private Connections connections;

    /// <summary>
    /// Snapshot of the saved input columns and their ReferenceColumn values, taken before any UI
    /// edits. LoadEditor uses it to refill the constraint grid.
    /// </summary>
    private List<ColumnMapping> constraintReferenceColumnsDataSource;
    /// <summary>
    /// Snapshot of the saved output columns. LoadSelectedObjectColumns uses it to re-check the
    /// object columns that are already outputs and to keep their output names.
    /// </summary>
    private List<OutputColumnItem> lookupColumnsDataSource;

    /// <summary>
    /// Starts true, so the first drop-down of the object combo queries the database. It is set
    /// again whenever a real connection is picked.
    /// </summary>
    private bool isConnChanged = true;

    /// <summary>
    /// The object name whose columns are currently loaded. btOk_Click compares it with the combo
    /// text to catch a name that was typed but never loaded.
    /// </summary>
    private string loadedObjectName;

    private SsisComponentBase data;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
      this.cbConnection = new System.Windows.Forms.ComboBox();
      this.lbConnection = new System.Windows.Forms.Label();
      this.pnMainF = new System.Windows.Forms.Panel();
      this.pnMain = new System.Windows.Forms.Panel();
      this.clbLookup = new System.Windows.Forms.CheckedListBox();
      this.lbLookup = new System.Windows.Forms.Label();
      this.constraintGrid = new System.Windows.Forms.DataGridView();
      this.lbConstraint = new System.Windows.Forms.Label();
      this.cbObjects = new System.Windows.Forms.ComboBox();
      this.lbObject = new System.Windows.Forms.Label();
      this.pnBottom = new System.Windows.Forms.Panel();
      this.btOk = new System.Windows.Forms.Button();
      this.btCancel = new System.Windows.Forms.Button();
      this.InputColumns = new System.Windows.Forms.DataGridViewComboBoxColumn();
      this.ReferenceColumns = new System.Windows.Forms.DataGridViewComboBoxColumn();
      this.pnMainF.SuspendLayout();
      this.pnMain.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.constraintGrid)).BeginInit();
      this.pnBottom.SuspendLayout();
      this.SuspendLayout();
      // 
      // cbConnection
      // 
      this.cbConnection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.cbConnection.BackColor = System.Drawing.SystemColors.Window;
      this.cbConnection.DropDownHeight = 50;
      this.cbConnection.FormattingEnabled = true;
      this.cbConnection.IntegralHeight = false;
      this.cbConnection.Location = new System.Drawing.Point(124, 27);
      this.cbConnection.Name = "cbConnection";
      this.cbConnection.Size = new System.Drawing.Size(376, 21);
      this.cbConnection.TabIndex = 2;
      this.cbConnection.DropDown += new System.EventHandler(this.cbConnection_DropDown);
      this.cbConnection.SelectedIndexChanged += new System.EventHandler(this.cbConnection_SelectedIndexChanged);
      // 
      // lbConnection
      // 
      this.lbConnection.AutoSize = true;
      this.lbConnection.Location = new System.Drawing.Point(13, 30);
      this.lbConnection.Name = "lbConnection";
      this.lbConnection.Size = new System.Drawing.Size(64, 13);
      this.lbConnection.TabIndex = 1;
      this.lbConnection.Text = "&Connection:";
      // 
      // pnMainF
      // 
      this.pnMainF.Controls.Add(this.pnMain);
      this.pnMainF.Controls.Add(this.pnBottom);
      this.pnMainF.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnMainF.Location = new System.Drawing.Point(0, 0);
      this.pnMainF.Name = "pnMainF";
      this.pnMainF.Size = new System.Drawing.Size(523, 551);
      this.pnMainF.TabIndex = 1;
      // 
      // pnMain
      // 
      this.pnMain.Controls.Add(this.clbLookup);
      this.pnMain.Controls.Add(this.lbLookup);
      this.pnMain.Controls.Add(this.constraintGrid);
      this.pnMain.Controls.Add(this.lbConstraint);
      this.pnMain.Controls.Add(this.cbConnection);
      this.pnMain.Controls.Add(this.lbConnection);
      this.pnMain.Controls.Add(this.cbObjects);
      this.pnMain.Controls.Add(this.lbObject);
      this.pnMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnMain.Location = new System.Drawing.Point(0, 0);
      this.pnMain.Name = "pnMain";
      this.pnMain.Size = new System.Drawing.Size(523, 501);
      this.pnMain.TabIndex = 1;
      // 
      // clbLookup
      // 
      this.clbLookup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.clbLookup.CheckOnClick = true;
      this.clbLookup.FormattingEnabled = true;
      this.clbLookup.Location = new System.Drawing.Point(124, 109);
      this.clbLookup.Name = "clbLookup";
      this.clbLookup.Size = new System.Drawing.Size(376, 199);
      this.clbLookup.TabIndex = 6;
      // 
      // lbLookup
      // 
      this.lbLookup.AutoSize = true;
      this.lbLookup.Location = new System.Drawing.Point(13, 113);
      this.lbLookup.Name = "lbLookup";
      this.lbLookup.Size = new System.Drawing.Size(89, 13);
      this.lbLookup.TabIndex = 5;
      this.lbLookup.Text = "&Lookup Columns:";
      // 
      // constraintGrid
      // 
      this.constraintGrid.AllowUserToResizeRows = false;
      this.constraintGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.constraintGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
      this.constraintGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.constraintGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.InputColumns,
            this.ReferenceColumns});
      this.constraintGrid.Location = new System.Drawing.Point(13, 341);
      this.constraintGrid.MultiSelect = false;
      this.constraintGrid.Name = "dgViewConstraint";
      this.constraintGrid.RowHeadersVisible = false;
      this.constraintGrid.Size = new System.Drawing.Size(498, 160);
      this.constraintGrid.TabIndex = 8;
      this.constraintGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgViewConstraint_CellValueChanged);
      this.constraintGrid.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dgViewConstraint_EditingControlShowing);
      this.constraintGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgViewConstraint_KeyDown);
      // 
      // lbConstraint
      // 
      this.lbConstraint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.lbConstraint.AutoSize = true;
      this.lbConstraint.Location = new System.Drawing.Point(13, 322);
      this.lbConstraint.Name = "lbConstraint";
      this.lbConstraint.Size = new System.Drawing.Size(111, 13);
      this.lbConstraint.TabIndex = 7;
      this.lbConstraint.Text = "&Referential Constraint:";
      // 
      // cbObjects
      // 
      this.cbObjects.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.cbObjects.BackColor = System.Drawing.SystemColors.Window;
      this.cbObjects.Location = new System.Drawing.Point(124, 69);
      this.cbObjects.Name = "cbObjects";
      this.cbObjects.Size = new System.Drawing.Size(376, 21);
      this.cbObjects.TabIndex = 4;
      this.cbObjects.DropDown += new System.EventHandler(this.cbObjects_DropDown);
      this.cbObjects.SelectedIndexChanged += new System.EventHandler(this.cbObjects_SelectedIndexChanged);
      // 
      // lbObject
      // 
      this.lbObject.AutoSize = true;
      this.lbObject.Location = new System.Drawing.Point(13, 72);
      this.lbObject.Name = "lbObject";
      this.lbObject.Size = new System.Drawing.Size(80, 13);
      this.lbObject.TabIndex = 3;
      this.lbObject.Text = "Lookup &Object:";
      // 
      // pnBottom
      // 
      this.pnBottom.Controls.Add(this.btOk);
      this.pnBottom.Controls.Add(this.btCancel);
      this.pnBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.pnBottom.Location = new System.Drawing.Point(0, 501);
      this.pnBottom.Name = "pnBottom";
      this.pnBottom.Size = new System.Drawing.Size(523, 50);
      this.pnBottom.TabIndex = 2;
      // 
      // btOk
      // 
      this.btOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btOk.Location = new System.Drawing.Point(355, 15);
      this.btOk.Name = "btOk";
      this.btOk.Size = new System.Drawing.Size(75, 23);
      this.btOk.TabIndex = 9;
      this.btOk.Text = "OK";
      this.btOk.UseVisualStyleBackColor = true;
      this.btOk.Click += new System.EventHandler(this.btOk_Click);
      // 
      // btCancel
      // 
      this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.Location = new System.Drawing.Point(440, 15);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size(75, 23);
      this.btCancel.TabIndex = 10;
      this.btCancel.Text = "Cancel";
      this.btCancel.UseVisualStyleBackColor = true;
      // 
      // InputColumns
      // 
      this.InputColumns.DisplayStyleForCurrentCellOnly = true;
      this.InputColumns.HeaderText = "Input Columns";
      this.InputColumns.Name = "InputColumns";
      // 
      // ReferenceColumns
      // 
      this.ReferenceColumns.DisplayStyleForCurrentCellOnly = true;
      this.ReferenceColumns.HeaderText = "Reference Columns";
      this.ReferenceColumns.Name = "ReferenceColumns";
      // 
      // LookupEditorForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btCancel;
      this.ClientSize = new System.Drawing.Size(523, 551);
      this.Controls.Add(this.pnMainF);
      this.MinimumSize = new System.Drawing.Size(530, 580);
      this.Name = "LookupEditor";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Devart Source Editor";
      this.Shown += new System.EventHandler(this.LookupEditor_Shown);
      this.pnMainF.ResumeLayout(false);
      this.pnMain.ResumeLayout(false);
      this.pnMain.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.constraintGrid)).EndInit();
      this.pnBottom.ResumeLayout(false);
      this.ResumeLayout(false);

		}

    public LookupEditorForm(IServiceProvider serviceProvider, IDTSComponentMetaData100 metadata, Connections connections)
		{
			this.serviceProvider = serviceProvider;
			this.metadata = metadata;
			this.connections = connections;

			this.InitializeComponent();

			// Reads only the metadata, so it must run after the metadata field is assigned. It
			// does not need the helper object created below.
			this.LoadConstraintColumnsObject();

			this.data = SsisHelper.GetDesignObjectHelper(metadata);
			this.Text = "Devart " + this.data.Caption + " Lookup Editor";
			this.Icon = this.data.SmallIcon;
		}

    #region Events

    /// <summary>
    /// Rebuilds the list on every drop-down: the two fixed entries first, then each package
    /// connection manager whose inner object is a CommonConnectionManager and whose creation name
    /// matches this component's category.
    /// </summary>
    private void cbConnection_DropDown(object sender, EventArgs e)
    {
      if (connections == null)
        return;

      ComboBox combo = (ComboBox)sender;

      List<ConnectionItem> items = new List<ConnectionItem>();

      items.Add(ConnectionItem.NotSelected);
      items.Add(ConnectionItem.CreateNewConn);

      ConnectionEnumerator enumerator = connections.GetEnumerator();
      while (enumerator.MoveNext())
      {
        ConnectionManager cm = enumerator.Current;
        CommonConnectionManager innerCm = cm.InnerObject as CommonConnectionManager;
        if (innerCm == null)
          continue;

        if (cm.CreationName == this.data.CategoryName)
          items.Add(new ConnectionItem(cm.Name, cm));
      }

      if (items.Count > 0)
      {
        combo.Items.Clear();
        combo.Items.AddRange(items.ToArray());
      }
    }

    private void cbConnection_SelectedIndexChanged(object sender, EventArgs e)
    {
      ComboBox cb = (ComboBox)sender;
      ConnectionItem item = (ConnectionItem)cb.SelectedItem;

      // The "create new" entry opens the SSIS connection dialog. Selecting the created manager
      // raises this handler again with a real item, which sets isConnChanged.
      if (item.IsCreateNewConn)
      {
        IDtsConnectionService connService = (IDtsConnectionService)serviceProvider.GetService(typeof(IDtsConnectionService));

        ArrayList connections = connService.CreateConnection(this.data.CategoryName);

        if (connections.Count == 1)
        {
          ConnectionManager connection = (ConnectionManager)connections[0];

          int newIndex = cb.Items.Add(new ConnectionItem(connection.Name, connection));

          cb.SelectedIndex = newIndex;
        }
        else
        {
          // If the dialog did not return exactly one manager, the selection falls back to the "not
          // selected" entry, and that entry triggers nothing when the handler runs again.
          cb.SelectedItem = ConnectionItem.NotSelected;
        }
      }
      else if (!item.IsNotSelected)
      {
        this.isConnChanged = true;
      }
    }

    private void LoadConstraintColumnsObject()
    {
      this.constraintReferenceColumnsDataSource = new List<ColumnMapping>();

      // Both snapshots read only the first input and the first output. They cast each property
      // value to string, so a missing property or a non-string value would throw here.
      IDTSInput100 input = this.metadata.InputCollection[0];

      foreach (IDTSInputColumn100 column in input.InputColumnCollection)
      {
        IDTSCustomProperty100 prop = column.CustomPropertyCollection["ReferenceColumn"];
        ColumnMapping col = new ColumnMapping(column.Name, (string)prop.Value);

        this.constraintReferenceColumnsDataSource.Add(col);
      }

      this.lookupColumnsDataSource = new List<OutputColumnItem>();
      {
        IDTSOutput100 output = this.metadata.OutputCollection[0];

        foreach (IDTSOutputColumn100 column in output.OutputColumnCollection)
        {
          IDTSCustomProperty100 prop = column.CustomPropertyCollection["SourceColumn"];
          OutputColumnItem col = new OutputColumnItem(column.Name, (string)prop.Value);

          this.lookupColumnsDataSource.Add(col);
        }
      }
    }

    private void LookupEditor_Shown(object sender, EventArgs e)
    {
      this.LoadEditor();
    }

    /// <summary>
    /// The order matters. LoadSelectedObjectColumns clears the grid, so the saved constraint rows
    /// can only be added after it has run.
    /// </summary>
    private void LoadEditor()
    {
      IDTSRuntimeConnection100 runtimeConn = null;
      try
      {
        // The saved connection is looked up by the helper's Description. Any failure in the lookup
        // is swallowed and treated as "no saved connection".
        runtimeConn = this.metadata.RuntimeConnectionCollection[this.data.Description];
      }
      catch
      {
      }

      if (runtimeConn != null && !string.IsNullOrEmpty(runtimeConn.ConnectionManagerID))
      {
        ConnectionManager cm = null;
        try
        {
          cm = this.connections[runtimeConn.ConnectionManagerID];
        }
        catch
        {
        }
        if (cm != null)
        {
          // At this point the saved manager is the only entry in the combo. The full list is built
          // by cbConnection_DropDown.
          int newIndex = this.cbConnection.Items.Add(new ConnectionItem(cm.Name, cm));
          this.cbConnection.SelectedIndex = newIndex;
        }
      }

      this.cbObjects.Text = (string)this.metadata.CustomPropertyCollection["Lookup Object"].Value;

      this.LoadSelectedObjectColumns();

      this.InputColumns.Items.Clear();
      // The empty first entry lets a constraint cell be cleared, which the Delete key does by
      // setting it to string.Empty.
      this.InputColumns.Items.Add(string.Empty);

      IDTSVirtualInput100 virtualInput = this.metadata.InputCollection[0].GetVirtualInput();
      foreach (IDTSVirtualInputColumn100 virtualInputColumn in virtualInput.VirtualInputColumnCollection)
      {
        InputColumnItem inputColumn = new InputColumnItem(virtualInputColumn.LineageID, virtualInputColumn.NewName, virtualInputColumn.SourceComponent, virtualInputColumn.DataType);

        // IndexOf finds an earlier item with the same display text. Example: columns "ID" from
        // sources A and B. The first is added as "ID". For the second, both items are marked
        // Selected, so they display "A.ID" and "B.ID", and because these differ the second is
        // added. If both come from the same source, the texts still match, so the first is
        // unmarked and the duplicate is skipped.
        int pos = this.InputColumns.Items.IndexOf(inputColumn);
        if (pos == -1)
          this.InputColumns.Items.Add(inputColumn);
        else
        {
          InputColumnItem colFirst = (InputColumnItem)this.InputColumns.Items[pos];
          colFirst.Selected = true;
          inputColumn.Selected = true;

          if (!colFirst.Equals(inputColumn)) // non unique name
            this.InputColumns.Items.Add(inputColumn);
          else
            colFirst.Selected = false;
        }
      }

      foreach (ColumnMapping referenceColumn in this.constraintReferenceColumnsDataSource)
        this.constraintGrid.Rows.Add(referenceColumn.InputColumnName, referenceColumn.ReferenceColumnName);
    }

    /// <summary>
    /// Validation stops at the first problem and shows a message, leaving the form open. Metadata
    /// is changed only after all checks pass.
    /// </summary>
    private void btOk_Click(object sender, EventArgs e)
    {
      CManagedComponentWrapper comp = this.metadata.Instantiate();

      ConnectionItem itemConn = this.cbConnection.SelectedItem as ConnectionItem;
      if (itemConn == null || itemConn.IsNotSelected)
      {
        MessageBox.Show(string.Format("Please select а {0} connection manager.", this.data.Caption), this.Text,
          MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        return;
      }

      if (string.IsNullOrEmpty(this.cbObjects.Text))
      {
        MessageBox.Show("Lookup object is not specified.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        return;
      }

      // A name typed but not yet loaded has no column lists. The columns are loaded now and the
      // save stops, so the user sees the columns and must press OK again.
      if (this.cbObjects.Text != this.loadedObjectName)
      {
        this.LoadSelectedObjectColumns();
        return;
      }

      string errorString;
      if (!this.isReferenceColumnValid(out errorString))
      {
        MessageBox.Show(errorString, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        return;
      }

      // The connection is written to the metadata only after the object and constraint checks, so
      // a check that stops the save leaves the metadata unchanged.
      if (itemConn.Connection != null)
      {
        this.metadata.RuntimeConnectionCollection[0].ConnectionManager =
          DtsConvert.GetExtendedInterface(itemConn.Connection);
        this.metadata.RuntimeConnectionCollection[0].ConnectionManagerID = itemConn.Connection.ID;
      }

      // The wrapper calls below need the connections acquired. ReleaseConnections at the end pairs
      // with this call.
      comp.AcquireConnections(null);

      IDTSCustomProperty100 cpLookupObj = this.metadata.CustomPropertyCollection["Lookup Object"];
      cpLookupObj.Value = this.cbObjects.Text;

      IDTSInput100 input = this.metadata.InputCollection[0];

      IDTSVirtualInput100 virtualInput = input.GetVirtualInput();

      // The input columns are rebuilt from the grid rather than merged. Rows with an empty input
      // cell add nothing.
      input.InputColumnCollection.RemoveAll();

      foreach (DataGridViewRow row in this.constraintGrid.Rows)
      {
        if (row.IsNewRow || string.IsNullOrEmpty((string)row.Cells[0].Value))
          continue;

        string keyInput = (string)row.Cells[0].Value;
        string keyReference = (string)row.Cells[1].Value;

        // InputColumnItem.Equals compares display text, so the cell string, such as "B.ID" for a
        // qualified duplicate, finds its item and, through it, the lineage ID.
        InputColumnItem inputColumn = (InputColumnItem)InputColumns.Items[InputColumns.Items.IndexOf(keyInput)];

        IDTSVirtualInputColumn100 virtualInputColumn100 = virtualInput.VirtualInputColumnCollection.GetVirtualInputColumnByLineageID(inputColumn.LineageId);

        if (virtualInputColumn100 != null)
        {
          // The column is added read-only under the grid's display name, and its ReferenceColumn
          // property records the paired object column.
          IDTSInputColumn100 inputColumn100 = comp.SetUsageType(input.ID, virtualInput, virtualInputColumn100.LineageID, DTSUsageType.UT_READONLY);
          inputColumn100.Name = keyInput;
          comp.SetInputColumnProperty(input.ID, inputColumn100.ID, "ReferenceColumn", keyReference);
        }
      }

      IDTSOutput100 output = this.metadata.OutputCollection[0];

      output.OutputColumnCollection.RemoveAll();

      // Output columns are inserted in the order of the checked list. Each keeps its output name
      // from the item and stores the object column in SourceColumn.
      for (int i = 0; i < this.clbLookup.CheckedItems.Count; i++)
      {
        OutputColumnItem item = (OutputColumnItem)this.clbLookup.CheckedItems[i];

        IDTSOutputColumn100 newOutputCol = comp.InsertOutputColumnAt(this.metadata.OutputCollection[0].ID, i, item.OutputColumnName, "");
        comp.SetOutputColumnProperty(this.metadata.OutputCollection[0].ID, newOutputCol.ID, "SourceColumn", item.sourceColumn);
      }

      comp.ReleaseConnections();

      this.Close();
      this.DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// The object list is queried only once per connection choice, so the database is not hit on
    /// every drop-down.
    /// </summary>
    private void cbObjects_DropDown(object sender, EventArgs e)
    {
      if (this.isConnChanged)
      {
        this.LoadObjectList();
        this.isConnChanged = false;
      }
    }

    private void dgViewConstraint_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Delete)
      {
        if (this.constraintGrid.CurrentCell != null)
          this.constraintGrid.CurrentCell.Value = string.Empty;
      }
    }

    /// <summary>
    /// Header cells (index -1) are ignored. Once a row has both cells empty it is removed, unless
    /// it is the grid's new-row placeholder.
    /// </summary>
    private void dgViewConstraint_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      if (e.RowIndex < 0 || e.ColumnIndex < 0)
        return;

      if (string.IsNullOrEmpty((string)constraintGrid[0, e.RowIndex].Value) && string.IsNullOrEmpty((string)constraintGrid[1, e.RowIndex].Value))
      {
        if (!this.constraintGrid.CurrentRow.IsNewRow)
        {
          // The handler is detached while the row is removed, so that changes made during removal
          // do not re-enter it.
          this.constraintGrid.CellValueChanged -= this.dgViewConstraint_CellValueChanged;
          this.constraintGrid.Rows.Remove(this.constraintGrid.CurrentRow);
          this.constraintGrid.CurrentCell = null;
          this.constraintGrid.CellValueChanged += this.dgViewConstraint_CellValueChanged;
        }
      }
    }

    /// <summary>
    /// Both grid columns edit through a combo box. This handler detaches itself after hooking the
    /// first editing control, so the handlers are not attached again on each later edit.
    /// </summary>
    private void dgViewConstraint_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
    {
      ((ComboBox)(e.Control)).SelectedIndexChanged += this.InputReferenceColumn_SelectedIndexChanged;
      ((ComboBox)(e.Control)).KeyDown += this.dgViewConstraint_KeyDown;
      this.constraintGrid.EditingControlShowing -= this.dgViewConstraint_EditingControlShowing;
    }

    private void InputReferenceColumn_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Writes the picked text into the cell at once. That makes CellValueChanged, and with it the
      // empty-row removal, run while the cell is still being edited.
      DataGridViewComboBoxEditingControl control = (DataGridViewComboBoxEditingControl)sender;

      if (this.constraintGrid.CurrentCell.Value != control.EditingControlFormattedValue)
        this.constraintGrid.CurrentCell.Value = control.EditingControlFormattedValue;
    }

    /// <summary>
    /// A new selection reloads the columns, which also clears every constraint row in the grid.
    /// </summary>
    private void cbObjects_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.LoadSelectedObjectColumns();
    }

    #endregion

    #region Service Methods

    /// <summary>
    /// Throws when no real connection manager is selected. The caller owns the opened connection
    /// and closes it in its finally block.
    /// </summary>
    private IDbConnection GetDbConnection()
    {
      ConnectionItem item = this.cbConnection.SelectedItem as ConnectionItem;
      if (item == null || item.Connection == null)
        throw new Exception("Connection manager is not selected.");

      IDbConnection conn = (IDbConnection)item.Connection.AcquireConnection(null);
      conn.Open();

      return conn;
    }

    private void LoadSelectedObjectColumns()
    {
      // The name is recorded before the load is tried, so a failed load still counts as loaded for
      // the check in btOk_Click.
      this.loadedObjectName = this.cbObjects.Text;
      this.constraintGrid.Rows.Clear();

      this.ReferenceColumns.Items.Clear();
      this.ReferenceColumns.Items.Add(string.Empty);

      this.clbLookup.Items.Clear();

      if (!string.IsNullOrEmpty(this.cbObjects.Text))
      {
        IDbConnection conn = null;
        try
        {
          Cursor = Cursors.WaitCursor;
          conn = this.GetDbConnection();

          DataTable appObjectSchema = this.data.LoadSchemaTable(this.cbObjects.Text, conn, true);

          foreach (DataRow column in appObjectSchema.Rows)
          {
            ColumnNameMatcher matcher = new ColumnNameMatcher();
            matcher.columnName = (string)column[SchemaTableColumn.ColumnName];

            // Example: object columns "Id" and "Name", where a saved output "CustName" has
            // SourceColumn "Name". "Name" is re-added checked, keeping CustName as its output
            // name. "Id" is added unchecked with "Id" for both names.
            OutputColumnItem outputColumn = this.lookupColumnsDataSource.Find(matcher.MatchesSourceColumn);
            if (outputColumn != null)
            {
              this.clbLookup.Items.Add(outputColumn, true);
            }
            else
            {
              this.clbLookup.Items.Add(new OutputColumnItem(matcher.columnName, matcher.columnName), false);
            }

            string columnTypeName;
            DataType columnDataType;
            int size, length, precision, scale;
            this.data.FillColumnDefinition(out columnTypeName, out columnDataType, out size,
              out length, out precision, out scale, column);

            // Reference items have no lineage (-1) and no source component. Only their display
            // name and data type are used, by isReferenceColumnValid.
            this.ReferenceColumns.Items.Add(new InputColumnItem(-1, matcher.columnName, null, columnDataType));
          }
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
          Cursor = Cursors.Default;
          if (conn != null && conn.State == ConnectionState.Open)
            conn.Close();
        }
      }
    }

    /// <summary>
    /// Errors, including a missing connection, are shown in a message box. The object list is then
    /// left empty, because it was cleared first.
    /// </summary>
    private void LoadObjectList()
    {
      IDbConnection conn = null;
      try
      {
        this.cbObjects.Items.Clear();

        Cursor = Cursors.WaitCursor;
        conn = this.GetDbConnection();
        string[] objectList = this.data.GetTableNames(conn);

        foreach (string objectName in objectList)
          this.cbObjects.Items.Add(objectName);
      }
      catch (Exception e)
      {
        MessageBox.Show(e.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      finally
      {
        Cursor = Cursors.Default;
        if (conn != null && conn.State == ConnectionState.Open)
          conn.Close();
      }
    }

    /// <summary>
    /// Checks each grid row in order and returns the first problem found: a half-filled pair, a
    /// name found in neither item list, or a pair of data types that
    /// LookupComponent.AreCompatibleTypes rejects.
    /// </summary>
    private bool isReferenceColumnValid(out string errorString)
    {
      errorString = string.Empty;

      for (int i = 0; i < this.constraintGrid.Rows.Count; i++)
      {
        DataGridViewRow item = this.constraintGrid.Rows[i];

        if (item.IsNewRow)
          continue;

        string input = (string)item.Cells[0].Value;
        string reference = (string)item.Cells[1].Value;

        bool isInputNameEmpty = string.IsNullOrEmpty(input);
        bool isReferenceEmpty = string.IsNullOrEmpty(reference);

        // XOR is true only when exactly one side of the row is empty; rows with both sides empty
        // are let through and skipped.
        if (isInputNameEmpty ^ isReferenceEmpty)
        {
          errorString =
            "Referential constraint columns are specified incorrectly. Referential columns must be specified in pairs.";
          return false;
        }

        if (isInputNameEmpty && isReferenceEmpty)
          continue;

        // Same display-text lookup as in btOk_Click.
        int inputPos = InputColumns.Items.IndexOf(input);
        int referencePos = ReferenceColumns.Items.IndexOf(reference);
        if (inputPos == -1 || referencePos == -1)
        {
          errorString =
            SsisComponentBase.FormatMessage("The input column named {0} or reference column named {1} is not found.",
              input, reference);
          return false;
        }

        // Both positions refer to InputColumnItem entries, because the empty-string entry at index
        // 0 only matches empty text, and empty rows were skipped above.
        DataType inputDataType = ((InputColumnItem)InputColumns.Items[inputPos]).DataType;
        DataType referenceDataType =
          ((InputColumnItem)ReferenceColumns.Items[referencePos]).DataType;

        if (!LookupComponent.AreCompatibleTypes(inputDataType, referenceDataType))
        {
          errorString =
            SsisComponentBase.FormatMessage("The input column named {0} and external key column named {1} have incompatible data types.",
              input.ToString(), reference);
          return false;
        }
      }

      return true;
    }

    #endregion

    #region Helper classes

    /// <summary>
    /// An immutable pair of the saved input column name and its ReferenceColumn value.
    /// </summary>
    private class ColumnMapping
    {
      public readonly string InputColumnName;
      public readonly string ReferenceColumnName;

      public ColumnMapping(string input, string reference)
      {
        this.InputColumnName = input;
        this.ReferenceColumnName = reference;
      }
    }

    /// <summary>
    /// ToString returns the source column, so the checked list shows object column names while the
    /// output name can differ.
    /// </summary>
    private class OutputColumnItem
    {
      public readonly string OutputColumnName;
      public readonly string sourceColumn;

      public OutputColumnItem(string name, string source)
      {
        OutputColumnName = name;
        this.sourceColumn = source;
      }

      public override string ToString()
      {
        return this.sourceColumn;
      }
    }

    /// <summary>
    /// Selected switches the display text to "source.name". It is used to tell apart input columns
    /// that share a name but come from different components.
    /// </summary>
    private class InputColumnItem
    {
      public bool Selected { get; set; }

      private int lineageId;
      private string name;
      private string sourceComponentName;
      private DataType dataType;

      public InputColumnItem(int lineageId, string name, string sourceComponentName, DataType dataType)
      {
        this.lineageId = lineageId;
        this.name = name;
        this.sourceComponentName = sourceComponentName;
        this.dataType = dataType;
      }

      public int LineageId
      {
        get { return this.lineageId; }
      }

      public DataType DataType
      {
        get { return this.dataType; }
      }

      public override string ToString()
      {
        if (Selected)
          return string.Format("{1}.{0}", this.name, this.sourceComponentName);
        return this.name;
      }

      /// <summary>
      /// Equality is by display text only, against a string or another item. Marking an item
      /// Selected therefore changes what it equals.
      /// </summary>
      public override bool Equals(object item)
      {
        if (item is string)
        {
          string cast = (string)item;

          return ToString() == cast;
        }

        InputColumnItem castItem = item as InputColumnItem;
        if (castItem != null)
        {
          return ToString() == castItem.ToString();
        }
        return false;
      }
    }

    /// <summary>
    /// Carries the column name for the List.Find predicate in LoadSelectedObjectColumns.
    /// </summary>
    private sealed class ColumnNameMatcher
    {
      public string columnName;

      public bool MatchesSourceColumn(OutputColumnItem item)
      {
        return item.sourceColumn == columnName;
      }
    }

    #endregion
  }
}
