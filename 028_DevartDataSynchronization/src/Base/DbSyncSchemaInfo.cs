using System;

namespace Devart.Data.Synchronization.Base
{
  /// <summary>
  /// Schema version as major.minor plus optional extra text; equality and ordering use only major
  /// and minor.
  /// </summary>
  internal class DbSyncSchemaInfo : IComparable
  {
    public DbSyncSchemaInfo(int majorVersion, int minorVersion, string extendedInfo)
    {
      this.MajorVersion = majorVersion;
      this.MinorVersion = minorVersion;
      this.ExtendedInfo = extendedInfo;
      // A new instance always counts as provisioned until a caller clears the flag.
      this.IsProvisioned = true;
    }

    public int MajorVersion { get; private set; }
    public int MinorVersion { get; private set; }
    public string ExtendedInfo { get; private set; }
    public bool IsProvisioned { get; set; }


    public override string ToString()
    {
      // Example: 2, 1 and "x" give "2.1.x"; a null or empty ExtendedInfo gives "2.1".
      if (string.IsNullOrEmpty(this.ExtendedInfo))
        return string.Format("{0}.{1}", MajorVersion, MinorVersion);
      else
        return string.Format("{0}.{1}.{2}", MajorVersion, MinorVersion, this.ExtendedInfo);
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      var sv = obj as DbSyncSchemaInfo;

      // Any object that is not a DbSyncSchemaInfo becomes null here, so Equals throws
      // ArgumentNullException instead of returning false.
      this.CheckArgumentNull(sv);

      return this.MajorVersion == sv.MajorVersion && this.MinorVersion == sv.MinorVersion;
    }

    public override int GetHashCode()
    {
      // The hash uses only major and minor, as Equals does, so 2.1.a and 2.1.b hash alike.
      return unchecked(this.MajorVersion * 397 ^ this.MinorVersion);
    }

    public int CompareTo(object obj)
    {
      DbSyncSchemaInfo sv = obj as DbSyncSchemaInfo;

      this.CheckArgumentNull(sv);

      // Major decides first and minor breaks ties; for example 2.0 is greater than 1.9, and 1.3 is
      // greater than 1.2.
      if (this.MajorVersion == sv.MajorVersion && this.MinorVersion > sv.MinorVersion || this.MajorVersion > sv.MajorVersion)
      {
        return 1;
      }
      else if (this.MajorVersion == sv.MajorVersion && this.MinorVersion < sv.MinorVersion || this.MajorVersion < sv.MajorVersion)
      {
        return -1;
      }
      else
      {
        return 0;
      }
    }

    /// <summary>
    /// Equal to operator
    /// </summary>
    /// <param name="schemaInfo1">first object</param>
    /// <param name="schemaInfo2">second object</param>
    public static bool operator ==(DbSyncSchemaInfo schemaInfo1, DbSyncSchemaInfo schemaInfo2)
    {
      // Two null operands are equal; a single null operand gives false.
      if (ReferenceEquals(schemaInfo1, null))
        return ReferenceEquals(schemaInfo2, null);
      return schemaInfo1.Equals(schemaInfo2);
    }

    /// <summary>
    /// Not equal to operator
    /// </summary>
    /// <param name="schemaInfo1">first object</param>
    /// <param name="schemaInfo2">second object</param>
    public static bool operator !=(DbSyncSchemaInfo schemaInfo1, DbSyncSchemaInfo schemaInfo2)
    {
      return !(schemaInfo1 == schemaInfo2);
    }

    /// <summary>
    /// Smaller than
    /// </summary>
    /// <param name="schemaInfo1">first object</param>
    /// <param name="schemaInfo2">second object</param>
    public static bool operator <(DbSyncSchemaInfo schemaInfo1, DbSyncSchemaInfo schemaInfo2)
    {
      // Either operand being null throws, through CompareTo or the instance call.
      return schemaInfo1.CompareTo(schemaInfo2) < 0;
    }

    /// <summary>
    /// Greater than
    /// </summary>
    /// <param name="schemaInfo1">first object</param>
    /// <param name="schemaInfo2">second object</param>
    public static bool operator >(DbSyncSchemaInfo schemaInfo1, DbSyncSchemaInfo schemaInfo2)
    {
      return schemaInfo1.CompareTo(schemaInfo2) > 0;
    }

    /// <summary>
    /// Smaller than or equal to
    /// </summary>
    /// <param name="schemaInfo1">first object</param>
    /// <param name="schemaInfo2">second object</param>
    public static bool operator <=(DbSyncSchemaInfo schemaInfo1, DbSyncSchemaInfo schemaInfo2)
    {
      return schemaInfo1.CompareTo(schemaInfo2) <= 0;
    }

    /// <summary>
    /// Greater than or equal to
    /// </summary>
    /// <param name="schemaInfo1">first object</param>
    /// <param name="schemaInfo2">second object</param>
    public static bool operator >=(DbSyncSchemaInfo schemaInfo1, DbSyncSchemaInfo schemaInfo2)
    {
      return schemaInfo1.CompareTo(schemaInfo2) >= 0;
    }

    /// <exception cref="System.ArgumentNullException">When info is null</exception>
    private void CheckArgumentNull(DbSyncSchemaInfo info)
    {
      if (ReferenceEquals(info, null))
      {
        throw new ArgumentNullException("info");
      }
    }
  }
}
