// Stand-in for Microsoft Sync Framework's Microsoft.Synchronization.Data.DbSyncColumnDescription
// (not served): the description of one column of a synchronized table, with the members that
// 028/020 call. It is kept in the scope configuration XML, so it serializes with XmlSerializer.
using System;

namespace Microsoft.Synchronization.Data
{
  [Serializable]
  public class DbSyncColumnDescription
  {
    /// <summary>The column name without quotes.</summary>
    public string UnquotedName { get; set; }

    /// <summary>The database type name, such as "NUMBER" or "VARCHAR2".</summary>
    public string Type { get; set; }

    /// <summary>The size written after the type, such as "50"; empty when the type takes none.</summary>
    public string Size { get; set; }

    public bool IsNullable { get; set; }

    /// <summary>True for a column of the table's primary key.</summary>
    public bool IsPrimaryKey { get; set; }
  }
}
