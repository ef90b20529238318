/*
 * Keeps an ordered list of DistinguishedName objects in an ArrayList and forwards most members
 * straight to it. Add, Insert, the indexer setter, Contains and IndexOf reject null with
 * ArgumentNullException, while Remove and RemoveAt pass their argument through unchecked. Clone
 * builds a new instance through the internal constructor, which copies the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Devart.Security
{
  internal class TrustEntryCollection : IEnumerable, ICloneable
  {
    private ArrayList items;

    public TrustEntryCollection()
    {
      items = new ArrayList();
    }

    internal TrustEntryCollection(ArrayList list)
    {
      if (list == null)
      {
        throw new ArgumentNullException();
      }
      // ArrayList.Clone is shallow: the new list can be changed without affecting the source, but
      // both lists share the same DistinguishedName objects.
      items = (ArrayList)(list.Clone());
    }

    public bool IsFixedSize { get { return items.IsFixedSize; } }

    public bool IsReadOnly { get { return items.IsReadOnly; } }

    public DistinguishedName this[int index]
    {
      get { return (DistinguishedName)(items[index]); }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException();
        }
        items[index] = value;
      }
    }

    public int Add(DistinguishedName value)
    {
      if (value == null)
      {
        throw new ArgumentNullException();
      }
      // Returns the zero-based position of the appended item, for example 0 for the first Add on
      // an empty collection.
      return items.Add(value);
    }

    public void Clear()
    {
      items.Clear();
    }

    public bool Contains(DistinguishedName value)
    {
      if (value == null)
      {
        throw new ArgumentNullException();
      }
      // ArrayList matches elements with Equals, so the result depends on how DistinguishedName
      // defines equality.
      return items.Contains(value);
    }

    public int IndexOf(DistinguishedName value)
    {
      if (value == null)
      {
        throw new ArgumentNullException();
      }
      return items.IndexOf(value);
    }

    public void Insert(int index, DistinguishedName value)
    {
      if (value == null)
      {
        throw new ArgumentNullException();
      }
      items.Insert(index, value);
    }

    public void Remove(DistinguishedName value)
    {
      items.Remove(value);
    }

    public void RemoveAt(int index)
    {
      items.RemoveAt(index);
    }

    public int Count { get { return items.Count; } }

    public bool IsSynchronized { get { return items.IsSynchronized; } }

    public object SyncRoot { get { return items.SyncRoot; } }

    public void CopyTo(Array array, int index)
    {
      items.CopyTo(array, index);
    }

    public IEnumerator GetEnumerator()
    {
      return items.GetEnumerator();
    }

    public object Clone()
    {
      return new TrustEntryCollection(items);
    }
  }
}
