namespace Devart.Data.Oracle
{
  /// <summary>The SQL names of the Oracle types.</summary>
  internal static class NameUtil
  {
    /// <summary>Names a function's return value "RETURN_VALUE" when describing it, instead of "RESULT"; off by default.</summary>
    internal static bool UseReturnValueName;

    /// <summary>
    /// A dotted name as the server stores it: each part outside double quotes is upper-cased,
    /// quoted parts keep their quotes and case, as scott."Emp".x gives SCOTT."Emp".X.
    /// </summary>
    internal static string NormalizeName(string name)
    {
      var result = new System.Text.StringBuilder(name.Length);
      bool quoted = false;
      foreach (char c in name)
      {
        if (c == '"')
          quoted = !quoted;
        result.Append(quoted || c == '"' ? c : char.ToUpperInvariant(c));
      }
      return result.ToString();
    }

    /// <summary>
    /// The server version with each dotted part padded to two digits, as "9.2.0.1" gives "09.02.00.01",
    /// so that versions compare as strings ("10.02" and later).
    /// </summary>
    internal static string NormalizeVersion(string version)
    {
      string[] parts = (OracleUtils.NormalizeServerVersion(version) ?? "").Split('.');
      for (int i = 0; i < parts.Length; i++)
        parts[i] = parts[i].PadLeft(2, '0');
      return string.Join(".", parts);
    }

    /// <summary>The type of a value of this type: ObjectValue, ArrayValue or TableValue for object, VARRAY and nested table values, else its .NET type.</summary>
    internal static System.Type c(OracleDbType type)
    {
      switch (type)
      {
        case OracleDbType.Object: return typeof(ObjectValue);
        case OracleDbType.Array: return typeof(ArrayValue);
        case OracleDbType.Table: return typeof(TableValue);
        default: return OracleUtils.OracleDbTypeToType(type);
      }
    }

    /// <summary>The type of an attribute's value of this type; the direct client holds attributes as .NET values whether provider-specific types are asked for or not.</summary>
    internal static System.Type a(OracleDbType type, bool providerSpecific)
    {
      return c(type);
    }

    /// <summary>The name a column of this type shows in a describe, as "VARCHAR2" or "TIMESTAMP WITH TIME ZONE".</summary>
    internal static string a(OracleDbType type)
    {
      switch (type)
      {
        case OracleDbType.VarChar: return "VARCHAR2";
        case OracleDbType.NVarChar: return "NVARCHAR2";
        case OracleDbType.Integer:
        case OracleDbType.Int16:
        case OracleDbType.Int64:
        case OracleDbType.Byte:
        case OracleDbType.Number: return "NUMBER";
        case OracleDbType.Double: return "BINARY_DOUBLE";
        case OracleDbType.Float: return "BINARY_FLOAT";
        case OracleDbType.LongRaw: return "LONG RAW";
        case OracleDbType.TimeStampTZ: return "TIMESTAMP WITH TIME ZONE";
        case OracleDbType.TimeStampLTZ: return "TIMESTAMP WITH LOCAL TIME ZONE";
        case OracleDbType.IntervalDS: return "INTERVAL DAY TO SECOND";
        case OracleDbType.IntervalYM: return "INTERVAL YEAR TO MONTH";
        case OracleDbType.Cursor: return "REF CURSOR";
        case OracleDbType.Xml: return "XMLTYPE";
        case OracleDbType.AnyData: return "ANYDATA";
        default: return type.ToString().ToUpperInvariant();
      }
    }
  }
}
