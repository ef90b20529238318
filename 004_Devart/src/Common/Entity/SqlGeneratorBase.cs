/*
 * Walks a DML expression tree as a visitor and appends SQL text to a StringBuilder supplied by the
 * caller. Each Visit overload writes one node kind and recurses into its children, so the output
 * order follows the tree. Depending on the provider's DML options, constants become either inline
 * literals or named parameters from a lazily created ParameterBuilder. Comparisons can also record
 * which parameter belongs to which column. Subclasses supply the literal formatter, the parameter
 * builder and the identifier formatter, and may override how the LIKE operator and the escape
 * clause are written.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;

namespace Devart.Common.Entity
{
  internal abstract class SqlGeneratorBase : ExpressionVisitorBase
  {
    private LiteralFormatter literalFormatter;
    private ParameterBuilder parameterBuilder;
    private IdentifierFormatter identifierFormatter;
    protected readonly StringBuilder sqlBuilder;
    private readonly ExpressionContext context;
    /// <summary>
    /// Maps a column name to its parameter. It stays null unless the constructor got mapParameters
    /// true, and while it is null MapParameter does nothing. A later comparison on the same column
    /// overwrites the entry.
    /// </summary>
    private readonly Dictionary<string, DbParameter> parameterMap;
    protected readonly List<DbParameter> parameterList;
    /// <summary>
    /// Property references get an AS alias only when this flag is set and the provider's query
    /// options also enable column aliases.
    /// </summary>
    private bool aliasEnabled;
    private ProviderManifestBase sqlOptions;

    protected abstract LiteralFormatter CreateFormatter();

    protected abstract ParameterBuilder CreateParameterBuilder();

    protected abstract IdentifierFormatter CreateNameResolver();

    private SqlGeneratorBase()
    {
    }

    /// <summary>
    /// Options are stored before the formatter and name resolver are created, so those factory
    /// overrides can already read GetSqlOptions. The parameter builder is not created here but on
    /// first use.
    /// </summary>
    protected SqlGeneratorBase(StringBuilder builder, ExpressionContext context, bool mapParameters, ProviderManifestBase options)
    {
      this.sqlBuilder = builder;
      this.context = context;
      this.parameterList = new List<DbParameter>();
      if (mapParameters)
        this.parameterMap = new Dictionary<string, DbParameter>();
      this.SetSqlOptions(options);
      this.literalFormatter = this.CreateFormatter();
      this.identifierFormatter = this.CreateNameResolver();
    }

    /// <summary>
    /// Created on the first call unless SetParameterBuilder already supplied one. Constant writing
    /// and GetParameterList both go through here, so they share one builder and one parameter list.
    /// </summary>
    public ParameterBuilder GetParameterBuilder()
    {
      if (this.parameterBuilder == null)
        this.parameterBuilder = this.CreateParameterBuilder();
      return this.parameterBuilder;
    }

    public void SetParameterBuilder(ParameterBuilder value)
    {
      this.parameterBuilder = value;
    }

    /// <summary>
    /// Links the column on the left of a comparison to the parameter just created for its right
    /// side. The target must be a property, or a function with exactly one argument that is a
    /// property; anything else throws InvalidOperationException.
    /// </summary>
    internal void MapParameter(ExpressionNode target, ExpressionNode value)
    {
      if (this.parameterMap == null)
        return;
      PropertyExpression property = target as PropertyExpression;
      if (property == null)
      {
        FunctionExpression function = target as FunctionExpression;
        if (function != null && function.Arguments.Count == 1 && function.Arguments[0] is PropertyExpression)
          property = (PropertyExpression) function.Arguments[0];
        else
          throw new InvalidOperationException("Unexpected SQL generation argument found.");
      }
      string propertyName = property.PropertyName;
      // Null and raw SQL values create no parameter, and neither do inlined values, so the last
      // parameter in the list does not belong to them.
      if (value.ExpressionKind == DbExpressionKind.Null || value.ExpressionKind == DbExpressionKind.Sql || ProviderSettings.DmlOptions().ParametersAsLiterals())
        return;
      // Uses the most recently added parameter.
      this.parameterMap[propertyName] = (DbParameter) this.GetParameterList()[this.GetParameterList().Count - 1];
    }

    public override void Visit(AndExpression expression)
    {
      // AND and equality operands are written bare and anything else goes in parentheses. For
      // example, a AND (b OR c) keeps the parentheses around the OR.
      this.WriteBinary(expression.GetLeft(), !expression.GetLeft().IsAnyKind(new DbExpressionKind[] { DbExpressionKind.And, DbExpressionKind.Equals }), " AND ", expression.GetRight(), !expression.GetRight().IsAnyKind(new DbExpressionKind[] { DbExpressionKind.And, DbExpressionKind.Equals }));
    }

    public override void Visit(EqualityExpression expression)
    {
      string op = string.Empty;
      // Turns the comparison kind into the provider's operator text. Kinds other than the six
      // comparisons throw.
      switch (expression.ExpressionKind)
      {
        case DbExpressionKind.Equals:
          op = ProviderSettings.GetSyntax().EqualsOperator;
          break;
        case DbExpressionKind.NotEquals:
          op = ProviderSettings.GetSyntax().NotEqualsOperator;
          break;
        case DbExpressionKind.LessThan:
          op = ProviderSettings.GetSyntax().LessThanOperator;
          break;
        case DbExpressionKind.LessThanOrEquals:
          op = ProviderSettings.GetSyntax().LessThanOrEqualsOperator;
          break;
        case DbExpressionKind.GreaterThan:
          op = ProviderSettings.GetSyntax().GreaterThanOperator;
          break;
        case DbExpressionKind.GreaterThanOrEquals:
          op = ProviderSettings.GetSyntax().GreaterThanOrEqualsOperator;
          break;
        default:
          throw ErrorFactory.Unexpected(expression.ExpressionKind);
      }
      // Only bare properties and constants skip the parentheses. A function call on either side,
      // such as UPPER(NAME), is written as (UPPER(NAME)).
      this.WriteBinary(expression.GetLeft(), !expression.GetLeft().IsAnyKind(new DbExpressionKind[] { DbExpressionKind.Property, DbExpressionKind.Constant }), op, expression.GetRight(), !expression.GetRight().IsAnyKind(new DbExpressionKind[] { DbExpressionKind.Constant, DbExpressionKind.Property }));
      // Runs after the right side has been written, so the newest parameter in the builder is the
      // one that side created.
      this.MapParameter(expression.GetLeft(), expression.GetRight());
    }

    public override void Visit(LikeExpression like)
    {
      // Writes the argument, then NOT if the node is negated, then the operator and the pattern,
      // and adds the ESCAPE clause only when the escape node is not a null expression.
      like.Argument().Accept((VoidExpressionVisitor) this);
      if (like.IsNegated())
        this.sqlBuilder.Append(" NOT");
      this.WriteLikeOperator(like);
      like.Pattern().Accept((VoidExpressionVisitor) this);
      if (like.Escape().IsKind(DbExpressionKind.Null))
        return;
      this.WriteEscape(like);
    }

    protected virtual void WriteLikeOperator(LikeExpression like)
    {
      // A plain LIKE can be written only for the default match mode; any other mode throws.
      if (like.MatchMode() != LikeEscapeKind.Default)
        throw new InvalidOperationException("Unexpected LikeKind in DML tree.");
      this.sqlBuilder.Append(" LIKE ");
    }

    protected virtual void WriteEscape(LikeExpression like)
    {
      this.sqlBuilder.Append(" ESCAPE ");
      like.Escape().Accept((VoidExpressionVisitor) this);
    }

    public override void Visit(ConstantExpression constant)
    {
      // When parameters are treated as literals, the value is inlined by the literal formatter.
      // Otherwise a parameter is created and only its prefixed name goes into the SQL text.
      if (ProviderSettings.DmlOptions().ParametersAsLiterals())
      {
        this.sqlBuilder.Append(this.literalFormatter.FormatValue(constant));
      }
      else
      {
        DbParameterBase dbParameterBase = this.GetParameterBuilder().CreateValueParameter(constant);
        this.sqlBuilder.Append(this.GetParameterBuilder().GetParameterPrefix());
        this.sqlBuilder.Append(dbParameterBase.ParameterName);
      }
    }

    public override void Visit(IsNullExpression expression)
    {
      expression.GetOperand().Accept((VoidExpressionVisitor) this);
      this.sqlBuilder.Append(" IS NULL");
    }

    public override void Visit(NewInstanceExpression expression)
    {
      // Arguments are written in order with the provider's list separator between them and no
      // surrounding parentheses. A flag skips the separator before the first argument.
      string separator = ProviderSettings.GetSyntax().ListSeparator;
      bool flag = true;
      foreach (VariableReference variable in expression.GetArguments())
      {
        ExpressionNode argument = variable.Expression;
        if (flag)
          flag = false;
        else
          this.sqlBuilder.Append(separator);
        argument.Accept((VoidExpressionVisitor) this);
      }
    }

    public override void Visit(NotExpression expression)
    {
      this.sqlBuilder.Append(ProviderSettings.GetSyntax().SpaceAfterNot ? "NOT (" : "NOT(");
      // The operand of the NotExpression is written inside the parentheses.
      expression.GetOperand().Accept((VoidExpressionVisitor) this);
      this.sqlBuilder.Append(")");
    }

    public override void Visit(NullExpression expression)
    {
      this.sqlBuilder.Append("NULL");
    }

    public override void Visit(OrExpression expression)
    {
      // Uses the same bracketing rule as AND: OR and equality operands are written bare and
      // anything else is wrapped.
      this.WriteBinary(expression.GetLeft(), !expression.GetLeft().IsAnyKind(new DbExpressionKind[] { DbExpressionKind.Or, DbExpressionKind.Equals }), " OR ", expression.GetRight(), !expression.GetRight().IsAnyKind(new DbExpressionKind[] { DbExpressionKind.Or, DbExpressionKind.Equals }));
    }

    /// <summary>
    /// Each side's flag decides whether that side is wrapped in parentheses. The operator string
    /// carries its own spacing, for example " AND ".
    /// </summary>
    private void WriteBinary(ExpressionNode left, bool wrapLeft, string op, ExpressionNode right, bool wrapRight)
    {
      if (wrapLeft)
        this.sqlBuilder.Append('(');
      left.Accept((VoidExpressionVisitor) this);
      if (wrapLeft)
        this.sqlBuilder.Append(')');
      this.sqlBuilder.Append(op);
      if (wrapRight)
        this.sqlBuilder.Append('(');
      right.Accept((VoidExpressionVisitor) this);
      if (!wrapRight)
        return;
      this.sqlBuilder.Append(')');
    }

    public override void Visit(RawSqlExpression expression)
    {
      this.sqlBuilder.Append(expression.Sql());
    }

    public override void Visit(CollectionExpression expression)
    {
      expression.GetExpression().Accept((VoidExpressionVisitor) this);
      // Produces expr IN (a,b,c) with commas and no spaces between the items. An empty argument
      // list gives IN ().
      this.sqlBuilder.Append(" IN (");
      bool flag = true;
      foreach (ExpressionNode argument in expression.GetArguments())
      {
        if (flag)
          flag = false;
        else
          this.sqlBuilder.Append(",");
        argument.Accept((VoidExpressionVisitor) this);
      }
      this.sqlBuilder.Append(")");
    }

    public override void Visit(FunctionExpression function)
    {
      // Writes the function name exactly as it is on the node, then the arguments separated by a
      // comma and a space. The arguments are visited through VisitExpression rather than Accept.
      this.sqlBuilder.Append(function.Name);
      this.sqlBuilder.Append('(');
      bool flag = true;
      foreach (ExpressionNode argument in function.Arguments)
      {
        if (flag)
          flag = false;
        else
          this.sqlBuilder.Append(", ");
        this.VisitExpression(argument);
      }
      this.sqlBuilder.Append(')');
    }

    public override void Visit(PropertyExpression property)
    {
      // Writes the quoted name first. If the alias text equals that quoted name, the AS clause is
      // skipped.
      string identifierName = this.identifierFormatter.QuoteIdentifier(property.PropertyName);
      this.sqlBuilder.Append(identifierName);
      if (!ProviderSettings.GetQueryOptions().UseColumnAliases() || !this.IsAliasEnabled())
        return;
      string str = this.identifierFormatter.ToAliasName(property.PropertyName);
      if (identifierName == str)
        return;
      this.sqlBuilder.Append(" AS ");
      this.sqlBuilder.Append(str);
    }

    internal bool IsAliasEnabled()
    {
      return this.aliasEnabled;
    }

    internal void SetAliasEnabled(bool value)
    {
      this.aliasEnabled = value;
    }

    internal Dictionary<string, DbParameter> GetParameterMap()
    {
      return this.parameterMap;
    }

    /// <summary>
    /// Returns the parameter builder's list, so calling it creates the builder if none exists yet.
    /// </summary>
    internal List<DbParameterBase> GetParameterList()
    {
      return this.GetParameterBuilder().GetParameters();
    }

    internal ProviderManifestBase GetSqlOptions()
    {
      return this.sqlOptions;
    }

    private void SetSqlOptions(ProviderManifestBase value)
    {
      this.sqlOptions = value;
    }
  }
}
