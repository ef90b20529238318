/*
 * Maps string flags to types using two lists that Add keeps in step, so index i in one matches
 * index i in the other. Lookups in either direction scan from the start and return the first
 * match, or null if there is none.
 */
using System;
using System.Collections;

#nullable disable
namespace Devart.Common.Vs
{
  /// <summary>
  /// Associates flags and writable data type meta-class properties.
  /// </summary>
  internal class NameTypeMap
  {
    private ArrayList m_Flags;
    private ArrayList m_Classes;

    public NameTypeMap()
    {
      this.m_Flags = new ArrayList();
      this.m_Classes = new ArrayList();
    }

    public ArrayList Names => this.m_Flags;

    public ArrayList Types => this.m_Classes;

    public void Add(string flag, Type metaclass)
    {
      this.m_Flags.Add((object)flag);
      this.m_Classes.Add((object)metaclass);
    }

    public Type this[int Index] => (Type)this.m_Classes[Index];

    /// <summary>
    /// Types are compared by reference, so only the identical Type object matches.
    /// </summary>
    public string NameFor(Type metaclass)
    {
      for (int index = 0; index < this.Count; ++index)
      {
        if (this.m_Classes[index] == (object)metaclass)
          return (string)this.m_Flags[index];
      }
      return (string)null;
    }

    public Type TypeFor(string flag)
    {
      for (int index = 0; index < this.Count; ++index)
      {
        // Flags are compared by string value; with duplicate flags, the earliest entry wins.
        if ((string)this.m_Flags[index] == flag)
          return (Type)this.m_Classes[index];
      }
      return (Type)null;
    }

    /// <summary>
    /// Throws when the two lists differ in length; Add keeps them equal, so this can only follow
    /// direct edits through Names or Types.
    /// </summary>
    public int Count
    {
      get
      {
        if (this.m_Classes.Count != this.m_Flags.Count)
          throw new Exception("Sizes must be equal");
        return this.m_Classes.Count;
      }
    }
  }
}
