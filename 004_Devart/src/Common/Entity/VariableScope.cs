/*
 * Pairs a list of variable references with one expression. The list is fixed after construction
 * because its setter is private, while the expression can be replaced through SetExpression. The
 * list is held by reference rather than copied, so changes made to it elsewhere show up through
 * GetVariables.
 */
using System.Data.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
	/// <summary>
	/// Represents a list of variables together with the expression that uses them.
	/// </summary>
	internal class VariableScope
	{
		private List<VariableReferenceExpression> variables;

		private ExpressionNode expression;

		public VariableScope(List<VariableReferenceExpression> variables, ExpressionNode expression)
		{
			this.SetVariables(variables);
			this.SetExpression(expression);
		}

		public List<VariableReferenceExpression> GetVariables()
		{
			return this.variables;
		}

		private void SetVariables(List<VariableReferenceExpression> value)
		{
			this.variables = value;
		}

		public ExpressionNode GetExpression()
		{
			return this.expression;
		}

		public void SetExpression(ExpressionNode value)
		{
			this.expression = value;
		}
	}
}
