/*
 * Holds ColumnInfo3 entries in insertion order and finds them by position or by name. A name
 * lookup scans linearly for an exact match, retries with the invariant upper-case form, and throws
 * if both fail.
 */
using System;
using System.Collections;
using System.Globalization;

namespace Devart.Data.Oracle
{
  internal sealed class ObjectFieldCollection : CollectionBase
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    internal ObjectFieldCollection()
    {
    }

    #endregion

    #region Properties

    public ColumnInfo3 this[string name]
    {
      get
      {
        // Example: asking for "empno" misses a field named EMPNO on the first try and finds it on
        // the second, using "EMPNO".
        ColumnInfo3 field = FindField(name);
        if (field == null)
          field = FindField(name.ToUpper(CultureInfo.InvariantCulture));
        if (field == null)
          throw new InvalidOperationException();
        return field;
      }
    }

    #endregion

    #region Methods

    internal ColumnInfo3 FindField(string name)
    {
      // Returns the first field whose name is equal, so a duplicate name later in the list is
      // never reached.
      foreach (ColumnInfo3 field in InnerList)
      {
        if (field.GetName() == name)
          return field;
      }
      return null;
    }

    internal void AddField(ColumnInfo3 field)
    {
      InnerList.Add(field);
    }

    public ColumnInfo3 this[int index]
    {
      get
      {
        return (ColumnInfo3)InnerList[index];
      }
    }

    #endregion
  }
}
