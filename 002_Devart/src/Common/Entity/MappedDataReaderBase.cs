using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Collections;

namespace Devart.Common.Entity
{
#if !EF7
  /// <summary>
  /// Represents a DbDataReader with an additional mappings of column types.
  /// </summary>
  internal abstract class MappedDataReaderBase : DbDataReader
  {
    /// <summary>
    /// The wrapped DbDataReader object.
    /// </summary>
    protected DbDataReader InnerReader;

    /// <summary>
    /// The type mappings of result columns.
    /// </summary>
    protected List<ColumnMapping> ColumnMappings;

    private MappedDataReaderBase()
    {
    }

    /// <summary>
    /// Initializes a new instance of the MappedDataReaderBase class for the specified reader and the specified column type mappings.
    /// </summary>
    /// <param name="reader">The DbDataReader to wrap.</param>
    /// <param name="mappings">The list of ColumnMapping objects describing desired column types.</param>
    protected MappedDataReaderBase(DbDataReader reader, List<ColumnMapping> mappings)
    {
      ArgumentValidator.ThrowIfNull(reader, "reader");
      this.InnerReader = reader;
      this.ColumnMappings = mappings;
    }

    /// <summary>
    /// Returns list with columns type mapping for current query.
    /// </summary>
    [SpecialName]
    internal List<ColumnMapping> GetMappings()
    {
      return ColumnMappings;
    }

    internal object GetRawValue(int i)
    {
      return InnerReader.GetValue(i);
    }

    /// <summary>
    /// Closes the MappedDataReaderBase object.
    /// </summary>
    public override void Close()
    {
      if (!IsClosed)
        InnerReader.Close();
    }

    /// <summary>
    /// Gets a value that indicates the depth of nesting for the current row.
    /// </summary>
    public override int Depth
    {
      get
      {
        return InnerReader.Depth;
      }
    }

    /// <summary>
    /// Gets the number of columns in the current row.
    /// </summary>
    public override int FieldCount
    {
      get
      {
        return InnerReader.FieldCount;
      }
    }

    /// <summary>
    /// Gets a value that indicates whether this MappedDataReaderBase object contains one or more rows.
    /// </summary>
    public override bool HasRows
    {
      get
      {
        return InnerReader.HasRows;
      }
    }

    /// <summary>
    /// Gets a value that indicates whether the MappedDataReaderBase is closed.
    /// </summary>
    public override bool IsClosed
    {
      get
      {
        return (InnerReader == null) || InnerReader.IsClosed;
      }
    }

    /// <summary>
    /// Gets the number of rows changed, inserted, or deleted by execution of the SQL statement.
    /// </summary>
    public override int RecordsAffected
    {
      get
      {
        if (InnerReader != null)
          return InnerReader.RecordsAffected;
        return -1;
      }
    }

    /// <summary>
    /// Gets the value of the specified column in its native format.
    /// </summary>
    /// <param name="name">The name of the column.</param>
    /// <returns>The value of the column.</returns>
    public override object this[string name]
    {
      get
      {
        return InnerReader[name];
      }
    }

    /// <summary>
    /// Gets the value of the specified column in its native format.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the column.</returns>
    public override object this[int ordinal]
    {
      get
      {
        return InnerReader[ordinal];
      }
    }

    /// <summary>
    /// Releases the resources used by this MappedDataReaderBase, and optionally releases the resources used by the DataReader.
    /// </summary>
    /// <param name="disposing">true to release the resources used by both this MappedDataReaderBase and the inner DataReader; false to release only the resources used by this MappedDataReaderBase.</param>
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      if (disposing)
      {
        if (InnerReader != null)
        {
          InnerReader.Dispose();
          InnerReader = null;
          ColumnMappings = null;
        }
      }
    }

    public override bool GetBoolean(int ordinal)
    {
      return InnerReader.GetBoolean(ordinal);
    }

    public override byte GetByte(int ordinal)
    {
      return InnerReader.GetByte(ordinal);
    }

    public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
    {
      return InnerReader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
    }

    public override char GetChar(int ordinal)
    {
      return InnerReader.GetChar(ordinal);
    }

    public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
    {
      return InnerReader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
    }

    public override string GetDataTypeName(int ordinal)
    {
      return InnerReader.GetDataTypeName(ordinal);
    }

    public override DateTime GetDateTime(int ordinal)
    {
      return InnerReader.GetDateTime(ordinal);
    }

    public override decimal GetDecimal(int ordinal)
    {
      return InnerReader.GetDecimal(ordinal);
    }

    public override double GetDouble(int ordinal)
    {
      return InnerReader.GetDouble(ordinal);
    }

    public override System.Collections.IEnumerator GetEnumerator()
    {
      return ((IEnumerable)InnerReader).GetEnumerator();
    }

    public override Type GetFieldType(int ordinal)
    {
      return CheckMappings(ordinal);
    }

    public override float GetFloat(int ordinal)
    {
      return InnerReader.GetFloat(ordinal);
    }

    public override Guid GetGuid(int ordinal)
    {
      return InnerReader.GetGuid(ordinal);
    }

    public override short GetInt16(int ordinal)
    {
      return InnerReader.GetInt16(ordinal);
    }

    public override int GetInt32(int ordinal)
    {
      return InnerReader.GetInt32(ordinal);
    }

    public override long GetInt64(int ordinal)
    {
      return InnerReader.GetInt64(ordinal);
    }

    public override string GetName(int ordinal)
    {
      return InnerReader.GetName(ordinal);
    }

    public override int GetOrdinal(string name)
    {
      return InnerReader.GetOrdinal(name);
    }

    public override DataTable GetSchemaTable()
    {
      return InnerReader.GetSchemaTable();
    }

    public override string GetString(int ordinal)
    {
      return InnerReader.GetString(ordinal);
    }

    public override object GetValue(int ordinal) => ReadMappedValue(ordinal);

    public override int GetValues(object[] values)
    {
      int count = values.Length;
      if (count > InnerReader.FieldCount)
        count = InnerReader.FieldCount;
      for (int i = 0; i < count; i++)
        values[i] = ReadMappedValue(i);
      return count;
    }

    public override bool IsDBNull(int ordinal)
    {
      return InnerReader.IsDBNull(ordinal);
    }

    public override bool NextResult()
    {
      ColumnMappings = null;
      return InnerReader.NextResult();
    }

    public override bool Read()
    {
      return InnerReader.Read();
    }

    protected abstract object ReadMappedValue(int i); 

    protected abstract DbDataTable CreateDataTable();

    private Type CheckMappings(int ordinal)
    {
      if (ColumnMappings != null)
      {
        ColumnMapping mapping = ColumnMappings[ordinal];
        if (mapping != null)
          return PrimitiveTypeHelper.ToClrType(mapping.PrimitiveTypeKind);
      }
      return InnerReader.GetFieldType(ordinal);
    }

    public DbDataTable ToDataTable()
    {
      DbDataTable table = CreateDataTable();
      CreateColumns(table);
      FillInData(table);
      return table;
    }

    private void CreateColumns(DbDataTable table)
    {
      // Create table columns
      if (FieldCount == 0)
        throw new InvalidOperationException("Empty column list.");
      if (ColumnMappings == null)
        throw new InvalidOperationException("Empty type mappings.");
      if (FieldCount != ColumnMappings.Count)
        throw new InvalidOperationException(string.Format("{0} mapped columns expected, but {1} found.", ColumnMappings.Count, FieldCount));
      for (int i = 0; i < FieldCount; i++)
      {
        DataColumn col = table.Columns.Add(GetName(i));
        ColumnMapping mapping = ColumnMappings[i];
        if (mapping == null)
          throw new InvalidOperationException("Undefined column mapping.");
        col.DataType = PrimitiveTypeHelper.ToClrType(mapping.PrimitiveTypeKind);
      }
    }

    private void FillInData(DbDataTable table)
    {
      // Fill in data
      if (!HasRows)
        return;
      while (Read())
      {
        DataRow row = table.NewRow();
        for (int i = 0; i < FieldCount; i++)
        {
          object value = ReadMappedValue(i);
          row[i] = value;
        }
        table.Rows.Add(row);
      }
    }

    protected virtual byte[] ReadBytes(int i)
    {
      object value = InnerReader.GetValue(i);
      if (value is Guid)
        return ((Guid)value).ToByteArray();
      return (byte[])value;
    }

    protected virtual TimeSpan ReadTimeSpan(int i)
    {
      return TimeSpan.Parse(GetString(i));
    }

    protected virtual DateTimeOffset ReadDateTimeOffset(int i)
    {
      return DateTimeOffset.Parse(GetString(i));
    }
  }

  #region Utilities

  internal static class EntityFrameworkVersion
  {
    #region Fields

    internal static Version Ef1Version = new Version(1, 0);
    internal static Version Ef4Version = new Version(4, 0);
    internal static Version Ef4ServicePackVersion = new Version(4, 0, 0, 208);
    internal static Version Ef42Version = new Version(4, 2);
    internal static Version Ef45Version = new Version(4, 5);
    internal static Version Ef6Version = new Version(6, 0);
    internal static Version Ef7Version = new Version(7, 0);
    internal static Version UnknownVersion = new Version(256, 0);
    private static Version Framework45FileVersion = new Version(4, 0, 30319, 17379);
    private static Version EF40AssemblyVersion;
    private static Version EntityFrameworkAssemblyVersion;
    #endregion

    #region Constructors
    static EntityFrameworkVersion()
    {
      // check real Entity Framework version

      GetEntityFrameworkVersion();
    }
    #endregion

    #region Methods

    private static void GetEntityFrameworkVersion()
    {
      Version myVersion3 = new Version(3, 5);
      Version myVersion4 = EntityFrameworkVersion.Ef4Version;
      Version myVersion5 = EntityFrameworkVersion.Ef42Version;
      Version myVersion7 = EntityFrameworkVersion.Ef6Version;
      Version myVersion61 = new Version(6, 1);
      EntityFrameworkAssemblyVersion = typeof(System.Data.Common.DbProviderManifest).Assembly.GetName().Version;
      if (myVersion3 <= EntityFrameworkAssemblyVersion && EntityFrameworkAssemblyVersion < myVersion4)
      {
        EF40AssemblyVersion = EntityFrameworkVersion.Ef1Version;
        return;
      }
      if (myVersion4 <= EntityFrameworkAssemblyVersion && EntityFrameworkAssemblyVersion < myVersion5)
      {
        object[] attrs = typeof(System.AppDomain).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyFileVersionAttribute), false);
        if (attrs == null || attrs.Length != 1)
          throw new NotSupportedException("Entity Framework version detection failed.");
        Version version40 = new Version(((AssemblyFileVersionAttribute)attrs[0]).Version);
        if (version40 < EntityFrameworkVersion.Ef4ServicePackVersion)
        {
          EF40AssemblyVersion = EntityFrameworkVersion.Ef4Version;
          return;
        }
        if (version40 >= EntityFrameworkVersion.Framework45FileVersion)
        {
          EF40AssemblyVersion = EntityFrameworkVersion.Ef45Version;
          return;
        }
        EF40AssemblyVersion = EntityFrameworkVersion.Ef4ServicePackVersion;
        return;
      }
      if (myVersion5 <= EntityFrameworkAssemblyVersion && EntityFrameworkAssemblyVersion < myVersion7)
      {
        EF40AssemblyVersion = EntityFrameworkVersion.Ef42Version;
        return;
      }
      if (myVersion7 <= EntityFrameworkAssemblyVersion && EntityFrameworkAssemblyVersion < myVersion61)
      {
        EF40AssemblyVersion = EntityFrameworkVersion.Ef6Version;
        return;
      }
      EF40AssemblyVersion = EntityFrameworkVersion.UnknownVersion;
    }

    [SpecialName()]
    internal static Version GetSelectedVersion()
    {
      return EF40AssemblyVersion;
    }

    [SpecialName()]
    internal static Version GetRuntimeVersion()
    {
      return EntityFrameworkAssemblyVersion;
    }
    #endregion
  }

  #endregion
#endif //!EF7
}
