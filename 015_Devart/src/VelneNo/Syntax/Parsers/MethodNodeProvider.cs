/*
 * A root-level list whose Clone returns a new MethodNode owned by this list, not a list copy.
 */
using VelneNo.Common;
namespace VelneNo.Syntax.Parsers
{
    internal class MethodNodeProvider : RootSyntaxNodeList
    {
        public override object Clone()
        {
            return new MethodNode(this);
        }
        public MethodNodeProvider()
        {
        }
    }
}
