using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Data reader the entity provider hands to Entity Framework: it wraps the provider's reader and
  /// reads each column as the primitive type the command's result columns expect.
  /// </summary>
  internal abstract class CommandReader : DbDataReader
  {
    /// <summary>
    /// The provider's reader.
    /// </summary>
    protected readonly DbDataReader acn;

    /// <summary>
    /// The expected type of each result column, by ordinal; null when the command has none.
    /// </summary>
    protected readonly List<TypedExpression> aco;

    protected CommandReader(DbDataReader reader, List<TypedExpression> columns)
    {
      ArgumentGuard.RequireNotNull(reader, "reader");
      acn = reader;
      aco = columns;
    }

    public List<TypedExpression> Attributes()
    {
      return aco;
    }

    /// <summary>
    /// The value as the provider's reader gives it, before any conversion.
    /// </summary>
    public object GetProviderValue(int ordinal)
    {
      return acn.GetValue(ordinal);
    }

    /// <summary>
    /// The provider's table type that ToDataTable fills.
    /// </summary>
    protected abstract DbDataTable CreateDataTable();

    /// <summary>
    /// Reads the remaining rows into a new table of the provider's type.
    /// </summary>
    public DbDataTable ToDataTable()
    {
      DbDataTable table = CreateDataTable();
      table.Load(this);
      return table;
    }

    /// <summary>
    /// Reads a column; by default as the provider's reader gives it.
    /// </summary>
    protected virtual object ReadValue(int ordinal)
    {
      return acn.GetValue(ordinal);
    }

    protected virtual TimeSpan ReadTimeSpan(int ordinal)
    {
      return (TimeSpan)ReadValue(ordinal);
    }

    protected virtual DateTimeOffset ReadDateTimeOffset(int ordinal)
    {
      return (DateTimeOffset)ReadValue(ordinal);
    }

    public override object GetValue(int ordinal)
    {
      return ReadValue(ordinal);
    }

    public override int GetValues(object[] values)
    {
      int count = Math.Min(values.Length, FieldCount);
      for (int i = 0; i < count; i++)
        values[i] = ReadValue(i);
      return count;
    }

    public override object this[int ordinal] { get { return GetValue(ordinal); } }
    public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
    public override int Depth { get { return acn.Depth; } }
    public override int FieldCount { get { return acn.FieldCount; } }
    public override bool HasRows { get { return acn.HasRows; } }
    public override bool IsClosed { get { return acn.IsClosed; } }
    public override int RecordsAffected { get { return acn.RecordsAffected; } }
    public override int VisibleFieldCount { get { return acn.VisibleFieldCount; } }

    public override bool GetBoolean(int ordinal) { return acn.GetBoolean(ordinal); }
    public override byte GetByte(int ordinal) { return acn.GetByte(ordinal); }
    public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return acn.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
    public override char GetChar(int ordinal) { return acn.GetChar(ordinal); }
    public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return acn.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
    public override string GetDataTypeName(int ordinal) { return acn.GetDataTypeName(ordinal); }
    public override DateTime GetDateTime(int ordinal) { return acn.GetDateTime(ordinal); }
    public override decimal GetDecimal(int ordinal) { return acn.GetDecimal(ordinal); }
    public override double GetDouble(int ordinal) { return acn.GetDouble(ordinal); }
    public override Type GetFieldType(int ordinal) { return acn.GetFieldType(ordinal); }
    public override float GetFloat(int ordinal) { return acn.GetFloat(ordinal); }
    public override Guid GetGuid(int ordinal) { return acn.GetGuid(ordinal); }
    public override short GetInt16(int ordinal) { return acn.GetInt16(ordinal); }
    public override int GetInt32(int ordinal) { return acn.GetInt32(ordinal); }
    public override long GetInt64(int ordinal) { return acn.GetInt64(ordinal); }
    public override string GetName(int ordinal) { return acn.GetName(ordinal); }
    public override int GetOrdinal(string name) { return acn.GetOrdinal(name); }
    public override string GetString(int ordinal) { return acn.GetString(ordinal); }
    public override Type GetProviderSpecificFieldType(int ordinal) { return acn.GetProviderSpecificFieldType(ordinal); }
    public override object GetProviderSpecificValue(int ordinal) { return acn.GetProviderSpecificValue(ordinal); }
    public override DataTable GetSchemaTable() { return acn.GetSchemaTable(); }
    public override bool IsDBNull(int ordinal) { return acn.IsDBNull(ordinal); }
    public override bool NextResult() { return acn.NextResult(); }
    public override bool Read() { return acn.Read(); }
    public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

    public override void Close()
    {
      acn.Close();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        acn.Dispose();
      base.Dispose(disposing);
    }
  }
}
