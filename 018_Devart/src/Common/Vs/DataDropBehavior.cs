/*
 * Handles drags of a data toolbox item onto a Windows Forms design surface. During the drag it
 * decides whether a drop should generate new controls or bind an existing one. OnDragEnter turns
 * on custom handling only for control glyphs, OnDragOver picks Copy or Link for the pointer
 * position through FindDropTarget and DroppingTo, and OnDragDrop routes to OnDragDrop_Copy inside
 * one designer transaction. Copy invokes the parent designer's non-public CreateTool by
 * reflection. Link goes through OnBindField to BindTable or BindColumn, which set data properties
 * by reflection and add a DataLink when RequiresDataLink asks. With the flag off, every event goes
 * to the base Behavior.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;

#nullable disable
namespace Devart.Common.Vs
{
  // 015 holds a namespace Devart.Common.Devart, which would hide the root Devart here.
  using Devart = global::Devart;
  /// <summary>
  /// This class represents ControlDesigner actions.
  /// Used for real-time data binding populated in DataSet Manager
  /// </summary>
  internal class DataDropBehavior : Behavior
  {
    private BehaviorService m_BehaviorService;
    private IDesignerHost m_Host;
    /// <summary>
    /// Set by OnDragEnter when the glyph belongs to a control, and cleared by OnDragDrop or
    /// OnDragLeave; while it is false, drag events are passed to the base Behavior.
    /// </summary>
    private bool m_NodeDragDrop_IsOn;
    private Control m_RootControl;
    /// <summary>
    /// The dragged item; its GetComponentValues, GetComponentRelations and GetComponentNames arrays
    /// are read by the same index, and entry 0 describes the single item used for binding.
    /// </summary>
    private DataComponentToolboxItem m_DragNodeData;

    internal DataDropBehavior(IDesignerHost host, BehaviorService behaviorService, DataComponentToolboxItem dragNode)
      : base(true, behaviorService)
    {
      this.m_Host = host;
      this.m_BehaviorService = behaviorService;
      // The root component is cast to Control, so the designed root must be a control.
      this.m_RootControl = (Control) host.RootComponent;
      this.m_DragNodeData = dragNode;
    }

    /// <summary>
    /// Called when a drag/drop operation completes.
    /// </summary>
    public override void OnDragDrop(Glyph g, DragEventArgs e)
    {
      // Only drags accepted in OnDragEnter are handled here; any other drag goes to the base
      // behavior.
      if (this.m_NodeDragDrop_IsOn)
      {
        // The flag is cleared before any early return, so the next drag starts from OnDragEnter
        // again.
        this.m_NodeDragDrop_IsOn = false;
        // A refused drop (effect None) or an item with no component values does nothing.
        if (e.Effect == DragDropEffects.None || (this.m_DragNodeData == null || this.m_DragNodeData.GetComponentValues() == null) || this.m_DragNodeData.GetComponentValues().Length == 0)
          return;
        // Any exception from creation or binding is caught and discarded here, after
        // OnDragDrop_Copy has canceled its transaction.
        try
        {
          // Copy always targets the root control and its designer; Link binds the innermost
          // designer-hosted control under the drop point.
          if (e.Effect == DragDropEffects.Copy)
            this.OnDragDrop_Copy(this.m_RootControl, e);
          else if (e.Effect == DragDropEffects.Link)
          {
            Control DragDestination = DataDropBehavior.FindDropTarget(this.m_Host, this.m_RootControl, new Point(e.X, e.Y));
            this.OnDragDrop_Copy(DragDestination, e);
          }
        }
        catch
        {
        }
      }
      else
        base.OnDragDrop(g, e);
    }

    /// <summary>
    /// Groups the whole change into one designer transaction so it undoes as one step; if the host
    /// is already in a transaction, none is opened and the work joins the outer one.
    /// </summary>
    private void OnDragDrop_Copy(Control DragDestination, DragEventArgs e)
    {
      DesignerTransaction transaction = (DesignerTransaction) null;
      if (!this.m_Host.InTransaction)
      {
        string description = (string) null;
        string str = "";
        // The description joins table and column names with commas, e.g. table Orders and column
        // Total give "Orders, Total"; values of other types add only the separator.
        if (this.m_DragNodeData.GetComponentValues().Length != 0)
        {
          for (int index = 0; index < this.m_DragNodeData.GetComponentValues().Length; ++index)
          {
            if (index > 0)
              str += ", ";
            if (this.m_DragNodeData.GetComponentValues()[index] is DbDataTable)
              str += ((DataTable) (DbDataTable) this.m_DragNodeData.GetComponentValues()[index]).TableName;
            if (this.m_DragNodeData.GetComponentValues()[index] is DataColumn)
              str += ((DataColumn) this.m_DragNodeData.GetComponentValues()[index]).ColumnName;
          }
        }
        else
          return;
        // For Copy the description speaks of creating UI; for Link it names the destination
        // control as the binding target.
        description = e.Effect != DragDropEffects.Copy ? string.Format("Bind {0} from DataSet Manager window to {1}.", (object) str, (object) DragDestination.Name) : string.Format("Create user interface for {0} from DataSet Manager window", (object) str);
        transaction = this.m_Host.CreateTransaction(description);
      }
      try
      {
        if (e.Effect == DragDropEffects.Copy)
        {
          ParentControlDesigner associatedComponent = this.m_Host.GetDesigner((IComponent) DragDestination) as ParentControlDesigner;
          if (associatedComponent != null)
          {
            // CreateTool(ToolboxItem, Point) is not public, so it is looked up by reflection on
            // the designer's runtime type; if it is not found, the Copy drop does nothing.
            MethodInfo method = associatedComponent.GetType().GetMethod("CreateTool", BindingFlags.Instance | BindingFlags.NonPublic, (Binder) null, new Type[2]
            {
              typeof (ToolboxItem),
              typeof (Point)
            }, (ParameterModifier[]) null);
            if (method != (MethodInfo) null)
            {
              // The dragged item is passed as the toolbox item, together with the drop point in
              // screen coordinates, unchanged.
              object[] parameters = new object[2]
              {
                (object) this.m_DragNodeData,
                (object) new Point(e.X, e.Y)
              };
              method.Invoke((object) associatedComponent, parameters);
            }
          }
        }
        else if (e.Effect == DragDropEffects.Link)
          this.OnBindField(DragDestination, this.m_DragNodeData);
      }
      catch
      {
        // Canceling rolls back what was done before the failure; the exception is then rethrown to
        // OnDragDrop.
        if (transaction != null)
          transaction.Cancel();
        throw;
      }
      // Only a transaction opened by this method is committed here.
      if (transaction == null)
        return;
      transaction.Commit();
    }

    /// <summary>
    /// Called when a drag operation enters the boundaries of the
    /// control associated with this behavior.
    /// </summary>
    public override void OnDragEnter(Glyph g, DragEventArgs e)
    {
      this.m_Host.Activate();
      // Only glyphs of control components start the custom handling; Copy is offered at first and
      // OnDragOver refines it.
      if (this.AllowDrag(g, e))
      {
        e.Effect = DragDropEffects.Copy;
        this.m_NodeDragDrop_IsOn = true;
      }
      else
      {
        this.m_NodeDragDrop_IsOn = false;
        base.OnDragEnter(g, e);
      }
    }

    /// <summary>
    /// Called when a drag operation leaves the boundaries of the
    /// control associated with this behavior.
    /// </summary>
    public override void OnDragLeave(Glyph g, EventArgs e)
    {
      // Leaving clears the flag, so a drop after re-entry needs a fresh OnDragEnter.
      if (this.m_NodeDragDrop_IsOn)
        this.m_NodeDragDrop_IsOn = false;
      else
        base.OnDragLeave(g, e);
    }

    /// <summary>
    /// Called when a drag operation occurs in the boundaries of the
    /// control associated with this behavior.
    /// </summary>
    public override void OnDragOver(Glyph g, DragEventArgs e)
    {
      if (this.m_NodeDragDrop_IsOn)
      {
        // Outside the root's client area the effect is None, which OnDragDrop ignores; inside,
        // DroppingTo chooses Copy or Link.
        e.Effect = this.CanDrop(new Point(e.X, e.Y)) ? this.DroppingTo(new Point(e.X, e.Y)) : DragDropEffects.None;
      }
      else
      {
        base.OnDragOver(g, e);
      }
    }

    /// <summary>
    /// Walks down from parent to the deepest visible child under the screen point that is either a
    /// component of the designer container or sited in a nested container. It returns the current
    /// parent when there is no child or the child fails both tests. It throws if the host, its
    /// container or the component list is null.
    /// </summary>
    internal static Control FindDropTarget(
      IDesignerHost Host,
      Control parent,
      Point Location)
    {
      if (Host == null || Host.Container == null || Host.Container.Components == null)
        throw new Exception("Unexpected null element.");
      // GetChildAtPoint takes coordinates relative to the current parent, so the screen point is
      // converted at every level.
      Point client = parent.PointToClient(Location);
      Control childAtPoint = parent.GetChildAtPoint(client, GetChildAtPointSkip.Invisible);
      return childAtPoint == null || !DataDropBehavior.ContainsComponent(Host, childAtPoint) && !(childAtPoint.Container is INestedContainer) ? parent : DataDropBehavior.FindDropTarget(Host, childAtPoint, Location);
    }

    /// <summary>
    /// Returns Link only for a single table or column dropped on a non-root control whose
    /// properties can take it; the root, several items and everything else give Copy. For example,
    /// a table with a relation on a control with DataSource but no DataMember gives Copy.
    /// </summary>
    private DragDropEffects DroppingTo(Point p)
    {
      Control dragDestination = DataDropBehavior.FindDropTarget(this.m_Host, this.m_RootControl, p);
      if (dragDestination == null)
        return DragDropEffects.None;
      if (dragDestination != this.m_RootControl)
      {
        if (this.m_DragNodeData.GetComponentValues().Length != 1)
          return DragDropEffects.Copy;
        if (this.m_DragNodeData.GetComponentValues()[0] is DbDataTable)
        {
          if (dragDestination.GetType().GetProperty("DataSource") == (PropertyInfo) null)
            return DragDropEffects.Copy;
          return this.m_DragNodeData.GetComponentRelations()[0] != null && dragDestination.GetType().GetProperty("DataMember") == (PropertyInfo) null ? DragDropEffects.Copy : DragDropEffects.Link;
        }
        if (this.m_DragNodeData.GetComponentValues()[0] is DataColumn)
        {
          PropertyInfo property1 = dragDestination.GetType().GetProperty("DataBindings");
          if (property1 == (PropertyInfo) null)
            return DragDropEffects.Copy;
          // Expression and parent-relation columns in a DataSet need a list control: DataSource,
          // DisplayMember and ValueMember must exist and DataBindings must return a value,
          // matching the test BindColumn makes.
          if (this.m_DragNodeData.GetComponentNames()[0] == "ExpressionColumn" || this.m_DragNodeData.GetComponentNames()[0] == "ParentRelationColumn")
          {
            if (((DataColumn) this.m_DragNodeData.GetComponentValues()[0]).Table.DataSet != null)
            {
              PropertyInfo property2 = dragDestination.GetType().GetProperty("DataSource");
              PropertyInfo property3 = dragDestination.GetType().GetProperty("DisplayMember");
              PropertyInfo property4 = dragDestination.GetType().GetProperty("ValueMember");
              if (property2 == (PropertyInfo) null || property3 == (PropertyInfo) null || property4 == (PropertyInfo) null || property1.GetValue((object) dragDestination, (object[]) null) == null)
                return DragDropEffects.Copy;
              return DragDropEffects.Link;
            }
          }
          // Other columns need a DefaultBindingPropertyAttribute with a non-empty name, because
          // BindColumn binds to that property.
          string str = string.Empty;
          object[] customAttributes = dragDestination.GetType().GetCustomAttributes(typeof (DefaultBindingPropertyAttribute), true);
          if (customAttributes == null || customAttributes.Length == 0)
            return DragDropEffects.Copy;
          str = ((DefaultBindingPropertyAttribute) customAttributes[0]).Name;
          if (str == null || str == string.Empty || property1.GetValue((object) dragDestination, (object[]) null) == null)
            return DragDropEffects.Copy;
          return DragDropEffects.Link;
        }
        return DragDropEffects.Copy;
      }
      return DragDropEffects.Copy;
    }

    private bool AllowDrag(Glyph g, DragEventArgs e)
    {
      // Only glyphs whose related component is a Control qualify; any other drag is left to the
      // base behavior.
      return g is ComponentGlyph && ((ComponentGlyph) g).RelatedComponent is Control;
    }

    private bool CanDrop(Point p)
    {
      // Converts the screen point to the root's client coordinates and tests it against the root's
      // client rectangle.
      Point client = this.m_RootControl.PointToClient(p);
      return this.m_RootControl.ClientRectangle.Contains(client);
    }

    /// <summary>
    /// Returns a value indicating whether the specified control is a component of the designer container.
    /// </summary>
    internal static bool ContainsComponent(IDesignerHost This, Control control)
    {
      // Compares by reference against each component of the container in turn.
      foreach (object component in This.Container.Components)
      {
        if (component == control)
          return true;
      }
      return false;
    }

    private bool RequiresDataLink(DataTable table, DataComponentToolboxItem Source)
    {
      // A DataLink is needed when the table, or its DataSet if it has one, is sited in a container
      // other than this host, or when the item asks for data links. The table or DataSet must be
      // sited, since Site.Container is read directly.
      return table.DataSet == null && table.Site.Container != this.m_Host || (table.DataSet != null && table.DataSet.Site.Container != this.m_Host || Source.GetUseDataLinks());
    }

    private void OnBindField(Control Destination, DataComponentToolboxItem Source)
    {
      // Needs exactly one non-null value; a table goes to BindTable, a column to BindColumn, and
      // any other type is ignored.
      if (Destination == null || Source.GetComponentValues() == null || Source.GetComponentValues().Length != 1 || Source.GetComponentValues()[0] == null)
        return;
      if (Source.GetComponentValues()[0] is DataTable)
        this.BindTable(Destination, Source);
      else if (Source.GetComponentValues()[0] is DataColumn)
        this.BindColumn(Destination, Source);
    }

    /// <summary>
    /// Sets the destination's DataSource, and also its DataMember to the relation name when the
    /// item has a relation. If the control lacks DataMember in that case, a warning is shown and
    /// nothing is bound.
    /// </summary>
    private void BindTable(Control Destination, DataComponentToolboxItem Source)
    {
      PropertyInfo dataSourceProperty = Destination.GetType().GetProperty("DataSource");
      if (dataSourceProperty == (PropertyInfo) null)
        return;
      DataRelation relation = Source.GetComponentRelations()[0];
      PropertyInfo dataMemberProperty = (PropertyInfo) null;
      if (relation != null)
      {
        dataMemberProperty = Destination.GetType().GetProperty("DataMember");
        if (dataMemberProperty == (PropertyInfo) null)
        {
          MessageBox.Show(Destination.Name + " control does not have DataMember property", "Devart DataSet Manager", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          return;
        }
      }
      DataTable table = (DataTable) Source.GetComponentValues()[0];
      IListSource dataSource = (IListSource) table;
      if (this.RequiresDataLink(table, Source))
      {
        Devart.Data.DataLink dataLink = (Devart.Data.DataLink) null;
        // Reuses an existing DataLink over the same table whose DataMember equals the relation
        // name, or is empty when there is no relation, so repeated drops share one link.
        foreach (object component in this.m_Host.Container.Components)
        {
          Devart.Data.DataLink candidate = component as Devart.Data.DataLink;
          if (candidate != null && candidate.DataSource == (object) table && (relation != null && candidate.DataMember == relation.RelationName || relation == null && Utils.IsEmpty(candidate.DataMember)))
          {
            dataLink = candidate;
            break;
          }
        }
        if (dataLink == null)
        {
          dataLink = new Devart.Data.DataLink();
          dataLink.DataSource = (object) table;
          if (relation != null)
          {
            dataLink.DataMember = relation.RelationName;
            // A new link is named from the relation name or the table name plus "Link", e.g. table
            // Orders gives OrdersLink, passed through DesignHelpers.GetUniqueName.
            this.m_Host.Container.Add((IComponent) dataLink, DesignHelpers.GetUniqueName(this.m_Host, relation.RelationName + "Link"));
          }
          else
            this.m_Host.Container.Add((IComponent) dataLink, DesignHelpers.GetUniqueName(this.m_Host, table.TableName + "Link"));
        }
        dataSource = dataLink;
      }
      // Source and member are cleared first, then the new source is set before the relation name,
      // so the member is always applied against the new source.
      dataSourceProperty.SetValue((object) Destination, (object) null, (object[]) null);
      if (dataMemberProperty != (PropertyInfo) null)
        dataMemberProperty.SetValue((object) Destination, (object) null, (object[]) null);
      dataSourceProperty.SetValue((object) Destination, (object) dataSource, (object[]) null);
      if (relation != null)
        dataMemberProperty.SetValue((object) Destination, (object) relation.RelationName, (object[]) null);
    }

    /// <summary>
    /// Binds one column: expression and parent-relation columns in a DataSet become a lookup on a
    /// list control, and other columns bind to the control's default binding property.
    /// </summary>
    private void BindColumn(Control Destination, DataComponentToolboxItem Source)
    {
      DataColumn column = (DataColumn) Source.GetComponentValues()[0];
      PropertyInfo bindingsProperty = Destination.GetType().GetProperty("DataBindings");
      if (bindingsProperty == (PropertyInfo) null)
        return;
      DataRelation relation = Source.GetComponentRelations()[0];
      string kind = Source.GetComponentNames()[0];
      IListSource bindingSource;
      // The binding source is the column's own table when there is no relation, the relation's
      // child table for a parent-relation column, and the parent table otherwise.
      if (relation == null)
        bindingSource = (IListSource) column.Table;
      else if (kind == "ParentRelationColumn")
      {
        if (relation.ParentColumns.Length != 1 || relation.ChildColumns.Length != 1)
        {
          MessageBox.Show("ParentRelation must have 1 ParentColumn and 1 ChildColumn.", "Devart DataSet Manager", MessageBoxButtons.OK, MessageBoxIcon.Hand);
          return;
        }
        bindingSource = (IListSource) relation.ChildTable;
      }
      else
        bindingSource = (IListSource) relation.ParentTable;
      DataTable table = (DataTable) bindingSource;
      bool usesDataLink = false;
      if (this.RequiresDataLink(table, Source))
      {
        usesDataLink = true;
        // A parent-relation column's link has an empty DataMember, because its source is already
        // the child table; other related columns link through the relation name.
        bool memberByRelation = relation != null && kind != "ParentRelationColumn";
        Devart.Data.DataLink dataLink = (Devart.Data.DataLink) null;
        foreach (object component in this.m_Host.Container.Components)
        {
          Devart.Data.DataLink candidate = component as Devart.Data.DataLink;
          if (candidate != null && candidate.DataSource == (object) table && (memberByRelation && candidate.DataMember == relation.RelationName || !memberByRelation && Utils.IsEmpty(candidate.DataMember)))
          {
            dataLink = candidate;
            break;
          }
        }
        if (dataLink == null)
        {
          dataLink = new Devart.Data.DataLink();
          dataLink.DataSource = (object) table;
          if (memberByRelation)
          {
            dataLink.DataMember = relation.RelationName;
            this.m_Host.Container.Add((IComponent) dataLink, DesignHelpers.GetUniqueName(this.m_Host, relation.RelationName + "Link"));
          }
          else
            this.m_Host.Container.Add((IComponent) dataLink, DesignHelpers.GetUniqueName(this.m_Host, table.TableName + "Link"));
        }
        bindingSource = dataLink;
      }
      PropertyInfo dataSourceProperty = Destination.GetType().GetProperty("DataSource");
      PropertyInfo displayMemberProperty = Destination.GetType().GetProperty("DisplayMember");
      PropertyInfo valueMemberProperty = Destination.GetType().GetProperty("ValueMember");
      ControlBindingsCollection bindings = (ControlBindingsCollection) bindingsProperty.GetValue((object) Destination, (object[]) null);
      // A control counts as a list control when it has DataSource, DisplayMember and ValueMember
      // properties and DataBindings returns a collection.
      bool isListControl = dataSourceProperty != (PropertyInfo) null && displayMemberProperty != (PropertyInfo) null && valueMemberProperty != (PropertyInfo) null && bindings != null;
      if (isListControl)
      {
        // Clears any earlier lookup: the display member and source first, then a SelectedValue
        // binding, then the value member.
        displayMemberProperty.SetValue((object) Destination, (object) null, (object[]) null);
        dataSourceProperty.SetValue((object) Destination, (object) null, (object[]) null);
        if (bindings["SelectedValue"] != null)
          bindings.Remove(bindings["SelectedValue"]);
        valueMemberProperty.SetValue((object) Destination, (object) null, (object[]) null);
      }
      string bindingProperty = string.Empty;
      object[] customAttributes = Destination.GetType().GetCustomAttributes(typeof (DefaultBindingPropertyAttribute), true);
      if (customAttributes != null && customAttributes.Length != 0)
        bindingProperty = ((DefaultBindingPropertyAttribute) customAttributes[0]).Name;
      // An existing binding on the default property is removed so that the new binding replaces
      // it.
      if (!string.IsNullOrEmpty(bindingProperty) && bindings[bindingProperty] != null)
        bindings.Remove(bindings[bindingProperty]);
      if ((kind == "ExpressionColumn" || kind == "ParentRelationColumn") && column.Table.DataSet != null)
      {
        // Non-list controls get no binding for these columns, even when they have a default
        // binding property.
        if (!isListControl)
          return;
        IListSource lookupSource;
        string displayMember;
        DataRelation lookupRelation;
        if (kind == "ExpressionColumn")
        {
          string relationName;
          // DesignHelpers.ParseParentExpression gives the display column and an optional relation
          // name from the column's Expression; without a display column nothing is bound.
          DesignHelpers.ParseParentExpression(column.Expression, out displayMember, out relationName);
          if (displayMember == null)
            return;
          if (relationName == null)
          {
            // Without a relation name, the table may have at most one parent relation, which is
            // then used; two or more throw a FormatException.
            if (column.Table.ParentRelations.Count > 1)
              throw new FormatException("This format of Expression property requires that table contains maximum 1 ParentRelation.");
            lookupRelation = column.Table.ParentRelations[0];
          }
          else
            lookupRelation = column.Table.ParentRelations[relationName];
          if (lookupRelation == null)
          {
            MessageBox.Show("Can't find relation.", "Devart DataSet Manager", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return;
          }
          lookupSource = (IListSource) lookupRelation.ParentTable;
        }
        else
        {
          if (relation == null)
          {
            MessageBox.Show("Can't find relation.", "Devart DataSet Manager", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return;
          }
          lookupSource = (IListSource) relation.ParentTable;
          displayMember = column.ColumnName;
          lookupRelation = relation;
        }
        // ValueMember and the SelectedValue binding each take one column name, so the relation
        // must have exactly one key column on each side.
        if (lookupRelation.ParentColumns.Length != 1 || lookupRelation.ChildColumns.Length != 1)
        {
          MessageBox.Show("ParentRelation must have 1 ParentColumn and 1 ChildColumn.", "Devart DataSet Manager", MessageBoxButtons.OK, MessageBoxIcon.Hand);
          return;
        }
        // Lookup DataLinks are matched by DataSource alone and get Synchronized set to false,
        // whether they are found or created.
        if (usesDataLink)
        {
          Devart.Data.DataLink lookupLink = (Devart.Data.DataLink) null;
          foreach (object component in this.m_Host.Container.Components)
          {
            Devart.Data.DataLink candidate = component as Devart.Data.DataLink;
            if (candidate != null && candidate.DataSource == (object) lookupSource)
            {
              lookupLink = candidate;
              lookupLink.Synchronized = false;
              break;
            }
          }
          if (lookupLink == null)
          {
            lookupLink = new Devart.Data.DataLink();
            lookupLink.Synchronized = false;
            lookupLink.DataSource = (object) lookupSource;
            // Spaces in the parent table name become underscores, e.g. "Order Items" gives
            // Order_ItemsLink before GetUniqueName.
            this.m_Host.Container.Add((IComponent) lookupLink, DesignHelpers.GetUniqueName(this.m_Host, lookupRelation.ParentTable.TableName.Replace(" ", "_") + "Link"));
          }
          lookupSource = lookupLink;
        }
        // Example: display column Name over relation R with parent key Id and child key CustId
        // sets DataSource to R's parent source, DisplayMember to Name, SelectedValue bound to
        // CustId, and ValueMember to Id.
        dataSourceProperty.SetValue((object) Destination, (object) lookupSource, (object[]) null);
        displayMemberProperty.SetValue((object) Destination, (object) displayMember, (object[]) null);
        bindings.Add("SelectedValue", (object) bindingSource, lookupRelation.ChildColumns[0].ColumnName);
        valueMemberProperty.SetValue((object) Destination, (object) lookupRelation.ParentColumns[0].ColumnName, (object[]) null);
        return;
      }
      if (string.IsNullOrEmpty(bindingProperty))
        return;
      // Through a DataLink or with no relation, the column name alone is the member; otherwise the
      // member is the relation name, a dot and the column name, e.g. FK_Orders.Total, resolved
      // from the parent table.
      if (relation == null || usesDataLink)
        bindings.Add(bindingProperty, (object) bindingSource, column.ColumnName);
      else
        bindings.Add(bindingProperty, (object) bindingSource, relation.RelationName + "." + column.ColumnName);
    }
  }
}
