namespace Devart.Common.Entity
{
    /// <summary>
    /// Delete statement with a binding and a target. It reports no result and does not override
    /// IsReadOnly.
    /// </summary>
    internal class DeleteStatement : SqlContextBase
    {
        private DbExpression2 target;

        public DeleteStatement(VariableBinding binding, DbExpression2 target) : base(binding)
        {
            this.Target = target;
        }

        public DbExpression2 Target
        {
            get
            {
                return target;
            }

            set
            {
                target = value;
            }
        }

        public override ReturnMode Kind
        {
            get
            {
                return ReturnMode.NoResult;
            }
        }
    }
}
