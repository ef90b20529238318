/*
 * Turns function calls from an entity query tree into Oracle SQL text: string, date/time, bitwise,
 * math and JSON functions, plus a set of SqlServer_-prefixed names. The static constructor fills
 * shared tables once, keyed by function name, and the overridden properties hand them to the
 * SqlFunctionTranslator base: plain renames, aggregate renames, handler delegates and name lists.
 * Each handler takes the metadata context and the call, starts a SqlFragmentList with
 * CreateBuilder, appends literal Oracle text and each argument's SQL through AppendExpression, and
 * takes operators and the argument separator from ComponentRegistry.ContextSettings. DatePart
 * reuses the cores behind Year..Second, Millisecond and GetTotalOffsetMinutes, so a change to one
 * of those cores changes both entry points. No instance state is kept; every table and handler is
 * static.
 */
using System;
using System.Collections.Generic;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleFunctionTranslator : SqlFunctionTranslator
  {
    /// <summary>
    /// Function names mapped to a single Oracle function name, returned by NameMappings; no handler
    /// is involved for these.
    /// </summary>
    private static readonly Dictionary<string, string> functionNames = new Dictionary<string, string>();
    /// <summary>
    /// Handlers returned by FunctionHandlers; several keys can share one delegate, such as Year
    /// through Second, or Truncate and TruncateTime.
    /// </summary>
    private static readonly Dictionary<string, FunctionHandler> esqlFunctions = new Dictionary<string, FunctionHandler>();
    /// <summary>
    /// Handlers returned by RenderHandlers: the JSON functions, DateInterval and LIKE.
    /// </summary>
    private static readonly Dictionary<string, FunctionHandler> jsonFunctions = new Dictionary<string, FunctionHandler>();
    /// <summary>
    /// Aggregate name pairs returned by DisplayNames, such as BigCount to count and StDev to
    /// STDDEV.
    /// </summary>
    private static readonly Dictionary<string, string> aggregateFunctionNames = new Dictionary<string, string>();
    /// <summary>
    /// Names returned by UnsupportedNames; the static constructor puts DiffHours through
    /// DiffNanoseconds here instead of giving them handlers.
    /// </summary>
    private static readonly List<string> nullableGroupByFunctions = new List<string>();
    private static readonly List<string> nullableOrderByFunctions = new List<string>();

    /// <summary>
    /// The generator is passed only to the base class; this class keeps no per-instance data.
    /// </summary>
    internal OracleFunctionTranslator(OracleSqlGenerator visitor)
      : base(visitor)
    {
    }

    /// <summary>
    /// Runs once before first use. Dictionary.Add throws on a duplicate key, so registering the
    /// same name twice in one table would make the type fail to initialize; each key must stay
    /// unique within its table.
    /// </summary>
    static OracleFunctionTranslator()
    {
      #region AggregateFunctionNames

      aggregateFunctionNames.Add("BigCount", "count");

      #endregion

      #region FunctionNames

      // The .NET-style names on the left are rewritten to the Oracle name on the right, for
      // example Ceiling becomes CEIL.
      functionNames.Add("ToLower", "LOWER");
      functionNames.Add("ToUpper", "UPPER");
      functionNames.Add("Ceiling", "CEIL");

      // SqlServer_ names whose Oracle counterpart differs only in name, such as ATN2 to ATAN2,
      // CHAR to CHR, STR to TO_CHAR and DATALENGTH to LENGTH; arguments are not rearranged.
      functionNames.Add("SqlServer_ACOS", "ACOS");
      functionNames.Add("SqlServer_ASIN", "ASIN");
      functionNames.Add("SqlServer_ASCII", "ASCII");
      functionNames.Add("SqlServer_ATAN", "ATAN");
      functionNames.Add("SqlServer_ATN2", "ATAN2");
      functionNames.Add("SqlServer_CHAR", "CHR");
      functionNames.Add("SqlServer_COS", "COS");
      functionNames.Add("SqlServer_CURRENT_USER", "USER");
      functionNames.Add("SqlServer_DATALENGTH", "LENGTH");
      functionNames.Add("SqlServer_EXP", "EXP");
      functionNames.Add("SqlServer_SIGN", "SIGN");
      functionNames.Add("SqlServer_SIN", "SIN");
      functionNames.Add("SqlServer_SOUNDEX", "SOUNDEX");
      functionNames.Add("SqlServer_SQRT", "SQRT");
      functionNames.Add("SqlServer_STR", "TO_CHAR");
      functionNames.Add("SqlServer_TAN", "TAN");

      #endregion

      esqlFunctions.Add("Concat", Concat);
      esqlFunctions.Add("Substring", Substring);
      esqlFunctions.Add("Left", Left);
      esqlFunctions.Add("Right", Right);
      esqlFunctions.Add("IndexOf", IndexOf);
      esqlFunctions.Add("CurrentDateTime", CurrentDateTime);
      esqlFunctions.Add("CurrentUtcDateTime", CurrentUtcDateTime);
      esqlFunctions.Add("CurrentDateTimeOffset", CurrentDateTimeOffset);
      esqlFunctions.Add("GetTotalOffsetMinutes", GetTotalOffsetMinutes);

      // All six date parts share one handler, which tells them apart by the upper-cased call name;
      // Millisecond needs a different route because EXTRACT is not used for it.
      esqlFunctions.Add("Year", DatePartFunction);
      esqlFunctions.Add("Month", DatePartFunction);
      esqlFunctions.Add("Day", DatePartFunction);
      esqlFunctions.Add("Hour", DatePartFunction);
      esqlFunctions.Add("Minute", DatePartFunction);
      esqlFunctions.Add("Second", DatePartFunction);
      esqlFunctions.Add("Millisecond", FractionalSecondsFunction);

      esqlFunctions.Add("BitwiseAnd", BitwiseAnd);
      esqlFunctions.Add("BitwiseOr", BitwiseOr);
      esqlFunctions.Add("BitwiseXor", BitwiseXor);

      esqlFunctions.Add("NewGuid", NewGuid);

      #region IndexOfFunction

      esqlFunctions.Add("Contains", Contains);
      esqlFunctions.Add("StartsWith", StartsWith);
      esqlFunctions.Add("EndsWith", EndsWith);

      #endregion

      esqlFunctions.Add("Power", Power);
      esqlFunctions.Add("Round", Round);

      #region Date and Time

      esqlFunctions.Add("TruncateTime", TruncateTime);
      esqlFunctions.Add("Truncate", TruncateTime);
      esqlFunctions.Add("CreateDateTime", CreateDateTime);
      esqlFunctions.Add("CreateDateTimeOffset", CreateDateTimeOffset);
      esqlFunctions.Add("CreateTime", CreateTime);
      esqlFunctions.Add("DayOfYear", DayOfYear);

      #region AddXXX

      esqlFunctions.Add("AddYears", AddYears);
      esqlFunctions.Add("AddMonths", AddMonths);
      esqlFunctions.Add("AddDays", AddDays);
      esqlFunctions.Add("AddHours", AddHours);
      esqlFunctions.Add("AddMinutes", AddMinutes);
      esqlFunctions.Add("AddSeconds", AddSeconds);
      esqlFunctions.Add("AddMilliseconds", AddMilliseconds);
      esqlFunctions.Add("AddMicroseconds", AddMicroseconds);
      esqlFunctions.Add("AddNanoseconds", AddNanoseconds);

      #endregion

      #region DiffXXX

      esqlFunctions.Add("DiffYears", DiffYears);
      esqlFunctions.Add("DiffMonths", DiffMonths);
      esqlFunctions.Add("DiffDays", DiffDays);
      // These DiffXXX names get no handler in this class; only DiffYears, DiffMonths and DiffDays
      // are translated here.
      nullableGroupByFunctions.Add("DiffHours");
      nullableGroupByFunctions.Add("DiffMinutes");
      nullableGroupByFunctions.Add("DiffSeconds");
      nullableGroupByFunctions.Add("DiffMilliseconds");
      nullableGroupByFunctions.Add("DiffMicroseconds");
      nullableGroupByFunctions.Add("DiffNanoseconds");

      #endregion

      #endregion

      // All JSON_VALUE_AS_ variants share JsonValue, which picks the RETURNING clause from the
      // call name.
      jsonFunctions.Add("IS_JSON", IsJson);
      jsonFunctions.Add("JSON_VALUE", JsonValue);
      jsonFunctions.Add("JSON_VALUE_AS_BYTE", JsonValue);
      jsonFunctions.Add("JSON_VALUE_AS_SBYTE", JsonValue);
      jsonFunctions.Add("JSON_VALUE_AS_INT16", JsonValue);
      jsonFunctions.Add("JSON_VALUE_AS_INT32", JsonValue);
      jsonFunctions.Add("JSON_VALUE_AS_INT64", JsonValue);
      jsonFunctions.Add("JSON_VALUE_AS_SINGLE", JsonValue);
      jsonFunctions.Add("JSON_VALUE_AS_DOUBLE", JsonValue);
      jsonFunctions.Add("JSON_VALUE_AS_DECIMAL", JsonValue);
      jsonFunctions.Add("JSON_VALUE_AS_DATETIME", JsonValue);

      jsonFunctions.Add("DateInterval", DateInterval);

      jsonFunctions.Add("LIKE", BuildLike);

      #region StandardDeviationAndVariances

      aggregateFunctionNames.Add("StDev", "STDDEV");
      aggregateFunctionNames.Add("StDevP", "STDDEV_POP");
      aggregateFunctionNames.Add("Var", "VAR_SAMP");
      aggregateFunctionNames.Add("VarP", "VAR_POP");

      #endregion

      // Registered in FunctionHandlers, not with the JSON render handlers, despite their position
      // in the constructor.
      esqlFunctions.Add("SqlServer_RAND", Rand);

      esqlFunctions.Add("SqlServer_DATEPART", DatePart);
    }

    /// <summary>
    /// Returns the static rename table, so every instance sees the same entries.
    /// </summary>
    protected override Dictionary<string, string> NameMappings
    {
      get { return functionNames; }
    }

    /// <summary>
    /// Returns the static handler table filled in the static constructor.
    /// </summary>
    protected override Dictionary<string, FunctionHandler> FunctionHandlers
    {
      get { return esqlFunctions; }
    }

    /// <summary>
    /// Returns the static table of JSON, DateInterval and LIKE handlers.
    /// </summary>
    protected override Dictionary<string, FunctionHandler> RenderHandlers
    {
      get { return jsonFunctions; }
    }

    protected override Dictionary<string, string> DisplayNames
    {
      get { return aggregateFunctionNames; }
    }

    /// <summary>
    /// Returns the list of DiffHours through DiffNanoseconds names.
    /// </summary>
    protected override List<string> UnsupportedNames
    {
      get { return nullableGroupByFunctions; }
    }

    protected override List<string> ReservedNames
    {
      get { return nullableOrderByFunctions; }
    }

    #region Handlers

    /// <summary>
    /// Emits arg0, then the concatenation operator from the context settings, then arg1; exactly
    /// two arguments are read and any others are ignored.
    /// </summary>
    private static ISqlNode Concat(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetConcat());
      AppendExpression(expression.Arguments[1], context, result);
      return result;
    }

    private static ISqlNode Substring(IMetadataContext context, FunctionDefinition2 expression)
    {
      // DBMS_LOB.SUBSTR is used only when the first argument is itself a ColumnMapping of string
      // kind stored as CLOB or NCLOB; any other expression, including a computed CLOB value, takes
      // the SUBSTR path.
      bool clob = false;
      var type = (object)expression.Arguments[0] as ColumnMapping;
      if (type != null)
        clob = type.PrimitiveTypeKind == PrimitiveKind.String &&
               (type.DatabaseSpecificType == (int)OracleStoreType.Clob || type.DatabaseSpecificType == (int)OracleStoreType.NClob);

      SqlFragmentList result = CreateBuilder(context);
      if (!clob)
      {
        // SUBSTR(s, start[, length]) keeps the argument order of the call; the third argument is
        // optional.
        result.AppendFragment("SUBSTR(");
        AppendExpression(expression.Arguments[0], context, result);
        result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
        AppendExpression(expression.Arguments[1], context, result);
        if (expression.Arguments.Count > 2)
        {
          result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
          AppendExpression(expression.Arguments[2], context, result);
        }
      }
      else
      {
        // DBMS_LOB.SUBSTR takes (lob, amount, offset), so length and start swap places.
        // Substring(col, 3) on a CLOB column becomes DBMS_LOB.SUBSTR(col, 32767, 3); with a length
        // of 5 it becomes DBMS_LOB.SUBSTR(col, 5, 3).
        result.AppendFragment("DBMS_LOB.SUBSTR(");
        AppendExpression(expression.Arguments[0], context, result);
        result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
        if (expression.Arguments.Count > 2)
          AppendExpression(expression.Arguments[2], context, result);
        else
          result.AppendFragment("32767");
        result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
        AppendExpression(expression.Arguments[1], context, result);
      }
      result.AppendFragment(")");

      return result;
    }

    /// <summary>
    /// Left(s, n) becomes SUBSTR(s, 1, n), the first n characters counted from position 1.
    /// </summary>
    private static ISqlNode Left(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("SUBSTR(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      result.AppendFragment("1");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(")");

      return result;
    }

    /// <summary>
    /// Right(s, n) becomes CASE WHEN LENGTH(s) &gt;= (n) THEN SUBSTR(s, -(n), n) ELSE s END. For
    /// 'abcdef' and 2 the negative start counts back from the end and gives 'ef'; for n = 10 the
    /// ELSE branch returns the whole string.
    /// </summary>
    private static ISqlNode Right(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("(CASE WHEN LENGTH(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(")");
      // The length is at least n: the THEN branch takes the right-most n characters.
      result.AppendFragment(ComponentRegistry.ContextSettings.GetGreaterOrEqual());
      result.AppendFragment("(");
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(") THEN ");
      result.AppendFragment("SUBSTR(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      // The negative start position is what makes SUBSTR count from the end of the string; n
      // itself is also emitted three times in total, so its SQL is repeated in the output.
      result.AppendFragment("-(");
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(")");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(")");
      result.AppendFragment(" ELSE ");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(" END)");

      return result;
    }

    /// <summary>
    /// INSTR(haystack, needle) takes the arguments in reverse order: the call's second argument is
    /// the string searched, its first argument is what is searched for. The optional third argument
    /// is passed on as the start position, and INSTR returns a 1-based position or 0 when not
    /// found.
    /// </summary>
    private static ISqlNode IndexOf(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("INSTR(");
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      AppendExpression(expression.Arguments[0], context, result);
      if (expression.Arguments.Count > 2)
      {
        result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
        AppendExpression(expression.Arguments[2], context, result);
      }
      result.AppendFragment(")");

      return result;
    }

    /// <summary>
    /// CURRENT_DATE is the session-time-zone date with a time to whole seconds.
    /// </summary>
    private static ISqlNode CurrentDateTime(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("CURRENT_DATE");
      return result;
    }

    /// <summary>
    /// SYS_EXTRACT_UTC converts the session timestamp with time zone to a UTC timestamp without
    /// zone.
    /// </summary>
    private static ISqlNode CurrentUtcDateTime(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("SYS_EXTRACT_UTC(CURRENT_TIMESTAMP)");
      return result;
    }

    /// <summary>
    /// CURRENT_TIMESTAMP keeps the session time zone, so it carries the offset.
    /// </summary>
    private static ISqlNode CurrentDateTimeOffset(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("CURRENT_TIMESTAMP");
      return result;
    }

    /// <summary>
    /// Entry point for the GetTotalOffsetMinutes call; the overload below is also used by DatePart
    /// with the TZ part.
    /// </summary>
    private static ISqlNode GetTotalOffsetMinutes(IMetadataContext context, FunctionDefinition2 expression)
    {
      return GetTotalOffsetMinutes(context, expression.Arguments[0]);
    }

    /// <summary>
    /// Builds (EXTRACT(TIMEZONE_HOUR) * 60 + EXTRACT(TIMEZONE_MINUTE)); an offset of +05:30 gives 5
    /// * 60 + 30 = 330. The expression is emitted twice.
    /// </summary>
    private static ISqlNode GetTotalOffsetMinutes(IMetadataContext context, DbExpression2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("(EXTRACT (TIMEZONE_HOUR FROM (");
      AppendExpression(expression, context, result);
      result.AppendFragment("))");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetMultiply());
      result.AppendFragment("60");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetPlus());
      result.AppendFragment("EXTRACT (TIMEZONE_MINUTE FROM (");
      AppendExpression(expression, context, result);
      result.AppendFragment(")))");
      return result;
    }

    /// <summary>
    /// The name is upper-cased so Year becomes YEAR, the form the core's switch expects; any
    /// argument count other than one throws ArgumentException before the core runs.
    /// </summary>
    private static ISqlNode DatePartFunction(IMetadataContext context, FunctionDefinition2 expression)
    {
      string functionName = expression.Name.ToUpperInvariant();
      if (expression.Arguments.Count != 1)
        throw new ArgumentException(functionName + " function should have exactly one argument.");

      return DatePartFunctionCore(context, functionName, expression.Arguments[0]);
    }

    /// <summary>
    /// Produces EXTRACT(part FROM (value)); only YEAR, MONTH, DAY, HOUR, MINUTE and SECOND are
    /// accepted, and any other part throws InvalidOperationException.
    /// </summary>
    private static ISqlNode DatePartFunctionCore(IMetadataContext context, string datepart, DbExpression2 dateTimeExpression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("EXTRACT(");

      // Oracle allows EXTRACT of HOUR, MINUTE and SECOND only from TIMESTAMP values, not from
      // DATE. Those parts round-trip the value through TO_CHAR and TO_TIMESTAMP unless the type is
      // known to be Time (an interval).
      bool toTimestamp;
      switch (datepart)
      {
        case "YEAR":
        case "MONTH":
        case "DAY":
          toTimestamp = false;
          result.AppendFragment(datepart);
          break;
        case "HOUR":
        case "MINUTE":
        case "SECOND":
          // The type comes from the ToSql call on the expression; a null result counts as not
          // Time, so the TIMESTAMP conversion is applied whenever the type is unknown.
          var primitiveType = dateTimeExpression.ToSql();
          toTimestamp = primitiveType == null ||
                         primitiveType.PrimitiveTypeKind != PrimitiveKind.Time;
          result.AppendFragment(datepart);
          break;
        default:
          throw new InvalidOperationException(string.Format("Unknown modifier '{0}' for EXTRACT function.", datepart));
      }

      result.AppendFragment(" FROM (");
      if (toTimestamp)
        result.AppendFragment("TO_TIMESTAMP(TO_CHAR(");
      AppendExpression(dateTimeExpression, context, result);
      if (toTimestamp)
      {
        result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
        result.AppendFragment("'yyyy-mm-dd hh24:mi:ss')");
        result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
        result.AppendFragment("'yyyy-mm-dd hh24:mi:ss')");
      }
      result.AppendFragment("))");

      return result;
    }

    /// <summary>
    /// Only the first argument is read; the work is shared with DatePart for the MS part.
    /// </summary>
    private static ISqlNode FractionalSecondsFunction(IMetadataContext context, FunctionDefinition2 expression)
    {
      return FractionalSecondsFunctionCore(context, expression.Arguments[0]);
    }

    /// <summary>
    /// The FF3 format returns the first three fractional-second digits, which are the
    /// milliseconds. For example, '123456' (FF6) gives 123.
    /// </summary>
    private static ISqlNode FractionalSecondsFunctionCore(IMetadataContext context, DbExpression2 dateTimeExpression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("TO_NUMBER(TO_CHAR(");
      AppendExpression(dateTimeExpression, context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      result.AppendFragment("'FF3'))");
      return result;
    }

    /// <summary>
    /// BITAND's result is wrapped in TO_NUMBER; both operands are emitted once.
    /// </summary>
    private static ISqlNode BitwiseAnd(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("TO_NUMBER(BITAND(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment("))");

      return result;
    }

    /// <summary>
    /// Oracle has no bitwise OR operator, so it is built as a + b - BITAND(a, b). For 5 (101) and 3
    /// (011) that is 5 + 3 - 1 = 7 (111). Each operand appears twice in the SQL.
    /// </summary>
    private static ISqlNode BitwiseOr(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("((");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(")");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetPlus());
      result.AppendFragment("(");
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(")");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetMinus());
      result.AppendFragment("BITAND(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment("))");

      return result;
    }

    /// <summary>
    /// XOR is a + b - 2 * BITAND(a, b), since shared bits count twice in the sum. For 5 and 3 that
    /// is 8 - 2 * 1 = 6 (110).
    /// </summary>
    private static ISqlNode BitwiseXor(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("((");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(")");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetPlus());
      result.AppendFragment("(");
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(")");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetMinus());
      result.AppendFragment("2");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetMultiply());
      result.AppendFragment("BITAND(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment("))");

      return result;
    }

    /// <summary>
    /// SYS_GUID() returns a RAW(16) value, a new one on each evaluation.
    /// </summary>
    private static ISqlNode NewGuid(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("SYS_GUID()");
      return result;
    }

    /// <summary>
    /// The predicate is wrapped in CASE so the result is the number 1 or 0 rather than a condition;
    /// the Core variant appends only the bare predicate.
    /// </summary>
    private static ISqlNode Contains(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("CASE WHEN ");
      ContainsCore(result, context, expression);
      result.AppendFragment(" THEN 1 ELSE 0 END");
      return result;
    }

    /// <summary>
    /// INSTR(arg0, arg1) &gt; 0, meaning arg1 occurs somewhere in arg0; unlike IndexOf, the
    /// arguments keep their order here.
    /// </summary>
    private static void ContainsCore(SqlFragmentList result, IMetadataContext context, FunctionDefinition2 expression)
    {
      result.AppendFragment("INSTR(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(")");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetGreater());
      result.AppendFragment("0");
    }

    private static ISqlNode StartsWith(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("CASE WHEN ");
      StartsWithCore(result, context, expression);
      result.AppendFragment(" THEN 1 ELSE 0 END");
      return result;
    }

    /// <summary>
    /// True when the first occurrence of arg1 starts at position 1; for 'abcab' and 'ab' INSTR
    /// returns 1.
    /// </summary>
    private static void StartsWithCore(SqlFragmentList result, IMetadataContext context, FunctionDefinition2 expression)
    {
      result.AppendFragment("INSTR(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(")");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetEqual());
      result.AppendFragment("1");
    }

    private static ISqlNode EndsWith(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("CASE WHEN ");
      EndsWithCore(result, context, expression);
      result.AppendFragment(" THEN 1 ELSE 0 END");
      return result;
    }

    /// <summary>
    /// Checks that the last occurrence ends the string, via position = len(s) − len(t) + 1. For
    /// example, s='abcbc' and t='bc' gives 5−2+1 = 4, which INSTR searching backward from the end
    /// finds.
    /// </summary>
    private static void EndsWithCore(SqlFragmentList result, IMetadataContext context, FunctionDefinition2 expression)
    {
      // The first test requires arg1 to occur at all. Without it, s = 'ab' and t = 'abc' would
      // match: the backward search returns 0, and 2 - 3 + 1 is also 0.
      result.AppendFragment("INSTR(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(")");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetGreater());
      result.AppendFragment("0 AND INSTR(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      // A start position of -1 makes INSTR search backward from the last character, so it finds
      // the last occurrence.
      result.AppendFragment("-1");
      result.AppendFragment(")");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetEqual());
      result.AppendFragment("LENGTH(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(")");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetMinus());
      result.AppendFragment("LENGTH(");
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(")");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetPlus());
      result.AppendFragment("1");
    }

    /// <summary>
    /// POWER(base, exponent) keeps the argument order; no type conversion is added.
    /// </summary>
    private static ISqlNode Power(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("POWER(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(")");
      return result;
    }

    /// <summary>
    /// The digits argument is optional; with one argument ROUND rounds to a whole number.
    /// </summary>
    private static ISqlNode Round(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("ROUND(");
      AppendExpression(expression.Arguments[0], context, result);
      if (expression.Arguments.Count > 1)
      {
        result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
        AppendExpression(expression.Arguments[1], context, result);
      }
      result.AppendFragment(")");
      return result;
    }

    /// <summary>
    /// Serves both TruncateTime and Truncate. With one argument TRUNC drops the time of day from a
    /// date, or the fraction from a number; a second argument is passed on as the format or digit
    /// count.
    /// </summary>
    private static ISqlNode TruncateTime(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("TRUNC(");
      AppendExpression(expression.Arguments[0], context, result);
      if (expression.Arguments.Count > 1)
      {
        result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
        AppendExpression(expression.Arguments[1], context, result);
      }
      result.AppendFragment(")");
      return result;
    }

    /// <summary>
    /// The six parts are joined into one text in the order year-month-day hour:minute:second and
    /// parsed with 'yyyy-mm-dd hh24:mi:ss'. Only the first and last AppendValue calls get true
    /// flags, and no quote is appended here, so quoting is left to AppendValue.
    /// </summary>
    private static ISqlNode CreateDateTime(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("TO_TIMESTAMP(");
      AppendValue(expression.Arguments[0], result, context, expression, true, false);
      result.AppendFragment("-");
      AppendValue(expression.Arguments[1], result, context, expression, false, false);
      result.AppendFragment("-");
      AppendValue(expression.Arguments[2], result, context, expression, false, false);
      result.AppendFragment(" ");
      AppendValue(expression.Arguments[3], result, context, expression, false, false);
      result.AppendFragment(":");
      AppendValue(expression.Arguments[4], result, context, expression, false, false);
      result.AppendFragment(":");
      AppendValue(expression.Arguments[5], result, context, expression, false, true);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      result.AppendFragment("'yyyy-mm-dd hh24:mi:ss')");

      return result;
    }

    /// <summary>
    /// Builds the same date text as CreateDateTime, then a space and an offset in minutes shown as
    /// sign, hours and minutes, parsed with the TZH:TZM format. The seconds value is appended with
    /// its last flag false, and each offset branch below appends the closing quote itself.
    /// </summary>
    private static ISqlNode CreateDateTimeOffset(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("TO_TIMESTAMP_TZ(");
      AppendValue(expression.Arguments[0], result, context, expression, true, false);
      result.AppendFragment("-");
      AppendValue(expression.Arguments[1], result, context, expression, false, false);
      result.AppendFragment("-");
      AppendValue(expression.Arguments[2], result, context, expression, false, false);
      result.AppendFragment(" ");
      AppendValue(expression.Arguments[3], result, context, expression, false, false);
      result.AppendFragment(":");
      AppendValue(expression.Arguments[4], result, context, expression, false, false);
      result.AppendFragment(":");
      AppendValue(expression.Arguments[5], result, context, expression, false, false);
      result.AppendFragment(" ");
      DbExpression2 offsetExpression = expression.Arguments[6];
      object offsetValue;
      // Only a constant that is a boxed int takes the literal path; a null constant, a constant of
      // another type, or a column goes to the SQL branch.
      if (ExpressionExtensions.TryGetConstantValue(offsetExpression, out offsetValue) && offsetValue != null && offsetValue is int)
      {
        var offset = (int) offsetValue;
        if (offset >= 0)
          result.AppendFragment("+");
        else
          result.AppendFragment("-");
        // The offset's sign is written first and the rest is split from its absolute value: 330
        // gives +5:30, -90 gives -1:30 and 0 gives +0:0.
        int totalMinutes = Math.Abs(offset);
        int hoursPart = totalMinutes/60;
        int minutesPart = totalMinutes%60;
        result.AppendFragment(hoursPart.ToString(System.Globalization.CultureInfo.InvariantCulture));
        result.AppendFragment(":");
        result.AppendFragment(minutesPart.ToString(System.Globalization.CultureInfo.InvariantCulture));
        result.AppendFragment("'");
      }
      else
      {
        // A non-constant offset closes the literal and builds the sign, hours and minutes with
        // string concatenation in SQL. The offset expression is emitted three times; TRUNC keeps
        // the hours whole, as Oracle's division does not.
        result.AppendFragment("' || (CASE WHEN (");
        AppendExpression(offsetExpression, context, result);
        result.AppendFragment(") >= 0 THEN '+' ELSE '-' END) || TRUNC(ABS(");
        AppendExpression(offsetExpression, context, result);
        result.AppendFragment(") / 60) || ':' || MOD(ABS(");
        AppendExpression(offsetExpression, context, result);
        result.AppendFragment("), 60)");
      }
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      result.AppendFragment("'yyyy-mm-dd hh24:mi:ss TZH:TZM')");

      return result;
    }
    
    /// <summary>
    /// Emits CAST('0 h:m:s' AS INTERVAL DAY TO SECOND); the leading 0 is the day part of the
    /// interval, so 13, 5 and 7 become '0 13:5:7'. Only the last value gets a true final flag.
    /// </summary>
    private static ISqlNode CreateTime(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("CAST('0 ");
      AppendValue(expression.Arguments[0], result, context, expression, false, false);
      result.AppendFragment(":");
      AppendValue(expression.Arguments[1], result, context, expression, false, false);
      result.AppendFragment(":");
      AppendValue(expression.Arguments[2], result, context, expression, false, true);
      result.AppendFragment(" AS INTERVAL DAY TO SECOND)");

      return result;
    }
    /// <summary>
    /// Casts the value to DATE, subtracts the date's ROUND(..., 'YEAR') value, truncates the day
    /// difference and adds 1; a difference of 40.75 days becomes 40 and then 41. The argument is
    /// emitted twice.
    /// </summary>
    private static ISqlNode DayOfYear(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("TRUNC(CAST(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(" AS DATE)");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetMinus());
      result.AppendFragment("ROUND(CAST(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(" AS DATE)");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      result.AppendFragment("'YEAR'))");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetPlus());
      result.AppendFragment("1");
      return result;
    }

    /// <summary>
    /// ADD_MONTHS with (n) * 12 months; the parentheses keep an expression such as a + b whole, so
    /// 2 years becomes 24 months.
    /// </summary>
    private static ISqlNode AddYears(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("ADD_MONTHS(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      result.AppendFragment("(");
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(")");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetMultiply());
      result.AppendFragment("12)");
      return result;
    }

    private static ISqlNode AddMonths(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("ADD_MONTHS(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(")");
      return result;
    }

    /// <summary>
    /// Adds NUMTODSINTERVAL(n, 'DAY'); a fractional n keeps its fraction, so 1.5 adds a day and 12
    /// hours. The other Add handlers below use the same form with their own unit.
    /// </summary>
    private static ISqlNode AddDays(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetPlus());
      result.AppendFragment("NUMTODSINTERVAL(");
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      result.AppendFragment("'DAY'))");
      return result;
    }

    private static ISqlNode AddHours(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetPlus());
      result.AppendFragment("NUMTODSINTERVAL(");
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      result.AppendFragment("'HOUR'))");
      return result;
    }

    private static ISqlNode AddMinutes(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetPlus());
      result.AppendFragment("NUMTODSINTERVAL(");
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      result.AppendFragment("'MINUTE'))");
      return result;
    }

    private static ISqlNode AddSeconds(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetPlus());
      result.AppendFragment("NUMTODSINTERVAL(");
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      result.AppendFragment("'SECOND'))");
      return result;
    }

    /// <summary>
    /// There is no millisecond unit, so n is divided into seconds: 1500 ms becomes
    /// NUMTODSINTERVAL(1500 / 1000, 'SECOND'), that is 1.5 seconds.
    /// </summary>
    private static ISqlNode AddMilliseconds(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetPlus());
      result.AppendFragment("NUMTODSINTERVAL(");
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetDivide());
      result.AppendFragment("1000");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      result.AppendFragment("'SECOND'))");
      return result;
    }

    /// <summary>
    /// Same as AddMilliseconds with a divisor of 1000000; 250000 microseconds gives 0.25 seconds.
    /// </summary>
    private static ISqlNode AddMicroseconds(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetPlus());
      result.AppendFragment("NUMTODSINTERVAL(");
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetDivide());
      result.AppendFragment("1000000, 'SECOND'))");
      return result;
    }

    /// <summary>
    /// A divisor of 1000000000 turns nanoseconds into seconds; 500000000 gives 0.5 seconds.
    /// </summary>
    private static ISqlNode AddNanoseconds(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetPlus());
      result.AppendFragment("NUMTODSINTERVAL(");
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetDivide());
      result.AppendFragment("1000000000, 'SECOND'))");
      return result;
    }

    /// <summary>
    /// MONTHS_BETWEEN(second, first) is positive when the second argument is later; dividing by 12
    /// and truncating toward zero turns 30 months into 2 and -30 months into -2.
    /// </summary>
    private static ISqlNode DiffYears(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("TRUNC(MONTHS_BETWEEN(");
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(")");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetDivide());
      result.AppendFragment("12)");
      return result;
    }

    /// <summary>
    /// Whole months from the first argument to the second, truncated toward zero; 2.9 months gives
    /// 2.
    /// </summary>
    private static ISqlNode DiffMonths(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("TRUNC(MONTHS_BETWEEN(");
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment("))");
      return result;
    }

    /// <summary>
    /// Subtracting two DATE values gives days as a number with a fraction; there is no TRUNC here,
    /// so 36 hours gives 1.5. The casts drop fractional seconds from TIMESTAMP values.
    /// </summary>
    private static ISqlNode DiffDays(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("CAST(");
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(" AS DATE)");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetMinus());
      result.AppendFragment("CAST(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(" AS DATE)");
      return result;
    }

    #endregion

    private static ISqlNode JsonValue(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      string returningType = null;
      // The upper-cased name picks the RETURNING type: the numeric variants get NUMBER, the
      // datetime variant gets TIMESTAMP, and plain JSON_VALUE gets none.
      switch (expression.Name.ToUpperInvariant())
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
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
      AppendExpression(expression.Arguments[1], context, result);
      // The third argument is read only when a RETURNING type was chosen, and only when exactly
      // three arguments are present. It must be a constant boolean, otherwise ArgumentException is
      // thrown; true drops the RETURNING clause.
      if (!string.IsNullOrEmpty(returningType))
      {
        bool suppressReturning = false;
        if (expression.Arguments.Count == 3)
        {
          bool suppressValue;
          if (!ExpressionExtensions.TryGetBoolean(expression.Arguments[2], out suppressValue))
            throw new ArgumentException("SuppressReturning argument should be constant boolean value.");
          suppressReturning = suppressValue;
        }
        if (!suppressReturning)
        {
          // For JSON_VALUE_AS_INT32(doc, path) this yields JSON_VALUE(doc, path RETURNING NUMBER).
          result.AppendFragment(" RETURNING ");
          result.AppendFragment(returningType);
        }
      }
      result.AppendFragment(")");
      return result;
    }

    /// <summary>
    /// Produces the condition "x IS JSON", not a 1/0 value.
    /// </summary>
    private static ISqlNode IsJson(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(" IS JSON");
      return result;
    }

    /// <summary>
    /// Subtracting two timestamps gives an INTERVAL DAY TO SECOND value, taken from the first
    /// argument to the second.
    /// </summary>
    private static ISqlNode DateInterval(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("TO_TIMESTAMP(");
      AppendExpression(expression.Arguments[0], context, result);
      result.AppendFragment(")");
      result.AppendFragment(ComponentRegistry.ContextSettings.GetMinus());
      result.AppendFragment("TO_TIMESTAMP(");
      AppendExpression(expression.Arguments[1], context, result);
      result.AppendFragment(")");
      return result;
    }

    /// <summary>
    /// SQL Server RAND: DBMS_RANDOM.VALUE returns a float in [0, 1); an optional seed argument is
    /// not passed on.
    /// </summary>
    private static ISqlNode Rand(IMetadataContext context, FunctionDefinition2 expression)
    {
      SqlFragmentList result = CreateBuilder(context);
      result.AppendFragment("DBMS_RANDOM.VALUE");
      return result;
    }

    /// <summary>
    /// Checks run in order: the first argument must be a constant, then a non-empty string, then
    /// the call must have exactly two arguments; each failure throws ArgumentException.
    /// </summary>
    private static ISqlNode DatePart(IMetadataContext context, FunctionDefinition2 expression)
    {
      object datepartValue;
      if (!ExpressionExtensions.TryGetConstantValue(expression.Arguments[0], out datepartValue))
        throw new ArgumentException("First argument should be literal string.");

      string datepart = datepartValue as string;
      if (string.IsNullOrEmpty(datepart))
        throw new ArgumentException("Invalid or empty date part argument value.");
      if (expression.Arguments.Count != 2)
        throw new ArgumentException(datepart + " function should have exactly two arguments.");

      // Abbreviations are mapped to the names the cores use; any other text goes on upper-cased,
      // so 'hour' becomes HOUR and works, while 'week' becomes WEEK and makes DatePartFunctionCore
      // throw.
      datepart = datepart.ToUpperInvariant();
      switch (datepart)
      {
        case "YYYY":
        case "YY":
          datepart = "YEAR";
          break;
        case "MM":
        case "M":
          datepart = "MONTH";
          break;
        case "DD":
        case "D":
          datepart = "DAY";
          break;
        case "HH":
          datepart = "HOUR";
          break;
        case "MI":
        case "N":
          datepart = "MINUTE";
          break;
        case "SS":
        case "S":
          datepart = "SECOND";
          break;
        case "MS":
          datepart = "MILLISECOND";
          break;
        case "TZ":
          datepart = "TZOFFSET";
          break;
      }

      DbExpression2 dateTimeExpression = expression.Arguments[1];
      // MILLISECOND and TZOFFSET are routed away from DatePartFunctionCore, which has no case for
      // them; 'ms' gives TO_NUMBER(TO_CHAR(x, 'FF3')) and 'tz' gives the offset in minutes.
      if (datepart == "MILLISECOND")
        return FractionalSecondsFunctionCore(context, dateTimeExpression);
      if (datepart == "TZOFFSET")
        return GetTotalOffsetMinutes(context, dateTimeExpression);
      return DatePartFunctionCore(context, datepart, dateTimeExpression);
    }
  }
}
