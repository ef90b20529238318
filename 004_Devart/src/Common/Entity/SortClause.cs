namespace Devart.Common.Entity
{
  /// <summary>
  /// One ORDER BY key: the expression, its direction and an optional collation.
  /// </summary>
  internal class SortClause
  {
    public SortClause(ExpressionNode expression, bool ascending, string collation)
    {
      Expression = expression;
      Ascending = ascending;
      Collation = collation;
    }

    public ExpressionNode Expression { get; private set; }

    public bool Ascending { get; private set; }

    public string Collation { get; private set; }

    public ExpressionNode GetExpression()
    {
      return Expression;
    }

    /// <summary>
    /// A rewriter replaces the key expression in place.
    /// </summary>
    public void SetExpression(ExpressionNode value)
    {
      Expression = value;
    }
  }
}
