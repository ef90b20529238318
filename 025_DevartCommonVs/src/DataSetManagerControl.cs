using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel.Design;
using System.Xml;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.Drawing.Text;
using EnvDTE;
using Devart.Common.Design;

namespace Devart.Common.Vs
{
	internal class DataSetManagerControl : UserControl
	{
		public static DTE IdeDte;
		private IIdeProject project = null;
		private System.Windows.Forms.Timer timer;
		private ContextMenuStrip contextMenu;
		private ToolStripMenuItem addNewToolStripMenuItem;
		private ToolStripMenuItem editDataSetWithToolStripMenuItem;
		private ToolStripMenuItem configureDataSetToolStripMenuItem;
		private ToolStripMenuItem refreshToolStripMenuItem;
		private IContainer components;
		private ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.Design.IUIService uiService = null;
		private ToolStripMenuItem detailsMenuItem;
		private Panel panel;
		private TreeView treeView;
		private bool isFormLoadingFlag = true;
		private Panel borderToolBarPanel;
		private Panel toolBarPanel;
		private ToolStrip toolStrip;
		private ToolStripButton addNewtoolStripButton;
		private ToolStripButton editDisignertoolStripButton;
		private ToolStripButton editWizardtoolStripButton;
		private ToolStripButton refreshStripButton;
		private ToolStripSeparator toolStripSeparator;
		private ToolStripButton previewStripButton;
		private ToolStripButton toolStripButton1;
		private ToolStripButton toolStripButton2;
		private ToolStripButton toolStripButton3;
		private bool dataSetChangedFlag;
		private ToolStripMenuItem allLinkMenuItem;
		private ToolStripSeparator toolSeparator;
		private ToolStripSeparator toolSeparator1;
		private ToolStripMenuItem customizeMenuItem;
		private IDesignerHost host;
		public DataSetManagerControl(IDesignerEventService edtrSrvc, System.Windows.Forms.Design.IUIService uiService)
		{
			this.uiService = uiService;

			IDesignerHost currentHost;
			IIdeProject currentProject;
			string activeProjectName;
            VsIdeProject.GetCurrentProject((EnvDTE._DTE)IdeDte, out currentHost, out currentProject, out activeProjectName);
			host = currentHost;

			InitializeComponent();

			treeView.Nodes.Clear();
			treeView.TreeViewNodeSorter = new NodeSorter();
			project = currentProject;

			AddDtasetTables();

			edtrSrvc.ActiveDesignerChanged += new ActiveDesignerEventHandler(OnActiveDesignerChanged);
			GlobalComponentsCache.ComponentAdded += new ComponentAddedEventHandler(OnComponentAdded);
			GlobalComponentsCache.ComponentRemoved += new ComponentRemovedEventHandler(ComponentRemoved);

			if (currentHost != null)
            {
                IComponentChangeService changeService =
                    (IComponentChangeService)currentHost.GetService(typeof(IComponentChangeService));
                changeService.ComponentRename += new ComponentRenameEventHandler(OnComponentRename);
                changeService.ComponentChanged += new ComponentChangedEventHandler(OnComponentChanged);
			}
			previewStripButton.Enabled = false;
			editDataSetWithToolStripMenuItem.Enabled = false;
			configureDataSetToolStripMenuItem.Enabled = false;
			editWizardtoolStripButton.Enabled = false;
			editDisignertoolStripButton.Enabled = false;
			editDataSetWithToolStripMenuItem.Enabled = false;

			if (currentProject == null)
			{
                addNewtoolStripButton.Enabled = false;
                addNewToolStripMenuItem.Enabled = false;
			}
			else
			{
                addNewtoolStripButton.Enabled = true;
                addNewToolStripMenuItem.Enabled = true;
			}

            contextMenu.Renderer = toolStrip.Renderer = new ToolStripProfessionalRenderer(new ColorTable());
			contextMenuStrip1.Renderer = new ToolStripProfessionalRenderer(new ColorTable());
			timer.Enabled = true;
		}

		private void OnActiveDesignerChanged(object sender, ActiveDesignerEventArgs e)
		{
			IDesignerHost currentHost;
			IIdeProject currentProject;
			string activeProjectName;
            VsIdeProject.GetCurrentProject((EnvDTE._DTE)IdeDte, out currentHost, out currentProject, out activeProjectName);

			host = e.NewDesigner;

			if (currentProject == null)
			{
				addNewtoolStripButton.Enabled = false;
				addNewToolStripMenuItem.Enabled = false;
			}
			else
			{
				addNewtoolStripButton.Enabled = true;
				addNewToolStripMenuItem.Enabled = true;
			}

			if (currentProject == null || !currentProject.Equals(project))
			{
				project = currentProject;
				treeView.Nodes.Clear();
				AddDtasetTables();
			}
			if (e.NewDesigner != null)
			{
				if (e.NewDesigner.RootComponent is System.Windows.Forms.Form ||
					e.NewDesigner.RootComponent is System.Windows.Forms.UserControl)
				{
					IComponentChangeService changeService =
						(IComponentChangeService)e.NewDesigner.GetService(typeof(IComponentChangeService));
					changeService.ComponentRename += new ComponentRenameEventHandler(OnComponentRename);
					changeService.ComponentChanged += new ComponentChangedEventHandler(OnComponentChanged);

					treeView.BeginUpdate();
					UpdateComponents(treeView.Nodes);
					treeView.EndUpdate();
				}
			}
		}

		private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			Type type = e.Component.GetType();
			if (typeof(DbDataSet).IsAssignableFrom(type) ||
				(type.IsAssignableFrom(typeof(DataColumn)) &&
				(e.Member.Name == "DataType" || e.Member.Name == "ColumnName" || e.Member.Name == "Expression") ||
				 typeof(DbDataTable).IsAssignableFrom(type)))
			{
				this.dataSetChangedFlag = true;
				isFormLoadingFlag = false;
			}
		}

		private void OnComponentAdded(IComponent component)
		{
			if (component != null && typeof(DbDataSet).IsAssignableFrom(component.GetType()) && component.Site != null)
			{
				IComponent currentHost = component.Site.Container.Components[0];
				if (treeView.Nodes[currentHost.Site.Name + "." + component.Site.Name] == null)
				{
					((DataSet)(DbDataSet)component).Tables.CollectionChanged += new CollectionChangeEventHandler(OnTables_CollectionChanged);
					((DataSet)(DbDataSet)component).Relations.CollectionChanged += new CollectionChangeEventHandler(OnRelations_CollectionChanged);

					ArrayList tempList = new ArrayList();
					tempList.Add(component);
					treeView.BeginUpdate();
					AddChildNodes(tempList);
					treeView.EndUpdate();
				}
				foreach (DbDataTable table in ((DataSet)(DbDataSet)component).Tables)
				{
					for (int i = 0; i < treeView.Nodes.Count; i++)
					{
						NodeTag data = treeView.Nodes[i].Tag as NodeTag;
						if (data != null &&
							!data.IsDesignEnabled &&
							data.Component is DbDataTable &&
							data.Component == table)
						{
							treeView.Nodes.Remove(treeView.Nodes[i]);
						}
					}
				}
			}
			else if (typeof(DbDataTable).IsAssignableFrom(component.GetType()))
			{
				DbDataTable curTable = component as DbDataTable;
				if (curTable != null &&
					curTable.DataSet == null &&
					curTable.Site != null)
				{
					IComponent currentHost = component.Site.Container.Components[0];
					if (treeView.Nodes[currentHost.Site.Name + "." + component.Site.Name] == null)
					{
						DataTable table = component as DataTable;
						Type type = null;
						string typeName = null;
						ControlTypeList dataType = GetEditors("System.Collections.IList");
						if (dataType != null && dataType.Count > 0)
						{
							type = dataType.GetType(0);
							typeName = (string)dataType.GetTypeName()[0];
						}
						treeView.BeginUpdate();
						TreeNode node = new TreeNode(currentHost.Site.Name + "." + table.Site.Name);
						treeView.Nodes.Add(node);
						node.Name = currentHost.Site.Name + "." + table.Site.Name;
						node.Tag = new NodeTag(table, type, typeName);
						AddChildNodes(table, node, type, typeName, null);
						treeView.EndUpdate();
					}
				}
			}
        }

		private void OnRelations_CollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			this.dataSetChangedFlag = true;
			isFormLoadingFlag = false;
		}

		private void OnTables_CollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			for (int i = treeView.Nodes.Count - 1; i >= 0; i--)
			{
				if (((NodeTag)treeView.Nodes[i].Tag).Component == e.Element)
				{
					treeView.Nodes.RemoveAt(i);
					break;
				}
			}
			if (e.Element != null && ((DataTable)e.Element).DataSet != null)
			{
				for (int i = treeView.Nodes.Count - 1; i >= 0; i--)
				{
					if (((NodeTag)treeView.Nodes[i].Tag).Component == ((DataTable)e.Element).DataSet)
					{
						TreeNode childNode = new TreeNode(((DataTable)e.Element).TableName);
						treeView.Nodes[i].Nodes.Add(childNode);

						Type type = null;
						string typeName = null;
						ControlTypeList dataType = GetEditors("System.Collections.IList");
						if (dataType != null && dataType.Count > 0)
						{
							type = dataType.GetType(0);
							typeName = (string)dataType.GetTypeName()[0];
						}
						childNode.Tag = new NodeTag(e.Element, type, typeName);
						AddChildNodes((DataTable)e.Element, childNode, type, typeName, null);
					}
				}
			}

		}

		private void ComponentRemoved(IComponent component)
		{
			if (typeof(DbDataSet).IsAssignableFrom(component.GetType()) ||
				typeof(DbDataTable).IsAssignableFrom(component.GetType()))
			{
				for (int i = treeView.Nodes.Count - 1; i >= 0; i--)
				{
					if (((NodeTag)treeView.Nodes[i].Tag).Component == component)
					{
						treeView.Nodes.Remove(treeView.Nodes[i]);
					}
				}
			}
			if (treeView.Nodes.Count == 0)
			{
				previewStripButton.Enabled = false;
				editDataSetWithToolStripMenuItem.Enabled = false;
				configureDataSetToolStripMenuItem.Enabled = false;
				editWizardtoolStripButton.Enabled = false;
				editDisignertoolStripButton.Enabled = false;
				editDataSetWithToolStripMenuItem.Enabled = false;
			}
		}

		private void OnComponentRename(object sender, ComponentRenameEventArgs e)
		{
			if (typeof(DbDataSet).IsAssignableFrom(e.Component.GetType()) ||
				typeof(DbDataTable).IsAssignableFrom(e.Component.GetType()))
			{

				IComponent currentHost = ((IComponent)e.Component).Site.Container.Components[0];
				TreeNode treeNode = treeView.Nodes[currentHost.Site.Name + "." + e.OldName];
				if (treeNode != null)
				{
					treeNode.Text = currentHost.Site.Name + "." + e.NewName;
					treeNode.Name = currentHost.Site.Name + "." + e.NewName;
				}
			}
			else if (e.Component is System.Windows.Forms.Form)
			{
				for (int i = 0; i < treeView.Nodes.Count; i++)
				{
					if (((IComponent)((NodeTag)treeView.Nodes[i].Tag).Component).Site.Container.Components[0] == e.Component)
					{
						treeView.Nodes[i].Text = e.NewName + "." + ((IComponent)((NodeTag)treeView.Nodes[i].Tag).Component).Site.Name;
						treeView.Nodes[i].Name = e.NewName + "." + ((IComponent)((NodeTag)treeView.Nodes[i].Tag).Component).Site.Name;
					}
				}
			}
		}

		private void UpdateComponents(TreeNodeCollection nodes)
		{
			for (int i = nodes.Count - 1; i >= 0; i--)
			{
				TreeNode treeNode = nodes[i];

				if (((NodeTag)treeNode.Tag).Component is DataSet)
				{
					DataSet ds = (DataSet)((NodeTag)treeNode.Tag).Component;
					if (ds.Site == null)
					{
						nodes.Remove(treeNode);
						continue;
					}
					if (treeNode.Nodes.Count != ds.Tables.Count)
					{
						for (int j = 0; j < ds.Tables.Count; j++)
						{
							int count = treeNode.Nodes.Count;
							for (int k = 0; k < treeNode.Nodes.Count; k++)
							{
								if (((NodeTag)treeNode.Nodes[k].Tag).Component != ds.Tables[j])
								{
									count--;
								}
							}
							if (count == 0)
							{
								Type type = null;
								string typeName = null;
								ControlTypeList dataType = GetEditors("System.Collections.IList");
								if (dataType != null && dataType.Count > 0)
								{
									type = dataType.GetType(0);
									typeName = (string)dataType.GetTypeName()[0];
								}
								TreeNode childNode = new TreeNode(ds.Tables[j].TableName);
								treeNode.Nodes.Add(childNode);
								childNode.Tag = new NodeTag(ds.Tables[j], type, typeName);
								AddChildNodes(ds.Tables[j], childNode, type, typeName, null);
							}
						}
					}
					UpdateComponents(treeNode.Nodes);
				}
				if (((NodeTag)treeNode.Tag).Component is DataTable)
				{
					DataTable table = (DataTable)((NodeTag)treeNode.Tag).Component;
					NodeTag nodeData = (NodeTag)treeNode.Tag;

                    if (table.Site == null
                        && table.DataSet == null)
					{
						nodes.Remove(treeNode);
						continue;
					}

					if (table.DataSet != null
						&& treeNode.Text != table.TableName)
					{
						treeNode.Text = table.TableName;
                    }

					for (int j = 0; j < table.Columns.Count; j++)
					{
						int count = treeNode.Nodes.Count;
						for (int k = 0; k < treeNode.Nodes.Count; k++)
						{
							if (((NodeTag)treeNode.Nodes[k].Tag).Component != table.Columns[j])
								count--;
						}
						if (count == 0)
						{
							TreeNode childNode = new TreeNode(table.Columns[j].ColumnName);
							if (table.Columns[j].Expression != null &&
								IsParentRelationExpression(table.Columns[j].Expression) &&
								nodeData.Relation != null)
							{
								childNode.Tag = new NodeTag(table.Columns[j], typeof(ComboBox), "ExpressionColumn");
							}
							else
							{
								Type type = null;
								string typeName = "";
								if (nodeData.Name != "ParentRelation")
								{
									ControlTypeList dataType = GetEditors(table.Columns[j].DataType.FullName);
									if (dataType.Count == 0)
									{
										dataType = GetEditors("Microsoft.VSDesigner.Data.BindManager.Other");
									}
									if (dataType != null && dataType.Count > 0)
									{
										type = dataType.GetType(0);
										typeName = (string)dataType.GetTypeName()[0];
									}
								}
								else
								{
									typeName = "ParentRelationColumn";
									type = typeof(ComboBox);
								}
								if (nodeData.Relation != null)
								{
									childNode.Tag = new NodeTag(table.Columns[j], table.Columns[j], nodeData.Relation, type, typeName);
								}
								else
								{
									childNode.Tag = new NodeTag(table.Columns[j], type, typeName);
								}
							}
							treeNode.Nodes.Add(childNode);
						}
					}

					UpdateComponents(treeNode.Nodes);
					for (int j = treeNode.Nodes.Count - 1; j >= 0; j--)
					{
						if (((NodeTag)treeNode.Nodes[j].Tag).Component is DbDataTable)
						{
							bool result = true;
							if (((NodeTag)treeNode.Nodes[j].Tag).Name == "ParentRelation")
							{
								foreach (DataRelation relation in table.ParentRelations)
								{
									if (((NodeTag)treeNode.Nodes[j].Tag).Relation == relation
										&& ((NodeTag)treeNode.Nodes[j].Tag).Component == relation.ParentTable)
									{
										result = false;
									}
								}
							}
							else
							{
								foreach (DataRelation relation in table.ChildRelations)
								{
									if (((NodeTag)treeNode.Nodes[j].Tag).Column == table && ((NodeTag)treeNode.Nodes[j].Tag).Relation == relation
										&& ((NodeTag)treeNode.Nodes[j].Tag).Component == relation.ChildTable)
									{
										result = false;
									}
								}
							}
							if (result)
							{
								treeNode.Nodes.Remove(treeNode.Nodes[j]);
							}
						}
					}

					if (nodeData.Name != "ParentRelation" &&
						nodeData.Relation == null)
					{
						foreach (DataRelation relation in table.ChildRelations)
						{
							int count = treeNode.Nodes.Count;
							for (int k = 0; k < treeNode.Nodes.Count; k++)
							{
								if (((NodeTag)treeNode.Nodes[k].Tag).Column != table ||
									((NodeTag)treeNode.Nodes[k].Tag).Relation != relation ||
									((NodeTag)treeNode.Nodes[k].Tag).Component != relation.ChildTable)
								{
									count--;
								}
							}
							if (count == 0)
							{
								Type type = null;
								string typeName = null;
								ControlTypeList dataType = GetEditors("System.Collections.IList");
								if (dataType != null && dataType.Count > 0)
								{
									type = dataType.GetType(0);
									typeName = (string)dataType.GetTypeName()[0];
								}
								TreeNode childNode = new TreeNode(relation.ChildTable.TableName);
								treeNode.Nodes.Add(childNode);
								childNode.Tag = new NodeTag(relation.ChildTable, table, relation, type, typeName);
								VsProjectHelper.AddGrayTable(childNode, true);
							}
						}
					}
					if (nodeData.Relation == null)
					{
						foreach (DataRelation relation in table.ParentRelations)
						{
							int count = treeNode.Nodes.Count;
							for (int j = 0; j < treeNode.Nodes.Count; j++)
							{
								if (((NodeTag)treeNode.Nodes[j].Tag).Relation != relation ||
									((NodeTag)treeNode.Nodes[j].Tag).Component != relation.ParentTable)
								{
									count--;
								}
							}
							if (count == 0)
							{
								TreeNode childNode = new TreeNode(relation.ParentTable.TableName);
								treeNode.Nodes.Add(childNode);
								childNode.Tag = new NodeTag(relation.ParentTable, relation.ParentTable, relation, null, "ParentRelation");
								VsProjectHelper.AddGrayTable(childNode, true);
							}
						}
					}
				}
				if (((NodeTag)treeNode.Tag).Component is DataColumn)
				{
					DataColumn column = (DataColumn)((NodeTag)treeNode.Tag).Component;
					NodeTag nodeData = (NodeTag)treeNode.Tag;
					if (column.Table == null)
					{
						nodes.Remove(treeNode);
						continue;
					}

					if (treeNode.Text != column.ColumnName)
					{
						treeNode.Text = column.ColumnName;
					}

					if (nodeData.Name == "ParentRelationColumn")
					{
						return;
					}
					if (column.Expression != null && IsParentRelationExpression(column.Expression)
						&& nodeData.Relation == null)
					{
						treeNode.Tag = new NodeTag(column, typeof(ComboBox), "ExpressionColumn");
					}
					else
					{
						Type type = null;
						string typeName = "";
						ControlTypeList dataType = GetEditors(column.DataType.FullName);
						if (dataType.Count == 0)
						{
							dataType = GetEditors("Microsoft.VSDesigner.Data.BindManager.Other");
						}
						if (dataType != null && dataType.Count > 0)
						{
							type = dataType.GetType(0);
							typeName = (string)dataType.GetTypeName()[0];
						}
						if ((((NodeTag)treeNode.Tag).Name == "ExpressionColumn") ||
							((((NodeTag)treeNode.Tag).Name != "[None]"
							&& dataType.GetType(((NodeTag)treeNode.Tag).Name) == null)))
						{
							treeNode.Tag = new NodeTag(column, type, typeName);
						}
					}
				}
			}
			treeView.Sort();
		}

		private void AddDtasetTables()
		{
			IDesignerHost currentHost;
			IIdeProject currentProject;
			string activeProjectName;
            VsIdeProject.GetCurrentProject((EnvDTE._DTE)IdeDte, out currentHost, out currentProject, out activeProjectName);
			if (currentProject == null)
			{
				project = null;
				treeView.Nodes.Clear();
				previewStripButton.Enabled = false;
				editDataSetWithToolStripMenuItem.Enabled = false;
				configureDataSetToolStripMenuItem.Enabled = false;
				editWizardtoolStripButton.Enabled = false;
				editDisignertoolStripButton.Enabled = false;
				editDataSetWithToolStripMenuItem.Enabled = false;
				return;
			}

			for (int i = treeView.Nodes.Count - 1; i >= 0; i--)
			{
				if (((IComponent)((NodeTag)treeView.Nodes[i].Tag).Component).Site == null)
				{
					treeView.Nodes.RemoveAt(i);
				}
			}

			ArrayList dataSetList = GlobalComponentsCache.GetObjects(typeof(DbDataSet), currentProject.Name);
			ArrayList tempList = new ArrayList();
			if (dataSetList != null)
			{
				for (int i = 0; i < dataSetList.Count; i++)
				{
					IComponent currentHost1 = ((DataSet)dataSetList[i]).Site == null || ((DataSet)dataSetList[i]).Site.Container.Components.Count == 0 ? null : ((DataSet)dataSetList[i]).Site.Container.Components[0];
					if (currentHost1 != null)
					{
						if (treeView.Nodes[currentHost1.Site.Name + "." + ((DataSet)dataSetList[i]).Site.Name] == null)
						{
							tempList.Add(dataSetList[i]);
						}
					}
				}
				AddChildNodes(tempList);
			}

			ArrayList tableList = GlobalComponentsCache.GetObjects(typeof(DbDataTable), currentProject.Name);
			if (tableList != null)
			{
				Type type = null;
				string typeName = null;
				ControlTypeList dataType = GetEditors("System.Collections.IList");
				if (dataType != null && dataType.Count > 0)
				{
					type = dataType.GetType(0);
					typeName = (string)dataType.GetTypeName()[0];
				}
				foreach (DataTable table in tableList)
				{
					IComponent currentHost1 = table.Site.Container.Components[0];
					if (table.DataSet == null)
					{
						if (treeView.Nodes[currentHost1.Site.Name + "." + table.Site.Name] == null)
						{
							TreeNode node = new TreeNode(currentHost1.Site.Name + "." + table.Site.Name);
							treeView.Nodes.Add(node);
							node.Name = currentHost1.Site.Name + "." + table.Site.Name;
							node.Tag = new NodeTag(table, type, typeName);
							AddChildNodes(table, node, type, typeName, null);
						}
					}
				}
				treeView.Sort();
			}
			if (treeView.Nodes.Count == 0 || treeView.SelectedNode == null)
			{
				previewStripButton.Enabled = false;
				editDataSetWithToolStripMenuItem.Enabled = false;
				configureDataSetToolStripMenuItem.Enabled = false;
				editWizardtoolStripButton.Enabled = false;
				editDisignertoolStripButton.Enabled = false;
				editDataSetWithToolStripMenuItem.Enabled = false;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataSetManagerControl));
			this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.addNewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editDataSetWithToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.configureDataSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.detailsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.allLinkMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.customizeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.panel = new System.Windows.Forms.Panel();
			this.treeView = new System.Windows.Forms.TreeView();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.borderToolBarPanel = new System.Windows.Forms.Panel();
			this.toolBarPanel = new System.Windows.Forms.Panel();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
			this.addNewtoolStripButton = new System.Windows.Forms.ToolStripButton();
			this.editDisignertoolStripButton = new System.Windows.Forms.ToolStripButton();
			this.editWizardtoolStripButton = new System.Windows.Forms.ToolStripButton();
			this.refreshStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
			this.previewStripButton = new System.Windows.Forms.ToolStripButton();
			this.contextMenu.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			this.panel.SuspendLayout();
			this.borderToolBarPanel.SuspendLayout();
			this.toolBarPanel.SuspendLayout();
			this.toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// contextMenu
			// 
			this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addNewToolStripMenuItem,
            this.editDataSetWithToolStripMenuItem,
            this.configureDataSetToolStripMenuItem,
            this.refreshToolStripMenuItem});
			this.contextMenu.Name = "contextMenu";
			this.contextMenu.Size = new System.Drawing.Size(249, 92);
			this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
			this.contextMenu.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.contextMenu_Closing);
			// 
			// addNewToolStripMenuItem
			// 
			this.addNewToolStripMenuItem.AccessibleDescription = "";
			this.addNewToolStripMenuItem.Image = (System.Drawing.Image)resources.GetObject("addNewToolStripMenuItem.Image");
			this.addNewToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.addNewToolStripMenuItem.Name = "addNewToolStripMenuItem";
			this.addNewToolStripMenuItem.ShortcutKeyDisplayString = "";
			this.addNewToolStripMenuItem.Size = new System.Drawing.Size(248, 22);
			this.addNewToolStripMenuItem.Text = "Add New DataSet";
			this.addNewToolStripMenuItem.Click += new System.EventHandler(this.addNewTableToolStripMenuItem_Click);
			// 
			// editDataSetWithToolStripMenuItem
			// 
			this.editDataSetWithToolStripMenuItem.Image = (System.Drawing.Image)resources.GetObject("editDataSetWithToolStripMenuItem.Image");
			this.editDataSetWithToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.editDataSetWithToolStripMenuItem.Name = "editDataSetWithToolStripMenuItem";
			this.editDataSetWithToolStripMenuItem.Size = new System.Drawing.Size(248, 22);
			this.editDataSetWithToolStripMenuItem.Text = "Edit DataSet with Designer";
			this.editDataSetWithToolStripMenuItem.Click += new System.EventHandler(this.editDataSetWithToolStripMenuItem_Click);
			// 
			// configureDataSetToolStripMenuItem
			// 
			this.configureDataSetToolStripMenuItem.Image = (System.Drawing.Image)resources.GetObject("configureDataSetToolStripMenuItem.Image");
			this.configureDataSetToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.configureDataSetToolStripMenuItem.Name = "configureDataSetToolStripMenuItem";
			this.configureDataSetToolStripMenuItem.Size = new System.Drawing.Size(248, 22);
			this.configureDataSetToolStripMenuItem.Text = "Configure DataSet with Wizard... ";
			this.configureDataSetToolStripMenuItem.Click += new System.EventHandler(this.configureDataSetToolStripMenuItem_Click);
			// 
			// refreshToolStripMenuItem
			// 
			this.refreshToolStripMenuItem.Image = (System.Drawing.Image)resources.GetObject("refreshToolStripMenuItem.Image");
			this.refreshToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
			this.refreshToolStripMenuItem.Size = new System.Drawing.Size(248, 22);
			this.refreshToolStripMenuItem.Text = "Refresh";
			this.refreshToolStripMenuItem.Click += new System.EventHandler(this.refreshToolStripMenuItem_Click);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.detailsMenuItem,
            toolSeparator,
            allLinkMenuItem,
            toolSeparator1,
            customizeMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(182, 82);
			this.contextMenuStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(contextMenuStrip1_ItemClicked);			
			// 
			// detailsMenuItem
			// 
			this.detailsMenuItem.Image = (System.Drawing.Image)resources.GetObject("detailsMenuItem.Image");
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
			this.allLinkMenuItem.CheckStateChanged += new System.EventHandler(allLinkMenuItem_CheckStateChanged);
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
			this.customizeMenuItem.Click += new System.EventHandler(this.customizeMenuItem_Click);
			// 
			// panel
			// 
			this.panel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.panel.BackColor = System.Drawing.SystemColors.Window;
			this.panel.Controls.Add(this.treeView);
			this.panel.Location = new System.Drawing.Point(0, 26);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(150, 124);
			this.panel.TabIndex = 2;
			this.panel.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
			// 
			// treeView
			// 
			this.treeView.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.treeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.treeView.ContextMenuStrip = contextMenu;
			this.treeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
			this.treeView.ForeColor = System.Drawing.SystemColors.WindowText;
			this.treeView.Location = new System.Drawing.Point(1, 2);
			this.treeView.Name = "treeView";
			this.treeView.Size = new System.Drawing.Size(148, 121);
			this.treeView.TabIndex = 5;
			this.treeView.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.treeView_DrawNode);
			this.treeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeExpand);
			this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
			this.treeView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.treeView_MouseMove);
			this.treeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeView_KeyDown);
			this.treeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeView_ItemDrag);
			this.treeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView_MouseDown);
			// 
			// timer
			// 
			this.timer.Interval = 400;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// borderToolBarPanel
			// 
			this.borderToolBarPanel.Controls.Add(this.toolBarPanel);
			this.borderToolBarPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.borderToolBarPanel.Location = new System.Drawing.Point(0, 0);
			this.borderToolBarPanel.Name = "borderToolBarPanel";
			this.borderToolBarPanel.Size = new System.Drawing.Size(150, 26);
			this.borderToolBarPanel.TabIndex = 3;
			this.borderToolBarPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.borderToolBarPanel_Paint);
			// 
			// toolBarPanel
			// 
			this.toolBarPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.toolBarPanel.BackColor = System.Drawing.SystemColors.Window;
			this.toolBarPanel.Controls.Add(this.toolStrip);
			this.toolBarPanel.Location = new System.Drawing.Point(1, 0);
			this.toolBarPanel.Name = "toolBarPanel";
			this.toolBarPanel.Size = new System.Drawing.Size(148, 26);
			this.toolBarPanel.TabIndex = 4;
			// 
			// toolStrip
			// 
			this.toolStrip.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.toolStrip.AutoSize = false;
			this.toolStrip.Dock = System.Windows.Forms.DockStyle.None;
			this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.addNewtoolStripButton,
            this.editDisignertoolStripButton,
            this.editWizardtoolStripButton,
            this.refreshStripButton,
            this.toolStripButton3,
            this.toolStripSeparator,
            this.toolStripButton2,
            this.previewStripButton});
			this.toolStrip.Location = new System.Drawing.Point(-1, 0);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.Size = new System.Drawing.Size(300, 27);
			this.toolStrip.TabIndex = 2;
			this.toolStrip.Text = "toolStrip1";
			// 
			// toolStripButton1
			// 
			this.toolStripButton1.AutoSize = false;
			this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.None;
			this.toolStripButton1.Enabled = false;
			this.toolStripButton1.Name = "toolStripButton1";
			this.toolStripButton1.Size = new System.Drawing.Size(5, 24);
			this.toolStripButton1.Text = "toolStripButton1";
			// 
			// addNewtoolStripButton
			// 
			this.addNewtoolStripButton.AutoSize = false;
			this.addNewtoolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.addNewtoolStripButton.Image = (System.Drawing.Image)resources.GetObject("addNewtoolStripButton.Image");
			this.addNewtoolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.addNewtoolStripButton.Name = "addNewtoolStripButton";
			this.addNewtoolStripButton.Size = new System.Drawing.Size(23, 22);
			this.addNewtoolStripButton.Text = "Add New DataSet";
			this.addNewtoolStripButton.Click += new System.EventHandler(this.addNewTableToolStripMenuItem_Click);
			// 
			// editDisignertoolStripButton
			// 
			this.editDisignertoolStripButton.AutoSize = false;
			this.editDisignertoolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.editDisignertoolStripButton.Image = (System.Drawing.Image)resources.GetObject("editDisignertoolStripButton.Image");
			this.editDisignertoolStripButton.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.editDisignertoolStripButton.Name = "editDisignertoolStripButton";
			this.editDisignertoolStripButton.Size = new System.Drawing.Size(23, 22);
			this.editDisignertoolStripButton.Text = "Edit DataSet with Designer";
			this.editDisignertoolStripButton.Click += new System.EventHandler(this.editDataSetWithToolStripMenuItem_Click);
			// 
			// editWizardtoolStripButton
			// 
			this.editWizardtoolStripButton.AutoSize = false;
			this.editWizardtoolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.editWizardtoolStripButton.Image = (System.Drawing.Image)resources.GetObject("editWizardtoolStripButton.Image");
			this.editWizardtoolStripButton.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.editWizardtoolStripButton.Name = "editWizardtoolStripButton";
			this.editWizardtoolStripButton.Size = new System.Drawing.Size(23, 22);
			this.editWizardtoolStripButton.Text = "Configure DataSet with Wizard";
			this.editWizardtoolStripButton.Click += new System.EventHandler(this.configureDataSetToolStripMenuItem_Click);
			// 
			// refreshStripButton
			// 
			this.refreshStripButton.AutoSize = false;
			this.refreshStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.refreshStripButton.Image = (System.Drawing.Image)resources.GetObject("refreshStripButton.Image");
			this.refreshStripButton.ImageTransparentColor = System.Drawing.Color.White;
			this.refreshStripButton.Name = "refreshStripButton";
			this.refreshStripButton.Size = new System.Drawing.Size(23, 22);
			this.refreshStripButton.Text = "Refresh";
			this.refreshStripButton.Click += new System.EventHandler(this.refreshToolStripMenuItem_Click);
			// 
			// toolStripButton3
			// 
			this.toolStripButton3.AutoSize = false;
			this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.None;
			this.toolStripButton3.Enabled = false;
			this.toolStripButton3.Name = "toolStripButton3";
			this.toolStripButton3.Size = new System.Drawing.Size(1, 24);
			this.toolStripButton3.Text = "toolStripButton3";
			//
			// toolStripSeparator
			// 
			this.toolStripSeparator.AutoSize = false;
			this.toolStripSeparator.Name = "toolStripSeparator";
			this.toolStripSeparator.Size = new System.Drawing.Size(2, 27);
			// 
			// toolStripButton2
			// 
			this.toolStripButton2.AutoSize = false;
			this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.None;
			this.toolStripButton2.Enabled = false;
			this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton2.Name = "toolStripButton2";
			this.toolStripButton2.Size = new System.Drawing.Size(3, 23);
			this.toolStripButton2.Text = "toolStripButton2";
			// 
			// previewStripButton
			// 
			this.previewStripButton.AutoSize = false;
			this.previewStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.previewStripButton.Image = (System.Drawing.Image)resources.GetObject("previewStripButton.Image");
			this.previewStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.previewStripButton.Name = "previewStripButton";
			this.previewStripButton.Size = new System.Drawing.Size(23, 22);
			this.previewStripButton.Text = "Preview Data";
			this.previewStripButton.Click += new System.EventHandler(this.previewDataToolStripMenuItem_Click);
			// 
			// DataSetManagerControl
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.borderToolBarPanel);
			this.Controls.Add(this.panel);
			this.Name = "DataSetManagerControl";
			this.contextMenu.ResumeLayout(false);
			this.contextMenuStrip1.ResumeLayout(false);
			this.panel.ResumeLayout(false);
			this.borderToolBarPanel.ResumeLayout(false);
			this.toolBarPanel.ResumeLayout(false);
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.ResumeLayout(false);
		}

		private void AddChildNodes(ArrayList nodes)
		{
			for (int i = 0; i < nodes.Count; i++)
			{
				DataSet dataSet = nodes[i] as DataSet;
				if (dataSet != null)
				{
					IComponent currentHost = dataSet.Site.Container.Components[0];
					TreeNode treeNode = new TreeNode(currentHost.Site.Name + "." + dataSet.Site.Name);
					treeNode.Name = currentHost.Site.Name + "." + dataSet.Site.Name;
					treeNode.Tag = new NodeTag(dataSet, dataSet.GetType(), "");
					Type type = null;
					string type_name = null;
					ControlTypeList editors = GetEditors("System.Collections.IList");
					if (editors != null && editors.Count > 0)
					{
						type = editors.GetType(0);
						type_name = (string)editors.GetTypeName()[0];
					}
					bool val = false;
					string filePath = "";
					try
					{
						val = HasDataSetFile(dataSet, project);

						if (val)
						{
							filePath = GetFilePath(dataSet, project);
						}
					}
					catch { }

					((NodeTag)treeNode.Tag).IsDesignEnabled = val;
					for (int j = 0; j < dataSet.Tables.Count; j++)
					{

						Hashtable columnSettings = null;
						try
						{
							if (val)
							{
								columnSettings = GetColumnSetting(filePath, dataSet.Tables[j].TableName);
							}
						}
						catch { }

						TreeNode childNode = new TreeNode(dataSet.Tables[j].TableName);
						treeNode.Nodes.Add(childNode);
						childNode.Tag = new NodeTag(dataSet.Tables[j], type, type_name);
						((NodeTag)childNode.Tag).IsDesignEnabled = val;
						AddChildNodes(dataSet.Tables[j], childNode, type, type_name, columnSettings);
					}
					treeView.Nodes.Add(treeNode);
				}
			}
		}

		private Hashtable GetColumnSetting(string fileName, string subItemName)
		{

			if (fileName != null)
				fileName = fileName.Replace(".xsd", ".xsc");

			Hashtable columnSettings = new Hashtable();
			if (fileName == null || fileName == string.Empty ||
				subItemName == null || subItemName == string.Empty)
			{
				return columnSettings;
			}

			if (!File.Exists(fileName))
			{
				return columnSettings;
			}

			XmlTextReader reader = new XmlTextReader(fileName);
			reader.XmlResolver = null;

			try
			{
				if (reader != null)
				{
					while (reader.Read())
					{
						XmlNodeType nodeType = reader.NodeType;
						if (nodeType == XmlNodeType.Element)
						{
							if (reader.Name == "TableUISetting" && reader.GetAttribute("Name") == subItemName)
							{
								while (reader.Read())
								{
									nodeType = reader.NodeType;
									switch (nodeType)
									{
										case XmlNodeType.Element:
											if (reader.Name == "ColumnUISetting")
											{
												string columnName = reader.GetAttribute("Name");
												ControlTypeList nodeData = new ControlTypeList();
												while (reader.Read())
												{
													if (reader.NodeType == XmlNodeType.Element && reader.Name == "BindableControlInfo")
													{
														string nodeName = reader.GetAttribute("Name");
														string assemblyName = reader.GetAttribute("AssemblyName");
														string typeName = reader.GetAttribute("Type");

														if (typeName != null && typeName != string.Empty && assemblyName != null && assemblyName != string.Empty)
															typeName = typeName + "," + reader.GetAttribute("AssemblyName");

														if (typeName == null || typeName == string.Empty)
															break;

														Type type = Type.GetType(typeName);

														nodeData.Add(nodeName, type);
														columnSettings.Add(columnName, nodeData);
														break;
													}
												}
											}
											break;
										case XmlNodeType.EndElement:
											if (reader.Name.CompareTo("TableUISetting") == 0)
											{
												reader.Close();
												return columnSettings;
											}
											break;
									}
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
				if (reader != null)
					reader.Close();
			}
			return columnSettings;
		}

		private void SetColumnSetting(string fileName, string subItemName, string columnName, string nodeName, Type type, string defaultName, Type defaultType)
		{
			if (fileName != null)
				fileName = fileName.Replace(".xsd", ".xsc");

			string defaultText =
@"<?xml version=""1.0"" encoding=""utf-8""?>
<!--<autogenerated>
     This code was generated by a tool.
     Changes to this file may cause incorrect behavior and will be lost if
     the code is regenerated.
</autogenerated>-->
<DataSetUISetting Version=""1.00"" xmlns=""urn:schemas-microsoft-com:xml-msdatasource"">
  <TableUISettings>
  </TableUISettings>
</DataSetUISetting>";

			bool defaultFlag = (nodeName == defaultName && type == defaultType);

			if (!File.Exists(fileName))
			{
				File.WriteAllText(fileName, defaultText, Encoding.UTF8);
			}
			XmlDocument fileContent = new XmlDocument();
			fileContent.XmlResolver = null;

			try
			{
				fileContent.Load(fileName);
			}
			catch
			{
				File.Delete(fileName);
				File.WriteAllText(fileName, defaultText, Encoding.UTF8);
				fileContent.Load(fileName);
			}
			if (fileContent == null || !fileContent.HasChildNodes || fileContent.DocumentElement.Name != "DataSetUISetting")
			{
				File.Delete(fileName);
				File.WriteAllText(fileName, defaultText, Encoding.UTF8);
				fileContent.Load(fileName);
			}

			if (fileContent == null) return;

			bool declarationFlag = false;
			foreach (XmlNode node in fileContent.ChildNodes)
			{
				if (node is XmlDeclaration)
				{
					declarationFlag = true;
					break;
				}
			}
			if (!declarationFlag)
			{
				fileContent.InsertBefore(fileContent.CreateXmlDeclaration("1.0", "utf-8", null), fileContent.FirstChild);
			}
			XmlElement rootElement = fileContent.DocumentElement;

			if (rootElement.FirstChild == null ||
				rootElement.FirstChild.Name != "TableUISettings")
				return;

			XmlElement tableUISettings = rootElement["TableUISettings"];

			if (tableUISettings == null)
				return;


			bool found = false;
			foreach (XmlElement tableUISetting in tableUISettings)
			{
				if (tableUISetting != null && tableUISetting.GetAttribute("Name") == subItemName)
				{
					found = true;
					XmlElement columnUISetting = tableUISetting["ColumnUISettings"];
					if (columnUISetting == null)
						return;
					bool columnFound = false;
					foreach (XmlElement nameUISetting in columnUISetting)
					{
						if (nameUISetting != null && nameUISetting.GetAttribute("Name") == columnName)
						{
							columnFound = true;
							if (defaultFlag)
							{
								columnUISetting.RemoveChild(nameUISetting);
								break;
							}

							XmlElement ctrlSettings = nameUISetting["ControlSettings"];
							if (ctrlSettings == null)
								return;
							XmlElement ctrlSetting = ctrlSettings["ControlSetting"];
							if (ctrlSetting == null)
								return;
							XmlElement bindableCtrlInfo = ctrlSetting["BindableControlInfo"];
							if (bindableCtrlInfo == null)
								return;
							bindableCtrlInfo.SetAttribute("Name", nodeName);
							if (nodeName != "[None]")
							{
								bindableCtrlInfo.SetAttribute("Type", type.FullName);
								XmlAttribute assemblyName = bindableCtrlInfo.Attributes["AssemblyName"];
								if (assemblyName != null)
								{
									bindableCtrlInfo.SetAttribute("AssemblyName", type.Assembly.FullName);
								}
								else
								{
									assemblyName = fileContent.CreateAttribute("AssemblyName");
									assemblyName.Value = type.Assembly.FullName;
									bindableCtrlInfo.Attributes.Append(assemblyName);
								}
							}
							else
							{
								bindableCtrlInfo.SetAttribute("Type", "Microsoft.VSDesigner.Data.BindManager.NoneControlPlaceHolder");
								XmlAttribute assemblyName = bindableCtrlInfo.Attributes["AssemblyName"];
								if (assemblyName != null)
								{
									bindableCtrlInfo.Attributes.Remove(assemblyName);
								}
							}
							break;
						}
					}
					if (!columnFound && !defaultFlag)
					{
						ColumnSettingsUpdate(fileContent, columnUISetting, columnName, nodeName, type);
					}
					if (columnUISetting.ChildNodes.Count == 0)
					{
						tableUISettings.RemoveChild(tableUISetting);
					}
					break;
				}
			}
			if (!found && !defaultFlag)
			{
				TableSettingsUpdate(fileContent, tableUISettings, subItemName, columnName, nodeName, type);
			}
			File.Delete(fileName);
			fileContent.Save(fileName);
		}

		private void TableSettingsUpdate(XmlDocument doc, XmlElement rootElement, string subItemName, string columnName, string nodeName, Type type)
		{
			XmlElement tableUISetting = doc.CreateElement("TableUISetting", doc.DocumentElement.NamespaceURI);

			tableUISetting.Attributes.Append(doc.CreateAttribute("Name"));
			tableUISetting.SetAttribute("Name", subItemName);
			rootElement.AppendChild(tableUISetting);

			XmlElement columnUISetting = doc.CreateElement("ColumnUISettings", doc.DocumentElement.NamespaceURI);
			tableUISetting.AppendChild(columnUISetting);
			ColumnSettingsUpdate(doc, columnUISetting, columnName, nodeName, type);
		}

		private void ColumnSettingsUpdate(XmlDocument doc, XmlElement rootElement, string columnName, string nodeName, Type type)
		{
			XmlElement nameUISetting = doc.CreateElement("ColumnUISetting", doc.DocumentElement.NamespaceURI);
			nameUISetting.Attributes.Append(doc.CreateAttribute("Name"));
			nameUISetting.SetAttribute("Name", columnName);
			rootElement.AppendChild(nameUISetting);

			XmlElement ctrlSettings = doc.CreateElement("ControlSettings", doc.DocumentElement.NamespaceURI);
			nameUISetting.AppendChild(ctrlSettings);

			XmlElement ctrlSetting = doc.CreateElement("ControlSetting", doc.DocumentElement.NamespaceURI);
			ctrlSetting.Attributes.Append(doc.CreateAttribute("ArtifactName"));
			ctrlSetting.SetAttribute("ArtifactName", "Microsoft:System.Windows.Forms:Form");
			ctrlSettings.AppendChild(ctrlSetting);

			XmlElement bindableCtrlInfo = doc.CreateElement("BindableControlInfo", doc.DocumentElement.NamespaceURI);
			bindableCtrlInfo.Attributes.Append(doc.CreateAttribute("Name"));
			bindableCtrlInfo.SetAttribute("Name", nodeName);
			bindableCtrlInfo.Attributes.Append(doc.CreateAttribute("Type"));
			if (nodeName == "[None]")
			{
				bindableCtrlInfo.SetAttribute("Type", "Microsoft.VSDesigner.Data.BindManager.NoneControlPlaceHolder");
			}
			else
			{
				bindableCtrlInfo.SetAttribute("Type", type.FullName);
				bindableCtrlInfo.Attributes.Append(doc.CreateAttribute("AssemblyName"));
				bindableCtrlInfo.SetAttribute("AssemblyName", type.Assembly.FullName);
			}

			ctrlSetting.AppendChild(bindableCtrlInfo);
		}

		private void AddChildNodes(DataTable table, TreeNode node, Type type, string typeName, Hashtable columnSettings)
		{
			NodeTag nodeData = (NodeTag)node.Tag;
			for (int i = 0; i < table.Columns.Count; i++)
			{
				TreeNode childNode = new TreeNode(table.Columns[i].ColumnName);
				if (table.Columns[i].Expression != null && IsParentRelationExpression(table.Columns[i].Expression) && nodeData.Relation == null)
				{
					childNode.Tag = new NodeTag(table.Columns[i], typeof(ComboBox), "ExpressionColumn");
				}
				else
				{
					Type type2 = null;
					string typeName2 = "";
					if (nodeData.Name != "ParentRelation")
					{
						ControlTypeList dataType = GetEditors(table.Columns[i].DataType.FullName);
						if (dataType.Count == 0)
						{
							dataType = GetEditors("Microsoft.VSDesigner.Data.BindManager.Other");
						}
						if (columnSettings != null && columnSettings.Count > 0 && columnSettings.Contains(table.Columns[i].ColumnName))
						{
							ControlTypeList nodeData2 = (ControlTypeList)columnSettings[table.Columns[i].ColumnName];
							if (nodeData2.Count > 0)
							{
								type2 = (Type)nodeData2.GetTypes()[0];
								typeName2 = (string)nodeData2.GetTypeName()[0];
							}
						}
						else if (dataType != null && dataType.Count > 0)
						{
							type2 = dataType.GetType(0);
							typeName2 = (string)dataType.GetTypeName()[0];
						}
					}
					else
					{
						type2 = typeof(ComboBox);
						typeName2 = "ParentRelationColumn";
					}
					if (nodeData.Relation != null)
					{
						childNode.Tag = new NodeTag(table.Columns[i], table.Columns[i], nodeData.Relation, type2, typeName2);
					}
					else
					{
						childNode.Tag = new NodeTag(table.Columns[i], type2, typeName2);
					}
				}
				((NodeTag)childNode.Tag).IsDesignEnabled = nodeData.IsDesignEnabled;
				node.Nodes.Add(childNode);
			}

			if (nodeData.Name != "ParentRelation" &&
				nodeData.Relation == null)
			{
				foreach (DataRelation relation in table.ChildRelations)
				{
					TreeNode childNode = new TreeNode(relation.ChildTable.TableName);
					node.Nodes.Add(childNode);
					NodeTag nd = new NodeTag(relation.ChildTable, table, relation, type, typeName);
					nd.IsDesignEnabled = nodeData.IsDesignEnabled;
					childNode.Tag = nd;
				}
			}
			if (nodeData.Relation == null)
			{
				foreach (DataRelation relation in table.ParentRelations)
				{
					TreeNode childNode = new TreeNode(relation.ParentTable.TableName);
					node.Nodes.Add(childNode);
					NodeTag nd = new NodeTag(relation.ParentTable, relation.ParentTable, relation, null, "ParentRelation");
					nd.IsDesignEnabled = nodeData.IsDesignEnabled;
					childNode.Tag = nd;
				}
			}
		}

		private bool IsParentRelationExpression(string expression)
		{
			Lexer lexer = new Lexer(expression, LexerBehavior.IL_RELAXED | LexerBehavior.MSSQL);
			lexer.IdentQuoteBegin = "[";
			lexer.IdentQuoteEnd = "]";
			lexer.StringQuote = "'";
			if (Convert.ToString(lexer.GetNextToken().Value) == "PARENT")
			{
				if (lexer.GetNextToken().ToString() == ".")
				{
					if (lexer.GetNextToken().Type == (TokenType)IL_TokenType.IDENTIFIER && lexer.GetNextToken().Type == TokenType.STRING)
						return true;
				}
				else if (lexer.Current.ToString() == "(")
				{
					if (lexer.GetNextToken().Type == (TokenType)IL_TokenType.IDENTIFIER
						&& lexer.GetNextToken().ToString() == ")"
						&& lexer.GetNextToken().ToString() == "."
						&& lexer.GetNextToken().Type == (TokenType)IL_TokenType.IDENTIFIER
						&& lexer.GetNextToken().Type == TokenType.STRING)
						return true;
				}

			}
			return false;
		}

		private XmlTextReader GetXmlTextReader()
		{
			string version = String.Empty;
            switch (IdeEnvironment.GetVsVersion())
            {
                case IdeVersion.VS2005:
                    version = "8.0";
                    break;
                case IdeVersion.VS2008:
                    version = "9.0";
                    break;
                case IdeVersion.VS2010:
                    version = "10.0";
                    break;
				case IdeVersion.VS2012:
					version = "11.0";
					break;
				case IdeVersion.VS2013:
					version = "12.0";
					break;
				case IdeVersion.VS2015:
					version = "14.0";
					break;
				case IdeVersion.VS2017:
					version = "15.0";
					break;
				case IdeVersion.VS2019:
					version = "16.0";
					break;
				case IdeVersion.VS2022:
					version = "17.0";
					break;
                default:
                    throw new NotSupportedException("IDE not supported.");
            }
            string filePath = Environment.GetEnvironmentVariable("userprofile") + string.Format(@"\Application Data\Microsoft\VisualStudio\{0}\DataBindingSetting\WinFormControls.xml", version);
			XmlTextReader reader = null;
			if (File.Exists(filePath))
			{
				reader = new XmlTextReader(filePath);
			}
			else
			{
				System.Reflection.Assembly asm = typeof(DataSetManagerControl).Assembly;
				string assemblyName = IdeEnvironment.GetAssemblyBaseName(asm);
				reader = new XmlTextReader(asm.GetManifestResourceStream(assemblyName + ".Resources.DefaultWinFormControls.8.xml"));
			}
			reader.XmlResolver = null;
			return reader;
		}

		private ControlTypeList GetEditors(string dataType)
		{
			ControlTypeList nodeData = new ControlTypeList();

			XmlTextReader reader = GetXmlTextReader();

			try
			{
				if (reader != null)
				{
					while (reader.Read())
					{
						XmlNodeType nodeType = reader.NodeType;
						if (nodeType == XmlNodeType.Element)
						{
							if (reader.Name == "DataType" && reader.GetAttribute("Name") == dataType)
							{
								while (reader.Read())
								{
									nodeType = reader.NodeType;
									switch (nodeType)
									{
										case XmlNodeType.Element:
											if (reader.Name == "BindableControlInfo")
											{
												string nodeName = reader.GetAttribute("Name");
												string assemblyName = reader.GetAttribute("AssemblyName");
												string typeName = reader.GetAttribute("Type");
												if (nodeName == "[None]")
													break;

												if (typeName != null && typeName != string.Empty && assemblyName != null && assemblyName != string.Empty)
													typeName = typeName + "," + reader.GetAttribute("AssemblyName");

												if (typeName != null && typeName != string.Empty)
												{
													Type type = Type.GetType(typeName);
													nodeData.Add(nodeName, type);
												}
											}
											break;

										case XmlNodeType.EndElement:
											if (reader.Name.CompareTo("DataType") == 0)
											{
												nodeData.Add("[None]", null);
												return nodeData;
											}
											break;
									}
								}
							}
						}
					}

				}
				nodeData.Add("[None]", null);
				return nodeData;
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}

		private void treeView_ItemDrag(object sender, ItemDragEventArgs e)
		{
			TreeNode node = (TreeNode)e.Item;
			NodeTag nodeData = (NodeTag)node.Tag;

			IDesignerHost host;
			IIdeProject project;
			string activeProjectName;
            VsIdeProject.GetCurrentProject((EnvDTE._DTE)IdeDte, out host, out project, out activeProjectName);

			if (host == null)
				host = this.host;

			DragBehavior behavior = null;
			System.Windows.Forms.Design.Behavior.BehaviorService behaviorService = null;

			if (host != null)
			{
				behaviorService = (System.Windows.Forms.Design.Behavior.BehaviorService)host.GetService(typeof(System.Windows.Forms.Design.Behavior.BehaviorService));
			}
			if (nodeData.Type == null &&
				nodeData.Name == "Details" &&
				nodeData.Component != null &&
				nodeData.Component is DataTable)
			{
				if (node.Nodes == null)
				{
					return;
				}
				ArrayList list = new ArrayList();
				for (int i = 0; i < node.Nodes.Count; i++)
				{
					NodeTag tempData = (NodeTag)node.Nodes[i].Tag;
					if (tempData != null && tempData.Component != null && tempData.Component is DataColumn && tempData.Type != null)
					{
						list.Add(tempData);
					}
				}

				DataToolboxItem toolboxItem = new DataToolboxItem(list);
				if (behaviorService != null)
				{
					behavior = new DragBehavior(host, behaviorService, toolboxItem);
					behaviorService.PushBehavior(behavior);
				}

				IToolboxService toolboxService = (IToolboxService)this.GetService(typeof(IToolboxService));
				treeView.DoDragDrop(toolboxService.SerializeToolboxItem(toolboxItem), DragDropEffects.Copy | DragDropEffects.Link);

				if (behaviorService != null && behavior != null)
				{
					behaviorService.PopBehavior(behavior);
				}
				return;
			}
			if (nodeData != null &&
				nodeData.Type != null &&
				nodeData.Component != null)
			{
				if (nodeData.Component is DataTable ||
					nodeData.Component is DataColumn)
				{
					if (nodeData.Component is DataTable && nodeData.Type.GetProperty("DataSource") == null)
					{
						MessageBox.Show(nodeData.Name + "control does not have DataSource property", "DataSet Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}

					DataToolboxItem toolboxItem = new DataToolboxItem(new ArrayList(new NodeTag[] { nodeData }));
					if (behaviorService != null)
					{
						behavior = new DragBehavior(host, behaviorService, toolboxItem);
						behaviorService.PushBehavior(behavior);
					}

					IToolboxService toolboxService = (IToolboxService)this.GetService(typeof(IToolboxService));
					treeView.DoDragDrop(toolboxService.SerializeToolboxItem(toolboxItem), DragDropEffects.Copy | DragDropEffects.Link);

					if (behaviorService != null && behavior != null)
					{
						behaviorService.PopBehavior(behavior);
					}
				}
			}
		}

		private void addNewTableToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				IDesignerHost currentHost;
				IIdeProject currentProject;
				string activeProjectName;
                VsIdeProject.GetCurrentProject((EnvDTE._DTE)IdeDte, out currentHost, out currentProject, out activeProjectName);

				if (currentProject == null)
				{
					MessageBox.Show("Unable to start wizard. No project selected.", "DataSet Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

				Devart.Data.Design.DataSetWizardLauncherService.ActivateDataSetWizard(currentHost, currentProject, new VsIde((EnvDTE._DTE)IdeDte), activeProjectName, null, null, null);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "DataSet Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void editDataSetWithToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				if (project == null)
				{
					MessageBox.Show("Unable to start designer. No project selected.", "DataSet Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				TreeNode node = treeView.SelectedNode;
				DataSet dataSet = null;
				TreeNode root = node;
				while (root.Parent != null)
				{
					root = root.Parent;
				}
				dataSet = ((NodeTag)root.Tag).Component as DataSet;
				if (dataSet == null)
				{
					return;
				}
				if (!((NodeTag)root.Tag).IsDesignEnabled)
				{
					return;
				}

				EnvDTE.ProjectItem projectItem = ((Solution)IdeDte.Solution).FindProjectItem(GetFilePath(dataSet, project));
				if (projectItem != null)
				{
					VsProjectHelper.OpenWithDesigner(projectItem, "{00000000-0000-0000-0000-000000000000}");
					
					DesignerActionUIService designerActionService = (DesignerActionUIService)dataSet.Site.GetService(
					typeof(DesignerActionUIService));
					if (designerActionService == null)
					{
						return;
					}
					designerActionService.HideUI(dataSet);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "DataSet Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public bool HasDataSetFile(DataSet dataSet, IIdeProject project)
		{
			return GetFilePath(dataSet, project) != null && File.Exists(GetFilePath(dataSet, project)) && ((Solution)IdeDte.Solution).FindProjectItem(GetFilePath(dataSet, project)) != null;
		}

		private string GetFilePath(DataSet dataSet, IIdeProject project)
		{
			string path = String.Empty;
            EnvDTE.ProjectItem data_set_file = null;
			ArrayList dataSetList = null;
			try
			{
				if (project == null)
					return null;
                EnvDTE.Project projectObj = ((IServiceProvider)project).GetService(typeof(EnvDTE.Project)) as EnvDTE.Project;
				if (projectObj == null)
					return null;

                dataSetList = VsProjectHelper.FindProjectItemByClassIdentifier(projectObj.ProjectItems, new ArrayList(), new TypeItemFilter(dataSet.GetType().ToString(), project.Name + "." + dataSet.GetType().Name));
			}
			catch
			{
				return null;
			}
			if (dataSetList != null && dataSetList.Count == 1)
			{
                data_set_file = (EnvDTE.ProjectItem)dataSetList[0];
				if (data_set_file.Collection != null)
				{
                    data_set_file = data_set_file.Collection.Parent as EnvDTE.ProjectItem;
					if (data_set_file != null)
					{
						try
						{
							path = (string)data_set_file.Properties.Item("FullPath").Value;
						}
						catch (ArgumentException)
						{
							return string.Empty;
						}
						if (!path.EndsWith(".xsd") && path.EndsWith(".map"))
							path = string.Empty;
					}
				}
			}
			return path;
		}

		private void configureDataSetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{

				IDesignerHost currentHost;
				IIdeProject currentProject;
				string activeProjectName;
                VsIdeProject.GetCurrentProject((EnvDTE._DTE)IdeDte, out currentHost, out currentProject, out activeProjectName);

				if (currentProject == null)
				{
					MessageBox.Show("Unable to start wizard. No project selected.", "DataSet Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				TreeNode node = treeView.SelectedNode;
				DataSet dataSet = null;
				TreeNode root = node;
				while (root.Parent != null)
				{
					root = root.Parent;
				}
				dataSet = ((NodeTag)root.Tag).Component as DataSet;
				if (dataSet != null)
				{
					if (dataSet.Site != null)
					{
						currentHost = (IDesignerHost)dataSet.Site.GetService(typeof(IDesignerHost));
					}
					Devart.Data.Design.DataSetWizardLauncherService.ActivateDataSetWizard(currentHost, currentProject, new VsIde((EnvDTE._DTE)IdeDte), activeProjectName, null, dataSet, null);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "DataSet Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void previewDataToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				TreeNode selectedNode = treeView.SelectedNode;
				if (selectedNode != null)
				{
					IListSource listSource = null;
					DataTable table = null;
					if (((NodeTag)selectedNode.Tag).Component is DataSet)
					{
						listSource = ((NodeTag)selectedNode.Tag).Component as DataSet;
					}
					if (((NodeTag)selectedNode.Tag).Component is DataTable)
					{
						listSource = ((NodeTag)selectedNode.Tag).Component as DataTable;
					}

					if (((NodeTag)selectedNode.Tag).Component is DataColumn &&
						((NodeTag)selectedNode.Parent.Tag).Component is DataTable)
					{
						listSource = ((NodeTag)selectedNode.Parent.Tag).Component as DataTable;
					}

					if (listSource is DbDataTable && ((DbDataTable)listSource).SelectCommand != null && ((DbDataTable)listSource).SelectCommand.Connection == null && ((DbDataTable)listSource).Connection == null)
					{
						table = (DataTable)listSource;
						listSource = ((DataTable)listSource).DataSet;
					}

					if (listSource == null)
						return;

					DataPreviewForm form = new DataPreviewForm(listSource, table);
					form.ShowDialog();
					if (uiService != null)
					{
						UnsafeNativeMethods.SetParent(form.Handle, uiService.GetDialogOwnerWindow().Handle);
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "DataSet Manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private bool IsDataSet(TreeNode treeNode)
		{
			TreeNode root = treeNode;
			while (root.Parent != null)
			{
				root = root.Parent;
			}
			if (((NodeTag)root.Tag).Component is DataSet)
				return true;
			return false;
		}

		private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			editDataSetWithToolStripMenuItem.Enabled = IsDataSet(e.Node);
			configureDataSetToolStripMenuItem.Enabled = IsDataSet(e.Node);
			editWizardtoolStripButton.Enabled = IsDataSet(e.Node);
			editDisignertoolStripButton.Enabled = IsDataSet(e.Node);
			previewStripButton.Enabled = true;

			if (editDisignertoolStripButton.Enabled)
			{
				if (project != null)
				{
					TreeNode root = e.Node;
					while (root.Parent != null)
					{
						root = root.Parent;
					}
					if (((NodeTag)root.Tag).Component is DataSet)
					{
						editDisignertoolStripButton.Enabled = ((NodeTag)root.Tag).IsDesignEnabled;
					}
					else
					{
						editDisignertoolStripButton.Enabled = false;
					}
				}
				else
				{
					editDisignertoolStripButton.Enabled = false;
				}
			}
			editDataSetWithToolStripMenuItem.Enabled = editDisignertoolStripButton.Enabled;
			editWizardtoolStripButton.Enabled = editDisignertoolStripButton.Enabled;
			configureDataSetToolStripMenuItem.Enabled = editDisignertoolStripButton.Enabled;
		}

		private void treeView_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left ||
			 e.Button == MouseButtons.Right)
			{
				if ((((System.Windows.Forms.Control)(sender))) is TreeView)
				{
					TreeView treeView = (TreeView)(((System.Windows.Forms.Control)(sender)));
					TreeNode node = treeView.GetNodeAt(e.X, e.Y);
					if (e.Button == MouseButtons.Left &&
						node != null &&
						node.IsSelected &&
						!(((NodeTag)node.Tag).Component is DataSet) &&
						((NodeTag)node.Tag).Name != "ParentRelation")
					{
						int x1 = node.Bounds.X + node.Bounds.Width + 21;
						int x2 = node.Bounds.X + node.Bounds.Width + 35;
						int y1 = node.Bounds.Y;
						int y2 = node.Bounds.Y + 16;
						if (e.X > x1 && e.X < x2)
						{
							if (e.Y > y1 && e.Y < y2)
							{
								ControlTypeList data_type = null;
								if (((NodeTag)node.Tag).Component is DataColumn)
								{
									DataColumn column = ((NodeTag)node.Tag).Component as DataColumn;
									data_type = GetEditors(column.DataType.FullName);
									if (data_type.Count == 0)
									{
										data_type = GetEditors("Microsoft.VSDesigner.Data.BindManager.Other");
									}
									detailsMenuItem.Visible = false;
								}
								else
								{
									data_type = GetEditors("System.Collections.IList");
									detailsMenuItem.Visible = true;
								}

								this.contextMenuStrip1.Items.Clear();
								contextMenuStrip1.Items.Insert(0, toolSeparator);
								allLinkMenuItem.Checked = GetUseAlwaysDataLink();
								contextMenuStrip1.Items.Insert(1, allLinkMenuItem);
								contextMenuStrip1.Items.Insert(2, toolSeparator1);
								contextMenuStrip1.Items.Insert(3, customizeMenuItem);
								if (!(((NodeTag)node.Tag).Component is DataColumn) ||
									!(((NodeTag)node.Tag).Name == "ExpressionColumn" ||
									((NodeTag)node.Tag).Name == "ParentRelationColumn"))
								{
									string nodeData = ((NodeTag)node.Tag).Name;
									if (nodeData != "Details")
									{
										detailsMenuItem.CheckState = System.Windows.Forms.CheckState.Unchecked;
									}
									else
									{
										detailsMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
									}

									int invariant = 0;

									for (; invariant < data_type.Count; invariant++)
									{
										ToolStripMenuItem item2 = new ToolStripMenuItem((string)data_type.GetTypeName()[invariant], (Image)VsProjectHelper.GetImage(data_type.GetType(invariant)));
										item2.ImageTransparentColor = System.Drawing.Color.Transparent;
										if ((string)data_type.GetTypeName()[invariant] == nodeData &&
											nodeData != "Details")
										{
											item2.CheckState = CheckState.Checked;
										}
										this.contextMenuStrip1.Items.Insert(invariant, item2);
									}

									// insert details
									this.contextMenuStrip1.Items.Insert(invariant - 1, detailsMenuItem);
								}
								else
								{
									ToolStripMenuItem comboBoxItem = new ToolStripMenuItem("ComboBox", (Image)VsProjectHelper.GetImage(typeof(ComboBox)));
									comboBoxItem.ImageTransparentColor = System.Drawing.Color.Transparent;
									ToolStripMenuItem listBoxItem = new ToolStripMenuItem("ListBox", (Image)VsProjectHelper.GetImage(typeof(ListBox)));
									listBoxItem.ImageTransparentColor = System.Drawing.Color.Transparent;
									ToolStripMenuItem noneItem = new ToolStripMenuItem("[None]", (Image)VsProjectHelper.GetImage(null));
									noneItem.ImageTransparentColor = System.Drawing.Color.Transparent;
									if (((NodeTag)node.Tag).Type == typeof(ComboBox))
									{
										comboBoxItem.CheckState = CheckState.Checked;
									}
									else if (((NodeTag)node.Tag).Type == typeof(ListBox))
									{
										listBoxItem.CheckState = CheckState.Checked;
									}
									else
									{
										noneItem.CheckState = CheckState.Checked;
									}

									this.contextMenuStrip1.Items.Insert(0, comboBoxItem);
									this.contextMenuStrip1.Items.Insert(1, listBoxItem);
									this.contextMenuStrip1.Items.Insert(2, noneItem);
								}
								contextMenuStrip1.Show(this.treeView, node.Bounds.X + 18, y2);
							}
						}
					}
					if (node != null)
					{
						treeView.SelectedNode = node;
					}
				}
			}
			this.treeView.Update();
		}

		internal static bool GetUseAlwaysDataLink()
		{
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Devart\DataSet Manager");
			if (key == null)
			{
				key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Devart\DataSet Manager");
				key.SetValue("UseAlwaysDataLink", 1, Microsoft.Win32.RegistryValueKind.DWord);
				return true;
			}
			else
			{
				bool useAlwaysDataLink = Convert.ToBoolean(key.GetValue("UseAlwaysDataLink"));
				key.Close();
				return useAlwaysDataLink;
			}
		}

		internal static void SetUseAlwaysDataLink(bool value)
		{
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Devart\DataSet Manager", true);
			if (key == null)
			{
				key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Devart\DataSet Manager");
			}
			key.SetValue("UseAlwaysDataLink", System.Convert.ToInt16(value), Microsoft.Win32.RegistryValueKind.DWord);
			key.Close();
		}

		private void treeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
		{
			if (e.Node == null || !e.Node.IsVisible)
				return;
			TreeNodeStates state = e.State;
			Font nodeFont = e.Node.NodeFont != null ? e.Node.NodeFont : e.Node.TreeView.Font;
			Color foreColor = (state & TreeNodeStates.Selected) == TreeNodeStates.Selected && e.Node.TreeView.Focused ? SystemColors.HighlightText : e.Node.ForeColor != Color.Empty ? e.Node.ForeColor : e.Node.TreeView.ForeColor;
			Rectangle textRectangle = new Rectangle(e.Node.Bounds.X + 18, e.Node.Bounds.Y, e.Node.Bounds.Width, e.Node.Bounds.Height);
			Rectangle nodeRectangle = new Rectangle(e.Node.Bounds.X + 18, e.Node.Bounds.Y, e.Node.Bounds.Width + 3, e.Node.Bounds.Height);

			if ((state & TreeNodeStates.Selected) == TreeNodeStates.Selected)
			{
				e.Graphics.FillRectangle(SystemBrushes.Window, new Rectangle(e.Node.Bounds.X, e.Node.Bounds.Y, 18, 16));
				e.Graphics.FillRectangle(SystemBrushes.Highlight, nodeRectangle);
				ControlPaint.DrawFocusRectangle(e.Graphics, nodeRectangle, foreColor, SystemColors.Highlight);
				TextRenderer.DrawText(e.Graphics, e.Node.Text, nodeFont, textRectangle, foreColor, TextFormatFlags.Default);
			}
			else
			{
				e.Graphics.FillRectangle(SystemBrushes.Window, new Rectangle(e.Node.Bounds.X + 18, e.Node.Bounds.Y, e.Node.Bounds.Width + 3, e.Node.Bounds.Height));
				TextRenderer.DrawText(e.Graphics, e.Node.Text, nodeFont, textRectangle, foreColor, TextFormatFlags.Default);
			}

			if (((NodeTag)e.Node.Tag).Component is DataSet)
				e.Graphics.DrawImage((Image)((NodeTag)e.Node.Tag).Image, e.Node.Bounds.X, e.Node.Bounds.Y);
			else
				if (((NodeTag)e.Node.Tag).Name == "Details" && ((NodeTag)e.Node.Tag).Type == null)
					e.Graphics.DrawImage(this.detailsMenuItem.Image, e.Node.Bounds.X, e.Node.Bounds.Y);
				else
					e.Graphics.DrawImage((Image)((NodeTag)e.Node.Tag).Image, e.Node.Bounds.X, e.Node.Bounds.Y);

			if (e.Node.IsSelected && !(((NodeTag)e.Node.Tag).Component is DataSet) && ((NodeTag)e.Node.Tag).Name != "ParentRelation")
			{
				if (ComboBoxRenderer.IsSupported)
				{
					ComboBoxRenderer.DrawDropDownButton(
						e.Graphics,
						new Rectangle(e.Node.Bounds.X + e.Node.Bounds.Width + 21, e.Node.Bounds.Y, 16, 16),
						System.Windows.Forms.VisualStyles.ComboBoxState.Normal);
				}
				else
				{
					ControlPaint.DrawComboButton(
						e.Graphics,
						e.Node.Bounds.X + e.Node.Bounds.Width + 21, e.Node.Bounds.Y, 16, 16,
						ButtonState.Normal);
				}
			}
		}

		private void contextMenuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			NodeTag nodeData = (NodeTag)treeView.SelectedNode.Tag;
			if (nodeData.Component is DataSet)
			{
				return;
			}
			if (e.ClickedItem.Text == "Details")
			{
				nodeData.Name = "Details";
				nodeData.Type = null;
				ToolStripMenuItem item = e.ClickedItem as ToolStripMenuItem;
				if (item != null)
				{
					item.CheckState = System.Windows.Forms.CheckState.Checked;
				}
				treeView.Refresh();
			}
			else
			{
				detailsMenuItem.CheckState = System.Windows.Forms.CheckState.Unchecked;
			}
			if (nodeData.Component is DataColumn)
			{
				if (nodeData.Name == "ExpressionColumn" ||
					nodeData.Name == "ParentRelationColumn")
				{
					if (e.ClickedItem.Text == "ComboBox")
					{
						nodeData.Type = typeof(ComboBox);
					}
					else if (e.ClickedItem.Text == "ListBox")
					{
						nodeData.Type = typeof(ListBox);
					}
					else if (e.ClickedItem.Text == "[None]")
					{
						nodeData.Type = null;
					}
					if (e.ClickedItem.Text != "Customize..." && e.ClickedItem.Text != "Always use DataLink")
					{
						ToolStripMenuItem item = e.ClickedItem as ToolStripMenuItem;
						if (item != null)
						{
							item.CheckState = System.Windows.Forms.CheckState.Checked;
						}
					}
					treeView.Refresh();
					return;
				}
			}
			ControlTypeList data_type = null;
			if (nodeData.Component is DataColumn)
			{
				DataColumn column = nodeData.Component as DataColumn;
				data_type = GetEditors(column.DataType.FullName);
				if (data_type.Count == 0)
				{
					data_type = GetEditors("Microsoft.VSDesigner.Data.BindManager.Other");
				}
			}
			else
			{
				data_type = GetEditors("System.Collections.IList");
			}

			if (data_type == null)
				return;

			for (int i = 0; i < data_type.Count; i++)
			{
				if (e.ClickedItem.Text == (string)data_type.GetTypeName()[i])
				{
					nodeData.Name = (string)data_type.GetTypeName()[i];
					nodeData.Type = data_type.GetType(i);
					ToolStripMenuItem item = e.ClickedItem as ToolStripMenuItem;
					if (item != null)
					{
						item.CheckState = System.Windows.Forms.CheckState.Checked;
					}
					if (nodeData.Component is DataColumn &&
						((DataColumn)nodeData.Component).Table.DataSet != null &&
						((DataColumn)nodeData.Component).Table.DataSet is DbDataSet)
					{
						DbDataSet dataSet = ((DataColumn)nodeData.Component).Table.DataSet as DbDataSet;
						try
						{
							if (nodeData.IsDesignEnabled)
							{
								SetColumnSetting(GetFilePath(dataSet, project), ((DataColumn)nodeData.Component).Table.TableName, ((DataColumn)nodeData.Component).ColumnName, (string)data_type.GetTypeName()[i], data_type.GetType(i), (string)data_type.GetTypeName()[0], data_type.GetType(0));
							}
						}
						catch
						{ }
					}
					treeView.Refresh();
					return;
				}
			}
		}

		private void customizeMenuItem_Click(object sender, EventArgs e)
		{
			PropertyInfo property = Assembly.Load("Microsoft.VSDesigner, Version=8.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a").GetType("Microsoft.VSDesigner.Data.DataForm.Windows.ControlBindingOptionPanel").GetProperty("DefaultEditingTypeName", BindingFlags.Static | BindingFlags.NonPublic);
			if (((NodeTag)this.treeView.SelectedNode.Tag).Component is DataTable)
			{
				property.SetValue(null, "System.Collections.IList", null);
			}
			else
			{
				DataColumn column = ((NodeTag)this.treeView.SelectedNode.Tag).Component as DataColumn;
				if (column != null)
				{
					property.SetValue(null, column.DataType.FullName, null);
				}
			}
			((EnvDTE._DTE)(this.GetService(typeof(EnvDTE.DTE)) as EnvDTE.DTE)).ExecuteCommand("Tools.Options", "E7CA29CE-6D17-4071-A258-E760ACFFEA79");
		}

		private void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			if (((NodeTag)e.Node.Tag).Component != null &&
				((NodeTag)e.Node.Tag).Component is DataTable &&
				e.Node.Nodes.Count == 0)
			{
				DataTable table = ((NodeTag)e.Node.Tag).Component as DataTable;
				if (table != null)
				{
					ControlTypeList editors = GetEditors("System.Collections.IList");
					Type type = null;
					string typeName = null;
					if (editors != null && editors.Count > 0)
					{
						type = editors.GetType(0);
						typeName = (string)editors.GetTypeName()[0];
					}
					e.Node.Nodes.Clear();
					AddChildNodes(table, e.Node, type, typeName, null);
				}
			}
			if (((NodeTag)e.Node.Tag).Component != null &&
				((NodeTag)e.Node.Tag).Component is DataTable)
			{
				for (int i = 0; i < e.Node.Nodes.Count; i++)
				{
					if (((NodeTag)e.Node.Nodes[i].Tag).Component is DataTable)
					{
						VsProjectHelper.AddGrayTable(e.Node.Nodes[i], true);
					}
				}
			}
		}

		private void treeView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyValue == 106)
			{
				e.Handled = true;
			}
		}

		private void panel1_Paint(object sender, PaintEventArgs e)
		{
			using (Graphics g = this.panel.CreateGraphics())
			{
				Rectangle rect = new Rectangle(0, 0, this.panel.Width, this.panel.Height);
				ControlPaint.DrawBorder(g, rect, SystemColors.ButtonShadow, ButtonBorderStyle.Solid);
			}
		}

		private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.treeView.Nodes.Clear();
			AddDtasetTables();
		}

		private void treeView_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if ((((System.Windows.Forms.Control)sender)) is TreeView)
				{
					TreeNode node = ((TreeView)(((System.Windows.Forms.Control)(sender)))).GetNodeAt(e.X, e.Y);
					if (node != null &&
						node.IsSelected &&
						!(((NodeTag)node.Tag).Component is DataSet))
					{
						if (node.Bounds.X + node.Bounds.Width + 16 >= e.X)
						{
							if (node.Bounds.X <= e.X)
							{
								treeView_ItemDrag(sender, new ItemDragEventArgs(MouseButtons.Left, node));
							}
						}
					}
				}
			}
		}

		private void contextMenu_Opening(object sender, CancelEventArgs e)
		{
			if (treeView.SelectedNode != null && treeView.SelectedNode.Tag != null && ((NodeTag)treeView.SelectedNode.Tag).Component != null)
			{
				if (((NodeTag)treeView.SelectedNode.Tag).Component is DataTable || ((NodeTag)treeView.SelectedNode.Tag).Component is DataSet)
				{
					bool virtualTableFlag = false;
					IListSource virtualListSource = null;
					if (((NodeTag)treeView.SelectedNode.Tag).Component is DataTable &&
						((DataTable)((NodeTag)treeView.SelectedNode.Tag).Component).DataSet != null)
					{
						virtualListSource = ((DataTable)((NodeTag)treeView.SelectedNode.Tag).Component).DataSet;
						virtualTableFlag = true;
					}
					else
					{
						virtualListSource = ((NodeTag)treeView.SelectedNode.Tag).Component as IListSource;
					}
					IDesignerHost designerHost = ((IServiceProvider)((NodeTag)treeView.SelectedNode.Tag).Component).GetService(typeof(IDesignerHost)) as IDesignerHost;
					if (designerHost != null)
					{
						IDesigner designer = designerHost.GetDesigner(virtualListSource as IComponent);
						if (designer.Verbs.Count > 0)
						{
							this.contextMenu.Items.Add(new ToolStripSeparator());
							for (int i = 0; i < designer.Verbs.Count; i++)
							{
								if (!virtualTableFlag || designer.Verbs[i].Text == "Edit...")
								{
									ToolStripMenuItem item = new MyToolStripMenuItem(designer.Verbs[i]);
									this.contextMenu.Items.Add(item);
								}
							}
						}
						else
						{
							this.contextMenu.Items.Add(new ToolStripSeparator());
							this.contextMenu.Items.Add(new ToolStripMenuItem(previewStripButton.Text, previewStripButton.Image, new EventHandler(this.previewDataToolStripMenuItem_Click)));
						}
						this.contextMenu.Items.Add(new ToolStripSeparator());
						this.contextMenu.Items.Add(new ToolStripMenuItem("Properties", null, new EventHandler(this.properties_Click)));
					}
				}
			}
		}

		private void properties_Click(object sender, EventArgs e)
		{
			if (treeView.SelectedNode != null && treeView.SelectedNode.Tag != null && ((NodeTag)treeView.SelectedNode.Tag).Component != null)
			{
				TreeNode selectedNode = treeView.SelectedNode;
				if (uiService != null)
				{
					uiService.ShowToolWindow(StandardToolWindows.PropertyBrowser);
				}
				if (((NodeTag)selectedNode.Tag).Component is DataTable || ((NodeTag)selectedNode.Tag).Component is DataSet)
				{
					IComponent component = ((NodeTag)selectedNode.Tag).Component as IComponent;
					if (component is DataTable && ((DataTable)(component)).DataSet != null)
					{
						((IDesignerHost)(((DataTable)(component)).DataSet.Site.Container)).Activate();
					}
					else
					{
						((IDesignerHost)component.Site.Container).Activate();
					}
					IServiceProvider sp = ((NodeTag)selectedNode.Tag).Component as IServiceProvider;
					ISelectionService selectionService = (sp == null) ? null : (ISelectionService)sp.GetService(typeof(ISelectionService));
					if (component.Site != null && selectionService != null)
					{
						selectionService.SetSelectedComponents(new object[] { component });
					}
				}
			}
		}

		private void contextMenu_Closing(object sender, ToolStripDropDownClosingEventArgs e)
		{
			for (int i = this.contextMenu.Items.Count - 1; i >= 0; i--)
			{
				if (this.contextMenu.Items[i] is MyToolStripMenuItem ||
					this.contextMenu.Items[i] is ToolStripSeparator ||
					this.contextMenu.Items[i].Text == "Properties" ||
					this.contextMenu.Items[i].Text == this.previewStripButton.Text)
				{
					this.contextMenu.Items.RemoveAt(i);
				}
			}
		}

		private void timer_Tick(object sender, EventArgs e)
		{

			if (dataSetChangedFlag && isFormLoadingFlag)
			{
				treeView.BeginUpdate();
				UpdateComponents(treeView.Nodes);
				treeView.EndUpdate();
				dataSetChangedFlag = false;
				isFormLoadingFlag = true;
			}
			else if (dataSetChangedFlag)
			{
				isFormLoadingFlag = true;
			}
		}

		private void borderToolBarPanel_Paint(object sender, PaintEventArgs e)
		{
			using (Graphics g = this.borderToolBarPanel.CreateGraphics())
			{
				Rectangle rect = new Rectangle(0, 0, this.borderToolBarPanel.Width, this.borderToolBarPanel.Height);
				ControlPaint.DrawBorder(g, rect, SystemColors.ButtonShadow, ButtonBorderStyle.Solid);
			}
		}

		private void allLinkMenuItem_CheckStateChanged(object sender, EventArgs e)
		{
			DataSetManagerControl.SetUseAlwaysDataLink(this.allLinkMenuItem.Checked);
		}
	}
}
