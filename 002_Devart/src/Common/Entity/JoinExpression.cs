/*
 * An expression node for a join, made of a bound table and a join condition. The node kind comes
 * from the caller rather than being fixed, so the same class serves whatever join kind is passed
 * in. Visit, Accept and Rewrite pass the node as JoinExpression to select the matching overload.
 */
namespace Devart.Common.Entity
{
	internal class JoinExpression : DbExpression2
	{
		private VariableBinding table;
		private DbExpression2 condition;
		public JoinExpression(ExpressionKind2 kind, VariableBinding table, DbExpression2 condition)
			: base(kind)
		{
			this.SetTable(table);
			this.SetCondition(condition);
		}
		public VariableBinding GetTable()
		{
			return this.table;
		}
		public void SetTable(VariableBinding value)
		{
			this.table = value;
		}
		public DbExpression2 GetCondition()
		{
			return this.condition;
		}
		public void SetCondition(DbExpression2 value)
		{
			this.condition = value;
		}
		public override void Visit(VoidExpressionVisitor visitor)
		{
			visitor.Visit(this);
		}
		public override TResultType Accept<TResultType>(ResultExpressionVisitor<TResultType> visitor)
		{
			return visitor.Visit(this);
		}
		public override DbExpression2 Rewrite(ExpressionRewriter rewriter)
		{
			return rewriter.Rewrite(this);
		}
	}
}
