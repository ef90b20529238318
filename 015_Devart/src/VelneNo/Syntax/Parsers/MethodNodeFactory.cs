/*
 * Clone hands out a new MethodNode owned by this list rather than a copy of the list.
 */
using VelneNo.Common;
namespace VelneNo.Syntax.Parsers
{
    internal class MethodNodeFactory : SyntaxNodeList
    {
        public override object Clone()
        {
            return new MethodNode(this);
        }
        public MethodNodeFactory()
        {
        }
    }
}
