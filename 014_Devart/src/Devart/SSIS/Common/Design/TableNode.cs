/*
 * Builds a table node in a schema tree; it starts with an empty column list, and AddColumn appends
 * to that list.
 */
using System.Collections.Generic;

namespace Devart.SSIS.Common.Design
{
	internal class TableNode : SchemaNode
	{
		public TableNode(string name)
		{
			Name = name;
			Columns = new List<ColumnNode>();
		}

		public override NodeType Type
		{
			get { return NodeType.Table; }
		}

		public void AddColumn(ColumnNode column)
        {
			Columns.Add(column);
		}
	}
}
