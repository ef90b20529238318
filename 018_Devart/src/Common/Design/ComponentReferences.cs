using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Reflection;

namespace Devart.Common.Design {
  // A property of one component that refers, by its GlobalComponentsCache key, to a component of
  // another designer (a DataLink bound to a table of another form's DataSet). The property is set
  // again each time a component with that key (or a DataSet holding that table) is registered, and
  // cleared when it is removed.
  internal class ComponentReferences {
    public static readonly ComponentReferences SingletonInstance = new ComponentReferences();

    private class Link {
      public object Component;
      public PropertyInfo Property;
      public string Key;
    }

    private readonly List<Link> links = new List<Link>();

    private ComponentReferences() {
      GlobalComponentsCache.ComponentAdded += delegate(IComponent component) { Resolve(component, true); };
      GlobalComponentsCache.ComponentRemoved += delegate(IComponent component) { Resolve(component, false); };
    }

    public void SetLink(object component, PropertyInfo property, string key) {
      lock (links) {
        links.RemoveAll(link => link.Component == component && link.Property == property);
        links.Add(new Link { Component = component, Property = property, Key = key });
      }
    }

    private void Resolve(object target, bool added) {
      string key = GlobalComponentsCache.GetKeyString(target);
      lock (links) {
        foreach (Link link in links)
          if (link.Key == key)
            link.Property.SetValue(link.Component, added ? target : null, null);
      }
      DataSet dataSet = target as DataSet;
      if (dataSet != null)
        foreach (DataTable table in dataSet.Tables)
          Resolve(table, added);
    }
  }
}
