/*
 * Statement context for an update, holding a binding, a target expression, the set clauses to
 * apply and an optional condition. It reports RowCount as its return mode, and IsReadOnly follows
 * whether a condition is present.
 */
using System.Collections.Generic;
using System.Linq;

namespace Devart.Common.Entity
{
    internal class UpdateStatement : SqlContextBase
    {
        private DbExpression2 target;
        private System.Collections.Generic.List<SetClause2> assignments;
        private DbExpression2 condition;

        public UpdateStatement(VariableBinding binding, DbExpression2 target, System.Collections.Generic.List<AbstractClause> clauses, DbExpression2 condition) : base(binding)
        {
            // Every clause must be a SetClause2; another AbstractClause subtype throws
            // InvalidCastException, and a null list throws, both before Target or Condition is
            // stored.
            this.Assignments = clauses.ConvertAll(clause => (SetClause2)clause).ToList();
            this.Target = target;
            this.Condition = condition;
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

        public System.Collections.Generic.List<SetClause2> Assignments
        {
            get
            {
                return assignments;
            }

            // Private setter: the list reference is fixed after construction, but its entries can
            // still be changed.
            private set
            {
                assignments = value;
            }
        }

        public DbExpression2 Condition
        {
            get
            {
                return condition;
            }

            set
            {
                condition = value;
            }
        }

        public override ReturnMode Kind
        {
            get
            {
                return ReturnMode.RowCount;
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                // For example, an update built with condition null reports false; any non-null
                // condition reports true.
                return this.Condition != null;
            }
        }
    }
}
