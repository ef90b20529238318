/*
 * Builds the exceptions raised for an unexpected server type, a failed type conversion and a
 * connection that is not open; the last takes its message from ErrorMessages. ConversionError
 * names both types through GetTypeName, so a few provider value types appear under fixed names.
 */
using System;

namespace Devart.Data.Oracle
{
  internal static class ExceptionFactory
  {
    public static Exception UnexpectedServerTypeError(OracleServerType serverType)
    {
      return new InvalidOperationException(string.Format("Unexpected OracleServerType '{0}'.", serverType));
    }

    public static Exception ConversionError(Type sourceType, Type destType)
    {
      return new ArgumentException(String.Format("Cannot convert from '{0}' to '{1}'.", GetTypeName(sourceType), GetTypeName(destType)));
    }

    public static Exception ConnectionNotOpenError()
    {
      throw new InvalidOperationException(ErrorMessages.GetString("ConnMustOpen"));
    }
    
    /// <summary>
    /// Null gives null, which String.Format renders as empty text. Only types in the
    /// Devart.Data.Oracle namespace are renamed: BinaryValue, for example, is reported as
    /// Devart.Data.Oracle.OracleBinary, and OracleLob is matched by its simple name. Every other
    /// type falls back to FullName.
    /// </summary>
    private static string GetTypeName(Type type)
    {
      if (type == null)
        return null;

      if (type.Namespace == "Devart.Data.Oracle")
      {
        string udtName = null;
        if (type == typeof(OracleNumber))
          udtName = "OracleNumber";
        else if (type == typeof(OracleTimeStamp))
          udtName = "OracleTimeStamp";
        else if (type == typeof(OracleDate))
          udtName = "OracleDate";
        else if (type == typeof(OracleIntervalDS))
          udtName = "OracleIntervalDS";
        else if (type == typeof(OracleIntervalYM))
          udtName = "OracleIntervalYM";
        else if (type.Name == "OracleLob")
          udtName = "OracleLob";
        else if (type == typeof(BinaryValue))
          udtName = "OracleBinary";
        else if (type == typeof(OracleString))
          udtName = "OracleString";

        if (udtName != null)
          return "Devart.Data.Oracle." + udtName;
      }

      return type.FullName;
    }
  }
}
