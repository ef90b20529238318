/*
 * Groups a join's condition, its left and right variable references and the projected columns;
 * unlike the expression nodes it takes no part in visiting or rewriting.
 */
namespace Devart.Common.Entity
{
    internal class JoinDefinition
    {
        private DbExpression2 condition;
        private VariableReference left;
        private VariableReference right;
        private ProjectionList columns;

        /// <summary>
        /// Takes right before left, the reverse of the field order, so positional calls must follow
        /// this parameter order.
        /// </summary>
        public JoinDefinition(DbExpression2 condition, VariableReference right, VariableReference left, ProjectionList columns)
        {
            this.SetCondition(condition);
            this.SetRight(right);
            this.SetLeft(left);
            this.SetColumns(columns);
        }

        public DbExpression2 GetCondition()
        {
            return this.condition;
        }

        public void SetCondition(DbExpression2 value)
        {
            this.condition = value;
        }

        public VariableReference GetLeft()
        {
            return this.left;
        }

        public void SetLeft(VariableReference value)
        {
            this.left = value;
        }

        public VariableReference GetRight()
        {
            return this.right;
        }

        public void SetRight(VariableReference value)
        {
            this.right = value;
        }

        public ProjectionList GetColumns()
        {
            return this.columns;
        }

        public void SetColumns(ProjectionList value)
        {
            this.columns = value;
        }

        /// <summary>
        /// Both alias getters read Name from the stored reference, so they throw
        /// NullReferenceException when that side is null.
        /// </summary>
        public string GetLeftAlias()
        {
            return this.GetLeft().Name;
        }

        public string GetRightAlias()
        {
            return this.GetRight().Name;
        }
    }
}
