/*
 * A leaf in the browser tree that keeps a column's name and data type text exactly as passed.
 */
namespace Devart.SSIS.Common.Design
{
    internal class ColumnNode : BrowserNode
    {
        public ColumnNode(string name, string datatype)
        {
            Name = name;
            DataType = datatype;
        }

        public override NodeKind Type
        {
            get { return NodeKind.Column; }
        }
    }
}
