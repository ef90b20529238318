/*
 * Turns an expression tree into SQL text by visiting its nodes and appending to a StringBuilder
 * that the caller supplies and owns. SqlGeneratorBase writes the common forms: comparisons, AND
 * and OR with parentheses only where needed, LIKE with ESCAPE, IN lists, concatenation, function
 * calls and quoted columns. Constants become either literals or builder parameters, and
 * RegisterParameter can link a comparison's property name to the parameter just created.
 * OracleSqlGenerator2 supplies the Oracle formatters and parameter builder, and adjusts some nodes
 * in place before the base writes them.
 */
namespace Devart.Data.Oracle.Entity
{
  using System;
  using System.Collections.Generic;
  using System.Text;

  using Devart.Data.Oracle;
  using Devart.Common.Entity;

  internal class OracleSqlGenerator2 : SqlGeneratorBase
  {
    /// <summary>
    /// The base constructor calls the three factory overrides before this body runs, so they must
    /// not rely on fields of this class; here they only return shared instances or a new builder.
    /// </summary>
    internal OracleSqlGenerator2(StringBuilder target, SqlContextBase compatibility, bool parametrize, OracleServerVersionBase providerManifest)
      : base(target, compatibility, parametrize, providerManifest)
    {
    }

    public override void Visit(TableDefinition expression)
    {
      // Table names are formatted by the shared OracleSqlGenerator instance rather than by the
      // identifier formatter used for columns.
      sqlBuilder.Append(OracleSqlGenerator.GetInstance().GenerateTableName(expression));
    }

    public override void Visit(ConstantExpression expression)
    {
      base.Visit(expression);
    }

    public override void Visit(DbParameter2 expression)
    {
      base.Visit(expression);
    }

    protected override void AppendEscape(BetweenExpression expression)
    {
      // The escape operand of the LIKE node is rewritten only when it is a ColumnMapping; other
      // operands reach the base unchanged.
      ColumnMapping type = expression.GetUpper() as ColumnMapping;
      if (type != null)
      {
        OracleStoreType usage = (OracleStoreType)type.DatabaseSpecificType;
        // National and Unknown store types are switched to VarChar on the mapping object itself,
        // so the change remains after generation and is seen by anything else that reads this
        // node.
        if (usage == OracleStoreType.NVarChar || usage == OracleStoreType.NChar || usage == OracleStoreType.NClob || usage == OracleStoreType.Unknown)
          type.DatabaseSpecificType = (int)OracleStoreType.VarChar;
      }
      base.AppendEscape(expression);
    }

    public override void Visit(FunctionDefinition2 expression)
    {
      if (expression is FunctionCall)
      {
        FunctionCall specific = (FunctionCall)expression;
        // The Edm names ToUpper and ToLower are renamed in place to UPPER and LOWER. Other names
        // and namespaces are written unchanged by the base visitor as name(arguments).
        if (specific.GetNamespace() == "Edm")
        {
          switch (specific.GetName())
          {
            case "ToUpper":
              specific.SetName("UPPER");
              break;
            case "ToLower":
              specific.SetName("LOWER");
              break;
          }
        }
      }
      base.Visit(expression);
    }

    public override void Visit(CastExpression2 expression)
    {
      string castType;

      PrimitiveKind type = expression.GetValueType();

      // Guid is the only supported target; any other kind throws before anything is appended, so
      // the builder is left untouched.
      if (type == PrimitiveKind.Guid)
        castType = " AS RAW(16))";
      else
        throw new NotSupportedException(string.Format("Casting to '{0}' is not supported.", expression.GetValueType()));

      // The closing parenthesis is part of castType, giving for example CAST(<argument> AS
      // RAW(16)).
      sqlBuilder.Append("CAST(");
      VisitExpression(expression.GetArgument());
      sqlBuilder.Append(castType);
    }
    protected override LiteralFormatter CreateFunctionMapper()
    {
      return OracleLiteralFormatter.Instance;
    }
    protected override ParameterBuilder CreateParameterBuilder()
    {
      return new OracleParameterBuilder();
    }
    protected override IdentifierFormatter CreateColumnNameMapper()
    {
      return OracleIdentifierFormatter.Instance;
    }

    /// <summary>
    /// The cast cannot fail for a non-null value, because the only setter is private and is called
    /// once from the base constructor with the OracleServerVersionBase passed in.
    /// </summary>
    internal new OracleServerVersionBase Settings
    {
      get
      {
        return (OracleServerVersionBase)base.Settings;
      }
    }
  }
}
namespace Devart.Common.Entity
{
  using global::Devart.Data.Oracle;

  using System;
  using System.Collections.Generic;
  using System.Data.Common;
  using System.Text;

  internal abstract class SqlGeneratorBase : DbExpressionVisitor2
  {
    private LiteralFormatter literalFormatter;
    private ParameterBuilder parameterBuilder;
    private IdentifierFormatter identifierFormatter;
    protected readonly StringBuilder sqlBuilder;
    private readonly SqlContextBase context;
    /// <summary>
    /// Left null when the generator is built with parametrize false; RegisterParameter then does
    /// nothing and ParameterMap returns null.
    /// </summary>
    private readonly Dictionary<string, DbParameter> parameterMap;
    protected readonly List<DbParameter> parameters;
    private bool usesAliases;
    private ProviderVersionBase settings;

    protected abstract LiteralFormatter CreateFunctionMapper();
    protected abstract ParameterBuilder CreateParameterBuilder();
    protected abstract IdentifierFormatter CreateColumnNameMapper();

    private SqlGeneratorBase()
    {
    }

    protected SqlGeneratorBase(StringBuilder target, SqlContextBase compatibility, bool parametrize, ProviderVersionBase providerManifest)
    {
      sqlBuilder = target;
      context = compatibility;
      parameters = new List<DbParameter>();

      if (parametrize)
        parameterMap = new Dictionary<string, DbParameter>();

      // Settings is assigned before the factory methods run, so an override may read it.
      Settings = providerManifest;
      literalFormatter = CreateFunctionMapper();
      identifierFormatter = CreateColumnNameMapper();
    }

    /// <summary>
    /// The builder is created on first use; assigning null makes the next read create a new one,
    /// and any parameters held by the old builder are no longer visible through BuilderParameters.
    /// </summary>
    public ParameterBuilder ParameterBuilder
    {
      get
      {
        if (parameterBuilder == null)
          parameterBuilder = CreateParameterBuilder();
        return parameterBuilder;
      }
      set { parameterBuilder = value; }
    }

    internal void RegisterParameter(DbExpression2 expression, DbExpression2 value)
    {
      if (parameterMap == null)
        return;

      // The left operand must be a property or a function with one property argument; for
      // UPPER(NAME) = constant, the key is NAME. Anything else throws, but only when parameterMap
      // exists.
      PropertyReference propertyExpression = expression as PropertyReference;

      if (propertyExpression == null)
      {
        FunctionDefinition2 method = expression as FunctionDefinition2;
        if (method != null && method.GetArguments().Count == 1 && method.GetArguments()[0] is PropertyReference)
          propertyExpression = (PropertyReference)method.GetArguments()[0];
        else
          throw new InvalidOperationException("Unexpected SQL generation argument found.");
      }

      string propertyName = propertyExpression.PropertyName;

      // Maps the property name to the most recently created builder parameter, so this must run
      // right after the right operand is visited. Null values and existing parameter references
      // add no builder parameter and are skipped, as are other non-constant operands and constants
      // embedded in the SQL. A repeated property name overwrites the earlier entry.
      if (value.ExpressionKind == ExpressionKind2.Constant && !ComponentRegistry.DmlOptions.ParametersAsLiterals && BuilderParameters.Count > 0)
        parameterMap[propertyName] = (DbParameter)BuilderParameters[BuilderParameters.Count - 1];
    }

    public override void Visit(EqualityExpression expression)
    {
      // Writes the two operands joined by AND. An operand is wrapped unless it is an And or Equals
      // node, so an Or on the left with an Equals on the right gives (a OR b) AND x = y.
      VisitOperatorUsingOnlyParensWhenNecessary(expression.GetLeft(), !expression.GetLeft().IsAnyKind(new ExpressionKind2[] { ExpressionKind2.And, ExpressionKind2.Equals }), " AND ", expression.GetRight(), !expression.GetRight().IsAnyKind(new ExpressionKind2[] { ExpressionKind2.And, ExpressionKind2.Equals }));
    }

    public override void Visit(ComparisonExpression2 expression)
    {
      string comparisonType = null;

      // Each kind takes its operator text from ContextSettings; an unlisted kind throws before any
      // text is written.
      switch (expression.ExpressionKind)
      {
        case ExpressionKind2.Equals:
          comparisonType = ComponentRegistry.ContextSettings.GetEqual();
          break;
        case ExpressionKind2.NotEquals:
          comparisonType = ComponentRegistry.ContextSettings.GetNotEqual();
          break;
        case ExpressionKind2.LessThan:
          comparisonType = ComponentRegistry.ContextSettings.GetLess();
          break;
        case ExpressionKind2.LessThanOrEquals:
          comparisonType = ComponentRegistry.ContextSettings.GetLessOrEqual();
          break;
        case ExpressionKind2.GreaterThan:
          comparisonType = ComponentRegistry.ContextSettings.GetGreater();
          break;
        case ExpressionKind2.GreaterThanOrEquals:
          comparisonType = ComponentRegistry.ContextSettings.GetGreaterOrEqual();
          break;
        default:
          throw ErrorFactory.UnexpectedExpressionKindError(expression.ExpressionKind);
      }

      // Property and constant operands are written bare and all others in parentheses. Because the
      // right operand is visited here first, a constant right side has already created its
      // parameter when RegisterParameter reads the last one.
      VisitOperatorUsingOnlyParensWhenNecessary(expression.GetLeft(), !expression.GetLeft().IsAnyKind(new ExpressionKind2[] { ExpressionKind2.Property, ExpressionKind2.Constant }), comparisonType, expression.GetRight(), !expression.GetRight().IsAnyKind(new ExpressionKind2[] { ExpressionKind2.Constant, ExpressionKind2.Property }));
      RegisterParameter(expression.GetLeft(), expression.GetRight());
    }

    public override void Visit(BetweenExpression expression)
    {
      // The output order is value, optional NOT, LIKE, pattern, then ESCAPE and its operand, for
      // example NAME NOT LIKE <p1> ESCAPE <p2>. The ESCAPE clause is omitted when the upper
      // operand is a Null node.
      expression.GetValue().Visit(this);

      if (expression.IsNegated())
        sqlBuilder.Append(" NOT");

      AppendLikeOperator(expression);
      expression.GetLower().Visit(this);
      if (!expression.GetUpper().IsKind(ExpressionKind2.Null))
      {
        AppendEscape(expression);
      }
    }

    protected virtual void AppendLikeOperator(BetweenExpression expression)
    {
      // Only the Default mode is accepted; any other mode throws after the value and NOT have
      // already been appended.
      if (expression.GetMode() != LikeOperatorKind.Default)
        throw new InvalidOperationException("Unexpected LikeKind in DML tree.");

      sqlBuilder.Append(" LIKE ");
    }

    protected virtual void AppendEscape(BetweenExpression expression)
    {
      sqlBuilder.Append(" ESCAPE ");
      expression.GetUpper().Visit(this);
    }

    public override void Visit(ConstantExpression expression)
    {
      // When constants are embedded, no parameter is created, so RegisterParameter adds no
      // ParameterMap entry for this comparison.
      if (ComponentRegistry.DmlOptions.ParametersAsLiterals)
      {
        sqlBuilder.Append(literalFormatter.FormatParameter(expression));
      }
      else
      {
        // The parameter comes from the builder, and only its name, after the builder's prefix,
        // goes into the SQL text.
        DbParameterBase commandParameter = ParameterBuilder.CreateTypedParameter(expression);
        sqlBuilder.Append(ParameterBuilder.ParameterPrefix);
        sqlBuilder.Append(commandParameter.ParameterName);
      }
    }

    public override void Visit(NotExpression3 expression)
    {
      expression.GetOperand().Visit(this);
      // The operand is written first and then IS NULL is appended, with no parentheses around the
      // operand.
      sqlBuilder.Append(" IS NULL");
    }

    public override void Visit(BindingListExpression expression)
    {
      string concatText = ComponentRegistry.ContextSettings.GetConcat();

      bool VisitConcatOperator = true;
      // The flag skips the separator before the first binding, so three bindings give a, concat,
      // b, concat, c in that order, and an empty list writes nothing.
      foreach (VariableBinding item in expression.Bindings)
      {
        DbExpression2 arg = item.Expression;
        if (VisitConcatOperator)
          VisitConcatOperator = false;
        else
          sqlBuilder.Append(concatText);
        arg.Visit(this);
      }
    }

    public override void Visit(NotExpression2 expression)
    {
      // The operand is always wrapped in parentheses; the only setting here is whether a space
      // follows NOT.
      string notSqlText = ComponentRegistry.ContextSettings.GetSpaceOperators() ? "NOT (" : "NOT(";
      sqlBuilder.Append(notSqlText);
      expression.GetOperand().Visit(this);
      sqlBuilder.Append(")");
    }

    public override void Visit(ParameterReference expression)
    {
      // Writes the NULL keyword whatever the node holds.
      sqlBuilder.Append("NULL");
    }

    public override void Visit(LogicalExpression expression)
    {
      // Same layout as the AND case: operands that are Or or Equals nodes stay bare and all others
      // are wrapped.
      VisitOperatorUsingOnlyParensWhenNecessary(expression.GetLeft(), !expression.GetLeft().IsAnyKind(new ExpressionKind2[] { ExpressionKind2.Or, ExpressionKind2.Equals }), " OR ", expression.GetRight(), !expression.GetRight().IsAnyKind(new ExpressionKind2[] { ExpressionKind2.Or, ExpressionKind2.Equals }));
    }

    /// <summary>
    /// The operator text is written exactly as passed, so callers include their own spaces, as in "
    /// AND ".
    /// </summary>
    private void VisitOperatorUsingOnlyParensWhenNecessary(DbExpression2 left, bool leftNeedsParens, string negatedOperator, DbExpression2 right, bool rightNeedsParens)
    {
      if (leftNeedsParens)
        sqlBuilder.Append('(');
      left.Visit(this);
      if (leftNeedsParens)
        sqlBuilder.Append(')');
      sqlBuilder.Append(negatedOperator);
      if (rightNeedsParens)
        sqlBuilder.Append('(');
      right.Visit(this);
      if (rightNeedsParens)
        sqlBuilder.Append(')');
    }

    public override void Visit(ParameterNameExpression expression)
    {
      // The name is appended verbatim, with no prefix and no quoting.
      sqlBuilder.Append(expression.ParameterName);
    }

    public override void Visit(ConstantGroup expression)
    {
      expression.Item.Visit(this);
      sqlBuilder.Append(" IN (");

      // Items are separated by commas with no spaces; an empty list yields x IN ().
      bool VisitInOpertorSeparator = true;
      foreach (DbExpression2 item in expression.List)
      {
        if (VisitInOpertorSeparator)
          VisitInOpertorSeparator = false;
        else
          sqlBuilder.Append(",");
        item.Visit(this);
      }
      sqlBuilder.Append(")");
    }

    public override void Visit(FunctionDefinition2 expression)
    {
      // The function name is written as stored, without quoting, and each argument goes through
      // VisitExpression, separated by a comma and a space.
      sqlBuilder.Append(expression.GetName());
      sqlBuilder.Append('(');
      bool VisitFunctionArgumentSeparator = true;
      foreach (DbExpression2 item in expression.GetArguments())
      {
        if (VisitFunctionArgumentSeparator)
          VisitFunctionArgumentSeparator = false;
        else
          sqlBuilder.Append(", ");
        base.VisitExpression(item);
      }
      sqlBuilder.Append(')');
    }

    public override void Visit(PropertyReference expression)
    {
      string propertyName = identifierFormatter.QuoteIdentifier(expression.PropertyName);
      sqlBuilder.Append(propertyName);

      // An alias is added only when the workaround flag and UsesAliases are both set and the alias
      // text differs from the quoted name, giving "<quoted> AS <alias>".
      if (ComponentRegistry.Workarounds.QuoteIdentifiersWithCase && UsesAliases)
      {
        string aliasName = identifierFormatter.ToAliasName(expression.PropertyName);
        if (propertyName != aliasName)
        {
          sqlBuilder.Append(" AS ");
          sqlBuilder.Append(aliasName);
        }
      }
    }

    /// <summary>
    /// False until a caller sets it, so property references are written without aliases by default.
    /// </summary>
    internal bool UsesAliases
    {
      get
      {
        return usesAliases;
      }
      set
      {
        usesAliases = value;
      }
    }

    internal Dictionary<string, DbParameter> ParameterMap
    {
      get
      {
        return parameterMap;
      }
    }

    /// <summary>
    /// Reading this property creates the parameter builder if none exists yet.
    /// </summary>
    internal List<DbParameterBase> BuilderParameters
    {
      get
      {
        return ParameterBuilder.GetParameters();
      }
    }

    internal ProviderVersionBase Settings
    {
      get
      {
        return settings;
      }
      private set
      {
        settings = value;
      }
    }
  }

  /// <summary>
  /// Holds a VariableBinding that can be replaced through the public setter after construction.
  /// </summary>
  internal abstract class SqlContextBase : CommandDefinition
  {
    private VariableBinding expression;

    public SqlContextBase(VariableBinding expression)
    {
      Expression = expression;
    }

    public VariableBinding Expression
    {
      get
      {
        return expression;
      }
      set
      {
        expression = value;
      }
    }
  }
}
