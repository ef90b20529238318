/*
 * Node of kind Sql that carries a SQL text string. Each visitor kind reaches its RawSqlExpression
 * overload, and SetSql can replace the text after construction.
 */
namespace Devart.Common.Entity
{
  internal class RawSqlExpression : ExpressionNode
  {
    private string sql;

    public RawSqlExpression(string sql)
      : base(DbExpressionKind.Sql)
    {
      this.SetSql(sql);
    }

    public string Sql()
    {
      return sql;
    }

    public void SetSql(string value)
    {
      sql = value;
    }

    public override void Accept(VoidExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }

    public override T Accept<T>(ExpressionVisitor<T> visitor)
    {
      return visitor.Visit(this);
    }

    public override ExpressionNode Accept(DbExpressionVisitor2 visitor)
    {
      return visitor.Visit(this);
    }
  }
}
