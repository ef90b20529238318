/*
 * Gives DbDataTable components their design-time behavior in a Windows Forms designer host. The
 * abstract designer adds verbs and smart-tag actions. These let the user configure the table,
 * preview its rows, rebuild its columns from the select command, and open the database tools on
 * that command. SetVerbsEnabled reworks which of those verbs are visible after each action and
 * whenever the command type changes. Connection and SelectCommand values that are still unresolved
 * are bound later through GlobalComponentsCache.ComponentAdded, and the table is restarted once
 * both are present. Removing the table detaches and destroys its commands, and column changes site
 * new columns in the container. DataPreviewForm shows the rows of a cloned table in a grid.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Drawing.Design;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.Collections;
using System.Collections.Generic;
using EnvDTE;

namespace Devart.Common.Design {
	/// <summary>
	/// Subclasses supply the configuration dialog, a command factory for the provider, and the
	/// provider helper that decides whether the database tools are offered.
	/// </summary>
	internal abstract class DataTableDesigner : CRComponentDesigner {
    /// <summary>
    /// Built once in Initialize and used for every += and -= on the cache event, so removal matches
    /// the delegate that SubscribeComponentAdded added.
    /// </summary>
    private ComponentAddedEventHandler componentAddedHandler;

    /// <summary>
    /// These fields stay null until CreateVerbs adds the tool verbs, and the six are created
    /// together. SetVerbsEnabled uses a null queryBuilderVerb to tell that none of them exist.
    /// </summary>
    private DesignerVerb sqlEditorVerb;
    private DesignerVerb queryBuilderVerb;
    private DesignerVerb objectEditorVerb;
    private DesignerVerb debugVerb;
    private DesignerVerb addDebugInfoVerb;
    private DesignerVerb removeDebugInfoVerb;

    /// <summary>
    /// These texts are shared by the designer verbs and by the matching smart-tag items in
    /// TableActionList, so both show the same captions.
    /// </summary>
    private const string SqlEditorText = "SQL Editor...";
    private const string QueryBuilderText = "Query Builder...";
    private const string ObjectEditorText = "Database Object Editor...";
    private const string DebugText = "Debug...";
    private const string AddDebugInfoText = "Add debug info to routine";
    private const string RemoveDebugInfoText = "Remove debug info from routine";

    private const string ConfigureTableText = "Configure Data Table...";
    private const string PreviewDataText = "Preview Data...";
    /// <summary>
    /// Shown modally by OnConfigureTableClick. Only a DialogResult.OK counts as a change to the
    /// component.
    /// </summary>
    protected abstract Form CreateEditorForm(DbDataTable dataTable, IDesignerHost host);

    /// <summary>
    /// Called by PrepareConnection when the table has no SelectCommand yet. The new command becomes
    /// the table's select command only if its connection opens.
    /// </summary>
    protected abstract IDbCommand CreateCommand();

    protected abstract DbToolsProviderHelper DbToolsProviderHelper { get; }
    /// <summary>
    /// Returns the abstract property unchanged. The nested action list and the command target call
    /// this method through a designer reference.
    /// </summary>
    protected DbToolsProviderHelper GetProviderHelper() { return DbToolsProviderHelper; }

    public override void Initialize(IComponent component) {
      base.Initialize(component);
      // The handler is only created here. It is attached later by SubscribeComponentAdded, and
      // only when a link is pending.
      componentAddedHandler = new ComponentAddedEventHandler(ComponentAdded);
    }

    protected override void Dispose(bool disposing) {
      base.Dispose(disposing);
      // Detaches the cache handler so that components added after disposal no longer reach this
      // designer.
      GlobalComponentsCache.ComponentAdded -= componentAddedHandler;
    }

    /// <summary>
    /// Appends to the caller's list without clearing it. Columns count only if they are in the
    /// table's container. A command counts only if it is also hidden (DesignTimeVisible false), so
    /// commands the user sees as their own tray components are left out. The table must have a
    /// container, because Components is read on it.
    /// </summary>
    static public void CollectAssociatedComponents(ArrayList associatedComponents, DataTable dataTable) {
      IContainer container = dataTable.Container;
      foreach(DataColumn column in dataTable.Columns)
        if(DesignHelpers.ContainsReference(container.Components, column))
          associatedComponents.Add(column);
      DbDataTable table = dataTable as DbDataTable;
      if(table != null) {
        DbCommandBase command = table.SelectCommand as DbCommandBase;
        if(command != null && !command.DesignTimeVisible && DesignHelpers.ContainsReference(container.Components, command))
          associatedComponents.Add(command);
        command = table.InsertCommand as DbCommandBase;
        if(command != null && !command.DesignTimeVisible && DesignHelpers.ContainsReference(container.Components, command))
          associatedComponents.Add(command);
        command = table.UpdateCommand as DbCommandBase;
        if(command != null && !command.DesignTimeVisible && DesignHelpers.ContainsReference(container.Components, command))
          associatedComponents.Add(command); 
        command = table.DeleteCommand as DbCommandBase;
        if(command != null && !command.DesignTimeVisible && DesignHelpers.ContainsReference(container.Components, command))
          associatedComponents.Add(command);
      }
    }

		/// <summary>
		/// The designer host treats these components as part of the table, for example when it is
		/// copied or deleted. If the component is not a DbDataTable, or nothing is collected, the
		/// base list is returned.
		/// </summary>
		public override ICollection AssociatedComponents {
			get {
        DbDataTable dataTable = Component as DbDataTable;
        if(dataTable != null) {
          ArrayList result = new ArrayList();
          CollectAssociatedComponents(result, dataTable);
          if(result.Count > 0)
            return result;
        }
        return base.AssociatedComponents;
			}
		}

    private bool IsComponentValueSerializable(IComponent component, string name) {
      // Asks the property descriptor whether the named property holds a value that would be
      // serialized. A property name the component lacks gives a null descriptor and throws.
      return TypeDescriptor.GetProperties(component)[name].ShouldSerializeValue(component);
    }

    /// <summary>
    /// Scores each source: 1 when the value is set, 0 when it is unset but would still serialize,
    /// -1 otherwise, and returns the smaller score. For example, a null Connection that still
    /// serializes (0) with a set SelectCommand (1) gives 0. ComponentAdded needs exactly 1, so both
    /// must be present.
    /// </summary>
    public int GetSourceRank(DbDataTable dataTable) {
      int connectionScore = -1;
      int selectCommandScore = -1;
      if(connectionScore == -1) {
        if(dataTable.Connection != null)
          connectionScore = 1;
        else if(IsComponentValueSerializable(dataTable, "Connection"))
          connectionScore = 0;
      }
      if(selectCommandScore == -1) {
        if(dataTable.SelectCommand != null)
          selectCommandScore = 1;
        else if(IsComponentValueSerializable(dataTable, "SelectCommand"))
          selectCommandScore = 0;
      }
      // The table's own Connection is tried first. This fallback to the select command's
      // connection applies only if that attempt scored nothing.
      if(connectionScore == -1 && dataTable.SelectCommand != null) {
        if(dataTable.SelectCommand.Connection != null)
          connectionScore = 1;
        else if(IsComponentValueSerializable(dataTable.SelectCommand, "Connection"))
          connectionScore = 0;
      }
      // The last fallback is the connection of an owning DbDataSet. A plain DataSet owner is not
      // consulted.
      if(connectionScore == -1 && dataTable.DataSet is DbDataSet) {
        if((dataTable.DataSet as DbDataSet).Connection != null)
          connectionScore = 1;
        else if(IsComponentValueSerializable(dataTable.DataSet, "Connection"))
          connectionScore = 0;
      }
      return connectionScore < selectCommandScore ? connectionScore : selectCommandScore;
    }
    /// <summary>
    /// Each flag stays true when its value is present. When the value is null, the flag is true
    /// only if ComponentReferences holds a recorded link for that property. DeclaredOnly limits
    /// GetProperty to properties declared on the table's runtime type itself. Every connection
    /// lookup, including those for the command and the data set, passes the table type's Connection
    /// property as the key.
    /// </summary>
    public void SubscribeComponentAdded(DbDataTable dataTable) {
      bool connectionLink = true;
      bool selectCommandLink = true;
      if(connectionLink && dataTable.Connection == null)
        connectionLink = (ComponentReferences.SingletonInstance.GetLink(dataTable, dataTable.GetType().GetProperty("Connection", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) != null);
      if(selectCommandLink && dataTable.SelectCommand == null)
        selectCommandLink = (ComponentReferences.SingletonInstance.GetLink(dataTable, dataTable.GetType().GetProperty("SelectCommand", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) != null);
      // Runs when connectionLink is still true, including when the table's own Connection was set.
      // So a null connection on the select command can turn the flag false when no link is
      // recorded for it.
      if(connectionLink && dataTable.SelectCommand != null && dataTable.SelectCommand.Connection == null)
        connectionLink = (ComponentReferences.SingletonInstance.GetLink(dataTable.SelectCommand, dataTable.GetType().GetProperty("Connection", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) != null);
      if(connectionLink && dataTable.DataSet is DbDataSet) {
        if((dataTable.DataSet as DbDataSet).Connection == null)
          connectionLink = (ComponentReferences.SingletonInstance.GetLink(dataTable.DataSet, dataTable.GetType().GetProperty("Connection", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) != null);
      }
      // Subscribing when either link is pending lets a component added later fill it in. For
      // example, a null Connection with no link, together with a set SelectCommand, still
      // subscribes through the select-command flag.
      if(connectionLink || selectCommandLink)
        GlobalComponentsCache.ComponentAdded += componentAddedHandler;
    }

    /// <summary>
    /// Called by the cache for each added component. The component's key is compared with the
    /// ParentKey of the recorded links in a fixed order: table Connection, table SelectCommand, the
    /// command's Connection, the DbDataSet's Connection. Only the first match is assigned.
    /// Assignment uses an "as" cast, so a component of the wrong type sets null.
    /// </summary>
    private void ComponentAdded(IComponent component) {
      DbDataTable dataTable = (DbDataTable)Component;
      string key = GlobalComponentsCache.GetKeyString(component);
      bool isDone = false;
      Link link = ComponentReferences.SingletonInstance.GetLink(dataTable, dataTable.GetType().GetProperty("Connection", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly));
      if(link != null && link.ParentKey == key) {
        dataTable.Connection = component as DbConnection;
        isDone = true;
      }
      if(!isDone) {
        link = ComponentReferences.SingletonInstance.GetLink(dataTable, dataTable.GetType().GetProperty("SelectCommand", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly));
        if(link != null && link.ParentKey == key) {
          dataTable.SelectCommand = component as DbCommand;
          isDone = true;
        }
      }
      if(!isDone && dataTable.SelectCommand != null) {
        link = ComponentReferences.SingletonInstance.GetLink(dataTable.SelectCommand, dataTable.GetType().GetProperty("Connection", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly));
        if(link != null && link.ParentKey == key) {
          dataTable.SelectCommand.Connection = component as DbConnection;
          isDone = true;
        }
      }
      if(!isDone && dataTable.DataSet is DbDataSet) {
        link = ComponentReferences.SingletonInstance.GetLink(dataTable.DataSet, dataTable.GetType().GetProperty("Connection", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly));
        if(link != null && link.ParentKey == key) {
          (dataTable.DataSet as DbDataSet).Connection = component as DbConnection;
          isDone = true;
        }
      }
      // The table restarts only when a link was just filled and both connection and select command
      // are now set (rank 1). Otherwise the handler stays subscribed and waits for further
      // additions.
      if(isDone && GetSourceRank(dataTable) == 1) {
        dataTable.Active = false;
        dataTable.BeginInit();
        dataTable.Active = true;
        try {
          // EndInit sits inside the try. If it fails, the -= below is skipped, the handler stays
          // attached, and a later addition can retry.
          dataTable.EndInit();
          GlobalComponentsCache.ComponentAdded -= componentAddedHandler;
        }
        catch(Exception ex) {
          // The message reads like "System.Exception occurred in component 'key': " followed by a
          // line break, the error text and a period.
          MessageBox.Show(string.Format("{0} occurred in component '{1}': {2}.", ex.GetType().ToString(), GlobalComponentsCache.GetKeyString(dataTable), '\n' + ex.Message), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      }
    }


		/// <summary>
		/// Only a DesignTimeVisible table gets verbs. Configure, Preview and Create columns are
		/// always added. The six tool verbs need a supported studio and a provider enabled there.
		/// They also need either the tools service or the user not having opted out of the download
		/// dialog, because "A || (!A &amp;&amp; B)" reduces to "A || B".
		/// </summary>
		protected override void CreateVerbs(DesignerVerbCollection verbs) {
			if(((DbDataTable)Component).DesignTimeVisible) {
        verbs.Add(new DesignerVerb(ConfigureTableText, new EventHandler(this.OnConfigureTableClick)));
				verbs.Add(new DesignerVerb(PreviewDataText, new EventHandler(this.OnPreviewDataClick)));
				verbs.Add(new DesignerVerb("Create columns", new EventHandler(this.OnCreateColumnsClick)));
        if(DatabaseTools.GetIsSupportedStudio()) {					
					if(GetProviderHelper().EnableInCurrentVs) {
						if(DatabaseTools.IsServiceAvailable(this, GetProviderHelper().DbToolsProviderGuid)
							|| (!DatabaseTools.IsServiceAvailable(this, GetProviderHelper().DbToolsProviderGuid) && !DownloadDialog.GetDontShowDialog(GetProviderHelper().DbToolsDontShowKey))) {

							verbs.Add(sqlEditorVerb = new DesignerVerb(SqlEditorText, new EventHandler(OnSqlEditorVerb)));
							verbs.Add(queryBuilderVerb = new DesignerVerb(QueryBuilderText, new EventHandler(OnBuilderClick)));
							verbs.Add(objectEditorVerb = new DesignerVerb(ObjectEditorText, new EventHandler(OnObjectEditorClick)));
							verbs.Add(debugVerb = new DesignerVerb(DebugText, new EventHandler(OnDebugClick)));
							verbs.Add(addDebugInfoVerb = new DesignerVerb(AddDebugInfoText,
								new EventHandler(OnAddDebugInfoVerb)));
							verbs.Add(removeDebugInfoVerb = new DesignerVerb(RemoveDebugInfoText,
								new EventHandler(OnRemoveDebugInfoVerb)));
							// Hides the verbs that do not fit the current select command right
							// after they are created.
							this.SetVerbsEnabled();
						}
					}
				}
			}
		}

    /// <summary>
    /// Cancelling the dialog leaves the component and the verbs untouched.
    /// </summary>
    private void OnConfigureTableClick(object sender, System.EventArgs e) {
      IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
      if(CreateEditorForm((DbDataTable)Component, host).ShowDialog() == DialogResult.OK) {
        ComponentChanged();
        this.SetVerbsEnabled();
      }
    }

    /// <summary>
    /// When the tools service is present, the preview runs the select command in the tools instead
    /// of the form. A missing SelectCommand then throws. That exception reaches the user as a
    /// message box only when the call comes from the smart-tag wrapper.
    /// </summary>
    private void OnPreviewDataClick(object sender, System.EventArgs e) {
      if(DatabaseTools.IsServiceAvailable(this, GetProviderHelper().DbToolsProviderGuid)) {
        if(((DbDataTable)Component).SelectCommand == null)
          throw new Exception("SelectCommand property is not specified.");
        DatabaseTools.ExecuteCommandAndActivate(((DbDataTable)Component).SelectCommand, new DesignerCommandTarget(this));
        return;
      }
      DbDataTable dataTable = Component as DbDataTable;
      if(dataTable != null) {
        // A fetch still in progress on the live table is cancelled before the clone is made.
        if(dataTable.Active && !dataTable.FetchAll)
          dataTable.CancelFetch();
        // The preview activates the clone, so the component's own Active state and rows are left
        // alone. OK tells the designer to take the clone's settings as changed.
        DataPreviewForm form = new DataPreviewForm((DbDataTable)dataTable.Clone(), this);
        if(form.ShowDialog() == DialogResult.OK)
          ComponentChanged();
      }
    }

    /// <summary>
    /// Reacts only when this designer's own table is removed. Each command property is set to null
    /// before its old value goes to DestroyInvisibleComponent, so the table no longer refers to a
    /// component being destroyed.
    /// </summary>
    protected override void ComponentRemoved(object sender, ComponentEventArgs e) {
      if(e.Component == Component) {
        DbDataTable dataTable = Component as DbDataTable;
        if(dataTable != null) {
          System.ComponentModel.Component command = dataTable.SelectCommand;
          dataTable.SelectCommand = null;
          DestroyInvisibleComponent(command);
          command = dataTable.InsertCommand;
          dataTable.InsertCommand = null;
          DestroyInvisibleComponent(command);
          command = dataTable.UpdateCommand;
          dataTable.UpdateCommand = null;
          DestroyInvisibleComponent(command);
          command = dataTable.DeleteCommand;
          dataTable.DeleteCommand = null;
          DestroyInvisibleComponent(command);
        }
      }
    }

    /// <summary>
    /// Tries the base name, then appends 1, 2, and so on until the container has no component of
    /// that name. For example, if "Orders_Id" and "Orders_Id1" are taken, the result is
    /// "Orders_Id2". The index 0 is never appended.
    /// </summary>
    internal static string GetUniqueName(ComponentCollection components, string baseName) {
      int index = 0;
      string name = baseName;
      while(components[name] != null) {
        index++;
        name = baseName + index;
      }
      return name;
    }

    /// <summary>
    /// Adds every column that is not yet sited to the table's container, named TableName_ColumnName
    /// made unique. Nothing happens while the table itself is unsited.
    /// </summary>
    private void SiteColumns() {
      DbDataTable dataTable = Component as DbDataTable;
      if(dataTable.Site != null) {
        IContainer container = dataTable.Site.Container;
        foreach(DataColumn column in dataTable.Columns) {
          if(column.Site == null) {
            string name = dataTable.TableName + "_" + column.ColumnName;
            container.Add(column, GetUniqueName(container.Components, name));
          }
        }
      }
    }

    /// <summary>
    /// Fires on the table's Columns member, or on any column whose table has the same TableName as
    /// this one. EndInit finishes the change, then the new columns are sited.
    /// </summary>
    protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e) {
      DbDataTable dataTable = Component as DbDataTable;
      if(e.Component == Component && e.Member != null && e.Member.Name == "Columns"
        || e.Component is DataColumn && ((DataColumn)e.Component).Table != null && ((DataColumn)e.Component).Table.TableName == dataTable.TableName) {
        dataTable.EndInit();
        SiteColumns();
      }
      // A change of the select command's CommandType changes which tool verbs apply, so visibility
      // is recomputed.
      if(dataTable.SelectCommand != null && e.Component == dataTable.SelectCommand && e.Member != null && e.Member.Name == "CommandType")
        this.SetVerbsEnabled();
    }

    public override DesignerActionListCollection ActionLists {
      get {
        // The action list is added only while the base collection is empty, so repeated reads do
        // not stack copies.
        if(((DbDataTable)Component).DesignTimeVisible && base.ActionLists.Count == 0)
          base.ActionLists.Add(new TableActionList(this));
        return base.ActionLists;
      }
    }

    /// <summary>
    /// Property items bind by name to Connection and Active, and method items bind by name to the
    /// On... methods. Each method calls the designer's handler, refreshes the panel, and turns
    /// exceptions into message boxes titled with the component's type name.
    /// </summary>
    internal class TableActionList : DbDesignerActionList, IServiceProvider {
      internal TableActionList(DataTableDesigner designer)
        : base(designer) {
      }

      /// <summary>
      /// The editor type is named by a string, so it is resolved when the smart tag opens the
      /// editor rather than at compile time.
      /// </summary>
      [Editor("Devart.Common.Design.DbConnectionActionListEditor, Devart.Data.Design", typeof(UITypeEditor))]
      public IDbConnection Connection {
        get { return ((DbDataTable)Component).Connection; }
        set {
          try {
            // Going through the property descriptor, rather than the property itself, lets the
            // designer's change service see the edit so it is serialized and can be undone.
            TypeDescriptor.GetProperties(Component)["Connection"].SetValue(Component, value);
          }
          catch(Exception e) {
            MessageBox.Show(e.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
          }
        }
      }

      public bool Active {
        get { return ((DbDataTable)Component).Active; }
        set {
          try {
            TypeDescriptor.GetProperties(Component)["Active"].SetValue(Component, value);
          }
          catch(Exception e) {
            // After a failed change the property is set to the opposite value, so the panel shows
            // the state that actually holds. The error is shown afterwards.
            TypeDescriptor.GetProperties(Component)["Active"].SetValue(Component, !value);
            MessageBox.Show(e.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
          }
        }
      }

      /// <summary>
      /// The list is rebuilt on each call, so a Refresh picks up the current command type. The tool
      /// items use the same condition as CreateVerbs but without the supported-studio check. Query
      /// Builder appears for a null or Text command and Object Editor otherwise. The debug-info
      /// pair appears only for stored procedures when the provider supports debug info.
      /// </summary>
      public override DesignerActionItemCollection GetSortedActionItems() {
        DesignerActionItemCollection items = new DesignerActionItemCollection();
        items.Add(new DesignerActionPropertyItem("Connection", "Connection", "Behavior", "Connection used by the table"));
        items.Add(new DesignerActionPropertyItem("Active", "Active", "Live Data", "Design time live data"));
        items.Add(new DesignerActionMethodItem(this, "OnConfigure", DataTableDesigner.ConfigureTableText, "", "Configure DataTable", false));
        items.Add(new DesignerActionMethodItem(this, "OnPreviewData", DataTableDesigner.PreviewDataText, "", "Preview data", false));
        items.Add(new DesignerActionMethodItem(this, "OnCreateColumns", "Create columns", "", "Configure DataTable", false));
        IdeFactory.CreateIde(this);
				if(((DataTableDesigner)designer).GetProviderHelper().EnableInCurrentVs) {
					if(DatabaseTools.IsServiceAvailable(this, ((DataTableDesigner)designer).GetProviderHelper().DbToolsProviderGuid)
						|| (!DatabaseTools.IsServiceAvailable(this, ((DataTableDesigner)designer).GetProviderHelper().DbToolsProviderGuid) && !DownloadDialog.GetDontShowDialog(((DataTableDesigner)designer).GetProviderHelper().DbToolsDontShowKey))) {
						{
							items.Add(new DesignerActionMethodItem(this, "OnSqlEditor", DataTableDesigner.SqlEditorText, "DbTools", "Invoke SQL Editor", false));
							if(((DbDataTable)designer.Component).SelectCommand == null ||
								((DbDataTable)designer.Component).SelectCommand.CommandType == CommandType.Text)
								items.Add(new DesignerActionMethodItem(this, "OnBuilder", DataTableDesigner.QueryBuilderText, "DbTools", "Invoke Query Builder", false));
							else
								items.Add(new DesignerActionMethodItem(this, "OnObjectEditor", DataTableDesigner.ObjectEditorText, "DbTools", "Invoke object editor", false));
							items.Add(new DesignerActionMethodItem(this, "OnDebug", DataTableDesigner.DebugText, "DbTools Debug", "Invoke Debugger", false));
							if(((DbDataTable)Component).SelectCommand != null &&
								((DbDataTable)Component).SelectCommand.CommandType == CommandType.StoredProcedure 
								&& ((DataTableDesigner)designer).GetProviderHelper().SupportDebugInfo) {
								items.Add(new DesignerActionMethodItem(this, "OnAddDebugInfo", DataTableDesigner.AddDebugInfoText, "DbTools Debug", DataTableDesigner.AddDebugInfoText, false));
								items.Add(new DesignerActionMethodItem(this, "OnRemoveDebugInfo", DataTableDesigner.RemoveDebugInfoText, "DbTools Debug", DataTableDesigner.RemoveDebugInfoText, false));
							}
						}
					}
				}
        return items;
      }

      /// <summary>
      /// After the dialog closes the panel is refreshed, since configuring can change the select
      /// command and therefore which items apply.
      /// </summary>
      public void OnConfigure() {
        try {
          ((DataTableDesigner)designer).OnConfigureTableClick(null, null);
          ((DesignerActionUIService)GetService(typeof(DesignerActionUIService))).Refresh(Component);
        }
        catch(Exception e) {
          MessageBox.Show(e.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
			
			/// <summary>
			/// Each tool action below forwards to the matching designer handler with this list as
			/// sender, then refreshes the panel so its items match any new command type.
			/// </summary>
			public void OnBuilder() {
        try {
          ((DataTableDesigner)designer).OnBuilderClick(this, System.EventArgs.Empty);
          ((DesignerActionUIService)GetService(typeof(DesignerActionUIService))).Refresh(Component);
        }
        catch(Exception e) {
          MessageBox.Show(e.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
			
			public void OnSqlEditor() {
        try {
          ((DataTableDesigner)designer).OnSqlEditorVerb(this, System.EventArgs.Empty);
          ((DesignerActionUIService)GetService(typeof(DesignerActionUIService))).Refresh(Component);
        }
        catch(Exception e) {
          MessageBox.Show(e.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
			
			public void OnDebug() {
        try {
          ((DataTableDesigner)designer).OnDebugClick(this, System.EventArgs.Empty);
          ((DesignerActionUIService)GetService(typeof(DesignerActionUIService))).Refresh(Component);
        }
        catch(Exception e) {
          MessageBox.Show(e.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
			
			public void OnAddDebugInfo() {
        try {
          ((DataTableDesigner)designer).OnAddDebugInfoVerb(this, System.EventArgs.Empty);
          ((DesignerActionUIService)GetService(typeof(DesignerActionUIService))).Refresh(Component);
        }
        catch(Exception e) {
          MessageBox.Show(e.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
			
			public void OnRemoveDebugInfo() {
        try {
          ((DataTableDesigner)designer).OnRemoveDebugInfoVerb(this, System.EventArgs.Empty);
          ((DesignerActionUIService)GetService(typeof(DesignerActionUIService))).Refresh(Component);
        }
        catch(Exception e) {
          MessageBox.Show(e.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }			
			public void OnObjectEditor() {
        try {
          ((DataTableDesigner)designer).OnObjectEditorClick(this, System.EventArgs.Empty);
          ((DesignerActionUIService)GetService(typeof(DesignerActionUIService))).Refresh(Component);
        }
        catch(Exception e) {
          MessageBox.Show(e.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }

      /// <summary>
      /// Unlike the tool actions, the preview and column actions do not refresh the panel
      /// afterwards.
      /// </summary>
      public void OnPreviewData() {
        try {
          ((DataTableDesigner)designer).OnPreviewDataClick(null, null);
        }
        catch(Exception e) {
          MessageBox.Show(e.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }

      public void OnCreateColumns() {
        try {
          ((DataTableDesigner)designer).OnCreateColumnsClick(null, null);
        }
        catch(Exception e) {
          MessageBox.Show(e.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }

      #region IServiceProvider Members

      /// <summary>
      /// The explicit interface member lets this list be passed as an IServiceProvider to
      /// DatabaseTools and IdeFactory. It forwards to the base GetService.
      /// </summary>
      object IServiceProvider.GetService(Type serviceType) {
        return GetService(serviceType);
      }
      #endregion
    }

    /// <summary>
    /// For generated components the Modifiers and GenerateMember properties are dropped. The
    /// design-time Name property is replaced by a copy that is neither browsable nor serialized.
    /// </summary>
    protected override void PreFilterProperties(IDictionary properties) {
      base.PreFilterProperties(properties);
      if(DesignHelpers.IsGeneratedComponent(Component)) {
        properties.Remove("Modifiers");
        properties.Remove("GenerateMember");
        foreach(DictionaryEntry entry in properties) {
          PropertyDescriptor d = (PropertyDescriptor)entry.Value;
          if(d.Name.Equals("Name") && d.DesignTimeOnly) {
            properties[entry.Key] = TypeDescriptor.CreateProperty(d.ComponentType, d, new Attribute[] {
              BrowsableAttribute.No,
              DesignerSerializationVisibilityAttribute.Hidden,
            });
            // Stops the loop right after writing into the dictionary, since standard dictionary
            // enumerators reject being continued after a change.
            break;
          }
        }
      }
    }

		/// <summary>
		/// Replaces any DesignTimeVisibleAttribute, keyed by TypeId, with one built from the
		/// instance's current DesignTimeVisible value. A table hidden at runtime is then treated as
		/// hidden by the designer too.
		/// </summary>
		protected override void PreFilterAttributes(IDictionary attributes) {
			base.PreFilterAttributes(attributes);
			PropertyDescriptor property = TypeDescriptor.GetProperties(Component.GetType()).Find("DesignTimeVisible", false);
			if(property != null) {
				DesignTimeVisibleAttribute attribute = new DesignTimeVisibleAttribute((bool)property.GetValue(Component));
				attributes[attribute.TypeId] = attribute;
			}
		}

		/// <summary>
		/// The parameter named designer is the table. Existing columns are removed from the
		/// container only after the user confirms. On success, a change of Columns is raised, which
		/// OnComponentChanged handles by calling EndInit and siting the new columns.
		/// </summary>
		internal static void CreateAllColumns(IDesignerHost host, DbDataTable designer) {
			if(designer == null)
				return;
      try {
        if(designer.Columns.Count > 0) {
          if(MessageBox.Show("Press Yes to delete existing columns and create new ones.",
            designer.GetType().Name + " Editor", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            return;
        }
        foreach(DataColumn column in designer.Columns)
          host.Container.Remove(column);
        if(ConfigureTableColumns(host, designer)) {
          IComponentChangeService changeService = designer.Site == null ? null : designer.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
          if(changeService != null) {
            PropertyDescriptor prop = TypeDescriptor.GetProperties(designer).Find("Columns", false);
            changeService.OnComponentChanged(designer, prop, null, designer.Columns);
          }
        }
        else
          MessageBox.Show("Cannot create columns: table is not configured.", designer.GetType().Name + " Editor", MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
      catch(Exception exception) {
        // ConfigureTableColumns calls CreateColumns by reflection, which wraps its errors.
        // Unwrapping shows the real message instead of the reflection wrapper's.
        TargetInvocationException targetInvocationException = exception as TargetInvocationException;
        if(targetInvocationException != null)
          exception = targetInvocationException.InnerException;
        MessageBox.Show(exception.Message, designer.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
		}
		
		private void OnCreateColumnsClick(object sender, System.EventArgs e) {
			IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
			CreateAllColumns(host, Component as DbDataTable);
		}


    /// <summary>
    /// When DownloadDialog.GetCondition is true, nothing is shown at all. Otherwise the download
    /// dialog appears, unless the user opted out of it, in which case a plain "not installed" error
    /// is shown.
    /// </summary>
    private void ShowNeedShellMessage() {
      DownloadDialog form = new DownloadDialog(GetProviderHelper().DownloadDbToolsUrl,
        GetProviderHelper().DbToolsDescription,
        GetProviderHelper().ProviderFullDescription,
        GetProviderHelper().DbToolsDontShowKey,
        GetProviderHelper().DbToolsCondition,
        GetProviderHelper().DbToolsHelpUrl,
        GetService(typeof(DTE)) as DTE,
				GetProviderHelper().ProviderHasDeveloperEdition
			);
      if(!DownloadDialog.GetCondition(GetProviderHelper().DbToolsCondition)) {
        if(!form.GetDontShowDialog())
          form.ShowDialog();
        else
          MessageBox.Show(string.Format("{0} is not installed.", GetProviderHelper().DbToolsDescription), "Devart", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// With a null command, SQL Editor, Query Builder and Debug show, while Object Editor and both
    /// debug-info verbs hide. Text shows SQL Editor, Query Builder and Debug. StoredProcedure shows
    /// Object Editor and Debug, plus the debug-info pair if supported. TableDirect shows only
    /// Object Editor.
    /// </summary>
    private void SetVerbsEnabled() {
      if(queryBuilderVerb != null) {
        sqlEditorVerb.Visible = queryBuilderVerb.Visible = 
          ((DbDataTable)Component).SelectCommand == null || ((DbDataTable)Component).SelectCommand.CommandType == CommandType.Text;
      }
      if(debugVerb != null) {
        debugVerb.Visible = 
          ((DbDataTable)Component).SelectCommand == null || ((DbDataTable)Component).SelectCommand.CommandType != CommandType.TableDirect;
      }
      if(objectEditorVerb != null && addDebugInfoVerb != null) {
        if(((DbDataTable)Component).SelectCommand != null) {
          objectEditorVerb.Visible = ((DbDataTable)Component).SelectCommand.CommandType != CommandType.Text;
          addDebugInfoVerb.Visible = removeDebugInfoVerb.Visible = GetProviderHelper().SupportDebugInfo && ((DbDataTable)Component).SelectCommand.CommandType == CommandType.StoredProcedure;
        }
        else {
          objectEditorVerb.Visible =
            addDebugInfoVerb.Visible =
            removeDebugInfoVerb.Visible =
            false;
        }
      }

      // Without the tools service, an opted-out download dialog hides every tool verb. The &= can
      // only hide a verb, never show one that the type rules above hid.
      if(queryBuilderVerb != null && !DatabaseTools.IsServiceAvailable(this, GetProviderHelper().DbToolsProviderGuid)) {
        sqlEditorVerb.Visible &= !DownloadDialog.GetDontShowDialog(GetProviderHelper().DbToolsDontShowKey);
        queryBuilderVerb.Visible  &= !DownloadDialog.GetDontShowDialog(GetProviderHelper().DbToolsDontShowKey);
        objectEditorVerb.Visible  &= !DownloadDialog.GetDontShowDialog(GetProviderHelper().DbToolsDontShowKey);
        debugVerb.Visible  &= !DownloadDialog.GetDontShowDialog(GetProviderHelper().DbToolsDontShowKey);
        addDebugInfoVerb.Visible  &= !DownloadDialog.GetDontShowDialog(GetProviderHelper().DbToolsDontShowKey);
        removeDebugInfoVerb.Visible  &= !DownloadDialog.GetDontShowDialog(GetProviderHelper().DbToolsDontShowKey);
      }
    }

		/// <summary>
		/// Each tool handler below follows one pattern: show the download message when the provider
		/// is missing, otherwise prepare the connection and open the tool. Visibility is always
		/// recomputed afterwards, because PrepareConnection may have created the select command.
		/// </summary>
		internal void OnSqlEditorVerb(object sender, System.EventArgs e) {
			if(!DatabaseTools.IsProviderAvailable(GetProviderHelper(), this))
        ShowNeedShellMessage();					
			else {
        if(this.PrepareConnection())
          DatabaseTools.ExecuteCommandText(((DbDataTable)Component).SelectCommand, new DesignerCommandTarget(this));
			}
			this.SetVerbsEnabled();
		}

		private void OnBuilderClick(object sender, System.EventArgs e) {
      if(!DatabaseTools.IsProviderAvailable(GetProviderHelper(), this))
        ShowNeedShellMessage();					
			else {
				if(this.PrepareConnection())
					DatabaseTools.EditCommandSql(((DbDataTable)Component).SelectCommand, new DesignerCommandTarget(this));
			}
			this.SetVerbsEnabled();
		}

		private void OnObjectEditorClick(object sender, System.EventArgs e) {
      if(!DatabaseTools.IsProviderAvailable(GetProviderHelper(), this))
        ShowNeedShellMessage();					
			else {
				if(this.PrepareConnection())
					DatabaseTools.EditDatabaseObject2(((DbDataTable)Component).SelectCommand, new DesignerCommandTarget(this));
			}
			this.SetVerbsEnabled();
		}

		private void OnDebugClick(object sender, System.EventArgs e) {
      if(!DatabaseTools.IsProviderAvailable(GetProviderHelper(), this))
        ShowNeedShellMessage();					
			else {
				if(this.PrepareConnection())
					DatabaseTools.ExecuteCommand(((DbDataTable)Component).SelectCommand, new DesignerCommandTarget(this));
			}
			this.SetVerbsEnabled();
		}

		/// <summary>
		/// The final argument tells ExecuteProcedure whether to add debug info (true here) or
		/// remove it.
		/// </summary>
		internal void OnAddDebugInfoVerb(object sender, System.EventArgs e) {
      if(!DatabaseTools.IsProviderAvailable(GetProviderHelper(), this))
        ShowNeedShellMessage();					
			else {
				if(this.PrepareConnection())
					DatabaseTools.ExecuteProcedure(((DbDataTable)Component).SelectCommand, new DesignerCommandTarget(this), true);
			}
			this.SetVerbsEnabled();
		}

		internal void OnRemoveDebugInfoVerb(object sender, System.EventArgs e) {
      if(!DatabaseTools.IsProviderAvailable(GetProviderHelper(), this))
        ShowNeedShellMessage();					
			else {
				if(this.PrepareConnection())
					DatabaseTools.ExecuteProcedure(((DbDataTable)Component).SelectCommand, new DesignerCommandTarget(this), false);
			}
			this.SetVerbsEnabled();
		}

    /// <summary>
    /// Uses the table's select command, or a new command bound to the table's Connection. The new
    /// command is added to the container as a hidden component named "&lt;command
    /// name&gt;SelectCommand" and set as SelectCommand only after its connection opens. If that
    /// fails it is never added.
    /// </summary>
    private bool PrepareConnection() {
      DbDataTable dataTable = (DbDataTable)Component;
      IDbCommand command = dataTable.SelectCommand;
      if(command == null) {
        command = this.CreateCommand();
        command.Connection = dataTable.Connection;
      }
      if(!CheckConnection(command, this))
        return false;
      if(dataTable.SelectCommand == null) {
				DesignHelpers.SetDesignTimeVisible(command, false);
				IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
				string name = DesignHelpers.GenerateUniqueName(DesignHelpers.GetCommandName(command) + "SelectCommand", host);
				host.Container.Add((IComponent)command, name);
        dataTable.SelectCommand = (DbCommand)command;
			}
      return true;
    }

    /// <summary>
    /// The mapping's source and data-set table names are realigned with TableName. Column mappings
    /// whose data-set column no longer exists are dropped. Walking backwards keeps RemoveAt from
    /// shifting unvisited entries. For example, with mappings A, B, C and columns A, C: C is kept,
    /// B is removed, A is kept.
    /// </summary>
    private static bool ConfigureDataSetColumns(DbDataTable dataTable) {
      if(dataTable.TableMapping.SourceTable != dataTable.TableName)
        dataTable.TableMapping.SourceTable = dataTable.TableMapping.DataSetTable = dataTable.TableName;
      DataColumnMappingCollection columns = dataTable.TableMapping.ColumnMappings;
      for(int i = columns.Count - 1; i >= 0; i--) {
        DataColumnMapping mapping = columns[i];
        if(dataTable.Columns.IndexOf(mapping.DataSetColumn) < 0)
          columns.RemoveAt(i);
      }
      return true;
    }

    /// <summary>
    /// Returns false when there is no table, no select command, or no connection on either the
    /// table or its command. Otherwise the table is deactivated, its columns are rebuilt, and its
    /// previous Active state is restored.
    /// </summary>
    public static bool ConfigureTableColumns(IDesignerHost host, DbDataTable dataTable) {
			if(dataTable == null)
				return false;
			if(GetTableProvider(dataTable) == null || dataTable.SelectCommand == null)
				return false;
			bool wasActive = dataTable.Active;
			dataTable.Active = false;
			// Schema is cleared only for a table outside a data set, or for a type whose
			// grandparent class is DbDataTable.
			if(dataTable.DataSet == null || dataTable.GetType().BaseType.BaseType == typeof(DbDataTable)) {
				dataTable.PrimaryKey = null;
				dataTable.Constraints.Clear();
				dataTable.Columns.Clear();
			}
			// Looks up the nonpublic instance CreateColumns method on the runtime type. If none is
			// found, the columns stay as they are.
			MethodInfo createColumns = dataTable.GetType().GetMethod("CreateColumns", BindingFlags.Instance | BindingFlags.NonPublic);
			if(createColumns != null)
        createColumns.Invoke(dataTable, null);
				
			if(host != null) {
				foreach(DataColumn column in dataTable.Columns) {
					// Columns are named from the table's site name, so the table must be sited
					// whenever a host is passed.
					host.Container.Add(column, DesignHelpers.GenerateUniqueComponentName(host, DesignHelpers.SanitizeIdentifier(dataTable.Site.Name + "_" + column.ColumnName), true));
				}
			}
      ConfigureDataSetColumns(dataTable);
			if(wasActive)
				dataTable.Active = true;
			return true;
		}

		/// <summary>True where the command's connection is open or opens; otherwise the reason is shown.</summary>
		internal static bool CheckConnection(IDbCommand command, ComponentDesigner designer) {
			string error;
			if(command.Connection == null)
				error = "The connection is not set.";
			else {
				// Any state other than Open leads to an Open attempt. The message of a failed Open
				// becomes the error text.
				if(command.Connection.State == ConnectionState.Open)
					return true;
				try {
					command.Connection.Open();
					return true;
				}
				catch(Exception ex) {
					error = ex.Message;
				}
			}
			// The designer's UI service is preferred for the error so it uses the host's styling.
			// Unsited components fall back to a message box.
			IUIService ui = designer.Component.Site == null ? null : (IUIService)designer.Component.Site.GetService(typeof(IUIService));
			if(ui != null)
				ui.ShowError(error);
			else
				MessageBox.Show(error, designer.Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
			return false;
		}

		/// <summary>
		/// Returns the table's connection, else its select command's connection, else null.
		/// ConfigureTableColumns uses it only to check that a connection exists.
		/// </summary>
		private static DbConnection GetTableProvider(DbDataTable table) {
			DbConnection provider = table.Connection;
			if(provider == null && table.SelectCommand != null)
				provider = table.SelectCommand.Connection;
			return provider;
		}

    /// <summary>
    /// Packs the designer and its provider helper into the target object that each DatabaseTools
    /// call receives.
    /// </summary>
    private class DesignerCommandTarget : ComponentTag {
      public DesignerCommandTarget(DataTableDesigner designer)
        : base(designer, designer.GetProviderHelper()) {
      }
    }
	}
	/// <summary>
	/// The data table designer's data preview: the rows the table (a copy of the component) reads
	/// through its own select, in a grid; Preview reads them again. OK tells the designer to take
	/// the copy's settings (the commands it shares with the component) as changed.
	/// </summary>
	internal class DataPreviewForm : Form {
		private readonly DbDataTable table;
		private readonly DataGridView grid = new DataGridView();
		private readonly Button btPreview = new Button();
		private readonly Button btOK = new Button();
		private readonly Button btCancel = new Button();

		public DataPreviewForm(DbDataTable table, ComponentDesigner designer) {
			this.table = table;
			// The title uses the component's site name where it has one, and otherwise the clone's
			// TableName.
			Text = "Preview Data - " + (designer.Component.Site != null ? designer.Component.Site.Name : table.TableName);
			ClientSize = new System.Drawing.Size(600, 380);
			StartPosition = FormStartPosition.CenterParent;
			// The grid spans 8 to 592 horizontally and 8 to 334 vertically in the 600 by 380
			// client area. The buttons sit in the row at 344. Cancel ends at 592, level with the
			// grid's right edge.
			grid.SetBounds(8, 8, 584, 326);
			grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			grid.ReadOnly = true;
			grid.AllowUserToAddRows = false;
			btPreview.Text = "Preview";
			btPreview.SetBounds(8, 344, 75, 25);
			btPreview.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			btPreview.Click += delegate { ReadRows(); };
			btOK.Text = "OK";
			btOK.SetBounds(436, 344, 75, 25);
			// A DialogResult on the button closes the modal form with that result. OK leads the
			// caller to call ComponentChanged.
			btOK.DialogResult = DialogResult.OK;
			btCancel.Text = "Cancel";
			btCancel.SetBounds(517, 344, 75, 25);
			btCancel.DialogResult = DialogResult.Cancel;
			btOK.Anchor = btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			AcceptButton = btOK;
			CancelButton = btCancel;
			Controls.AddRange(new Control[] { grid, btPreview, btOK, btCancel });
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			// Rows are read once when the form first loads, so it opens already populated.
			ReadRows();
		}

		/// <summary>Reads the rows again; an error is shown and the grid stays empty.</summary>
		private void ReadRows() {
			// Unbinding first makes the grid rebind to the reloaded rows and columns instead of
			// keeping stale ones.
			grid.DataSource = null;
			try {
				table.Active = false;
				table.Active = true;
			}
			catch(Exception ex) {
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// The grid is bound again both after a successful read and after an error.
			grid.DataSource = table;
		}
	}
}
