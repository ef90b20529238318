/*
 * A root-level list whose Clone returns a new ParameterNode owned by this list, not a list copy.
 */
using VelneNo.Common;
namespace VelneNo.Syntax.Parsers
{
    internal class ParameterNodeProvider : RootSyntaxNodeList
    {
        public override object Clone()
        {
            return new ParameterNode(this);
        }
        public ParameterNodeProvider()
        {
        }
    }
}
