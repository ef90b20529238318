/*
 * Leaf node of kind VariableReference that names a bound variable. IsSameProperty in
 * OrToInConverter treats two property instances as the same only when their variable names are
 * equal strings.
 */
namespace Devart.Common.Entity
{
	internal class VariableReferenceExpression : ExpressionNode
	{
		private string variableName;

		public VariableReferenceExpression(string variableName) : base(DbExpressionKind.VariableReference)
		{
			this.SetVariableName(variableName);
		}

		public string GetVariableName()
		{
			return this.variableName;
		}

		public void SetVariableName(string value)
		{
			this.variableName = value;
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
