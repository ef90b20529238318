/*
 * Turns function-call and aggregate expression nodes into SQL fragments. Subclasses supply the
 * lookup tables that decide how each function name is rendered. For a scalar call,
 * TranslateExpression tries the primary and then the secondary handler table; otherwise it writes
 * a renamed or resolved name followed by a parenthesised argument list. Aggregates follow the same
 * pattern through an optional handler table and then BuildAggregate. Every argument is rendered by
 * visiting it with the SqlGenerator. The static FoldConstants and FoldArithmetic replace calls and
 * integer additions or subtractions whose inputs are all constants with a single computed
 * constant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data;
using Devart.Common;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Instance methods depend on the generator given to the constructor. The static helpers take the
  /// generator as a parameter, so subclasses can call them from their handler tables.
  /// </summary>
  internal abstract class EdmFunctionTranslator
  {
    /// <summary>
    /// A scalar handler may return null, and TranslateExpression then falls through to the next
    /// strategy instead of using it.
    /// </summary>
    protected delegate SqlFragment ScalarTranslator(SqlGenerator maker, FunctionExpression function);
    protected delegate SqlFragment AggregateTranslator(SqlGenerator maker, TypedExpressionContainer aggregate);

    /// <summary>
    /// Maps a function name to the text written in its place. The argument list is still appended
    /// afterwards unless the function is niladic.
    /// </summary>
    protected abstract Dictionary<string, string> Renames { get; }
    /// <summary>
    /// Consulted before SecondaryTranslators. The first handler that returns a non-null fragment
    /// wins.
    /// </summary>
    protected abstract Dictionary<string, ScalarTranslator> PrimaryTranslators { get; }
    protected abstract Dictionary<string, ScalarTranslator> SecondaryTranslators { get; }
    /// <summary>
    /// Read only by AppendTerm, and only for store-generated Unicode members.
    /// </summary>
    protected abstract Dictionary<string, string> LiteralRenames { get; }
    /// <summary>
    /// Checked in TranslateExpression only when no entry in Renames matched. A hit throws
    /// NotSupportedException.
    /// </summary>
    protected abstract List<string> UnsupportedFunctions { get; }
    /// <summary>
    /// Checked in AppendTerm only after LiteralRenames had no usable entry for the name.
    /// </summary>
    protected abstract List<string> ReservedFunctionNames { get; }

    /// <summary>
    /// A null table makes TranslateAggregateCall go straight to the generic name(args) rendering.
    /// </summary>
    protected virtual Dictionary<string, AggregateTranslator> AggregateTranslators
    {
      get { return null; }
    }

    private SqlGenerator _maker;

    protected EdmFunctionTranslator(SqlGenerator maker)
    {
      _maker = maker;
    }

    protected static SqlBuilder NewBuilder(SqlGenerator maker)
    {
      return new SqlBuilder(maker);
    }

    /// <summary>
    /// Example: with validParameterCounts {2, 3}, a call with one argument throws before any SQL is
    /// written.
    /// </summary>
    protected static SqlFragment TranslateChecked(SqlGenerator maker, FunctionExpression function, string udfName, params int[] validParameterCounts)
    {
      ValidateArgumentCount(function, validParameterCounts);
      return TranslateNamed(maker, function, udfName);
    }

    protected static void ValidateArgumentCount(FunctionExpression function, params int[] validParameterCounts)
    {
      // An empty or missing list of counts is an error here; it is not read as "any count
      // allowed".
      if (validParameterCounts == null || validParameterCounts.Length == 0)
        throw new InvalidOperationException("Undefined empty arguments.");

      if (!validParameterCounts.Contains(function.Arguments.Count))
        throw new InvalidOperationException(string.Format("Unexpected count of arguments ({0}) in function expression '{1}'.", function.Arguments.Count, function.Name));
    }

    protected static SqlFragment TranslateNamed(SqlGenerator maker, FunctionExpression function, string udfHandle)
    {
      return CreateHandle(maker, function, udfHandle);
    }

    protected static SqlFragment TranslateByName(SqlGenerator maker, FunctionExpression function)
    {
      // The upper-cased node name becomes the function name, so "Abs" is written as ABS(...).
      return CreateHandle(maker, function, function.Name.ToUpperInvariant());
    }

    /// <summary>
    /// Writes handle(arg0, arg1, ...) with the provider's list separator between arguments. A call
    /// with no arguments still gets "()".
    /// </summary>
    private static SqlFragment CreateHandle(SqlGenerator maker, FunctionExpression function, string udfHandle)
    {
      SqlBuilder result = NewBuilder(maker);
      result.AppendFragment(udfHandle);

      result.AppendFragment("(");

      if (function.Arguments.Count > 0)
      {
        for (int idxArgument = 0; idxArgument < function.Arguments.Count; idxArgument++)
        {
          if (idxArgument > 0)
            result.AppendFragment(ProviderSettings.Syntax.ListSeparator);

          AppendOperand(function.Arguments[idxArgument], maker, result);
        }
      }

      result.AppendFragment(")");

      return result;
    }

    /// <summary>
    /// Non-TypedMemberInfo nodes skip every table lookup and are rendered as a resolved name plus
    /// argument list.
    /// </summary>
    internal SqlFragment TranslateExpression(FunctionExpression node)
    {
      bool performStringParse = true;
      SqlBuilder fragments = NewBuilder(_maker);
      TypedMemberInfo function = node as TypedMemberInfo;
      if (function != null)
      {
        SqlFragment fragment = TranslatePrimary(node);
        if (fragment != null)
          return fragment;

        fragment = TranslateSecondary(node);
        if (fragment != null)
          return fragment;

        // A rename replaces the name entirely, so AppendTerm is skipped for this node.
        if (HandleCanonicalFunctionName(node))
        {
          performStringParse = false;
          fragments.AppendFragment(this.Renames[node.Name]);
        }
        else if (IsUnsupportedCall(node))
        {
          throw NotSupportedError(function);
        }

        // The flag is cleared so that the bottom of the method does not write the name a second
        // time.
        if (performStringParse)
        {
          performStringParse = false;
          AppendTerm(fragments, node);
        }

        // Niladic functions are rendered without an argument list.
        if (function.IsNiladic)
        {
          // A niladic call returns just the name with no parentheses; passing arguments to it is
          // an error.
          if (node.Arguments.Count == 0)
            return fragments;

          // validation step.
          throw new InvalidOperationException(string.Format("Niladic function '{0}' cannot have parameters.", function.QualifiedName));
        }
      }

      // Reached only for nodes that are not TypedMemberInfo, whose name has not been written yet.
      if (performStringParse)
        AppendTerm(fragments, node);

      // Otherwise, parse function arguments and emit name(arg0, arg1, ...) form (this is represented as a fragment).
      fragments.AppendFragment("(");
      // The delimiter starts empty and becomes the list separator after the first argument, so two
      // arguments a and b yield "(a" + separator + "b)".
      string delimiter = string.Empty;
      foreach (ExpressionNode argument in node.Arguments)
      {
        fragments.AppendFragment(delimiter);
        AppendOperand(argument, _maker, fragments);
        delimiter = ProviderSettings.Syntax.ListSeparator;
      }

      fragments.AppendFragment(")");

      return fragments;
    }

    /// <summary>
    /// Store function expressions get an optional quoted schema prefix and a formatted name. Other
    /// nodes get a literal, resolved or quoted name.
    /// </summary>
    internal void AppendTerm(SqlBuilder fragments, FunctionExpression edmFunction)
    {
      DbFunctionExpression storeFunction = edmFunction as DbFunctionExpression;
      if (storeFunction != null)
      {
        if (!string.IsNullOrEmpty(storeFunction.GetSchema()) && !ProviderSettings.Workarounds().IgnoreSchemaName())
        {
          // The prefix is left out only when the dbo workaround is on and the schema equals
          // MigrationDefaults.DefaultSchema; any other schema is still written.
          if (!ProviderSettings.Workarounds().IgnoreDboSchemaName() || !(storeFunction.GetSchema() == MigrationDefaults.DefaultSchema))
          {
            fragments.AppendFragment(_maker.GetTypeHelper().QuoteIdentifier(storeFunction.GetSchema()));
            fragments.AppendFragment(".");
          }
        }

        fragments.AppendFragment(_maker.GetTypeHelper().FormatName(storeFunction.Name));
        return;
      }

      string functionName = string.Empty;

      TypedMemberInfo member = edmFunction as TypedMemberInfo;
      // Store-generated names are written unquoted. Unicode ones may first be swapped via
      // LiteralRenames or rejected via ReservedFunctionNames.
      if (member != null && member.IsStoreGenerated)
      {
        if (member.IsUnicode)
        {
          string function = GetClientSupportedFunctionName(edmFunction.Name);
          if (!string.IsNullOrEmpty(function))
            functionName = function;
          else
          {
            if (IsUnsupportedFunction(edmFunction.Name))
              throw NotSupportedError(member);

            functionName = edmFunction.Name;
          }
        }
        else
          functionName = edmFunction.Name;
      }
      else
        functionName = _maker.GetTypeHelper().QuoteIdentifier(edmFunction.Name);

      fragments.AppendFragment(functionName);
    }

    /// <summary>
    /// Only builds the exception; the caller decides where to throw it.
    /// </summary>
    protected NotSupportedException NotSupportedError(TypedMemberInfo function)
    {
      return new NotSupportedException(string.Format("The EDM function '{0}' is not supported.", function.QualifiedName));
    }

    private bool HandleCanonicalFunctionName(FunctionExpression node)
    {
      return Renames.ContainsKey(node.Name);
    }

    private string GetClientSupportedFunctionName(string functionName)
    {
      string result;
      // TryGetValue leaves result null for an unknown name, which AppendTerm detects with
      // IsNullOrEmpty.
      LiteralRenames.TryGetValue(functionName, out result);

      return result;
    }

    private bool IsUnsupportedCall(FunctionExpression node)
    {
      return UnsupportedFunctions.Contains(node.Name);
    }

    private bool IsUnsupportedFunction(string functionName)
    {
      return ReservedFunctionNames.Contains(functionName);
    }

    private SqlFragment TranslatePrimary(FunctionExpression node)
    {
      return TranslateWith(node, PrimaryTranslators);
    }

    private SqlFragment TranslateSecondary(FunctionExpression node)
    {
      return TranslateWith(node, SecondaryTranslators);
    }

    /// <summary>
    /// Returns null when the table has no entry for node.Name, so the caller can move to its next
    /// strategy.
    /// </summary>
    private SqlFragment TranslateWith(FunctionExpression node, Dictionary<string, ScalarTranslator> translators)
    {
      ScalarTranslator method = null;

      string name = node.Name;
      if (translators.TryGetValue(name, out method))
        return method(_maker, node);

      return null;
    }

    protected static void AppendOperand(ExpressionNode argument, SqlGenerator maker, SqlBuilder target)
    {
      // The argument is visited by the generator and the resulting fragment is appended to target.
      target.AppendFragment(argument.Accept<SqlFragment>(maker));
    }

    /// <summary>
    /// Quote placement is driven by the two flags. For constants, the opening quote needs
    /// isStringArgument and the closing quote needs wasStringLiteralParsedForStringArgument.
    /// </summary>
    protected static void AppendQuotedOperand(ExpressionNode argument, SqlBuilder result, SqlGenerator maker, FunctionExpression node, bool isStringArgument = false, bool wasStringLiteralParsedForStringArgument = false)
    {
      if (argument.IsKind(DbExpressionKind.Constant))
      {
        if (isStringArgument)
          result.AppendFragment("'");
        AppendOperand(argument, maker, result);
        if (wasStringLiteralParsedForStringArgument)
          result.AppendFragment("'");
      }
      else
      {
        // For a non-constant operand that is not a string argument, with both flags false, the
        // output is ' + concat + operand + concat + ', using the provider's ConcatOperator.
        if (!isStringArgument)
        {
          result.AppendFragment("'");
          result.AppendFragment(ProviderSettings.Syntax.ConcatOperator);
        }

        bool isArithmetic = argument is ArithmeticExpression;
        // Arithmetic operands are parenthesised so the concatenation operator does not bind to
        // part of the arithmetic.
        if (argument is ArithmeticExpression)
          result.AppendFragment("(");
        AppendOperand(argument, maker, result);
        if (isArithmetic)
          result.AppendFragment(")");

        if (!wasStringLiteralParsedForStringArgument)
        {
          result.AppendFragment(ProviderSettings.Syntax.ConcatOperator);
          result.AppendFragment("'");
        }
      }
    }

    /// <summary>
    /// A string constant is changed in place by prefixing "$." to its value, and the same node is
    /// returned. Any other argument, including a constant holding null, is wrapped in a new
    /// Edm.Concat call with a "$." constant of the given size.
    /// </summary>
    protected static ExpressionNode PrefixStringConstant(ExpressionNode argument, int size)
    {
      ConstantExpression expr = argument as ConstantExpression;
      ConstantExpression stringLiteral;
      if (expr != null && expr.Value != null && expr.Value is string)
      {
        string val = (string)expr.Value;
        expr.Value = "$." + val;
        return argument;
      }
      else
        stringLiteral = ExpressionFactory.Constant("$.", PrimitiveTypeKind.String, size, typeof(string));

      TypedMemberInfo result = TypedMemberInfo.Create("Edm", "Concat", PrimitiveTypeKind.String);

      result.Arguments.Add(stringLiteral);
      result.Arguments.Add(argument);
      return result;
    }

    protected static SqlFragment TranslateLike(SqlGenerator maker, FunctionExpression node)
    {
      return TranslateLikeWith(maker, node, " LIKE ");
    }

    protected static SqlFragment TranslateILike(SqlGenerator maker, FunctionExpression node)
    {
      return TranslateLikeWith(maker, node, " ILIKE ");
    }

    /// <summary>
    /// Needs at least two arguments: operand, delimiter, pattern. With exactly three, a non-null
    /// third argument adds ESCAPE, e.g. (name, pattern, c) gives name LIKE pattern ESCAPE c.
    /// </summary>
    protected static SqlFragment TranslateLikeWith(SqlGenerator maker, FunctionExpression node, string argumentDelimiter)
    {
      SqlBuilder result = NewBuilder(maker);

      AppendOperand(node.Arguments[0], maker, result);
      result.AppendFragment(argumentDelimiter);
      AppendOperand(node.Arguments[1], maker, result);

      if (node.Arguments.Count == 3)
      {
        ExpressionNode escapeChar = node.Arguments[2];
        if (!escapeChar.IsKind(DbExpressionKind.Null))
        {
          result.AppendFragment(" ESCAPE ");
          AppendOperand(escapeChar, maker, result);
        }
      }
      return result;
    }

    /// <summary>
    /// The handler table is keyed by the name from GetGeometryKind(). If there is no handler, that
    /// same object is named through AppendTerm and passed to BuildAggregate.
    /// </summary>
    internal SqlFragment TranslateAggregateCall(TypedExpressionContainer distinct)
    {
      if (this.AggregateTranslators != null)
      {
        AggregateTranslator method = null;

        string name = distinct.GetGeometryKind().Name;
        if (this.AggregateTranslators.TryGetValue(name, out method))
        {
          // Invoke the canonical function handler as the method body.
          return method(this._maker, distinct);
        }
      }

      SqlBuilder nameFragment = new SqlBuilder(this._maker);
      this.AppendTerm(nameFragment, distinct.GetGeometryKind());

      return BuildAggregate(_maker, distinct, nameFragment);
    }

    /// <summary>
    /// fname can be any fragment object. The output is fname(DISTINCT a, b) when GetIsEnabled() is
    /// true and fname(a, b) otherwise.
    /// </summary>
    protected static SqlFragment BuildAggregate(SqlGenerator maker, TypedExpressionContainer node, object fname)
    {
      SqlBuilder result = new SqlBuilder(maker);

      result.AppendFragment(fname);
      result.AppendFragment("(");
      if (node.GetIsEnabled())
        result.AppendFragment("DISTINCT ");

      string delimiter = "";
      foreach (ExpressionNode argument in node.GetItems())
      {
        result.AppendFragment(delimiter);
        result.AppendFragment(argument.Accept<SqlFragment>(maker));
        delimiter = ProviderSettings.Syntax.ListSeparator;
      }
      result.AppendFragment(")");
      return result;
    }

    /// <summary>
    /// Folding happens only when there is at least one argument and all of them are constants. A
    /// zero-argument call is returned unchanged.
    /// </summary>
    internal static ExpressionNode FoldConstants(FunctionExpression expression)
    {
      if ((expression.Arguments.Any(argument => !argument.IsKind(DbExpressionKind.Constant))) || expression.Arguments.Count == 0)
        return expression;

      TypedMemberInfo scalar = expression as TypedMemberInfo;
      // Only Edm functions are folded. Calls from other namespaces, and nodes that are not
      // TypedMemberInfo but pass the check, continue to the type switch.
      if (scalar != null && scalar.Name2 != "Edm")
        return expression;

      TypedExpression firstArgument = expression.Arguments[0] as TypedExpression;
      if (firstArgument != null)
      {
        // The folding routine is chosen by the type of the first argument only.
        switch (firstArgument.PrimitiveTypeKind)
        {
          case PrimitiveTypeKind.String:
            return HandleEdmStringFunctions(expression);
          case PrimitiveTypeKind.DateTime:
          case PrimitiveTypeKind.DateTimeOffset:
            return HandleEdmDateTimeFunctions(expression);
          case PrimitiveTypeKind.Byte:
          case PrimitiveTypeKind.Decimal:
          case PrimitiveTypeKind.Double:
          case PrimitiveTypeKind.Single:
          case PrimitiveTypeKind.SByte:
          case PrimitiveTypeKind.Int16:
          case PrimitiveTypeKind.Int32:
          case PrimitiveTypeKind.Int64:
            return HandleEdmMathFunctions(expression);
        }
      }
      return expression;
    }

    private static ExpressionNode HandleEdmStringFunctions(FunctionExpression expression)
    {
      // A constant whose value is null is not folded.
      string value = ((ConstantExpression)expression.Arguments[0]).Value as string;
      if (value == null)
        return expression;

      object result = null;
      switch (expression.Name)
      {
        case "Length":
          result = value.Length;
          break;
        case "Substring":
          // Substring is folded only in its three-argument form; other forms leave result null and
          // the node unchanged.
          if (expression.Arguments.Count == 3)
          {
            int startIndex = Convert.ToInt32(((ConstantExpression)expression.Arguments[1]).Value);
            int length = Convert.ToInt32(((ConstantExpression)expression.Arguments[2]).Value);

            // The start index is 1-based. A start past the end folds to an empty string, e.g.
            // "abc" with start 4 folds to "".
            if (startIndex > value.Length)
              result = string.Empty;
            else
            {
              // EF allows start=1, length>end
              if (startIndex - 1 + length > value.Length)
                length = value.Length - (startIndex - 1);

              result = value.Substring(startIndex - 1, length);
            }
          }
          break;
        case "Trim":
          result = value.Trim();
          break;
        case "LTrim":
          result = value.TrimStart();
          break;
        case "RTrim":
          result = value.TrimEnd();
          break;
      }

      // The constant takes the call's result type and size, not the argument's. Unrecognised
      // function names leave the node as it is.
      if (result != null)
        return new ConstantExpression(result, expression.GetTypeKind(), expression.GetSize());
      else
        return expression;
    }

    private static ExpressionNode HandleEdmDateTimeFunctions(FunctionExpression expression)
    {
      ConstantExpression first = (ConstantExpression)expression.Arguments[0];
      // A DateTimeOffset-typed argument whose value is not a DateTime falls out here unchanged.
      if (!(first.Value is DateTime))
        return expression;

      DateTime dateValue = (DateTime)first.Value;
      object result = null;
      // Example: a constant 2020-05-17 14:30 folds Month to 5 and Hour to 14. Names that are not
      // listed leave result null.
      switch (expression.Name)
      {
        case "Year":
          result = dateValue.Year;
          break;
        case "Month":
          result = dateValue.Month;
          break;
        case "Day":
          result = dateValue.Day;
          break;
        case "Hour":
          result = dateValue.Hour;
          break;
        case "Minute":
          result = dateValue.Minute;
          break;
        case "Second":
          result = dateValue.Second;
          break;
        case "Millisecond":
          result = dateValue.Millisecond;
          break;
      }

      if (result != null)
        return new ConstantExpression(result, expression.GetTypeKind(), expression.GetSize());
      else
        return expression;
    }

    private static ExpressionNode HandleEdmMathFunctions(FunctionExpression expression)
    {
      return expression;
    }

    /// <summary>
    /// Only binary Plus or Minus over two constants of the same integer kind is folded. Other
    /// expression kinds, such as multiplication, leave result null and return the node.
    /// </summary>
    internal static ExpressionNode FoldArithmetic(ArithmeticExpression expression)
    {
      if (expression.Operands.Count != 2)
        return expression;

      if (expression.Operands.Any(expr => !expr.IsKind(DbExpressionKind.Constant)))
        return expression;

      IEnumerable<ConstantExpression> args = expression.Operands.OfType<ConstantExpression>();
      // Mixed operand kinds, e.g. Int32 with Int64, give two distinct kinds, and the expression is
      // left alone.
      IEnumerable<PrimitiveTypeKind> primitiveTypeKinds = args.Select(expr => expr.GetTypeKind()).Distinct();
      if (primitiveTypeKinds.Count() != 1)
        return expression;

      PrimitiveTypeKind type = primitiveTypeKinds.First();
      switch (type)
      {
        case PrimitiveTypeKind.Int32:
        case PrimitiveTypeKind.Int64:
        case PrimitiveTypeKind.Int16:
        case PrimitiveTypeKind.Byte:
          break;

        default:
          return expression;
      }

      // Values keep operand order, so Minus computes left minus right: 7 and 3 fold to 4.
      object[] values = args.Select(expr => expr.Value).ToArray();
      object value1 = values[0];
      object value2 = values[1];
      object result = null;

      switch (expression.ExpressionKind)
      {
        case DbExpressionKind.Plus:
          switch (type)
          {
            case PrimitiveTypeKind.Int32:
              result = (int)value1 + (int)value2;
              break;
            case PrimitiveTypeKind.Int64:
              result = (long)value1 + (long)value2;
              break;
            case PrimitiveTypeKind.Int16:
              // In C#, short and byte operands are promoted to int, so the boxed result for Int16
              // and Byte is an int.
              result = (short)value1 + (short)value2;
              break;
            case PrimitiveTypeKind.Byte:
              result = (byte)value1 + (byte)value2;
              break;
            default:
              throw new InvalidOperationException();
          }
          break;

        case DbExpressionKind.Minus:
          switch (type)
          {
            case PrimitiveTypeKind.Int32:
              result = (int)value1 - (int)value2;
              break;
            case PrimitiveTypeKind.Int64:
              result = (long)value1 - (long)value2;
              break;
            case PrimitiveTypeKind.Int16:
              result = (short)value1 - (short)value2;
              break;
            case PrimitiveTypeKind.Byte:
              result = (byte)value1 - (byte)value2;
              break;
            default:
              throw new InvalidOperationException();
          }
          break;
      }

      if (result != null)
        return new ConstantExpression(result, expression.GetTypeKind(), expression.GetSize());
      else
        return expression;
    }

    /// <summary>
    /// Throws unless the argument has a type usage whose primitive kind IsSpatialKind accepts. The
    /// function name is used only in the error message.
    /// </summary>
    protected static TypedExpression GetPrimitiveArgument(ExpressionNode argument, string function)
    {
      TypedExpression result = argument.GetTypeUsage();
      if (result == null || !PrimitiveTypeKindExtensions.IsSpatialKind(result.PrimitiveTypeKind))
        throw new InvalidOperationException(string.Format("Unexpected argument type usage in Edm function '{0}'.", function));

      return result;
    }
  }
}
