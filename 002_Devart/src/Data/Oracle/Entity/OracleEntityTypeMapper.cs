/*
 * Maps an Entity Framework TypeUsage to an Oracle store type by branching on its primitive kind
 * and on facets such as precision, length, Unicode and fixed length. The server settings supply
 * the length ceilings and the server type, which decide when strings and binaries fall to
 * large-object types. Lengths just below Int32.MaxValue select special types directly.
 */
namespace Devart.Data.Oracle.Entity
{
  using System;
  using System.Data.Metadata.Edm;
  using Devart.Common.Entity;

  internal static class OracleEntityTypeMapper
  {
    internal static OracleStoreType GetStoreType(this TypeUsage sValue, OracleServerVersionBase settings)
    {
      PrimitiveTypeKind primitiveTypeKind;
      // A TypeUsage without a primitive kind cannot be mapped, so it fails here instead of
      // returning a default.
      if (!MetadataHelper.TryGetPrimitiveKind(sValue, out primitiveTypeKind))
        throw new InvalidOperationException(string.Format("OracleEntityDbType detection failed: Unexpected TypeUsage: '{0}'.", sValue));
      switch (primitiveTypeKind)
      {
        case PrimitiveTypeKind.DateTime:
          byte precision2;
          // Only an explicit precision of 0 gives Date; a missing precision facet or any other
          // value gives TimeStamp.
          if (MetadataHelper.TryGetPrecision(sValue, out precision2) && (int)precision2 == 0)
          {
            return OracleStoreType.Date;
          }
          else
          {
            return OracleStoreType.TimeStamp;
          }

        case PrimitiveTypeKind.String:
          bool isUnicode;
          MetadataHelper.TryGetUnicode(sValue, out isUnicode);
          int length1;
          MetadataHelper.TryGetMaxLength(sValue, out length1);
          bool isFixedLength;
          MetadataHelper.TryGetFixedLength(sValue, out isFixedLength);
          // A fixed-length string up to 4000 becomes NChar or Char, and a variable one up to
          // MaxVarcharLength becomes NVarChar or VarChar. Longer lengths of either kind fall
          // through to the switch below.
          if (isFixedLength == true)
          {
            if (length1 <= 4000)
            {
              if (isUnicode == true)
              {
                return OracleStoreType.NChar;
              }
              else
              {
                return OracleStoreType.Char;
              }
            }
          }
          else
          {
            if (length1 <= settings.MaxVarcharLength)
            {
              if (isUnicode == true)
              {
                return OracleStoreType.NVarChar;
              }
              else
              {
                return OracleStoreType.VarChar;
              }
            }
          }
          // The offset turns the special lengths into small cases. For example, Int32.MaxValue - 4
          // gives 2, which is Clob, and Int32.MaxValue - 6 gives 0, which is Guid. Any other
          // length ends as VarChar.
          switch ((unchecked(length1 - (System.Int32.MaxValue - 6))))
          {
            case 0x02:
              return OracleStoreType.Clob;

            case 0x05:
              return OracleStoreType.NClob;

            case 0x01:
              return OracleStoreType.XmlType;

            case 0x04:
              return OracleStoreType.Long;

            case 0x00:
              return OracleStoreType.Guid;

            default:
              return OracleStoreType.VarChar;
          }

        case PrimitiveTypeKind.Binary:
          int length;
          MetadataHelper.TryGetMaxLength(sValue, out length);
          string name = sValue.EdmType.Name.ToLowerInvariant();
          // The type name is checked before the length, so raw, or varbinary on TimesTen, maps to
          // Raw whatever its length.
          if (name == "raw")
          {
            return OracleStoreType.Raw;
          }
          else
          {
            if ((settings.ServerType == OracleServerType.TimesTen) && (name == "varbinary"))
            {
              return OracleStoreType.Raw;
            }
          }
          if ((1 <= length) && (length <= settings.MaxBinaryLength))
          {
            return OracleStoreType.Raw;
          }
          else
          {
            // Any length outside 1 to MaxBinaryLength that is not one of these cases, such as 0,
            // gives Blob, or Raw on TimesTen before 11.2.2.
            switch (length)
            {
              case System.Int32.MaxValue:
                return OracleStoreType.LongRaw;

              case System.Int32.MaxValue - 3:
                return OracleStoreType.Blob;

              case System.Int32.MaxValue - 7:
                return OracleStoreType.RefCursor;

              case System.Int32.MaxValue - 8:
                return OracleStoreType.SubRefCursor;

              default:
                if ((settings.ServerType == OracleServerType.TimesTen) && !settings.IsTimesTenAtLeast11_2_2)
                {
                  return OracleStoreType.Raw;
                }
                else
                {
                  return OracleStoreType.Blob;
                }
            }
          }

        case PrimitiveTypeKind.Boolean:
          // Only this exact, case-sensitive type name maps to YesNoBoolean; other booleans use the
          // default.
          if (sValue.EdmType.Name == "yes no char as boolean")
          {
            return OracleStoreType.YesNoBoolean;
          }
          else
          {
            return OracleStoreType.Default;
          }

        case PrimitiveTypeKind.Byte:
          return OracleStoreType.Default;

        default:
          return OracleStoreType.Default;
      }
    }
  }
}
