using System;
using System.Collections;
using System.Data;
using System.Text;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// One OracleCommand run by the direct client (OracleConnectionCore.Execute): the statement
  /// (OracleStatement) with the command's parameters in its bind buffer, then, for a query, its
  /// rows fetched FetchSize at a time into the define buffer and read from there. Out parameters
  /// get their values back after the execute; a REF CURSOR out parameter's value is an
  /// OracleCursor, whose rows are also the reader's next result.
  /// Buffers hold a row after the other: each column's value slot, its indicator (2 bytes,
  /// -1 for NULL) and its length (2 bytes), at the offsets BindParameterInfo names.
  /// </summary>
  internal sealed class OracleStatementResult : IResultSource
  {
    private const int DefaultFetchSize = 100;
    private const int MaxCharLength = 4000;
    private const int MaxLobLength = 1 << 23;

    private readonly OracleConnectionCore connection;
    private int fetchSize;
    private readonly Queue pending = new Queue();
    private StringValue statement;
    private BindParameterInfo[] columns;
    // The columns as the server described them, before Define sets the forms they are fetched in.
    private BindParameterInfo[] described;
    private byte[] rows;
    private Hashtable rowValues;
    private int rowSize;
    private int rowsInBuffer;
    private int rowIndex;
    private bool more;
    private int recordsAffected = -1;
    // The current statement is an OracleCursor's, and whether this reader fetched from it: one
    // it left unread stays open for the OracleCursor.
    private bool shared;
    private bool fetched;
    private readonly string commandText;
    // The connection's NumberMappings, and the .NET type each NUMBER column is read as by them (null: decimal).
    private readonly OracleNumberMappingCollection numberMappings;
    // The command's connection: object values are read on it.
    private readonly OracleConnection owner;
    private Type[] numberTypes;

    public OracleStatementResult(OracleConnectionCore connection, OracleCommand command, CommandBehavior behavior)
    {
      this.connection = connection;
      commandText = command.CommandType != CommandType.StoredProcedure ? GetText(command) : null;
      numberMappings = command.Connection != null ? command.Connection.NumberMappings : null;
      owner = command.Connection;
      fetchSize = command.FetchSize > 0 ? command.FetchSize : ((behavior & CommandBehavior.SingleRow) != 0 ? 1 : DefaultFetchSize);
      StringValue executed = connection.GetConverter().CreateStatementHandle(connection, false);
      try
      {
        executed.SetCommandText(GetText(command));
        ((OracleStatement)executed).SetTimeout(command.CommandTimeout);
        BindParameterInfo[] binds = null;
        byte[] bindData = null;
        Hashtable bindValues = new Hashtable();
        int iterations = Bind(executed, command, ref binds, ref bindData, bindValues);
        executed.BindParameters(binds, bindData, bindValues);
        // Outside a transaction begun on the connection each statement commits as it runs
        // (Mode32: the commit option of the execute call).
        OracleConnection owner = command.Connection;
        executed.ExecuteStatement(iterations, owner != null && owner.Transaction == null ? BindModes.Mode32 : BindModes.None);
        if (executed.GetServerFunction() != ResultSetInfo.Code3)
          recordsAffected = executed.GetUpdateCount();
        if (binds != null)
          ReadOutParameters(command, binds, bindData, bindValues);
      }
      catch
      {
        executed.Close();
        throw;
      }
      if (executed.GetServerFunction() == ResultSetInfo.Code3)
        pending.Enqueue(executed);
      else
        executed.Close();
      try
      {
        NextResult();
      }
      catch
      {
        Close();
        throw;
      }
    }

    /// <summary>The rows of a cursor the server opened for a CURSOR() column or a REF CURSOR parameter.</summary>
    internal OracleStatementResult(OracleConnectionCore connection, StringValue cursor, OracleConnection owner)
    {
      this.connection = connection;
      this.owner = owner;
      numberMappings = owner != null ? owner.NumberMappings : null;
      fetchSize = DefaultFetchSize;
      pending.Enqueue(cursor);
      NextResult();
    }

    /// <summary>A stored procedure runs as a PL/SQL block with its parameters in order, a return value assigned first.</summary>
    private static string GetText(OracleCommand command)
    {
      // A table command reads the whole table.
      if (command.CommandType == CommandType.TableDirect)
        return "SELECT * FROM " + command.CommandText;
      if (command.CommandType != CommandType.StoredProcedure)
        return command.CommandText;
      StringBuilder text = new StringBuilder("BEGIN ");
      StringBuilder arguments = new StringBuilder();
      foreach (OracleParameter parameter in command.Parameters)
      {
        if (parameter.Direction == ParameterDirection.ReturnValue)
        {
          text.Append(BindName(parameter.ParameterName)).Append(" := ");
          continue;
        }
        if (arguments.Length > 0)
          arguments.Append(", ");
        arguments.Append(BindName(parameter.ParameterName));
      }
      text.Append(command.CommandText);
      if (arguments.Length > 0)
        text.Append('(').Append(arguments).Append(')');
      return text.Append("; END;").ToString();
    }

    private static string BindName(string name)
    {
      return name.StartsWith(":", StringComparison.Ordinal) ? name : ":" + name;
    }

    /// <summary>
    /// Lays the parameters out in the bind buffer, one row per iteration (array binding: the
    /// ArrayLength elements of each value), and returns the iterations to run. In a PL/SQL block a
    /// parameter with an ArrayLength is a PL/SQL table instead: its ArrayLength elements have slots
    /// of their own after the row, and the block runs once.
    /// </summary>
    private int Bind(StringValue executed, OracleCommand command, ref BindParameterInfo[] binds, ref byte[] data, Hashtable values)
    {
      OracleParameterCollection parameters = command.Parameters;
      if (parameters.Count == 0)
        return 1;
      string[] names = command.PassParametersByName || command.CommandType == CommandType.StoredProcedure ? null : ((OracleStatement)executed).GetBindNames();
      // A PL/SQL block or call, as the statement's parse classed it (BEGIN; DECLARE or CALL).
      bool block = executed.GetStatementKind() == BindKind.Kind8 || executed.GetStatementKind() == BindKind.Kind9;
      int iterations = 1;
      foreach (OracleParameter parameter in parameters)
        if (parameter.ArrayLength > 0 && !block)
          iterations = parameter.ArrayLength;
      binds = new BindParameterInfo[parameters.Count];
      int size = 0;
      for (int i = 0; i < binds.Length; i++)
      {
        OracleParameter parameter = parameters[i];
        if (names != null && i >= names.Length)
          throw new OracleException(1036, ErrorMessages.GetString("ORA01036"));
        binds[i].Name = names != null ? names[i] : BindName(parameter.ParameterName);
        binds[i].Direction = (int)parameter.Direction;
        int length = 0;
        if (parameter.Direction != ParameterDirection.Output && parameter.Direction != ParameterDirection.ReturnValue)
          for (int row = 0; row < iterations; row++)
            length = Math.Max(length, ValueLength(ElementOf(parameter, row, iterations)));
        SetType(ref binds[i], parameter, length);
        if (parameter.OracleDbType == OracleDbType.Object || parameter.OracleDbType == OracleDbType.Array || parameter.OracleDbType == OracleDbType.Table)
        {
          // An object or collection goes as its pickled image, in the type of its value (else the one the parameter names).
          binds[i].TypeCode = 108;
          binds[i].TypeInfo = connection.GetOrCreateObject(parameter.Value is DbObjectBase ? ((DbObjectBase)parameter.Value).GetObjectType() : DbObjectBase.FindType(parameter.ObjectTypeName, command.Connection));
        }
        binds[i].Offset = size;
        size += binds[i].BufferSize + 1;
        binds[i].Indicator = size;
        binds[i].LengthOffset = size + 2;
        size += 4;
      }
      int total = size * iterations;
      for (int i = 0; i < binds.Length; i++)
      {
        if (!block || parameters[i].ArrayLength <= 0)
          continue;
        // A PL/SQL table: its element count (4 bytes), then a slot per element (value, indicator, length).
        int slot = binds[i].BufferSize + 5;
        binds[i].ArrayLength = binds[i].ElementCount = parameters[i].ArrayLength;
        binds[i].ElementCountOffset = total;
        binds[i].Offset = total + 4;
        binds[i].Indicator = binds[i].Offset + binds[i].BufferSize + 1;
        binds[i].LengthOffset = binds[i].Indicator + 2;
        binds[i].ValueStride = binds[i].IndicatorStride = binds[i].LengthStride = slot;
        total += 4 + slot * binds[i].ArrayLength;
      }
      data = new byte[total];
      for (int i = 0; i < binds.Length; i++)
      {
        OracleParameter parameter = parameters[i];
        if (binds[i].ElementCount > 0)
        {
          Array elements = parameter.Direction == ParameterDirection.Output || parameter.Direction == ParameterDirection.ReturnValue ? null : parameter.Value as Array;
          for (int element = 0; element < binds[i].ElementCount; element++)
            Write(binds[i], data, values, element * binds[i].ValueStride, elements != null && element < elements.Length ? elements.GetValue(element) : null);
          continue;
        }
        binds[i].ValueStride = binds[i].IndicatorStride = binds[i].LengthStride = size;
        for (int row = 0; row < iterations; row++)
        {
          object value = parameter.Direction == ParameterDirection.Output || parameter.Direction == ParameterDirection.ReturnValue ? null : ElementOf(parameter, row, iterations);
          Write(binds[i], data, values, row * size, value);
        }
      }
      return iterations;
    }

    private static object ElementOf(OracleParameter parameter, int row, int iterations)
    {
      object value = parameter.Value;
      if (parameter.ArrayLength > 0 && value is Array && !(value is byte[]))
        return parameter[row];
      return value;
    }

    private static int ValueLength(object value)
    {
      if (value == null || value is DBNull)
        return 0;
      if (value is byte[])
        return ((byte[])value).Length;
      if (value is BinaryValue)
        return ((BinaryValue)value).Length;
      if (value is string)
        return ((string)value).Length;
      return 0;
    }

    /// <summary>The bind's wire type and value slot for the parameter's OracleDbType.</summary>
    private static void SetType(ref BindParameterInfo bind, OracleParameter parameter, int length)
    {
      int size = Math.Max(parameter.Size, length);
      switch (parameter.OracleDbType)
      {
        case OracleDbType.Number:
        case OracleDbType.Integer:
        case OracleDbType.Int16:
        case OracleDbType.Int64:
        case OracleDbType.Byte:
        case OracleDbType.Boolean:
        case OracleDbType.Float:
        case OracleDbType.Double:
          bind.TypeCode = 2;
          bind.BufferSize = 22;
          break;
        case OracleDbType.Date:
          bind.TypeCode = 12;
          bind.BufferSize = 7;
          break;
        case OracleDbType.TimeStamp:
        case OracleDbType.TimeStampTZ:
        case OracleDbType.TimeStampLTZ:
          bind.TypeCode = 180;
          bind.BufferSize = 11;
          break;
        case OracleDbType.Raw:
        case OracleDbType.LongRaw:
        case OracleDbType.Blob:
          bind.TypeCode = 23;
          bind.BufferSize = size > 0 ? size : MaxCharLength;
          break;
        case OracleDbType.Cursor:
          bind.TypeCode = 102;
          bind.BufferSize = 2;
          break;
        default:
          bind.TypeCode = parameter.OracleDbType == OracleDbType.Char || parameter.OracleDbType == OracleDbType.NChar ? 96 : 1;
          bind.CharsetForm = parameter.OracleDbType == OracleDbType.NVarChar || parameter.OracleDbType == OracleDbType.NChar || parameter.OracleDbType == OracleDbType.NClob ? 2 : 1;
          bind.CharLength = size > 0 ? size : MaxCharLength;
          bind.BufferSize = 0;
          break;
      }
      // A value type's length is its slot (as a described column's): the out value is read only for a bind with a length.
      if (bind.CharLength == 0)
        bind.CharLength = bind.BufferSize;
    }

    /// <summary>Puts one value in its slot of the row at rowOffset: the value, its indicator and its length.</summary>
    private void Write(BindParameterInfo bind, byte[] data, Hashtable values, int rowOffset, object value)
    {
      int offset = bind.Offset + rowOffset;
      bool isNull = value == null || value is DBNull;
      int length = 0;
      if (!isNull)
      {
        switch (bind.TypeCode)
        {
          case 1:
          case 96:
            values[offset] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            length = ((string)values[offset]).Length;
            break;
          case 2:
            if (value is bool)
              value = (bool)value ? 1 : 0;
            length = value is double || value is float
              ? OracleNumber2.a(Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture), data, offset)
              : OracleNumber2.FromDecimal(Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture), data, offset);
            break;
          case 12:
          case 180:
            length = WriteDate(data, offset, value is OracleTimeStamp ? ((OracleTimeStamp)value).Value : Convert.ToDateTime(value, System.Globalization.CultureInfo.InvariantCulture), bind.TypeCode == 180);
            break;
          case 108:
            // The serializer binds REF and LOB attributes to the command's connection.
            values[offset] = ((ObjectTypeInfo2)bind.TypeInfo).CreateSerializer(owner).Serialize(value);
            break;
          case 23:
            byte[] bytes = value is Guid ? ((Guid)value).ToByteArray() : value is BinaryValue ? ((BinaryValue)value).Value : (byte[])value;
            Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
            length = bytes.Length;
            break;
          default:
            throw new ArgumentException("A value of this type can't be bound: " + value.GetType());
        }
      }
      else if (bind.TypeCode == 1 || bind.TypeCode == 96)
        values[offset] = null;
      Buffer.BlockCopy(BigEndianConverter.a((short)(isNull ? -1 : 0)), 0, data, bind.Indicator + rowOffset, 2);
      Buffer.BlockCopy(BigEndianConverter.a((short)length), 0, data, bind.LengthOffset + rowOffset, 2);
    }

    /// <summary>Oracle's DATE form (century and year + 100, month, day, hour, minute, second + 1), then for a TIMESTAMP the nanoseconds (4 bytes, big-endian).</summary>
    private static int WriteDate(byte[] data, int offset, DateTime value, bool withFraction)
    {
      data[offset] = (byte)(value.Year / 100 + 100);
      data[offset + 1] = (byte)(value.Year % 100 + 100);
      data[offset + 2] = (byte)value.Month;
      data[offset + 3] = (byte)value.Day;
      data[offset + 4] = (byte)(value.Hour + 1);
      data[offset + 5] = (byte)(value.Minute + 1);
      data[offset + 6] = (byte)(value.Second + 1);
      if (!withFraction)
        return 7;
      int nanoseconds = (int)(value.Ticks % TimeSpan.TicksPerSecond) * 100;
      data[offset + 7] = (byte)(nanoseconds >> 24);
      data[offset + 8] = (byte)(nanoseconds >> 16);
      data[offset + 9] = (byte)(nanoseconds >> 8);
      data[offset + 10] = (byte)nanoseconds;
      return 11;
    }

    private static DateTime ReadDate(byte[] data, int offset, int length)
    {
      DateTime value = new DateTime((data[offset] - 100) * 100 + data[offset + 1] - 100, data[offset + 2], data[offset + 3], data[offset + 4] - 1, data[offset + 5] - 1, data[offset + 6] - 1);
      if (length >= 11)
        value = value.AddTicks(((data[offset + 7] << 24) | (data[offset + 8] << 16) | (data[offset + 9] << 8) | data[offset + 10]) / 100);
      return value;
    }

    /// <summary>The values the server sent back for the out, in-out and return value parameters (the first row).</summary>
    private void ReadOutParameters(OracleCommand command, BindParameterInfo[] binds, byte[] data, Hashtable values)
    {
      for (int i = 0; i < binds.Length; i++)
      {
        OracleParameter parameter = command.Parameters[i];
        if (parameter.Direction == ParameterDirection.Input)
          continue;
        if (binds[i].TypeCode == 102)
        {
          short cursor = (short)(data[binds[i].Offset] | (data[binds[i].Offset + 1] << 8));
          if (cursor == 0)
            parameter.Value = DBNull.Value;
          else
          {
            parameter.Value = new OracleCursor(connection, cursor, owner);
            pending.Enqueue(parameter.Value);
          }
          continue;
        }
        if (binds[i].ElementCount > 0)
        {
          // A PL/SQL table: as many elements as the server sent, text as string[], RAW as byte[][].
          int count = BigEndianConverter.ToInt32(data, binds[i].ElementCountOffset);
          Array elements = Array.CreateInstance(binds[i].TypeCode == 1 || binds[i].TypeCode == 96 ? typeof(string) : binds[i].TypeCode == 23 ? typeof(byte[]) : typeof(object), count);
          for (int element = 0; element < count; element++)
            elements.SetValue(ReadValue(binds[i], data, values, element * binds[i].ValueStride), element);
          parameter.Value = elements;
          continue;
        }
        object value = ReadValue(binds[i], data, values, 0);
        // A NUMBER comes back as the .NET type of the parameter's OracleDbType (Integer: int).
        parameter.Value = value != null && binds[i].TypeCode == 2 ? OracleUtils.ObjectToOracleValue(value, parameter.OracleDbType) : value ?? DBNull.Value;
      }
    }

    /// <summary>The value of the bind or column in the row at rowOffset, null for NULL.</summary>
    private static object ReadValue(BindParameterInfo column, byte[] data, Hashtable values, int rowOffset)
    {
      int offset = column.Offset + rowOffset;
      short indicator = (short)(data[column.Indicator + rowOffset] | (data[column.Indicator + rowOffset + 1] << 8));
      if (indicator == -1)
        return null;
      int length = data[column.LengthOffset + rowOffset] | (data[column.LengthOffset + rowOffset + 1] << 8);
      switch (column.TypeCode)
      {
        case 1:
        case 8:
        case 96:
        case 104:
        case 208:
          return values[offset];
        case 2:
          return data[offset] == 0 ? null : (object)OracleNumber2.ToDecimal(data, offset + 1, data[offset]);
        case 12:
        case 180:
          return length == 0 ? null : (object)ReadDate(data, offset, length);
        case 187:
        case 232:
          return data[offset] == 0 ? null : (object)ReadDate(data, offset + 1, data[offset]);
        case 188:
          return data[offset] == 0 ? null : (object)DataValueConverter.ReadTimeStamp(data, offset + 1, data[offset], OracleDbType.TimeStampTZ);
        case 100:
          return DataValueConverter.ReadBinaryFloat(data, offset);
        case 101:
          return DataValueConverter.ReadBinaryDouble(data, offset);
        default:
          byte[] bytes = new byte[length];
          Buffer.BlockCopy(data, offset, bytes, 0, length);
          return bytes;
      }
    }

    /// <summary>The define buffer for the result's columns: each column fetched in its own form, LONG and LOB columns as text or bytes.</summary>
    private void Define()
    {
      columns = statement.GetColumns() ?? new BindParameterInfo[0];
      described = (BindParameterInfo[])columns.Clone();
      numberTypes = new Type[columns.Length];
      rowSize = 0;
      for (int i = 0; i < columns.Length; i++)
      {
        int slot;
        switch (columns[i].TypeCode)
        {
          case 2:
            slot = 23;
            numberTypes[i] = MapNumber(columns[i].Precision, columns[i].Scale);
            break;
          case 12:
            slot = 7;
            break;
          case 180:
          case 181:
          case 231:
            columns[i].TypeCode = 180;
            slot = 11;
            break;
          case 187:
          case 188:
          case 232:
            slot = 14;
            break;
          case 100:
            slot = 4;
            break;
          case 101:
            slot = 8;
            break;
          case 102:
            slot = 2;
            break;
          case 108:
          case 110:
            // An object or collection column is fetched as its image in the type the describe names, a REF column as its bytes.
            string[] name = columns[i].ObjectTypeName.Split('.');
            columns[i].TypeInfo = connection.GetOrCreateObject(ObjectTypeInfo.Create(OracleUtils.UnQuote(name[0]), OracleUtils.UnQuote(name[1]), connection));
            slot = 1;
            break;
          case 23:
          case 24:
          case 113:
            // LONG RAW and BLOB values come whole, up to MaxLobLength bytes.
            slot = columns[i].TypeCode == 23 ? Math.Max(columns[i].BufferSize, MaxCharLength) : MaxLobLength;
            columns[i].TypeCode = 23;
            columns[i].BufferSize = slot;
            break;
          default:
            // Text goes to the side table; LONG and CLOB values come whole.
            bool isLong = columns[i].TypeCode == 8 || columns[i].TypeCode == 112;
            if (columns[i].TypeCode != 96 && columns[i].TypeCode != 104 && columns[i].TypeCode != 208)
              columns[i].TypeCode = 1;
            if (isLong)
              columns[i].CharLength = MaxLobLength;
            else if (columns[i].CharLength <= 0 || columns[i].CharLength > MaxCharLength)
              columns[i].CharLength = MaxCharLength;
            slot = 1;
            break;
        }
        if (slot > 1)
          columns[i].BufferSize = slot;
        columns[i].Offset = rowSize;
        columns[i].Indicator = rowSize + slot;
        columns[i].LengthOffset = rowSize + slot + 2;
        rowSize += slot + 4;
      }
      for (int i = 0; i < columns.Length; i++)
        columns[i].ValueStride = columns[i].IndicatorStride = columns[i].LengthStride = rowSize;
      // Rows with long values are fetched fewer at a time, the buffer staying near MaxLobLength.
      fetchSize = Math.Max(1, Math.Min(fetchSize, MaxLobLength / Math.Max(rowSize, 1)));
      rows = new byte[rowSize * fetchSize];
      rowValues = new Hashtable();
      statement.StoreBindings(columns, rows, rowValues);
      rowsInBuffer = 0;
      rowIndex = 0;
      more = true;
    }

    public int FieldCount
    {
      get { return columns == null ? 0 : columns.Length; }
    }

    public string GetName(int index)
    {
      return columns[index].Name;
    }

    public Type GetFieldType(int index)
    {
      switch (columns[index].TypeCode)
      {
        case 2:
          return numberTypes[index] ?? typeof(decimal);
        case 12:
        case 180:
        case 187:
        case 232:
          return typeof(DateTime);
        case 188:
          return typeof(OracleTimeStamp);
        case 100:
          return typeof(float);
        case 101:
          return typeof(double);
        case 23:
          return typeof(byte[]);
        case 102:
          return typeof(OracleDataReader);
        case 108:
          OracleDbType kind = ((ITypeDescriptor)columns[index].TypeInfo).Descriptor().g();
          return kind == OracleDbType.Array ? typeof(OracleArray) : kind == OracleDbType.Table ? typeof(OracleTable) : typeof(OracleObject);
        case 110:
          return typeof(OracleRef);
        default:
          return typeof(string);
      }
    }

    /// <summary>
    /// The type the first of the connection's NumberMappings for the column gives: Integer and
    /// Number mappings take NUMBER columns without decimals (scale 0 or below) by precision, Float
    /// mappings FLOAT columns (scale -127) by binary precision; null when none does.
    /// </summary>
    private Type MapNumber(int precision, int scale)
    {
      if (numberMappings == null)
        return null;
      foreach (OracleNumberMapping mapping in numberMappings)
        if ((mapping.NumberType == OracleNumberType.Float ? scale == -127 : scale <= 0 && scale != -127)
          && precision >= mapping.FromPrecision && precision <= mapping.ToPrecision && mapping.ValueType != null)
          return mapping.ValueType;
      return null;
    }

    public OracleDbType GetOracleDbType(int index)
    {
      return OracleValueConverter.ToOracleDbType(described[index].TypeCode, described[index].CharsetForm, null);
    }

    public void Describe(int index, out int size, out int precision, out int scale, out bool isLong, out string typeName)
    {
      BindParameterInfo column = described[index];
      size = column.CharLength > 0 ? column.CharLength : column.BufferSize;
      precision = column.Precision;
      scale = column.Scale;
      isLong = column.TypeCode == 8 || column.TypeCode == 24 || column.TypeCode == 112 || column.TypeCode == 113;
      typeName = column.ObjectTypeName;
    }

    public bool Read(object[] values)
    {
      if (columns == null)
        return false;
      if (rowIndex >= rowsInBuffer)
      {
        if (!more)
          return false;
        fetched = true;
        more = statement.FetchRows(fetchSize);
        rowsInBuffer = statement.GetLastRowId();
        rowIndex = 0;
        if (rowsInBuffer == 0)
          return false;
      }
      for (int i = 0; i < columns.Length && i < values.Length; i++)
      {
        values[i] = ReadValue(columns[i], rows, rowValues, rowIndex * rowSize);
        if (columns[i].TypeCode == 108)
        {
          byte[] image = (byte[])rowValues[columns[i].Offset + rowIndex * rowSize];
          values[i] = image == null ? null : DbObjectBase.Wrap((IObjectInstance)((ObjectTypeInfo2)columns[i].TypeInfo).CreateSerializer(owner).Deserialize(image), owner);
        }
        if (columns[i].TypeCode == 110)
        {
          byte[] reference = (byte[])rowValues[columns[i].Offset + rowIndex * rowSize];
          ObjectTypeInfo target = ((ITypeDescriptor)columns[i].TypeInfo).Descriptor();
          values[i] = reference == null || reference.Length == 0 ? null : new OracleRef(connection.GetConverter().CreateRawValue(connection, target, reference), target, owner);
        }
        // A CURSOR() column's value is a reader over the cursor the server opened for the row.
        if (values[i] != null && columns[i].TypeCode == 102)
          values[i] = new OracleDataReader(new OracleStatementResult(connection, new OracleStatement(connection, (short)(rows[columns[i].Offset + rowIndex * rowSize] | (rows[columns[i].Offset + rowIndex * rowSize + 1] << 8)), 3, RowDescriptor.Kind2), owner), null, CommandBehavior.Default);
        if (values[i] != null && numberTypes[i] != null)
          values[i] = numberTypes[i] == typeof(bool) ? (decimal)values[i] != 0 : Convert.ChangeType(values[i], numberTypes[i], System.Globalization.CultureInfo.InvariantCulture);
      }
      rowIndex++;
      return true;
    }

    public bool NextResult()
    {
      CloseStatement();
      columns = null;
      if (pending.Count == 0)
        return false;
      object next = pending.Dequeue();
      shared = next is OracleCursor;
      fetched = false;
      statement = shared ? ((OracleCursor)next).Statement : (StringValue)next;
      Define();
      return true;
    }

    public int RecordsAffected
    {
      get { return recordsAffected; }
    }

    public string CommandText
    {
      get { return commandText; }
    }

    public void Close()
    {
      CloseStatement();
      while (pending.Count > 0)
      {
        object next = pending.Dequeue();
        if (next is StringValue)
          ((StringValue)next).Close();
      }
      columns = null;
    }

    private void CloseStatement()
    {
      if (statement != null && (!shared || fetched))
        statement.Close();
      statement = null;
    }
  }
}
