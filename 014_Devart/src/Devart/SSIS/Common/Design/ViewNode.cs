/*
 * Builds a view node that works like the table node: it starts with an empty column list,
 * AddColumn appends to it, and it reports NodeType.View.
 */
using System.Collections.Generic;

namespace Devart.SSIS.Common.Design
{
	internal class ViewNode : SchemaNode
	{
		public ViewNode(string name)
		{
			Name = name;
			Columns = new List<ColumnNode>();
		}

		public override NodeType Type
		{
			get { return NodeType.View; }
		}

		public void AddColumn(ColumnNode column)
		{
			Columns.Add(column);
		}
	}
}
