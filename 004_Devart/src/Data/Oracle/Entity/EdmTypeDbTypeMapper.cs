/*
 * Chooses the OracleEntityDbType for an EDM TypeUsage from its primitive kind, its facets
 * (precision, maximum length, fixed length, Unicode) and the server limits in the CommandContext.
 * A TypeUsage with no primitive kind throws. Kinds other than Boolean, DateTime, Binary and String
 * map to Default.
 */
#nullable disable
using System;
using System.Data.Entity.Core.Metadata.Edm;
using EdmMetadataHelper = Devart.Common.Entity.EdmMetadataHelper;
using CommandContext = Devart.Common.Entity.CommandContext;
using PrimitiveTypeKind = Devart.Common.Entity.PrimitiveTypeKind;

namespace Devart.Data.Oracle.Entity
{
  internal static class EdmTypeDbTypeMapper
  {
    internal static OracleEntityDbType ToOracleEntityDbType(this TypeUsage typeUsage, CommandContext context)
    {
      PrimitiveTypeKind kind;
      if (!EdmMetadataHelper.TryGetPrimitiveKind(typeUsage, out kind))
        throw new InvalidOperationException(string.Format("OracleEntityDbType detection failed: Unexpected TypeUsage: '{0}'.", typeUsage));
      switch (kind)
      {
        case PrimitiveTypeKind.Boolean:
          // Only an EDM type named exactly "yes no char as boolean" maps to YesNoCharAsBoolean.
          // This comparison is case-sensitive, unlike the lowercased name test in the Binary
          // branch.
          if (typeUsage.EdmType.Name == "yes no char as boolean")
            return OracleEntityDbType.YesNoCharAsBoolean;
          return OracleEntityDbType.Default;
        case PrimitiveTypeKind.DateTime:
          byte precision;
          // A precision facet of exactly 0 gives Date; any other precision, or no precision facet,
          // gives TimeStamp.
          return EdmMetadataHelper.TryGetPrecision(typeUsage, out precision) && precision == 0 ? OracleEntityDbType.Date : OracleEntityDbType.TimeStamp;
        case PrimitiveTypeKind.Binary:
          int binaryLength;
          EdmMetadataHelper.TryGetMaxLength(typeUsage, out binaryLength);
          // The name is lowercased, so "RAW" and "raw" both match.
          string typeName = typeUsage.EdmType.Name.ToLowerInvariant();
          if (typeName == "raw")
            return OracleEntityDbType.Raw;
          if (context.ServerType == OracleServerType.OracleLite && typeName == "varbinary")
            return OracleEntityDbType.Raw;
          // Lengths from 1 up to the limit from context.MaxRawLength go to RAW. A length of 0, from a
          // failed lookup, skips this branch.
          if (1 <= binaryLength && binaryLength <= context.MaxRawLength)
            return OracleEntityDbType.Raw;
          // A length above MaxRawLength is matched against int.MaxValue and three fixed values.
          // Any other length, such as 0, gives Blob, or Raw on Oracle Lite before 11.2.2.
          switch (binaryLength)
          {
            case int.MaxValue:
              return OracleEntityDbType.LongRaw;
            case 2147483644:
              return OracleEntityDbType.Blob;
            case 2147483640:
              return OracleEntityDbType.Cursor;
            case 2147483639:
              return OracleEntityDbType.FuncRefCursor;
            default:
              return context.ServerType == OracleServerType.OracleLite && context.Version < new Version(11, 2, 2) ? OracleEntityDbType.Raw : OracleEntityDbType.Blob;
          }
        case PrimitiveTypeKind.String:
          bool fixedLength;
          EdmMetadataHelper.TryGetFixedLength(typeUsage, out fixedLength);
          int maxLength;
          EdmMetadataHelper.TryGetMaxLength(typeUsage, out maxLength);
          bool unicode;
          EdmMetadataHelper.TryGetUnicode(typeUsage, out unicode);
          // A Unicode string of up to 4000 characters returns here, depending on fixedLength. A
          // longer one falls through to the length switch below.
          if (unicode)
          {
            if (maxLength <= 4000)
            {
              if (fixedLength)
                return OracleEntityDbType.NChar;
              return OracleEntityDbType.Char;
            }
          }
          else if (maxLength <= context.MaxStringLength)
          {
            if (fixedLength)
              return OracleEntityDbType.NVarChar;
            return OracleEntityDbType.VarChar;
          }
          // The switch works on the offset from 2147483640. For example, a maxLength of 2147483643
          // gives offset 3 and Clob, and 2147483645 gives offset 5 and Long. Any other length past
          // the limit, including int.MaxValue at offset 7, gives VarChar.
          switch (maxLength - 2147483640)
          {
            case 3:
              return OracleEntityDbType.Clob;
            case 2:
              return OracleEntityDbType.Xml;
            case 5:
              return OracleEntityDbType.Long;
            case 1:
              return OracleEntityDbType.RawGuidAsString;
            case 6:
              return OracleEntityDbType.NClob;
            default:
              return OracleEntityDbType.VarChar;
          }
        default:
          return OracleEntityDbType.Default;
      }
    }
  }
}
