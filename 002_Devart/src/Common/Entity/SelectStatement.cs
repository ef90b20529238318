/*
 * Statement context holding a binding, a list of set clauses and an optional filter. It reports
 * RowIdentity as its return mode, and its read-only status depends on whether a filter is present.
 */
using System.Collections.Generic;
using System.Linq;

namespace Devart.Common.Entity
{
    internal class SelectStatement : SqlContextBase
    {
        private System.Collections.Generic.List<SetClause2> items;
        private DbExpression2 filter;

        public SelectStatement(VariableBinding binding, System.Collections.Generic.List<AbstractClause> clauses, DbExpression2 filter) : base(binding)
        {
            // Each clause is cast to SetClause2, so any other AbstractClause subtype throws
            // InvalidCastException here, and a null list throws before Filter is stored.
            this.Items = clauses.ConvertAll(clause => (SetClause2)clause).ToList();
            this.Filter = filter;
        }

        public System.Collections.Generic.List<SetClause2> Items
        {
            get
            {
                return items;
            }

            private set
            {
                items = value;
            }
        }

        public DbExpression2 Filter
        {
            get
            {
                return filter;
            }

            set
            {
                filter = value;
            }
        }

        public override ReturnMode Kind
        {
            get
            {
                return ReturnMode.RowIdentity;
            }
        }

        public override bool IsReadOnly
        {
            // True exactly when Filter is non-null; for example, a statement built with filter
            // null reports false.
            get
            {
                return this.Filter != null;
            }
        }
    }
}
