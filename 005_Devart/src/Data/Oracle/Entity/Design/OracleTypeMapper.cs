using System;
using Microsoft.EntityFrameworkCore.Storage;

namespace Devart.Data.Oracle.Entity.Design
{
  /// <summary>
  /// Maps the column types the database model factory reads to CLR types: Oracle type names
  /// ("VARCHAR2", "TIMESTAMP(6) WITH TIME ZONE", ...) and the .NET type names its NUMBER mapping
  /// writes for numeric columns ("int", "int64", "decimal", "bool", ...).
  /// </summary>
  internal class OracleTypeMapper : IRelationalTypeMapper
  {
    private readonly OracleStorage storage;

    public OracleTypeMapper(OracleStorage storage)
    {
      this.storage = storage;
    }

    public RelationalTypeMapping FindMapping(string storeType)
    {
      if (string.IsNullOrEmpty(storeType))
        return null;
      string type = storeType.Trim().ToLowerInvariant();
      Type clrType = GetClrType(type);
      return clrType == null ? null : new RelationalTypeMapping(type, clrType);
    }

    private Type GetClrType(string type)
    {
      switch (type)
      {
        case "bool": return typeof(bool);
        case "byte": return typeof(byte);
        case "sbyte": return typeof(sbyte);
        case "int16": return typeof(short);
        case "int": return typeof(int);
        case "int64": return typeof(long);
        case "single": return typeof(float);
        case "double": return typeof(double);
        case "decimal": return typeof(decimal);
      }
      int paren = type.IndexOf('(');
      string name = paren < 0 ? type : type.Substring(0, paren).Trim();
      bool oracle8i = storage.ServerType == OracleServerType.Oracle8I;
      if (name.StartsWith("timestamp"))
      {
        if (oracle8i)
          return null;
        if (type.EndsWith("with time zone"))
          return typeof(DateTimeOffset);
        return typeof(DateTime);
      }
      if (name.StartsWith("interval"))
        return !oracle8i && type.Contains("day") ? typeof(TimeSpan) : null;
      switch (name)
      {
        case "varchar2":
        case "nvarchar2":
        case "varchar":
        case "char":
        case "nchar":
        case "clob":
        case "nclob":
        case "long":
        case "rowid":
        case "urowid":
        case "xmltype":
          return typeof(string);
        case "number":
          return typeof(decimal);
        case "float":
          return typeof(double);
        case "binary_float":
          return oracle8i ? null : typeof(float);
        case "binary_double":
          return oracle8i ? null : typeof(double);
        case "date":
          return typeof(DateTime);
        case "raw":
        case "long raw":
        case "blob":
        case "bfile":
          return typeof(byte[]);
        default:
          return null;
      }
    }
  }
}
