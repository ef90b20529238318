/*
 * Translates Entity Framework function calls into Oracle SQL text. It covers canonical string,
 * date, math and bitwise functions, Oracle Spatial SDO_GEOMETRY functions, JSON store functions
 * and a few SQL Server style names. Static dictionaries pair each name with an Oracle name or a
 * handler delegate, and the overriding properties hand these tables to the EdmFunctionTranslator
 * base. Each handler gets a builder from NewBuilder, appends fixed SQL and operands in the order
 * the Oracle function expects, and returns it. Spatial handlers check the engine through
 * OracleSpatialEngineChecks first, and they read tolerances, units, 2D mode and default SRIDs from
 * the provider settings singleton.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Devart.Common.Entity;
using Devart.Data.Oracle.Entity.Configuration;

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// Carries no instance fields, so all state any translation sees is the static tables below plus
  /// the provider settings read inside handlers; every handler is static and can run for any
  /// generator passed in.
  /// </summary>
  internal class OracleSpatialFunctionTranslator : EdmFunctionTranslator
  {
    /// <summary>
    /// Only forwards the generator to the base class; the handlers never touch this instance and
    /// receive the generator again as their visitor argument on each call.
    /// </summary>
    internal OracleSpatialFunctionTranslator(OracleSqlGenerator generator)
      : base (generator)
    {
    }

    #region Function maps

    /// <summary>
    /// Pairs a function name with the Oracle function name that replaces it when the call needs no
    /// other rewriting, for example SqlServer_CHAR becoming CHR; exposed through Renames. Because a
    /// collection initializer calls Add, a duplicated key here makes the type initializer throw and
    /// the class unusable.
    /// </summary>
    private static readonly Dictionary<string, string> FunctionNameMap = new Dictionary<string, string>()
    {
      #region Canonical functions
      { "ToLower", "LOWER" },
      { "ToUpper", "UPPER" },
      { "Ceiling", "CEIL" },
      #endregion

      #region Spatial functions
      { "SpatialElementCount", "SDO_UTIL.GETNUMELEM" },
      { "SpatialElementAt", "SDO_UTIL.EXTRACT" },
      { "SpatialBoundary", "SDO_GEOM.SDO_MBR" },
      #endregion

      #region SqlServer functions
      { "SqlServer_ACOS", "ACOS" },
      { "SqlServer_ASIN", "ASIN" },
      { "SqlServer_ASCII", "ASCII" },
      { "SqlServer_ATAN", "ATAN" },
      { "SqlServer_ATN2", "ATAN2" },
      { "SqlServer_CHAR", "CHR" },
      { "SqlServer_COS", "COS" },
      { "SqlServer_CURRENT_USER", "USER" },
      { "SqlServer_DATALENGTH", "LENGTH" },
      { "SqlServer_EXP", "EXP" },
      { "SqlServer_SIGN", "SIGN" },
      { "SqlServer_SIN", "SIN" },
      { "SqlServer_SOUNDEX", "SOUNDEX" },
      { "SqlServer_SQRT", "SQRT" },
      { "SqlServer_STR", "TO_CHAR" },
      { "SqlServer_TAN", "TAN" },
      #endregion
    };

    /// <summary>
    /// Pairs each function name with the static handler that writes its SQL; exposed through
    /// PrimaryTranslators. Several names share one handler that branches on node.Name, for example
    /// Year through Second all going to HandleCanonicalDatePartFunction, so adding a name here may
    /// also need a case inside that handler.
    /// </summary>
    private static readonly Dictionary<string, ScalarTranslator> FunctionTranslators = new Dictionary<string, ScalarTranslator>()
    {
      #region Canonical functions
      { "Concat", HandleCanonicalConcatFunction },
      { "Substring", HandleCanonicalSubstringFunction },
      { "Left", HandleCanonicalLeftFunction },
      { "Right", HandleCanonicalRightFunction },
      { "IndexOf", HandleCanonicalIndexOfFunction },
      { "CurrentDateTime", HandleCanonicalCurrentDateTimeFunction },
      { "CurrentUtcDateTime", HandleCanonicalCurrentUtcDateTimeFunction },
      { "CurrentDateTimeOffset", HandleCanonicalCurrentDateTimeOffsetFunction },
      { "GetTotalOffsetMinutes", HandleCanonicalGetTotalOffsetMinutesFunction },
      { "Year", HandleCanonicalDatePartFunction },
      { "Month", HandleCanonicalDatePartFunction },
      { "Day", HandleCanonicalDatePartFunction },
      { "Hour", HandleCanonicalDatePartFunction },
      { "Minute", HandleCanonicalDatePartFunction },
      { "Second", HandleCanonicalDatePartFunction },
      { "Millisecond", HandleCanonicalDatePartMillisecondFunction },
      { "BitwiseAnd", HandleCanonicalBitwiseAndFunction },
      { "BitwiseOr", HandleCanonicalBitwiseOrFunction },
      { "BitwiseXor", HandleCanonicalBitwiseXorFunction },
      { "NewGuid", HandleCanonicalNewGuidFunction },
      { "Contains", HandleCanonicalContainsAsCaseFunction },
      { "StartsWith", HandleCanonicalStartsWithAsCaseFunction },
      { "EndsWith", HandleCanonicalEndsWithAsCaseFunction },
      { "Power", HandleCanonicalPowerFunction },
      { "Round", HandleCanonicalRoundFunction },
      { "TruncateTime", HandleCanonicalTruncateFunction },
      { "Truncate", HandleCanonicalTruncateFunction },
      { "CreateDateTime", HandleCanonicalCreateDateTimeFunction },
      { "CreateDateTimeOffset", HandleCanonicalCreateDateTimeOffsetFunction },
      { "CreateTime", HandleCanonicalCreateTimeFunction },
      { "DayOfYear", HandleCanonicalDayOfYearFunction },
      { "AddYears", HandleCanonicalAddYearsFunction },
      { "AddMonths", HandleCanonicalAddMonthsFunction },
      { "AddDays", HandleCanonicalAddDaysFunction },
      { "AddHours", HandleCanonicalAddHoursFunction },
      { "AddMinutes", HandleCanonicalAddMinutesFunction },
      { "AddSeconds", HandleCanonicalAddSecondsFunction },
      { "AddMilliseconds", HandleCanonicalAddMillisecondsFunction },
      { "AddMicroseconds", HandleCanonicalAddMicrosecondsFunction },
      { "AddNanoseconds", HandleCanonicalAddNanosecondsFunction },
      { "DiffYears", HandleCanonicalDiffYearsFunction },
      { "DiffMonths", HandleCanonicalDiffMonthsFunction },
      { "DiffDays", HandleCanonicalDiffDaysFunction },
      #endregion

      #region Spatial export functions
      { "AsText", HandleSpatialAsTextFunction },
      { "AsExtendedText", HandleSpatialAsExtendedTextFunction },
      { "AsBinary", HandleSpatialAsBinaryFunction },
      { "AsGml", HandleSpatialAsGmlFunction },
      #endregion

      #region Spatial construction functions
      { "GeometryPointFromBinary", HandleSpatialFromWithSridFunction },
      { "GeometryPointFromText", HandleSpatialFromWithSridFunction },
      { "GeometryLineFromBinary", HandleSpatialFromWithSridFunction },
      { "GeometryLineFromText", HandleSpatialFromWithSridFunction },
      { "GeometryPolygonFromBinary", HandleSpatialFromWithSridFunction },
      { "GeometryPolygonFromText", HandleSpatialFromWithSridFunction },
      { "GeometryMultiPointFromBinary", HandleSpatialFromWithSridFunction },
      { "GeometryMultiPointFromText", HandleSpatialFromWithSridFunction },
      { "GeometryMultiLineFromBinary", HandleSpatialFromWithSridFunction },
      { "GeometryMultiLineFromText", HandleSpatialFromWithSridFunction },
      { "GeometryMultiPolygonFromBinary", HandleSpatialFromWithSridFunction },
      { "GeometryMultiPolygonFromText", HandleSpatialFromWithSridFunction },
      { "GeometryCollectionFromBinary", HandleSpatialFromWithSridFunction },
      { "GeometryCollectionFromText", HandleSpatialFromWithSridFunction },

      { "GeographyPointFromBinary", HandleSpatialFromWithSridFunction },
      { "GeographyPointFromText", HandleSpatialFromWithSridFunction },
      { "GeographyLineFromBinary", HandleSpatialFromWithSridFunction },
      { "GeographyLineFromText", HandleSpatialFromWithSridFunction },
      { "GeographyPolygonFromBinary", HandleSpatialFromWithSridFunction },
      { "GeographyPolygonFromText", HandleSpatialFromWithSridFunction },
      { "GeographyMultiPointFromBinary", HandleSpatialFromWithSridFunction },
      { "GeographyMultiPointFromText", HandleSpatialFromWithSridFunction },
      { "GeographyMultiLineFromBinary", HandleSpatialFromWithSridFunction },
      { "GeographyMultiLineFromText", HandleSpatialFromWithSridFunction },
      { "GeographyMultiPolygonFromBinary", HandleSpatialFromWithSridFunction },
      { "GeographyMultiPolygonFromText", HandleSpatialFromWithSridFunction },
      { "GeographyCollectionFromBinary", HandleSpatialFromWithSridFunction },
      { "GeographyCollectionFromText", HandleSpatialFromWithSridFunction },

      { "GeometryFromBinary", HandleSpatialGeometryFromFunction },
      { "GeometryFromText", HandleSpatialGeometryFromFunction },

      { "GeographyFromBinary", HandleSpatialGeographyFromFunction },
      { "GeographyFromText", HandleSpatialGeographyFromFunction },

      { "GeometryFromGml", HandleSpatialFromGmlFunction },
      { "GeographyFromGml", HandleSpatialFromGmlFunction },

      { "SpatialFromExtendedText", HandleSpatialFromExtendedTextFunction },
      #endregion

      #region Spatial general properties
      { "CoordinateSystemId", HandleSpatialCoordinateSystemIdFunction },
      { "SpatialTypeName", HandleSpatialTypeNameFunction },
      { "XCoordinate", HandleSpatialXOrLongitudeFunction },
      { "Longitude", HandleSpatialXOrLongitudeFunction },
      { "YCoordinate", HandleSpatialYOrLatitudeFunction },
      { "Latitude", HandleSpatialYOrLatitudeFunction },
      { "Elevation", HandleSpatialElevationFunction },
      { "Measure", HandleSpatialMeasureFunction },
      { "SpatialDimension", HandleSpatialDimensionFunction },
      { "IsValidGeometry", HandleSpatialIsValidGeometryFunction },
      { "IsSimpleGeometry", HandleSpatialIsSimpleGeometryFunction },
      { "Area", HandleSpatialAreaFunction },
      { "SpatialLength", HandleSpatialLengthFunction },
      { "IsClosedSpatial", HandleSpatialIsClosedSpatialFunction },
      { "IsEmptySpatial", HandleSpatialIsEmptySpatialFunction },
      { "IsRing", HandleSpatialIsRingFunction },
      { "SpatialEnvelope", HandleSpatialEnvelopeFunction },
      #endregion

      #region Sub-element properties and methods
      { "PointCount", HandleSpatialPointCountFunction },
      { "PointAt", HandleSpatialPointAtFunction },
      { "StartPoint", HandleSpatialStartPointFunction },
      { "EndPoint", HandleSpatialEndPointFunction },
      #endregion

      #region Spatial supporting function
      { "SpatialBuffer", HandleSpatialBufferFunction },
      { "Centroid", HandleSpatialCentroidFunction },
      { "PointOnSurface", HandleSpatialPointOnSurfaceFunction },
      { "SpatialConvexHull", HandleSpatialConvexHullFunction },
      { "ExteriorRing", HandleSpatialExteriorRingFunction },
      { "InteriorRingCount", HandleSpatialInteriorRingCountFunction },
      { "InteriorRingAt", HandleSpatialInteriorRingAtFunction },
      { "Distance", HandleSpatialDistanceFunction },
      #endregion

      #region Spatial boolean comparison
      { "SpatialIntersection", HandleSpatialIntersectionFunction },
      { "SpatialIntersects", HandleSpatialIntersectsFunction },
      { "SpatialUnion", HandleSpatialUnionFunction },
      { "SpatialDifference", HandleSpatialDifferenceFunction },
      { "SpatialSymmetricDifference", HandleSpatialSymmetricDifferenceFunction },
      { "SpatialEquals", HandleSpatialEqualsFunction },
      { "SpatialDisjoint", HandleSpatialDisjointFunction },
      { "SpatialContains", HandleSpatialContainsFunction },
      { "SpatialTouches", HandleSpatialTouchesFunction },
      { "SpatialOverlaps", HandleSpatialOverlapsFunction },
      { "SpatialWithin", HandleSpatialWithinFunction },
      { "SpatialRelate", HandleSpatialRelateFunction },
      { "SpatialCrosses", HandleSpatialCrossesFunction },
      #endregion

      #region SqlServer functions
      { "SqlServer_DATEPART", HandleSqlServerDatePartFunction },
      { "SqlServer_RAND", HandleSqlServerRandFunction },
      #endregion
    };

    /// <summary>
    /// Second translator table, exposed through SecondaryTranslators, holding store function names
    /// such as the JSON_VALUE family, DateInterval and LIKE. Every JSON_VALUE variant reaches one
    /// handler, which picks the RETURNING type from the uppercased name.
    /// </summary>
    private static readonly Dictionary<string, ScalarTranslator> ExtraFunctionTranslators = new Dictionary<string, ScalarTranslator>()
    {
      #region Store functions
      { "IS_JSON", HandleStoreIsJsonFunction },
      { "JSON_VALUE", HandleStoreJsonValueAsCommonFunction },
      { "JSON_VALUE_AS_BYTE", HandleStoreJsonValueAsCommonFunction },
      { "JSON_VALUE_AS_SBYTE", HandleStoreJsonValueAsCommonFunction },
      { "JSON_VALUE_AS_INT16", HandleStoreJsonValueAsCommonFunction },
      { "JSON_VALUE_AS_INT32", HandleStoreJsonValueAsCommonFunction },
      { "JSON_VALUE_AS_INT64", HandleStoreJsonValueAsCommonFunction },
      { "JSON_VALUE_AS_SINGLE", HandleStoreJsonValueAsCommonFunction },
      { "JSON_VALUE_AS_DOUBLE", HandleStoreJsonValueAsCommonFunction },
      { "JSON_VALUE_AS_DECIMAL", HandleStoreJsonValueAsCommonFunction },
      { "JSON_VALUE_AS_DATETIME", HandleStoreJsonValueAsCommonFunction },
      { "DateInterval", HandleStoreDateIntervalFunction },
      { "LIKE", TranslateLike },
      #endregion
    };

    /// <summary>
    /// Aggregate names and their Oracle replacements, exposed through LiteralRenames; for example
    /// StDevP becomes STDDEV_POP and BigCount becomes count.
    /// </summary>
    private static readonly Dictionary<string, string> AggregateNameMap = new Dictionary<string, string>()
    {
      { "BigCount", "count" },
      { "StDev", "STDDEV" },
      { "StDevP", "STDDEV_POP" },
      { "Var", "VAR_SAMP" },
      { "VarP", "VAR_POP" },
    };

    /// <summary>
    /// Time-difference names smaller than a day, exposed through UnsupportedFunctions; none of them
    /// has an entry in either translator table, unlike DiffYears, DiffMonths and DiffDays.
    /// </summary>
    private static readonly List<string> DiffFunctionNames = new List<string>()
    {
      { "DiffHours" },
      { "DiffMinutes" },
      { "DiffSeconds" },
      { "DiffMilliseconds" },
      { "DiffMicroseconds" },
      { "DiffNanoseconds" }
    };

    /// <summary>
    /// Starts empty and is never filled in this class; it is what ReservedFunctionNames returns.
    /// </summary>
    private static readonly List<string> AdditionalNames = new List<string>();

    #endregion

    /// <summary>
    /// Hands FunctionNameMap to the base class; the same static instance is returned on every call.
    /// </summary>
    protected override Dictionary<string, string> Renames
    {
      get { return FunctionNameMap; }
    }

    /// <summary>
    /// Hands FunctionTranslators, the main name-to-handler table, to the base class.
    /// </summary>
    protected override Dictionary<string, ScalarTranslator> PrimaryTranslators
    {
      get { return FunctionTranslators; }
    }

    /// <summary>
    /// Hands ExtraFunctionTranslators, the store function table, to the base class.
    /// </summary>
    protected override Dictionary<string, ScalarTranslator> SecondaryTranslators
    {
      get { return ExtraFunctionTranslators; }
    }

    /// <summary>
    /// Hands the aggregate rename table to the base class under the name LiteralRenames.
    /// </summary>
    protected override Dictionary<string, string> LiteralRenames
    {
      get { return AggregateNameMap; }
    }

    /// <summary>
    /// Reports the DiffHours through DiffNanoseconds names to the base class through
    /// UnsupportedFunctions.
    /// </summary>
    protected override List<string> UnsupportedFunctions
    {
      get { return DiffFunctionNames; }
    }

    /// <summary>
    /// Returns the always-empty AdditionalNames list.
    /// </summary>
    protected override List<string> ReservedFunctionNames
    {
      get { return AdditionalNames; }
    }

    #region Canonical Functions Handlers

    /// <summary>
    /// Writes the two operands joined by the concatenation token from ProviderSettings.Syntax;
    /// exactly two arguments are read, so any further ones are ignored.
    /// </summary>
    private static SqlFragment HandleCanonicalConcatFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Concat);
      AppendOperand(node.Arguments[1], visitor, result);
      return result;
    }

    /// <summary>
    /// Emits SUBSTR for ordinary strings and DBMS_LOB.SUBSTR for CLOB and NCLOB strings. The two
    /// Oracle functions take their numeric arguments in different orders, so the branches below
    /// write the operands differently.
    /// </summary>
    private static SqlFragment HandleCanonicalSubstringFunction(SqlGenerator visitor, FunctionExpression node)
    {
      bool isLob = false;
      TypedExpression primitiveType = (object)node.Arguments[0] as TypedExpression;
      if (primitiveType != null)
      {
        // Strings whose provider-specific type code is Clob or NClob are cut with DBMS_LOB.SUBSTR;
        // all others use SUBSTR.
        isLob = primitiveType.PrimitiveTypeKind == PrimitiveTypeKind.String && (primitiveType.DatabaseSpecificType == (int)OracleEntityDbType.Clob || primitiveType.DatabaseSpecificType == (int)OracleEntityDbType.NClob);
      }

      SqlBuilder result = NewBuilder(visitor);
      if (!isLob)
      {
        result.AppendFragment("SUBSTR(");
        AppendOperand(node.Arguments[0], visitor, result);
        result.AppendFragment(ProviderSettings.Syntax.Comma);
        AppendOperand(node.Arguments[1], visitor, result);
        if (node.Arguments.Count > 2)
        {
          result.AppendFragment(ProviderSettings.Syntax.Comma);
          AppendOperand(node.Arguments[2], visitor, result);
        }
      }
      else
      {
        // DBMS_LOB.SUBSTR takes the amount before the offset, so the length (argument 2) is
        // written before the start (argument 1). Without a length the constant 32767 is passed as
        // the amount, giving for example DBMS_LOB.SUBSTR(c, 32767, 5).
        result.AppendFragment("DBMS_LOB.SUBSTR(");
        AppendOperand(node.Arguments[0], visitor, result);
        result.AppendFragment(ProviderSettings.Syntax.Comma);
        if (node.Arguments.Count > 2)
          AppendOperand(node.Arguments[2], visitor, result);
        else
          result.AppendFragment("32767");
        result.AppendFragment(ProviderSettings.Syntax.Comma);
        AppendOperand(node.Arguments[1], visitor, result);
      }
      result.AppendFragment(")");

      return result;
    }

    /// <summary>
    /// Left(s, n) becomes SUBSTR(s, 1, n), taking n characters from position 1; for example
    /// Left('abcde', 2) gives 'ab'.
    /// </summary>
    private static SqlFragment HandleCanonicalLeftFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("SUBSTR(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      result.AppendFragment("1");
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(")");
      return result;
    }

    /// <summary>
    /// Right(s, n) returns SUBSTR(s, -n, n) when s has at least n characters and s itself
    /// otherwise. For example, 'abcde' with n = 2 gives SUBSTR('abcde', -2, 2) = 'de', while 'ab'
    /// with n = 5 returns 'ab'. The operands are written several times, so each appears repeatedly
    /// in the SQL.
    /// </summary>
    private static SqlFragment HandleCanonicalRightFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("(CASE WHEN LENGTH(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(")");
      result.AppendFragment(ProviderSettings.Syntax.GreaterOrEqual);
      result.AppendFragment("(");
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(") THEN ");
      result.AppendFragment("SUBSTR(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      result.AppendFragment("-(");
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(")");
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(")");
      result.AppendFragment(" ELSE ");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(" END)");
      return result;
    }

    /// <summary>
    /// Emits INSTR(argument 1, argument 0): INSTR takes the string searched first, so the first
    /// canonical argument, the text looked for, goes second. An optional third argument is passed
    /// on as INSTR's start position.
    /// </summary>
    private static SqlFragment HandleCanonicalIndexOfFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);

      result.AppendFragment("INSTR(");
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      AppendOperand(node.Arguments[0], visitor, result);
      if (node.Arguments.Count > 2)
      {
        result.AppendFragment(ProviderSettings.Syntax.Comma);
        AppendOperand(node.Arguments[2], visitor, result);
      }
      result.AppendFragment(")");

      return result;
    }

    /// <summary>
    /// Emits CURRENT_DATE, the Oracle DATE value of the session clock.
    /// </summary>
    private static SqlFragment HandleCanonicalCurrentDateTimeFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("CURRENT_DATE");
      return result;
    }

    /// <summary>
    /// Converts CURRENT_TIMESTAMP to UTC with SYS_EXTRACT_UTC, giving a timestamp with no zone
    /// part.
    /// </summary>
    private static SqlFragment HandleCanonicalCurrentUtcDateTimeFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("SYS_EXTRACT_UTC(CURRENT_TIMESTAMP)");
      return result;
    }

    /// <summary>
    /// Emits CURRENT_TIMESTAMP, which keeps its time-zone offset.
    /// </summary>
    private static SqlFragment HandleCanonicalCurrentDateTimeOffsetFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("CURRENT_TIMESTAMP");
      return result;
    }

    /// <summary>
    /// Delegates to AddSqlExpressionOffsetMinutes, which the SQL Server DATEPART handler also uses
    /// for the TZ part.
    /// </summary>
    private static SqlFragment HandleCanonicalGetTotalOffsetMinutesFunction(SqlGenerator visitor, FunctionExpression node)
    {
      return AddSqlExpressionOffsetMinutes(visitor, node.Arguments[0]);
    }

    /// <summary>
    /// Computes the offset in minutes as TIMEZONE_HOUR * 60 + TIMEZONE_MINUTE; for an offset of
    /// +05:30 this gives 5 * 60 + 30 = 330. The operand is written twice, once for each EXTRACT.
    /// </summary>
    private static SqlFragment AddSqlExpressionOffsetMinutes(SqlGenerator visitor, ExpressionNode operand)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("(EXTRACT (TIMEZONE_HOUR FROM (");
      AppendOperand(operand, visitor, result);
      result.AppendFragment("))");
      result.AppendFragment(ProviderSettings.Syntax.Multiply);
      result.AppendFragment("60");
      result.AppendFragment(ProviderSettings.Syntax.Plus);
      result.AppendFragment("EXTRACT (TIMEZONE_MINUTE FROM (");
      AppendOperand(operand, visitor, result);
      result.AppendFragment(")))");
      return result;
    }

    /// <summary>
    /// Year through Second all arrive here; the uppercased node name, such as YEAR or SECOND, is
    /// the EXTRACT field. Exactly one argument is required, otherwise an ArgumentException is
    /// thrown.
    /// </summary>
    private static SqlFragment HandleCanonicalDatePartFunction(SqlGenerator visitor, FunctionExpression node)
    {
      string functionName = node.Name.ToUpperInvariant();

      if (node.Arguments.Count != 1)
        throw new ArgumentException($"{functionName} function should have exactly one argument.");

      return AddSqlExpressionExtract(visitor, functionName, node.Arguments[0]);
    }

    /// <summary>
    /// Builds EXTRACT(field FROM (x)). The field must be YEAR, MONTH, DAY, HOUR, MINUTE or SECOND,
    /// and any other value throws InvalidOperationException; SqlServer_DATEPART relies on this to
    /// reject parts it does not map.
    /// </summary>
    private static SqlFragment AddSqlExpressionExtract(SqlGenerator visitor, string dateType, ExpressionNode operand)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("EXTRACT(");
      bool needull;
      switch (dateType)
      {
        case "YEAR":
        case "MONTH":
        case "DAY":
          needull = false;
          break;
        case "HOUR":
        case "MINUTE":
        case "SECOND":
          // For the time fields, only an operand typed as Time is passed as is; a DATE, a
          // timestamp, or an operand whose type cannot be found is converted first. Time values
          // include the INTERVAL DAY TO SECOND that CreateTime produces.
          TypedExpression ptype = operand.GetTypeUsage();
          if (ptype != null)
            needull = ptype.PrimitiveTypeKind != PrimitiveTypeKind.Time;
          else
            needull = true;
          break;
        default:
          throw new InvalidOperationException($"Unknown modifier '{dateType}' for EXTRACT function.");
      }
      result.AppendFragment(dateType);

      result.AppendFragment(" FROM (");
      // The conversion is a TO_CHAR and TO_TIMESTAMP round trip through the mask 'yyyy-mm-dd
      // hh24:mi:ss', which has no fractional part. For example, 13:45:30.5 extracts SECOND as 30,
      // not 30.5.
      if (needull)
        result.AppendFragment("TO_TIMESTAMP(TO_CHAR(");

      AppendOperand(operand, visitor, result);

      if (needull)
      {
        result.AppendFragment(ProviderSettings.Syntax.Comma);
        result.AppendFragment("'yyyy-mm-dd hh24:mi:ss')");
        result.AppendFragment(ProviderSettings.Syntax.Comma);
        result.AppendFragment("'yyyy-mm-dd hh24:mi:ss')");
      }

      result.AppendFragment("))");

      return result;
    }

    /// <summary>
    /// Delegates to AddSqlExpressionMilliseconds, which SqlServer_DATEPART also reaches for MS.
    /// </summary>
    private static SqlFragment HandleCanonicalDatePartMillisecondFunction(SqlGenerator visitor, FunctionExpression node)
    {
      return AddSqlExpressionMilliseconds(visitor, node.Arguments[0]);
    }

    private static SqlFragment AddSqlExpressionMilliseconds(SqlGenerator visitor, ExpressionNode operand)
    {
      SqlBuilder result = NewBuilder(visitor);
      // TO_CHAR with 'FF3' gives the first three fractional digits as an integer, which are the
      // milliseconds. Example: with six fractional digits, 123456 becomes 123.
      result.AppendFragment("TO_NUMBER(TO_CHAR(");
      AppendOperand(operand, visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      result.AppendFragment("'FF3'))");
      return result;
    }

    /// <summary>
    /// Wraps BITAND in TO_NUMBER so the result is an Oracle NUMBER; for example 6 &amp; 3 gives
    /// BITAND(6, 3) = 2.
    /// </summary>
    private static SqlFragment HandleCanonicalBitwiseAndFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("TO_NUMBER(BITAND(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment("))");
      return result;
    }

    /// <summary>
    /// Builds OR from BITAND as a + b - BITAND(a, b), since the common bits are counted twice in
    /// the sum. For example 5 | 3 gives 5 + 3 - 1 = 7. Each operand is written twice.
    /// </summary>
    private static SqlFragment HandleCanonicalBitwiseOrFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("((");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(")");
      result.AppendFragment(ProviderSettings.Syntax.Plus);
      result.AppendFragment("(");
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(")");
      result.AppendFragment(ProviderSettings.Syntax.Minus);
      result.AppendFragment("BITAND(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment("))");
      return result;
    }

    /// <summary>
    /// Builds XOR as a + b - 2 * BITAND(a, b), removing the common bits from both operands. For
    /// example 5 ^ 3 gives 5 + 3 - 2 * 1 = 6.
    /// </summary>
    private static SqlFragment HandleCanonicalBitwiseXorFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("((");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(")");
      result.AppendFragment(ProviderSettings.Syntax.Plus);
      result.AppendFragment("(");
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(")");
      result.AppendFragment(ProviderSettings.Syntax.Minus);
      result.AppendFragment("2");
      result.AppendFragment(ProviderSettings.Syntax.Multiply);
      result.AppendFragment("BITAND(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment("))");
      return result;
    }

    /// <summary>
    /// Emits SYS_GUID(), which Oracle evaluates separately for each row that uses it.
    /// </summary>
    private static SqlFragment HandleCanonicalNewGuidFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("SYS_GUID()");

      return result;
    }

    /// <summary>
    /// StartsWith, Contains and EndsWith each wrap their condition in CASE WHEN ... THEN 1 ELSE 0
    /// END, so the result is a number 1 or 0 that can be selected or compared, not a bare
    /// predicate.
    /// </summary>
    private static SqlFragment HandleCanonicalStartsWithAsCaseFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("CASE WHEN ");
      AppendStartsWithCondition(result, visitor, node);
      result.AppendFragment(" THEN 1 ELSE 0 END");

      return result;
    }

    /// <summary>
    /// Argument 0 is the string and argument 1 the prefix; a match starting at position 1 means the
    /// string starts with it. For example, INSTR('abcde', 'ab') = 1 is true.
    /// </summary>
    private static void AppendStartsWithCondition(SqlBuilder result, SqlGenerator visitor, FunctionExpression node)
    {
      result.AppendFragment("INSTR(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(")");
      result.AppendFragment(ProviderSettings.Syntax.Equal);
      result.AppendFragment("1");
    }

    private static SqlFragment HandleCanonicalContainsAsCaseFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("CASE WHEN ");
      AppendContainsCondition(result, visitor, node);
      result.AppendFragment(" THEN 1 ELSE 0 END");

      return result;
    }

    /// <summary>
    /// True when the second argument occurs anywhere in the first, because INSTR returns 0 only
    /// when no match is found. For example, INSTR('abcde', 'cd') = 3 &gt; 0.
    /// </summary>
    private static void AppendContainsCondition(SqlBuilder result, SqlGenerator visitor, FunctionExpression node)
    {
      result.AppendFragment("INSTR(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(")");
      result.AppendFragment(ProviderSettings.Syntax.Greater);
      result.AppendFragment("0");
    }

    private static SqlFragment HandleCanonicalEndsWithAsCaseFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("CASE WHEN ");
      AppendEndsWithCondition(result, visitor, node);
      result.AppendFragment(" THEN 1 ELSE 0 END");

      return result;
    }

    /// <summary>
    /// The first INSTR &gt; 0 test keeps a missing suffix from passing the position check; both
    /// INSTR calls and both LENGTH calls repeat the operands.
    /// </summary>
    private static void AppendEndsWithCondition(SqlBuilder result, SqlGenerator visitor, FunctionExpression node)
    {
      // The match must exist, and the position of its last occurrence (INSTR searching backward
      // from the end) must equal LENGTH(s) - LENGTH(suffix) + 1.
      // Example: "abcde" ending with "de" gives INSTR = 4 = 5 - 2 + 1.
      result.AppendFragment("INSTR(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(")");
      result.AppendFragment(ProviderSettings.Syntax.Greater);
      result.AppendFragment("0 AND INSTR(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      result.AppendFragment("-1");
      result.AppendFragment(")");
      result.AppendFragment(ProviderSettings.Syntax.Equal);
      result.AppendFragment("LENGTH(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(")");
      result.AppendFragment(ProviderSettings.Syntax.Minus);
      result.AppendFragment("LENGTH(");
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(")");
      result.AppendFragment(ProviderSettings.Syntax.Plus);
      result.AppendFragment("1");
    }

    /// <summary>
    /// Maps Power(x, y) to POWER(x, y) with the arguments in the same order.
    /// </summary>
    private static SqlFragment HandleCanonicalPowerFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("POWER(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(")");

      return result;
    }

    /// <summary>
    /// The digit count is optional; with a single argument ROUND rounds to an integer.
    /// </summary>
    private static SqlFragment HandleCanonicalRoundFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("ROUND(");
      AppendOperand(node.Arguments[0], visitor, result);
      if (node.Arguments.Count > 1)
      {
        result.AppendFragment(ProviderSettings.Syntax.Comma);
        AppendOperand(node.Arguments[1], visitor, result);
      }
      result.AppendFragment(")");
      return result;
    }

    /// <summary>
    /// Serves both TruncateTime and Truncate. With one argument, TRUNC cuts a date value to
    /// midnight or a number to an integer; a second argument is passed on unchanged as TRUNC's
    /// format or digit count.
    /// </summary>
    private static SqlFragment HandleCanonicalTruncateFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("TRUNC(");
      AppendOperand(node.Arguments[0], visitor, result);
      if (node.Arguments.Count > 1)
      {
        result.AppendFragment(ProviderSettings.Syntax.Comma);
        AppendOperand(node.Arguments[1], visitor, result);
      }
      result.AppendFragment(")");
      return result;
    }

    /// <summary>
    /// Builds the text year-month-day hour:minute:second from the six arguments and parses it with
    /// the mask 'yyyy-mm-dd hh24:mi:ss'. AppendQuotedOperand gets true in its first flag only for
    /// the year and in its second flag only for the seconds, the two ends of that text.
    /// </summary>
    private static SqlFragment HandleCanonicalCreateDateTimeFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("TO_TIMESTAMP(");
      AppendQuotedOperand(node.Arguments[0], result, visitor, node, true, false);
      result.AppendFragment("-");
      AppendQuotedOperand(node.Arguments[1], result, visitor, node, false, false);
      result.AppendFragment("-");
      AppendQuotedOperand(node.Arguments[2], result, visitor, node, false, false);
      result.AppendFragment(" ");
      AppendQuotedOperand(node.Arguments[3], result, visitor, node, false, false);
      result.AppendFragment(":");
      AppendQuotedOperand(node.Arguments[4], result, visitor, node, false, false);
      result.AppendFragment(":");
      AppendQuotedOperand(node.Arguments[5], result, visitor, node, false, true);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      result.AppendFragment("'yyyy-mm-dd hh24:mi:ss')");
      return result;
    }

    /// <summary>
    /// Writes the same date and time text as CreateDateTime and then appends a zone offset, parsing
    /// with the mask 'yyyy-mm-dd hh24:mi:ss TZH:TZM'. The seconds are passed false in the last
    /// flag, because the offset still has to be added to the text.
    /// </summary>
    private static SqlFragment HandleCanonicalCreateDateTimeOffsetFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("TO_TIMESTAMP_TZ(");
      AppendQuotedOperand(node.Arguments[0], result, visitor, node, true, false);
      result.AppendFragment("-");
      AppendQuotedOperand(node.Arguments[1], result, visitor, node, false, false);
      result.AppendFragment("-");
      AppendQuotedOperand(node.Arguments[2], result, visitor, node, false, false);
      result.AppendFragment(" ");
      AppendQuotedOperand(node.Arguments[3], result, visitor, node, false, false);
      result.AppendFragment(":");
      AppendQuotedOperand(node.Arguments[4], result, visitor, node, false, false);
      result.AppendFragment(":");
      AppendQuotedOperand(node.Arguments[5], result, visitor, node, false, false);
      result.AppendFragment(" ");

      // A constant int offset is formatted in C# and written straight into the text before the
      // closing quote. Any other offset expression takes the SQL branch below.
      ExpressionNode offsetExpr = node.Arguments[6];
      object offsetExprValue;
      if (DbExpressionExtensions.TryGetConstantValue(offsetExpr, out offsetExprValue) && offsetExprValue != null && offsetExprValue is int)
      {
        int totalMinutes = (int)offsetExprValue;

        if (totalMinutes >= 0)
        {
          result.AppendFragment("+");
        }
        else
        {
          result.AppendFragment("-");
        }

        // The offset is split into hours and minutes from its absolute value after the sign is
        // written. For example, -90 gives '-', 90 / 60 = 1 and 90 % 60 = 30, so the text ends with
        // -1:30. The minutes are not zero-padded, so 65 gives +1:5.
        int totalMinutesAbs = Math.Abs(totalMinutes);
        int totalHours = totalMinutesAbs / 60;
        int totalMinutesPart = totalMinutesAbs % 60;
        result.AppendFragment(totalHours.ToString(CultureInfo.InvariantCulture));
        result.AppendFragment(":");
        result.AppendFragment(totalMinutesPart.ToString(CultureInfo.InvariantCulture));
        result.AppendFragment("'");
      }
      else
      {
        // A non-constant offset is built in SQL: the string literal is closed, then the sign,
        // TRUNC(ABS(offset)/60) and MOD(ABS(offset), 60) are concatenated to form the TZH:TZM
        // part; TRUNC keeps the hours whole, as Oracle's division does not.
        result.AppendFragment("' || (CASE WHEN (");
        AppendOperand(offsetExpr, visitor, result);
        result.AppendFragment(") >= 0 THEN '+' ELSE '-' END) || TRUNC(ABS(");
        AppendOperand(offsetExpr, visitor, result);
        result.AppendFragment(") / 60) || ':' || MOD(ABS(");
        AppendOperand(offsetExpr, visitor, result);
        result.AppendFragment("), 60)");
      }

      result.AppendFragment(ProviderSettings.Syntax.Comma);
      result.AppendFragment("'yyyy-mm-dd hh24:mi:ss TZH:TZM')");
      return result;
    }

    /// <summary>
    /// Casts the text '0 h:m:s' to INTERVAL DAY TO SECOND, so the day field is always 0. For
    /// example, 13, 5 and 30 become '0 13:5:30'. The result is the Time-kind value that
    /// AddSqlExpressionExtract passes to EXTRACT without conversion.
    /// </summary>
    private static SqlFragment HandleCanonicalCreateTimeFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("CAST('0 ");
      AppendQuotedOperand(node.Arguments[0], result, visitor, node, false, false);
      result.AppendFragment(":");
      AppendQuotedOperand(node.Arguments[1], result, visitor, node, false, false);
      result.AppendFragment(":");
      AppendQuotedOperand(node.Arguments[2], result, visitor, node, false, true);
      result.AppendFragment(" AS INTERVAL DAY TO SECOND)");
      return result;
    }

    /// <summary>
    /// Subtracts the truncated start of the year from the truncated date and adds 1, so the first
    /// day of a year gives 1. A value lying 31 days after the start of its year gives 31 + 1 = 32.
    /// CAST AS DATE makes timestamps subtract as days.
    /// </summary>
    private static SqlFragment HandleCanonicalDayOfYearFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);

      result.AppendFragment("TRUNC(CAST(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(" AS DATE)");
      result.AppendFragment(ProviderSettings.Syntax.Minus);
      result.AppendFragment("TRUNC(CAST(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(" AS DATE)");
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      result.AppendFragment("'YEAR'))");
      result.AppendFragment(ProviderSettings.Syntax.Plus);
      result.AppendFragment("1");

      return result;
    }

    /// <summary>
    /// Converts years to months for ADD_MONTHS by multiplying by 12; for example, adding 2 years
    /// becomes ADD_MONTHS(d, (2) * 12), that is 24 months. The parentheses keep an expression
    /// operand from binding to the multiplication.
    /// </summary>
    private static SqlFragment HandleCanonicalAddYearsFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("ADD_MONTHS(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      result.AppendFragment("(");
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(")");
      result.AppendFragment(ProviderSettings.Syntax.Multiply);
      result.AppendFragment("12)");
      return result;
    }

    /// <summary>
    /// Passes the month count straight to ADD_MONTHS.
    /// </summary>
    private static SqlFragment HandleCanonicalAddMonthsFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("ADD_MONTHS(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(")");
      return result;
    }

    /// <summary>
    /// AddDays through AddSeconds add NUMTODSINTERVAL(n, unit) to the value, so fractional counts
    /// work; for example 1.5 with 'DAY' adds 36 hours.
    /// </summary>
    private static SqlFragment HandleCanonicalAddDaysFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Plus);
      result.AppendFragment("NUMTODSINTERVAL(");
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      result.AppendFragment("'DAY'))");
      return result;
    }

    private static SqlFragment HandleCanonicalAddHoursFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Plus);
      result.AppendFragment("NUMTODSINTERVAL(");
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      result.AppendFragment("'HOUR'))");
      return result;
    }

    private static SqlFragment HandleCanonicalAddMinutesFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Plus);
      result.AppendFragment("NUMTODSINTERVAL(");
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      result.AppendFragment("'MINUTE'))");
      return result;
    }

    private static SqlFragment HandleCanonicalAddSecondsFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Plus);
      result.AppendFragment("NUMTODSINTERVAL(");
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      result.AppendFragment("'SECOND'))");
      return result;
    }

    /// <summary>
    /// Oracle has no millisecond unit for NUMTODSINTERVAL, so the count is divided by 1000 and
    /// added as seconds; for example 1500 becomes 1.5 seconds.
    /// </summary>
    private static SqlFragment HandleCanonicalAddMillisecondsFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Plus);
      result.AppendFragment("NUMTODSINTERVAL(");
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Divide);
      result.AppendFragment("1000");
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      result.AppendFragment("'SECOND'))");
      return result;
    }

    /// <summary>
    /// Microseconds are divided by 1000000 and added as seconds; for example 2500000 adds 2.5
    /// seconds.
    /// </summary>
    private static SqlFragment HandleCanonicalAddMicrosecondsFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Plus);
      result.AppendFragment("NUMTODSINTERVAL(");
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Divide);
      result.AppendFragment("1000000, 'SECOND'))");
      return result;
    }

    /// <summary>
    /// Nanoseconds are divided by 1000000000 and added as seconds; for example 500000000 adds 0.5
    /// seconds.
    /// </summary>
    private static SqlFragment HandleCanonicalAddNanosecondsFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);

      result.AppendFragment("(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Plus);
      result.AppendFragment("NUMTODSINTERVAL(");
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Divide);
      result.AppendFragment("1000000000, 'SECOND'))");

      return result;
    }

    /// <summary>
    /// MONTHS_BETWEEN takes the later value first, so argument 1 is written before argument 0; the
    /// month count is divided by 12 and truncated toward zero. For example, 30 months gives 2.5,
    /// which becomes 2, and -30 becomes -2.
    /// </summary>
    private static SqlFragment HandleCanonicalDiffYearsFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("TRUNC(MONTHS_BETWEEN(");
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(")");
      result.AppendFragment(ProviderSettings.Syntax.Divide);
      result.AppendFragment("12)");
      return result;
    }

    /// <summary>
    /// Whole months between the two values, later argument first and truncated toward zero; for
    /// example 2.9 months gives 2.
    /// </summary>
    private static SqlFragment HandleCanonicalDiffMonthsFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("TRUNC(MONTHS_BETWEEN(");
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment("))");
      return result;
    }

    /// <summary>
    /// Subtracting two Oracle DATE values gives days as a number that can hold a fraction and is
    /// not truncated here; for example values 36 hours apart give 1.5.
    /// </summary>
    private static SqlFragment HandleCanonicalDiffDaysFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("CAST(");
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(" AS DATE)");
      result.AppendFragment(ProviderSettings.Syntax.Minus);
      result.AppendFragment("CAST(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(" AS DATE)");
      return result;
    }

    #endregion

    #region Store Functions Handlers

    /// <summary>
    /// Maps every JSON_VALUE variant to Oracle JSON_VALUE(doc, path) and, for the typed variants,
    /// adds RETURNING NUMBER or RETURNING TIMESTAMP. For example, JSON_VALUE_AS_INT32(doc, path)
    /// becomes JSON_VALUE(doc, path RETURNING NUMBER).
    /// </summary>
    private static SqlFragment HandleStoreJsonValueAsCommonFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      string returningType = null;
      // Plain JSON_VALUE matches no case, so returningType stays null and no RETURNING clause is
      // written; the name is uppercased first, so the match ignores case.
      switch (node.Name.ToUpperInvariant())
      {
        case "JSON_VALUE_AS_BYTE":
        case "JSON_VALUE_AS_SBYTE":
        case "JSON_VALUE_AS_INT16":
        case "JSON_VALUE_AS_INT32":
        case "JSON_VALUE_AS_INT64":
        case "JSON_VALUE_AS_SINGLE":
        case "JSON_VALUE_AS_DOUBLE":
        case "JSON_VALUE_AS_DECIMAL":
          returningType = "NUMBER";
          break;
        case "JSON_VALUE_AS_DATETIME":
          returningType = "TIMESTAMP";
          break;
      }

      result.AppendFragment("JSON_VALUE(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      AppendOperand(node.Arguments[1], visitor, result);
      if (!string.IsNullOrEmpty(returningType))
      {
        // A third argument is accepted only as a boolean constant, and anything else throws
        // ArgumentException. When it is true the RETURNING clause is dropped, so the call behaves
        // like plain JSON_VALUE.
        bool suppressReturning = false;
        if (node.Arguments.Count == 3)
        {
          bool suppressValue;
          if (!DbExpressionExtensions.TryGetBooleanConstant(node.Arguments[2], out suppressValue))
            throw new ArgumentException("SuppressReturning argument should be constant boolean value.");
          suppressReturning = suppressValue;
        }
        if (!suppressReturning)
        {
          result.AppendFragment(" RETURNING ");
          result.AppendFragment(returningType);
        }
      }
      result.AppendFragment(")");

      return result;
    }

    /// <summary>
    /// Writes the Oracle condition x IS JSON, a predicate rather than a value.
    /// </summary>
    private static SqlFragment HandleStoreIsJsonFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(" IS JSON");
      return result;
    }

    /// <summary>
    /// Subtracts the two arguments after converting each with TO_TIMESTAMP, first minus second; a
    /// difference of two Oracle timestamps is an INTERVAL DAY TO SECOND.
    /// </summary>
    private static SqlFragment HandleStoreDateIntervalFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("TO_TIMESTAMP(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(")");
      result.AppendFragment(ProviderSettings.Syntax.Minus);
      result.AppendFragment("TO_TIMESTAMP(");
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(")");

      return result;
    }

    #endregion
    #region Spatial Functions Handlers

    /// <summary>
    /// Returns well-known text through SDO_UTIL.TO_WKTGEOMETRY. The function is available only when
    /// OracleSpatialEngineChecks.IsRelease2OrLater passes, and the call throws before any SQL is
    /// built otherwise.
    /// </summary>
    private static SqlFragment HandleSpatialAsTextFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.IsRelease2OrLater())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      SqlBuilder result = NewBuilder(visitor);

      // A literal NULL argument becomes a typed NullExpression and is written as the whole result,
      // without any call to the spatial conversion. AsBinary, AsGml and AsExtendedText repeat this
      // step with their own result types.
      ExpressionNode argument = node.Arguments[0];
      if (argument.IsKind(DbExpressionKind.Null))
      {
        argument = new NullExpression(PrimitiveTypeKind.String, 6);
        AppendOperand(argument, visitor, result);
        return result;
      }

      // When ReadAs2D is set, the geometry is first passed through SDO_CS.MAKE_2D. The setting is
      // read again before the closing parenthesis, and both reads have to agree for the
      // parentheses to pair.
      result.AppendFragment("SDO_UTIL.TO_WKTGEOMETRY(");
      if (Devart.Common.Entity.ProviderSettings.GetInstance().ReadAs2D)
        result.AppendFragment("SDO_CS.MAKE_2D(");

      AppendOperand(argument, visitor, result);

      if (Devart.Common.Entity.ProviderSettings.GetInstance().ReadAs2D)
        result.AppendFragment(")");

      result.AppendFragment(")");

      return result;
    }

    /// <summary>
    /// Same shape as AsText, but produces well-known binary through SDO_UTIL.TO_WKBGEOMETRY and
    /// uses a Binary-typed null literal.
    /// </summary>
    private static SqlFragment HandleSpatialAsBinaryFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.IsRelease2OrLater())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      SqlBuilder result = NewBuilder(visitor);

      ExpressionNode argument = node.Arguments[0];
      if (argument.IsKind(DbExpressionKind.Null))
      {
        argument = new NullExpression(PrimitiveTypeKind.Binary, 3);
        AppendOperand(argument, visitor, result);
        return result;
      }

      result.AppendFragment("SDO_UTIL.TO_WKBGEOMETRY(");
      if (Devart.Common.Entity.ProviderSettings.GetInstance().ReadAs2D)
        result.AppendFragment("SDO_CS.MAKE_2D(");

      AppendOperand(argument, visitor, result);

      if (Devart.Common.Entity.ProviderSettings.GetInstance().ReadAs2D)
        result.AppendFragment(")");

      result.AppendFragment(")");

      return result;
    }

    /// <summary>
    /// The engine picks the GML writer: TO_GML311GEOMETRY for Spatial 11g and later, TO_GMLGEOMETRY
    /// for the 10g-era engines and for Locator 11g and 11g R2. Locator 9i and 10g R2 throw
    /// not-supported, and an engine value not listed throws the unexpected-engine error.
    /// </summary>
    private static SqlFragment HandleSpatialAsGmlFunction(SqlGenerator visitor, FunctionExpression node)
    {
      OracleSpatialEngineVersion engine = OracleSpatialEngineChecks.GetSpatialEngine();
      switch (engine)
      {
        case OracleSpatialEngineVersion.Spatial11g:
        case OracleSpatialEngineVersion.Spatial11gR2:
        case OracleSpatialEngineVersion.Spatial12c:
        case OracleSpatialEngineVersion.Spatial18c:
        case OracleSpatialEngineVersion.Spatial19c:
        case OracleSpatialEngineVersion.Spatial21c:
          {
            SqlBuilder result = NewBuilder(visitor);

            ExpressionNode argument = node.Arguments[0];
            if (argument.IsKind(DbExpressionKind.Null))
            {
              argument = new NullExpression(PrimitiveTypeKind.String, 6);
              AppendOperand(argument, visitor, result);
              return result;
            }

            result.AppendFragment("SDO_UTIL.TO_GML311GEOMETRY(");
            if (Devart.Common.Entity.ProviderSettings.GetInstance().ReadAs2D)
              result.AppendFragment("SDO_CS.MAKE_2D(");

            AppendOperand(argument, visitor, result);

            if (Devart.Common.Entity.ProviderSettings.GetInstance().ReadAs2D)
              result.AppendFragment(")");

            result.AppendFragment(")");

            return result;
          }

        // Older engines get SDO_UTIL.TO_GMLGEOMETRY, with the same null shortcut and optional
        // MAKE_2D wrapping as the newer branch.
        case OracleSpatialEngineVersion.Spatial10gR2:
        case OracleSpatialEngineVersion.Locator10g:
        case OracleSpatialEngineVersion.Spatial10g:
        case OracleSpatialEngineVersion.Locator11g:
        case OracleSpatialEngineVersion.Locator11gR2:
          {
            SqlBuilder result = NewBuilder(visitor);

            ExpressionNode argument = node.Arguments[0];
            if (argument.IsKind(DbExpressionKind.Null))
            {
              argument = new NullExpression(PrimitiveTypeKind.String, 6);
              AppendOperand(argument, visitor, result);
              return result;
            }

            result.AppendFragment("SDO_UTIL.TO_GMLGEOMETRY(");
            if (Devart.Common.Entity.ProviderSettings.GetInstance().ReadAs2D)
              result.AppendFragment("SDO_CS.MAKE_2D(");

            AppendOperand(argument, visitor, result);

            if (Devart.Common.Entity.ProviderSettings.GetInstance().ReadAs2D)
              result.AppendFragment(")");

            result.AppendFragment(")");

            return result;
          }

        // These engines throw the not-supported exception before anything is written.
        case OracleSpatialEngineVersion.Locator9i:
        case OracleSpatialEngineVersion.Locator10gR2:
          {
            throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);
          }

        default:
          {
            throw SpatialErrorFactory.CreateUnexpectedEngineFunctionException(node);
          }
      }
    }

    /// <summary>
    /// Produces extended text of the form SRID=n;WKT, with a missing SRID written as 0. For
    /// example, SRID 100 and a point give 'SRID=100;POINT (...)'.
    /// </summary>
    private static SqlFragment HandleSpatialAsExtendedTextFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.IsRelease2OrLater())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      SqlBuilder result = NewBuilder(visitor);

      ExpressionNode argument = node.Arguments[0];
      if (argument.IsKind(DbExpressionKind.Null))
      {
        argument = new NullExpression(PrimitiveTypeKind.String, 6);
        AppendOperand(argument, visitor, result);
        return result;
      }

      // The CASE keeps a NULL geometry from becoming 'SRID=0;'. Oracle concatenation treats NULL
      // as empty text, so without the guard the prefix would still be returned.
      result.AppendFragment("(CASE WHEN ");

      AppendOperand(argument, visitor, result);

      result.AppendFragment(" IS NULL THEN NULL ELSE 'SRID=' || NVL(");

      AppendOperand(argument, visitor, result);
      result.AppendFragment(".SDO_SRID, '0') || ';' || SDO_UTIL.TO_WKTGEOMETRY(");
      if (Devart.Common.Entity.ProviderSettings.GetInstance().ReadAs2D)
        result.AppendFragment("SDO_CS.MAKE_2D(");

      AppendOperand(argument, visitor, result);

      if (Devart.Common.Entity.ProviderSettings.GetInstance().ReadAs2D)
        result.AppendFragment(")");

      result.AppendFragment(") END)");

      return result;
    }

    /// <summary>
    /// Serves every type-specific Geometry and Geography FromText and FromBinary name and always
    /// writes SDO_GEOMETRY(source, srid) from the first two arguments. SDO_GEOMETRY accepts either
    /// text or binary as its source, so one form fits all of them.
    /// </summary>
    private static SqlFragment HandleSpatialFromWithSridFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.IsRelease2OrLater())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("SDO_GEOMETRY(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(")");

      return result;
    }

    /// <summary>
    /// Uses the configured default geometry SRID when the call has no SRID argument.
    /// </summary>
    private static SqlFragment HandleSpatialGeometryFromFunction(SqlGenerator visitor, FunctionExpression node)
    {
      return HandleSpatialFrom(visitor, node, ProviderSettings.GetInstance().GetGeometryDefaultSrid());
    }

    private static SqlFragment HandleSpatialGeographyFromFunction(SqlGenerator visitor, FunctionExpression node)
    {
      return HandleSpatialFrom(visitor, node, ProviderSettings.GetInstance().GetGeographyDefaultSrid());
    }

    /// <summary>
    /// Passes -1, which HandleSpatialFrom treats as "no default", so the SRID comes only from an
    /// explicit argument or from the extended text itself.
    /// </summary>
    private static SqlFragment HandleSpatialFromExtendedTextFunction(SqlGenerator visitor, FunctionExpression node)
    {
      return HandleSpatialFrom(visitor, node, -1);
    }

    /// <summary>
    /// Builds SDO_GEOMETRY(source[, srid]) after the Release 2 check; the second argument wins over
    /// any default.
    /// </summary>
    private static SqlFragment HandleSpatialFrom(SqlGenerator visitor, FunctionExpression node, int defaultSrid)
    {
      if (!OracleSpatialEngineChecks.IsRelease2OrLater())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      SqlBuilder result = NewBuilder(visitor);

      result.AppendFragment("SDO_GEOMETRY(");
      AppendOperand(node.Arguments[0], visitor, result);

      // A default of 0 or -1 is not written, so SDO_GEOMETRY gets only the source; any other
      // default is written invariantly, so a default of 100 gives SDO_GEOMETRY(x, 100).
      if (node.Arguments.Count > 1)
      {
        result.AppendFragment(ProviderSettings.Syntax.Comma);
        AppendOperand(node.Arguments[1], visitor, result);
      }
      else if (defaultSrid != 0 && defaultSrid != -1)
      {
        result.AppendFragment(ProviderSettings.Syntax.Comma);
        result.AppendFragment(defaultSrid.ToString(CultureInfo.InvariantCulture));
      }

      result.AppendFragment(")");

      return result;
    }

    /// <summary>
    /// Rejects a second SRID argument before checking the engine; only Spatial 10g R2 and later
    /// engines reach SDO_UTIL.FROM_GML311GEOMETRY, while every Locator engine and Spatial 10g
    /// throw.
    /// </summary>
    private static SqlFragment HandleSpatialFromGmlFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (node.Arguments.Count > 1)
      {
        throw new NotSupportedException($"Edm function '{node.Name}' with an additional coordinate system id argument is not supported.");
      }

      OracleSpatialEngineVersion engine = OracleSpatialEngineChecks.GetSpatialEngine();
      switch (engine)
      {
        case OracleSpatialEngineVersion.Spatial10gR2:
        case OracleSpatialEngineVersion.Spatial11g:
        case OracleSpatialEngineVersion.Spatial11gR2:
        case OracleSpatialEngineVersion.Spatial12c:
        case OracleSpatialEngineVersion.Spatial18c:
        case OracleSpatialEngineVersion.Spatial19c:
        case OracleSpatialEngineVersion.Spatial21c:
          {
            SqlBuilder result = NewBuilder(visitor);
            result.AppendFragment("SDO_UTIL.FROM_GML311GEOMETRY(");
            AppendOperand(node.Arguments[0], visitor, result);
            result.AppendFragment(")");

            return result;
          }

        case OracleSpatialEngineVersion.Locator9i:
        case OracleSpatialEngineVersion.Locator10g:
        case OracleSpatialEngineVersion.Spatial10g:
        case OracleSpatialEngineVersion.Locator10gR2:
        case OracleSpatialEngineVersion.Locator11g:
        case OracleSpatialEngineVersion.Locator11gR2:
          {
            throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);
          }

        default:
          {
            throw SpatialErrorFactory.CreateUnexpectedEngineFunctionException(node);
          }
      }
    }

    /// <summary>
    /// Reads the SDO_SRID attribute and reports 0 when it is NULL, matching the 0 written by
    /// AsExtendedText.
    /// </summary>
    private static SqlFragment HandleSpatialCoordinateSystemIdFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("NVL(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(".SDO_SRID");
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      result.AppendFragment("0)");
      return result;
    }

    /// <summary>
    /// The SpatialTypeNameRepresentation setting chooses the output. OracleNumeric returns
    /// SDO_GTYPE unchanged, and the other two build a CASE over quoted names from
    /// GeometryTypeTable; the boolean passed to GetQuotedTypeName is the only difference between
    /// those two calls.
    /// </summary>
    private static SqlFragment HandleSpatialTypeNameFunction(SqlGenerator visitor, FunctionExpression node)
    {
      SpatialTypeNameRepresentation representation = Devart.Common.Entity.ProviderSettings.GetInstance().SpatialTypeNameRepresentation;
      switch (representation)
      {
        case SpatialTypeNameRepresentation.OracleNumeric:
          {
            SqlBuilder result = NewBuilder(visitor);
            AppendOperand(node.Arguments[0], visitor, result);
            result.AppendFragment(".SDO_GTYPE");
            return result;
          }
        case SpatialTypeNameRepresentation.OracleTypeName:
          {
            return HandleSpatialTypeNameFunction(
                visitor,
                node.Arguments[0],
                GeometryTypeTable.GetQuotedTypeName(SpatialGeometryType.Point, false),
                GeometryTypeTable.GetQuotedTypeName(SpatialGeometryType.LineString, false),
                GeometryTypeTable.GetQuotedTypeName(SpatialGeometryType.Polygon, false),
                GeometryTypeTable.GetQuotedTypeName(SpatialGeometryType.GeometryCollection, false),
                GeometryTypeTable.GetQuotedTypeName(SpatialGeometryType.MultiPoint, false),
                GeometryTypeTable.GetQuotedTypeName(SpatialGeometryType.MultiLineString, false),
                GeometryTypeTable.GetQuotedTypeName(SpatialGeometryType.MultiPolygon, false),
                GeometryTypeTable.GetQuotedTypeName(SpatialGeometryType.Solid, false),
                GeometryTypeTable.GetQuotedTypeName(SpatialGeometryType.MultiSolid, false),
                GeometryTypeTable.GetQuotedTypeName(SpatialGeometryType.Unknown, false));
          }
        case SpatialTypeNameRepresentation.OpenGisCompatibleName:
          {
            return HandleSpatialTypeNameFunction(
                visitor,
                node.Arguments[0],
                GeometryTypeTable.GetQuotedTypeName(SpatialGeometryType.Point, true),
                GeometryTypeTable.GetQuotedTypeName(SpatialGeometryType.LineString, true),
                GeometryTypeTable.GetQuotedTypeName(SpatialGeometryType.Polygon, true),
                GeometryTypeTable.GetQuotedTypeName(SpatialGeometryType.GeometryCollection, true),
                GeometryTypeTable.GetQuotedTypeName(SpatialGeometryType.MultiPoint, true),
                GeometryTypeTable.GetQuotedTypeName(SpatialGeometryType.MultiLineString, true),
                GeometryTypeTable.GetQuotedTypeName(SpatialGeometryType.MultiPolygon, true),
                GeometryTypeTable.GetQuotedTypeName(SpatialGeometryType.Solid, true),
                GeometryTypeTable.GetQuotedTypeName(SpatialGeometryType.MultiSolid, true),
                GeometryTypeTable.GetQuotedTypeName(SpatialGeometryType.Unknown, true));
          }
        default:
          {
            throw new InvalidOperationException("Unexpected SpatialTypeNameRepresentation.");
          }
      }
    }

    /// <summary>
    /// Shared by SpatialTypeName and by SpatialDimension on older engines. It takes one text per
    /// geometry kind and emits a CASE that selects one of them from the geometry's SDO_GTYPE.
    /// </summary>
    private static SqlFragment HandleSpatialTypeNameFunction(
      SqlGenerator visitor,
      ExpressionNode spatialObject,
      string typeNamePoint,
      string typeNameLineString,
      string typeNamePolygon,
      string typeNameGeometryCollection,
      string typeNameMultiPoint,
      string typeNameMultiLineString,
      string typeNameMultiPolygon,
      string typeNameSolid,
      string typeNameMultiSolid,
      string typeNameUnknown)
    {
      SqlBuilder result = NewBuilder(visitor);

      // BITAND with 15 keeps the low four bits of SDO_GTYPE, and the WHEN values 1 to 7, 8, 9 and
      // 0 are matched against them. For example, SDO_GTYPE 2003 gives BITAND(2003, 15) = 3, so the
      // polygon text is chosen.
      result.AppendFragment("CASE BITAND(");
      AppendOperand(spatialObject, visitor, result);
      result.AppendFragment(".SDO_GTYPE");
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      result.AppendFragment("15)");
      result.AppendSeparator();
      result.AppendFragment("WHEN 1 THEN ");
      result.AppendFragment(typeNamePoint);
      result.AppendSeparator();
      result.AppendFragment("WHEN 2 THEN ");
      result.AppendFragment(typeNameLineString);
      result.AppendSeparator();
      result.AppendFragment("WHEN 3 THEN ");
      result.AppendFragment(typeNamePolygon);
      result.AppendSeparator();
      result.AppendFragment("WHEN 4 THEN ");
      result.AppendFragment(typeNameGeometryCollection);
      result.AppendSeparator();
      result.AppendFragment("WHEN 5 THEN ");
      result.AppendFragment(typeNameMultiPoint);
      result.AppendSeparator();
      result.AppendFragment("WHEN 6 THEN ");
      result.AppendFragment(typeNameMultiLineString);
      result.AppendSeparator();
      result.AppendFragment("WHEN 7 THEN ");
      result.AppendFragment(typeNameMultiPolygon);

      // WHEN 8 and WHEN 9 are written only for Spatial 10g R2 and later. On other listed engines a
      // value of 8 or 9 falls through the CASE, and a CASE with no ELSE yields NULL.
      switch (OracleSpatialEngineChecks.GetSpatialEngine())
      {
        case OracleSpatialEngineVersion.Spatial10gR2:
        case OracleSpatialEngineVersion.Spatial11g:
        case OracleSpatialEngineVersion.Spatial11gR2:
        case OracleSpatialEngineVersion.Spatial12c:
        case OracleSpatialEngineVersion.Spatial18c:
        case OracleSpatialEngineVersion.Spatial19c:
        case OracleSpatialEngineVersion.Spatial21c:
          {
            result.AppendSeparator();
            result.AppendFragment("WHEN 8 THEN ");
            result.AppendFragment(typeNameSolid);

            result.AppendSeparator();
            result.AppendFragment("WHEN 9 THEN ");
            result.AppendFragment(typeNameMultiSolid);
            break;
          }

        case OracleSpatialEngineVersion.Locator9i:
        case OracleSpatialEngineVersion.Locator10g:
        case OracleSpatialEngineVersion.Spatial10g:
        case OracleSpatialEngineVersion.Locator10gR2:
        case OracleSpatialEngineVersion.Locator11g:
        case OracleSpatialEngineVersion.Locator11gR2:
          {
            break;
          }

        default:
          {
            throw SpatialErrorFactory.CreateUnexpectedEngineException();
          }
      }

      // WHEN 0 is written last and there is no ELSE, so any value matched by no WHEN yields NULL.
      result.AppendSeparator();
      result.AppendFragment("WHEN 0 THEN ");
      result.AppendFragment(typeNameUnknown);
      result.AppendSeparator();
      result.AppendFragment("END");

      return result;
    }

    /// <summary>
    /// XCoordinate and Longitude share this handler, as do YCoordinate and Latitude, because they
    /// read the same vertex column X or Y whether the value is geometry or geography.
    /// </summary>
    private static SqlFragment HandleSpatialXOrLongitudeFunction(SqlGenerator visitor, FunctionExpression node)
    {
      return HandleSpatialXYZCoordinateFunction("X", visitor, node);
    }

    private static SqlFragment HandleSpatialYOrLatitudeFunction(SqlGenerator visitor, FunctionExpression node)
    {
      return HandleSpatialXYZCoordinateFunction("Y", visitor, node);
    }

    private static SqlFragment HandleSpatialElevationFunction(SqlGenerator visitor, FunctionExpression node)
    {
      return HandleSpatialXYZCoordinateFunction("Z", visitor, node);
    }

    /// <summary>
    /// Measure reads the W column of the first vertex. Only Locator 9i and 10g are refused, and
    /// they throw rather than fall back to a point attribute.
    /// </summary>
    private static SqlFragment HandleSpatialMeasureFunction(SqlGenerator visitor, FunctionExpression node)
    {
      switch (OracleSpatialEngineChecks.GetSpatialEngine())
      {
        case OracleSpatialEngineVersion.Spatial10gR2:
        case OracleSpatialEngineVersion.Spatial10g:
        case OracleSpatialEngineVersion.Spatial11g:
        case OracleSpatialEngineVersion.Locator10gR2:
        case OracleSpatialEngineVersion.Locator11g:
        case OracleSpatialEngineVersion.Locator11gR2:
        case OracleSpatialEngineVersion.Spatial11gR2:
        case OracleSpatialEngineVersion.Spatial12c:
        case OracleSpatialEngineVersion.Spatial18c:
        case OracleSpatialEngineVersion.Spatial19c:
        case OracleSpatialEngineVersion.Spatial21c:
          {
            return HandleSpatialPropertyByFirstPoint("W", visitor, node);
          }

        case OracleSpatialEngineVersion.Locator9i:
        case OracleSpatialEngineVersion.Locator10g:
          {
            throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);
          }

        default:
          {
            throw SpatialErrorFactory.CreateUnexpectedEngineFunctionException(node);
          }
      }
    }

    /// <summary>
    /// Most engines read the coordinate from the first vertex through
    /// HandleSpatialPropertyByFirstPoint. Locator 9i and 10g read the SDO_POINT attribute of the
    /// geometry instead, for example g.SDO_POINT.X.
    /// </summary>
    private static SqlFragment HandleSpatialXYZCoordinateFunction(string coordinateName, SqlGenerator visitor, FunctionExpression node)
    {
      OracleSpatialEngineVersion engine = OracleSpatialEngineChecks.GetSpatialEngine();
      switch (engine)
      {
        case OracleSpatialEngineVersion.Spatial10gR2:
        case OracleSpatialEngineVersion.Spatial10g:
        case OracleSpatialEngineVersion.Spatial11g:
        case OracleSpatialEngineVersion.Locator10gR2:
        case OracleSpatialEngineVersion.Locator11g:
        case OracleSpatialEngineVersion.Locator11gR2:
        case OracleSpatialEngineVersion.Spatial11gR2:
        case OracleSpatialEngineVersion.Spatial12c:
        case OracleSpatialEngineVersion.Spatial18c:
        case OracleSpatialEngineVersion.Spatial19c:
        case OracleSpatialEngineVersion.Spatial21c:
          {
            return HandleSpatialPropertyByFirstPoint(coordinateName, visitor, node);
          }

        case OracleSpatialEngineVersion.Locator9i:
        case OracleSpatialEngineVersion.Locator10g:
          {
            SqlBuilder result = NewBuilder(visitor);
            AppendOperand(node.Arguments[0], visitor, result);
            result.AppendFragment(".SDO_POINT.");
            result.AppendFragment(coordinateName);
            return result;
          }

        default:
          {
            throw SpatialErrorFactory.CreateUnexpectedEngineFunctionException(node);
          }
      }
    }

    /// <summary>
    /// Sets result to the coordinate from the first point of the given spatial element.
    /// </summary>
    private static SqlFragment HandleSpatialPropertyByFirstPoint(string coordinatePropertyName, SqlGenerator visitor, FunctionExpression node)
    {
      // ROWNUM <= 1 keeps a single row of the vertex table, so only the first vertex is read even
      // for a line or multipoint. The whole expression is a scalar subquery.
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("(SELECT ");
      result.AppendFragment(coordinatePropertyName);
      result.AppendFragment(" FROM TABLE(SDO_UTIL.GETVERTICES(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(")) WHERE ROWNUM <= 1)");

      return result;
    }

    /// <summary>
    /// Spatial 11g and later, and Locator 11g R2, call ST_Dimension on an ST_GEOMETRY wrapper. The
    /// older engines reuse the type-name CASE, filling it with the
    /// GeometryTypeTable.GetTypeCodeText text for each kind.
    /// </summary>
    private static SqlFragment HandleSpatialDimensionFunction(SqlGenerator visitor, FunctionExpression node)
    {
      OracleSpatialEngineVersion engine = OracleSpatialEngineChecks.GetSpatialEngine();
      switch (engine)
      {
        case OracleSpatialEngineVersion.Spatial11g:
        case OracleSpatialEngineVersion.Locator11gR2:
        case OracleSpatialEngineVersion.Spatial11gR2:
        case OracleSpatialEngineVersion.Spatial12c:
        case OracleSpatialEngineVersion.Spatial18c:
        case OracleSpatialEngineVersion.Spatial19c:
        case OracleSpatialEngineVersion.Spatial21c:
          {
            SqlBuilder result = NewBuilder(visitor);
            result.AppendFragment("ST_GEOMETRY(");
            AppendOperand(node.Arguments[0], visitor, result);
            result.AppendFragment(").ST_Dimension()");

            return result;
          }
        // Spatial 10g R2 is in this group, so it uses the CASE form here even though it gets
        // ST-style methods elsewhere; since the CASE writes WHEN 8 and 9 on that engine, the solid
        // texts can be chosen.
        case OracleSpatialEngineVersion.Spatial10gR2:
        case OracleSpatialEngineVersion.Locator9i:
        case OracleSpatialEngineVersion.Locator10g:
        case OracleSpatialEngineVersion.Spatial10g:
        case OracleSpatialEngineVersion.Locator10gR2:
        case OracleSpatialEngineVersion.Locator11g:
          {
            return HandleSpatialTypeNameFunction(visitor, node.Arguments[0],
                GeometryTypeTable.GetTypeCodeText(SpatialGeometryType.Point),
                GeometryTypeTable.GetTypeCodeText(SpatialGeometryType.LineString),
                GeometryTypeTable.GetTypeCodeText(SpatialGeometryType.Polygon),
                GeometryTypeTable.GetTypeCodeText(SpatialGeometryType.GeometryCollection),
                GeometryTypeTable.GetTypeCodeText(SpatialGeometryType.MultiPoint),
                GeometryTypeTable.GetTypeCodeText(SpatialGeometryType.MultiLineString),
                GeometryTypeTable.GetTypeCodeText(SpatialGeometryType.MultiPolygon),
                GeometryTypeTable.GetTypeCodeText(SpatialGeometryType.Solid),
                GeometryTypeTable.GetTypeCodeText(SpatialGeometryType.MultiSolid),
                GeometryTypeTable.GetTypeCodeText(SpatialGeometryType.Unknown));
          }
        default:
          {
            throw SpatialErrorFactory.CreateUnexpectedEngineFunctionException(node);
          }
      }
    }

    /// <summary>
    /// VALIDATE_GEOMETRY_WITH_CONTEXT returns the text TRUE for a valid geometry and other text
    /// otherwise, so the comparison becomes 1 or 0. The tolerance is set by the argument's Geometry
    /// or Geography kind.
    /// </summary>
    private static SqlFragment HandleSpatialIsValidGeometryFunction(SqlGenerator visitor, FunctionExpression node)
    {
      TypedExpression spatialType = GetPrimitiveArgument(node.Arguments[0], node.Name);
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("(CASE WHEN SDO_GEOM.VALIDATE_GEOMETRY_WITH_CONTEXT(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      result.AppendFragment(FormatSpatialTolerance(spatialType));
      result.AppendFragment(") = 'TRUE' THEN 1 ELSE 0 END)");
      return result;
    }

    /// <summary>
    /// Area is computed by SDO_GEOM.SDO_AREA with the tolerance and, when configured, a unit
    /// parameter. It is refused on Locator 9i, Locator 10g and Spatial 10g.
    /// </summary>
    private static SqlFragment HandleSpatialAreaFunction(SqlGenerator visitor, FunctionExpression node)
    {
      OracleSpatialEngineVersion engine = OracleSpatialEngineChecks.GetSpatialEngine();
      switch (engine)
      {
        case OracleSpatialEngineVersion.Spatial10gR2:
        case OracleSpatialEngineVersion.Spatial11g:
        case OracleSpatialEngineVersion.Locator10gR2:
        case OracleSpatialEngineVersion.Locator11g:
        case OracleSpatialEngineVersion.Locator11gR2:
        case OracleSpatialEngineVersion.Spatial11gR2:
        case OracleSpatialEngineVersion.Spatial12c:
        case OracleSpatialEngineVersion.Spatial18c:
        case OracleSpatialEngineVersion.Spatial19c:
        case OracleSpatialEngineVersion.Spatial21c:
          {
            // The unit setting follows the argument's primitive kind, and any kind other than
            // Geometry or Geography throws. A unit of 0 gives a null parameter, so SDO_AREA gets
            // only the geometry and the tolerance.
            AreaMeasurementUnit areaUnit;
            switch (GetPrimitiveArgument(node.Arguments[0], node.Name).PrimitiveTypeKind)
            {
              case PrimitiveTypeKind.Geometry:
                areaUnit = Devart.Common.Entity.ProviderSettings.GetInstance().GeometryAreaUnit;
                break;

              case PrimitiveTypeKind.Geography:
                areaUnit = Devart.Common.Entity.ProviderSettings.GetInstance().GeographyAreaUnit;
                break;

              default:
                throw new InvalidOperationException();
            }
            string unitParameter = GetSpatialMeasureUnit(areaUnit);
            return HandleSpatialFunctionWithOneArgument("SDO_GEOM.SDO_AREA", visitor, node, unitParameter);
          }

        case OracleSpatialEngineVersion.Locator9i:
        case OracleSpatialEngineVersion.Locator10g:
        case OracleSpatialEngineVersion.Spatial10g:
          {
            throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);
          }

        default:
          {
            throw SpatialErrorFactory.CreateUnexpectedEngineFunctionException(node);
          }
      }
    }

    /// <summary>
    /// Same engine split and unit logic as Area, using the distance unit settings and
    /// SDO_GEOM.SDO_LENGTH.
    /// </summary>
    private static SqlFragment HandleSpatialLengthFunction(SqlGenerator visitor, FunctionExpression node)
    {
      OracleSpatialEngineVersion engine = OracleSpatialEngineChecks.GetSpatialEngine();
      switch (engine)
      {
        case OracleSpatialEngineVersion.Spatial10gR2:
        case OracleSpatialEngineVersion.Spatial11g:
        case OracleSpatialEngineVersion.Locator10gR2:
        case OracleSpatialEngineVersion.Locator11g:
        case OracleSpatialEngineVersion.Locator11gR2:
        case OracleSpatialEngineVersion.Spatial11gR2:
        case OracleSpatialEngineVersion.Spatial12c:
        case OracleSpatialEngineVersion.Spatial18c:
        case OracleSpatialEngineVersion.Spatial19c:
        case OracleSpatialEngineVersion.Spatial21c:
          {
            DistanceMeasurementUnit distanceUnit;
            switch (GetPrimitiveArgument(node.Arguments[0], node.Name).PrimitiveTypeKind)
            {
              case PrimitiveTypeKind.Geometry:
                distanceUnit = Devart.Common.Entity.ProviderSettings.GetInstance().GeometryDistanceUnit;
                break;

              case PrimitiveTypeKind.Geography:
                distanceUnit = Devart.Common.Entity.ProviderSettings.GetInstance().GeographyDistanceUnit;
                break;

              default:
                throw new InvalidOperationException();
            }
            string unitParameter = GetSpatialMeasureUnit(distanceUnit);
            return HandleSpatialFunctionWithOneArgument("SDO_GEOM.SDO_LENGTH", visitor, node, unitParameter);
          }

        case OracleSpatialEngineVersion.Locator9i:
        case OracleSpatialEngineVersion.Locator10g:
        case OracleSpatialEngineVersion.Spatial10g:
          {
            throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);
          }

        default:
          {
            throw SpatialErrorFactory.CreateUnexpectedEngineFunctionException(node);
          }
      }
    }

    /// <summary>
    /// IsSimpleGeometry, IsEmptySpatial, IsClosedSpatial, IsRing and SpatialEnvelope all wrap the
    /// value in an ST type and call its method, after OracleSpatialEngineChecks.IsSpatialAfter10gR1
    /// passes.
    /// </summary>
    private static SqlFragment HandleSpatialIsSimpleGeometryFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.IsSpatialAfter10gR1())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("ST_GEOMETRY(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(").ST_IsSimple()");

      return result;
    }

    private static SqlFragment HandleSpatialIsEmptySpatialFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.IsSpatialAfter10gR1())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("ST_GEOMETRY(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(").ST_IsEmpty()");

      return result;
    }

    /// <summary>
    /// Returns NULL unless the low four bits of SDO_GTYPE are 2, the value the type-name CASE maps
    /// to a line string. A polygon with SDO_GTYPE 2003 yields NULL, while 2002 goes to
    /// ST_CURVE(...).ST_IsClosed().
    /// </summary>
    private static SqlFragment HandleSpatialIsClosedSpatialFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.IsSpatialAfter10gR1())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      ExpressionNode argument = node.Arguments[0];

      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("(CASE WHEN BITAND(");
      AppendOperand(argument, visitor, result);
      result.AppendFragment(".SDO_GTYPE, 15) <> 2 THEN NULL ELSE ST_CURVE(");
      AppendOperand(argument, visitor, result);
      result.AppendFragment(").ST_IsClosed() END)");

      return result;
    }

    /// <summary>
    /// Unlike IsClosedSpatial, this does not check the geometry type before wrapping the value in
    /// ST_CURVE.
    /// </summary>
    private static SqlFragment HandleSpatialIsRingFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.IsSpatialAfter10gR1())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("ST_CURVE(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(").ST_IsRing()");

      return result;
    }

    /// <summary>
    /// ST_Envelope returns an ST object, and .GEOM takes the SDO_GEOMETRY back out of it so the
    /// result matches the other spatial values.
    /// </summary>
    private static SqlFragment HandleSpatialEnvelopeFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.IsSpatialAfter10gR1())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("ST_GEOMETRY(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(").ST_Envelope().GEOM");

      return result;
    }

    /// <summary>
    /// Counts points in one of three ways depending on the engine: ST_NumPoints on 11g-era and
    /// later engines, SDO_UTIL.GETNUMVERTICES on Spatial 10g and 10g R2, and a COUNT over
    /// GETVERTICES on Locator 10g R2.
    /// </summary>
    private static SqlFragment HandleSpatialPointCountFunction(SqlGenerator visitor, FunctionExpression node)
    {
      ExpressionNode argument = node.Arguments[0];
      OracleSpatialEngineVersion engine = OracleSpatialEngineChecks.GetSpatialEngine();
      switch (engine)
      {
        case OracleSpatialEngineVersion.Spatial11g:
        case OracleSpatialEngineVersion.Locator11g:
        case OracleSpatialEngineVersion.Locator11gR2:
        case OracleSpatialEngineVersion.Spatial11gR2:
        case OracleSpatialEngineVersion.Spatial12c:
        case OracleSpatialEngineVersion.Spatial18c:
        case OracleSpatialEngineVersion.Spatial19c:
        case OracleSpatialEngineVersion.Spatial21c:
          {
            SqlBuilder result = NewBuilder(visitor);
            result.AppendFragment("ST_CURVE(");
            AppendOperand(argument, visitor, result);
            result.AppendFragment(").ST_NumPoints()");

            return result;
          }

        // The NULL guard keeps a NULL geometry from reaching SDO_UTIL.GETNUMVERTICES, so the
        // result is NULL as well.
        case OracleSpatialEngineVersion.Spatial10gR2:
        case OracleSpatialEngineVersion.Spatial10g:
          {
            SqlBuilder result = NewBuilder(visitor);
            result.AppendFragment("(CASE WHEN ");
            AppendOperand(argument, visitor, result);
            result.AppendFragment(" IS NULL THEN NULL ELSE SDO_UTIL.GETNUMVERTICES(");
            AppendOperand(argument, visitor, result);
            result.AppendFragment(") END)");

            return result;
          }

        // COUNT(*) over an empty vertex table would give 0, so the CASE returns NULL for a NULL
        // geometry.
        case OracleSpatialEngineVersion.Locator10gR2:
          {
            SqlBuilder result = NewBuilder(visitor);
            result.AppendFragment("(SELECT CASE WHEN ");
            AppendOperand(argument, visitor, result);
            result.AppendFragment(" IS NULL THEN NULL ELSE COUNT(*) END FROM TABLE(SDO_UTIL.GETVERTICES(");
            AppendOperand(argument, visitor, result);
            result.AppendFragment(")))");

            return result;
          }

        case OracleSpatialEngineVersion.Locator9i:
        case OracleSpatialEngineVersion.Locator10g:
          {
            throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);
          }

        default:
          {
            throw SpatialErrorFactory.CreateUnexpectedEngineFunctionException(node);
          }
      }
    }

    /// <summary>
    /// PointAt, StartPoint and EndPoint wrap the value in ST_CURVE and pass the index unchanged to
    /// ST_PointN. They use .GEOM to return an SDO_GEOMETRY, and each requires
    /// OracleSpatialEngineChecks.IsModernSpatialEngine.
    /// </summary>
    private static SqlFragment HandleSpatialPointAtFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.IsModernSpatialEngine())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("ST_CURVE(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(").ST_PointN(");
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(").GEOM");

      return result;
    }

    private static SqlFragment HandleSpatialStartPointFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.IsModernSpatialEngine())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("ST_CURVE(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(").ST_StartPoint().GEOM");

      return result;
    }

    private static SqlFragment HandleSpatialEndPointFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.IsModernSpatialEngine())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("ST_CURVE(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(").ST_EndPoint().GEOM");

      return result;
    }

    /// <summary>
    /// PointOnSurface uses its own engine gate, SupportsLocator11gOrSpatial; Centroid and
    /// ConvexHull use IsModernSpatialEngine, and all three go through HandleSpatialFunction with
    /// one geometry and the tolerance.
    /// </summary>
    private static SqlFragment HandleSpatialPointOnSurfaceFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.SupportsLocator11gOrSpatial())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      return HandleSpatialFunctionWithOneArgument("SDO_GEOM.SDO_POINTONSURFACE", visitor, node);
    }

    private static SqlFragment HandleSpatialCentroidFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.IsModernSpatialEngine())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      return HandleSpatialFunctionWithOneArgument("SDO_GEOM.SDO_CENTROID", visitor, node);
    }

    private static SqlFragment HandleSpatialConvexHullFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.IsModernSpatialEngine())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      return HandleSpatialFunctionWithOneArgument("SDO_GEOM.SDO_CONVEXHULL", visitor, node);
    }

    /// <summary>
    /// Writes SDO_BUFFER(geometry, distance, tolerance). GetPrimitiveArgument runs before any SQL
    /// is written, so a bad argument fails early.
    /// </summary>
    private static SqlFragment HandleSpatialBufferFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.IsModernSpatialEngine())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      TypedExpression elementType = GetPrimitiveArgument(node.Arguments[0], node.Name);

      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("SDO_GEOM.SDO_BUFFER(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(ProviderSettings.Syntax.Comma);

      // A configured tolerance of 0 or less is replaced by 0.005; a positive value is written
      // invariantly, so 0.05 gives 0.05 whatever the current culture.
      double tolerance = GetSpatialTolerance(elementType);
      if (tolerance > 0)
        result.AppendFragment(GetNumberString(tolerance));
      else
        result.AppendFragment("0.005");

      result.AppendFragment(")");

      return result;
    }

    /// <summary>
    /// Wraps the value in ST_CURVEPOLYGON and returns the exterior ring as SDO_GEOMETRY through
    /// .GEOM.
    /// </summary>
    private static SqlFragment HandleSpatialExteriorRingFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.IsSpatialAfter10gR1())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("ST_CURVEPOLYGON(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(").ST_ExteriorRing().GEOM");

      return result;
    }

    /// <summary>
    /// Returns NULL unless the low four bits of SDO_GTYPE are 3, the polygon value in the type-name
    /// CASE; a polygon with SDO_GTYPE 2003 passes.
    /// </summary>
    private static SqlFragment HandleSpatialInteriorRingCountFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.IsSpatialAfter10gR1())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      ExpressionNode argument = node.Arguments[0];

      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("(CASE WHEN BITAND(");
      AppendOperand(argument, visitor, result);
      result.AppendFragment(".SDO_GTYPE, 15) <> 3 THEN NULL ELSE ST_CURVEPOLYGON(");
      AppendOperand(argument, visitor, result);
      // On Locator 11g the ST_NumInteriorRing result is used as is; on every other engine that
      // passes the gate, 1 is subtracted, so 3 becomes 2.
      if (OracleSpatialEngineChecks.GetSpatialEngine() == OracleSpatialEngineVersion.Locator11g)
      {
        result.AppendFragment(").ST_NumInteriorRing() END)");
      }
      else
      {
        result.AppendFragment(").ST_NumInteriorRing() - 1 END)");
      }

      return result;
    }

    /// <summary>
    /// Uses the same polygon check as InteriorRingCount and subtracts 1 from the caller's index
    /// before ST_InteriorRingN, so index 1 is passed as 0. The operand is written without
    /// parentheses before the subtraction.
    /// </summary>
    private static SqlFragment HandleSpatialInteriorRingAtFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.IsSpatialAfter10gR1())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      ExpressionNode argument = node.Arguments[0];

      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("(CASE WHEN BITAND(");
      AppendOperand(argument, visitor, result);
      result.AppendFragment(".SDO_GTYPE, 15) <> 3 THEN NULL ELSE ST_CURVEPOLYGON(");
      AppendOperand(argument, visitor, result);
      result.AppendFragment(").ST_InteriorRingN(");
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment(" - 1).GEOM END)");

      return result;
    }

    /// <summary>
    /// Has no engine gate, unlike the other two-geometry functions. The distance unit comes from
    /// the first argument's kind, and the SQL is SDO_DISTANCE(a, b, tolerance[, unit]).
    /// </summary>
    private static SqlFragment HandleSpatialDistanceFunction(SqlGenerator visitor, FunctionExpression node)
    {
      DistanceMeasurementUnit distanceUnit;
      switch (GetPrimitiveArgument(node.Arguments[0], node.Name).PrimitiveTypeKind)
      {
        case PrimitiveTypeKind.Geometry:
          distanceUnit = Devart.Common.Entity.ProviderSettings.GetInstance().GeometryDistanceUnit;
          break;

        case PrimitiveTypeKind.Geography:
          distanceUnit = Devart.Common.Entity.ProviderSettings.GetInstance().GeographyDistanceUnit;
          break;

        default:
          throw new InvalidOperationException();
      }
      string unitParameter = GetSpatialMeasureUnit(distanceUnit);

      return HandleSpatialFunctionWithTwoArguments("SDO_GEOM.SDO_DISTANCE", visitor, node, unitParameter);
    }

    /// <summary>
    /// Union, Intersection, Difference and SymmetricDifference each need
    /// OracleSpatialEngineChecks.HasSpatialSupport and write SDO_GEOM.&lt;name&gt;(a, b,
    /// tolerance), with the tolerance taken from the first argument's kind.
    /// </summary>
    private static SqlFragment HandleSpatialUnionFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.HasSpatialSupport())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      return HandleSpatialFunctionWithTwoArguments("SDO_GEOM.SDO_UNION", visitor, node);
    }

    private static SqlFragment HandleSpatialIntersectionFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.HasSpatialSupport())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      return HandleSpatialFunctionWithTwoArguments("SDO_GEOM.SDO_INTERSECTION", visitor, node);
    }

    /// <summary>
    /// Tests intersection by computing SDO_INTERSECTION and mapping a non-NULL result to 1 and NULL
    /// to 0 with NVL2. The inner call is built in its own builder and then appended.
    /// </summary>
    private static SqlFragment HandleSpatialIntersectsFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.HasSpatialSupport())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("NVL2(");
      SqlFragment fragment = HandleSpatialFunctionWithTwoArguments("SDO_GEOM.SDO_INTERSECTION", visitor, node);
      result.AppendFragment(fragment);
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      result.AppendFragment("1");
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      result.AppendFragment("0)");

      return result;
    }

    private static SqlFragment HandleSpatialDifferenceFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.HasSpatialSupport())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      return HandleSpatialFunctionWithTwoArguments("SDO_GEOM.SDO_DIFFERENCE", visitor, node);
    }

    private static SqlFragment HandleSpatialSymmetricDifferenceFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.HasSpatialSupport())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      return HandleSpatialFunctionWithTwoArguments("SDO_GEOM.SDO_XOR", visitor, node);
    }

    /// <summary>
    /// Equals, Disjoint, Contains, Touches, Overlaps and Within differ only in the mask text given
    /// to HandleSpatialRelate; a mask joined with + matches any of its parts, as in
    /// INSIDE+COVEREDBY for Within.
    /// </summary>
    private static SqlFragment HandleSpatialEqualsFunction(SqlGenerator visitor, FunctionExpression node)
    {
      return HandleSpatialRelate("EQUAL", visitor, node);
    }

    private static SqlFragment HandleSpatialDisjointFunction(SqlGenerator visitor, FunctionExpression node)
    {
      return HandleSpatialRelate("DISJOINT", visitor, node);
    }

    private static SqlFragment HandleSpatialContainsFunction(SqlGenerator visitor, FunctionExpression node)
    {
      return HandleSpatialRelate("CONTAINS", visitor, node);
    }

    private static SqlFragment HandleSpatialTouchesFunction(SqlGenerator visitor, FunctionExpression node)
    {
      return HandleSpatialRelate("TOUCH", visitor, node);
    }

    private static SqlFragment HandleSpatialOverlapsFunction(SqlGenerator visitor, FunctionExpression node)
    {
      return HandleSpatialRelate("OVERLAPBDYDISJOINT+OVERLAPBDYINTERSECT", visitor, node);
    }

    private static SqlFragment HandleSpatialWithinFunction(SqlGenerator visitor, FunctionExpression node)
    {
      return HandleSpatialRelate("INSIDE+COVEREDBY", visitor, node);
    }

    /// <summary>
    /// Chooses between the SDO_RELATE operator and the SDO_GEOM.RELATE function. Both forms return
    /// 1 or 0 through a CASE, so callers get the same kind of value from either.
    /// </summary>
    private static SqlFragment HandleSpatialRelate(string mask, SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.HasSpatialSupport())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      // The operator form is used only when PreferSpatialOperators is on, the first argument is a
      // column property, and the mask does not contain DISJOINT. For example, Within on a column
      // gives SDO_RELATE(col, b, 'mask=INSIDE+COVEREDBY') = 'TRUE'.
      if (Devart.Common.Entity.ProviderSettings.GetInstance().PreferSpatialOperators && node.Arguments[0].IsKind(DbExpressionKind.Property) && !mask.Contains("DISJOINT"))
      {
        SqlBuilder result = NewBuilder(visitor);
        result.AppendFragment("(CASE WHEN SDO_RELATE(");
        AppendOperand(node.Arguments[0], visitor, result);
        result.AppendFragment(ProviderSettings.Syntax.Comma);
        AppendOperand(node.Arguments[1], visitor, result);
        result.AppendFragment(ProviderSettings.Syntax.Comma);
        result.AppendFragment("'mask=");
        result.AppendFragment(mask);
        result.AppendFragment("')");
        result.AppendFragment(ProviderSettings.Syntax.Equal);
        result.AppendFragment("'TRUE' THEN 1 ELSE 0 END)");
        return result;
      }
      else
      {
        TypedExpression spatialType = GetPrimitiveArgument(node.Arguments[0], node.Name);
        SqlBuilder result = NewBuilder(visitor);

        // SDO_GEOM.RELATE returns the name of a matching relationship when one holds, and 'FALSE'
        // otherwise. Comparing the result against 'FALSE' turns it into 1 or 0. Example: 'TOUCH'
        // returned for mask 'TOUCH' gives 1.
        result.AppendFragment("(CASE WHEN SDO_GEOM.RELATE(");
        AppendOperand(node.Arguments[0], visitor, result);
        result.AppendFragment(ProviderSettings.Syntax.Comma);
        result.AppendFragment("'");
        result.AppendFragment(mask);
        result.AppendFragment("'");
        result.AppendFragment(ProviderSettings.Syntax.Comma);
        AppendOperand(node.Arguments[1], visitor, result);
        result.AppendFragment(ProviderSettings.Syntax.Comma);
        result.AppendFragment(FormatSpatialTolerance(spatialType));
        result.AppendFragment(")");
        result.AppendFragment(ProviderSettings.Syntax.NotEqualsOperator);
        result.AppendFragment("'FALSE' THEN 1 ELSE 0 END)");
        return result;
      }
    }

    /// <summary>
    /// SpatialRelate takes its mask or pattern as the third argument. The operator form is chosen
    /// on the same setting and column test as HandleSpatialRelate, but without the DISJOINT
    /// exclusion; otherwise ST_Relate is called on ST_GEOMETRY wrappers.
    /// </summary>
    private static SqlFragment HandleSpatialRelateFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.IsSpatialAfter10gR1())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      if (Devart.Common.Entity.ProviderSettings.GetInstance().PreferSpatialOperators && node.Arguments[0].IsKind(DbExpressionKind.Property))
      {
        SqlBuilder result = NewBuilder(visitor);
        result.AppendFragment("(CASE WHEN SDO_RELATE(");
        AppendOperand(node.Arguments[0], visitor, result);
        result.AppendFragment(ProviderSettings.Syntax.Comma);
        AppendOperand(node.Arguments[1], visitor, result);
        result.AppendFragment(ProviderSettings.Syntax.Comma);

        string mask;
        // A constant, non-empty mask is written inline as 'mask=...' with single quotes doubled,
        // so O'X becomes 'mask=O''X'. Any other argument is written as it stands and must already
        // contain the whole parameter text, prefix included.
        if (DbExpressionExtensions.TryGetStringConstant(node.Arguments[2], out mask) &&
          !string.IsNullOrEmpty(mask))
        {
          result.AppendFragment("'mask=");
          result.AppendFragment(mask.Replace("'", "''"));
          result.AppendFragment("'");
        }
        else
        {
          AppendOperand(node.Arguments[2], visitor, result);
        }
        result.AppendFragment(")");
        result.AppendFragment(ProviderSettings.Syntax.Equal);
        result.AppendFragment("'TRUE' THEN 1 ELSE 0 END)");

        return result;
      }
      else
      {
        // The ST_Relate result is returned unchanged, with no CASE mapping it to 1 or 0.
        SqlBuilder result = NewBuilder(visitor);
        result.AppendFragment("ST_GEOMETRY(");
        AppendOperand(node.Arguments[0], visitor, result);
        result.AppendFragment(").ST_Relate(ST_GEOMETRY(");
        AppendOperand(node.Arguments[1], visitor, result);
        result.AppendFragment(")");
        result.AppendFragment(ProviderSettings.Syntax.Comma);
        AppendOperand(node.Arguments[2], visitor, result);
        result.AppendFragment(")");

        return result;
      }
    }

    /// <summary>
    /// Crossing is tested with ST_Cross between two ST_GEOMETRY wrappers, after the
    /// IsSpatialAfter10gR1 check.
    /// </summary>
    private static SqlFragment HandleSpatialCrossesFunction(SqlGenerator visitor, FunctionExpression node)
    {
      if (!OracleSpatialEngineChecks.IsSpatialAfter10gR1())
        throw SpatialErrorFactory.CreateEdmFunctionNotSupportedException(node);

      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("ST_GEOMETRY(");
      AppendOperand(node.Arguments[0], visitor, result);
      result.AppendFragment(").ST_Cross(ST_GEOMETRY(");
      AppendOperand(node.Arguments[1], visitor, result);
      result.AppendFragment("))");

      return result;
    }

    /// <summary>
    /// Writes the tolerance for the value's kind as invariant-culture text, so a decimal point is
    /// used even under cultures that write a comma.
    /// </summary>
    private static string FormatSpatialTolerance(TypedExpression spatialType)
    {
      return GetNumberString(GetSpatialTolerance(spatialType));
    }

    private static string GetNumberString(double number)
    {
      return number.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The tolerance is taken from GeometryTolerance or GeographyTolerance according to the value's
    /// kind, and any other kind throws InvalidOperationException. Every tolerance-using handler
    /// therefore requires a spatial first argument.
    /// </summary>
    private static double GetSpatialTolerance(TypedExpression spatialType)
    {
      double result;
      switch (spatialType.PrimitiveTypeKind)
      {
        case PrimitiveTypeKind.Geometry:
          result = Devart.Common.Entity.ProviderSettings.GetInstance().GeometryTolerance;
          break;

        case PrimitiveTypeKind.Geography:
          result = Devart.Common.Entity.ProviderSettings.GetInstance().GeographyTolerance;
          break;

        default:
          throw new InvalidOperationException();
      }
      return result;
    }

    /// <summary>
    /// A unit of 0 returns null, meaning no unit parameter is written. Other units become a quoted
    /// SQL literal, for example SquareKilometer gives 'unit=SQ_KM', and a value not listed throws.
    /// </summary>
    private static string GetSpatialMeasureUnit(AreaMeasurementUnit unit)
    {
      if (unit == 0)
        return null;

      StringBuilder spatialUnit = new StringBuilder(16);
      spatialUnit.Append("'unit=");

      switch (unit)
      {
        case AreaMeasurementUnit.SquareMeter:
          spatialUnit.Append("SQ_M");
          break;

        case AreaMeasurementUnit.SquareKilometer:
          spatialUnit.Append("SQ_KM");
          break;

        case AreaMeasurementUnit.SquareCentimeter:
          spatialUnit.Append("SQ_CM");
          break;

        case AreaMeasurementUnit.SquareMillimeter:
          spatialUnit.Append("SQ_MM");
          break;

        case AreaMeasurementUnit.SquareMile:
          spatialUnit.Append("SQ_MILE");
          break;

        case AreaMeasurementUnit.SquareYard:
          spatialUnit.Append("SQ_YARD");
          break;

        case AreaMeasurementUnit.SquareFoot:
          spatialUnit.Append("SQ_FOOT");
          break;

        case AreaMeasurementUnit.SquareInch:
          spatialUnit.Append("SQ_INCH");
          break;

        case AreaMeasurementUnit.Acre:
          spatialUnit.Append("ACRE");
          break;

        case AreaMeasurementUnit.Hectare:
          spatialUnit.Append("HECTARE");
          break;

        default:
          throw new InvalidOperationException($"Unexpected AreaMeasurementUnit value '{unit}'.");
      }

      spatialUnit.Append("'");

      return spatialUnit.ToString();
    }

    /// <summary>
    /// Same scheme for distance units: 0 returns null, NauticalMile gives 'unit=NAUT_MILE', and any
    /// value not listed throws InvalidOperationException.
    /// </summary>
    private static string GetSpatialMeasureUnit(DistanceMeasurementUnit unit)
    {
      if (unit == 0)
        return null;

      StringBuilder spatialUnit = new StringBuilder(16);
      spatialUnit.Append("'unit=");

      switch (unit)
      {
        case DistanceMeasurementUnit.Meter:
          spatialUnit.Append("M");
          break;

        case DistanceMeasurementUnit.Kilometer:
          spatialUnit.Append("KM");
          break;

        case DistanceMeasurementUnit.Centimeter:
          spatialUnit.Append("CM");
          break;

        case DistanceMeasurementUnit.Millimeter:
          spatialUnit.Append("MM");
          break;

        case DistanceMeasurementUnit.Mile:
          spatialUnit.Append("MILE");
          break;

        case DistanceMeasurementUnit.NauticalMile:
          spatialUnit.Append("NAUT_MILE");
          break;

        case DistanceMeasurementUnit.Yard:
          spatialUnit.Append("YARD");
          break;

        case DistanceMeasurementUnit.Foot:
          spatialUnit.Append("FOOT");
          break;

        case DistanceMeasurementUnit.Inch:
          spatialUnit.Append("INCH");
          break;

        default:
          throw new InvalidOperationException($"Unexpected DistanceMeasurementUnit value '{unit}'.");
      }

      spatialUnit.Append("'");

      return spatialUnit.ToString();
    }

    /// <summary>
    /// The four overloads differ only in the argument count, 1 or 2, and in whether a unit literal
    /// is passed; all of them end in HandleSpatialFunction.
    /// </summary>
    private static SqlFragment HandleSpatialFunctionWithOneArgument(string functionName, SqlGenerator visitor, FunctionExpression node)
    {
      return HandleSpatialFunction(functionName, 1, visitor, node, null);
    }

    private static SqlFragment HandleSpatialFunctionWithTwoArguments(string functionName, SqlGenerator visitor, FunctionExpression node)
    {
      return HandleSpatialFunction(functionName, 2, visitor, node, null);
    }

    private static SqlFragment HandleSpatialFunctionWithOneArgument(string functionName, SqlGenerator visitor, FunctionExpression node, string unit)
    {
      return HandleSpatialFunction(functionName, 1, visitor, node, unit);
    }

    private static SqlFragment HandleSpatialFunctionWithTwoArguments(string functionName, SqlGenerator visitor, FunctionExpression node, string unit)
    {
      return HandleSpatialFunction(functionName, 2, visitor, node, unit);
    }

    /// <summary>
    /// Writes name(a[, b], tolerance[, unit]). The tolerance always follows the geometries, and the
    /// unit is added only when non-null; for example, SDO_AREA(g, 0.005, 'unit=SQ_M').
    /// </summary>
    private static SqlFragment HandleSpatialFunction(string functionName, int argCount, SqlGenerator visitor, FunctionExpression node, string unit)
    {
      TypedExpression spatialType = GetPrimitiveArgument(node.Arguments[0], node.Name);

      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment(functionName);
      result.AppendFragment("(");
      AppendOperand(node.Arguments[0], visitor, result);
      if (argCount > 1)
      {
        result.AppendFragment(ProviderSettings.Syntax.Comma);
        AppendOperand(node.Arguments[1], visitor, result);
      }
      result.AppendFragment(ProviderSettings.Syntax.Comma);
      result.AppendFragment(FormatSpatialTolerance(spatialType));

      if (unit != null)
      {
        result.AppendFragment(ProviderSettings.Syntax.Comma);
        result.AppendFragment(unit);
      }
      result.AppendFragment(")");

      return result;
    }

    #endregion

    /// <summary>
    /// Maps SqlServer_RAND to DBMS_RANDOM.VALUE, a new value on each evaluation with no arguments
    /// passed.
    /// </summary>
    private static SqlFragment HandleSqlServerRandFunction(SqlGenerator visitor, FunctionExpression node)
    {
      // DBMS_RANDOM.VALUE returns a float in [0, 1); an optional seed argument is not passed on.
      SqlBuilder result = NewBuilder(visitor);
      result.AppendFragment("DBMS_RANDOM.VALUE");
      return result;
    }

    /// <summary>
    /// The date part must be a non-empty string constant and exactly two arguments are required.
    /// These checks run in that order, so a bad part is reported before a wrong argument count.
    /// </summary>
    private static SqlFragment HandleSqlServerDatePartFunction(SqlGenerator visitor, FunctionExpression node)
    {
      object datepartValue;
      if (!DbExpressionExtensions.TryGetConstantValue(node.Arguments[0], out datepartValue))
      {
        throw new ArgumentException("First argument should be literal string.");
      }
      string datepart = datepartValue as string;
      if (string.IsNullOrEmpty(datepart))
      {
        throw new ArgumentException("Invalid or empty date part argument value.");
      }
      if (node.Arguments.Count != 2)
      {
        throw new ArgumentException($"{datepart} function should have exactly two arguments.");
      }

      // SQL Server abbreviations are uppercased and then mapped to full names; for example n
      // becomes MINUTE and yy becomes YEAR. A part already given in full, such as minute, matches
      // no case and passes on as MINUTE.
      datepart = datepart.ToUpperInvariant();

      switch (datepart)
      {
        case "YYYY":
        case "YY":
          {
            datepart = "YEAR";
            break;
          }
        case "MM":
        case "M":
          {
            datepart = "MONTH";
            break;
          }
        case "DD":
        case "D":
          {
            datepart = "DAY";
            break;
          }
        case "HH":
          {
            datepart = "HOUR";
            break;
          }
        case "MI":
        case "N":
          {
            datepart = "MINUTE";
            break;
          }
        case "SS":
        case "S":
          {
            datepart = "SECOND";
            break;
          }
        case "MS":
          {
            datepart = "MILLISECOND";
            break;
          }
        case "TZ":
          {
            datepart = "TZOFFSET";
            break;
          }
      }

      // MILLISECOND and TZOFFSET get their own builders. Every other part goes to EXTRACT, which
      // throws InvalidOperationException for an unmapped part such as WK.
      ExpressionNode expression = node.Arguments[1];

      if (datepart == "MILLISECOND")
      {
        return AddSqlExpressionMilliseconds(visitor, expression);
      }
      else
      if (datepart == "TZOFFSET")
      {
        return AddSqlExpressionOffsetMinutes(visitor, expression);
      }
      else
      {
        return AddSqlExpressionExtract(visitor, datepart, expression);
      }
    }
  }
}
