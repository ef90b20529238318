using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Windows.Forms;

namespace Devart.Common
{
  public delegate void ComponentAddedEventHandler(IComponent component);
  public delegate void ComponentRemovedEventHandler(IComponent component);

  /// <summary>
  /// The components that have an owner (a form or control), by key "OwnerName.ComponentName", so
  /// that a component of one form can bind to one of another by name. A table of a registered
  /// DataSet is found as "OwnerName.DataSetName.TableName". Components register themselves when
  /// their Owner is set outside the designer.
  /// </summary>
  public static class GlobalComponentsCache
  {
    private static readonly List<IComponent> components = new List<IComponent>();

    public static event ComponentAddedEventHandler ComponentAdded;
    public static event ComponentRemovedEventHandler ComponentRemoved;

    public static void Add(IComponent component)
    {
      lock (components)
      {
        if (components.Contains(component))
          return;
        components.Add(component);
      }
      ComponentAddedEventHandler handler = ComponentAdded;
      if (handler != null)
        handler(component);
    }

    public static void Remove(IComponent component)
    {
      lock (components)
      {
        if (!components.Remove(component))
          return;
      }
      ComponentRemovedEventHandler handler = ComponentRemoved;
      if (handler != null)
        handler(component);
    }

    private static object GetProperty(object component, string name)
    {
      PropertyInfo property = component.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
      return property != null && property.GetIndexParameters().Length == 0 ? property.GetValue(component, null) : null;
    }

    private static string NameOf(object component)
    {
      IComponent sited = component as IComponent;
      if (sited != null && sited.Site != null)
        return sited.Site.Name;
      Control control = component as Control;
      if (control != null)
        return control.Name;
      DataTable table = component as DataTable;
      if (table != null)
        return table.TableName;
      return GetProperty(component, "Name") as string ?? string.Empty;
    }

    /// <summary>
    /// "OwnerName.Name" for a component with an owner, "DataSetKey.TableName" for a table in a
    /// DataSet, the name alone otherwise.
    /// </summary>
    public static string GetKeyString(object component)
    {
      DataTable table = component as DataTable;
      if (table != null && table.DataSet != null)
        return GetKeyString(table.DataSet) + "." + table.TableName;
      object owner = GetProperty(component, "Owner");
      string name = NameOf(component);
      return owner != null ? NameOf(owner) + "." + name : name;
    }

    /// <summary>The registered component, or the table (by table or component name) of a registered DataSet, with this key; null if none.</summary>
    public static object GetObjectByName(string key)
    {
      lock (components)
      {
        foreach (IComponent component in components)
        {
          string componentKey = GetKeyString(component);
          if (string.Equals(componentKey, key, StringComparison.OrdinalIgnoreCase))
            return component;
          DataSet dataSet = component as DataSet;
          if (dataSet != null && key.StartsWith(componentKey + ".", StringComparison.OrdinalIgnoreCase))
          {
            string tableName = key.Substring(componentKey.Length + 1);
            if (dataSet.Tables.Contains(tableName))
              return dataSet.Tables[tableName];
            // A typed set's table is also known by its component name ("Person_Contact" for
            // the table "Person Contact").
            foreach (DataTable table in dataSet.Tables)
            {
              DbDataTable named = table as DbDataTable;
              if (named != null && string.Equals(named.Name, tableName, StringComparison.OrdinalIgnoreCase))
                return table;
            }
          }
        }
      }
      return null;
    }

    public static ArrayList GetObjects(Type type)
    {
      ArrayList result = new ArrayList();
      lock (components)
      {
        foreach (IComponent component in components)
          if (type.IsInstanceOfType(component))
            result.Add(component);
      }
      return result;
    }

    /// <summary>
    /// The registered objects of type. Outside Visual Studio components carry no project, so the
    /// project name narrows nothing and all of them are returned.
    /// </summary>
    public static ArrayList GetObjects(Type type, string projectName)
    {
      return GetObjects(type);
    }
  }
}
