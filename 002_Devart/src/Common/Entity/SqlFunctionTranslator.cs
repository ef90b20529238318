/*
 * Turns function calls and aggregates from the expression tree into SQL fragment lists, and folds
 * some all-constant calls and integer additions into constants. Subclasses fill name-keyed tables
 * for handlers, render handlers, renamed functions, display names, and unsupported and reserved
 * names, plus an optional aggregate table. TranslateFunction tries those tables in a fixed order.
 * When none of them produces the SQL, it writes the name through WriteMemberReference and the
 * arguments in parentheses, each rendered by visiting it with the metadata context. The static
 * Build helpers give handlers common shapes such as plain calls and LIKE tests.
 */
namespace Devart.Common.Entity
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  internal abstract class SqlFunctionTranslator
  {
    /// <summary>
    /// Shared with every handler, used for quoting and as the visitor that renders arguments.
    /// </summary>
    private IMetadataContext context;

    /// <summary>
    /// Maps a function name to the SQL name written in its place; a mapped function skips
    /// WriteMemberReference but still gets its arguments in parentheses.
    /// </summary>
    protected abstract Dictionary<string, string> NameMappings { get; }

    /// <summary>
    /// Tried first, before RenderHandlers; a handler returning null lets translation fall through
    /// to the next step.
    /// </summary>
    protected abstract Dictionary<string, FunctionHandler> FunctionHandlers { get; }

    protected abstract Dictionary<string, FunctionHandler> RenderHandlers { get; }

    /// <summary>
    /// Consulted only for built-in Edm functions, where a non-empty entry replaces the function
    /// name.
    /// </summary>
    protected abstract Dictionary<string, string> DisplayNames { get; }

    /// <summary>
    /// Names that throw NotSupportedException, checked only when no handler or name mapping
    /// applies.
    /// </summary>
    protected abstract List<string> UnsupportedNames { get; }

    protected abstract List<string> ReservedNames { get; }

    protected SqlFunctionTranslator(IMetadataContext context)
    {
      this.context = context;
    }

    protected static SqlFragmentList CreateBuilder(IMetadataContext context)
    {
      return new SqlFragmentList(context);
    }

    /// <summary>
    /// For example, allowed counts 1 and 2 accept a call with one or two arguments and reject a
    /// call with three.
    /// </summary>
    protected static ISqlNode BuildChecked(IMetadataContext context, FunctionDefinition2 function, string name, params int[] argumentCounts)
    {
      ValidateArgCount(function, argumentCounts);
      return BuildCall(context, function, name);
    }

    /// <summary>
    /// Throws when no allowed count is given at all, or when the actual count isn't among them; the
    /// message carries that count and the function name.
    /// </summary>
    protected static void ValidateArgCount(FunctionDefinition2 function, params int[] argumentCounts)
    {
      if ((argumentCounts == null) || (argumentCounts.Length == 0))
      {
        throw new InvalidOperationException("Undefined empty arguments.");
      }
      if (!argumentCounts.Contains<int>(function.GetArguments().Count))
      {
        throw new InvalidOperationException(string.Format("Unexpected count of arguments ({0}) in function expression '{1}'.", function.GetArguments().Count, function.GetName()));
      }
    }

    protected static ISqlNode BuildCall(IMetadataContext context, FunctionDefinition2 function, string name)
    {
      return WriteFunctionCall(context, function, name);
    }

    /// <summary>
    /// Writes the name upper-cased with the invariant culture, so Abs becomes ABS(...).
    /// </summary>
    protected static ISqlNode BuildUpperCall(IMetadataContext context, FunctionDefinition2 function)
    {
      return WriteFunctionCall(context, function, function.GetName().ToUpperInvariant());
    }

    /// <summary>
    /// Builds name(a&lt;sep&gt;b...) in a fresh fragment list, with the separator from
    /// ContextSettings between arguments; a call with no arguments comes out as name().
    /// </summary>
    private static ISqlNode WriteFunctionCall(IMetadataContext context, FunctionDefinition2 function, string name)
    {
      SqlFragmentList builder = CreateBuilder(context);
      builder.AppendFragment(name);
      builder.AppendFragment("(");
      if (function.GetArguments().Count > 0)
      {
        for (var i = 0; i < function.GetArguments().Count; i++)
        {
          if (i > 0)
          {
            builder.AppendFragment(ComponentRegistry.ContextSettings.GetSeparator());
          }
          AppendExpression(function.GetArguments()[i], context, builder);
        }
      }

      builder.AppendFragment(")");
      return builder;
    }

    /// <summary>
    /// For a FunctionCall the first non-null handler result is returned as it is; other definitions
    /// go straight to the member reference and the argument list.
    /// </summary>
    internal ISqlNode TranslateFunction(FunctionDefinition2 function)
    {
      // Stays true until a name has been written, so the name appears once, from the mapping or
      // from WriteMemberReference.
      var canBeWrittenToExpression = true;
      var exprText = CreateBuilder(this.context);

      var functionCall = function as FunctionCall;

      if (functionCall != null)
      {
        var handled = this.TryFunctionHandlers(function);
        if (handled != null)
        {
          return handled;
        }

        handled = this.TryRenderHandlers(function);
        if (handled != null)
        {
          return handled;
        }

        // A mapping wins over the unsupported list, so a name in both is written with its mapping
        // instead of throwing.
        if (this.HasNameMapping(function))
        {
          canBeWrittenToExpression = false;
          exprText.AppendFragment(this.NameMappings[function.GetName()]);
        }
        else if (this.IsUnsupportedFunction(function))
        {
          throw this.CreateUnsupportedError(functionCall);
        }

        if (canBeWrittenToExpression)
        {
          canBeWrittenToExpression = false;
          this.WriteMemberReference(exprText, function);
        }

        // Niladic calls are written as the bare name with no parentheses; arguments on one are an
        // error rather than being dropped.
        if (functionCall.IsNiladic())
        {
          if (function.GetArguments().Count == 0)
          {
            return exprText;
          }
          throw new InvalidOperationException(string.Format("Niladic function '{0}' cannot have parameters.", functionCall.GetQualifiedName()));
        }
      }

      // Still true here only for definitions that aren't a FunctionCall, since the branch above
      // always clears it or throws.
      if (canBeWrittenToExpression)
      {
        this.WriteMemberReference(exprText, function);
      }

      exprText.AppendFragment("(");

      // The prefix starts empty so separators fall only between arguments: a, b, c give
      // (a<sep>b<sep>c).
      var prefix = string.Empty;
      foreach (var item in function.GetArguments())
      {
        exprText.AppendFragment(prefix);
        AppendExpression(item, this.context, exprText);
        prefix = ComponentRegistry.ContextSettings.GetSeparator();
      }

      exprText.AppendFragment(")");

      return exprText;
    }

    /// <summary>
    /// Stored procedures get a quoted schema prefix unless IgnoreSchemaName is set, or
    /// IgnoreDboSchemaName is set and the name is the default schema.
    /// </summary>
    internal void WriteMemberReference(SqlFragmentList builder, FunctionDefinition2 function)
    {
      var procedure = function as StoredProcedure2;
      if (procedure != null)
      {
        if (!string.IsNullOrEmpty(procedure.Schema) && !ComponentRegistry.Workarounds.GetIgnoreSchemaName())
        {
          if (!ComponentRegistry.Workarounds.GetIgnoreDboSchemaName() || (procedure.Schema != EntityFrameworkEnvironment.DefaultSchema))
          {
            builder.AppendFragment(this.context.Quoter.QuoteIdentifier(procedure.Schema));
            builder.AppendFragment(".");
          }
        }

        builder.AppendFragment(this.context.Quoter.QuoteLiteral(function.GetName()));
        return;
      }

      var exprText = string.Empty;
      var functionCall = function as FunctionCall;
      // Built-in names stay unquoted: Edm ones may be renamed by DisplayNames or rejected as
      // reserved, while other namespaces are written as named.
      if ((functionCall != null) && functionCall.IsBuiltIn())
      {
        if (functionCall.GetNamespace() == "Edm")
        {
          var displayName = this.GetDisplayName(function.GetName());
          if (!string.IsNullOrEmpty(displayName))
          {
            exprText = displayName;
          }
          else
          {
            // Reached only without a display name, so a display-name entry overrides a reserved
            // entry.
            if (this.IsReservedName(function.GetName()))
            {
              throw this.CreateUnsupportedError(functionCall);
            }

            exprText = function.GetName();
          }
        }
        else
        {
          exprText = function.GetName();
        }
      }
      else
      {
        // Everything else is quoted as an identifier rather than being written as the raw name.
        exprText = this.context.Quoter.QuoteIdentifier(function.GetName());
      }

      builder.AppendFragment(exprText);
    }

    protected NotSupportedException CreateUnsupportedError(FunctionCall function)
    {
      return new NotSupportedException(string.Format("The EDM function '{0}' is not supported.", function.GetQualifiedName()));
    }

    private bool HasNameMapping(FunctionDefinition2 function)
    {
      return this.NameMappings.ContainsKey(function.GetName());
    }

    /// <summary>
    /// Returns null for a missing entry, which the caller treats like an empty display name.
    /// </summary>
    private string GetDisplayName(string name)
    {
      string itemName;
      this.DisplayNames.TryGetValue(name, out itemName);
      return itemName;
    }

    private bool IsUnsupportedFunction(FunctionDefinition2 function)
    {
      return this.UnsupportedNames.Contains(function.GetName());
    }

    private bool IsReservedName(string name)
    {
      return this.ReservedNames.Contains(name);
    }

    private ISqlNode TryFunctionHandlers(FunctionDefinition2 function)
    {
      return this.InvokeHandler(function, this.FunctionHandlers);
    }

    private ISqlNode TryRenderHandlers(FunctionDefinition2 function)
    {
      return this.InvokeHandler(function, this.RenderHandlers);
    }

    /// <summary>
    /// Returns null when the name has no entry, so the caller moves on to its next step.
    /// </summary>
    private ISqlNode InvokeHandler(FunctionDefinition2 function, Dictionary<string, FunctionHandler> handlers)
    {
      FunctionHandler action = null;
      var key = function.GetName();
      if (handlers.TryGetValue(key, out action))
      {
        return action(this.context, function);
      }

      return null;
    }

    protected static void AppendExpression(DbExpression2 expression, IMetadataContext context, SqlFragmentList builder)
    {
      builder.AppendFragment(expression.Accept<ISqlNode>(context));
    }

    /// <summary>
    /// Helps splice a value into a quoted string literal. A constant is written as it is, with a
    /// quote added on each side whose open flag is set. Any other expression gets a quote and the
    /// concatenation operator before it unless leftOpen, and the operator and a quote after it
    /// unless rightOpen, giving ' &lt;concat&gt; x &lt;concat&gt; ' with both flags false.
    /// </summary>
    protected static void AppendValue(DbExpression2 expression, SqlFragmentList builder, IMetadataContext context, FunctionDefinition2 function, bool leftOpen = false, bool rightOpen = false)
    {
      if (expression.IsKind(ExpressionKind2.Constant))
      {
        if (leftOpen)
        {
          builder.AppendFragment("'");
        }

        AppendExpression(expression, context, builder);
        if (rightOpen)
        {
          builder.AppendFragment("'");
          return;
        }

        return;
      }

      if (!leftOpen)
      {
        builder.AppendFragment("'");
        builder.AppendFragment(ComponentRegistry.ContextSettings.GetConcat());
      }

      // Parentheses keep an InListExpression as one operand between the concatenation operators.
      var needBracket = expression is InListExpression;
      if (needBracket)
      {
        builder.AppendFragment("(");
      }

      AppendExpression(expression, context, builder);

      if (needBracket)
      {
        builder.AppendFragment(")");
      }

      if (!rightOpen)
      {
        builder.AppendFragment(ComponentRegistry.ContextSettings.GetConcat());
        builder.AppendFragment("'");
      }
    }

    /// <summary>
    /// A non-null string constant is changed in place and returned, so 'name' becomes '$.name';
    /// anything else is wrapped in a new Edm Concat of a $. constant, built with the given flags,
    /// and the expression.
    /// </summary>
    protected static DbExpression2 AddPathPrefix(DbExpression2 expression, int flags)
    {
      var constant = expression as ConstantExpression;
      if ((constant != null) && constant.Value != null)
      {
        var text = constant.Value as string;
        if (text != null)
        {
          constant.Value = "$." + text;
          return expression;
        }
      }

      var prefix = ExpressionFactory.CreateConstant("$.", PrimitiveKind.String, flags, typeof(string));

      var concat = FunctionCall.Create("Edm", "Concat", PrimitiveKind.String);
      concat.GetArguments().Add(prefix);
      concat.GetArguments().Add(expression);
      return concat;
    }

    /// <summary>
    /// BuildILike differs only in writing ILIKE instead of LIKE.
    /// </summary>
    protected static ISqlNode BuildLike(IMetadataContext context, FunctionDefinition2 function)
    {
      return BuildLikeWithOperator(context, function, " LIKE ");
    }

    protected static ISqlNode BuildILike(IMetadataContext context, FunctionDefinition2 function)
    {
      return BuildLikeWithOperator(context, function, " ILIKE ");
    }

    /// <summary>
    /// Needs at least two arguments: (x, p, e) gives x LIKE p ESCAPE e, while a Null third argument
    /// or no third argument gives x LIKE p.
    /// </summary>
    protected static ISqlNode BuildLikeWithOperator(IMetadataContext context, FunctionDefinition2 function, string likeOperator)
    {
      var builder = CreateBuilder(context);
      AppendExpression(function.GetArguments()[0], context, builder);
      builder.AppendFragment(likeOperator);
      AppendExpression(function.GetArguments()[1], context, builder);
      if (function.GetArguments().Count == 3)
      {
        var escape = function.GetArguments()[2];
        if (!escape.IsKind(ExpressionKind2.Null))
        {
          builder.AppendFragment(" ESCAPE ");
          AppendExpression(escape, context, builder);
        }
      }
      return builder;
    }

    /// <summary>
    /// An aggregate handler keyed by the function name wins when the subclass supplies a table;
    /// otherwise WriteMemberReference writes the name and BuildAggregate writes the call.
    /// </summary>
    internal ISqlNode TranslateAggregate(FunctionAggregate aggregate)
    {
      if (this.GetAggregateHandlers() != null)
      {
        AggregateHandler handler = null;

        var str = aggregate.Function.GetName();
        if (this.GetAggregateHandlers().TryGetValue(str, out handler))
        {
          return handler(this.context, aggregate);
        }
      }
      var name = new SqlFragmentList(this.context);
      this.WriteMemberReference(name, aggregate.Function);

      return BuildAggregate(this.context, aggregate, name);
    }

    /// <summary>
    /// A distinct aggregate named COUNT over x comes out as COUNT(DISTINCT x); several expressions
    /// are split by the configured separator.
    /// </summary>
    protected static ISqlNode BuildAggregate(IMetadataContext context, FunctionAggregate aggregate, object name)
    {
      var builder = new SqlFragmentList(context);
      builder.AppendFragment(name);
      builder.AppendFragment("(");

      if (aggregate.Distinct)
      {
        builder.AppendFragment("DISTINCT ");
      }

      var str = "";
      foreach (var item in aggregate.GetExpressions())
      {
        builder.AppendFragment(str);
        builder.AppendFragment(item.Accept<ISqlNode>(context));
        str = ComponentRegistry.ContextSettings.GetSeparator();
      }

      builder.AppendFragment(")");
      return builder;
    }

    /// <summary>
    /// Returns the call unchanged when it has no arguments, when any argument isn't a constant, or
    /// when it is a FunctionCall outside Edm. It also returns it unchanged when the first argument
    /// isn't a ColumnMapping or its kind has no case below.
    /// </summary>
    internal static DbExpression2 SimplifyFunction(FunctionDefinition2 function)
    {
      if (function.GetArguments().Any(x1 => !x1.IsKind(ExpressionKind2.Constant)))
      {
        return function;
      }

      if (function.GetArguments().Count == 0)
      {
        return function;
      }

      var functionCall = function as FunctionCall;
      if (functionCall != null && functionCall.GetNamespace() != "Edm")
      {
        return function;
      }

      // Numeric kinds reach SimplifyNumericFunction, which returns the function unchanged.
      var mapping = function.GetArguments()[0] as ColumnMapping;
      if (mapping != null)
      {
        switch (mapping.PrimitiveTypeKind)
        {
          case PrimitiveKind.String:
            return SimplifyStringFunction(function);

          case PrimitiveKind.DateTime:
          case PrimitiveKind.DateTimeOffset:
            return SimplifyDateFunction(function);

          case PrimitiveKind.Byte:
          case PrimitiveKind.Decimal:
          case PrimitiveKind.Double:
          case PrimitiveKind.Single:
          case PrimitiveKind.SByte:
          case PrimitiveKind.Int16:
          case PrimitiveKind.Int32:
          case PrimitiveKind.Int64:
            return SimplifyNumericFunction(function);
        }
      }

      return function;
    }

    /// <summary>
    /// A null string, an unlisted name or a Substring without exactly three arguments leaves the
    /// function unchanged.
    /// </summary>
    private static DbExpression2 SimplifyStringFunction(FunctionDefinition2 function)
    {
      var str = ((ConstantExpression)function.GetArguments()[0]).Value as string;
      if (str == null)
      {
        return function;
      }

      object result = null;
      switch (function.GetName())
      {
        case "Length":
          result = str.Length;
          break;

        // Start is 1-based and the length is clipped to the end: for "hello" with start 2 and
        // count 10, 1 + 10 exceeds 5, so the count becomes 4 and the result is "ello"; start 7
        // gives an empty string.
        case "Substring":
          if (function.GetArguments().Count == 3)
          {
            var start = (ConstantExpression)function.GetArguments()[1];
            var count = (ConstantExpression)function.GetArguments()[2];
            var index = Convert.ToInt32(start.Value);
            var length = Convert.ToInt32(count.Value);
            if (index > str.Length)
            {
              result = string.Empty;
            }
            else
            {
              if (((index - 1) + length) > str.Length)
              {
                length = str.Length - (index - 1);
              }

              result = str.Substring(index - 1, length);
            }
          }
          break;

        case "Trim":
          result = str.Trim();
          break;

        case "LTrim":
          // An empty char array makes TrimStart and TrimEnd remove white space, like Trim does on
          // one side.
          result = str.TrimStart(new char[0]);
          break;

        case "RTrim":
          result = str.TrimEnd(new char[0]);
          break;
      }

      if (result != null)
      {
        // The folded constant takes the value type and flags of the call, not of its argument.
        return new ConstantExpression(result, function.GetValueType(), function.GetFlags());
      }

      return function;
    }

    private static DbExpression2 SimplifyDateFunction(FunctionDefinition2 function)
    {
      var constant = (ConstantExpression)function.GetArguments()[0];
      // A value that isn't a boxed DateTime, such as a DateTimeOffset, is left unfolded.
      if (!(constant.Value is DateTime))
      {
        return function;
      }

      var date = (DateTime)constant.Value;
      object result = null;

      switch (function.GetName())
      {
        case "Year":
          result = date.Year;
          break;

        case "Month":
          result = date.Month;
          break;

        case "Day":
          result = date.Day;
          break;

        case "Hour":
          result = date.Hour;
          break;

        case "Minute":
          result = date.Minute;
          break;

        case "Second":
          result = date.Second;
          break;

        case "Millisecond":
          result = date.Millisecond;
          break;
      }

      if (result != null)
      {
        return new ConstantExpression(result, function.GetValueType(), function.GetFlags());
      }

      return function;
    }

    private static DbExpression2 SimplifyNumericFunction(FunctionDefinition2 function)
    {
      return function;
    }

    /// <summary>
    /// Folds a two-item Plus or Minus of constants sharing one kind among Int32, Int64, Int16 and
    /// Byte: Int32 items 7 and 3 under Minus give 4. Any other count, kind, mix of kinds or
    /// operator returns the expression unchanged.
    /// </summary>
    internal static DbExpression2 FoldArithmetic(InListExpression expression)
    {
      if (expression.Items().Count != 2)
      {
        return expression;
      }

      if (expression.Items().Any(x1 => !x1.IsKind(ExpressionKind2.Constant)))
      {
        return expression;
      }

      var args = expression.Items().OfType<ConstantExpression>();
      var types = args.Select(t => t.GetValueType()).Distinct();

      if (types.Count() != 1)
      {
        return expression;
      }

      var valueKind = types.First();
      if ((valueKind != PrimitiveKind.Int32) && (valueKind != PrimitiveKind.Int64) && (valueKind != PrimitiveKind.Int16) && (valueKind != PrimitiveKind.Byte))
      {
        return expression;
      }

      // The casts unbox, so each Value must hold exactly the CLR type for its kind, or an
      // InvalidCastException follows.
      var array = args.Select(t => t.Value).ToArray<object>();
      var left = array[0];
      var right = array[1];
      object result = null;
      var kind = expression.ExpressionKind;

      if (kind == ExpressionKind2.Plus)
      {
        switch (valueKind)
        {
          case PrimitiveKind.Int32:
            result = (int) left + (int) right;
            break;

          case PrimitiveKind.Int64:
            result = (long) left + (long) right;
            break;

          case PrimitiveKind.Int16:
            // C# widens Int16 and Byte operands to int, so the folded Value is an int while the
            // constant keeps the expression's value type.
            result = (short) left + (short) right;
            break;

          case PrimitiveKind.Byte:
            result = (byte) left + (byte) right;
            break;

          default:
            throw new System.InvalidOperationException();
        }
      }
      else
      {
        if (kind != ExpressionKind2.Minus)
        {
          return expression;
        }
        switch (valueKind)
        {
          case PrimitiveKind.Int32:
            result = (int) left - (int) right;
            break;

          case PrimitiveKind.Int64:
            result = (long) left - (long) right;
            break;

          case PrimitiveKind.Int16:
            result = (short) left - (short) right;
            break;

          case PrimitiveKind.Byte:
            result = (byte) left - (byte) right;
            break;

          default:
            throw new System.InvalidOperationException();
        }
      }
      return (result == null) ? expression : new ConstantExpression(result, expression.GetValueType(), expression.GetFlags());
    }

    /// <summary>
    /// Throws InvalidOperationException naming the Edm function when ToSql gives null or when
    /// IsUnsupported is false for the mapping's type kind; otherwise returns the mapping.
    /// </summary>
    protected static ColumnMapping RequireNumericType(DbExpression2 argument, string functionName)
    {
      var type = argument.ToSql();
      if ((type == null) || !PrimitiveTypeKindExtensions.IsUnsupported(type.PrimitiveTypeKind))
      {
        throw new InvalidOperationException(string.Format("Unexpected argument type usage in Edm function '{0}'.", functionName));
      }

      return type;
    }

    /// <summary>
    /// Null by default, which TranslateAggregate checks before any lookup.
    /// </summary>
    protected virtual Dictionary<string, AggregateHandler> GetAggregateHandlers()
    {
      return null;
    }

    /// <summary>
    /// Returning null hands the call back to the later steps of TranslateFunction.
    /// </summary>
    protected delegate ISqlNode FunctionHandler(IMetadataContext context, FunctionDefinition2 function);

    protected delegate ISqlNode AggregateHandler(IMetadataContext context, FunctionAggregate aggregate);
  }

}
