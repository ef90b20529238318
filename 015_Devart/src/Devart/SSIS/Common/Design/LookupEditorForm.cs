/*
 * Windows Forms dialog for an SSIS lookup component: it picks a connection manager, a lookup
 * object, the object's columns to return, and pairs of input and reference columns. The
 * constructor reads the saved mappings from the component metadata, and on Shown, LoadSettings
 * restores the connection and object and fills the input choices and the grid. Loading an object
 * opens a connection, reads its schema and fills the checked list and the reference choices. OK
 * validates the pairs, then rebuilds the input and output column collections through the
 * design-time wrapper, between AcquireConnections and ReleaseConnections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DataTable = System.Data.DataTable;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Design;
using DataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType;

namespace Devart.SSIS.Common.Design
{
  internal class LookupEditorForm : Form
  {
    private IDTSComponentMetaData100 metadata;
    private IServiceProvider serviceProvider;
    private Connections connections;
    /// <summary>
    /// Pairs read from input 0 at construction; they are used only to seed the grid in
    /// LoadSettings.
    /// </summary>
    private List<InputColumnPair> inputColumnPairs;
    /// <summary>
    /// Output columns already in the metadata; LoadLookupColumns checks a schema column when its
    /// name equals one's SourceColumn and keeps that item's output name.
    /// </summary>
    private List<OutputColumnItem> outputColumns;
    private ComponentBase component;
    private IContainer components;
    private Label lbConnection;
    private ComboBox cbConnection;
    private Panel pnMainF;
    private Panel pnMain;
    private Panel pnBottom;
    private Button btOk;
    private Button btCancel;
    private ComboBox cbObjects;
    private Label lbObject;
    protected DataGridView ConstraintGrid;
    private Label lbLookup;
    private Label lbConstraint;
    private CheckedListBox clbLookup;
    private DataGridViewComboBoxColumn colInputColumns;
    private DataGridViewComboBoxColumn colReferenceColumns;
    /// <summary>
    /// Starts true so the first cbObjects drop-down queries table names; it is set again whenever a
    /// real connection is chosen.
    /// </summary>
    private bool tablesNeedReload = true;
    /// <summary>
    /// Object text whose columns were last loaded; btOk_Click compares it with cbObjects.Text to
    /// catch a typed name that has not been loaded yet.
    /// </summary>
    private string loadedObjectName;

    public LookupEditorForm(IServiceProvider serviceProvider, IDTSComponentMetaData100 metadata, Connections connections)
    {
      this.serviceProvider = serviceProvider;
      this.metadata = metadata;
      this.connections = connections;
      this.InitializeComponent();
      this.LoadColumnMappings();
      this.component = ComponentUtils.GetHelper(metadata);
      this.Text = "Devart " + this.component.ComponentDescription + " Lookup Editor";
      this.Icon = this.component.LargeIcon();
    }

    /// <summary>
    /// Rebuilds the list on every open: the not-selected and create-new entries first, then each
    /// connection manager whose inner object is a CommonConnectionManager and whose creation name
    /// equals the component's provider name.
    /// </summary>
    private void cbConnection_DropDown(object sender, EventArgs e)
    {
      if (this.connections == null)
        return;
      ComboBox comboBox = (ComboBox) sender;
      List<ConnectionItem> items = new List<ConnectionItem>();
      items.Add(ConnectionItem.NotSelectedItem);
      items.Add(ConnectionItem.CreateNewItem);
      ConnectionEnumerator enumerator = this.connections.GetEnumerator();
      while (enumerator.MoveNext())
      {
        ConnectionManager connection = enumerator.Current;
        if (connection.InnerObject as CommonConnectionManager != null && connection.CreationName == this.component.ProviderName)
          items.Add(new ConnectionItem(connection.Name, connection));
      }
      if (items.Count <= 0)
        return;
      comboBox.Items.Clear();
      comboBox.Items.AddRange(items.ToArray<ConnectionItem>());
    }

    private void cbConnection_SelectedIndexChanged(object sender, EventArgs e)
    {
      ComboBox comboBox = (ComboBox) sender;
      ConnectionItem item = (ConnectionItem) comboBox.SelectedItem;
      // Create-new opens the SSIS connection dialog. When exactly one manager is created it is
      // added and selected, which re-enters this handler with that item; otherwise the selection
      // falls back to not-selected.
      if (item.IsCreateNewConn)
      {
        ArrayList created = ((IDtsConnectionService) this.serviceProvider.GetService(typeof (IDtsConnectionService))).CreateConnection(this.component.ProviderName);
        if (created.Count == 1)
        {
          ConnectionManager connection = (ConnectionManager) created[0];
          int index = comboBox.Items.Add(new ConnectionItem(connection.Name, connection));
          comboBox.SelectedIndex = index;
        }
        else
          comboBox.SelectedItem = ConnectionItem.NotSelectedItem;
      }
      else
      {
        if (item.IsNotSelected)
          return;
        // A different connection may expose other tables, so the next cbObjects drop-down queries
        // them again.
        this.tablesNeedReload = true;
      }
    }

    /// <summary>
    /// Reads only input 0 and output 0, the same collections btOk_Click rewrites, taking each
    /// ReferenceColumn or SourceColumn property value as a string.
    /// </summary>
    private void LoadColumnMappings()
    {
      this.inputColumnPairs = new List<InputColumnPair>();
      foreach (IDTSInputColumn100 inputColumn in this.metadata.InputCollection[0].InputColumnCollection)
      {
        IDTSCustomProperty100 property = inputColumn.CustomPropertyCollection["ReferenceColumn"];
        InputColumnPair pair = new InputColumnPair(inputColumn.Name, (string) property.Value);
        this.inputColumnPairs.Add(pair);
      }
      this.outputColumns = new List<OutputColumnItem>();
      foreach (IDTSOutputColumn100 outputColumn in this.metadata.OutputCollection[0].OutputColumnCollection)
      {
        IDTSCustomProperty100 property = outputColumn.CustomPropertyCollection["SourceColumn"];
        OutputColumnItem item = new OutputColumnItem(outputColumn.Name, (string) property.Value);
        this.outputColumns.Add(item);
      }
    }

    private void LookupEditor_Shown(object sender, EventArgs e) => this.LoadSettings();

    private void LoadSettings()
    {
      IDTSRuntimeConnection100 runtimeConnection = null;
      // Failures here are swallowed so the dialog still opens with no connection chosen.
      try
      {
        runtimeConnection = this.metadata.RuntimeConnectionCollection[this.component.ComponentName];
      }
      catch
      {
      }
      if (runtimeConnection != null && !string.IsNullOrEmpty(runtimeConnection.ConnectionManagerID))
      {
        ConnectionManager connection = null;
        try
        {
          connection = this.connections[runtimeConnection.ConnectionManagerID];
        }
        catch
        {
        }
        if (connection != null)
        {
          // The saved manager is added as its own item because the list has nothing in it yet;
          // selecting it runs cbConnection_SelectedIndexChanged and marks the tables for reload.
          int index = this.cbConnection.Items.Add(new ConnectionItem(connection.Name, connection));
          this.cbConnection.SelectedIndex = index;
        }
      }
      // Setting Text does not load columns by itself, so LoadLookupColumns is called next; that
      // call also records loadedObjectName.
      this.cbObjects.Text = (string) this.metadata.CustomPropertyCollection["Lookup Object"].Value;
      this.LoadLookupColumns();
      this.colInputColumns.Items.Clear();
      // The empty first choice lets a grid cell be set back to blank.
      this.colInputColumns.Items.Add(string.Empty);
      foreach (IDTSVirtualInputColumn100 virtualColumn in this.metadata.InputCollection[0].GetVirtualInput().VirtualInputColumnCollection)
      {
        ColumnChoice choice = new ColumnChoice(virtualColumn.LineageID, virtualColumn.Name, virtualColumn.SourceComponent, virtualColumn.DataType);
        // IndexOf matches through ColumnChoice.Equals, that is, on the display text.
        int index = this.colInputColumns.Items.IndexOf(choice);
        if (index == -1)
        {
          this.colInputColumns.Items.Add(choice);
        }
        else
        {
          // On a name clash both choices switch to qualified text. For example, Id from A clashing
          // with Id from B gives A.Id and B.Id, which differ, so B.Id is added. If both come from
          // the same component the texts still match, so the existing choice goes back to plain Id
          // and the duplicate is dropped.
          ColumnChoice existing = (ColumnChoice) this.colInputColumns.Items[index];
          existing.IsQualified = true;
          choice.IsQualified = true;
          if (!existing.Equals(choice))
            this.colInputColumns.Items.Add(choice);
          else
            existing.IsQualified = false;
        }
      }
      // This must run after LoadLookupColumns, because that call clears the grid rows.
      foreach (InputColumnPair pair in this.inputColumnPairs)
        this.ConstraintGrid.Rows.Add(new object[2]
        {
          pair.InputName,
          pair.ReferenceName
        });
    }

    private void btOk_Click(object sender, EventArgs e)
    {
      // Design-time wrapper through which every column change below is made.
      CManagedComponentWrapper wrapper = this.metadata.Instantiate();
      ConnectionItem item = this.cbConnection.SelectedItem as ConnectionItem;
      if (item == null || item.IsNotSelected)
      {
        MessageBox.Show(string.Format("Please select а {0} connection manager.", this.component.ComponentDescription), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
      }
      else
      {
        if (string.IsNullOrEmpty(this.cbObjects.Text))
        {
          MessageBox.Show("Lookup object is not specified.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        else if (this.cbObjects.Text != this.loadedObjectName)
        {
          // An object name typed into the box has no columns loaded yet: they are loaded now, and
          // OK is pressed again once they are mapped.
          this.LoadLookupColumns();
        }
        else
        {
          string message;
          if (!this.ValidateConstraints(out message))
          {
            MessageBox.Show(message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
          }
          else
          {
            // Only an item that carries a manager rewrites runtime connection 0; otherwise the
            // existing assignment is kept.
            if (item.Connection != null)
            {
              this.metadata.RuntimeConnectionCollection[0].ConnectionManager = DtsConvert.GetExtendedInterface(item.Connection);
              this.metadata.RuntimeConnectionCollection[0].ConnectionManagerID = item.Connection.ID;
            }
            // Connections are acquired before the column edits and released after them, so all the
            // wrapper calls happen in between.
            wrapper.AcquireConnections(null);
            this.metadata.CustomPropertyCollection["Lookup Object"].Value = this.cbObjects.Text;
            IDTSInput100 input = this.metadata.InputCollection[0];
            IDTSVirtualInput100 virtualInput = input.GetVirtualInput();
            // Input columns are rebuilt from the grid from scratch, not patched.
            input.InputColumnCollection.RemoveAll();
            foreach (DataGridViewRow row in this.ConstraintGrid.Rows)
            {
              if (!row.IsNewRow && !string.IsNullOrEmpty((string) row.Cells[0].Value))
              {
                string inputName = (string) row.Cells[0].Value;
                string referenceName = (string) row.Cells[1].Value;
                // Finds the choice by the cell's text, which may be qualified, to get its lineage
                // ID; ValidateConstraints has already rejected any text that is not a choice.
                ColumnChoice choice = (ColumnChoice) this.colInputColumns.Items[this.colInputColumns.Items.IndexOf(inputName)];
                IDTSVirtualInputColumn100 virtualColumn = virtualInput.VirtualInputColumnCollection.GetVirtualInputColumnByLineageID(choice.LineageId);
                if (virtualColumn != null)
                {
                  // Marking the virtual column read-only creates the input column, which is then
                  // renamed to the cell text and given its reference column.
                  IDTSInputColumn100 inputColumn = wrapper.SetUsageType(input.ID, virtualInput, virtualColumn.LineageID, DTSUsageType.UT_READONLY);
                  inputColumn.Name = inputName;
                  wrapper.SetInputColumnProperty(input.ID, inputColumn.ID, "ReferenceColumn", referenceName);
                }
              }
            }
            // Output columns are rebuilt too: each is inserted at its position among the checked
            // items, so the output order follows the list, and each keeps its SourceColumn.
            this.metadata.OutputCollection[0].OutputColumnCollection.RemoveAll();
            for (int index = 0; index < this.clbLookup.CheckedItems.Count; ++index)
            {
              OutputColumnItem outputItem = (OutputColumnItem) this.clbLookup.CheckedItems[index];
              IDTSOutputColumn100 outputColumn = wrapper.InsertOutputColumnAt(this.metadata.OutputCollection[0].ID, index, outputItem.OutputName, "");
              wrapper.SetOutputColumnProperty(this.metadata.OutputCollection[0].ID, outputColumn.ID, "SourceColumn", outputItem.SourceColumn);
            }
            wrapper.ReleaseConnections();
            this.Close();
            this.DialogResult = DialogResult.OK;
          }
        }
      }
    }

    /// <summary>
    /// Table names are queried only when flagged, so reopening with the same connection reuses the
    /// list. The flag is cleared even after a failed load, which showed its error, so another query
    /// waits for a new connection choice.
    /// </summary>
    private void cbObjects_DropDown(object sender, EventArgs e)
    {
      if (!this.tablesNeedReload)
        return;
      this.LoadLookupObjects();
      this.tablesNeedReload = false;
    }

    /// <summary>
    /// Delete clears the current cell, not the row; ConstraintGrid_CellValueChanged then removes
    /// the row once both of its cells are empty.
    /// </summary>
    private void ConstraintGrid_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode != Keys.Delete || this.ConstraintGrid.CurrentCell == null)
        return;
      this.ConstraintGrid.CurrentCell.Value = string.Empty;
    }

    /// <summary>
    /// Header cells (negative indices) are ignored.
    /// </summary>
    private void ConstraintGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      if (e.RowIndex < 0 || e.ColumnIndex < 0)
        return;
      // A row that is empty in both cells is removed unless it is the new row. The handler
      // detaches itself around the removal so the changes made by Rows.Remove and by resetting
      // CurrentCell do not re-enter it.
      if (string.IsNullOrEmpty((string) this.ConstraintGrid[0, e.RowIndex].Value) && string.IsNullOrEmpty((string) this.ConstraintGrid[1, e.RowIndex].Value) && !this.ConstraintGrid.CurrentRow.IsNewRow)
      {
        this.ConstraintGrid.CellValueChanged -= new DataGridViewCellEventHandler(this.ConstraintGrid_CellValueChanged);
        this.ConstraintGrid.Rows.Remove(this.ConstraintGrid.CurrentRow);
        this.ConstraintGrid.CurrentCell = null;
        this.ConstraintGrid.CellValueChanged += new DataGridViewCellEventHandler(this.ConstraintGrid_CellValueChanged);
      }
    }

    /// <summary>
    /// Attaches the handlers to the first editing control shown and then unsubscribes itself, so
    /// they are attached only once. The ComboBox cast holds because both grid columns are combo
    /// columns.
    /// </summary>
    private void ConstraintGrid_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
    {
      ((ComboBox) e.Control).SelectedIndexChanged += new EventHandler(this.EditingControl_SelectedIndexChanged);
      e.Control.KeyDown += new KeyEventHandler(this.ConstraintGrid_KeyDown);
      this.ConstraintGrid.EditingControlShowing -= new DataGridViewEditingControlShowingEventHandler(this.ConstraintGrid_EditingControlShowing);
    }

    /// <summary>
    /// Pushes the combo's text into the cell as soon as the selection changes, so
    /// ConstraintGrid_CellValueChanged runs without waiting for the edit to end.
    /// </summary>
    private void EditingControl_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (this.ConstraintGrid.CurrentCell.Value == ((DataGridViewComboBoxEditingControl) sender).EditingControlFormattedValue)
        return;
      this.ConstraintGrid.CurrentCell.Value = ((DataGridViewComboBoxEditingControl) sender).EditingControlFormattedValue;
    }

    /// <summary>
    /// Throws when no item, or an item without a manager, is selected; both callers catch the
    /// exception, show its message and close the returned connection.
    /// </summary>
    private IDbConnection OpenConnection()
    {
      ConnectionItem item = this.cbConnection.SelectedItem as ConnectionItem;
      if (item == null || item.Connection == null)
        throw new Exception("Connection manager is not selected.");
      IDbConnection connection = (IDbConnection) item.Connection.AcquireConnection(null);
      connection.Open();
      return connection;
    }

    /// <summary>
    /// The name is recorded first, so even an empty or failed load counts as loaded for the check
    /// in btOk_Click.
    /// </summary>
    private void LoadLookupColumns()
    {
      this.loadedObjectName = this.cbObjects.Text;
      this.ConstraintGrid.Rows.Clear();
      // Reference choices start with an empty entry, matching the input column's choices.
      this.colReferenceColumns.Items.Clear();
      this.colReferenceColumns.Items.Add(string.Empty);
      this.clbLookup.Items.Clear();
      if (string.IsNullOrEmpty(this.cbObjects.Text))
        return;
      IDbConnection connection = null;
      try
      {
        this.Cursor = Cursors.WaitCursor;
        connection = this.OpenConnection();
        // Each schema row becomes one checkable lookup column and one reference choice.
        foreach (DataRow row in this.component.LoadTableSchema(this.cbObjects.Text, connection, true).Rows)
        {
          ColumnMatcher matcher = new ColumnMatcher();
          matcher.ColumnName = (string) row[SchemaTableColumn.ColumnName];
          // A column already in the metadata output comes back checked with its saved output name;
          // any other appears unchecked, named after itself.
          OutputColumnItem existing = this.outputColumns.Find(new Predicate<OutputColumnItem>(matcher.MatchesSourceColumn));
          if (existing != null)
            this.clbLookup.Items.Add(existing, true);
          else
            this.clbLookup.Items.Add(new OutputColumnItem(matcher.ColumnName, matcher.ColumnName), false);
          string name;
          DataType dataType;
          int length;
          int precision;
          int scale;
          int codePage;
          this.component.ReadColumnDefinition(out name, out dataType, out length, out precision, out scale, out codePage, row);
          // Reference choices carry lineage -1 and no source component, so they always display
          // unqualified; only the data type matters, for ValidateConstraints.
          this.colReferenceColumns.Items.Add(new ColumnChoice(-1, matcher.ColumnName, null, dataType));
        }
      }
      catch (Exception ex)
      {
        // On failure the entries added so far remain and the error is shown.
        MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
      finally
      {
        this.Cursor = Cursors.Default;
        if (connection != null && connection.State == ConnectionState.Open)
          connection.Close();
      }
    }

    private void LoadLookupObjects()
    {
      IDbConnection connection = null;
      try
      {
        // Cleared first, so a failed query leaves an empty list.
        this.cbObjects.Items.Clear();
        this.Cursor = Cursors.WaitCursor;
        connection = this.OpenConnection();
        foreach (string tableName in this.component.GetTableNames(connection))
          this.cbObjects.Items.Add(tableName);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
      finally
      {
        this.Cursor = Cursors.Default;
        if (connection != null && connection.State == ConnectionState.Open)
          connection.Close();
      }
    }

    /// <summary>
    /// Checks each row apart from the new row and stops at the first problem, returning its
    /// message; true means every filled row names valid, type-compatible choices.
    /// </summary>
    private bool ValidateConstraints(out string message)
    {
      message = string.Empty;
      for (int index = 0; index < this.ConstraintGrid.Rows.Count; ++index)
      {
        DataGridViewRow row = this.ConstraintGrid.Rows[index];
        if (!row.IsNewRow)
        {
          string inputName = (string) row.Cells[0].Value;
          string referenceName = (string) row.Cells[1].Value;
          // Exactly one cell filled is an error: input Id with an empty reference fails, while
          // both empty is skipped.
          if (string.IsNullOrEmpty(inputName) ^ string.IsNullOrEmpty(referenceName))
          {
            message = "Referential constraint columns are specified incorrectly. Referential columns must be specified in pairs.";
            return false;
          }
          if (string.IsNullOrEmpty(inputName) && string.IsNullOrEmpty(referenceName))
            continue;
          // IndexOf returns -1 if the name is not a current choice; such a row is rejected.
          int inputIndex = this.colInputColumns.Items.IndexOf(inputName);
          int referenceIndex = this.colReferenceColumns.Items.IndexOf(referenceName);
          if (inputIndex < 0 || referenceIndex < 0)
          {
            message = string.Format("The input column named {0} or external key column named {1} is not available.", inputName, referenceName);
            return false;
          }
          DataType inputType = ((ColumnChoice) this.colInputColumns.Items[inputIndex]).ColumnDataType;
          DataType referenceType = ((ColumnChoice) this.colReferenceColumns.Items[referenceIndex]).ColumnDataType;
          // Data types come from the stored choices: the upstream type for input and the schema
          // type for reference.
          if (!LookupComponent.AreDataTypesCompatible(inputType, referenceType))
          {
            message = ComponentBase.FormatMessage("The input column named {0} and external key column named {1} have incompatible data types.", inputName.ToString(), referenceName);
            return false;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Picking an object from the list loads its columns at once; a typed name is loaded only when
    /// OK is pressed.
    /// </summary>
    private void cbObjects_SelectedIndexChanged(object sender, EventArgs e) => this.LoadLookupColumns();

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout that also wires every event handler; the combo columns get their items
    /// later, from LoadSettings and LoadLookupColumns.
    /// </summary>
    private void InitializeComponent()
    {
      this.cbConnection = new ComboBox();
      this.lbConnection = new Label();
      this.pnMainF = new Panel();
      this.pnMain = new Panel();
      this.clbLookup = new CheckedListBox();
      this.lbLookup = new Label();
      this.ConstraintGrid = new DataGridView();
      this.lbConstraint = new Label();
      this.cbObjects = new ComboBox();
      this.lbObject = new Label();
      this.pnBottom = new Panel();
      this.btOk = new Button();
      this.btCancel = new Button();
      this.colInputColumns = new DataGridViewComboBoxColumn();
      this.colReferenceColumns = new DataGridViewComboBoxColumn();
      this.pnMainF.SuspendLayout();
      this.pnMain.SuspendLayout();
      ((ISupportInitialize) this.ConstraintGrid).BeginInit();
      this.pnBottom.SuspendLayout();
      this.SuspendLayout();
      this.cbConnection.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.cbConnection.BackColor = SystemColors.Window;
      this.cbConnection.DropDownHeight = 50;
      this.cbConnection.FormattingEnabled = true;
      this.cbConnection.IntegralHeight = false;
      this.cbConnection.Location = new Point(124, 27);
      this.cbConnection.Name = "cbConnection";
      this.cbConnection.Size = new Size(376, 21);
      this.cbConnection.TabIndex = 2;
      this.cbConnection.DropDown += new EventHandler(this.cbConnection_DropDown);
      this.cbConnection.SelectedIndexChanged += new EventHandler(this.cbConnection_SelectedIndexChanged);
      this.lbConnection.AutoSize = true;
      this.lbConnection.Location = new Point(13, 30);
      this.lbConnection.Name = "lbConnection";
      this.lbConnection.Size = new Size(64, 13);
      this.lbConnection.TabIndex = 1;
      this.lbConnection.Text = "&Connection:";
      this.pnMainF.Controls.Add(this.pnMain);
      this.pnMainF.Controls.Add(this.pnBottom);
      this.pnMainF.Dock = DockStyle.Fill;
      this.pnMainF.Location = new Point(0, 0);
      this.pnMainF.Name = "pnMainF";
      this.pnMainF.Size = new Size(523, 551);
      this.pnMainF.TabIndex = 1;
      this.pnMain.Controls.Add(this.clbLookup);
      this.pnMain.Controls.Add(this.lbLookup);
      this.pnMain.Controls.Add(this.ConstraintGrid);
      this.pnMain.Controls.Add(this.lbConstraint);
      this.pnMain.Controls.Add(this.cbConnection);
      this.pnMain.Controls.Add(this.lbConnection);
      this.pnMain.Controls.Add(this.cbObjects);
      this.pnMain.Controls.Add(this.lbObject);
      this.pnMain.Dock = DockStyle.Fill;
      this.pnMain.Location = new Point(0, 0);
      this.pnMain.Name = "pnMain";
      this.pnMain.Size = new Size(523, 501);
      this.pnMain.TabIndex = 1;
      this.clbLookup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.clbLookup.CheckOnClick = true;
      this.clbLookup.FormattingEnabled = true;
      this.clbLookup.Location = new Point(124, 109);
      this.clbLookup.Name = "clbLookup";
      this.clbLookup.Size = new Size(376, 199);
      this.clbLookup.TabIndex = 6;
      this.lbLookup.AutoSize = true;
      this.lbLookup.Location = new Point(13, 113);
      this.lbLookup.Name = "lbLookup";
      this.lbLookup.Size = new Size(89, 13);
      this.lbLookup.TabIndex = 5;
      this.lbLookup.Text = "&Lookup Columns:";
      this.ConstraintGrid.AllowUserToResizeRows = false;
      this.ConstraintGrid.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.ConstraintGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
      this.ConstraintGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.ConstraintGrid.Columns.AddRange(this.colInputColumns, this.colReferenceColumns);
      this.ConstraintGrid.Location = new Point(13, 341);
      this.ConstraintGrid.MultiSelect = false;
      this.ConstraintGrid.Name = "dgViewConstraint";
      this.ConstraintGrid.RowHeadersVisible = false;
      this.ConstraintGrid.Size = new Size(498, 160);
      this.ConstraintGrid.TabIndex = 8;
      this.ConstraintGrid.CellValueChanged += new DataGridViewCellEventHandler(this.ConstraintGrid_CellValueChanged);
      this.ConstraintGrid.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.ConstraintGrid_EditingControlShowing);
      this.ConstraintGrid.KeyDown += new KeyEventHandler(this.ConstraintGrid_KeyDown);
      this.lbConstraint.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.lbConstraint.AutoSize = true;
      this.lbConstraint.Location = new Point(13, 322);
      this.lbConstraint.Name = "lbConstraint";
      this.lbConstraint.Size = new Size(111, 13);
      this.lbConstraint.TabIndex = 7;
      this.lbConstraint.Text = "&Referential Constraint:";
      this.cbObjects.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.cbObjects.BackColor = SystemColors.Window;
      this.cbObjects.Location = new Point(124, 69);
      this.cbObjects.Name = "cbObjects";
      this.cbObjects.Size = new Size(376, 21);
      this.cbObjects.TabIndex = 4;
      this.cbObjects.DropDown += new EventHandler(this.cbObjects_DropDown);
      this.cbObjects.SelectedIndexChanged += new EventHandler(this.cbObjects_SelectedIndexChanged);
      this.lbObject.AutoSize = true;
      this.lbObject.Location = new Point(13, 72);
      this.lbObject.Name = "lbObject";
      this.lbObject.Size = new Size(80, 13);
      this.lbObject.TabIndex = 3;
      this.lbObject.Text = "Lookup &Object:";
      this.pnBottom.Controls.Add(this.btOk);
      this.pnBottom.Controls.Add(this.btCancel);
      this.pnBottom.Dock = DockStyle.Bottom;
      this.pnBottom.Location = new Point(0, 501);
      this.pnBottom.Name = "pnBottom";
      this.pnBottom.Size = new Size(523, 50);
      this.pnBottom.TabIndex = 2;
      this.btOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      this.btOk.Location = new Point(355, 15);
      this.btOk.Name = "btOk";
      this.btOk.Size = new Size(75, 23);
      this.btOk.TabIndex = 9;
      this.btOk.Text = "OK";
      this.btOk.UseVisualStyleBackColor = true;
      this.btOk.Click += new EventHandler(this.btOk_Click);
      this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      this.btCancel.DialogResult = DialogResult.Cancel;
      this.btCancel.Location = new Point(440, 15);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new Size(75, 23);
      this.btCancel.TabIndex = 10;
      this.btCancel.Text = "Cancel";
      this.btCancel.UseVisualStyleBackColor = true;
      this.colInputColumns.DisplayStyleForCurrentCellOnly = true;
      this.colInputColumns.HeaderText = "Input Columns";
      this.colInputColumns.Name = "InputColumns";
      this.colReferenceColumns.DisplayStyleForCurrentCellOnly = true;
      this.colReferenceColumns.HeaderText = "Reference Columns";
      this.colReferenceColumns.Name = "ReferenceColumns";
      this.AutoScaleDimensions = new SizeF(6f, 13f);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.CancelButton = this.btCancel;
      this.ClientSize = new Size(523, 551);
      this.Controls.Add(this.pnMainF);
      this.MinimumSize = new Size(530, 580);
      this.Name = "LookupEditor";
      this.StartPosition = FormStartPosition.CenterScreen;
      this.Text = "Devart Source Editor";
      this.Shown += new EventHandler(this.LookupEditor_Shown);
      this.pnMainF.ResumeLayout(false);
      this.pnMain.ResumeLayout(false);
      this.pnMain.PerformLayout();
      ((ISupportInitialize) this.ConstraintGrid).EndInit();
      this.pnBottom.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Saved input-to-reference pair used only to prefill the grid.
    /// </summary>
    private class InputColumnPair
    {
      public readonly string InputName;
      public readonly string ReferenceName;

      public InputColumnPair(string inputName, string referenceName)
      {
        this.InputName = inputName;
        this.ReferenceName = referenceName;
      }
    }

    private class OutputColumnItem
    {
      public readonly string OutputName;
      public readonly string SourceColumn;
      public OutputColumnItem(string outputName, string sourceColumn)
      {
        this.OutputName = outputName;
        this.SourceColumn = sourceColumn;
      }

      /// <summary>
      /// The checked list shows the source column name, not the output name.
      /// </summary>
      public override string ToString() => this.SourceColumn;
    }

    /// <summary>
    /// Item for both grid combo columns; its display text doubles as its identity for IndexOf and
    /// Equals.
    /// </summary>
    private class ColumnChoice
    {
      private int lineageId;
      private string name;
      private string sourceComponent;
      private DataType dataType;
      private bool isQualified;

      public ColumnChoice(int lineageId, string name, string sourceComponent, DataType dataType)
      {
        this.lineageId = lineageId;
        this.name = name;
        this.sourceComponent = sourceComponent;
        this.dataType = dataType;
      }

      public int LineageId => this.lineageId;

      public DataType ColumnDataType => this.dataType;

      public bool IsQualified
      {
        get => this.isQualified;
        set => this.isQualified = value;
      }

      /// <summary>
      /// For example, a column Id from component Src shows as Src.Id when qualified and as Id
      /// otherwise.
      /// </summary>
      public override string ToString() => this.isQualified ? this.sourceComponent + "." + this.name : this.name;

      /// <summary>
      /// Equal to a string or another choice with the same display text, which lets IndexOf find a
      /// choice from a cell's string value; changing IsQualified therefore changes what it equals.
      /// </summary>
      public override bool Equals(object obj)
      {
        if (obj is string)
        {
          string text = (string) obj;
          return this.ToString() == text;
        }
        return obj is ColumnChoice && this.ToString() == ((ColumnChoice) obj).ToString();
      }
    }

    /// <summary>
    /// Holds the column name for the predicate that List.Find calls on each output column.
    /// </summary>
    private sealed class ColumnMatcher
    {
      public string ColumnName;

      internal bool MatchesSourceColumn(OutputColumnItem item) => item.SourceColumn == this.ColumnName;
    }
  }
}
