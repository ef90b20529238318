/*
 * Turns a metadata restriction predicate into an SQL condition string. BuildSql visits the
 * expression with this translator and renders the resulting fragment tree through an
 * IndentedSqlWriter. Property references become the SQL text of a matching RestrictionFilter,
 * parameters become inline string literals, and a comparison or BETWEEN on CatalogName becomes
 * 0=1. Other comparisons and BETWEENs go to the OracleSqlGenerator base, while the expression
 * kinds overridden at the end throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleMetadataPredicateTranslator : OracleSqlGenerator
  {
    private DbParameterCollection _parameters;
    private List<RestrictionFilter> _qualifierNames;
    /// <summary>
    /// Holds, per instance, the owner that each non-negative filter index first matched. The
    /// binding therefore persists across later references and later BuildSql calls on the same
    /// translator.
    /// </summary>
    private Dictionary<int, string> _aliases = new Dictionary<int, string>();

    public OracleMetadataPredicateTranslator(DbParameterCollection parameters, List<RestrictionFilter> qualifierNames, OracleServerVersionBase serverVersion)
      : base(serverVersion)
    {
      _parameters = parameters;
      _qualifierNames = qualifierNames;
    }

    /// <summary>
    /// One outer NOT is removed and not translated, so NOT (SchemaName = :p) yields the same text
    /// as SchemaName = :p.
    /// </summary>
    public string BuildSql(DbExpression2 expression)
    {
      NotExpression2 notExpression = expression as NotExpression2;
      if (notExpression != null)
        expression = notExpression.GetOperand();
      ISqlNode visitor = expression.Accept<ISqlNode>(this);
      StringBuilder Builder = new StringBuilder(1024);
      using (IndentedSqlWriter sw = new IndentedSqlWriter(Builder))
      {
        visitor.WriteTo(sw, this);
      }
      return Builder.ToString();
    }

    /// <summary>
    /// Picks the first filter with the same property name that fits. An index below zero fits any
    /// owner, while a non-negative index fits only the owner first recorded for it, and the current
    /// owner is recorded if the index is new. For example, with two Name filters at indexes 0 and
    /// 1, a reference owned by t1 binds index 0. A later Name reference owned by t2 skips index 0
    /// and binds index 1. If no filter fits, it throws InvalidOperationException.
    /// </summary>
    public override ISqlNode Visit(PropertyReference expression)
    {
      string visitString = null;
      foreach (RestrictionFilter qn in _qualifierNames)
      {
        if (expression.PropertyName == qn.GetPropertyName())
        {          
          if (qn.GetIndex() < 0)
          {
            visitString = qn.GetFilterValue();
            break;

          }
          else
          {
            string owner = null;
            if (!_aliases.TryGetValue(qn.GetIndex(), out owner))
            {
              owner = expression.Owner;
              _aliases.Add(qn.GetIndex(), owner);
            }
            if (expression.Owner == owner)
            {
              visitString = qn.GetFilterValue();
              break;
            }
          }
        }
      }
      if (visitString == null)
        throw new InvalidOperationException(String.Format("Unexpected property '{0}' in metadata query predicate.", expression.PropertyName));

      SqlFragmentList result = NewStringBuilder();
      result.AppendFragment(visitString);
      return result;
    }

    /// <summary>
    /// Formatter renders the named parameter's value as a VarChar string literal, so the SQL
    /// carries the value inline rather than as a bind parameter.
    /// </summary>
    public override ISqlNode Visit(DbParameter2 expression)
    {
      DbParameter parameter = _parameters[expression.ParameterName];
      string value = Formatter.FormatValue(parameter.Value, PrimitiveKind.String, (int)OracleDbType.VarChar);
      SqlFragmentList result = NewStringBuilder();
      result.AppendFragment(value);
      return result;
    }

    /// <summary>
    /// A comparison whose left side is the CatalogName property becomes 0=1, which is always false,
    /// so no row matches. Any other comparison goes to the base generator.
    /// </summary>
    public override ISqlNode Visit(ComparisonExpression2 expression)
    {
      ISqlNode result = TranslateCatalogName(expression.GetLeft());
      if (result == null)
        result = base.Visit(expression);
      return result;
    }

    /// <summary>
    /// BETWEEN follows the same rule, keyed on the tested value.
    /// </summary>
    public override ISqlNode Visit(BetweenExpression expression)
    {
      ISqlNode result = TranslateCatalogName(expression.GetValue());
      if (result == null)
        result = base.Visit(expression);
      return result;
    }

    /// <summary>
    /// Returns null for anything that is not a CatalogName property reference, which tells the
    /// caller to use the base translation.
    /// </summary>
    private ISqlNode TranslateCatalogName(DbExpression2 expression)
    {
      PropertyReference property = expression as PropertyReference;
      if (property == null)
        return null;
      if (property.PropertyName == "CatalogName")
      {
        SqlFragmentList result = NewStringBuilder();
        result.AppendFragment("0=1");
        return result;
      }
      return null;
    }

    /// <summary>
    /// Throws the exception itself. The Exception return type only lets callers write throw
    /// NotSupported(...).
    /// </summary>
    private Exception NotSupported(DbExpression2 expression)
    {
      throw new NotSupportedException(String.Format("The specified metadata query predicate expression is of an unsupported type: '{0}'.", expression.GetType().FullName));
    }

    /// <summary>
    /// These overrides reject every remaining expression kind, the general DbExpression2 overload
    /// included, with that NotSupportedException.
    /// </summary>
    public override ISqlNode Visit(RangeExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(GroupByClause expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(DerefExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(DistinctExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(ElementExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(EntityRefExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(ComparisonExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(DbExpression2 expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(SetClause expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(SelectExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(ArithmeticExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(IsEmptyExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(CaseExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(PairExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(BinaryExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(BindingListExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(FunctionDefinition2 expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(AssignmentExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(JoinExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(UnaryExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(NotExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(OperandExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(TableDefinition expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(NestedSelectExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(SortExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(CastExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(QualifiedExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(VariableReference expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(ParameterNameExpression expression)
    {
      throw this.NotSupported(expression);
    }
    public override ISqlNode Visit(NestedAccess expression)
    {
      throw this.NotSupported(expression);
    }
  }
}
