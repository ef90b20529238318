/*
 * Clone hands out a new ParameterNode owned by this list rather than a copy of the list.
 */
using VelneNo.Common;
namespace VelneNo.Syntax.Parsers
{
    internal class ParameterNodeFactory : SyntaxNodeList
    {
        public override object Clone()
        {
            return new ParameterNode(this);
        }
        public ParameterNodeFactory()
        {
        }
    }
}
