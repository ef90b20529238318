using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// What a session hands back for one executed statement: the rows of its result sets, one after
  /// the other, and the count of rows it changed. OracleDataReader reads through it.
  /// </summary>
  internal interface IResultSource
  {
    int FieldCount { get; }
    string GetName(int index);
    Type GetFieldType(int index);
    OracleDbType GetOracleDbType(int index);
    /// <summary>The column as described: its size (characters for text, bytes otherwise), precision, scale, whether it is a LONG or LOB column, and its object type's name (SCHEMA.NAME; null for other types).</summary>
    void Describe(int index, out int size, out int precision, out int scale, out bool isLong, out string typeName);
    /// <summary>Fills values with the next row; false at the end of the current result set.</summary>
    bool Read(object[] values);
    bool NextResult();
    int RecordsAffected { get; }
    /// <summary>The SQL of a text command, null for a stored procedure.</summary>
    string CommandText { get; }
    void Close();
  }
}
