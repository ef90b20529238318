using System.Collections.Generic;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// Oracle query tree: the translated query plus the optimizer hint text that the rewriter
  /// collected from HINTS()/INDEX_HINT() calls (OracleSqlGenerator writes it after SELECT).
  /// </summary>
  internal class QueryPlan : QueryCommandTree
  {
    private string hintText;

    public QueryPlan(ExpressionNode expression, List<ParameterReferenceExpression> parameters)
      : base(expression, parameters)
    {
    }

    public string GetHintText()
    {
      return hintText;
    }

    public void SetHintText(string value)
    {
      hintText = value;
    }
  }
}
