using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Devart.Data.Oracle
{
  /// <summary>Reads the rows of an executed OracleCommand forward only.</summary>
  public class OracleDataReader : DbDataReader
  {
    private readonly IResultSource source;
    private readonly OracleConnection connection;
    private CommandBehavior behavior;
    private bool extendedInfo;
    private OracleGetData objectMode;
    private object[] values;
    private bool closed;
    private bool hasRow;
    // A row read ahead by HasRows, and whether the result set has given a row.
    private object[] pending;
    private bool rowsSeen;

    internal OracleDataReader(IResultSource source, OracleConnection connection, CommandBehavior behavior)
    {
      this.source = source;
      this.connection = connection;
      this.behavior = behavior;
    }

    public override int FieldCount
    {
      get { return source.FieldCount; }
    }

    /// <summary>Whether the current result set has a row at all; looks one row ahead when none was read yet.</summary>
    public override bool HasRows
    {
      get
      {
        if (closed || source.FieldCount == 0)
          return false;
        if (rowsSeen || pending != null)
          return true;
        object[] row = new object[source.FieldCount];
        if ((behavior & CommandBehavior.SchemaOnly) == 0 && source.Read(row))
          pending = row;
        return pending != null;
      }
    }

    public override bool IsClosed
    {
      get { return closed; }
    }

    public override int RecordsAffected
    {
      get { return source.RecordsAffected; }
    }

    public override int Depth
    {
      get { return 0; }
    }

    public override object this[int ordinal]
    {
      get { return GetValue(ordinal); }
    }

    public override object this[string name]
    {
      get { return GetValue(GetOrdinal(name)); }
    }

    public override bool Read()
    {
      if (closed)
        throw new InvalidOperationException("The reader is closed.");
      if ((behavior & CommandBehavior.SchemaOnly) != 0)
        return false;
      object[] row = pending ?? new object[source.FieldCount];
      hasRow = pending != null || source.Read(row);
      pending = null;
      values = hasRow ? row : null;
      rowsSeen |= hasRow;
      return hasRow;
    }

    public override bool NextResult()
    {
      values = null;
      hasRow = false;
      pending = null;
      rowsSeen = false;
      return source.NextResult();
    }

    public override void Close()
    {
      if (closed)
        return;
      closed = true;
      source.Close();
      if ((behavior & CommandBehavior.CloseConnection) != 0 && connection != null)
        connection.Close();
    }

    public override string GetName(int ordinal)
    {
      CheckIndex(ordinal);
      return source.GetName(ordinal);
    }

    public override int GetOrdinal(string name)
    {
      for (int i = 0; i < source.FieldCount; i++)
        if (string.Equals(source.GetName(i), name, StringComparison.Ordinal))
          return i;
      for (int i = 0; i < source.FieldCount; i++)
        if (string.Equals(source.GetName(i), name, StringComparison.OrdinalIgnoreCase))
          return i;
      throw new IndexOutOfRangeException(name);
    }

    public override Type GetFieldType(int ordinal)
    {
      CheckIndex(ordinal);
      Type type = source.GetFieldType(ordinal);
      if (extendedInfo && (type == typeof(OracleObject) || type == typeof(OracleArray) || type == typeof(OracleTable)))
        return type == typeof(OracleObject) ? typeof(ObjectValue) : type == typeof(OracleArray) ? typeof(ArrayValue) : typeof(TableValue);
      return type;
    }

    internal CommandBehavior GetCommandBehavior()
    {
      return behavior;
    }

    /// <summary>Sets the behavior the reader goes on with; GetSchemaTable marks key columns with KeyInfo.</summary>
    internal void SetCommandBehavior(CommandBehavior value)
    {
      behavior = value;
    }

    /// <summary>With extended info an object or collection column's values are the session's ObjectValue/ArrayValue/TableValue (GetFieldType gives it), as OracleDataTable keeps them, rather than OracleObject/OracleArray/OracleTable.</summary>
    internal void SetExtendedInfo(bool value)
    {
      extendedInfo = value;
    }

    /// <summary>How OracleDataTable takes the values of the rows it reads.</summary>
    internal void SetSafeMaxLength(OracleGetData value)
    {
      objectMode = value;
    }

    /// <summary>The object type of an object column, described by the connection; null for a column of another type.</summary>
    internal ObjectTypeInfo GetMetaData(int ordinal)
    {
      int size, precision, scale;
      bool isLong;
      string typeName;
      CheckIndex(ordinal);
      source.Describe(ordinal, out size, out precision, out scale, out isLong, out typeName);
      return typeName == null || connection == null ? null : DbObjectBase.FindType(typeName, connection);
    }

    public override string GetDataTypeName(int ordinal)
    {
      return GetOracleDbType(ordinal).ToString().ToUpperInvariant();
    }

    public OracleDbType GetOracleDbType(int ordinal)
    {
      CheckIndex(ordinal);
      return source.GetOracleDbType(ordinal);
    }

    private void CheckIndex(int ordinal)
    {
      if (ordinal < 0 || ordinal >= source.FieldCount)
        throw new IndexOutOfRangeException(string.Format(ErrorMessages.GetString("ColumnWithIndexDoesNotExist"), ordinal));
    }

    public override object GetValue(int ordinal)
    {
      CheckIndex(ordinal);
      if (!hasRow)
        throw new InvalidOperationException("No current row.");
      if (extendedInfo && values[ordinal] is DbObjectBase)
        return ((DbObjectBase)values[ordinal]).GetAssoc();
      return values[ordinal] ?? DBNull.Value;
    }

    public override int GetValues(object[] target)
    {
      int count = Math.Min(target.Length, FieldCount);
      for (int i = 0; i < count; i++)
        target[i] = GetValue(i);
      return count;
    }

    public override bool IsDBNull(int ordinal)
    {
      return GetValue(ordinal) is DBNull;
    }

    private T Get<T>(int ordinal)
    {
      object value = GetValue(ordinal);
      if (value is T)
        return (T)value;
      if (value is DBNull)
        throw new InvalidCastException("The value is NULL.");
      return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }

    public override bool GetBoolean(int ordinal) { return Get<bool>(ordinal); }
    public override byte GetByte(int ordinal) { return Get<byte>(ordinal); }
    public override char GetChar(int ordinal) { return Get<string>(ordinal)[0]; }
    public override DateTime GetDateTime(int ordinal) { return Get<DateTime>(ordinal); }
    public override decimal GetDecimal(int ordinal) { return Get<decimal>(ordinal); }
    public override double GetDouble(int ordinal) { return Get<double>(ordinal); }
    public override float GetFloat(int ordinal) { return Get<float>(ordinal); }
    public override Guid GetGuid(int ordinal)
    {
      object value = GetValue(ordinal);
      return value is byte[] ? new Guid((byte[])value) : Get<Guid>(ordinal);
    }
    public OracleTimeStamp GetOracleTimeStamp(int ordinal)
    {
      object value = GetValue(ordinal);
      if (value is DBNull)
        return OracleTimeStamp.Null;
      if (value is DateTimeOffset)
        return new OracleTimeStamp((DateTimeOffset)value);
      return value is OracleTimeStamp ? (OracleTimeStamp)value : new OracleTimeStamp(Get<DateTime>(ordinal));
    }

    public override short GetInt16(int ordinal) { return Get<short>(ordinal); }
    public override int GetInt32(int ordinal) { return Get<int>(ordinal); }
    public override long GetInt64(int ordinal) { return Get<long>(ordinal); }
    public override string GetString(int ordinal) { return Get<string>(ordinal); }
    public string GetString(string name) { return GetString(GetOrdinal(name)); }

    /// <summary>A TIMESTAMP WITH TIME ZONE value; a plain timestamp is taken in the local zone.</summary>
    public DateTimeOffset GetDateTimeOffset(int ordinal)
    {
      object value = GetValue(ordinal);
      return value is DateTimeOffset ? (DateTimeOffset)value : new DateTimeOffset(Get<DateTime>(ordinal));
    }

    public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
    {
      byte[] data = Get<byte[]>(ordinal);
      if (buffer == null)
        return data.Length;
      int count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
      Array.Copy(data, dataOffset, buffer, bufferOffset, count);
      return count;
    }

    public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
    {
      string data = GetString(ordinal);
      if (buffer == null)
        return data.Length;
      int count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
      data.CopyTo((int)dataOffset, buffer, bufferOffset, count);
      return count;
    }

    public override IEnumerator GetEnumerator()
    {
      return new DbEnumerator(this, (behavior & CommandBehavior.CloseConnection) != 0);
    }

    // A query of one table: its select list (group 1) and the table, owner-qualified or not (2).
    private static readonly Regex singleTable = new Regex(@"^\s*SELECT\s+((?:[^()]|\((?<d>)|\)(?<-d>))+?)(?(d)(?!))\s+FROM\s+((?:""[^""]+""|[\w$#]+)(?:\.(?:""[^""]+""|[\w$#]+))?)(?:\s+(?!WHERE\b|ORDER\b|GROUP\b|FOR\b)[\w$#]+)?\s*(?:$|WHERE\b|ORDER\b|FOR\b)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
    private static readonly Regex plainColumn = new Regex(@"^(?:(?:""[^""]+""|[\w$#]+)\.)*(""[^""]+""|[\w$#]+)$");

    /// <summary>
    /// The columns' descriptions; for a query of one table (as a DataAdapter's select) each plain
    /// column also names its base table and column, and with KeyInfo the primary key's columns are
    /// marked IsKey (read from ALL_CONSTRAINTS on the connection).
    /// </summary>
    public override DataTable GetSchemaTable()
    {
      DataTable table = new DataTable("SchemaTable");
      table.Columns.Add(SchemaTableColumn.ColumnName, typeof(string));
      table.Columns.Add(SchemaTableColumn.ColumnOrdinal, typeof(int));
      table.Columns.Add(SchemaTableColumn.ColumnSize, typeof(int));
      table.Columns.Add(SchemaTableColumn.DataType, typeof(Type));
      table.Columns.Add(SchemaTableColumn.ProviderType, typeof(int));
      table.Columns.Add(SchemaTableColumn.AllowDBNull, typeof(bool));
      table.Columns.Add(SchemaTableColumn.BaseSchemaName, typeof(string));
      table.Columns.Add(SchemaTableColumn.BaseTableName, typeof(string));
      table.Columns.Add(SchemaTableColumn.BaseColumnName, typeof(string));
      table.Columns.Add(SchemaTableColumn.IsKey, typeof(bool));
      table.Columns.Add(SchemaTableColumn.IsExpression, typeof(bool));
      table.Columns.Add(SchemaTableColumn.IsLong, typeof(bool));
      table.Columns.Add(SchemaTableColumn.NumericPrecision, typeof(short));
      table.Columns.Add(SchemaTableColumn.NumericScale, typeof(short));
      table.Columns.Add(SchemaTableOptionalColumn.IsReadOnly, typeof(bool));
      table.Columns.Add("TypeSchemaName", typeof(string));
      table.Columns.Add("TypeName", typeof(string));
      table.Columns.Add(SchemaTableColumn.IsUnique, typeof(bool));
      Match query = source.CommandText == null ? Match.Empty : singleTable.Match(source.CommandText);
      string owner = null, baseTable = null;
      string[] items = null;
      ArrayList keys = new ArrayList();
      if (query.Success)
      {
        string[] name = Regex.Split(query.Groups[2].Value, @"\.(?=(?:[^""]*""[^""]*"")*[^""]*$)");
        baseTable = Normalize(name[name.Length - 1]);
        owner = name.Length > 1 ? Normalize(name[0]) : null;
        string list = query.Groups[1].Value.Trim();
        items = list == "*" ? null : SplitList(list);
        // A table's star (t.*) in a longer list stands for the columns the list does not name.
        int star = items == null ? -1 : Array.FindIndex(items, item => Regex.IsMatch(item, @"^(?:(?:""[^""]+""|[\w$#]+)\.)?\*$"));
        if (star >= 0)
        {
          ArrayList expanded = new ArrayList(items);
          expanded.RemoveAt(star);
          for (int k = 0; k <= FieldCount - items.Length; k++)
            expanded.Insert(star + k, source.GetName(star + k));
          items = (string[])expanded.ToArray(typeof(string));
        }
        if ((behavior & CommandBehavior.KeyInfo) != 0 && connection != null)
          using (OracleCommand command = new OracleCommand("SELECT c.COLUMN_NAME FROM ALL_CONS_COLUMNS c, ALL_CONSTRAINTS k WHERE k.OWNER = c.OWNER AND k.CONSTRAINT_NAME = c.CONSTRAINT_NAME"
            + " AND k.CONSTRAINT_TYPE = 'P' AND k.TABLE_NAME = :name AND k.OWNER = " + (owner != null ? ":owner" : "USER"), connection))
          {
            command.Parameters.Add("name", baseTable);
            if (owner != null)
              command.Parameters.Add("owner", owner);
            using (OracleDataReader reader = command.ExecuteReader())
              while (reader.Read())
                keys.Add(reader.GetString(0));
          }
      }
      for (int i = 0; i < FieldCount; i++)
      {
        string column = null;
        if (baseTable != null)
        {
          Match plain = items == null ? null : i < items.Length ? plainColumn.Match(items[i]) : Match.Empty;
          column = plain == null ? source.GetName(i) : plain.Success ? Normalize(plain.Groups[1].Value) : null;
        }
        int size, precision, scale;
        bool isLong;
        string typeName;
        source.Describe(i, out size, out precision, out scale, out isLong, out typeName);
        // An object column names its type as SCHEMA.NAME; an expression of a one-table query is read-only.
        int dot = typeName == null ? -1 : typeName.IndexOf('.');
        table.Rows.Add(source.GetName(i), i, size, source.GetFieldType(i), (int)source.GetOracleDbType(i), !keys.Contains(column), column == null ? null : owner,
          column == null ? null : baseTable, column, column != null && keys.Contains(column), baseTable != null && column == null, isLong, (short)precision, (short)scale,
          baseTable != null && column == null, dot < 0 ? null : typeName.Substring(0, dot), dot < 0 ? typeName : typeName.Substring(dot + 1),
          column != null && keys.Count == 1 && keys.Contains(column));
      }
      return table;
    }

    // A name as the dictionary keeps it: unquoted names upper-cased, quoted ones as written.
    private static string Normalize(string name)
    {
      name = name.Trim();
      return name.StartsWith("\"") ? OracleUtils.UnQuote(name) : name.ToUpperInvariant();
    }

    // The select list's items, split at the commas outside parentheses and quotes.
    private static string[] SplitList(string list)
    {
      ArrayList items = new ArrayList();
      int depth = 0, start = 0;
      bool quoted = false;
      for (int i = 0; i < list.Length; i++)
      {
        char c = list[i];
        if (c == '\'' || c == '"')
          quoted = !quoted;
        else if (!quoted && c == '(')
          depth++;
        else if (!quoted && c == ')')
          depth--;
        else if (!quoted && depth == 0 && c == ',')
        {
          items.Add(list.Substring(start, i - start).Trim());
          start = i + 1;
        }
      }
      items.Add(list.Substring(start).Trim());
      return (string[])items.ToArray(typeof(string));
    }
  }

  /// <summary>
  /// How an OracleDataTable reads the values of its rows: Read takes each value whole as its row
  /// is read, the way the direct client fetches them.
  /// </summary>
  public enum OracleGetData
  {
    Read
  }
}
