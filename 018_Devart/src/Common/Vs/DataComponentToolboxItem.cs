/*
 * Design-time toolbox item that, when dropped on a form, builds data-bound controls for DataSet
 * tables or columns. The constructor copies each node's owner, relation, control type and kind
 * string into four parallel arrays that share one index. CreateComponentsCore walks those arrays.
 * A table entry yields one control bound through DataSource and DataMember. A column entry yields
 * a control and a caption Label, bound through DataBindings or set up as a lookup list. Either
 * kind may bind through a DataLink that is reused or added to the host container.
 * ToolboxComponentsCreated then lays out the returned controls and labels.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using Devart.Data;
using Devart.Data.Design;

namespace Devart.Common.Vs {
  // 015 holds a namespace Devart.Common.Devart, which would hide the root Devart here.
  using Devart = global::Devart;

  /// <summary>
  /// The four arrays share one index, so entry i is described by components[i], relations[i],
  /// ctrlTypes[i] and errCtrlName[i]; entries whose owner is neither a DataTable nor a DataColumn
  /// produce nothing.
  /// </summary>
  internal class DataComponentToolboxItem : System.Drawing.Design.ToolboxItem {
    private object[] components = null;
    private System.Data.DataRelation[] relations = null;
    private System.Type[] ctrlTypes = null;
    /// <summary>
    /// Holds each node's Kind string; "ParentRelationColumn" and "ExpressionColumn" select the
    /// special binding paths below.
    /// </summary>
    private string[] errCtrlName = null;
    private bool useDataLinks;

    /// <summary>
    /// Every item in columns must be a DataSetNodeTag, because each is cast without a check.
    /// </summary>
    public DataComponentToolboxItem(ArrayList columns) {
      components = new object[columns.Count];
      ctrlTypes = new Type[columns.Count];
      errCtrlName = new string[columns.Count];
      relations = new System.Data.DataRelation[ columns.Count ];

      for(int i = 0; i < columns.Count; i++) {
        if (((DataSetNodeTag)columns[i]).Relation != null) {
          relations[i] = ((DataSetNodeTag)columns[i]).Relation;
        }
        else {
          relations[i] = null;
        }
        components[i] = ((DataSetNodeTag)columns[i]).Owner;
        ctrlTypes[i] = ((DataSetNodeTag)columns[i]).ColumnType;
        errCtrlName[i] = ((DataSetNodeTag)columns[i]).Kind;
      }
      // Read once here, so a later change to the always-use-link setting does not affect an item
      // that already exists.
      useDataLinks = DataSetManagerControl.GetAlwaysUseDataLink();
    }

    protected override System.ComponentModel.IComponent[] CreateComponentsCore(IDesignerHost host) {
      // This local array shadows the field, so this.components below always means the node owners;
      // the local grows by two for each column that gets a control.
      System.ComponentModel.IComponent[] components = new System.ComponentModel.IComponent[0];

      // Set only in the column branch; when true, the column is bound through a DataLink, so the
      // binding path is the bare column name.
      bool sameContainerOrInternal;

      for(int i = 0; i < this.components.Length; i++)
        if (this.components[i] != null) {
          PropertyInfo dsProp;
          PropertyInfo dmProp;
          System.Data.DataTable dt2;
          System.ComponentModel.IListSource ds2;
          ConstructorInfo conInfo;
          object component;
          Devart.Data.DataLink link;

          if (this.components[i] is System.Data.DataTable) {
            // A control type with no DataSource property cannot be bound, so the entry is skipped.
            dsProp = ctrlTypes[i].GetProperty("DataSource");
            if (dsProp == null)
              continue;
            dmProp = null;
            // DataMember is required only when the node is a relation, because the relation name
            // goes there.
            if (relations[i] != null) {
              dmProp = ctrlTypes[i].GetProperty("DataMember");
              if (dmProp == null) {
                MessageBox.Show(errCtrlName[i] + "control does not have DataMember property",
                  "Devart DataSet Manager", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Warning);
                continue;
              }
            }

            dt2 = (System.Data.DataTable)this.components[i];
            ds2 = dt2;

            // A DataLink sits between the control and the data when the table, or its DataSet, is
            // sited in a container other than this host, or when the always-use setting is on. &&
            // binds tighter than ||, so each line is one alternative.
            if(dt2.DataSet == null && dt2.Site.Container != host ||
              dt2.DataSet != null && dt2.DataSet.Site.Container != host ||
              useDataLinks) {
                Devart.Data.DataLink dataLink = null;
                // An existing link is reused if its DataSource is this table and its DataMember
                // matches: the relation name for a relation node, or empty for a plain table.
                foreach(IComponent o in host.Container.Components) {
                  if (o is Devart.Data.DataLink) {
                    Devart.Data.DataLink tLink = o as Devart.Data.DataLink;
                    if (tLink.DataSource == dt2) {
                      if ((relations[i] != null) && (tLink.DataMember == relations[i].RelationName) || (relations[i] == null) && (Utils.IsEmpty(tLink.DataMember))) {
                        dataLink = tLink;
                        break;
                      }
                    }
                  }
                }

                if (dataLink == null) {
                  dataLink = new Devart.Data.DataLink();
                  dataLink.DataSource = dt2;
                  // The link's DataSource property is recorded in ComponentReferences under the
                  // table's key string from GlobalComponentsCache.
                  string keyName = GlobalComponentsCache.GetKeyString(dt2);
                  Common.Design.ComponentReferences.SingletonInstance.SetLink(dataLink,
                    dataLink.GetType().GetProperty("DataSource", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public), keyName);
                  if (relations[i] != null) {
                    dataLink.DataMember = relations[i].RelationName;
                    // For a relation named Orders_Details, the base name is Orders_DetailsLink
                    // before GetUniqueName is applied.
                    host.Container.Add(dataLink, DesignHelpers.GetUniqueName(host, relations[i].RelationName + "Link"));
                  }
                  else {
                    host.Container.Add(dataLink, DesignHelpers.GetUniqueName(host, dt2.TableName + "Link"));
                  }
                }
                ds2 = dataLink;
            }

            // Controls are created by reflection, so the type needs a public parameterless
            // constructor; without one the entry is skipped.
            conInfo = ctrlTypes[i].GetConstructor(new Type[0]);
            if (conInfo == null)
              continue;

            component = conInfo.Invoke(null);
            if (component != null) {
              dsProp.SetValue(component, ds2, null);
              // When the control binds through a DataLink, the relation name is already in the
              // link's DataMember, so the control's DataMember is set only for a direct table
              // binding.
              if (relations[i] != null && !(ds2 is Devart.Data.DataLink))
                dmProp.SetValue(component, relations[i].RelationName, null);

              SetReference(host, component);
              // A table "Order Items" with a DataGridView control gives the base name
              // Order_ItemsDataGridView.
              host.Container.Add((IComponent)component, DesignHelpers.GetUniqueName(host, dt2.TableName.Replace(" ", "_") + ctrlTypes[i].Name));

              // Returns at once with this single control, so no later entry is processed.
              return new System.ComponentModel.IComponent[1] { (System.ComponentModel.IComponent)component };
            }
          }
          else if (this.components[i] is System.Data.DataColumn) {
            System.Data.DataColumn dc = (System.Data.DataColumn)this.components[i];
            System.Reflection.PropertyInfo dbProp;
            System.ComponentModel.IListSource ds;
            System.Data.DataTable dt;
            conInfo = ctrlTypes[i].GetConstructor(new Type[0]);
            if (conInfo == null)
              continue;

            component = conInfo.Invoke(null);
            if (component == null)
              continue;

            // Column controls are bound through their DataBindings collection, so a type without
            // that property is skipped.
            dbProp = ctrlTypes[i].GetProperty("DataBindings");
            if (dbProp == null)
              continue;
            ds = null;
            // A plain column binds to its own table. A ParentRelationColumn binds to the
            // relation's child table and needs single-column keys. Any other relation node binds
            // to the parent table.
            if (relations[i] == null) {
              ds = (System.ComponentModel.IListSource)dc.Table;
            }
            else {
              if (errCtrlName[i] == "ParentRelationColumn") {
                if ((relations[i].ParentColumns.Length != 1) || (relations[i].ChildColumns.Length != 1)) {
                  MessageBox.Show("ParentRelation must have 1 ParentColumn and 1 ChildColumn.",
                    "Devart DataSet Manager", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
                  continue;
                }
                ds = (System.Data.DataTable)relations[i].ChildTable;
              } else {
                ds = (System.Data.DataTable)relations[i].ParentTable;
              }
            }
            dt = (System.Data.DataTable)ds;
            sameContainerOrInternal = false;
            // The same DataLink rule as for tables applies. A link matches when its DataMember is
            // the relation name, for relation nodes other than ParentRelationColumn, or is empty,
            // for plain columns and ParentRelationColumn.
            if (dt.DataSet == null && dt.Site.Container != host ||
                dt.DataSet != null && dt.DataSet.Site.Container != host ||
                useDataLinks) {
                sameContainerOrInternal = true;
                link = null;
                foreach (IComponent o in host.Container.Components) {
                  if (o is Devart.Data.DataLink) {
                    Devart.Data.DataLink tLink = o as Devart.Data.DataLink;
                    if (tLink.DataSource == dt) {
                      if ((relations[i] != null) && (errCtrlName[i] != "ParentRelationColumn") && (tLink.DataMember == relations[i].RelationName) ||
                      ((relations[i] == null) || (relations[i] != null) && (errCtrlName[i] == "ParentRelationColumn")) && (Utils.IsEmpty(tLink.DataMember))) {
                        link = tLink;
                        break;
                      }
                    }
                  }
                }
                if (link == null) {
                  link = new Devart.Data.DataLink();
                  link.DataSource = dt;
                  string keyName = GlobalComponentsCache.GetKeyString(dt);
                  Common.Design.ComponentReferences.SingletonInstance.SetLink(link,
                    link.GetType().GetProperty("DataSource", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public), keyName);
                  if ((relations[i] != null) && (errCtrlName[i] != "ParentRelationColumn")) {
                    link.DataMember = relations[i].RelationName;
                    host.Container.Add(link, DesignHelpers.GetUniqueName(host, relations[i].RelationName + "Link"));
                  }
                  else {
                    host.Container.Add(link, DesignHelpers.GetUniqueName(host, dt.TableName + "Link"));
                  }
                }
                ds = link;
            }

            // Expression and parent-relation columns in a DataSet become lookup lists, so the
            // control needs DataSource, DisplayMember, ValueMember and a DataBindings collection.
            if ((errCtrlName[i] == "ExpressionColumn" || errCtrlName[i] == "ParentRelationColumn") && dc.Table.DataSet != null) {
                PropertyInfo dsPropInfo = ctrlTypes[i].GetProperty("DataSource");
                PropertyInfo dmPropInfo = ctrlTypes[i].GetProperty("DisplayMember");
                PropertyInfo vmPropInfo = ctrlTypes[i].GetProperty("ValueMember");
                ControlBindingsCollection cbs = (ControlBindingsCollection)dbProp.GetValue(component, null);
                if (dsPropInfo == null || dmPropInfo == null || vmPropInfo == null || cbs == null)
                  continue;
                System.ComponentModel.IListSource lookupSource = null;
                System.Data.DataRelation relation = null;
                string column;
                if (errCtrlName[i] == "ExpressionColumn") {
                  string relationName;
                  // The expression gives the displayed column and, optionally, a relation name; a
                  // null column skips the entry.
                  DesignHelpers.ParseParentExpression(dc.Expression, out column, out relationName);
                  if (column == null) {
                    continue;
                  }

                  // Without a relation name, the table's single parent relation is used. More than
                  // one throws a FormatException, which leaves this method, unlike the other
                  // failures, which show a message and skip the entry.
                  if (relationName == null) {
                    if (dc.Table.ParentRelations.Count > 1) {
                      throw new FormatException("This format of Expression property requires that table contains maximum 1 ParentRelation.");
                    }
                    relation = dc.Table.ParentRelations[0];
                  } else {
                    relation = dc.Table.ParentRelations[relationName];
                  }


                  // Looking up a name in ParentRelations gives null when no relation has that
                  // name.
                  if (relation == null) {
                    MessageBox.Show("Can't find relation.", "Devart DataSet Manager",
                      System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
                    continue;
                  }
                  lookupSource = relation.ParentTable;
                } else {
                  if (relations[i] == null) {
                    MessageBox.Show("Can't find relation.", "Devart DataSet Manager",
                      System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
                    continue;
                  }
                  lookupSource = (System.Data.DataTable)relations[i].ParentTable;
                  column = dc.ColumnName;
                  relation = relations[i];
                }

                // SelectedValue and ValueMember each carry one column, so a relation with
                // composite keys cannot drive the lookup.
                if (relation.ParentColumns.Length != 1 || relation.ChildColumns.Length != 1) {
                  MessageBox.Show("ParentRelation must have 1 ParentColumn and 1 ChildColumn.",
                    "Devart DataSet Manager", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
                  continue;
                }

                // Each lookup control gets its own new DataLink over the parent table, with
                // Synchronized set to false.
                Devart.Data.DataLink dataLink = null;
                if (dataLink == null) {
                  dataLink = new Devart.Data.DataLink();
                  dataLink.Synchronized = false;
                  dataLink.DataSource = lookupSource;
                  string keyName = GlobalComponentsCache.GetKeyString((System.Data.DataTable)lookupSource);
                  Common.Design.ComponentReferences.SingletonInstance.SetLink(dataLink,
                    dataLink.GetType().GetProperty("DataSource", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public), keyName);
                  host.Container.Add(dataLink, DesignHelpers.GetUniqueName(host, relation.ParentTable.TableName.Replace(" ", "_") + "Link"));
                }

                lookupSource = dataLink;

                // Example: Orders.CustomerID linked to Customers.ID makes the list Customers,
                // ValueMember "ID" and SelectedValue bound to "CustomerID" on ds, while
                // DisplayMember shows the parsed column.
                dsPropInfo.SetValue(component, lookupSource, null);
                dmPropInfo.SetValue(component, column, null);
                cbs.Add("SelectedValue", ds, relation.ChildColumns[0].ColumnName);
                vmPropInfo.SetValue(component, relation.ParentColumns[0].ColumnName, null);
            }
            else {
              string defBindProp = string.Empty;
              // Other controls bind their DefaultBindingProperty; a type without that attribute,
              // or whose attribute has an empty name, is skipped.
              object[] objs = ctrlTypes[i].GetCustomAttributes(typeof(DefaultBindingPropertyAttribute), true);
              if (objs == null || objs.Length == 0)
                continue;
              defBindProp = ((DefaultBindingPropertyAttribute)objs[0]).Name;
              if (defBindProp == null || defBindProp == string.Empty)
                continue;

              ControlBindingsCollection cbs = (ControlBindingsCollection)dbProp.GetValue(component, null);
              // Binding through a link, or with no relation, uses the bare column name. Otherwise
              // the path goes through the relation, as in "FK_Orders.Total".
              if (relations[i] == null || sameContainerOrInternal) {
                cbs.Add(defBindProp, ds, dc.ColumnName);
              }
              else {
                cbs.Add(defBindProp, ds, relations[i].RelationName + "." + dc.ColumnName);
              }
            }

            PropertyInfo textProp = ctrlTypes[i].GetProperty("Text");
            PropertyInfo tagP = ctrlTypes[i].GetProperty("Tag");
            // Tag carries a vertical offset of i times 25 pixels, so entry 2 gets 50.
            // ToolboxComponentsCreated adds it to Top and clears it.
            if (tagP != null)
              tagP.SetValue(component, i * 25, null);

            if (textProp != null)
              textProp.SetValue(component, "", null);

            Label label = new Label();
            label.AutoSize = true;

            // Builds the caption from the column name plus a colon, putting a space before an
            // uppercase letter that follows a lowercase one. Tracing "orderID:": at j=5, 'I'
            // follows 'r', giving "order ID:"; j then jumps past 'I', and 'D' follows uppercase
            // 'I', so no space is added.
            string name = dc.ColumnName + ":";
            if (name != name.ToLower()) {
              for(int j = 1; j < name.Length; j++) {
                if (name[j].ToString().ToLower() != name[j].ToString()) {
                  if (name[j - 1].ToString().ToLower() == name[j - 1].ToString()) {
                    if (name[j - 1].ToString() != " ")
                      name = name.Insert(j, " ");
                  }
                  j++;
                }
              }
            }

            label.Text = name;
            // A non-null Tag marks this as a caption label; the layout handler restores Text from
            // it and then clears it.
            label.Tag = name;

            SetReference(host, component);
            host.Container.Add((System.ComponentModel.IComponent)component, DesignHelpers.GetUniqueName(host, dc.ColumnName.Replace(" ", "_") + ctrlTypes[i].Name));
            host.Container.Add(label, DesignHelpers.GetUniqueName(host, dc.ColumnName.Replace(" ", "_") + "Label"));

            // The layout handler runs when the base ToolboxItem raises ComponentsCreated after
            // creating the components.
            this.ComponentsCreated += new ToolboxComponentsCreatedEventHandler(ToolboxComponentsCreated);

            // The control and then its label are appended, so the result holds control and label
            // pairs in entry order. The handler depends on this order, because each label takes
            // the offset of the control just before it.
            System.ComponentModel.IComponent[] clist = new System.ComponentModel.IComponent[ components.Length + 2];
            components.CopyTo(clist, 0);
            clist[ components.Length] = (System.ComponentModel.IComponent)component;
            clist[clist.Length - 1] = label;
            components = clist;
          }
        }

      return components;
    }

    /// <summary>
    /// Adds project references to the control's assembly and to every assembly it references, by
    /// simple name; nothing happens when there is no DTE service or no current project.
    /// </summary>
    private void SetReference(IDesignerHost host, object obj) {
      EnvDTE._DTE dte = host.GetService(typeof(EnvDTE._DTE)) as EnvDTE._DTE;
      if (dte != null) {
        IDesignerHost ih;
        Common.Design.IIdeProject Project;
        string pn;
        Common.Design.VsIdeProject.GetCurrentProject(dte, out ih, out Project, out pn);
        if (Project != null)
        {
          Project.AddReference(obj.GetType().Assembly.GetName().Name);
          foreach (AssemblyName an in obj.GetType().Assembly.GetReferencedAssemblies())
            Project.AddReference(an.Name);
        }
      }
    }

    /// <summary>
    /// The first pass restores caption labels and finds the widest, adding a 5-pixel gap. With a
    /// widest label of 60, every other component moves 65 pixels right. Those components then move
    /// down by their Tag offset, and each following label moves down by 3 plus that offset.
    /// </summary>
    private void ToolboxComponentsCreated(object sender, ToolboxComponentsCreatedEventArgs args) {
      object topToAdd = null;
      int labelWidth = 0;
      for(int i = 0; i < args.Components.Length; i++) {
        Label l = args.Components[i] as Label;
        if (l != null && l.DataBindings.Count == 0 && l.Tag != null) {
          l.Text = (string)l.Tag;
          int w = l.Width;
          if (w > labelWidth)
            labelWidth = w;
        }
      }
      if (labelWidth != 0)
        labelWidth += 5;
      for(int i = 0; i < args.Components.Length; i++) {        
        Label l = args.Components[i] as Label;
        if (l != null && l.DataBindings.Count == 0) {
          if (l.Tag != null) {
            l.Text = (string)l.Tag;
            l.Tag = null;
            l.Top = l.Top + 3;
            if(topToAdd != null)
              l.Top = l.Top + (int)topToAdd;
          }
        }
        else {
          PropertyInfo top = args.Components[i].GetType().GetProperty("Top");
          PropertyInfo left = args.Components[i].GetType().GetProperty("Left");
          PropertyInfo tag = args.Components[i].GetType().GetProperty("Tag");
          PropertyInfo text = args.Components[i].GetType().GetProperty("Text");
          if (text != null)
            text.SetValue(args.Components[i], "", null);
          if (left != null) {
            // Left and Top are cast straight to int, so such properties must be of type int.
            int cLeft = (int)left.GetValue(args.Components[i], null);
            left.SetValue(args.Components[i], cLeft + labelWidth, null);
          }

          if (top != null && tag != null) {
            int cTop = (int)top.GetValue(args.Components[i], null);
            topToAdd = tag.GetValue(args.Components[i], null);
            if (topToAdd != null) {
              top.SetValue(args.Components[i], cTop + (int)topToAdd, null);
              tag.SetValue(args.Components[i], null, null);
            }
          }
        }
      }
    }

    /// <summary>
    /// These accessors return the field arrays themselves, so callers share them with this item.
    /// </summary>
    internal object[] GetComponentValues() {
      return components;
    }

    internal System.Data.DataRelation[] GetComponentRelations() {
      return relations;
    }

    internal System.Type[] GetComponentTypes() {
      return ctrlTypes;
    }

    internal string[] GetComponentNames() {
      return errCtrlName;
    }

    internal bool GetUseDataLinks() {
      return useDataLinks;
    }
  }
}
