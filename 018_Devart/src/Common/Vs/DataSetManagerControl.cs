using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using EnvDTE;
using EnvDTE80;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Data;
using MsUtils = Devart.Common.Vs.DesignHelpers;
using System.Xml;
using Microsoft.Win32;
using System.IO;
using System.Reflection;

namespace Devart.Common.Vs
{
  // 015 holds a namespace Devart.Common.Devart, which would hide the root Devart here.
  using Devart = global::Devart;
  class DataSetManagerControl : UserControl
  {
    System.Windows.Forms.ContextMenuStrip contextMenu;

    System.Windows.Forms.ToolStripMenuItem addNewToolStripMenuItem;
    System.Windows.Forms.ToolStripMenuItem editDataSetWithToolStripMenuItem;
    System.Windows.Forms.ToolStripMenuItem configureDataSetToolStripMenuItem;
    System.Windows.Forms.ToolStripMenuItem refreshToolStripMenuItem;
    private System.ComponentModel.IContainer components;

    System.Windows.Forms.ContextMenuStrip controlMenu;
    System.Windows.Forms.ToolStripSeparator toolSeparator;
    System.Windows.Forms.ToolStripMenuItem customizeMenuItem;
    System.Windows.Forms.ToolStripMenuItem detailsMenuItem;
    System.Windows.Forms.Panel panel;
    System.Windows.Forms.TreeView treeView;

    public static DTE Ide;
    Devart.Common.Design.IIdeProject currentProject;
    System.Windows.Forms.Timer refreshTimer;
    System.Windows.Forms.Design.IUIService uiService;
    bool needsRefresh = false;
    bool changesSettled = true;
    System.Windows.Forms.Panel borderToolBarPanel;
    System.Windows.Forms.Panel toolBarPanel;
    System.Windows.Forms.ToolStrip toolStrip;
    System.Windows.Forms.ToolStripButton addNewToolStripButton;
    System.Windows.Forms.ToolStripButton editDesignerToolStripButton;
    System.Windows.Forms.ToolStripButton editWizardToolStripButton;
    System.Windows.Forms.ToolStripButton refreshStripButton;
    System.Windows.Forms.ToolStripSeparator toolStripSeparator;
    System.Windows.Forms.ToolStripButton previewStripButton;
    System.Windows.Forms.ToolStripButton spacerButton2;
    System.Windows.Forms.ToolStripButton spacerButton1;
    System.Windows.Forms.ToolStripButton spacerButton3;
    System.Windows.Forms.ToolStripMenuItem allLinkMenuItem;
    System.Windows.Forms.ToolStripSeparator toolSeparator1;
    System.ComponentModel.Design.IDesignerHost activeDesignerHost;

    public DataSetManagerControl(IDesignerEventService designerEventService, System.Windows.Forms.Design.IUIService uiService)
    {
      this.uiService = uiService;
      DTE _dte = Ide;
      IDesignerHost _undesignerHost;
      Design.IIdeProject _unprj;
      string _unresourceFileName;

      Design.VsIdeProject.GetCurrentProject(_dte, out _undesignerHost, out _unprj,
        out _unresourceFileName);
      activeDesignerHost = _undesignerHost;

      //
      // Required for Windows.Forms Class Composition Designer support
      //
      InitializeComponent();

      this.treeView.Nodes.Clear();
      this.treeView.TreeViewNodeSorter = new NodeSorter();

      currentProject = _unprj;
      RefreshTree();
      designerEventService.ActiveDesignerChanged += new ActiveDesignerEventHandler(this.OnActiveDesignerChanged);
      GlobalComponentsCache.ComponentAdded += new ComponentAddedEventHandler(this.OnGlobalComponentAdded);
      GlobalComponentsCache.ComponentRemoved += new ComponentRemovedEventHandler(this.OnGlobalComponentRemoved);
      if (_undesignerHost != null)
      {
        IComponentChangeService changeService = (IComponentChangeService)_undesignerHost.GetService(typeof(IComponentChangeService));
        changeService.ComponentRename += new ComponentRenameEventHandler(this.OnComponentRename);
        changeService.ComponentChanged += new ComponentChangedEventHandler(this.OnComponentChanged);
      }

      previewStripButton.Enabled = false;
      editDataSetWithToolStripMenuItem.Enabled = false;

      configureDataSetToolStripMenuItem.Enabled = false;

      editWizardToolStripButton.Enabled = false;
      editDesignerToolStripButton.Enabled = false;
      editDataSetWithToolStripMenuItem.Enabled = false;


      if (_unprj == null)
      {
        addNewToolStripButton.Enabled = false;
        addNewToolStripMenuItem.Enabled = false;
      }
      else
      {
        addNewToolStripButton.Enabled = true;
        addNewToolStripMenuItem.Enabled = true;
      }

      ContextMenuStrip menuStrip = this.contextMenu;
      System.Windows.Forms.ToolStrip strip = this.toolStrip;
      System.Windows.Forms.ToolStripProfessionalRenderer professionalRenderer = new System.Windows.Forms.ToolStripProfessionalRenderer(new Devart.Common.Design.DataSetManagerColorTable());
      System.Windows.Forms.ToolStripRenderer renderer = professionalRenderer;
      strip.Renderer = professionalRenderer;
      menuStrip.Renderer = renderer;
      this.controlMenu.Renderer = new System.Windows.Forms.ToolStripProfessionalRenderer(new Devart.Common.Design.DataSetManagerColorTable());

      refreshTimer.Enabled = true;
    }
    private void OnActiveDesignerChanged(object sender, ActiveDesignerEventArgs e)
    {
      DTE _dte = Ide;
      IDesignerHost _undesignerHost;
      Design.IIdeProject _unprj;
      string _unresourceFileName;
      Design.VsIdeProject.GetCurrentProject(_dte, out _undesignerHost,
        out _unprj, out _unresourceFileName);

      activeDesignerHost = e.NewDesigner;

      if (_unprj == null)
      {
        addNewToolStripButton.Enabled = false;
        addNewToolStripMenuItem.Enabled = false;
      }
      else
      {
        addNewToolStripButton.Enabled = true;
        addNewToolStripMenuItem.Enabled = true;
      }
      if (_unprj == null || !_unprj.Equals(currentProject))
      {
        currentProject = _unprj;
        this.treeView.Nodes.Clear();
        this.RefreshTree();
      }
      if (e.NewDesigner != null)
      {
        if (e.NewDesigner.RootComponent is Form || e.NewDesigner.RootComponent is UserControl)
        {
          IComponentChangeService changeService = (IComponentChangeService)e.NewDesigner.GetService(typeof(IComponentChangeService));
          changeService.ComponentRename += new ComponentRenameEventHandler(this.OnComponentRename);
          changeService.ComponentChanged += new ComponentChangedEventHandler(this.OnComponentChanged);
          this.treeView.BeginUpdate();
          this.SyncNodes(this.treeView.Nodes);
          this.treeView.EndUpdate();
        }
      }
    }
    void OnComponentChanged(object sender, ComponentChangedEventArgs e)
    {
      Type _un__type = e.Component.GetType();
      if (typeof(DbDataSet).IsAssignableFrom(_un__type) || (_un__type.IsAssignableFrom(typeof(DataColumn))
        && (e.Member.Name == "DataType" || e.Member.Name == "ColumnName" || e.Member.Name == "Expression"))
        || typeof(DbDataTable).IsAssignableFrom(_un__type))
      {
        this.needsRefresh = true; this.changesSettled = false;
      }
    }
    private void OnGlobalComponentAdded(IComponent component)
    {
      if (component != null && typeof(DbDataSet).IsAssignableFrom(component.GetType()) && component.Site != null)
      {
        IComponent rootComponent = component.Site.Container.Components[0];
        if (this.treeView.Nodes[(rootComponent.Site.Name + ".") + component.Site.Name] == null)
        {
          ((DataSet)((DbDataSet)component)).Tables.CollectionChanged += new CollectionChangeEventHandler(this.OnTablesChanged);
          ((DataSet)((DbDataSet)component)).Relations.CollectionChanged += new CollectionChangeEventHandler(this.OnRelationsChanged);
          ArrayList _undataSetList = new ArrayList(); _undataSetList.Add(component);
          this.treeView.BeginUpdate();
          this.AddDataSetNodes(_undataSetList);
          this.treeView.EndUpdate();
        }
        foreach (DbDataTable table in ((DataSet)((DbDataSet)component)).Tables)
        {
          for (int i = 0; i < treeView.Nodes.Count; i++)
          {
            DataSetNodeTag _undataNode = treeView.Nodes[i].Tag as DataSetNodeTag;
            if (_undataNode != null && !_undataNode.IsMarked && _undataNode.Source is DbDataTable && _undataNode.Source == (object)table)
            {
              treeView.Nodes.Remove(treeView.Nodes[i]);
            }
          }
        }
      }
      else if (typeof(DbDataTable).IsAssignableFrom(component.GetType()))
      {
        if (component is DbDataTable && ((DataTable)((DbDataTable)component)).DataSet == null && ((DbDataTable)component).Site != null)
        {
          IComponent rootComponent = component.Site.Container.Components[0];
          if (this.treeView.Nodes[(rootComponent.Site.Name + ".") + component.Site.Name] == null)
          {
            DataTable _unadataTable = component as DataTable;
            Type _undataColumnEditorType = null;
            string _undataColumnEditorName = null;

            Devart.Common.Vs.NameTypeMap _undataColumnEditor = this.GetColumnEditors("System.Collections.IList");
            if (_undataColumnEditor != null && _undataColumnEditor.Count > 0)
            {
              _undataColumnEditorType = _undataColumnEditor[0];
              _undataColumnEditorName = (string)_undataColumnEditor.Names[0];
            }
            this.treeView.BeginUpdate();
            TreeNode tableNode = new TreeNode(rootComponent.Site.Name + "." + _unadataTable.Site.Name);
            this.treeView.Nodes.Add(tableNode);
            tableNode.Name = rootComponent.Site.Name + "." + _unadataTable.Site.Name;
            tableNode.Tag = new Devart.Common.Vs.DataSetNodeTag(_unadataTable, _undataColumnEditorType, _undataColumnEditorName);
            this.AddTableChildNodes(_unadataTable, tableNode, _undataColumnEditorType, _undataColumnEditorName, null);
            this.treeView.EndUpdate();
          }
        }
      }
    }
    private void OnRelationsChanged(object sender, CollectionChangeEventArgs e)
    {
      this.needsRefresh = true; this.changesSettled = false;
    }
    private void OnTablesChanged(object sender, CollectionChangeEventArgs e)
    {
      for (int i = treeView.Nodes.Count - 1; i >= 0; i--)
      {
        if (((DataSetNodeTag)this.treeView.Nodes[i].Tag).Source == e.Element)
        {
          treeView.Nodes.RemoveAt(i);
          break;
        }
      }
      if (e.Element != null && ((DataTable)e.Element).DataSet != null)
      {
        for (int j = treeView.Nodes.Count - 1; j >= 0; j--)
        {
          if (((Devart.Common.Vs.DataSetNodeTag)treeView.Nodes[j].Tag).Source == ((DataTable)e.Element).DataSet)
          {
            TreeNode _undTable = new TreeNode(((DataTable)e.Element).TableName);
            this.treeView.Nodes[j].Nodes.Add(_undTable);

            Type _undColumnEditorType = null;
            string _undColumnEditorName = null;

            Devart.Common.Vs.NameTypeMap _undColumnEditor = this.GetColumnEditors("System.Collections.IList");
            if (_undColumnEditor != null && _undColumnEditor.Count > 0)
            {
              _undColumnEditorType = _undColumnEditor[0];
              _undColumnEditorName = (string)_undColumnEditor.Names[0];
            }
            _undTable.Tag = new Devart.Common.Vs.DataSetNodeTag(e.Element, _undColumnEditorType, _undColumnEditorName);
            this.AddTableChildNodes((DataTable)e.Element, _undTable, _undColumnEditorType, _undColumnEditorName, null);
          }
        }
      }
    }
    private void OnGlobalComponentRemoved(IComponent component)
    {
      if (typeof(DbDataSet).IsAssignableFrom(component.GetType()) || typeof(DbDataTable).IsAssignableFrom(component.GetType()))
      {
        for (int i = treeView.Nodes.Count - 1; i >= 0; i--)
        {
          if (((Devart.Common.Vs.DataSetNodeTag)treeView.Nodes[i].Tag).Source == component)
          {
            treeView.Nodes.Remove(treeView.Nodes[i]);
          }
        }
      }
      if (this.treeView.Nodes.Count == 0)
      {
        previewStripButton.Enabled = false;
        editDataSetWithToolStripMenuItem.Enabled = false;
        configureDataSetToolStripMenuItem.Enabled = false;
        editWizardToolStripButton.Enabled = false;
        editDesignerToolStripButton.Enabled = false;
        editDataSetWithToolStripMenuItem.Enabled = false;

      }
    }
    private void OnComponentRename(object sender, ComponentRenameEventArgs e)
    {
      if (typeof(DbDataSet).IsAssignableFrom(e.Component.GetType()) || typeof(DbDataTable).IsAssignableFrom(e.Component.GetType()))
      {
        IComponent rootComponent = ((IComponent)e.Component).Site.Container.Components[0];
        TreeNode _treeNode = this.treeView.Nodes[(rootComponent.Site.Name + ".") + e.OldName];
        if (_treeNode != null)
        {
          _treeNode.Text = (rootComponent.Site.Name + ".") + e.NewName;
          _treeNode.Name = (rootComponent.Site.Name + ".") + e.NewName;
        }
      }
      if (e.Component is Form)
      {
        for (int i = 0; i < this.treeView.Nodes.Count; i++)
        {
          if (((IComponent)((Devart.Common.Vs.DataSetNodeTag)this.treeView.Nodes[i].Tag).Source).Site.Container.Components[0] == e.Component)
          {
            this.treeView.Nodes[i].Text = e.NewName + "." + ((IComponent)((Devart.Common.Vs.DataSetNodeTag)this.treeView.Nodes[i].Tag).Source).Site.Name;
            this.treeView.Nodes[i].Name = e.NewName + "." + ((IComponent)((Devart.Common.Vs.DataSetNodeTag)this.treeView.Nodes[i].Tag).Source).Site.Name;
          }
        }
      }
    }
    void SyncNodes(TreeNodeCollection nodes)
    {
      for (int i = nodes.Count - 1; i >= 0; i--)
      {
        TreeNode _undataSetNode = nodes[i];
        if (((DataSetNodeTag)_undataSetNode.Tag).Source is DataSet)
        {
          DataSet ds = (DataSet)((DataSetNodeTag)_undataSetNode.Tag).Source;
          if (ds.Site == null)
          {
            nodes.Remove(_undataSetNode);
            continue;
          }
          if (_undataSetNode.Nodes.Count != ds.Tables.Count)
          {
            for (int j = 0; j < ds.Tables.Count; j++)
            {
              int tableMatchCount = _undataSetNode.Nodes.Count;
              for (int i1 = 0; i1 < _undataSetNode.Nodes.Count; i1++)
              {
                if (((DataSetNodeTag)_undataSetNode.Nodes[i1].Tag).Source != ds.Tables[j])
                {
                  tableMatchCount--;
                }
              }
              if (tableMatchCount == 0)
              {
                Type _undColumnEditorType = null;
                string _undColumnEditorName = null;

                Devart.Common.Vs.NameTypeMap _undColumnEditor = this.GetColumnEditors("System.Collections.IList");
                if (_undColumnEditor != null && _undColumnEditor.Count > 0)
                {
                  _undColumnEditorType = _undColumnEditor[0];
                  _undColumnEditorName = (string)_undColumnEditor.Names[0];
                }
                TreeNode tableNode = new TreeNode(ds.Tables[j].TableName);
                _undataSetNode.Nodes.Add(tableNode);
                tableNode.Tag = new Devart.Common.Vs.DataSetNodeTag(ds.Tables[j], _undColumnEditorType, _undColumnEditorName);
                this.AddTableChildNodes(ds.Tables[j], tableNode, _undColumnEditorType, _undColumnEditorName, null);
              }
            }
          }
          this.SyncNodes(_undataSetNode.Nodes);
        }
        if (((DataSetNodeTag)_undataSetNode.Tag).Source is DataTable)
        {
          DataTable _unadataTable = (DataTable)((DataSetNodeTag)_undataSetNode.Tag).Source;
          Devart.Common.Vs.DataSetNodeTag _undataNode = (Devart.Common.Vs.DataSetNodeTag)_undataSetNode.Tag;
          if (_unadataTable.Site == null && _unadataTable.DataSet == null)
          {
            nodes.Remove(_undataSetNode);
            continue;
          }
          if (_unadataTable.DataSet != null && _undataSetNode.Text != _unadataTable.TableName)
          {
            _undataSetNode.Text = _unadataTable.TableName;
          }
          for (int j = 0; j < _unadataTable.Columns.Count; j++)
          {
            int columnMatchCount = _undataSetNode.Nodes.Count;
            for (int i2 = 0; i2 < _undataSetNode.Nodes.Count; i2++)
            {
              if (((DataSetNodeTag)_undataSetNode.Nodes[i2].Tag).Source != _unadataTable.Columns[j])
              {
                columnMatchCount--;
              }
            }
            if (columnMatchCount == 0)
            {
              TreeNode columnNode = new TreeNode(_unadataTable.Columns[j].ColumnName);
              if (_unadataTable.Columns[j].Expression != null && this.IsParentExpression(_unadataTable.Columns[j].Expression)
                && _undataNode.Relation != null)
              {
                columnNode.Tag = new Devart.Common.Vs.DataSetNodeTag(_unadataTable.Columns[j], typeof(System.Windows.Forms.ComboBox), "ExpressionColumn");
              }
              else
              {
                Type _unaColumnEditorType = null;
                string _unaColumnEditorName = "";

                if (_undataNode.Kind != "ParentRelation")
                {
                  Devart.Common.Vs.NameTypeMap _unaColumnEditor = this.GetColumnEditors(_unadataTable.Columns[j].DataType.FullName);
                  if (_unaColumnEditor.Count == 0)
                  {
                    _unaColumnEditor = this.GetColumnEditors("Microsoft.VSDesigner.Data.BindManager.Other");
                  }
                  if (_unaColumnEditor != null && _unaColumnEditor.Count > 0)
                  {
                    _unaColumnEditorType = _unaColumnEditor[0];
                    _unaColumnEditorName = (string)_unaColumnEditor.Names[0];
                  }
                }
                else
                {
                  _unaColumnEditorName = "ParentRelationColumn"; _unaColumnEditorType = typeof(System.Windows.Forms.ComboBox);
                }
                if (_undataNode.Relation == null)
                {
                  columnNode.Tag = new Devart.Common.Vs.DataSetNodeTag(_unadataTable.Columns[j], _unaColumnEditorType, _unaColumnEditorName);
                }
                else
                {
                  columnNode.Tag = new Devart.Common.Vs.DataSetNodeTag(_unadataTable.Columns[j], _unadataTable.Columns[j], _undataNode.Relation, _unaColumnEditorType, _unaColumnEditorName);

                }
              }
              _undataSetNode.Nodes.Add(columnNode);
            }
          }
          this.SyncNodes(_undataSetNode.Nodes);
          for (int j = _undataSetNode.Nodes.Count - 1; j >= 0; j--)
          {
            if (((DataSetNodeTag)_undataSetNode.Nodes[j].Tag).Source is DbDataTable)
            {
              bool delFlag = true;
              if (((DataSetNodeTag)_undataSetNode.Nodes[j].Tag).Kind == "ParentRelation")
              {
                foreach (DataRelation parentRelation in _unadataTable.ParentRelations)
                {
                  if (((DataSetNodeTag)_undataSetNode.Nodes[j].Tag).Relation == parentRelation && ((DataSetNodeTag)_undataSetNode.Nodes[j].Tag).Source == parentRelation.ParentTable)
                  {
                    delFlag = false;
                    break;
                  }
                }
              }
              else
              {
                foreach (DataRelation childRelation in _unadataTable.ChildRelations)
                {
                  if (((DataSetNodeTag)_undataSetNode.Nodes[j].Tag).Owner == _unadataTable && ((DataSetNodeTag)_undataSetNode.Nodes[j].Tag).Relation == childRelation && ((DataSetNodeTag)_undataSetNode.Nodes[j].Tag).Source == childRelation.ChildTable)
                  {
                    delFlag = false;
                    break;
                  }
                }
              }
              if (delFlag)
              {
                _undataSetNode.Nodes.Remove(_undataSetNode.Nodes[j]);
              }
            }
          }
          if (_undataNode.Kind != "ParentRelation" && _undataNode.Relation == null)
          {
            foreach (DataRelation childRelation in _unadataTable.ChildRelations)
            {
              int childMatchCount = _undataSetNode.Nodes.Count;
              for (int k = 0; k < _undataSetNode.Nodes.Count; k++)
              {
                if (((DataSetNodeTag)_undataSetNode.Nodes[k].Tag).Owner != _unadataTable ||
                  ((DataSetNodeTag)_undataSetNode.Nodes[k].Tag).Relation != childRelation ||
                  ((DataSetNodeTag)_undataSetNode.Nodes[k].Tag).Source != childRelation.ChildTable)
                {
                  childMatchCount--;
                }
              }
              if (childMatchCount == 0)
              {
                Type _undColumnEditorType = null;
                string _undColumnEditorName = null;
                Devart.Common.Vs.NameTypeMap _undColumnEditor = this.GetColumnEditors("System.Collections.IList");
                if (_undColumnEditor != null && _undColumnEditor.Count > 0)
                {
                  _undColumnEditorType = _undColumnEditor[0];
                  _undColumnEditorName = (string)_undColumnEditor.Names[0];
                }
                TreeNode childNode = new TreeNode(childRelation.ChildTable.TableName);
                _undataSetNode.Nodes.Add(childNode);
                childNode.Tag = new Devart.Common.Vs.DataSetNodeTag(childRelation.ChildTable, _unadataTable, childRelation, _undColumnEditorType, _undColumnEditorName);
                Devart.Common.Vs.DesignHelpers.SetExpandable(childNode, true);
              }
            }
          }
          if (_undataNode.Relation == null)
          {
            foreach (DataRelation parentRelation in _unadataTable.ParentRelations)
            {
              int parentMatchCount = _undataSetNode.Nodes.Count;
              for (int k = 0; k < _undataSetNode.Nodes.Count; k++)
              {
                if (((DataSetNodeTag)_undataSetNode.Nodes[k].Tag).Relation != parentRelation ||
                  ((DataSetNodeTag)_undataSetNode.Nodes[k].Tag).Source != parentRelation.ParentTable)
                {
                  parentMatchCount--;
                }
              }
              if (parentMatchCount == 0)
              {
                TreeNode parentNode = new TreeNode(parentRelation.ParentTable.TableName);
                _undataSetNode.Nodes.Add(parentNode);
                parentNode.Tag = new Devart.Common.Vs.DataSetNodeTag(parentRelation.ParentTable, parentRelation.ParentTable, parentRelation, null, "ParentRelation");
                Devart.Common.Vs.DesignHelpers.SetExpandable(parentNode, true);
              }
            }
          }
        }
        if (((DataSetNodeTag)_undataSetNode.Tag).Source is DataColumn)
        {
          DataColumn _unadataColumn = (DataColumn)((DataSetNodeTag)_undataSetNode.Tag).Source;
          Devart.Common.Vs.DataSetNodeTag _undataNode = (Devart.Common.Vs.DataSetNodeTag)_undataSetNode.Tag;
          if (_unadataColumn.Table == null)
          {
            nodes.Remove(_undataSetNode);
          }
          else
          {
            if (_undataSetNode.Text != _unadataColumn.ColumnName)
            {
              _undataSetNode.Text = _unadataColumn.ColumnName;
            }
            if (_undataNode.Kind == "ParentRelationColumn")
            {
              return;
            }
            if (_unadataColumn.Expression != null && this.IsParentExpression(_unadataColumn.Expression) && _undataNode.Relation == null)
            {
              _undataSetNode.Tag = new Devart.Common.Vs.DataSetNodeTag(_unadataColumn, typeof(System.Windows.Forms.ComboBox), "ExpressionColumn");
            }
            else
            {
              Type _unaColumnEditorType = null;
              string _unaColumnEditorName = "";

              Devart.Common.Vs.NameTypeMap _unaColumnEditor = this.GetColumnEditors(_unadataColumn.DataType.FullName);
              if (_unaColumnEditor.Count == 0)
              {
                _unaColumnEditor = this.GetColumnEditors("Microsoft.VSDesigner.Data.BindManager.Other");
              }
              if (_unaColumnEditor != null && _unaColumnEditor.Count > 0)
              {
                _unaColumnEditorType = _unaColumnEditor[0];
                _unaColumnEditorName = (string)_unaColumnEditor.Names[0];
              }
              if (_undataNode.Kind == "ExpressionColumn" || (_undataNode.Kind != "[None]" && _unaColumnEditor.TypeFor(_undataNode.Kind) == null))
              {
                _undataSetNode.Tag = new Devart.Common.Vs.DataSetNodeTag(_unadataColumn, _unaColumnEditorType, _unaColumnEditorName);
              }
            }
          }
        }
      }
      this.treeView.Sort();
    }
    //
    // Called from this class's constructor and also when activeDesigner is changed, 
    // Updates the treeview
    //
    private void RefreshTree()
    {
      DTE _dte = Ide;
      IDesignerHost _undesignerHost;
      Design.IIdeProject _unprj;
      string _unresourceFileName;
      Design.VsIdeProject.GetCurrentProject(
        _dte, out _undesignerHost, out _unprj, out _unresourceFileName);

      if (_unprj == null)
      {
        currentProject = null;
        this.treeView.Nodes.Clear();
        previewStripButton.Enabled = false;
        editDataSetWithToolStripMenuItem.Enabled = false;
        configureDataSetToolStripMenuItem.Enabled = false;
        editWizardToolStripButton.Enabled = false;
        editDesignerToolStripButton.Enabled = false;
        editDataSetWithToolStripMenuItem.Enabled = false;
        return;
      }

      for (int i = treeView.Nodes.Count - 1; i >= 0; i--)
      {
        if (((System.ComponentModel.MarshalByValueComponent)((Devart.Common.Vs.DataSetNodeTag)this.treeView.Nodes[i].Tag).Source).Site == null)
        {
          treeView.Nodes.RemoveAt(i);
        }
      }
      ArrayList _undataSetList = GlobalComponentsCache.GetObjects(typeof(DbDataSet), _unprj.Name);
      ArrayList _undelList = new ArrayList();
      if (_undataSetList != null)
      {
        for (int i = 0; i < _undataSetList.Count; i++)
        {
          IComponent rootComponent = ((DataSet)_undataSetList[i]).Site == null || ((DataSet)_undataSetList[i]).Site.Container.Components.Count == 0 ? null : ((DataSet)_undataSetList[i]).Site.Container.Components[0];
          if (rootComponent != null && this.treeView.Nodes[(rootComponent.Site.Name + ".") + ((DataSet)_undataSetList[i]).Site.Name] == null)
          {
            _undelList.Add(_undataSetList[i]);
          }
        }
        this.AddDataSetNodes(_undelList);
      }

      ArrayList _undataTableList = GlobalComponentsCache.GetObjects(typeof(DbDataTable), _unprj.Name);
      if (_undataTableList != null)
      {
        Type _undataColumnEditorType = null;
        string _undataColumnEditorName = null;

        Devart.Common.Vs.NameTypeMap _undataColumnEditor = this.GetColumnEditors("System.Collections.IList");
        if (_undataColumnEditor != null && _undataColumnEditor.Count > 0)
        {
          _undataColumnEditorType = _undataColumnEditor[0];
          _undataColumnEditorName = (string)_undataColumnEditor.Names[0];
        }
        foreach (DataTable _undataTable in _undataTableList)
        {
          IComponent rootComponent = _undataTable.Site.Container.Components[0];
          if ((_undataTable.DataSet == null) && (treeView.Nodes[(rootComponent.Site.Name + ".") + _undataTable.Site.Name] == null))
          {
            TreeNode tableNode = new TreeNode(rootComponent.Site.Name + "." + _undataTable.Site.Name);
            this.treeView.Nodes.Add(tableNode);
            tableNode.Name = rootComponent.Site.Name + "." + _undataTable.Site.Name;
            tableNode.Tag = new DataSetNodeTag(_undataTable, _undataColumnEditorType, _undataColumnEditorName);
            this.AddTableChildNodes((DataTable)_undataTable, tableNode, _undataColumnEditorType, _undataColumnEditorName, null);
          }
        }
        this.treeView.Sort();
      }
      if (treeView.Nodes.Count == 0 || treeView.SelectedNode == null)
      {
        previewStripButton.Enabled = false;
        editDataSetWithToolStripMenuItem.Enabled = false;
        configureDataSetToolStripMenuItem.Enabled = false;
        editWizardToolStripButton.Enabled = false;
        editDesignerToolStripButton.Enabled = false;
        editDataSetWithToolStripMenuItem.Enabled = false;
      }
    }
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }
    protected override bool ProcessDialogChar(char charCode)
    {
      if (charCode != ' ' && this.ProcessMnemonic(charCode))
      {
        return true;
      }
      return base.ProcessDialogChar(charCode);
    }

    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();

      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataSetManagerControl));

      this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.addNewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.editDataSetWithToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.configureDataSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();

      this.controlMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.detailsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolSeparator = new System.Windows.Forms.ToolStripSeparator();
      this.allLinkMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.customizeMenuItem = new System.Windows.Forms.ToolStripMenuItem();

      this.panel = new Panel();
      this.treeView = new System.Windows.Forms.TreeView();
      this.refreshTimer = new System.Windows.Forms.Timer(this.components);

      this.borderToolBarPanel = new System.Windows.Forms.Panel();
      this.toolBarPanel = new System.Windows.Forms.Panel();
      this.toolStrip = new System.Windows.Forms.ToolStrip();
      this.spacerButton1 = new System.Windows.Forms.ToolStripButton();
      this.addNewToolStripButton = new System.Windows.Forms.ToolStripButton();
      this.editDesignerToolStripButton = new System.Windows.Forms.ToolStripButton();
      this.editWizardToolStripButton = new System.Windows.Forms.ToolStripButton();
      this.refreshStripButton = new System.Windows.Forms.ToolStripButton();
      this.spacerButton3 = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
      this.spacerButton2 = new System.Windows.Forms.ToolStripButton();
      this.previewStripButton = new System.Windows.Forms.ToolStripButton();
      this.contextMenu.SuspendLayout();
      this.controlMenu.SuspendLayout();
      this.panel.SuspendLayout();
      this.borderToolBarPanel.SuspendLayout();
      this.toolBarPanel.SuspendLayout();
      this.toolStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // contextMenu
      // 
      this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
		this.addNewToolStripMenuItem, this.editDataSetWithToolStripMenuItem, this.configureDataSetToolStripMenuItem,  this.refreshToolStripMenuItem});

      this.contextMenu.Name = "contextMenu";
      this.contextMenu.Size = new System.Drawing.Size(249, 92);
      this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnContextMenuOpening);
      this.contextMenu.Closing += new ToolStripDropDownClosingEventHandler(this.OnContextMenuClosing);
      // 
      // addNewToolStripMenuItem
      // 
      this.addNewToolStripMenuItem.AccessibleDescription = "";
      this.addNewToolStripMenuItem.Image = (System.Drawing.Image)(resources.GetObject("addNewToolStripMenuItem.Image"));
      this.addNewToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.addNewToolStripMenuItem.Name = "addNewToolStripMenuItem";
      this.addNewToolStripMenuItem.ShortcutKeyDisplayString = "";
      this.addNewToolStripMenuItem.Size = new System.Drawing.Size(248, 22);
      this.addNewToolStripMenuItem.Text = "Add New DataSet";
      this.addNewToolStripMenuItem.Click += new System.EventHandler(this.OnAddNewDataSet);
      // 
      // editDataSetWithToolStripMenuItem
      // 
      this.editDataSetWithToolStripMenuItem.Image = (System.Drawing.Image)(resources.GetObject("editDataSetWithToolStripMenuItem.Image"));
      this.editDataSetWithToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Fuchsia;
      this.editDataSetWithToolStripMenuItem.Name = "editDataSetWithToolStripMenuItem";
      this.editDataSetWithToolStripMenuItem.Size = new System.Drawing.Size(248, 22);
      this.editDataSetWithToolStripMenuItem.Text = "Edit DataSet with Designer";
      this.editDataSetWithToolStripMenuItem.Click += new System.EventHandler(this.OnEditDataSetWithDesigner);
      // 
      // configureDataSetToolStripMenuItem
      // 
      this.configureDataSetToolStripMenuItem.Image = (System.Drawing.Image)(resources.GetObject("configureDataSetToolStripMenuItem.Image"));
      this.configureDataSetToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Fuchsia;
      this.configureDataSetToolStripMenuItem.Name = "configureDataSetToolStripMenuItem";
      this.configureDataSetToolStripMenuItem.Size = new System.Drawing.Size(248, 22);
      this.configureDataSetToolStripMenuItem.Text = "Configure DataSet with Wizard... ";
      this.configureDataSetToolStripMenuItem.Click += new System.EventHandler(this.OnConfigureDataSet);
      // 
      // refreshToolStripMenuItem
      // 
      this.refreshToolStripMenuItem.Image = (System.Drawing.Image)(resources.GetObject("refreshToolStripMenuItem.Image"));
      this.refreshToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
      this.refreshToolStripMenuItem.Size = new System.Drawing.Size(248, 22);
      this.refreshToolStripMenuItem.Text = "Refresh";
      this.refreshToolStripMenuItem.Click += new System.EventHandler(this.OnRefresh);
      // 
      // contextMenuStrip1
      // 
      this.controlMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
		this.detailsMenuItem, this.toolSeparator, this.allLinkMenuItem, this.toolSeparator1, this.customizeMenuItem});
      this.controlMenu.Name = "contextMenuStrip1";
      this.controlMenu.Size = new System.Drawing.Size(182, 82);
      this.controlMenu.ItemClicked += new ToolStripItemClickedEventHandler(this.OnControlMenuItemClicked);
      // 
      // detailsMenuItem
      // 
      this.detailsMenuItem.Image = (System.Drawing.Image)(resources.GetObject("detailsMenuItem.Image"));
      this.detailsMenuItem.ImageTransparentColor = System.Drawing.Color.Fuchsia;
      this.detailsMenuItem.Name = "detailsMenuItem";
      this.detailsMenuItem.Size = new System.Drawing.Size(181, 22);
      this.detailsMenuItem.Text = "Details";
      // 
      // toolSeparator
      // 
      this.toolSeparator.Name = "toolSeparator";
      this.toolSeparator.Size = new System.Drawing.Size(178, 6);
      // 
      // allLinkMenuItem
      // 
      this.allLinkMenuItem.CheckOnClick = true;
      this.allLinkMenuItem.ImageTransparentColor = System.Drawing.Color.Fuchsia;
      this.allLinkMenuItem.Name = "allLinkMenuItem";
      this.allLinkMenuItem.Size = new System.Drawing.Size(181, 22);
      this.allLinkMenuItem.Text = "Always use DataLink";
      this.allLinkMenuItem.CheckStateChanged += new EventHandler(this.OnAllLinkCheckStateChanged);
      // 
      // toolSeparator1
      // 
      this.toolSeparator1.Name = "toolSeparator1";
      this.toolSeparator1.Size = new System.Drawing.Size(178, 6);
      // 
      // customizeMenuItem
      // 
      this.customizeMenuItem.Name = "customizeMenuItem";
      this.customizeMenuItem.Size = new System.Drawing.Size(181, 22);
      this.customizeMenuItem.Text = "Customize...";
      this.customizeMenuItem.Click += new EventHandler(this.OnCustomize);
      // 
      // panel
      // 
      this.panel.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
      this.panel.BackColor = SystemColors.Window;
      this.panel.Controls.Add(this.treeView);
      this.panel.Location = new System.Drawing.Point(0, 26);
      this.panel.Name = "panel";
      this.panel.Size = new System.Drawing.Size(150, 124);
      this.panel.TabIndex = 2;
      this.panel.Paint += new PaintEventHandler(this.OnPanelPaint);
      // 
      // treeView
      // 
      this.treeView.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
      this.treeView.BorderStyle = BorderStyle.None;
      this.treeView.ContextMenuStrip = this.contextMenu;
      this.treeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
      this.treeView.ForeColor = SystemColors.WindowText;
      this.treeView.Location = new System.Drawing.Point(1, 2);
      this.treeView.Name = "treeView";
      this.treeView.Size = new System.Drawing.Size(148, 121);
      this.treeView.TabIndex = 5;
      this.treeView.DrawNode += new DrawTreeNodeEventHandler(this.OnTreeDrawNode);
      this.treeView.BeforeExpand += new TreeViewCancelEventHandler(this.OnTreeBeforeExpand);
      this.treeView.AfterSelect += new TreeViewEventHandler(this.OnTreeAfterSelect);
      this.treeView.MouseMove += new MouseEventHandler(this.OnTreeMouseMove);
      this.treeView.KeyDown += new KeyEventHandler(this.OnTreeKeyDown);
      this.treeView.ItemDrag += new ItemDragEventHandler(this.OnTreeItemDrag);
      this.treeView.MouseDown += new MouseEventHandler(this.OnTreeMouseDown);
      // 
      // timer1
      // 
      this.refreshTimer.Interval = 400;
      this.refreshTimer.Tick += new EventHandler(this.OnTimerTick);

      this.borderToolBarPanel.Controls.Add(this.toolBarPanel);
      this.borderToolBarPanel.Dock = DockStyle.Top;
      this.borderToolBarPanel.Location = new System.Drawing.Point(0, 0);
      this.borderToolBarPanel.Name = "borderToolBarPanel";
      this.borderToolBarPanel.Size = new System.Drawing.Size(150, 26);
      this.borderToolBarPanel.TabIndex = 3;
      this.borderToolBarPanel.Paint += new PaintEventHandler(this.OnToolBarPanelPaint);
      // 
      // toolBarPanel
      // 
      this.toolBarPanel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
      this.toolBarPanel.BackColor = SystemColors.Window;
      this.toolBarPanel.Controls.Add(this.toolStrip);
      this.toolBarPanel.Location = new System.Drawing.Point(1, 0);
      this.toolBarPanel.Name = "toolBarPanel";
      this.toolBarPanel.Size = new System.Drawing.Size(148, 26);
      this.toolBarPanel.TabIndex = 4;
      // 
      // toolStrip
      // 
      this.toolStrip.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);

      this.toolStrip.AutoSize = false;
      this.toolStrip.Dock = DockStyle.None;
      this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
      this.toolStrip.Items.AddRange(new ToolStripItem[] {
			this.spacerButton1,
			this.addNewToolStripButton,
			this.editDesignerToolStripButton,
			this.editWizardToolStripButton,
			this.refreshStripButton,
			this.spacerButton3,
			this.toolStripSeparator,
			this.spacerButton2,
			this.previewStripButton});
      this.toolStrip.Location = new System.Drawing.Point(-1, 0);
      this.toolStrip.Name = "toolStrip";
      this.toolStrip.Size = new System.Drawing.Size(300, 27);
      this.toolStrip.TabIndex = 2;
      this.toolStrip.Text = "toolStrip1";
      // 
      // toolStripButton1
      // 
      this.spacerButton1.AutoSize = false;
      this.spacerButton1.DisplayStyle = ToolStripItemDisplayStyle.None;
      this.spacerButton1.Enabled = false;
      this.spacerButton1.Name = "toolStripButton1";
      this.spacerButton1.Size = new System.Drawing.Size(5, 24);
      this.spacerButton1.Text = "toolStripButton1";
      // 
      // addNewtoolStripButton
      // 
      this.addNewToolStripButton.AutoSize = false;
      this.addNewToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.addNewToolStripButton.Image = (System.Drawing.Image)(resources.GetObject("addNewtoolStripButton.Image"));
      this.addNewToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.addNewToolStripButton.Name = "addNewtoolStripButton";
      this.addNewToolStripButton.Size = new System.Drawing.Size(23, 22);
      this.addNewToolStripButton.Text = "Add New DataSet";
      this.addNewToolStripButton.Click += new EventHandler(this.OnAddNewDataSet);
      // 
      // editDisignertoolStripButton
      // 
      this.editDesignerToolStripButton.AutoSize = false;
      this.editDesignerToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.editDesignerToolStripButton.Image = (System.Drawing.Image)(resources.GetObject("editDisignertoolStripButton.Image"));
      this.editDesignerToolStripButton.ImageTransparentColor = System.Drawing.Color.Fuchsia;
      this.editDesignerToolStripButton.Name = "editDisignertoolStripButton";
      this.editDesignerToolStripButton.Size = new System.Drawing.Size(23, 22);
      this.editDesignerToolStripButton.Text = "Edit DataSet with Designer";
      this.editDesignerToolStripButton.Click += new EventHandler(this.OnEditDataSetWithDesigner);
      // 
      // editWizardtoolStripButton
      // 
      this.editWizardToolStripButton.AutoSize = false;
      this.editWizardToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.editWizardToolStripButton.Image = (System.Drawing.Image)(resources.GetObject("editWizardtoolStripButton.Image"));
      this.editWizardToolStripButton.ImageTransparentColor = System.Drawing.Color.Fuchsia;
      this.editWizardToolStripButton.Name = "editWizardtoolStripButton";
      this.editWizardToolStripButton.Size = new System.Drawing.Size(23, 22);
      this.editWizardToolStripButton.Text = "Configure DataSet with Wizard";
      this.editWizardToolStripButton.Click += new EventHandler(this.OnConfigureDataSet);
      // 
      // refreshStripButton
      // 
      this.refreshStripButton.AutoSize = false;
      this.refreshStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.refreshStripButton.Image = (System.Drawing.Image)(resources.GetObject("refreshStripButton.Image"));
      this.refreshStripButton.ImageTransparentColor = System.Drawing.Color.White;
      this.refreshStripButton.Name = "refreshStripButton";
      this.refreshStripButton.Size = new System.Drawing.Size(23, 22);
      this.refreshStripButton.Text = "Refresh";
      this.refreshStripButton.Click += new EventHandler(this.OnRefresh);
      // 
      // toolStripButton3
      // 
      this.spacerButton3.AutoSize = false;
      this.spacerButton3.DisplayStyle = ToolStripItemDisplayStyle.None;
      this.spacerButton3.Enabled = false;
      this.spacerButton3.Name = "toolStripButton3";
      this.spacerButton3.Size = new System.Drawing.Size(1, 24);
      this.spacerButton3.Text = "toolStripButton3";
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator.AutoSize = false;
      this.toolStripSeparator.Name = "toolStripSeparator";
      this.toolStripSeparator.Size = new System.Drawing.Size(2, 27);
      // 
      // toolStripButton2
      // 
      this.spacerButton2.AutoSize = false;
      this.spacerButton2.DisplayStyle = ToolStripItemDisplayStyle.None;
      this.spacerButton2.Enabled = false;
      this.spacerButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.spacerButton2.Name = "toolStripButton2";
      this.spacerButton2.Size = new System.Drawing.Size(3, 23);
      this.spacerButton2.Text = "toolStripButton2";
      // 
      // previewStripButton
      // 
      this.previewStripButton.AutoSize = false;
      this.previewStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.previewStripButton.Image = (System.Drawing.Image)(resources.GetObject("previewStripButton.Image"));
      this.previewStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.previewStripButton.Name = "previewStripButton";
      this.previewStripButton.Size = new System.Drawing.Size(23, 22);
      this.previewStripButton.Text = "Preview Data";
      this.previewStripButton.Click += new EventHandler(this.OnPreviewData);
      // 
      // userControl1
      // 
      this.BackColor = SystemColors.Control;
      this.Controls.Add(this.borderToolBarPanel);
      this.Controls.Add(this.panel);
      this.Name = "DataSetManagerControl";

      this.contextMenu.ResumeLayout(false);
      this.controlMenu.ResumeLayout(false);
      this.panel.ResumeLayout(false);
      this.borderToolBarPanel.ResumeLayout(false);
      this.toolBarPanel.ResumeLayout(false);
      this.toolStrip.ResumeLayout(false);
      this.toolStrip.PerformLayout();
      this.ResumeLayout(false);
    }

    private void AddDataSetNodes(ArrayList dataSets)
    {
      for (int i = 0; i < dataSets.Count; i++)
      {
        DataSet dataSet = dataSets[i] as DataSet;
        if (dataSet != null)
        {
          IComponent rootComponent = dataSet.Site.Container.Components[0];
          System.Windows.Forms.TreeNode _dataSetNode = new System.Windows.Forms.TreeNode(rootComponent.Site.Name + "." + dataSet.Site.Name);
          _dataSetNode.Name = rootComponent.Site.Name + "." + dataSet.Site.Name;
          _dataSetNode.Tag = new Devart.Common.Vs.DataSetNodeTag(dataSet, dataSet.GetType(), "");

          Type _dataColumnEditorType = null;
          string _dataColumnEditorName = null;
          Devart.Common.Vs.NameTypeMap _columnEditor = this.GetColumnEditors("System.Collections.IList");
          if (_columnEditor != null && _columnEditor.Count > 0)
          {
            _dataColumnEditorType = _columnEditor[0];
            _dataColumnEditorName = (string)_columnEditor.Names[0];
          }
          bool _dsExist = false;
          string dataSetPath = "";
          try
          {
            _dsExist = this.HasDataSetFile(dataSet, this.currentProject);
            if (_dsExist)
              dataSetPath = this.GetDataSetFilePath(dataSet, this.currentProject);
          }
          catch
          {
          }
          ((Devart.Common.Vs.DataSetNodeTag)_dataSetNode.Tag).IsMarked = _dsExist;
          for (int j = 0; j < dataSet.Tables.Count; j++)
          {
            Hashtable columnSettings = null;
            try
            {
              if (_dsExist)
              {
                columnSettings = this.ReadTableUISettings(dataSetPath, dataSet.Tables[j].TableName);
              }
            }
            catch
            {
            }
            System.Windows.Forms.TreeNode tableNode = new System.Windows.Forms.TreeNode(dataSet.Tables[j].TableName);
            _dataSetNode.Nodes.Add(tableNode);
            tableNode.Tag = new Devart.Common.Vs.DataSetNodeTag(dataSet.Tables[j], _dataColumnEditorType, _dataColumnEditorName);
            ((Devart.Common.Vs.DataSetNodeTag)tableNode.Tag).IsMarked = _dsExist;
            this.AddTableChildNodes(dataSet.Tables[j], tableNode, _dataColumnEditorType, _dataColumnEditorName, columnSettings);
          }
          this.treeView.Nodes.Add(_dataSetNode);
        }
      }
    }
    private Hashtable ReadTableUISettings(string path, string tableName)
    {
      path = path.Replace(".xsd", ".xsc");
      Hashtable _therow = new Hashtable();
      if (path == null || path == string.Empty || tableName == null || tableName == string.Empty || !System.IO.File.Exists(path))
      {
        return _therow;
      }
      XmlTextReader r = new XmlTextReader(path);
      r.XmlResolver = null;
      try
      {
        if (r != null)
        {
          while (r.Read())
          {
            if (r.NodeType == XmlNodeType.Element && r.Name == "TableUISetting" && r.GetAttribute("Name") == tableName)
            {
              while (r.Read())
              {
                switch (r.NodeType)
                {
                  case XmlNodeType.Element:
                    if (r.Name == "ColumnUISetting")
                    {
                      string columnName = r.GetAttribute("Name");
                      Devart.Common.Vs.NameTypeMap _columnEditor = new Devart.Common.Vs.NameTypeMap();
                      while (r.Read())
                      {
                        if (r.NodeType == XmlNodeType.Element && r.Name == "BindableControlInfo")
                        {
                          string controlName = r.GetAttribute("Name");
                          string assemblyName = r.GetAttribute("AssemblyName");
                          string typeName = r.GetAttribute("Type");
                          if (typeName != null && typeName != string.Empty && assemblyName != null && assemblyName != string.Empty)
                          {
                            typeName = typeName + "," + r.GetAttribute("AssemblyName");
                          }
                          if (typeName != null && typeName != string.Empty)
                          {
                            Type _un__type = Type.GetType(typeName);
                            _columnEditor.Add(controlName, _un__type);
                            _therow.Add(columnName, _columnEditor);
                          }
                          break;
                        }
                      }
                    }
                    break;

                  case XmlNodeType.EndElement:
                    if (r.Name.CompareTo("TableUISetting") == 0)
                    {
                      r.Close();
                      return _therow;
                    }
                    break;
                }
              }
            }
          }
        }
      }
      catch
      {
      }
      finally
      {
        if (r != null)
          r.Close();
      }
      return _therow;
    }

    private void SaveColumnUISetting(string path, string tableName, string columnName, string controlName, Type controlType, string defaultControlName, Type defaultControlType)
    {
      path = path.Replace(".xsd", ".xsc");
      string emptySettings = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<!--<autogenerated>\r\n     This code was generated by a tool.\r\n     Changes to this file may cause incorrect behavior and will be lost if\r\n     the code is regenerated.\r\n</autogenerated>-->\r\n<DataSetUISetting Version=\"1.00\" xmlns=\"urn:schemas-microsoft-com:xml-msdatasource\">\r\n  <TableUISettings>\r\n  </TableUISettings>\r\n</DataSetUISetting>";
      bool isDefault = (controlName == defaultControlName) && controlType == defaultControlType;
      if (!System.IO.File.Exists(path))
      {
        System.IO.File.WriteAllText(path, emptySettings, System.Text.Encoding.UTF8);
      }
      XmlDocument doc = new XmlDocument();
      doc.XmlResolver = null;
      try
      {
        doc.Load(path);
      }
      catch
      {
        System.IO.File.Delete(path);
        System.IO.File.WriteAllText(path, emptySettings, System.Text.Encoding.UTF8);
        doc.Load(path);
      }
      if (doc == null || !doc.HasChildNodes || doc.DocumentElement.Name != "DataSetUISetting")
      {
        System.IO.File.Delete(path);
        System.IO.File.WriteAllText(path, emptySettings, System.Text.Encoding.UTF8);
        doc.Load(path);
      }
      if (doc == null)
      {
        return;
      }
      bool hasDeclaration = false;
      foreach (XmlNode node in doc.ChildNodes)
      {
        if (node is XmlDeclaration)
        {
          hasDeclaration = true;
          break;
        }
      }

      if (!hasDeclaration)
        doc.InsertBefore(doc.CreateXmlDeclaration("1.0", "utf-8", null), doc.FirstChild);

      XmlElement root = doc.DocumentElement;
      if (root.FirstChild == null || root.FirstChild.Name != "TableUISettings")
      {
        return;
      }
      XmlElement tableSettings = root["TableUISettings"];
      if (tableSettings == null)
      {
        return;
      }
      bool tableFound = false;
      foreach (XmlElement tableSetting in tableSettings)
      {
        if (tableSetting != null && tableSetting.GetAttribute("Name") == tableName)
        {
          tableFound = true;
          XmlElement columnSettings = tableSetting["ColumnUISettings"];
          if (columnSettings == null)
          {
            return;
          }
          bool columnFound = false;
          foreach (XmlElement columnSetting in columnSettings)
          {
            if (columnSetting != null && columnSetting.GetAttribute("Name") == columnName)
            {
              columnFound = true;
              if (isDefault)
              {
                columnSettings.RemoveChild(columnSetting);
                break;
              }
              else
              {
                XmlElement controlSettings = columnSetting["ControlSettings"];
                if (controlSettings == null)
                {
                  return;
                }
                XmlElement controlSetting = controlSettings["ControlSetting"];
                if (controlSetting == null)
                {
                  return;
                }
                XmlElement controlInfo = controlSetting["BindableControlInfo"];
                if (controlInfo == null)
                {
                  return;
                }
                controlInfo.SetAttribute("Name", controlName);
                if (controlName != "[None]")
                {
                  controlInfo.SetAttribute("Type", controlType.FullName);
                  XmlAttribute assemblyAttribute = controlInfo.Attributes["AssemblyName"];
                  if (assemblyAttribute != null)
                  {
                    controlInfo.SetAttribute("AssemblyName", controlType.Assembly.FullName);
                  }
                  else
                  {
                    assemblyAttribute = doc.CreateAttribute("AssemblyName");
                    assemblyAttribute.Value = controlType.Assembly.FullName;
                    controlInfo.Attributes.Append(assemblyAttribute);
                  }
                }
                else
                {
                  controlInfo.SetAttribute("Type", "Microsoft.VSDesigner.Data.BindManager.NoneControlPlaceHolder");
                  XmlAttribute assemblyAttribute = controlInfo.Attributes["AssemblyName"];
                  if (assemblyAttribute != null)
                  {
                    controlInfo.Attributes.Remove(assemblyAttribute);
                  }
                }
              }
              break;
            }
          }
          if (!columnFound && !isDefault)
          {
            this.AppendColumnUISetting(doc, columnSettings, columnName, controlName, controlType);
          }
          if (columnSettings.ChildNodes.Count == 0)
          {
            tableSettings.RemoveChild(tableSetting);
          }
          break;
        }
      }

      if (!tableFound && !isDefault)
      {
        this.AppendTableUISetting(doc, tableSettings, tableName, columnName, controlName, controlType);
      }
      System.IO.File.Delete(path);
      doc.Save(path);
    }
    private void AppendTableUISetting(XmlDocument doc, XmlElement parentNode, string tableName, string columnName, string controlName, Type controlType)
    {
      XmlElement tableSetting = doc.CreateElement("TableUISetting", doc.DocumentElement.NamespaceURI);
      tableSetting.Attributes.Append(doc.CreateAttribute("Name"));
      tableSetting.SetAttribute("Name", tableName);
      parentNode.AppendChild(tableSetting);
      XmlElement columnSettings = doc.CreateElement("ColumnUISettings", doc.DocumentElement.NamespaceURI);
      tableSetting.AppendChild(columnSettings);
      this.AppendColumnUISetting(doc, columnSettings, columnName, controlName, controlType);
    }
    private void AppendColumnUISetting(XmlDocument doc, XmlElement parentNode, string columnName, string controlName, Type controlType)
    {
      XmlElement columnSetting = doc.CreateElement("ColumnUISetting", doc.DocumentElement.NamespaceURI);
      columnSetting.Attributes.Append(doc.CreateAttribute("Name"));
      columnSetting.SetAttribute("Name", columnName);
      parentNode.AppendChild(columnSetting);
      XmlElement controlSettings = doc.CreateElement("ControlSettings", doc.DocumentElement.NamespaceURI);
      columnSetting.AppendChild(controlSettings);
      XmlElement controlSetting = doc.CreateElement("ControlSetting", doc.DocumentElement.NamespaceURI);
      controlSetting.Attributes.Append(doc.CreateAttribute("ArtifactName"));
      controlSetting.SetAttribute("ArtifactName", "Microsoft:System.Windows.Forms:Form");
      controlSettings.AppendChild(controlSetting);
      XmlElement controlInfo = doc.CreateElement("BindableControlInfo", doc.DocumentElement.NamespaceURI);
      controlInfo.Attributes.Append(doc.CreateAttribute("Name"));
      controlInfo.SetAttribute("Name", controlName);
      controlInfo.Attributes.Append(doc.CreateAttribute("Type"));
      if (controlName == "[None]")
      {
        controlInfo.SetAttribute("Type", "Microsoft.VSDesigner.Data.BindManager.NoneControlPlaceHolder");
      }
      else
      {
        controlInfo.SetAttribute("Type", controlType.FullName);
        controlInfo.Attributes.Append(doc.CreateAttribute("AssemblyName"));
        controlInfo.SetAttribute("AssemblyName", controlType.Assembly.FullName);
      }
      controlSetting.AppendChild(controlInfo);
    }

    private void AddTableChildNodes(DataTable table, TreeNode tableNode, Type tableEditorType, string tableEditorName, Hashtable columnSettings)
    {
      DataSetNodeTag unTag = (Devart.Common.Vs.DataSetNodeTag)tableNode.Tag;
      for (int k = 0; k < table.Columns.Count; k++)
      {
        System.Windows.Forms.TreeNode unColumnentry = new System.Windows.Forms.TreeNode(table.Columns[k].ColumnName);
        if (table.Columns[k].Expression != null && this.IsParentExpression(table.Columns[k].Expression) && unTag.Relation == null)
        {
          unColumnentry.Tag = new DataSetNodeTag(table.Columns[k], typeof(System.Windows.Forms.ComboBox), "ExpressionColumn");
        }
        else
        {
          Type _undColumnEditorType = null;
          string _undColumnEditorName = "";
          if (unTag.Kind != "ParentRelation")
          {
            Devart.Common.Vs.NameTypeMap _undColumnEditor = this.GetColumnEditors(table.Columns[k].DataType.FullName);
            if (_undColumnEditor.Count == 0)
            {
              _undColumnEditor = this.GetColumnEditors("Microsoft.VSDesigner.Data.BindManager.Other");
            }
            if (columnSettings != null && columnSettings.Count > 0 && columnSettings.Contains(table.Columns[k].ColumnName))
            {
              Devart.Common.Vs.NameTypeMap savedEditor = (Devart.Common.Vs.NameTypeMap)columnSettings[table.Columns[k].ColumnName];
              if (savedEditor.Count > 0)
              {
                _undColumnEditorType = (Type)savedEditor.Types[0];
                _undColumnEditorName = (string)savedEditor.Names[0];
              }
            }
            else
            {
              if (_undColumnEditor != null && _undColumnEditor.Count > 0)
              {
                _undColumnEditorType = _undColumnEditor[0];
                _undColumnEditorName = (string)_undColumnEditor.Names[0];
              }
            }
          }
          else
          {
            _undColumnEditorType = typeof(ComboBox);
            _undColumnEditorName = "ParentRelationColumn";
          }

          if (unTag.Relation == null)
          {
            unColumnentry.Tag = new DataSetNodeTag(table.Columns[k], _undColumnEditorType, _undColumnEditorName);
          }
          else
          {
            unColumnentry.Tag = new DataSetNodeTag(table.Columns[k], table.Columns[k], unTag.Relation, _undColumnEditorType, _undColumnEditorName);
          }
        }
        ((DataSetNodeTag)unColumnentry.Tag).IsMarked = unTag.IsMarked;
        tableNode.Nodes.Add(unColumnentry);
      }
      if ((unTag.Kind != "ParentRelation") && (unTag.Relation == null))
      {
        foreach (DataRelation childRelation in table.ChildRelations)
        {
          TreeNode childNode = new TreeNode(childRelation.ChildTable.TableName);
          tableNode.Nodes.Add(childNode);
          Devart.Common.Vs.DataSetNodeTag childTag = new DataSetNodeTag(childRelation.ChildTable, table, childRelation, tableEditorType, tableEditorName);
          childTag.IsMarked = unTag.IsMarked;
          childNode.Tag = childTag;
        }
      }
      if (unTag.Relation == null)
      {
        foreach (DataRelation parentRelation in table.ParentRelations)
        {
          TreeNode parentNode = new TreeNode(parentRelation.ParentTable.TableName);
          tableNode.Nodes.Add(parentNode);
          DataSetNodeTag parentTag = new DataSetNodeTag(parentRelation.ParentTable, parentRelation.ParentTable, parentRelation, null, "ParentRelation");
          parentTag.IsMarked = unTag.IsMarked;
          parentNode.Tag = parentTag;
        }
      }
    }
    private bool IsParentExpression(string s)
    {
      Lexer lexer = new Lexer(s, LexerBehavior.NoFuncTranslate
        | LexerBehavior.NoBraceReplace | LexerBehavior.NoIdentReplace);

      lexer.IdentQuoteBegin = "[";
      lexer.IdentQuoteEnd = "]";
      lexer.StringQuote = "'";

      if ((string)lexer.GetNextToken().Value == "PARENT")
      {
        if ((string)lexer.GetNextToken().ToString() == ".")
        {
          if (lexer.GetNextToken().Type == TokenType.Name &&
            lexer.GetNextToken().Type == TokenType.Invalid)
          {
            return true;
          }
        }
        else if (lexer.Current.ToString() == "(" &&
          lexer.GetNextToken().Type == TokenType.Name && lexer.GetNextToken().ToString() == ")" &&
          lexer.GetNextToken().ToString() == "." &&
          lexer.GetNextToken().Type == TokenType.Name && lexer.GetNextToken().Type == TokenType.Invalid)
        {
          return true;
        }
      }
      return false;
    }

    private XmlTextReader OpenControlsSettingsReader()
    {
      string version = "";
      switch (Design.DesignHelpers.DetectVsVersion())
      {
        case Design.ColumnBindingKind.Value: version = "8.0"; break;
        case Design.ColumnBindingKind.Label: version = "9.0"; break;
        case Design.ColumnBindingKind.Expression: version = "10.0"; break;
        case Design.ColumnBindingKind.ParentRelation: version = "11.0"; break;
        case Design.ColumnBindingKind.ChildRelation: version = "12.0"; break;
        case Design.ColumnBindingKind.Lookup: version = "14.0"; break;
        case Design.ColumnBindingKind.Selection: version = "15.0"; break;
        case Design.ColumnBindingKind.Format: version = "16.0"; break;
        case Design.ColumnBindingKind.Validation: version = "17.0"; break;
        default: throw new NotSupportedException("IDE not supported.");
      }
      string path = Environment.GetEnvironmentVariable("userprofile") +
          string.Format("\\Application Data\\Microsoft\\VisualStudio\\{0}\\DataBindingSetting\\WinFormControls.xml", version);
      XmlTextReader reader = null;
      if (System.IO.File.Exists(path))
      {
        reader = new XmlTextReader(path);
      }
      else
      {
        Assembly assembly = Assembly.GetAssembly(typeof(Devart.Common.Vs.DataSetManagerControl));
        string resNameSpace = Design.DesignHelpers.GetAssemblyBaseName(assembly);
        reader = new XmlTextReader(
          assembly.GetManifestResourceStream(resNameSpace + ".Resources.DefaultWinFormControls.8.xml"));
      }
      reader.XmlResolver = null;
      return reader;
    }

    private Devart.Common.Vs.NameTypeMap GetColumnEditors(string dataTypeName)
    {
      Devart.Common.Vs.NameTypeMap _columnEditor = new Devart.Common.Vs.NameTypeMap();
      XmlTextReader r = this.OpenControlsSettingsReader();
      try
      {
        if (r != null)
        {
          while (r.Read())
          {
            if (r.NodeType == XmlNodeType.Element && r.Name == "DataType" && r.GetAttribute("Name") == dataTypeName)
            {
              while (r.Read())
              {
                switch (r.NodeType)
                {
                  case XmlNodeType.Element:
                    if (r.Name == "BindableControlInfo")
                    {
                      string controlName = r.GetAttribute("Name");
                      string assemblyName = r.GetAttribute("AssemblyName");
                      string typeName = r.GetAttribute("Type");
                      if (controlName != "[None]")
                      {
                        if (typeName != null && typeName != string.Empty && assemblyName != null && assemblyName != string.Empty)
                        {
                          typeName = typeName + "," + r.GetAttribute("AssemblyName");
                        }
                        if (typeName != null && typeName != string.Empty)
                        {
                          Type type = Type.GetType(typeName);
                          _columnEditor.Add(controlName, type);
                        }
                      }
                    }
                    break;

                  case XmlNodeType.EndElement:
                    if (r.Name.CompareTo("DataType") == 0)
                    {
                      _columnEditor.Add("[None]", null);
                      return _columnEditor;
                    }
                    break;
                }
              }
            }
          }
        }
        _columnEditor.Add("[None]", null);
        return _columnEditor;
      }
      finally
      {
        if (r != null)
          r.Close();
      }
    }
    private void OnTreeItemDrag(object sender, ItemDragEventArgs e)
    {
      TreeNode unNode = (System.Windows.Forms.TreeNode)e.Item;
      DataSetNodeTag unTag = (Devart.Common.Vs.DataSetNodeTag)unNode.Tag;
      IDesignerHost _undesignerHost; Design.IIdeProject _un__project; string _unResourceFileName;
      Design.VsIdeProject.GetCurrentProject(Ide, out _undesignerHost, out _un__project, out _unResourceFileName);
      if (_undesignerHost == null)
      {
        _undesignerHost = this.activeDesignerHost;
      }
      DataDropBehavior _unDragBehavior = null;
      System.Windows.Forms.Design.Behavior.BehaviorService _unBehaviorService = null;
      if (_undesignerHost != null)
      {
        _unBehaviorService = (System.Windows.Forms.Design.Behavior.BehaviorService)_undesignerHost.GetService(typeof(System.Windows.Forms.Design.Behavior.BehaviorService));
      }

      if (unTag.ColumnType == null && unTag.Kind == "Details" && unTag.Source != null && unTag.Source is System.Data.DataTable)
      {
        if (unNode.Nodes == null)
        {
          return;
        }
        ArrayList colList = new ArrayList();
        for (int i = 0; i < unNode.Nodes.Count; i++)
        {
          Devart.Common.Vs.DataSetNodeTag _tag = (Devart.Common.Vs.DataSetNodeTag)unNode.Nodes[i].Tag;
          if (_tag != null && _tag.Source != null && _tag.Source is System.Data.DataColumn && _tag.ColumnType != null)
          {
            colList.Add(_tag);
          }
        }
        DataComponentToolboxItem _undataObject = new DataComponentToolboxItem(colList);

        if (_unBehaviorService != null)
        {
          _unDragBehavior = new DataDropBehavior(_undesignerHost, _unBehaviorService, _undataObject);
          _unBehaviorService.PushBehavior(_unDragBehavior);
        }
        IToolboxService toolboxService = (IToolboxService)this.GetService(typeof(IToolboxService));
        this.treeView.DoDragDrop(toolboxService.SerializeToolboxItem(_undataObject), DragDropEffects.Copy | DragDropEffects.Link);
        if (_unBehaviorService != null && _unDragBehavior != null)
        {
          _unBehaviorService.PopBehavior(_unDragBehavior);
        }
      }
      else
      {
        if (unTag != null && unTag.ColumnType != null && unTag.Source != null)
        {
          if (unTag.Source is System.Data.DataTable || unTag.Source is System.Data.DataColumn)
          {
            if (unTag.Source is System.Data.DataTable && unTag.ColumnType.GetProperty("DataSource") == null)
            {
              System.Windows.Forms.MessageBox.Show(unTag.Kind + " control does not have DataSource property", "DataSet Manager", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
            else
            {
              DataComponentToolboxItem _undataObject = new DataComponentToolboxItem(new ArrayList() { (Devart.Common.Vs.DataSetNodeTag)unTag });
              if (_unBehaviorService != null)
              {
                _unDragBehavior = new DataDropBehavior(_undesignerHost, _unBehaviorService, _undataObject);
                _unBehaviorService.PushBehavior(_unDragBehavior);
              }
              IToolboxService toolboxService = (IToolboxService)this.GetService(typeof(IToolboxService));
              this.treeView.DoDragDrop(toolboxService.SerializeToolboxItem(_undataObject), DragDropEffects.Copy | DragDropEffects.Link);
              if (_unBehaviorService != null && _unDragBehavior != null)
              {
                _unBehaviorService.PopBehavior(_unDragBehavior);
              }
            }
          }
        }
      }
    }
    private void OnAddNewDataSet(object sender, EventArgs e)
    {
      try
      {
        DTE dte = Ide;
        IDesignerHost _designerHost; Design.IIdeProject prj;
        string resourceFileName;
        Design.VsIdeProject.GetCurrentProject(dte, out _designerHost, out prj, out resourceFileName);
        if (prj == null)
        {
          MessageBox.Show("Unable to start wizard. No project selected.", "DataSet Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          return;
        }
        Devart.Data.Design.DataSetWizardLauncherService.ActivateDataSetWizard(_designerHost, prj, new Devart.Common.Design.VsIde(Ide),
          resourceFileName, null, null, null);
      }
      catch (System.Exception ex)
      {
        MessageBox.Show(ex.Message, "DataSet Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
    private void OnEditDataSetWithDesigner(object sender, EventArgs e)
    {
      try
      {
        if (this.currentProject == null)
        {
          MessageBox.Show("Unable to start designer. No project selected.", "DataSet Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          return;
        }
        TreeNode unNode = treeView.SelectedNode;
        DataSet dataSet = null;
        TreeNode rootNode = unNode;
        for (; rootNode.Parent != null; rootNode = rootNode.Parent) ;
        dataSet = ((DataSetNodeTag)rootNode.Tag).Source as DataSet;
        if (dataSet == null)
        {
          return;
        }
        if (!((Devart.Common.Vs.DataSetNodeTag)rootNode.Tag).IsMarked)
        {
          return;
        }
        EnvDTE.ProjectItem _ProjectItem = Ide.Solution.FindProjectItem(GetDataSetFilePath(dataSet, this.currentProject));
        if (_ProjectItem != null)
        {
          MsUtils.OpenProjectItem(_ProjectItem, "{00000000-0000-0000-0000-000000000000}");

          System.ComponentModel.Design.DesignerActionUIService actionUIService = (System.ComponentModel.Design.DesignerActionUIService)dataSet.Site.GetService(typeof(System.ComponentModel.Design.DesignerActionUIService));
          if (actionUIService == null)
          {
            return;
          }
          actionUIService.HideUI(dataSet);
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "DataSet Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
    public bool HasDataSetFile(DataSet dataSet, Design.IIdeProject project)
    {
      return (GetDataSetFilePath(dataSet, project) != null && System.IO.File.Exists(GetDataSetFilePath(dataSet, project)) &&
        Ide.Solution.FindProjectItem(GetDataSetFilePath(dataSet, project)) != null);
    }
    private String GetDataSetFilePath(DataSet dataSet, Design.IIdeProject project)
    {
      string dsPath = string.Empty;
      EnvDTE.ProjectItem pi = null;
      System.Collections.ArrayList foundRes = null;
      try
      {
        if (project == null)
        {
          return null;
        }
        EnvDTE.Project prj = ((IServiceProvider)project).GetService(typeof(EnvDTE.Project)) as EnvDTE.Project;
        if (prj == null)
        {
          return null;
        }
        foundRes = MsUtils.FindProjectItems(prj.ProjectItems, new System.Collections.ArrayList(),
          new CodeElementFilter(dataSet.GetType().ToString(), project.Name + "." + dataSet.GetType().Name));
      }
      catch
      {
        return null;
      }
      if (foundRes != null)
      {
        if (foundRes.Count == 1)
        {
          pi = (EnvDTE.ProjectItem)foundRes[0];
          if (pi.Collection != null)
          {
            pi = pi.Collection.Parent as EnvDTE.ProjectItem;
            if (pi != null)
            {
              try
              {
                dsPath = (string)pi.Properties.Item("FullPath").Value;
              }
              catch (System.ArgumentException)
              {
                return string.Empty;
              }
              if (!dsPath.EndsWith(".xsd"))
              {
                if (dsPath.EndsWith(".map"))
                  dsPath = string.Empty;
              }
            }
          }
        }
      }

      return dsPath;
    }

    private void OnConfigureDataSet(object sender, EventArgs e)
    {
      try
      {
        DTE dte = Ide;
        IDesignerHost _designerHost; Design.IIdeProject prj;
        string resourceFileName;
        Design.VsIdeProject.GetCurrentProject(dte, out _designerHost, out prj, out resourceFileName);
        if (prj == null)
        {
          MessageBox.Show("Unable to start wizard. No project selected.", "DataSet Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          return;
        }
        TreeNode unNode = treeView.SelectedNode;
        DataSet dataSet = null;
        TreeNode rootNode = unNode;
        for (; rootNode.Parent != null; rootNode = rootNode.Parent) ;
        dataSet = ((DataSetNodeTag)rootNode.Tag).Source as DataSet;
        if (dataSet != null)
        {
          if (dataSet.Site != null)
          {
            _designerHost = (IDesignerHost)dataSet.Site.GetService(typeof(IDesignerHost));
          }
          Devart.Data.Design.DataSetWizardLauncherService.ActivateDataSetWizard(_designerHost, prj, new Devart.Common.Design.VsIde(Ide),
            resourceFileName, null, dataSet, null);
        }
      }
      catch (System.Exception ex)
      {
        MessageBox.Show(ex.Message, "DataSet Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void OnPreviewData(object sender, EventArgs e)
    {
      try
      {
        TreeNode unNode = this.treeView.SelectedNode;
        if (unNode != null)
        {
          IListSource _undataSource = null;
          DataTable _pureChildTable = null;
          if (((Devart.Common.Vs.DataSetNodeTag)unNode.Tag).Source is DataSet)
          {
            _undataSource = ((Devart.Common.Vs.DataSetNodeTag)unNode.Tag).Source as DataSet;
          }
          if (((Devart.Common.Vs.DataSetNodeTag)unNode.Tag).Source is DataTable)
          {
            _undataSource = ((Devart.Common.Vs.DataSetNodeTag)unNode.Tag).Source as DataTable;
          }
          if (((Devart.Common.Vs.DataSetNodeTag)unNode.Tag).Source is DataColumn && ((Devart.Common.Vs.DataSetNodeTag)unNode.Parent.Tag).Source is DataTable)
          {
            _undataSource = ((Devart.Common.Vs.DataSetNodeTag)unNode.Parent.Tag).Source as DataTable;
          }
          if (_undataSource is DbDataTable && ((DbDataTable)_undataSource).SelectCommand != null
            && ((DbDataTable)_undataSource).SelectCommand.Connection == null
            && ((DbDataTable)_undataSource).Connection == null)
          {
            _pureChildTable = (DataTable)_undataSource;
            _undataSource = ((DataTable)_undataSource).DataSet;
          }
          if (_undataSource == null)
          {
            return;
          }
          Devart.Common.Design.DataSetEditorDialog _diaPrev = new Devart.Common.Design.DataSetEditorDialog(_undataSource, _pureChildTable);
          _diaPrev.ShowDialog();
          if (this.uiService != null)
          {
            UnsafeNativeMethods.SetParent(_diaPrev.Handle, uiService.GetDialogOwnerWindow().Handle);
          }
        }
      }
      catch (System.Exception ex)
      {
        MessageBox.Show(ex.Message, "DataSet Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
    private bool IsUnderDataSet(TreeNode node)
    {
      TreeNode unNode = node;
      for (; unNode.Parent != null; unNode = unNode.Parent) ;
      if (((Devart.Common.Vs.DataSetNodeTag)unNode.Tag).Source is DataSet)
      {
        return true;
      }
      return false;
    }
    private void OnTreeAfterSelect(object sender, TreeViewEventArgs e)
    {
      editDataSetWithToolStripMenuItem.Enabled = this.IsUnderDataSet(e.Node);

      configureDataSetToolStripMenuItem.Enabled = this.IsUnderDataSet(e.Node);

      editWizardToolStripButton.Enabled = this.IsUnderDataSet(e.Node);
      editDesignerToolStripButton.Enabled = this.IsUnderDataSet(e.Node);
      previewStripButton.Enabled = true;
      if (editDesignerToolStripButton.Enabled)
      {
        if (currentProject != null)
        {
          TreeNode unNode = e.Node;
          for (; unNode.Parent != null; unNode = unNode.Parent) ;
          if (((Devart.Common.Vs.DataSetNodeTag)unNode.Tag).Source is DataSet)
          {
            editDesignerToolStripButton.Enabled = ((Devart.Common.Vs.DataSetNodeTag)unNode.Tag).IsMarked;
          }
          else
          {
            editDesignerToolStripButton.Enabled = false;
          }
        }
        else
        {
          editDesignerToolStripButton.Enabled = false;
        }
      }
      editDataSetWithToolStripMenuItem.Enabled = editDesignerToolStripButton.Enabled;
      editWizardToolStripButton.Enabled = editDesignerToolStripButton.Enabled;
      configureDataSetToolStripMenuItem.Enabled = editDesignerToolStripButton.Enabled;
    }
    private void OnTreeMouseDown(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
      {
        if (sender is TreeView)
        {
          TreeView trv = (TreeView)sender;
          TreeNode unNode = trv.GetNodeAt(e.X, e.Y);
          if (e.Button == MouseButtons.Left && unNode != null && unNode.IsSelected == true &&
            !(((Devart.Common.Vs.DataSetNodeTag)unNode.Tag).Source is DataSet) && ((Devart.Common.Vs.DataSetNodeTag)unNode.Tag).Kind != "ParentRelation")
          {
            int buttonLeft = unNode.Bounds.X + unNode.Bounds.Width + 21;
            int buttonRight = unNode.Bounds.X + unNode.Bounds.Width + 35;
            int buttonTop = unNode.Bounds.Y;
            int buttonBottom = unNode.Bounds.Y + 16;

            if (e.X > buttonLeft && e.X < buttonRight && e.Y > buttonTop && e.Y < buttonBottom)
            {
              Devart.Common.Vs.NameTypeMap _unColumnEditor = null;
              if (((Devart.Common.Vs.DataSetNodeTag)unNode.Tag).Source is DataColumn)
              {
                DataColumn column = ((Devart.Common.Vs.DataSetNodeTag)unNode.Tag).Source as DataColumn;
                _unColumnEditor = this.GetColumnEditors(column.DataType.FullName);
                if (_unColumnEditor.Count == 0)
                {
                  _unColumnEditor = this.GetColumnEditors("Microsoft.VSDesigner.Data.BindManager.Other");
                }
                this.detailsMenuItem.Visible = false;
              }
              else
              {
                _unColumnEditor = this.GetColumnEditors("System.Collections.IList");
                this.detailsMenuItem.Visible = true;
              }
              this.controlMenu.Items.Clear(); this.controlMenu.Items.Insert(0, toolSeparator);

              this.allLinkMenuItem.Checked = GetAlwaysUseDataLink(); this.controlMenu.Items.Insert(1, allLinkMenuItem);
              this.controlMenu.Items.Insert(2, toolSeparator1); this.controlMenu.Items.Insert(3, customizeMenuItem);
              if (!(((Devart.Common.Vs.DataSetNodeTag)unNode.Tag).Source is DataColumn)
                || !(((Devart.Common.Vs.DataSetNodeTag)unNode.Tag).Kind == "ExpressionColumn")
                && !(((Devart.Common.Vs.DataSetNodeTag)unNode.Tag).Kind == "ParentRelationColumn"))
              {
                string currentKind = ((Devart.Common.Vs.DataSetNodeTag)unNode.Tag).Kind;
                if (currentKind != "Details")
                {
                  detailsMenuItem.CheckState = CheckState.Unchecked;
                }
                else
                {
                  detailsMenuItem.CheckState = CheckState.Checked;
                }
                int i = 0; i = 0;
                for (; i < _unColumnEditor.Count; i++)
                {
                  System.Windows.Forms.ToolStripMenuItem menuItem = new
                    System.Windows.Forms.ToolStripMenuItem((string)_unColumnEditor.Names[i], MsUtils.GetControlImage(_unColumnEditor[i]));
                  menuItem.ImageTransparentColor = System.Drawing.Color.Transparent;
                  if ((string)_unColumnEditor.Names[i] == currentKind && currentKind != "Details")
                  {
                    menuItem.CheckState = CheckState.Checked;
                  }
                  this.controlMenu.Items.Insert(i, menuItem);
                }
                this.controlMenu.Items.Insert(i - 1, detailsMenuItem);
              }
              else
              {
                ToolStripMenuItem comboBoxItem = new ToolStripMenuItem("ComboBox", MsUtils.GetControlImage(typeof(ComboBox)));
                comboBoxItem.ImageTransparentColor = Color.Transparent;
                ToolStripMenuItem listBoxItem = new ToolStripMenuItem("ListBox", MsUtils.GetControlImage(typeof(ListBox)));
                listBoxItem.ImageTransparentColor = Color.Transparent;
                ToolStripMenuItem noneItem = new ToolStripMenuItem("[None]", MsUtils.GetControlImage(null));
                noneItem.ImageTransparentColor = Color.Transparent;
                if (((Devart.Common.Vs.DataSetNodeTag)unNode.Tag).ColumnType == typeof(ComboBox))
                {
                  comboBoxItem.CheckState = CheckState.Checked;
                }
                else if (((Devart.Common.Vs.DataSetNodeTag)unNode.Tag).ColumnType == typeof(ListBox))
                {
                  listBoxItem.CheckState = CheckState.Checked;
                }
                else
                {
                  noneItem.CheckState = CheckState.Checked;
                }
                controlMenu.Items.Insert(0, comboBoxItem);
                controlMenu.Items.Insert(1, listBoxItem);
                controlMenu.Items.Insert(2, noneItem);
              }
              controlMenu.Show(this.treeView, unNode.Bounds.X + 18, (buttonBottom));
            }
          }
          if (unNode != null)
            trv.SelectedNode = unNode;
        }
      }
      this.treeView.Update();
    }
    internal static bool GetAlwaysUseDataLink()
    {
      RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Devart\\DataSet Manager");
      if (key == null)
      {
        key = Registry.CurrentUser.CreateSubKey("Software\\Devart\\DataSet Manager");
        key.SetValue("UseAlwaysDataLink", 1, RegistryValueKind.DWord);
        return true;
      }
      else
      {
        bool result = Convert.ToBoolean(key.GetValue("UseAlwaysDataLink"));
        key.Close();
        return result;
      }
    }
    internal static void SetAlwaysUseDataLink(bool _unallowLink)
    {
      RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Devart\\DataSet Manager", true);
      if (key == null)
      {
        key = Registry.CurrentUser.CreateSubKey("Software\\Devart\\DataSet Manager");
      }
      key.SetValue("UseAlwaysDataLink", Convert.ToInt16(_unallowLink), RegistryValueKind.DWord);
      key.Close();
      return;
    }

    private void OnTreeDrawNode(object sender, DrawTreeNodeEventArgs e)
    {
      if (e.Node == null || !e.Node.IsVisible)
      {
        return;
      }

      TreeNodeStates _state = e.State;

      Font font = e.Node.NodeFont != null ? e.Node.NodeFont : e.Node.TreeView.Font;
      Color color = (_state & TreeNodeStates.Selected) == TreeNodeStates.Selected && e.Node.TreeView.Focused ? SystemColors.HighlightText : e.Node.ForeColor != Color.Empty ? e.Node.ForeColor : e.Node.TreeView.ForeColor;
      Rectangle unTextRect = new Rectangle(e.Node.Bounds.X + 18, e.Node.Bounds.Y, e.Node.Bounds.Width, e.Node.Bounds.Height);
      Rectangle backRect = new Rectangle(e.Node.Bounds.X + 18, e.Node.Bounds.Y, e.Node.Bounds.Width + 3, e.Node.Bounds.Height);
      if ((_state & TreeNodeStates.Selected) == TreeNodeStates.Selected)
      {

        e.Graphics.FillRectangle(SystemBrushes.Window, new Rectangle(e.Node.Bounds.X, e.Node.Bounds.Y, 18, 16));
        e.Graphics.FillRectangle(SystemBrushes.Highlight, backRect);
        ControlPaint.DrawFocusRectangle(e.Graphics, backRect, color, SystemColors.Highlight);
        TextRenderer.DrawText(e.Graphics, e.Node.Text, font, unTextRect, color, TextFormatFlags.Default);
      }
      else
      {
        e.Graphics.FillRectangle(SystemBrushes.Window, backRect);
        TextRenderer.DrawText(e.Graphics, e.Node.Text, font, unTextRect, color, TextFormatFlags.Default);
      }
      if (((Devart.Common.Vs.DataSetNodeTag)e.Node.Tag).Source is DataSet)
      {
        e.Graphics.DrawImage((Image)((Devart.Common.Vs.DataSetNodeTag)e.Node.Tag).Icon, e.Node.Bounds.X, e.Node.Bounds.Y);
      }
      else if (((Devart.Common.Vs.DataSetNodeTag)e.Node.Tag).Kind == "Details" &&
        ((Devart.Common.Vs.DataSetNodeTag)e.Node.Tag).ColumnType == null)
      {
        e.Graphics.DrawImage(detailsMenuItem.Image, e.Node.Bounds.X, e.Node.Bounds.Y);
      }
      else
      {
        e.Graphics.DrawImage((Image)((Devart.Common.Vs.DataSetNodeTag)e.Node.Tag).Icon, e.Node.Bounds.X, e.Node.Bounds.Y);
      }
      if (e.Node.IsSelected && !(((Devart.Common.Vs.DataSetNodeTag)e.Node.Tag).Source is DataSet) && ((Devart.Common.Vs.DataSetNodeTag)e.Node.Tag).Kind != "ParentRelation")
      {
        if (System.Windows.Forms.ComboBoxRenderer.IsSupported)
        {
          System.Windows.Forms.ComboBoxRenderer.DrawDropDownButton(e.Graphics, backRect = new Rectangle(e.Node.Bounds.X + e.Node.Bounds.Width + 21, e.Node.Bounds.Y, 16, 16), System.Windows.Forms.VisualStyles.ComboBoxState.Normal);
        }
        else
        {
          System.Windows.Forms.ControlPaint.DrawComboButton(e.Graphics, e.Node.Bounds.X + e.Node.Bounds.Width + 21, e.Node.Bounds.Y, 16, 16, System.Windows.Forms.ButtonState.Normal);
        }
      }
    }

    void OnControlMenuItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      Devart.Common.Vs.DataSetNodeTag _unnodeTag = (Devart.Common.Vs.DataSetNodeTag)(this.treeView.SelectedNode.Tag);
      if (_unnodeTag.Source is DataSet)
      {
        return;
      }
      if (e.ClickedItem.Text == "Details")
      {
        _unnodeTag.Kind = "Details";
        _unnodeTag.ColumnType = null;
        var clickedItem = e.ClickedItem as ToolStripMenuItem;
        if (clickedItem != null)
        {
          clickedItem.CheckState = CheckState.Checked;
        }
        this.treeView.Refresh();
      }
      else
      {
        this.detailsMenuItem.CheckState = CheckState.Unchecked;
      }
      if (_unnodeTag.Source is DataColumn)
      {
        if (_unnodeTag.Kind == "ExpressionColumn" || _unnodeTag.Kind == "ParentRelationColumn")
        {
          if (e.ClickedItem.Text == "ComboBox")
          {
            _unnodeTag.ColumnType = typeof(ComboBox);
          }
          else if (e.ClickedItem.Text == "ListBox")
          {
            _unnodeTag.ColumnType = typeof(ListBox);
          }
          else if (e.ClickedItem.Text == "[None]")
          {
            _unnodeTag.ColumnType = null;
          }
          if (e.ClickedItem.Text != "Customize..." && e.ClickedItem.Text != "Always use DataLink")
          {
            var clickedItem = e.ClickedItem as ToolStripMenuItem;
            if (clickedItem != null)
            {
              clickedItem.CheckState = CheckState.Checked;
            }
          }
          this.treeView.Refresh(); return;
        }
      }
      Devart.Common.Vs.NameTypeMap _undColumnEditor = null;
      if (_unnodeTag.Source is DataColumn)
      {
        DataColumn column = _unnodeTag.Source as DataColumn;
        _undColumnEditor = this.GetColumnEditors(column.DataType.FullName);
        if (_undColumnEditor.Count == 0)
        {
          _undColumnEditor = this.GetColumnEditors("Microsoft.VSDesigner.Data.BindManager.Other");
        }
      }
      else
      {
        _undColumnEditor = this.GetColumnEditors("System.Collections.IList");
      }
      if (_undColumnEditor == null)
      {
        return;
      }
      for (int i = 0; i < _undColumnEditor.Count; i++)
      {
        if (e.ClickedItem.Text == (string)_undColumnEditor.Names[i])
        {
          _unnodeTag.Kind = (string)_undColumnEditor.Names[i];
          _unnodeTag.ColumnType = _undColumnEditor[i];
          var clickedItem = e.ClickedItem as ToolStripMenuItem;
          if (clickedItem != null)
          {
            clickedItem.CheckState = CheckState.Checked;
          }

          if (_unnodeTag.Source is DataColumn && ((DataColumn)_unnodeTag.Source).Table.DataSet != null
            && ((DataColumn)_unnodeTag.Source).Table.DataSet is DbDataSet)
          {
            DbDataSet dataSet = ((DataColumn)_unnodeTag.Source).Table.DataSet as DbDataSet;
            try
            {
              if (_unnodeTag.IsMarked)
              {
                this.SaveColumnUISetting(this.GetDataSetFilePath(dataSet, currentProject), ((DataColumn)_unnodeTag.Source).Table.TableName,
                    ((DataColumn)_unnodeTag.Source).ColumnName, (string)_undColumnEditor.Names[i],
                     _undColumnEditor[i], (string)_undColumnEditor.Names[0], _undColumnEditor[0]);
              }
            }
            catch
            {
            }
          }
          this.treeView.Refresh();
          return;
        }
      }
    }

    void OnCustomize(object sender, EventArgs e)
    {
      PropertyInfo _undataBindingOptionProperty = Assembly.Load(
        "Microsoft.VSDesigner, Version=8.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a").GetType(
        "Microsoft.VSDesigner.Data.DataForm.Windows.ControlBindingOptionPanel").GetProperty(
        "DefaultEditingTypeName", BindingFlags.Static | BindingFlags.NonPublic);
      if (((DataSetNodeTag)this.treeView.SelectedNode.Tag).Source is DataTable)
      {
        _undataBindingOptionProperty.SetValue(null, "System.Collections.IList", null);
      }
      else
      {
        DataColumn _unadataColumn = ((DataSetNodeTag)this.treeView.SelectedNode.Tag).Source as DataColumn;
        if (_unadataColumn != null)
        {
          _undataBindingOptionProperty.SetValue(null, _unadataColumn.DataType.FullName, null);
        }
      }
      ((EnvDTE.DTE)GetService(typeof(EnvDTE.DTE))).ExecuteCommand("Tools.Options", "E7CA29CE-6D17-4071-A258-E760ACFFEA79");

    }
    private void OnTreeBeforeExpand(object sender, TreeViewCancelEventArgs e)
    {
      if (((Devart.Common.Vs.DataSetNodeTag)e.Node.Tag).Source != null && ((Devart.Common.Vs.DataSetNodeTag)e.Node.Tag).Source is DataTable)
      {
        if (e.Node.Nodes.Count == 0)
        {
          DataTable _unadataTable = ((Devart.Common.Vs.DataSetNodeTag)e.Node.Tag).Source as DataTable;
          if (_unadataTable != null)
          {
            Type _undColumnEditorType = null;
            string _undColumnEditorName = null;
            Devart.Common.Vs.NameTypeMap _undColumnEditor = this.GetColumnEditors("System.Collections.IList");
            if (_undColumnEditor != null && _undColumnEditor.Count > 0)
            {
              _undColumnEditorType = _undColumnEditor[0];
              _undColumnEditorName = (string)_undColumnEditor.Names[0];
            }
            e.Node.Nodes.Clear();
            this.AddTableChildNodes(_unadataTable, e.Node, _undColumnEditorType, _undColumnEditorName, null);
          }
        }
      }
      if (((Devart.Common.Vs.DataSetNodeTag)e.Node.Tag).Source != null && ((Devart.Common.Vs.DataSetNodeTag)e.Node.Tag).Source is DataTable)
      {
        for (int i = 0; i < e.Node.Nodes.Count; i++)
        {
          if (((Devart.Common.Vs.DataSetNodeTag)e.Node.Nodes[i].Tag).Source is DataTable)
            Devart.Common.Vs.DesignHelpers.SetExpandable(e.Node.Nodes[i], true);
        }
      }
    }
    private void OnTreeKeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyValue == 106)
        e.Handled = true;
    }
    private void OnPanelPaint(object sender, PaintEventArgs e)
    {
      using (Graphics g = this.panel.CreateGraphics())
      {
        System.Drawing.Rectangle _un_rect = new Rectangle(0, 0, this.panel.Width, this.panel.Height);
        ControlPaint.DrawBorder(g, _un_rect, System.Drawing.SystemColors.ButtonShadow,
                   ButtonBorderStyle.Solid);
      }
    }
    private void OnRefresh(object sender, EventArgs e)
    {
      this.treeView.Nodes.Clear();
      this.RefreshTree();
    }
    void OnTreeMouseMove(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left && sender is TreeView)
      {
        TreeView trv = (TreeView)sender;
        TreeNode unNode = trv.GetNodeAt(e.X, e.Y);
        if (unNode != null && unNode.IsSelected == true)
        {
          if (!(((Devart.Common.Vs.DataSetNodeTag)unNode.Tag).Source is DataSet))
          {
            if ((unNode.Bounds.X + unNode.Bounds.Width + 16) >= e.X)
            {
              if (unNode.Bounds.X <= e.X)
              {
                OnTreeItemDrag(sender, new ItemDragEventArgs(MouseButtons.Left, unNode));
              }
            }
          }
        }
      }

    }
    private void OnContextMenuOpening(object sender, CancelEventArgs e)
    {
      if ((this.treeView.SelectedNode != null) && (this.treeView.SelectedNode.Tag != null) && ((DataSetNodeTag)this.treeView.SelectedNode.Tag).Source != null)
      {
        if (((DataSetNodeTag)this.treeView.SelectedNode.Tag).Source is DataTable || ((DataSetNodeTag)this.treeView.SelectedNode.Tag).Source is DataSet)
        {
          bool flag = false;
          IListSource _undataSource = null;
          if (((DataSetNodeTag)this.treeView.SelectedNode.Tag).Source is DataTable && ((DataTable)((DataSetNodeTag)this.treeView.SelectedNode.Tag).Source).DataSet != null)
          {
            _undataSource = ((DataTable)((DataSetNodeTag)this.treeView.SelectedNode.Tag).Source).DataSet;
            flag = true;
          }
          else
          {
            _undataSource = ((DataSetNodeTag)this.treeView.SelectedNode.Tag).Source as IListSource;
          }
          IDesignerHost designerHost = (IDesignerHost)(((DataSetNodeTag)this.treeView.SelectedNode.Tag).Source as System.IServiceProvider).GetService(typeof(IDesignerHost));
          if (designerHost != null)
          {
            IDesigner designer = designerHost.GetDesigner((IComponent)_undataSource);
            if (designer.Verbs.Count > 0)
            {
              contextMenu.Items.Add(new ToolStripSeparator());
              for (int i = 0; i < designer.Verbs.Count; i++)
              {
                if (!flag || !(designer.Verbs[i].Text != "Edit..."))
                {
                  MyToolStripMenuItem verbItem = new MyToolStripMenuItem(designer.Verbs[i]);
                  contextMenu.Items.Add(verbItem);
                }
              }
            }
            else
            {
              contextMenu.Items.Add(new ToolStripSeparator());
              contextMenu.Items.Add(new ToolStripMenuItem(previewStripButton.Text, previewStripButton.Image, new EventHandler(this.OnPreviewData)));
            }
            contextMenu.Items.Add(new ToolStripSeparator());
            contextMenu.Items.Add(new ToolStripMenuItem("Properties", (Image)null, new EventHandler(OnProperties)));

          }
        }
      }
    }
    private void OnProperties(object sender, EventArgs e)
    {
      if (this.treeView.SelectedNode != null && this.treeView.SelectedNode.Tag != null && ((Devart.Common.Vs.DataSetNodeTag)this.treeView.SelectedNode.Tag).Source != null)
      {
        if (uiService != null)
          uiService.ShowToolWindow(StandardToolWindows.PropertyBrowser);
        if (((Devart.Common.Vs.DataSetNodeTag)this.treeView.SelectedNode.Tag).Source is DataTable || ((Devart.Common.Vs.DataSetNodeTag)this.treeView.SelectedNode.Tag).Source is DataSet)
        {
          IComponent _undataSourceIC = ((Devart.Common.Vs.DataSetNodeTag)this.treeView.SelectedNode.Tag).Source as IComponent;
          if (_undataSourceIC is DataTable && ((DataTable)_undataSourceIC).DataSet != null)
          {
            ((IDesignerHost)((DataTable)_undataSourceIC).DataSet.Site.Container).Activate();
          }
          else
          {
            ((IDesignerHost)_undataSourceIC.Site.Container).Activate();
          }
          IServiceProvider _unadataSourceSP = ((Devart.Common.Vs.DataSetNodeTag)this.treeView.SelectedNode.Tag).Source as System.IServiceProvider;
          ISelectionService _unSelectionService = _unadataSourceSP == null ?
            null : (ISelectionService)_unadataSourceSP.GetService(typeof(ISelectionService));
          if (_undataSourceIC.Site != null && _unSelectionService != null)
          {
            _unSelectionService.SetSelectedComponents(new object[] { _undataSourceIC });
          }
        }
      }
    }
    private void OnContextMenuClosing(object sender, ToolStripDropDownClosingEventArgs e)
    {
      for (int i = contextMenu.Items.Count - 1; i >= 0; i--)
      {
        if (contextMenu.Items[i] is MyToolStripMenuItem || contextMenu.Items[i] is ToolStripSeparator || contextMenu.Items[i].Text == "Properties" || contextMenu.Items[i].Text == previewStripButton.Text)
        {
          contextMenu.Items.RemoveAt(i);
        }
      }
    }
    private void OnTimerTick(object sender, EventArgs e)
    {
      if (this.needsRefresh && this.changesSettled)
      {
        this.treeView.BeginUpdate();
        this.SyncNodes(this.treeView.Nodes);
        this.treeView.EndUpdate();
        this.needsRefresh = false; this.changesSettled = true;
      }
      else
      {
        if (this.needsRefresh)
        {
          this.changesSettled = true;
        }
      }
    }
    void OnToolBarPanelPaint(object sender, PaintEventArgs e)
    {
      using (Graphics g = this.borderToolBarPanel.CreateGraphics())
      {
        System.Drawing.Rectangle _un_rect = new Rectangle(0, 0, this.borderToolBarPanel.Width, this.borderToolBarPanel.Height);
        ControlPaint.DrawBorder(g, _un_rect, System.Drawing.SystemColors.ButtonShadow,
                   ButtonBorderStyle.Solid);
      }
    }
    void OnAllLinkCheckStateChanged(object sender, EventArgs e)
    {
      SetAlwaysUseDataLink(this.allLinkMenuItem.Checked);
    }
  }
}
