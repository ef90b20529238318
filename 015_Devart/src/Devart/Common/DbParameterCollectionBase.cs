using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// A list of parameters of one provider type; names match case-insensitively and with or without
  /// the ':' or '@' prefix. The owning command, if any, is told of changes through Refresh.
  /// </summary>
  public abstract class DbParameterCollectionBase : DbParameterCollection
  {
    private readonly List<DbParameter> items = new List<DbParameter>();

    protected abstract Type ParameterType { get; }
    protected abstract DbCommandBase CommandOwner { get; }

    protected virtual void ValidateParameter(object item)
    {
      if (item == null || !ParameterType.IsInstanceOfType(item))
        throw new ArgumentException("Invalid parameter type.");
    }

    /// <summary>Called after every change to the list.</summary>
    protected virtual void Refresh()
    {
    }

    /// <summary>Called before value replaces the parameter at index.</summary>
    protected virtual void ApplyCursorRule(int index, DbParameter value)
    {
    }

    private static string Bare(string name)
    {
      if (!string.IsNullOrEmpty(name) && (name[0] == ':' || name[0] == '@'))
        return name.Substring(1);
      return name;
    }

    public override int Count
    {
      get { return items.Count; }
    }

    public override object SyncRoot
    {
      get { return ((ICollection)items).SyncRoot; }
    }

    public override int Add(object value)
    {
      ValidateParameter(value);
      items.Add((DbParameter)value);
      Refresh();
      return items.Count - 1;
    }

    public override void AddRange(Array values)
    {
      foreach (object value in values)
        Add(value);
    }

    public override void Clear()
    {
      items.Clear();
      Refresh();
    }

    public override bool Contains(object value)
    {
      return items.Contains(value as DbParameter);
    }

    public override bool Contains(string value)
    {
      return IndexOf(value) >= 0;
    }

    public override void CopyTo(Array array, int index)
    {
      ((ICollection)items).CopyTo(array, index);
    }

    public override IEnumerator GetEnumerator()
    {
      return items.GetEnumerator();
    }

    public override int IndexOf(object value)
    {
      return items.IndexOf(value as DbParameter);
    }

    public override int IndexOf(string parameterName)
    {
      string name = Bare(parameterName);
      for (int i = 0; i < items.Count; i++)
        if (string.Equals(Bare(items[i].ParameterName), name, StringComparison.OrdinalIgnoreCase))
          return i;
      return -1;
    }

    public override void Insert(int index, object value)
    {
      ValidateParameter(value);
      items.Insert(index, (DbParameter)value);
      Refresh();
    }

    public override void Remove(object value)
    {
      items.Remove(value as DbParameter);
      Refresh();
    }

    public override void RemoveAt(int index)
    {
      items.RemoveAt(index);
      Refresh();
    }

    public override void RemoveAt(string parameterName)
    {
      RemoveAt(CheckedIndex(parameterName));
    }

    private int CheckedIndex(string parameterName)
    {
      int index = IndexOf(parameterName);
      if (index < 0)
        throw new IndexOutOfRangeException("Parameter '" + parameterName + "' not found.");
      return index;
    }

    protected override DbParameter GetParameter(int index)
    {
      return items[index];
    }

    protected override DbParameter GetParameter(string parameterName)
    {
      return items[CheckedIndex(parameterName)];
    }

    protected override void SetParameter(int index, DbParameter value)
    {
      ValidateParameter(value);
      ApplyCursorRule(index, value);
      items[index] = value;
      Refresh();
    }

    protected override void SetParameter(string parameterName, DbParameter value)
    {
      SetParameter(CheckedIndex(parameterName), value);
    }
  }
}
