/*
 * Backs a DbParameterCollection with a plain list of DbParameterBase items, so parameters keep
 * insertion order and duplicate names are allowed. Names are matched by exact, case-sensitive
 * string equality. Members that take a single object cast it to DbParameterBase, so any other type
 * throws InvalidCastException. The collection reports itself as growable, writable and
 * unsynchronized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace Devart.Common.Entity
{
  class ParameterCollection : System.Data.Common.DbParameterCollection
  {
    List<DbParameterBase> parameters = new List<DbParameterBase>();
    /// <summary>
    /// Private lock object handed out by SyncRoot; the collection itself never takes a lock, which
    /// matches IsSynchronized returning false.
    /// </summary>
    object syncRoot = new object();

    public void AddParameter(DbParameterBase value)
    {
      parameters.Add(value);
    }

    public void AddParameters(IEnumerable<DbParameterBase> values)
    {
      parameters.AddRange(values);
    }

    public override int Add(object value)
    {
      DbParameterBase raw = (DbParameterBase)value;
      AddParameter(raw);
      // The new item always lands at the end of the list, so its index is the count minus one.
      return parameters.Count - 1;
    }

    public override void AddRange(System.Array values)
    {
      // OfType silently skips elements that are not DbParameterBase, nulls included, instead of
      // throwing the way Add does.
      parameters.AddRange(values.OfType<DbParameterBase>());
    }

    public override void Clear()
    {
      parameters.Clear();
    }

    public override bool Contains(string value)
    {
      return parameters.Any(p => p.ParameterName == value);
    }

    public override bool Contains(object value)
    {
      DbParameterBase typedValue = (DbParameterBase)value;
      return parameters.Contains(typedValue);
    }

    public override void CopyTo(Array array, int index)
    {
      // Copies every item starting at the destination index; Array.Copy throws if the destination
      // has too little room past that index.
      System.Array.Copy(parameters.ToArray(), 0, array, index, parameters.Count);
    }

    public override int Count
    {
      get { return parameters.Count; }
    }

    public override System.Collections.IEnumerator GetEnumerator()
    {
      return parameters.GetEnumerator();
    }

    protected override System.Data.Common.DbParameter GetParameter(string parameterName)
    {
      // Single throws when the name is missing and also when it appears more than once, so
      // duplicate names break lookup by name.
      return parameters.Single(p => p.ParameterName == parameterName);
    }

    protected override System.Data.Common.DbParameter GetParameter(int index)
    {
      return parameters[index];
    }

    public override int IndexOf(string parameterName)
    {
      // Gives the first item with this name, or -1 when there is none.
      return parameters.FindIndex(p => p.ParameterName == parameterName);
    }

    public override int IndexOf(object value)
    {
      DbParameterBase typedValue = (DbParameterBase)value;
      return parameters.IndexOf(typedValue);
    }

    public override void Insert(int index, object value)
    {
      DbParameterBase typedValue = (DbParameterBase)value;
      parameters.Insert(index, typedValue);
    }

    public override bool IsFixedSize
    {
      get { return false; }
    }

    public override bool IsReadOnly
    {
      get { return false; }
    }

    public override bool IsSynchronized
    {
      get { return false; }
    }

    public override void Remove(object value)
    {
      DbParameterBase typedValue = (DbParameterBase)value;
      parameters.Remove(typedValue);
    }

    public override void RemoveAt(string parameterName)
    {
      // A missing name yields index -1, which List.RemoveAt rejects with
      // ArgumentOutOfRangeException. With duplicate names, only the first one is removed.
      parameters.RemoveAt(IndexOf(parameterName));
    }

    public override void RemoveAt(int index)
    {
      parameters.RemoveAt(index);
    }

    protected override void SetParameter(string parameterName, System.Data.Common.DbParameter value)
    {
      DbParameterBase typedValue = (DbParameterBase)value;
      // Replaces the first item with this name; a missing name gives index -1, and the list
      // indexer then throws ArgumentOutOfRangeException.
      parameters[IndexOf(parameterName)] = typedValue;
    }

    protected override void SetParameter(int index, System.Data.Common.DbParameter value)
    {
      DbParameterBase typedValue = (DbParameterBase)value;
      parameters[index] = typedValue;
    }

    public override object SyncRoot
    {
      get { return syncRoot; }
    }
  }
}
