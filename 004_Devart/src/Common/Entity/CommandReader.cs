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
    protected readonly DbDataReader innerReader;

    /// <summary>
    /// The expected type of each result column, by ordinal; null when the command has none.
    /// </summary>
    protected readonly List<TypedExpression> resultColumns;

    protected CommandReader(DbDataReader reader, List<TypedExpression> columns)
    {
      ArgumentGuard.RequireNotNull(reader, "reader");
      innerReader = reader;
      resultColumns = columns;
    }

    public List<TypedExpression> Attributes()
    {
      return resultColumns;
    }

    /// <summary>
    /// The value as the provider's reader gives it, before any conversion.
    /// </summary>
    public object GetProviderValue(int ordinal)
    {
      return innerReader.GetValue(ordinal);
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
      return innerReader.GetValue(ordinal);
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
    public override int Depth { get { return innerReader.Depth; } }
    public override int FieldCount { get { return innerReader.FieldCount; } }
    public override bool HasRows { get { return innerReader.HasRows; } }
    public override bool IsClosed { get { return innerReader.IsClosed; } }
    public override int RecordsAffected { get { return innerReader.RecordsAffected; } }
    public override int VisibleFieldCount { get { return innerReader.VisibleFieldCount; } }

    public override bool GetBoolean(int ordinal) { return innerReader.GetBoolean(ordinal); }
    public override byte GetByte(int ordinal) { return innerReader.GetByte(ordinal); }
    public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return innerReader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
    public override char GetChar(int ordinal) { return innerReader.GetChar(ordinal); }
    public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return innerReader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
    public override string GetDataTypeName(int ordinal) { return innerReader.GetDataTypeName(ordinal); }
    public override DateTime GetDateTime(int ordinal) { return innerReader.GetDateTime(ordinal); }
    public override decimal GetDecimal(int ordinal) { return innerReader.GetDecimal(ordinal); }
    public override double GetDouble(int ordinal) { return innerReader.GetDouble(ordinal); }
    public override Type GetFieldType(int ordinal) { return innerReader.GetFieldType(ordinal); }
    public override float GetFloat(int ordinal) { return innerReader.GetFloat(ordinal); }
    public override Guid GetGuid(int ordinal) { return innerReader.GetGuid(ordinal); }
    public override short GetInt16(int ordinal) { return innerReader.GetInt16(ordinal); }
    public override int GetInt32(int ordinal) { return innerReader.GetInt32(ordinal); }
    public override long GetInt64(int ordinal) { return innerReader.GetInt64(ordinal); }
    public override string GetName(int ordinal) { return innerReader.GetName(ordinal); }
    public override int GetOrdinal(string name) { return innerReader.GetOrdinal(name); }
    public override string GetString(int ordinal) { return innerReader.GetString(ordinal); }
    public override Type GetProviderSpecificFieldType(int ordinal) { return innerReader.GetProviderSpecificFieldType(ordinal); }
    public override object GetProviderSpecificValue(int ordinal) { return innerReader.GetProviderSpecificValue(ordinal); }
    public override DataTable GetSchemaTable() { return innerReader.GetSchemaTable(); }
    public override bool IsDBNull(int ordinal) { return innerReader.IsDBNull(ordinal); }
    public override bool NextResult() { return innerReader.NextResult(); }
    public override bool Read() { return innerReader.Read(); }
    public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

    public override void Close()
    {
      innerReader.Close();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        innerReader.Dispose();
      base.Dispose(disposing);
    }
  }
}
