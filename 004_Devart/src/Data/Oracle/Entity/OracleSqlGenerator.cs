/*
 * Translates query command trees into Oracle SQL by overriding the visitor hooks and factory
 * methods of the shared SqlGenerator base. Paging follows the Provider.SupportsWindowFunctions
 * flag. When it is true, take and skip are stored as an OffsetFetchClause on the select. When it
 * is false, they become ROWNUM conditions or row_number() subqueries, and APPLY joins are refused.
 * Value casts go through AppendValue and CastStringExpressionToType, which pick CAST or a TO_*
 * function from the primitive kind, the Oracle-specific database type and the server type.
 * WriteSkip pushes onto SelectStack and enters a Symbols scope, and exits and pops them in pairs,
 * so symbol lookups for sort keys resolve against the select being built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Devart.Common.Entity;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Entity;

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// Translates command trees to Oracle SQL queries.
  /// </summary>
  internal class OracleSqlGenerator : SqlGenerator
  {
    /// <summary>
    /// Shared generator handed out by Instance; it stays null until the first read of Instance.
    /// </summary>
    private static OracleSqlGenerator instance;

    /// <summary>
    /// The context goes to the base; Provider later reads the base storage back as a CommandContext
    /// to get server version flags and length limits.
    /// </summary>
    public OracleSqlGenerator(CommandContext context)
      : base(context)
    {
    }

    internal static OracleSqlGenerator Instance
    {
      get
      {
        // Built on first access from the "Oracle" service of OracleEntityProviderServices, then
        // reused on every later call.
        if (instance == null)
          instance = new OracleSqlGenerator(OracleEntityProviderServices.Instance.GetService("Oracle"));
        return instance;
      }
    }

    protected override SqlSelect BuildSelect(QueryCommandTree commandTree, out List<TypedExpression> parameters)
    {
      SqlSelect builder = base.BuildSelect(commandTree, out parameters);

      QueryPlan plan = (QueryPlan)commandTree;
      if (!string.IsNullOrEmpty(plan.GetHintText()))
        builder.Select.PrependFragment("/*+ " + plan.GetHintText() + " */");

      return builder;
    }

    /// <summary>
    /// Writes the function's arguments as a parenthesized list separated by the provider's list
    /// separator. Two arguments a and b with a comma separator give "(a,b)". The argument count
    /// must equal n32ArgCount, or NotSupportedException is thrown before anything is written.
    /// </summary>
    private void VisitCallBinary(SqlGenerator generator, FunctionExpression oFunc, SqlBuilder oSqlBuilder, int n32ArgCount)
    {
      if (n32ArgCount != oFunc.Arguments.Count)
        throw new NotSupportedException(String.Format("Unsupported argument count for function '{0}'.", oFunc.Name));

      oSqlBuilder.AppendFragment("(");

      oSqlBuilder.AppendFragment(oFunc.Arguments[0].Accept<SqlFragment>(generator));

      for (int i = 1; i < oFunc.Arguments.Count; i++)
      {
        oSqlBuilder.AppendFragment(ProviderSettings.Current.ListSeparator);
        oSqlBuilder.AppendFragment(oFunc.Arguments[i].Accept<SqlFragment>(generator));
      }

      oSqlBuilder.AppendFragment(")");
    }

    /// <summary>
    /// Translates a parameter reference to a bind variable
    /// </summary>
    public override SqlFragment Visit(ParameterReferenceExpression expression)
    {
      // A bind variable is written as ':' plus the name. Names longer than 30 characters are cut
      // to their first 30, and that branch skips the quoting, so only names of 30 or fewer
      // characters get double quotes when IsQuoted is set. This limit is fixed at 30 and does not
      // follow MaxIdentifierLength.
      SqlBuilder builder = CreateBuilder();
      
      string parameterName = expression.ParameterName;
      if (parameterName.Length > 30)
        parameterName = parameterName.Substring(0, 30);
      else if (expression.IsQuoted)
        parameterName = "\"" + parameterName + "\"";

      builder.AppendFragment(":" + parameterName);
      return builder;
    }

    /// <summary>
    /// Adds the table source to the FROM clause of the statement and optionally
    /// registers it in the current symbol scope
    /// </summary>
    protected override void RegisterSymbol(SqlSelect fragment, string tableAlias, SymbolRef prop, bool isTopLevel)
    {
      // The extent is added to FROM unless it is already the first extent, so the first source is
      // not written twice. Its SymbolNames counter is set back to 0. Only top-level calls also
      // bind the alias in Symbols; the wrap-subquery callers below pass false.
      if (fragment.FromExtents.Count == 0 || (object)prop != fragment.FromExtents[0])
      {
        fragment.FromExtents.Add(prop);

        fragment.From.AppendFragment(" ");
        fragment.From.AppendFragment(prop);

        this.SymbolNames[prop.Name] = 0;
      }

      if (isTopLevel)
        this.Symbols.Add(tableAlias, prop);
    }

    /// <summary>
    /// Translates a collection expression to a UNION ALL of single-row
    /// SELECT ... FROM DUAL queries
    /// </summary>
    protected override SqlFragment TranslateCollection(NewInstanceExpression expression)
    {
      // A collection with one Element argument is emitted as the operand's own select rather than
      // as a UNION. It is wrapped in an "element" subquery only when it cannot be flattened for an
      // Element expression.
      if (expression.GetArguments().Count == 1 && expression.GetArguments()[0].Expression.ExpressionKind == DbExpressionKind.Element)
      {
        ElementExpression element = (expression.GetArguments()[0].Expression as ElementExpression);
        SqlSelect builder = ToSelect(element.GetOperand());
        if (!CanFlattenInto(builder, DbExpressionKind.Element))
        {
          SymbolRef prop;
          builder = WrapSubquery(builder, "element", element.GetOperand(), out prop);
          RegisterSymbol(builder, "element", prop, false);
        }
        return builder;
      }

      SqlBuilder result = CreateBuilder();

      // Checked only after the single-element case, so an empty argument list reaches this throw
      // rather than being indexed above.
      if (expression.GetArguments().Count == 0)
        throw new NotSupportedException("Unexpected empty collection.");

      string def = "";
      // def is empty for the first argument and " UNION ALL " afterwards, so the separator appears
      // only between rows. Only TypedValueExpression arguments get the " AS X" column alias.
      foreach (VariableReference binding in expression.GetArguments())
      {
        result.AppendFragment(def);

        result.AppendFragment(" SELECT ");
        result.AppendFragment(binding.Expression.Accept<SqlFragment>(this));
        if (binding.Expression is TypedValueExpression)
          result.AppendFragment(" AS X");
        def = " UNION ALL ";
      }

      result.AppendFragment(" FROM DUAL");

      return result;
    }

    public override SqlFragment Visit(BinaryExpression2 expression)
    {
      String str_cross_apply_name;
      // Only OuterApply and CrossApply kinds are valid here; any other kind throws
      // InvalidOperationException.
      if (expression.ExpressionKind == DbExpressionKind.OuterApply)
        str_cross_apply_name = "OUTER APPLY";
      else if (expression.ExpressionKind == DbExpressionKind.CrossApply)
        str_cross_apply_name = "CROSS APPLY";
      else
        throw new System.InvalidOperationException();

      // APPLY is tied to the same SupportsWindowFunctions flag that enables OFFSET/FETCH paging,
      // and is refused when it is false.
      if (!Provider.SupportsWindowFunctions)
        throw new NotSupportedException(str_cross_apply_name + " is not supported by Oracle Database 11g and lower. Oracle 12c or higher is required to run this LINQ statement correctly. If you need to run this statement with Oracle Database 11g or lower, rewrite it so that it can be converted to SQL, supported by the version of Oracle you use.");

      // Both sides go through JoinExpressions with the CrossJoin kind, but the APPLY keyword is
      // written as the join text.
      List<VariableReference> args = new List<VariableReference> { expression.Left(), expression.Right() };
      return JoinExpressions(args, DbExpressionKind.CrossJoin, str_cross_apply_name, null);
    }

    /// <summary>
    /// Translates an arithmetic expression, writing the modulo operation
    /// as the MOD function
    /// </summary>
    public override SqlFragment Visit(ArithmeticExpression expression)
    {
      DbExpressionKind expressionKind = expression.ExpressionKind;
      // Oracle has no '%' operator, so modulo is written as a function call; a % b with a comma
      // separator becomes "MOD(a,b)". Every other arithmetic kind is left to the base.
      if (expressionKind == DbExpressionKind.Modulo)
      {
        SqlBuilder builder = CreateBuilder();
        builder.AppendFragment("MOD(");
        builder.AppendFragment(expression.Arguments[0].Accept<SqlFragment>(this));
        builder.AppendFragment(ProviderSettings.Current.ListSeparator);
        builder.AppendFragment(expression.Arguments[1].Accept<SqlFragment>(this));
        builder.AppendFragment(")");
        return builder;
      }

      return base.Visit(expression);
    }

    /// <summary>
    /// Passes straight through to the base infix builder.
    /// </summary>
    protected override SqlBuilder BuildInfix(string applyTypeString, ExpressionNode left, ExpressionNode right)
    {
      return base.BuildInfix(applyTypeString, left, right);
    }

    /// <summary>
    /// Translates a limit expression either to a FETCH clause or
    /// to a ROWNUM condition
    /// </summary>
    public override SqlFragment Visit(LimitExpression expression)
    {
      // The argument is turned into a select statement first; the cast expects the Oracle
      // statement type that CreateSelect produces.
      OracleSelectStatement result = (OracleSelectStatement)ToSelectStatement(expression.Argument(), false);

      if (Provider.SupportsWindowFunctions)
      {
        OffsetFetchClause orderByFragment;
        // With window support, a select that cannot absorb a limit is wrapped as a "top" subquery.
        // The Fetch is then set while an existing Offset from a preceding skip is kept; skip 10
        // then take 5 gives Offset 10, Fetch 5. IsPercent is copied onto the clause.
        if (!CanFlattenInto(result, expression.ExpressionKind))
        {
          SymbolRef prop;
          result = (OracleSelectStatement)WrapSubquery(result, "top", expression.Argument(), out prop);
          RegisterSymbol(result, "top", prop, false);
        }

        if (result.Paging == null)
          orderByFragment = new OffsetFetchClause(null, ToFragment(expression.Count()));
        else
          orderByFragment = new OffsetFetchClause(result.Paging.Offset, ToFragment(expression.Count()));
        orderByFragment.IsPercent = expression.IsPercent();
        result.Paging = orderByFragment;

        return result;
      }

      // ROWNUM is assigned before ORDER BY and DISTINCT take effect. A select with either is
      // therefore wrapped as a "top" subquery first, so the row limit counts ordered or distinct
      // rows.
      if (!result.OrderBy.IsEmpty || result.IsDistinct)
      {
        SymbolRef prop;
        OracleSelectStatement newResult = (OracleSelectStatement)WrapSubquery(result, "top", expression.Argument(), out prop);
        RegisterSymbol(newResult, "top", prop, false);
        result = newResult;
      }

      // The existing condition is parenthesized before the AND. "a=1 OR b=2" becomes "(a=1 OR b=2)
      // AND ROWNUM<=5" instead of letting the OR bind with the ROWNUM test.
      if (!result.Where.IsEmpty)
      {
        result.Where.PrependFragment("(");
        result.Where.AppendFragment(") AND");
      }

      result.Where.AppendFragment(" ROWNUM");
      result.Where.AppendFragment(ProviderSettings.Current.LessOrEqual);
      // The count is parenthesized only when NeedsWrapping reports that its expression needs it.
      bool appendBrackets = NeedsWrapping(expression.Count());
      if (appendBrackets)
        result.Where.AppendFragment("(");
      result.Where.AppendFragment(ToFragment(expression.Count()));
      if (appendBrackets)
        result.Where.AppendFragment(") ");

      return result;
    }

    /// <summary>
    /// Translates a skip expression either to an OFFSET clause or
    /// to a row number filter over a subquery
    /// </summary>
    public override SqlFragment Visit(SkipExpression expression)
    {
      // A bare skip has no upper bound, so WriteSkip gets a null end size.
      return WriteSkip(expression, null);
    }

    /// <summary>
    /// Builds a skip over the source. When endSizeExpr is set, the same call also bounds the rows
    /// from above. With window support it only sets the OFFSET part of paging. Without it, the
    /// source gets a row number column and is wrapped in an outer select that filters on that
    /// column.
    /// </summary>
    private SqlFragment WriteSkip(SkipExpression expression, ExpressionNode endSizeExpr)
    {
      SymbolRef source;
      // AddProjection returns the select for the source and sets source to the symbol that names
      // it.
      OracleSelectStatement left = (OracleSelectStatement)AddProjection(expression.Source().Expression, expression.Source().VariableName, expression.Source().Expression, out source);

      if (!CanFlattenInto(left, expression.ExpressionKind))
        left = (OracleSelectStatement)WrapSubquery(left, expression.Source().VariableName, expression.Source().Expression, out source);

      List<SymbolRef> symbols;
      SymbolRef cast;
      SqlSelect appendix;
      SymbolRef appendixCast;

      if (Provider.SupportsWindowFunctions)
      {
        OffsetFetchClause paging;
        // A Fetch already on the select is kept, and only the Offset is replaced by the skip
        // count.
        if (left.Paging == null)
          paging = new OffsetFetchClause(ToFragment(expression.Count()), null);
        else
          paging = new OffsetFetchClause(ToFragment(expression.Count()), left.Paging.Fetch);
        left.Paging = paging;

        // Sort keys are resolved inside a temporary scope where the source variable is bound to
        // this select. The push/enter and exit/pop pairs must stay balanced.
        if (expression.SortClauses().Count > 0)
        {
          this.SelectStack.Push(left);
          this.Symbols.EnterScope();
          AddSymbol(left, expression.Source().VariableName, source);
          AppendSortKeys(left.OrderBy, expression.SortClauses());
          this.Symbols.ExitScope();
          this.SelectStack.Pop();
        }
        return left;
      }

      this.SelectStack.Push(left);
      this.Symbols.EnterScope();
      AddSymbol(left, expression.Source().VariableName, source);

      // The column symbols are captured before the row number column is appended; they become the
      // column list of the nested join symbol below.
      symbols = GetSymbols(left);

      left.Select.AppendFragment(ProviderSettings.Current.ListSeparator);
      left.Select.AppendSeparator();

      // With no sort clauses, ROWNUM numbers the rows. With sort clauses, row_number() OVER (ORDER
      // BY keys) numbers them in the requested order. The inner ORDER BY is added only for a plain
      // skip, while the outer select always gets the same sort keys.
      if (expression.SortClauses().Count == 0)
      {
        left.Select.AppendFragment("ROWNUM");
      }
      else
      {
        left.Select.AppendFragment("row_number()");

        left.Select.AppendFragment(" OVER (ORDER BY ");

        base.AppendSortKeys(left.Select, expression.SortClauses(), true);

        if (endSizeExpr == null)
          AppendSortKeys(left.OrderBy, expression.SortClauses());

        left.Select.AppendFragment(")");
      }

      left.Select.AppendFragment(" AS ");

      // The row number column is named row_number and is referenced as <source>.row_number in the
      // outer WHERE.
      cast = new SymbolRef("row_number", null);
      left.Select.AppendFragment(cast);

      this.Symbols.ExitScope();
      this.SelectStack.Pop();

      appendix = CreateSelect();
      appendix.From.AppendFragment("(");
      appendix.From.AppendSeparator();
      appendix.From.AppendFragment(left);
      appendix.From.AppendSeparator();
      appendix.From.AppendFragment(")");

      appendixCast = null;
      // A single join extent is re-exposed as a nested JoinSymbol carrying the inner extent lists
      // and the captured columns, so column references through the join still resolve from the
      // outer select. Any other shape gets a plain symbol under the source variable name.
      if (left.FromExtents.Count == 1)
      {
        JoinSymbol prop = left.FromExtents[0] as JoinSymbol;
        if (prop != null)
        {
          JoinSymbol propr = new JoinSymbol(expression.Source().VariableName, expression.Source().Expression, prop.ExtentList);
          propr.IsNestedJoin = true;
          propr.ColumnList = symbols;
          propr.FlattenedExtentList = prop.FlattenedExtentList;

          appendixCast = propr;
        }
      }

      if (appendixCast == null)
        appendixCast = new SymbolRef(expression.Source().VariableName, expression.Source().Expression);

      this.SelectStack.Push(appendix);
      this.Symbols.EnterScope();

      AddSymbol(appendix, expression.Source().VariableName, appendixCast);

      // Rows at or before the skip count are dropped; skip 10 keeps row numbers 11 and up.
      appendix.Where.AppendFragment(appendixCast);
      appendix.Where.AppendFragment(".");
      appendix.Where.AppendFragment(cast);
      appendix.Where.AppendFragment(ProviderSettings.Current.GreaterThan);
      appendix.Where.AppendFragment(ToFragment(expression.Count()));

      // With an end size the upper bound is count plus end size, so skip 10 with take 5 keeps row
      // numbers 11 through 15. The end size is parenthesized when NeedsWrapping asks for it.
      if (endSizeExpr != null)
      {
        appendix.Where.AppendFragment(" AND ");
        appendix.Where.AppendFragment(appendixCast);
        appendix.Where.AppendFragment(".");
        appendix.Where.AppendFragment(cast);
        appendix.Where.AppendFragment(ProviderSettings.Current.LessOrEqual);

        appendix.Where.AppendFragment("(");
        appendix.Where.AppendFragment(ToFragment(expression.Count()));
        appendix.Where.AppendFragment(ProviderSettings.Current.Plus);
        bool endSizeExprBrackets = NeedsWrapping(endSizeExpr);
        if (endSizeExprBrackets)
          appendix.Where.AppendFragment("(");
        appendix.Where.AppendFragment(ToFragment(endSizeExpr));
        if (endSizeExprBrackets)
          appendix.Where.AppendFragment(")");
        appendix.Where.AppendFragment(")");
      }

      AppendSortKeys(appendix.OrderBy, expression.SortClauses());

      this.Symbols.ExitScope();
      this.SelectStack.Pop();

      return appendix;
    }

    /// <summary>
    /// Translates a combined skip and take expression
    /// </summary>
    public override SqlFragment Visit(SkipTakeExpression expression)
    {
      // The take count goes into WriteSkip as the end size. Without window support, the returned
      // select already holds both bounds in its WHERE and is returned unchanged.
      OracleSelectStatement result = (OracleSelectStatement)WriteSkip(expression.Source(), expression.Paging().Count());

      if (Provider.SupportsWindowFunctions)
      {
        OffsetFetchClause paging;
        // With window support, WriteSkip set only the Offset. Here the Fetch becomes the take
        // count and the Offset is kept, so skip 10 with take 5 gives OFFSET 10 and FETCH 5, with
        // IsPercent copied from the paging expression.
        if (result.Paging == null)
          paging = new OffsetFetchClause(null, ToFragment(expression.Paging().Count()));
        else
          paging = new OffsetFetchClause(result.Paging.Offset, ToFragment(expression.Paging().Count()));
        paging.IsPercent = expression.Paging().IsPercent();
        result.Paging = paging;
        return result;
      }

      return result;
    }

    /// <summary>
    /// Translates a set difference to the MINUS operator
    /// </summary>
    public override SqlFragment Visit(ExceptExpression expression)
    {
      // Oracle writes set difference as MINUS, which is passed to the shared set-operation
      // builder.
      return BuildOperation(expression.GetLeft(), expression.GetRight(), "MINUS");
    }

    /// <summary>
    /// Translates null literal
    /// </summary>
    public override SqlFragment Visit(NullExpression expression)
    {
      SqlBuilder builder = CreateBuilder();
      // A string null of database type Xml is written as a bare NULL with no CAST around it. Every
      // other null is cast to its target type.
      if (expression.GetTypeKind() == PrimitiveTypeKind.String && expression.GetSize() == (int)OracleEntityDbType.Xml)
        builder.AppendFragment("NULL");
      else
        AppendValue(builder, "NULL", expression);
      return builder;
    }

    /// <summary>
    /// Writes a space and then the type template, with the value fragment inserted at each "{0}".
    /// Template "F({0})" yields " F(" value ")". A template without "{0}" is written as is, and the
    /// value is left out.
    /// </summary>
    private void CastValueExpressionToType(SqlBuilder builder, object oValueExpression, string targetTypeName)
    {
      builder.AppendFragment(" ");
      int pos = targetTypeName.IndexOf("{0}");
      if (pos < 0)
      {
        builder.AppendFragment(targetTypeName);
        return;
      }
      int oldPos = 0;
      while (pos >= 0)
      {
        string sub = targetTypeName.Substring(oldPos, pos - oldPos);
        if (sub.Length > 0)
          builder.AppendFragment(sub);
        builder.AppendFragment(oValueExpression);
        oldPos = pos + "{0}".Length;
        pos = targetTypeName.IndexOf("{0}", oldPos);
      }
      string lastString = targetTypeName.Substring(oldPos, targetTypeName.Length - oldPos);
      if (lastString.Length > 0)
        builder.AppendFragment(lastString);
    }

    /// <summary>
    /// Translates cast expression
    /// </summary>
    public override SqlFragment Visit(CastExpression2 expression)
    {
      SqlBuilder builder = CreateBuilder();
      // Explicit string casts go straight to the string cast helper. All other casts go through
      // AppendValue, which picks the form from the primitive kind.
      if (expression.GetIsExplicit() && expression.GetTypeKind() == PrimitiveTypeKind.String)
        CastStringExpressionToType(builder, expression.GetOperand().Accept<SqlFragment>(this), expression);
      else
        AppendValue(builder, expression.GetOperand().Accept<SqlFragment>(this), expression);
      return builder;
    }

    protected override void WriteTypeSpecifier(SqlBuilder builder, LikeExpression expression)
    {
      TypedExpression escape = expression.Escape() as TypedExpression;
      if (escape != null)
      {
        // The new type is set on the escape expression object, so it keeps the VarChar type after
        // this method returns.
        OracleEntityDbType oracleType = (OracleEntityDbType)escape.DatabaseSpecificType;
        // An escape typed as national character, or left with no type set (Default), is switched
        // to database type VarChar before the base writes the type specifier.
        if (oracleType == OracleEntityDbType.NVarChar || oracleType == OracleEntityDbType.NChar || oracleType == OracleEntityDbType.NClob || oracleType == OracleEntityDbType.Default)
          escape.DatabaseSpecificType = (int)OracleEntityDbType.VarChar;
      }
      base.WriteTypeSpecifier(builder, expression);
    }

    protected override bool CanFlattenInto(SqlSelect select, DbExpressionKind expressionKind)
    {
      // Besides the base rules, with window support a filter cannot be merged into a select that
      // already has an Offset or Fetch. In SQL, WHERE runs before OFFSET/FETCH, so merging would
      // filter before paging instead of after.
      bool result = base.CanFlattenInto(select, expressionKind);
      if (result && expressionKind == DbExpressionKind.Filter && Provider.SupportsWindowFunctions)
      {
        OracleSelectStatement oracleSelect = (OracleSelectStatement)select;
        return oracleSelect.Paging == null || (oracleSelect.Paging.Fetch == null && oracleSelect.Paging.Offset == null);
      }
      return result;
    }

    protected override bool RequiresParentheses
    {
      get { return true; }
    }

    protected override SqlSelect CreateSelect()
    {
      // The OracleSelectStatement casts in the paging methods expect selects of this type, because
      // only it carries the Paging clause.
      return new OracleSelectStatement(this);
    }

    /// <summary>
    /// Write values to CAST
    /// </summary>
    protected override void AppendValue(SqlBuilder builder, object CastExpression, TypedExpression targetType)
    {
      // Most branches only choose the " AS <type>)" tail, and the CAST( prefix and value are
      // written at the end. String kinds are handed to CastStringExpressionToType, and the TO_BLOB
      // and TO_NUMBER branches write their own text and return early.
      OracleEntityDbType oracleDbType = (OracleEntityDbType)targetType.DatabaseSpecificType;
      string targetTypeName = null;
      switch (targetType.PrimitiveTypeKind)
      {
        case PrimitiveTypeKind.Binary:
          {
            // This is a reference comparison with the "NULL" literal. It matches the interned
            // literal passed by Visit(NullExpression), but not a separately built string with the
            // same text.
            bool isNull = CastExpression is string && (CastExpression == (object)"NULL");
            // Only a NULL value with database type Raw becomes CAST(NULL AS RAW(1)); every other
            // binary value is written as TO_BLOB(value).
            if (oracleDbType == OracleEntityDbType.Raw && isNull)
              targetTypeName = " AS RAW(1))";
            else
            {
              builder.AppendFragment("TO_BLOB(");
              AppendRaw(builder, CastExpression);
              builder.AppendFragment(")");
              return;
            }
            break;
          }
        case PrimitiveTypeKind.String:
          CastStringExpressionToType(builder, CastExpression, targetType);
          return;
        case PrimitiveTypeKind.Time:
          targetTypeName = " AS INTERVAL DAY TO SECOND)";
          break;
        case PrimitiveTypeKind.DateTime:
          targetTypeName = " AS TIMESTAMP(9))";
          break;
        case PrimitiveTypeKind.DateTimeOffset:
          targetTypeName = " AS TIMESTAMP WITH TIME ZONE)";
          break;
        case PrimitiveTypeKind.Boolean:
        case PrimitiveTypeKind.Byte:
        case PrimitiveTypeKind.Decimal:
        case PrimitiveTypeKind.Double:
        case PrimitiveTypeKind.Single:
        case PrimitiveTypeKind.SByte:
        case PrimitiveTypeKind.Int16:
        case PrimitiveTypeKind.Int32:
        case PrimitiveTypeKind.Int64:
          // On an Oracle8I server, numeric values use TO_NUMBER(value); on an Oracle server they
          // use CAST(value AS NUMBER). Any other server type throws.
          if (Provider.VersionTypesEnum == OracleServerType.Oracle8I)
          {
            builder.AppendFragment("TO_NUMBER(");
            AppendRaw(builder, CastExpression);
            builder.AppendFragment(")");
            return;
          }
          else if (Provider.VersionTypesEnum == OracleServerType.Oracle)
            targetTypeName = " AS NUMBER)";
          else
            throw OracleErrorFactory.NotSupported(Provider.VersionTypesEnum);
          break;
        case PrimitiveTypeKind.Guid:
          targetTypeName = " AS RAW(16))";
          break;
        case PrimitiveTypeKind.Geometry:
        case PrimitiveTypeKind.Geography:
          targetTypeName = " AS SDO_GEOMETRY)";
          break;
        default:
          // Primitive kinds not listed above, such as any kind without a case here, throw
          // NotSupportedException.
          throw new NotSupportedException(String.Format("Casting to '{0}' is not supported.", targetType.PrimitiveTypeKind));
      }
      builder.AppendFragment("CAST(");
      AppendRaw(builder, CastExpression);
      builder.AppendFragment(targetTypeName);
    }

    /// <summary>
    /// Adds required operations to SQL to perform explicit conversion to string type.
    /// </summary>
    private void CastStringExpressionToType(SqlBuilder builder, object CastExpression, TypedExpression targetType)
    {
      // A database type of 0 is rejected before the switch. The length limits written below are
      // formatted with the invariant culture, so the digits never take a locale-specific form.
      OracleEntityDbType oracleType = (OracleEntityDbType)targetType.DatabaseSpecificType;
      if ((int)oracleType == 0)
        throw new System.InvalidOperationException("String cast processing failed: Non-empty OracleEntityDbType waiting, but default found.");
      switch (oracleType)
      {
        // Char and VarChar use TO_CHAR on Oracle8I and CAST(value AS VARCHAR2(n)) on Oracle. Char
        // takes n from MaxVarcharLength and VarChar from MaxStringLength; if MaxStringLength were
        // 4000, a VarChar cast of x would read "CAST(x AS VARCHAR2(4000))".
        case OracleEntityDbType.Char:
          if (Provider.VersionTypesEnum == OracleServerType.Oracle8I)
          {
            builder.AppendFragment("TO_CHAR(");
            AppendRaw(builder, CastExpression);
            builder.AppendFragment(")");
            return;
          }
          else if (Provider.VersionTypesEnum == OracleServerType.Oracle)
          {
            builder.AppendFragment("CAST(");
            AppendRaw(builder, CastExpression);
            builder.AppendFragment(" AS VARCHAR2(");
            builder.AppendFragment(Provider.MaxVarcharLength.ToString(CultureInfo.InvariantCulture));
            builder.AppendFragment("))");
            return;
          }
          else
            throw OracleErrorFactory.NotSupported(Provider.VersionTypesEnum);
        case OracleEntityDbType.VarChar:
          if (Provider.VersionTypesEnum == OracleServerType.Oracle8I)
          {
            builder.AppendFragment("TO_CHAR(");
            AppendRaw(builder, CastExpression);
            builder.AppendFragment(")");
            return;
          }
          else if (Provider.VersionTypesEnum == OracleServerType.Oracle)
          {
            builder.AppendFragment("CAST(");
            AppendRaw(builder, CastExpression);
            builder.AppendFragment(" AS VARCHAR2(");
            builder.AppendFragment(Provider.MaxStringLength.ToString(CultureInfo.InvariantCulture));
            builder.AppendFragment("))");
            return;
          }
          else
            throw OracleErrorFactory.NotSupported(Provider.VersionTypesEnum);
        // NChar and NVarChar follow the same pattern with TO_NCHAR and NVARCHAR2. NChar takes its
        // length from MaxNVarcharLength and NVarChar from MaxNCharLength.
        case OracleEntityDbType.NChar:
          if (Provider.VersionTypesEnum == OracleServerType.Oracle8I)
          {
            builder.AppendFragment("TO_NCHAR(");
            AppendRaw(builder, CastExpression);
            builder.AppendFragment(")");
            return;
          }
          else if (Provider.VersionTypesEnum == OracleServerType.Oracle)
          {
            builder.AppendFragment("CAST(");
            AppendRaw(builder, CastExpression);
            builder.AppendFragment(" AS NVARCHAR2(");
            builder.AppendFragment(Provider.MaxNVarcharLength.ToString(CultureInfo.InvariantCulture));
            builder.AppendFragment("))");
            return;
          }
          else
            throw OracleErrorFactory.NotSupported(Provider.VersionTypesEnum);
        case OracleEntityDbType.NVarChar:
          if (Provider.VersionTypesEnum == OracleServerType.Oracle8I)
          {
            builder.AppendFragment("TO_NCHAR(");
            AppendRaw(builder, CastExpression);
            builder.AppendFragment(")");
            return;
          }
          else if (Provider.VersionTypesEnum == OracleServerType.Oracle)
          {
            builder.AppendFragment("CAST(");
            AppendRaw(builder, CastExpression);
            builder.AppendFragment(" AS NVARCHAR2(");
            builder.AppendFragment(Provider.MaxNCharLength.ToString(CultureInfo.InvariantCulture));
            builder.AppendFragment("))");
            return;
          }
          else
            throw OracleErrorFactory.NotSupported(Provider.VersionTypesEnum);
        // The large-object, Long and Xml forms are written the same way for every server type.
        case OracleEntityDbType.Clob:
          builder.AppendFragment("TO_CLOB(");
          AppendRaw(builder, CastExpression);
          builder.AppendFragment(")");
          break;
        case OracleEntityDbType.NClob:
          builder.AppendFragment("TO_NCLOB(");
          AppendRaw(builder, CastExpression);
          builder.AppendFragment(")");
          break;
        case OracleEntityDbType.Long:
          builder.AppendFragment("TO_CHAR(");
          AppendRaw(builder, CastExpression);
          builder.AppendFragment(")");
          break;
        case OracleEntityDbType.Xml:
          builder.AppendFragment("XMLTYPE(");
          AppendRaw(builder, CastExpression);
          builder.AppendFragment(")");
          break;
        // A RawGuidAsString target is written as the bare value, with no conversion around it.
        case OracleEntityDbType.RawGuidAsString:
          AppendRaw(builder, CastExpression);
          break;
        default:
          throw new System.InvalidOperationException(string.Format("Unexpected OracleEntityDbType '{0}'.", oracleType));
      }
    }

    /// <summary>
    /// Passes straight through to the base wrapping rule, which the limit and skip code uses for
    /// count expressions.
    /// </summary>
    protected override bool NeedsWrapping(ExpressionNode form)
    {
      return base.NeedsWrapping(form);
    }

    protected override LiteralFormatter CreateManifest()
    {
      // The Oracle literal and identifier formatters are used as shared instances.
      return OracleLiteralFormatter.Instance;
    }

    protected override IdentifierFormatter CreateTypeHelper()
    {
      return OracleIdentifierFormatter.Instance;
    }

    protected override EdmFunctionTranslator CreateFunctionConverter()
    {
      // A new function translator is created for each call and bound to this generator.
      return new OracleSpatialFunctionTranslator(this);
    }

    protected CommandContext Provider
    {
      // The base storage is read as a CommandContext, which supplies the version flags and length
      // limits used across this class.
      get { return (CommandContext)GetStorage(); }
    }

    public override int MaxIdentifierLength
    {
      get
      {
        // Returns 30 when the server lacks long identifier support and 128 otherwise.
        if (!Provider.SupportsLongIdentifiers)
          return 30;
        return 128;
      }
    }
  }
}
