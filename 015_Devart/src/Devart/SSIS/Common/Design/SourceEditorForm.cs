/*
 * Runs a modal editor for a data flow source component. The user picks a connection manager,
 * browses the tables, views and columns read from it, drags them or package variables into a SQL
 * editor, previews the result, and on OK writes the connection and statement back to the component
 * metadata. The constructor stores the metadata, services, variables and connections, then calls
 * InitData. InitData preselects the stored connection, loads the saved SelectStatement, builds the
 * variable tree and snapshots the text. InitTreeData opens a connection through
 * OpenSelectedConnection and feeds the overridable LoadTables and LoadColumns results into the
 * completion list and the object tree. The base hooks return empty lists, false or throw, so a
 * derived form supplies the database-specific parts.
 */
using Devart.Common;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Design;
using VelneNo.Common;
using VelneNo.Editor;
using VelneNo.Syntax;
using VelneNo.Syntax.Parsers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Devart.SSIS.Common.Design
{

internal class SourceEditorForm : System.Windows.Forms.Form
{
  /// <summary>
  /// Metadata of the component being edited. InitData reads the stored connection and statement
  /// from it, and btOk_Click writes them back and instantiates it to reinitialize metadata.
  /// </summary>
  private IDTSComponentMetaData100 mdComponentMetaData;
  private IServiceProvider serviceProvider;
  protected Variables variables;
  internal ComponentBase product;
  private Connections srcConnections;
  /// <summary>
  /// Query text captured by MemoryStatement at the end of InitData. IsStatementChanged compares
  /// against it so that OK reinitializes metadata only after an edit.
  /// </summary>
  private string prevStatement;
  /// <summary>
  /// When false, OK stores only the connection choice and leaves SelectStatement and the output
  /// metadata alone.
  /// </summary>
  private bool bWriteSelectStatement;
  private IContainer components;
  private System.ComponentModel.ComponentResourceManager resources;
  public ComponentResourceManager Resources;
  /// <summary>
  /// Syntax scheme attached to the editor. DragColumn reads its token tree and InitTreeData
  /// replaces its completion items.
  /// </summary>
  private SqlImageResources mssqlParser1;
  private TreeView tvObjects;
  private ImageList imageList1;
  private TreeView tvVariables;
  private Panel pnTitle;
  private ComboBox cbConnection;
  private Label lbConnection;
  private SplitContainer splitContQuery;
  private Panel pnSqlEditor;
  private Panel pnSyntaxEdit;
  private Panel pnSqlEditorToolStrip;
  private Panel pnVarible;
  private Panel pnProperties;
  private Panel pnPropertyGrid;
  private Panel pnProperitiesCaption;
  private PropertyGrid pgProperties;
  private Label lbProperitiesCaption;
  private Panel pnVariableToolStrip;
  private Splitter sptProperties;
  private Splitter sptObjectsEditor;
  private Panel PnObjectsTree;
  private Panel pnObjectTreeView;
  private Panel PnObjectsTreeToolTip;
  private Panel pnPnObjectsTreeToolBar;
  private ToolStrip toolStripObjectTree;
  private Panel pnBottom;
  private Button btOk;
  private Button btCancel;
  private Panel pnMainF;
  private Panel pnMain1;
  private ChartModel syntaxtEdit;
  private ToolStripLabel toolStripObjectTreeCaption;
  private ToolStripButton toolStripButtonRefresh;
  private ToolStrip toolStripSqlEditor;
  private ToolStrip toolStripVariable;
  private ToolStripLabel toolStripSqlEditorCaption;
  private ToolStripLabel toolStripVariableCaption;
  private ToolStripButton toolStripButtonExecuteQuery;
  /// <summary>
  /// Its checked state decides whether InitTreeData adds bare object names to completion, and
  /// toggling it reloads the tree.
  /// </summary>
  protected ToolStripButton showAllSchemasButton;

  /// <summary>
  /// Builds only the controls and leaves the metadata, connections and product fields null.
  /// cbConnection_DropDown returns early in that state.
  /// </summary>
  public SourceEditorForm() => this.InitializeComponent();

  public SourceEditorForm(
    IServiceProvider serviceProvider,
    IDTSComponentMetaData100 cmpMetadata,
    Variables variables,
    Connections connections,
    bool bWriteSelectStatement)
  {
    // Controls must exist before InitData, which fills cbConnection, syntaxtEdit and tvVariables.
    this.InitializeComponent();
    this.mdComponentMetaData = cmpMetadata;
    this.serviceProvider = serviceProvider;
    this.variables = variables;
    this.srcConnections = connections;
    this.bWriteSelectStatement = bWriteSelectStatement;
    // product has to be set before InitData, which reads its ComponentName and EditorCaption.
    this.product = ComponentUtils.GetHelper(cmpMetadata);
    this.InitData();
  }

  public string QueryText => this.syntaxtEdit.Text;

  /// <summary>
  /// The base form returns a new table with no columns; derived forms can override it.
  /// </summary>
  public virtual DataTable CreatePreviewTable() => new DataTable();

  /// <summary>
  /// An adapter whose SELECT is the editor's query on the given connection; the preview fills from it.
  /// </summary>
  public virtual DbDataAdapter LoadSchemaData(IDbConnection cnn) => throw new NotSupportedException();

  /// <summary>
  /// 得到对象列表
  /// </summary>
  protected virtual List<BrowserNode> LoadTables(IDbConnection cnn)
  {
    return new List<BrowserNode>();
  }

  /// <summary>
  /// 得到列列表
  /// </summary>
  protected virtual List<ColumnNode> LoadColumns(IDbConnection cnn) => new List<ColumnNode>();

  /// <summary>
  /// 检测Connection对象是不是支持的类型
  /// </summary>
  protected virtual bool IsSupportedConnection(ConnectionManager cm) => false;

  /// <summary>
  /// 得到表查询语句
  /// </summary>
  protected virtual string BuildTableSelect(TableNode objTable)
  {
    // Name parts go in unquoted: schema dbo and table Orders give SELECT * FROM dbo.Orders.
    return $"SELECT * FROM {objTable.Schema}.{objTable.Name}";
  }

  /// <summary>
  /// 得到视图查询语句
  /// </summary>
  protected virtual string BuildViewSelect(ViewNode objView)
  {
    return $"SELECT * FROM {objView.Schema}.{objView.Name}";
  }

  private void tvObjects_ItemDrag(object sender, ItemDragEventArgs e)
  {
    // Handles drags in the variable tree. Level 0 holds the two group roots, so only variable
    // entries start a drag.
    if (((TreeNode) e.Item).Level <= 0)
      return;
    this.DoDragDrop(e.Item, DragDropEffects.Move);
  }

  private void tvVariables_AfterSelect(object sender, TreeViewEventArgs e)
  {
    // Variable entries carry a VariableNode tag and the group roots carry none, so selecting a
    // root clears the grid.
    this.pgProperties.SelectedObject = e.Node.Tag;
  }

  private void tvObjects_AfterSelect(object sender, TreeViewEventArgs e)
  {
    // Schema nodes carry a string tag, so selecting one clears the grid.
    if (e.Node.Tag is BrowserNode)
      this.pgProperties.SelectedObject = (object) (e.Node.Tag as BrowserNode);
    else
      this.pgProperties.SelectedObject = (object) null;
  }

  private void tvObjects_ItemDrag_1(object sender, ItemDragEventArgs e)
  {
    // Any object tree node can start a drag, schema nodes included; the drop handler ignores nodes
    // without a BrowserNode tag.
    this.DoDragDrop(e.Item, DragDropEffects.All);
  }

  private void tvObjects_MouseDown(object sender, MouseEventArgs e)
  {
    // Selects the node under the pointer on any mouse press, so AfterSelect updates the grid
    // before a drag begins.
    TreeNode nodeAt = ((TreeView) sender).GetNodeAt(e.Location);
    if (nodeAt == null)
      return;
    ((TreeView) sender).SelectedNode = nodeAt;
  }

  private void syntaxtEditQueryEditor_TextChanged(object sender, EventArgs e)
  {
  }

  private void syntaxtEditQueryEditor_DragOver(object sender, DragEventArgs e)
  {
    // As the pointer moves, the caret follows the hit-tested column and line, showing where a
    // column or variable will be inserted.
    e.Effect = DragDropEffects.Move;
    ChartModel syntaxEdit = (ChartModel) sender;
    Point point = syntaxEdit.PointToClient(new Point(e.X, e.Y));
    HitTestInfo pos = new HitTestInfo();
    pos.Flags = ContentFlags.Flag5;
    syntaxEdit.HitTest(point, ref pos);
    syntaxEdit.SetCursorPos(new Point(pos.Column, pos.Line));
  }

  private void syntaxtEditQueryEditor_DragDrop(object sender, DragEventArgs e)
  {
    e.Effect = DragDropEffects.None;
    // The parser is detached and reattached before the hit test and the token lookups that
    // DragColumn performs.
    this.syntaxtEdit.SetSyntaxParser((IParseContext) null);
    this.syntaxtEdit.SetSyntaxParser((IParseContext) this.mssqlParser1);
    Point point1 = this.syntaxtEdit.PointToClient(new Point(e.X, e.Y));
    HitTestInfo pos = new HitTestInfo();
    pos.Flags = ContentFlags.Flag5;
    this.syntaxtEdit.HitTest(point1, ref pos);
    Point point2 = new Point(pos.Column, pos.Line);
    // Drops whose data isn't a TreeNode with a BrowserNode tag end here without changing the text.
    if (!(e.Data.GetData(typeof (TreeNode)) is TreeNode data) || !(data.Tag is BrowserNode))
      return;
    // Tables and views replace the whole query; columns and variables are inserted at the drop
    // position.
    switch ((data.Tag as BrowserNode).Type)
    {
      case NodeKind.Table:
        this.syntaxtEdit.Text = this.BuildTableSelect((TableNode) (data.Tag as BrowserNode));
        break;
      case NodeKind.View:
        this.syntaxtEdit.Text = this.BuildViewSelect((ViewNode) (data.Tag as BrowserNode));
        break;
      case NodeKind.Column:
        this.DragColumn((ColumnNode) (data.Tag as BrowserNode), point2);
        break;
      case NodeKind.Variable:
        this.DragVariable(data, point2);
        break;
    }
    ((Control) sender).Focus();
  }

  private void cbConnection_DropDown(object sender, EventArgs e)
  {
    // With no connections collection, the list keeps whatever items it already had.
    if (this.srcConnections == null)
      return;
    ComboBox comboBox = (ComboBox) sender;
    List<ConnectionItem> list = new List<ConnectionItem>();
    // The list is rebuilt on each drop-down, so managers added since the last opening appear. The
    // two fixed entries come first, followed only by managers that IsSupportedConnection accepts.
    list.Add(ConnectionItem.NotSelectedItem);
    list.Add(ConnectionItem.CreateNewItem);
    ConnectionEnumerator enumerator = this.srcConnections.GetEnumerator();
    while (enumerator.MoveNext())
    {
      ConnectionManager current = enumerator.Current;
      if (this.IsSupportedConnection(current))
        list.Add(new ConnectionItem(current.Name, current));
    }
    if (list.Count <= 0)
      return;
    comboBox.Items.Clear();
    comboBox.Items.AddRange((object[]) list.ToArray());
  }

  private void cbConnection_SelectedIndexChanged(object sender, EventArgs e)
  {
    ConnectionItem selectedItem = (ConnectionItem) ((ComboBox) sender).SelectedItem;
    // For the create entry, the service's connection dialog runs. Exactly one new manager is added
    // and selected, which raises this handler again and takes the else branch to load the tree.
    // Any other result reselects the not-selected entry.
    if (selectedItem.IsCreateNewConn)
    {
      // Asks for a new manager of the product's ProviderName type.
      ArrayList arrayList = ((IDtsConnectionBaseService) (IDtsConnectionService) this.serviceProvider.GetService(typeof (IDtsConnectionService))).CreateConnection(this.product.ProviderName);
      if (arrayList.Count == 1)
      {
        ConnectionManager connection = (ConnectionManager) arrayList[0];
        int index = this.cbConnection.Items.Add((object) new ConnectionItem(connection.Name, connection));
        this.cbConnection.SelectedIndex = index;
      }
      else
        this.cbConnection.SelectedItem = (object) ConnectionItem.NotSelectedItem;
    }
    else
    {
      if (selectedItem.IsNotSelected)
        return;
      this.InitTreeData();
    }
  }

  private void toolStripShowAllSchemas_CheckedChanged(object sender, EventArgs e)
  {
    this.InitTreeData();
  }

  private void toolStripButtonRefresh_Click(object sender, EventArgs e)
  {
    this.InitTreeData();
  }

  private void toolStripButtonExecuteQuery_Click(object sender, EventArgs e)
  {
    // The opened connection belongs to this handler, and finally closes it whether the preview
    // succeeds or fails.
    IDbConnection cnn = (IDbConnection) null;
    try
    {
      cnn = this.OpenSelectedConnection();
      // The text check comes after opening, so a connection failure is reported before an empty
      // query.
      if (string.IsNullOrEmpty(this.syntaxtEdit.Text))
        throw new InvalidOperationException("The SQL statement is not specified.");
      new PreviewDataRunner(this, cnn).Run();
    }
    catch (Exception ex)
    {
      int num1 = (int) MessageBox.Show(ex.Message, ComponentBase.FormatMessage("Devart {0} Source Editor", this.product.EditorCaption), MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }
    finally
    {
      if (cnn != null && cnn.State == ConnectionState.Open)
        cnn.Close();
    }
  }

  private void btOk_Click(object sender, EventArgs e)
  {
    IDTSDesigntimeComponent100 instantiate = this.mdComponentMetaData.Instantiate();
    ConnectionItem selectedItem = this.cbConnection.SelectedItem as ConnectionItem;
    // Without a real selection the dialog stays open after the message.
    if (selectedItem == null || selectedItem.IsNotSelected)
    {
      int num = (int) MessageBox.Show(ComponentBase.FormatMessage("Please select а {0} connection manager.", this.product.EditorCaption), ComponentBase.FormatMessage("Devart {0} Source Editor", this.product.EditorCaption), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }
    else
    {
      if (selectedItem.Connection != (DtsObject) null)
      {
        // Both the extended manager interface and its ID go into the first runtime connection
        // slot.
        this.mdComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager = (DtsConvert.GetExtendedInterface(selectedItem.Connection) as Microsoft.SqlServer.Dts.Runtime.Wrapper.IDTSConnectionManager100);
        this.mdComponentMetaData.RuntimeConnectionCollection[0].ConnectionManagerID = selectedItem.Connection.ID;
      }
      if (this.bWriteSelectStatement)
      {
        // The statement is written on every OK, but reinitialization runs only when the text
        // differs from the loaded one.
        this.mdComponentMetaData.CustomPropertyCollection[(object) "SelectStatement"].Value = (object) this.syntaxtEdit.Text;
        if (this.IsStatementChanged())
        {
          // Connections are acquired, metadata is reinitialized, and connections are released in
          // finally. Exceptions in between are discarded, so the dialog still closes with OK.
          try
          {
            instantiate.AcquireConnections((object) null);
            instantiate.ReinitializeMetaData();
          }
          catch
          {
          }
          finally
          {
            instantiate.ReleaseConnections();
          }
        }
      }
      this.Close();
      this.DialogResult = DialogResult.OK;
    }
  }

  /// <summary>
  /// 得到数据库连接
  /// </summary>
  protected IDbConnection OpenSelectedConnection()
  {
    // Throws when nothing is selected or the item has no Connection. The caller owns the returned
    // open connection and must close it, as both callers do in finally.
    ConnectionItem selectedItem = this.cbConnection.SelectedItem as ConnectionItem;
    if (selectedItem == null || selectedItem.Connection == (DtsObject) null)
      throw new Exception("Connection manager is not selected.");
    // AcquireConnection returns an object; a manager that yields something other than
    // IDbConnection throws here, and the callers' message boxes show the error.
    IDbConnection dbConnection = (IDbConnection) selectedItem.Connection.AcquireConnection((object) null);
    dbConnection.Open();
    return dbConnection;
  }

  private void InitTreeData()
  {
    IDbConnection cnn = (IDbConnection) null;
    try
    {
      cnn = this.OpenSelectedConnection();
      List<BrowserNode> list1 = this.LoadTables(cnn);
      List<ColumnNode> columns = this.LoadColumns(cnn);
      // Columns attach by exact Schema and Parent match. A column with Schema dbo and Parent
      // Orders joins table dbo.Orders but not view dbo.Orders2.
      foreach (TableNode table in list1.OfType<TableNode>())
      {
        string schema = table.Schema;
        string tableName = table.Name;
        foreach (ColumnNode columnNode in columns.Where<ColumnNode>((Func<ColumnNode, bool>) (x =>
        {
          if (x.Schema == schema)
            return x.Parent == tableName;
          return false;
        })))
          table.AddColumn(columnNode);
      }
      foreach (ViewNode view in list1.OfType<ViewNode>())
      {
        string schema = view.Schema;
        string viewName = view.Name;
        foreach (ColumnNode columnNode in columns.Where<ColumnNode>((Func<ColumnNode, bool>) (x =>
        {
          if (x.Schema == schema)
            return x.Parent == viewName;
          return false;
        })))
          view.AddColumn(columnNode);
      }
      // The query editor lists these columns after "alias.": each table and view goes in as
      // schema.name, and by its bare name too while only the user's own schema is shown.
      ArrayList completion = ((SqlCompletionSource) this.mssqlParser1.Provider).Items();
      // Clearing first drops names left over from a previously selected connection.
      completion.Clear();
      foreach (BrowserNode node in list1)
        foreach (string name in this.showAllSchemasButton.Checked ? new[] { node.Schema + "." + node.Name } : new[] { node.Schema + "." + node.Name, node.Name })
        {
          // Double quotes are stripped, so the name "dbo"."Orders" with its quotes becomes
          // dbo.Orders.
          var item = new VelneNo.Syntax.Parsers.CompletionItem(name.Replace("\"", string.Empty));
          item.Items.AddRange(columns.Where(x => x.Schema == node.Schema && x.Parent == node.Name).Select(x => x.Name).ToArray());
          completion.Add(item);
        }
      // The tree is rebuilt from scratch. Schemas keep first-seen order, and inside each schema
      // tables come before views, each with its columns as children.
      this.tvObjects.Nodes.Clear();
      foreach (IGrouping<string, BrowserNode> source in list1.ToList<BrowserNode>().Select(x => new { item = x, schema = x is TableNode ? (x as TableNode).Schema : (x as ViewNode).Schema }).GroupBy(x => x.schema, x => x.item))
      {
        TreeNode node1 = new TreeNode(source.Key);
        node1.ImageKey = "Schema.png";
        node1.SelectedImageKey = "Schema.png";
        // A string tag marks schema nodes, which AfterSelect and DragDrop both skip.
        node1.Tag = (object) source.Key;
        this.tvObjects.Nodes.Add(node1);
        foreach (TableNode tableNode1 in source.OfType<TableNode>())
        {
          TreeNode node2 = new TreeNode(tableNode1.Name);
          node2.ImageKey = "Table.png";
          node2.SelectedImageKey = "Table.png";
          node2.Tag = (object) tableNode1;
          node1.Nodes.Add(node2);
          foreach (ColumnNode column in tableNode1.Columns)
          {
            TreeNode node3 = new TreeNode(column.Name);
            node3.ImageKey = "Column.png";
            node3.SelectedImageKey = "Column.png";
            node3.Tag = (object) column;
            node2.Nodes.Add(node3);
          }
        }
        foreach (ViewNode viewNode1 in source.OfType<ViewNode>())
        {
          TreeNode node4 = new TreeNode(viewNode1.Name);
          node4.ImageKey = "View.png";
          node4.SelectedImageKey = "View.png";
          node4.Tag = (object) viewNode1;
          node1.Nodes.Add(node4);
          foreach (ColumnNode column in viewNode1.Columns)
          {
            TreeNode node5 = new TreeNode(column.Name);
            node5.ImageKey = "Column.png";
            node5.SelectedImageKey = "Column.png";
            node5.Tag = (object) column;
            node4.Nodes.Add(node5);
          }
        }
      }
    }
    catch (Exception ex)
    {
      // Errors from opening, loading or building are reported here. If the failure comes before
      // the tree is cleared, the old tree stays.
      int num = (int) MessageBox.Show(ex.Message, ComponentBase.FormatMessage("Devart {0} Source Editor", this.product.EditorCaption), MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }
    finally
    {
      if (cnn != null && cnn.State == ConnectionState.Open)
        cnn.Close();
    }
  }

  private void InitData()
  {
    IDTSRuntimeConnection100 connection = (IDTSRuntimeConnection100) null;
    try
    {
      // Looks up the runtime connection by the product's ComponentName; any exception from the
      // lookup leaves connection null and skips preselection.
      connection = this.mdComponentMetaData.RuntimeConnectionCollection[(object) this.product.ComponentName];
    }
    catch
    {
    }
    if (connection != null && !string.IsNullOrEmpty(connection.ConnectionManagerID))
    {
      ConnectionManager connection1 = (ConnectionManager) null;
      try
      {
        // A stored ID that no longer resolves leaves connection1 null, so the combo stays empty.
        connection1 = this.srcConnections[connection.ConnectionManagerID];
      }
      catch
      {
      }
      if (connection1 != (DtsObject) null)
      {
        // Setting SelectedIndex raises SelectedIndexChanged, which itself calls InitTreeData.
        int index = this.cbConnection.Items.Add((object) new ConnectionItem(connection1.Name, connection1));
        this.cbConnection.SelectedIndex = index;
        try
        {
          this.InitTreeData();
        }
        catch
        {
        }
      }
    }
    // The stored statement fills the editor before MemoryStatement snapshots it.
    this.syntaxtEdit.Text = (string) this.mdComponentMetaData.CustomPropertyCollection[(object) "SelectStatement"].Value;
    this.Text = string.Format("Devart {0} Source Editor", (object) this.product.EditorCaption);
    this.lbConnection.Text = string.Format("{0} &Connection:", (object) this.product.EditorCaption);
    this.InitVariables();
    // Must follow loading the text so that an untouched query counts as unchanged on OK.
    this.MemoryStatement();
  }

  private void InitVariables()
  {
    // Clearing removes the placeholder nodes the designer added.
    this.tvVariables.Nodes.Clear();
    TreeNode node1 = new TreeNode("System Variables");
    node1.ImageKey = "Variables.png";
    node1.SelectedImageKey = "Variables.png";
    this.tvVariables.Nodes.Add(node1);
    TreeNode node2 = new TreeNode("User Variables");
    node2.ImageKey = "Variables.png";
    node2.SelectedImageKey = "Variables.png";
    this.tvVariables.Nodes.Add(node2);
    VariableEnumerator enumerator = this.variables.GetEnumerator();
    while (enumerator.MoveNext())
    {
      Variable current = enumerator.Current;
      // The node text is the qualified name, such as User::Count, which DragVariable later wraps
      // as '<@User::Count>'.
      TreeNode node3 = new TreeNode(current.QualifiedName);
      node3.ImageKey = "Variable.png";
      node3.SelectedImageKey = "Variable.png";
      node3.Tag = (object) new VariableNode(current.Name, current.DataType, current.SystemVariable, current.Description);
      if (current.SystemVariable)
        node1.Nodes.Add(node3);
      else
        node2.Nodes.Add(node3);
    }
  }

  private void DragVariable(TreeNode node, Point pos)
  {
    _ = (VariableNode) node.Tag;
    // Turns the drop's column and line into a flat text offset, then reassigns the whole Text with
    // the quoted placeholder inserted.
    int textOffsetNoLocking = this.syntaxtEdit.Source().DocumentIndexAt(pos);
    this.syntaxtEdit.Text = this.syntaxtEdit.Text.Insert(textOffsetNoLocking, $"'<@{node.Text}>'");
  }

  private void DragColumn(ColumnNode column, Point pos)
  {
    // Looks for a token at the drop point and narrows it with GetMSNode. If that fails, it falls
    // back to the last child of the first node in the token tree whose depth equals SelectList.
    ISyntaxToken treeNode = this.GetSyntaxElementByPos(pos);
    if (treeNode != null)
      treeNode = this.GetMSNode(treeNode, pos);
    if (treeNode == null)
    {
      ISyntaxToken msNode = GetMSNode(this.mssqlParser1.Tokens.Root(), MsSqlNodeType.SelectList);
      if (msNode != null)
      {
        // An empty select list gives no anchor, so nothing is inserted.
        if (msNode.ChildCount() <= 0)
          return;
        treeNode = msNode.GetChildArray()[msNode.ChildCount() - 1];
      }
      else
        return;
    }
    // The column is inserted before the anchor token, followed by a comma, newline and tab.
    // Dropping Price before Qty gives "Price," then a tabbed "Qty" on the next line.
    int textOffsetNoLocking = this.syntaxtEdit.Source().DocumentIndexAt(treeNode.GetLocation());
    StringBuilder stringBuilder = new StringBuilder();
    stringBuilder.Append(column.Name);
    stringBuilder.Append(",");
    stringBuilder.Append(this.syntaxtEdit.GetNewLineStr());
    stringBuilder.Append("\t");
    this.syntaxtEdit.Text = this.syntaxtEdit.Text.Insert(textOffsetNoLocking, stringBuilder.ToString());
  }

  private ISyntaxToken GetMSNode(ISyntaxToken node, Point pos)
  {
    // When the node's depth value is 65, picks the child on the drop line whose left or right edge
    // is nearest pos.X. With children at X 10 width 5 and X 30 width 4, and pos.X 22, the
    // distances are 7 and 8, so the first child wins. If no child is on that line, it returns
    // null.
    if (node.GetDepth() == 65)
    {
      int num1 = -1;
      int num2 = -1;
      ISyntaxToken treeNode1 = (ISyntaxToken) null;
      foreach (ISyntaxToken childNode in node.GetChildArray())
      {
        if (childNode.GetLocation().Y == pos.Y)
        {
          num2 = Math.Min(Math.Abs(childNode.GetLocation().X - pos.X), Math.Abs(childNode.GetLocation().X + childNode.GetSize().Width - pos.X));
          if (num2 < num1 || treeNode1 == null)
          {
            treeNode1 = childNode;
            num1 = num2;
          }
        }
      }
      return treeNode1;
    }
    // Otherwise it climbs parents until it reaches depth 24 or the root, and returns null if depth
    // 24 is never reached.
    while (node.GetParent() != null && node.GetDepth() != 24)
      node = node.GetParent();
    return node.GetDepth() == 24 ? node : (ISyntaxToken) null;
  }

  private static ISyntaxToken GetMSNode(
    ISyntaxToken node,
    MsSqlNodeType nodeType)
  {
    // Searches depth-first in child order and returns the first node whose depth equals the
    // requested type; a leaf that doesn't match yields null.
    if (node.GetDepth() == (int) nodeType)
      return node;
    if (node.ChildCount() <= 0)
      return (ISyntaxToken) null;
    ISyntaxToken treeNode = (ISyntaxToken) null;
    foreach (object obj in node.GetChildList())
    {
      treeNode = SourceEditorForm.GetMSNode((ISyntaxToken) obj, nodeType);
      if (treeNode != null)
        return treeNode;
    }
    return treeNode;
  }

  private TextNode GetSyntaxElementByPos(Point pos)
  {
    return (TextNode) ((SyntaxHighlighter) this.mssqlParser1).GetItemAt(pos);
  }

  private void MemoryStatement() => this.prevStatement = this.syntaxtEdit.Text;

  /// <summary>
  /// Plain string comparison, so an edit that only changes whitespace still counts as a change.
  /// </summary>
  private bool IsStatementChanged() => this.prevStatement != this.syntaxtEdit.Text;

  protected override void Dispose(bool disposing)
  {
    // The components container also disposes the editor and the image list created with it.
    if (disposing && this.components != null)
      this.components.Dispose();
    base.Dispose(disposing);
  }

  /// <summary>
  /// Required method for Designer support - do not modify
  /// the contents of this method with the code editor.
  /// </summary>
  private void InitializeComponent()
  {
    this.resources = new System.ComponentModel.ComponentResourceManager(typeof (SourceEditorForm));
    this.Resources = new System.ComponentModel.ComponentResourceManager(typeof (SourceEditorForm));
    this.components = (IContainer) new System.ComponentModel.Container();
    TreeNode treeNode1 = new TreeNode("variable1", 3, 3);
    TreeNode treeNode2 = new TreeNode("variable1", 3, 3);
    TreeNode treeNode3 = new TreeNode("User Variable", new TreeNode[2]
    {
      treeNode1,
      treeNode2
    });
    TreeNode treeNode4 = new TreeNode("variable3", 3, 3);
    TreeNode treeNode5 = new TreeNode("variable4", 3, 3);
    TreeNode treeNode6 = new TreeNode("System Variables", 2, 2, new TreeNode[2]
    {
      treeNode4,
      treeNode5
    });
    this.syntaxtEdit = new ChartModel(this.components);
    this.mssqlParser1 = new SqlImageResources();
    this.tvObjects = new TreeView();
    this.imageList1 = new ImageList(this.components);
    this.tvVariables = new TreeView();
    this.pnTitle = new Panel();
    this.cbConnection = new ComboBox();
    this.lbConnection = new Label();
    this.splitContQuery = new SplitContainer();
    this.pnSqlEditor = new Panel();
    this.pnSyntaxEdit = new Panel();
    this.pnSqlEditorToolStrip = new Panel();
    this.toolStripSqlEditor = new ToolStrip();
    this.toolStripSqlEditorCaption = new ToolStripLabel();
    this.toolStripButtonExecuteQuery = new ToolStripButton();
    this.pnVarible = new Panel();
    this.sptProperties = new Splitter();
    this.pnProperties = new Panel();
    this.pnPropertyGrid = new Panel();
    this.pgProperties = new PropertyGrid();
    this.pnProperitiesCaption = new Panel();
    this.lbProperitiesCaption = new Label();
    this.pnVariableToolStrip = new Panel();
    this.toolStripVariable = new ToolStrip();
    this.toolStripVariableCaption = new ToolStripLabel();
    this.sptObjectsEditor = new Splitter();
    this.PnObjectsTree = new Panel();
    this.pnObjectTreeView = new Panel();
    this.PnObjectsTreeToolTip = new Panel();
    this.pnPnObjectsTreeToolBar = new Panel();
    this.toolStripObjectTree = new ToolStrip();
    this.toolStripObjectTreeCaption = new ToolStripLabel();
    this.toolStripButtonRefresh = new ToolStripButton();
    this.showAllSchemasButton = new ToolStripButton();
    this.pnBottom = new Panel();
    this.btOk = new Button();
    this.btCancel = new Button();
    this.pnMainF = new Panel();
    this.pnMain1 = new Panel();
    ((System.Windows.Forms.Control) this.pnTitle).SuspendLayout();
    this.splitContQuery.Panel1.SuspendLayout();
    this.splitContQuery.Panel2.SuspendLayout();
    ((System.Windows.Forms.Control) this.splitContQuery).SuspendLayout();
    ((System.Windows.Forms.Control) this.pnSqlEditor).SuspendLayout();
    ((System.Windows.Forms.Control) this.pnSyntaxEdit).SuspendLayout();
    ((System.Windows.Forms.Control) this.pnSqlEditorToolStrip).SuspendLayout();
    ((System.Windows.Forms.Control) this.toolStripSqlEditor).SuspendLayout();
    ((System.Windows.Forms.Control) this.pnVarible).SuspendLayout();
    ((System.Windows.Forms.Control) this.pnProperties).SuspendLayout();
    ((System.Windows.Forms.Control) this.pnPropertyGrid).SuspendLayout();
    ((System.Windows.Forms.Control) this.pnProperitiesCaption).SuspendLayout();
    ((System.Windows.Forms.Control) this.pnVariableToolStrip).SuspendLayout();
    ((System.Windows.Forms.Control) this.toolStripVariable).SuspendLayout();
    ((System.Windows.Forms.Control) this.PnObjectsTree).SuspendLayout();
    ((System.Windows.Forms.Control) this.pnObjectTreeView).SuspendLayout();
    ((System.Windows.Forms.Control) this.PnObjectsTreeToolTip).SuspendLayout();
    ((System.Windows.Forms.Control) this.pnPnObjectsTreeToolBar).SuspendLayout();
    ((System.Windows.Forms.Control) this.toolStripObjectTree).SuspendLayout();
    ((System.Windows.Forms.Control) this.pnBottom).SuspendLayout();
    ((System.Windows.Forms.Control) this.pnMainF).SuspendLayout();
    ((System.Windows.Forms.Control) this.pnMain1).SuspendLayout();
    ((System.Windows.Forms.Control) this).SuspendLayout();
    this.syntaxtEdit.BackColor = SystemColors.Window;
    this.syntaxtEdit.SetTextAlignment(TextAlignment.None);
    this.syntaxtEdit.Cursor = Cursors.IBeam;
    this.syntaxtEdit.Dock = DockStyle.Fill;
    this.syntaxtEdit.Font = new Font("Courier New", 10f);
    ((GutterControl) this.syntaxtEdit.Gutter()).SetOptions(RenderFlags.Flag1 | RenderFlags.Flag4 | RenderFlags.Flag5);
    ((GutterControl) this.syntaxtEdit.Gutter()).SetShowLineNumbers(false);
    this.syntaxtEdit.SetSyntaxParser((IParseContext) this.mssqlParser1);
    this.syntaxtEdit.Location = new Point(0, 0);
    this.syntaxtEdit.Name = "syntaxtEditQueryEditor";
    ((ILayoutModel) this.syntaxtEdit.Outlining()).SetLayoutValid(true);
    this.syntaxtEdit.Size = new Size(441, 422);
    this.syntaxtEdit.TabIndex = 1;
    this.syntaxtEdit.Text = "";
    this.syntaxtEdit.TextChanged += new EventHandler(this.syntaxtEditQueryEditor_TextChanged);
    this.syntaxtEdit.DragDrop += new DragEventHandler(this.syntaxtEditQueryEditor_DragDrop);
    this.syntaxtEdit.DragOver += new DragEventHandler(this.syntaxtEditQueryEditor_DragOver);
    ((SyntaxHighlighter) this.mssqlParser1).Delimiters = new char[1] { '.' };
    this.mssqlParser1.SetSyntaxType(0);
    ((SyntaxHighlighter) this.mssqlParser1).Parser = ScanFlags.AutoIndent | ScanFlags.Brackets | ScanFlags.Folding | ScanFlags.Highlight;
    this.mssqlParser1.LoadFromReader2(new System.IO.StringReader(this.resources.GetString("mssqlParser1.XmlScheme")));
    ((System.Windows.Forms.Control) this.tvObjects).BackColor = SystemColors.Window;
    this.tvObjects.BorderStyle = BorderStyle.None;
    this.tvObjects.Dock = DockStyle.Fill;
    this.tvObjects.HideSelection = false;
    this.tvObjects.ImageIndex = 0;
    this.tvObjects.ImageList = this.imageList1;
    this.tvObjects.Location = new Point(0, 0);
    this.tvObjects.Name = "tvObjects";
    this.tvObjects.SelectedImageIndex = 0;
    this.tvObjects.Size = new Size(201, 422);
    this.tvObjects.TabIndex = 1;
    this.tvObjects.ItemDrag += new ItemDragEventHandler(this.tvObjects_ItemDrag_1);
    this.tvObjects.AfterSelect += new TreeViewEventHandler(this.tvObjects_AfterSelect);
    this.tvObjects.MouseDown += new MouseEventHandler(this.tvObjects_MouseDown);
    this.imageList1.ImageStream = (ImageListStreamer) this.resources.GetObject("imageList1.ImageStream");
    this.imageList1.TransparentColor = Color.Transparent;
    this.imageList1.Images.SetKeyName(0, "Table.png");
    this.imageList1.Images.SetKeyName(1, "Column.png");
    this.imageList1.Images.SetKeyName(2, "Variable.png");
    this.imageList1.Images.SetKeyName(3, "Variables.png");
    this.imageList1.Images.SetKeyName(4, "Refresh.png");
    this.imageList1.Images.SetKeyName(5, "view.png");
    this.imageList1.Images.SetKeyName(6, "Schema.png");
    this.imageList1.Images.SetKeyName(7, "ShowAllSchemas.png");
    this.tvVariables.BorderStyle = BorderStyle.None;
    this.tvVariables.Dock = DockStyle.Top;
    this.tvVariables.ImageIndex = 2;
    this.tvVariables.ImageList = this.imageList1;
    this.tvVariables.Location = new Point(0, 25);
    this.tvVariables.Name = "tvVariables";
    treeNode1.ImageIndex = 3;
    treeNode1.Name = "Node2";
    treeNode1.SelectedImageIndex = 3;
    treeNode1.Text = "variable1";
    treeNode2.ImageIndex = 3;
    treeNode2.Name = "Node3";
    treeNode2.SelectedImageIndex = 3;
    treeNode2.Text = "variable1";
    treeNode3.ImageKey = "Variables.png";
    treeNode3.Name = "Node0";
    treeNode3.SelectedImageIndex = 2;
    treeNode3.Text = "User Variable";
    treeNode4.ImageIndex = 3;
    treeNode4.Name = "Node4";
    treeNode4.SelectedImageIndex = 3;
    treeNode4.Text = "variable3";
    treeNode5.ImageIndex = 3;
    treeNode5.Name = "Node5";
    treeNode5.SelectedImageIndex = 3;
    treeNode5.Text = "variable4";
    treeNode6.ImageIndex = 2;
    treeNode6.Name = "Node1";
    treeNode6.SelectedImageIndex = 2;
    treeNode6.Text = "System Variables";
    this.tvVariables.Nodes.AddRange(new TreeNode[2]
    {
      treeNode3,
      treeNode6
    });
    this.tvVariables.SelectedImageIndex = 2;
    this.tvVariables.Size = new Size(206, 201);
    this.tvVariables.TabIndex = 2;
    this.tvVariables.ItemDrag += new ItemDragEventHandler(this.tvObjects_ItemDrag);
    this.tvVariables.AfterSelect += new TreeViewEventHandler(this.tvVariables_AfterSelect);
    this.pnTitle.BackColor = SystemColors.Control;
    this.pnTitle.Controls.Add((System.Windows.Forms.Control) this.cbConnection);
    this.pnTitle.Controls.Add((System.Windows.Forms.Control) this.lbConnection);
    this.pnTitle.Dock = DockStyle.Top;
    this.pnTitle.Location = new Point(0, 0);
    this.pnTitle.Name = "pnTitle";
    this.pnTitle.Size = new Size(876, 50);
    this.pnTitle.TabIndex = 0;
    this.cbConnection.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
    this.cbConnection.BackColor = SystemColors.Window;
    this.cbConnection.DropDownHeight = 50;
    this.cbConnection.FormattingEnabled = true;
    this.cbConnection.IntegralHeight = false;
    this.cbConnection.Location = new Point(135, 15);
    this.cbConnection.Name = "cbConnection";
    this.cbConnection.Size = new Size(364, 21);
    this.cbConnection.TabIndex = 2;
    this.cbConnection.DropDown += new EventHandler(this.cbConnection_DropDown);
    this.cbConnection.SelectedIndexChanged += new EventHandler(this.cbConnection_SelectedIndexChanged);
    this.lbConnection.AutoSize = true;
    this.lbConnection.Location = new Point(12, 18);
    this.lbConnection.Name = "lbConnection";
    this.lbConnection.Size = new Size(88, 13);
    this.lbConnection.TabIndex = 1;
    this.lbConnection.Text = "Base &Connection:";
    this.splitContQuery.Dock = DockStyle.Fill;
    this.splitContQuery.Location = new Point(213, 0);
    this.splitContQuery.Name = "splitContQuery";
    this.splitContQuery.Panel1.Controls.Add((System.Windows.Forms.Control) this.pnSqlEditor);
    this.splitContQuery.Panel1MinSize = 200;
    this.splitContQuery.Panel2.Controls.Add((System.Windows.Forms.Control) this.pnVarible);
    this.splitContQuery.Size = new Size(659, 447);
    this.splitContQuery.SplitterDistance = 441;
    this.splitContQuery.SplitterWidth = 6;
    this.splitContQuery.TabIndex = 3;
    this.pnSqlEditor.Controls.Add((System.Windows.Forms.Control) this.pnSyntaxEdit);
    this.pnSqlEditor.Controls.Add((System.Windows.Forms.Control) this.pnSqlEditorToolStrip);
    this.pnSqlEditor.Dock = DockStyle.Fill;
    this.pnSqlEditor.Location = new Point(0, 0);
    this.pnSqlEditor.Name = "pnSqlEditor";
    this.pnSqlEditor.Size = new Size(441, 447);
    this.pnSqlEditor.TabIndex = 1;
    this.pnSyntaxEdit.Controls.Add((System.Windows.Forms.Control) this.syntaxtEdit);
    this.pnSyntaxEdit.Dock = DockStyle.Fill;
    this.pnSyntaxEdit.Location = new Point(0, 25);
    this.pnSyntaxEdit.Name = "pnSyntaxEdit";
    this.pnSyntaxEdit.Size = new Size(441, 422);
    this.pnSyntaxEdit.TabIndex = 2;
    this.pnSqlEditorToolStrip.Controls.Add((System.Windows.Forms.Control) this.toolStripSqlEditor);
    this.pnSqlEditorToolStrip.Dock = DockStyle.Top;
    this.pnSqlEditorToolStrip.Location = new Point(0, 0);
    this.pnSqlEditorToolStrip.Name = "pnSqlEditorToolStrip";
    this.pnSqlEditorToolStrip.Size = new Size(441, 25);
    this.pnSqlEditorToolStrip.TabIndex = 1;
    this.toolStripSqlEditor.Dock = DockStyle.Fill;
    ((ToolStrip) this.toolStripSqlEditor).GripStyle = ToolStripGripStyle.Hidden;
    ((ToolStrip) this.toolStripSqlEditor).Items.AddRange(new ToolStripItem[2]
    {
      (ToolStripItem) this.toolStripSqlEditorCaption,
      (ToolStripItem) this.toolStripButtonExecuteQuery
    });
    this.toolStripSqlEditor.Location = new Point(0, 0);
    this.toolStripSqlEditor.Name = "toolStripSqlEditor";
    this.toolStripSqlEditor.RenderMode = ToolStripRenderMode.System;
    ((ToolStrip) this.toolStripSqlEditor).Size = new Size(441, 25);
    this.toolStripSqlEditor.TabIndex = 1;
    this.toolStripSqlEditor.Text = "toolStrip2";
    ((ToolStripItem) this.toolStripSqlEditorCaption).Margin = new Padding(3, 1, 0, 2);
    this.toolStripSqlEditorCaption.Name = "toolStripSqlEditorCaption";
    this.toolStripSqlEditorCaption.Size = new Size(39, 22);
    this.toolStripSqlEditorCaption.Text = "Query";
    this.toolStripButtonExecuteQuery.Alignment = ToolStripItemAlignment.Right;
    this.toolStripButtonExecuteQuery.DisplayStyle = ToolStripItemDisplayStyle.Image;
    this.toolStripButtonExecuteQuery.Image = (Image) this.resources.GetObject("toolStripButtonExecuteQuery.Image");
    this.toolStripButtonExecuteQuery.ImageTransparentColor = Color.Magenta;
    this.toolStripButtonExecuteQuery.Name = "toolStripButtonExecuteQuery";
    this.toolStripButtonExecuteQuery.Size = new Size(23, 22);
    this.toolStripButtonExecuteQuery.Text = "Preview Data";
    this.toolStripButtonExecuteQuery.Click += new EventHandler(this.toolStripButtonExecuteQuery_Click);
    this.pnVarible.Controls.Add((System.Windows.Forms.Control) this.sptProperties);
    this.pnVarible.Controls.Add((System.Windows.Forms.Control) this.pnProperties);
    this.pnVarible.Controls.Add((System.Windows.Forms.Control) this.tvVariables);
    this.pnVarible.Controls.Add((System.Windows.Forms.Control) this.pnVariableToolStrip);
    this.pnVarible.Dock = DockStyle.Fill;
    this.pnVarible.Location = new Point(0, 0);
    this.pnVarible.Name = "pnVarible";
    this.pnVarible.Padding = new Padding(0, 0, 6, 0);
    this.pnVarible.Size = new Size(212, 447);
    this.pnVarible.TabIndex = 2;
    this.sptProperties.Dock = DockStyle.Top;
    this.sptProperties.Location = new Point(0, 226);
    this.sptProperties.Name = "sptProperties";
    this.sptProperties.Size = new Size(206, 3);
    this.sptProperties.TabIndex = 3;
    this.sptProperties.TabStop = false;
    this.pnProperties.Controls.Add((System.Windows.Forms.Control) this.pnPropertyGrid);
    this.pnProperties.Controls.Add((System.Windows.Forms.Control) this.pnProperitiesCaption);
    this.pnProperties.Dock = DockStyle.Fill;
    this.pnProperties.Location = new Point(0, 226);
    this.pnProperties.Name = "pnProperties";
    this.pnProperties.Size = new Size(206, 221);
    this.pnProperties.TabIndex = 4;
    this.pnPropertyGrid.Controls.Add((System.Windows.Forms.Control) this.pgProperties);
    this.pnPropertyGrid.Dock = DockStyle.Fill;
    this.pnPropertyGrid.Location = new Point(0, 25);
    this.pnPropertyGrid.Name = "pnPropertyGrid";
    this.pnPropertyGrid.Size = new Size(206, 196);
    this.pnPropertyGrid.TabIndex = 2;
    this.pgProperties.Dock = DockStyle.Fill;
    this.pgProperties.HelpVisible = false;
    this.pgProperties.Location = new Point(0, 0);
    this.pgProperties.Name = "pgProperties";
    this.pgProperties.PropertySort = PropertySort.NoSort;
    this.pgProperties.Size = new Size(206, 196);
    this.pgProperties.TabIndex = 1;
    this.pgProperties.ToolbarVisible = false;
    this.pnProperitiesCaption.Controls.Add((System.Windows.Forms.Control) this.lbProperitiesCaption);
    this.pnProperitiesCaption.Dock = DockStyle.Top;
    this.pnProperitiesCaption.Location = new Point(0, 0);
    this.pnProperitiesCaption.Name = "pnPropertiesCaption";
    this.pnProperitiesCaption.Size = new Size(206, 25);
    this.pnProperitiesCaption.TabIndex = 1;
    this.lbProperitiesCaption.Dock = DockStyle.Fill;
    this.lbProperitiesCaption.Location = new Point(0, 0);
    this.lbProperitiesCaption.Name = "lbPropertiesCaption";
    this.lbProperitiesCaption.Size = new Size(206, 25);
    this.lbProperitiesCaption.TabIndex = 1;
    this.lbProperitiesCaption.Text = "Properties";
    this.lbProperitiesCaption.TextAlign = ContentAlignment.MiddleLeft;
    this.pnVariableToolStrip.Controls.Add((System.Windows.Forms.Control) this.toolStripVariable);
    this.pnVariableToolStrip.Dock = DockStyle.Top;
    this.pnVariableToolStrip.Location = new Point(0, 0);
    this.pnVariableToolStrip.Name = "pnVariableToolStrip";
    this.pnVariableToolStrip.Size = new Size(206, 25);
    this.pnVariableToolStrip.TabIndex = 1;
    this.toolStripVariable.Dock = DockStyle.Fill;
    ((ToolStrip) this.toolStripVariable).GripStyle = ToolStripGripStyle.Hidden;
    ((ToolStrip) this.toolStripVariable).Items.AddRange(new ToolStripItem[1]
    {
      (ToolStripItem) this.toolStripVariableCaption
    });
    this.toolStripVariable.Location = new Point(0, 0);
    this.toolStripVariable.Name = "toolStripVariable";
    this.toolStripVariable.RenderMode = ToolStripRenderMode.System;
    ((ToolStrip) this.toolStripVariable).Size = new Size(206, 25);
    this.toolStripVariable.TabIndex = 0;
    this.toolStripVariable.Text = "Variables";
    ((ToolStripItem) this.toolStripVariableCaption).Margin = new Padding(3, 1, 0, 2);
    this.toolStripVariableCaption.Name = "toolStripVariableCaption";
    this.toolStripVariableCaption.Size = new Size(54, 22);
    this.toolStripVariableCaption.Text = "Variables";
    this.sptObjectsEditor.Location = new Point(207, 0);
    this.sptObjectsEditor.MinExtra = 400;
    this.sptObjectsEditor.MinSize = 150;
    this.sptObjectsEditor.Name = "sptObjectsEditor";
    this.sptObjectsEditor.Size = new Size(6, 447);
    this.sptObjectsEditor.TabIndex = 2;
    this.sptObjectsEditor.TabStop = false;
    this.PnObjectsTree.Controls.Add((System.Windows.Forms.Control) this.pnObjectTreeView);
    this.PnObjectsTree.Controls.Add((System.Windows.Forms.Control) this.PnObjectsTreeToolTip);
    this.PnObjectsTree.Dock = DockStyle.Left;
    this.PnObjectsTree.Location = new Point(0, 0);
    this.PnObjectsTree.Name = "PnObjectsTree";
    this.PnObjectsTree.Padding = new Padding(6, 0, 0, 0);
    this.PnObjectsTree.Size = new Size(207, 447);
    this.PnObjectsTree.TabIndex = 1;
    this.pnObjectTreeView.Controls.Add((System.Windows.Forms.Control) this.tvObjects);
    this.pnObjectTreeView.Dock = DockStyle.Fill;
    this.pnObjectTreeView.Location = new Point(6, 25);
    this.pnObjectTreeView.Name = "pnObjectTreeView";
    this.pnObjectTreeView.Size = new Size(201, 422);
    this.pnObjectTreeView.TabIndex = 2;
    this.PnObjectsTreeToolTip.Controls.Add((System.Windows.Forms.Control) this.pnPnObjectsTreeToolBar);
    this.PnObjectsTreeToolTip.Dock = DockStyle.Top;
    this.PnObjectsTreeToolTip.Location = new Point(6, 0);
    this.PnObjectsTreeToolTip.Name = "PnObjectsTreeToolTip";
    this.PnObjectsTreeToolTip.Size = new Size(201, 25);
    this.PnObjectsTreeToolTip.TabIndex = 1;
    this.pnPnObjectsTreeToolBar.Controls.Add((System.Windows.Forms.Control) this.toolStripObjectTree);
    this.pnPnObjectsTreeToolBar.Dock = DockStyle.Fill;
    this.pnPnObjectsTreeToolBar.Location = new Point(0, 0);
    this.pnPnObjectsTreeToolBar.Name = "pnPnObjectsTreeToolBar";
    this.pnPnObjectsTreeToolBar.Size = new Size(201, 25);
    this.pnPnObjectsTreeToolBar.TabIndex = 1;
    this.toolStripObjectTree.Dock = DockStyle.Fill;
    ((ToolStrip) this.toolStripObjectTree).GripStyle = ToolStripGripStyle.Hidden;
    ((ToolStrip) this.toolStripObjectTree).Items.AddRange(new ToolStripItem[3]
    {
      (ToolStripItem) this.toolStripObjectTreeCaption,
      (ToolStripItem) this.toolStripButtonRefresh,
      (ToolStripItem) this.showAllSchemasButton
    });
    this.toolStripObjectTree.Location = new Point(0, 0);
    this.toolStripObjectTree.Name = "toolStripObjectTree";
    this.toolStripObjectTree.RenderMode = ToolStripRenderMode.System;
    ((ToolStrip) this.toolStripObjectTree).Size = new Size(201, 25);
    this.toolStripObjectTree.TabIndex = 1;
    this.toolStripObjectTree.Text = "toolStrip1";
    this.toolStripObjectTreeCaption.Name = "toolStripObjectTreeCaption";
    this.toolStripObjectTreeCaption.Padding = new Padding(0, 0, 3, 0);
    this.toolStripObjectTreeCaption.Size = new Size(44, 22);
    this.toolStripObjectTreeCaption.Text = "Tables";
    this.toolStripButtonRefresh.Alignment = ToolStripItemAlignment.Right;
    this.toolStripButtonRefresh.DisplayStyle = ToolStripItemDisplayStyle.Image;
    this.toolStripButtonRefresh.Image = (Image) this.resources.GetObject("toolStripButtonRefresh.Image");
    this.toolStripButtonRefresh.ImageTransparentColor = Color.Magenta;
    this.toolStripButtonRefresh.Name = "toolStripButtonRefresh";
    this.toolStripButtonRefresh.Size = new Size(23, 22);
    this.toolStripButtonRefresh.Text = "Refresh Objects";
    this.toolStripButtonRefresh.Click += new EventHandler(this.toolStripButtonRefresh_Click);
    this.showAllSchemasButton.Alignment = ToolStripItemAlignment.Right;
    this.showAllSchemasButton.CheckOnClick = true;
    this.showAllSchemasButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
    this.showAllSchemasButton.Image = (Image) this.resources.GetObject("toolStripShowAllSchemas.Image");
    this.showAllSchemasButton.ImageTransparentColor = Color.Magenta;
    this.showAllSchemasButton.Name = "toolStripShowAllSchemas";
    this.showAllSchemasButton.Size = new Size(23, 22);
    this.showAllSchemasButton.Text = "Show all schemas";
    this.showAllSchemasButton.CheckedChanged += new EventHandler(this.toolStripShowAllSchemas_CheckedChanged);
    this.pnBottom.Controls.Add((System.Windows.Forms.Control) this.btOk);
    this.pnBottom.Controls.Add((System.Windows.Forms.Control) this.btCancel);
    this.pnBottom.Dock = DockStyle.Bottom;
    this.pnBottom.Location = new Point(0, 451);
    this.pnBottom.Name = "pnBottom";
    this.pnBottom.Size = new Size(876, 50);
    this.pnBottom.TabIndex = 2;
    this.btOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
    this.btOk.Location = new Point(708, 15);
    this.btOk.Name = "btOk";
    this.btOk.Size = new Size(75, 23);
    this.btOk.TabIndex = 1;
    this.btOk.Text = "OK";
    this.btOk.UseVisualStyleBackColor = true;
    this.btOk.Click += new EventHandler(this.btOk_Click);
    this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
    this.btCancel.DialogResult = DialogResult.Cancel;
    this.btCancel.Location = new Point(793, 15);
    this.btCancel.Name = "btCancel";
    this.btCancel.Size = new Size(75, 23);
    this.btCancel.TabIndex = 2;
    this.btCancel.Text = "Cancel";
    this.btCancel.UseVisualStyleBackColor = true;
    this.pnMainF.Controls.Add((System.Windows.Forms.Control) this.pnMain1);
    this.pnMainF.Controls.Add((System.Windows.Forms.Control) this.pnBottom);
    this.pnMainF.Dock = DockStyle.Fill;
    this.pnMainF.Location = new Point(0, 50);
    this.pnMainF.Name = "pnMainF";
    this.pnMainF.Size = new Size(876, 501);
    this.pnMainF.TabIndex = 1;
    this.pnMain1.BorderStyle = BorderStyle.Fixed3D;
    this.pnMain1.Controls.Add((System.Windows.Forms.Control) this.splitContQuery);
    this.pnMain1.Controls.Add((System.Windows.Forms.Control) this.sptObjectsEditor);
    this.pnMain1.Controls.Add((System.Windows.Forms.Control) this.PnObjectsTree);
    this.pnMain1.Dock = DockStyle.Fill;
    this.pnMain1.Location = new Point(0, 0);
    this.pnMain1.Name = "pnMain1";
    this.pnMain1.Size = new Size(876, 451);
    this.pnMain1.TabIndex = 1;
    this.AutoScaleDimensions = new SizeF(6f, 13f);
    this.AutoScaleMode = AutoScaleMode.Font;
    this.CancelButton = (IButtonControl) this.btCancel;
    this.ClientSize = new Size(876, 551);
    ((System.Windows.Forms.Control) this).Controls.Add((System.Windows.Forms.Control) this.pnMainF);
    ((System.Windows.Forms.Control) this).Controls.Add((System.Windows.Forms.Control) this.pnTitle);
    ((System.Windows.Forms.Control) this).MinimumSize = new Size(884, 578);
    this.Name = "SourceEditorBase";
    this.StartPosition = FormStartPosition.CenterScreen;
    this.Text = "Devart base Source Editor";
    ((System.Windows.Forms.Control) this.pnTitle).ResumeLayout(false);
    ((System.Windows.Forms.Control) this.pnTitle).PerformLayout();
    this.splitContQuery.Panel1.ResumeLayout(false);
    this.splitContQuery.Panel2.ResumeLayout(false);
    ((System.Windows.Forms.Control) this.splitContQuery).ResumeLayout(false);
    ((System.Windows.Forms.Control) this.pnSqlEditor).ResumeLayout(false);
    ((System.Windows.Forms.Control) this.pnSyntaxEdit).ResumeLayout(false);
    ((System.Windows.Forms.Control) this.pnSqlEditorToolStrip).ResumeLayout(false);
    ((System.Windows.Forms.Control) this.pnSqlEditorToolStrip).PerformLayout();
    ((System.Windows.Forms.Control) this.toolStripSqlEditor).ResumeLayout(false);
    ((System.Windows.Forms.Control) this.toolStripSqlEditor).PerformLayout();
    ((System.Windows.Forms.Control) this.pnVarible).ResumeLayout(false);
    ((System.Windows.Forms.Control) this.pnProperties).ResumeLayout(false);
    ((System.Windows.Forms.Control) this.pnPropertyGrid).ResumeLayout(false);
    ((System.Windows.Forms.Control) this.pnProperitiesCaption).ResumeLayout(false);
    ((System.Windows.Forms.Control) this.pnVariableToolStrip).ResumeLayout(false);
    ((System.Windows.Forms.Control) this.pnVariableToolStrip).PerformLayout();
    ((System.Windows.Forms.Control) this.toolStripVariable).ResumeLayout(false);
    ((System.Windows.Forms.Control) this.toolStripVariable).PerformLayout();
    ((System.Windows.Forms.Control) this.PnObjectsTree).ResumeLayout(false);
    ((System.Windows.Forms.Control) this.pnObjectTreeView).ResumeLayout(false);
    ((System.Windows.Forms.Control) this.PnObjectsTreeToolTip).ResumeLayout(false);
    ((System.Windows.Forms.Control) this.pnPnObjectsTreeToolBar).ResumeLayout(false);
    ((System.Windows.Forms.Control) this.pnPnObjectsTreeToolBar).PerformLayout();
    ((System.Windows.Forms.Control) this.toolStripObjectTree).ResumeLayout(false);
    ((System.Windows.Forms.Control) this.toolStripObjectTree).PerformLayout();
    ((System.Windows.Forms.Control) this.pnBottom).ResumeLayout(false);
    ((System.Windows.Forms.Control) this.pnMainF).ResumeLayout(false);
    ((System.Windows.Forms.Control) this.pnMain1).ResumeLayout(false);
    this.ResumeLayout(false);
  }
}
}
