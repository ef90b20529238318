/*
 * Represents one named, typed column in a schema tree, reported as NodeType.Column.
 */
namespace Devart.SSIS.Common.Design
{
	internal class ColumnNode : SchemaNode
	{
		public ColumnNode(string name, string datatype)
		{
			Name = name;
			DataType = datatype;
		}

		public override NodeType Type
		{
			get { return NodeType.Column; }
		}
	}
}
