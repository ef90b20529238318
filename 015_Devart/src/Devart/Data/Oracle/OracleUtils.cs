using System;
using System.Data;
using System.Globalization;

namespace Devart.Data.Oracle
{
  /// <summary>Name quoting and the mappings between OracleDbType, DbType and .NET types.</summary>
  public static class OracleUtils
  {
    /// <summary>
    /// An unquoted Oracle name is stored in upper case and holds letters, digits, '_', '$' and '#',
    /// starting with a letter; any other name must be quoted.
    /// </summary>
    public static bool NeedQuote(string name)
    {
      if (string.IsNullOrEmpty(name))
        return false;
      if (name.Length > 1 && name[0] == '"' && name[name.Length - 1] == '"')
        return false;
      if (!char.IsLetter(name[0]))
        return true;
      foreach (char c in name)
      {
        if (char.IsLetter(c) ? char.IsLower(c) : !(char.IsDigit(c) || c == '_' || c == '$' || c == '#'))
          return true;
      }
      return false;
    }

    public static string QuoteIfNeed(string name)
    {
      return NeedQuote(name) ? "\"" + name.Replace("\"", "\"\"") + "\"" : name;
    }

    public static string UnQuote(string name)
    {
      if (name != null && name.Length > 1 && name[0] == '"' && name[name.Length - 1] == '"')
        return name.Substring(1, name.Length - 2).Replace("\"\"", "\"");
      return name;
    }

    /// <summary>Keeps the leading dotted version number of a banner such as "Oracle Database 19c ... Release 19.3.0.0.0".</summary>
    public static string NormalizeServerVersion(string version)
    {
      if (string.IsNullOrEmpty(version))
        return version;
      foreach (string word in version.Split(' '))
      {
        if (word.Length > 0 && char.IsDigit(word[0]) && word.IndexOf('.') > 0)
          return word;
      }
      return version;
    }

    public static DbType OracleDbTypeToDbType(OracleDbType type)
    {
      switch (type)
      {
        case OracleDbType.Blob:
        case OracleDbType.BFile:
        case OracleDbType.LongRaw:
        case OracleDbType.Raw:
          return DbType.Binary;
        case OracleDbType.Boolean:
          return DbType.Boolean;
        case OracleDbType.Byte:
          return DbType.Byte;
        case OracleDbType.Char:
          return DbType.AnsiStringFixedLength;
        case OracleDbType.NChar:
          return DbType.StringFixedLength;
        case OracleDbType.Date:
          return DbType.DateTime;
        case OracleDbType.TimeStamp:
        case OracleDbType.TimeStampLTZ:
          return DbType.DateTime;
        case OracleDbType.TimeStampTZ:
          return DbType.DateTimeOffset;
        case OracleDbType.Double:
          return DbType.Double;
        case OracleDbType.Float:
          return DbType.Single;
        case OracleDbType.Int16:
          return DbType.Int16;
        case OracleDbType.Integer:
          return DbType.Int32;
        case OracleDbType.Int64:
          return DbType.Int64;
        case OracleDbType.Number:
          return DbType.Decimal;
        case OracleDbType.IntervalDS:
          return DbType.Time;
        case OracleDbType.IntervalYM:
          return DbType.Int64;
        case OracleDbType.Clob:
        case OracleDbType.Long:
        case OracleDbType.VarChar:
        case OracleDbType.RowId:
          return DbType.AnsiString;
        case OracleDbType.Xml:
          return DbType.Xml;
        case OracleDbType.NClob:
        case OracleDbType.NVarChar:
          return DbType.String;
        default:
          return DbType.Object;
      }
    }

    public static OracleDbType DbTypeToOracleDbType(DbType type)
    {
      switch (type)
      {
        case DbType.Binary:
          return OracleDbType.Raw;
        case DbType.Boolean:
          return OracleDbType.Boolean;
        case DbType.Byte:
        case DbType.SByte:
          return OracleDbType.Byte;
        case DbType.Date:
          return OracleDbType.Date;
        case DbType.DateTime:
        case DbType.DateTime2:
          return OracleDbType.TimeStamp;
        case DbType.DateTimeOffset:
          return OracleDbType.TimeStampTZ;
        case DbType.Double:
          return OracleDbType.Double;
        case DbType.Single:
          return OracleDbType.Float;
        case DbType.Int16:
        case DbType.UInt16:
          return OracleDbType.Int16;
        case DbType.Int32:
        case DbType.UInt32:
          return OracleDbType.Integer;
        case DbType.Int64:
        case DbType.UInt64:
          return OracleDbType.Int64;
        case DbType.Currency:
        case DbType.Decimal:
        case DbType.VarNumeric:
          return OracleDbType.Number;
        case DbType.Guid:
          return OracleDbType.Raw;
        case DbType.Time:
          return OracleDbType.IntervalDS;
        case DbType.AnsiStringFixedLength:
          return OracleDbType.Char;
        case DbType.StringFixedLength:
          return OracleDbType.NChar;
        case DbType.String:
          return OracleDbType.NVarChar;
        case DbType.Xml:
          return OracleDbType.Xml;
        case DbType.Object:
          return OracleDbType.Object;
        default:
          return OracleDbType.VarChar;
      }
    }

    public static Type OracleDbTypeToType(OracleDbType type)
    {
      switch (OracleDbTypeToDbType(type))
      {
        case DbType.Binary:
          return typeof(byte[]);
        case DbType.Boolean:
          return typeof(bool);
        case DbType.Byte:
          return typeof(byte);
        case DbType.DateTime:
          return typeof(DateTime);
        case DbType.DateTimeOffset:
          return typeof(DateTimeOffset);
        case DbType.Double:
          return typeof(double);
        case DbType.Single:
          return typeof(float);
        case DbType.Int16:
          return typeof(short);
        case DbType.Int32:
          return typeof(int);
        case DbType.Int64:
          return typeof(long);
        case DbType.Decimal:
          return typeof(decimal);
        case DbType.Time:
          return typeof(TimeSpan);
        case DbType.Object:
          return typeof(object);
        default:
          return typeof(string);
      }
    }

    internal static OracleDbType TypeToOracleDbType(Type type)
    {
      switch (Type.GetTypeCode(type))
      {
        case TypeCode.Boolean:
          return OracleDbType.Boolean;
        case TypeCode.Byte:
        case TypeCode.SByte:
          return OracleDbType.Byte;
        case TypeCode.Int16:
        case TypeCode.UInt16:
          return OracleDbType.Int16;
        case TypeCode.Int32:
        case TypeCode.UInt32:
          return OracleDbType.Integer;
        case TypeCode.Int64:
        case TypeCode.UInt64:
          return OracleDbType.Int64;
        case TypeCode.Single:
          return OracleDbType.Float;
        case TypeCode.Double:
          return OracleDbType.Double;
        case TypeCode.Decimal:
          return OracleDbType.Number;
        case TypeCode.DateTime:
          return OracleDbType.Date;
        case TypeCode.String:
        case TypeCode.Char:
          return OracleDbType.VarChar;
      }
      if (type == typeof(byte[]) || type == typeof(Guid) || type == typeof(BinaryValue))
        return OracleDbType.Raw;
      if (type == typeof(TimeSpan))
        return OracleDbType.IntervalDS;
      if (type == typeof(DateTimeOffset) || type == typeof(OracleTimeStamp))
        return OracleDbType.TimeStampTZ;
      return OracleDbType.Object;
    }

    /// <summary>Converts value to the .NET type that carries the given Oracle type.</summary>
    public static object ObjectToOracleValue(object value, OracleDbType type)
    {
      if (value == null || value is DBNull)
        return DBNull.Value;
      Type target = OracleDbTypeToType(type);
      if (target == typeof(object) || target.IsInstanceOfType(value))
        return value;
      if (target == typeof(byte[]) && value is Guid)
        return ((Guid)value).ToByteArray();
      if (target == typeof(TimeSpan))
        return TimeSpan.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
      if (target == typeof(DateTimeOffset))
        return new DateTimeOffset(Convert.ToDateTime(value, CultureInfo.InvariantCulture));
      return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
    }

    /// <summary>The text of a value as Oracle shows it: binary as hex, dates ISO, numbers invariant.</summary>
    public static string OracleValueToString(object value)
    {
      if (value == null || value is DBNull)
        return string.Empty;
      byte[] bytes = value as byte[];
      if (bytes != null)
        return BitConverter.ToString(bytes).Replace("-", "");
      if (value is DateTime)
        return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
      return Convert.ToString(value, CultureInfo.InvariantCulture);
    }
  }
}
