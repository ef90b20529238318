/*
 * A table in the browser tree, starting with no columns; callers fill in its columns one at a time
 * through AddColumn.
 */
using System.Collections.Generic;

namespace Devart.SSIS.Common.Design
{
    internal class TableNode : BrowserNode
    {
        public TableNode(string name)
        {
            Name = name;
            // A fresh empty list per table, so AddColumn can append immediately.
            Columns = new List<ColumnNode>();
        }

        public override NodeKind Type
        {
            get { return NodeKind.Table; }
        }

        public void AddColumn(ColumnNode column)
        {
            Columns.Add(column);
        }
    }
}
