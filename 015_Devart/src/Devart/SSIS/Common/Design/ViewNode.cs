/*
 * A view in the browser tree, shaped like a table node, that collects its columns through
 * AddColumn after construction.
 */
using System.Collections.Generic;

namespace Devart.SSIS.Common.Design
{
    internal class ViewNode : BrowserNode
    {
        public ViewNode(string name)
        {
            Name = name;
            // Each view gets its own empty list, ready for AddColumn.
            Columns = new List<ColumnNode>();
        }

        public override NodeKind Type
        {
            get { return NodeKind.View; }
        }

        public void AddColumn(ColumnNode column)
        {
            Columns.Add(column);
        }
    }
}
