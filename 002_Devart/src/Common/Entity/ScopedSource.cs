/*
 * Pairs a list of VariableReference entries with a parent expression; CompositeExpression keeps
 * one as its context.
 */
using System.Collections.Generic;

namespace Devart.Common.Entity
{
    internal class ScopedSource
    {
        private List<VariableReference> entries;
        private DbExpression2 parent;

        /// <summary>
        /// SetEntries is private, so the list is fixed at construction. It is held by reference, so
        /// edits made through GetEntries change this object. The parent can be replaced later with
        /// SetParent.
        /// </summary>
        public ScopedSource(List<VariableReference> entries, DbExpression2 parent)
        {
            SetEntries(entries);
            SetParent(parent);
        }

        public List<VariableReference> GetEntries()
        {
            return entries;
        }

        private void SetEntries(List<VariableReference> value)
        {
            entries = value;
        }

        public DbExpression2 GetParent()
        {
            return parent;
        }

        public void SetParent(DbExpression2 value)
        {
            parent = value;
        }
    }
}
