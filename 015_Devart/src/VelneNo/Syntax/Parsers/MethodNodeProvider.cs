using VelneNo.Common;
namespace VelneNo.Syntax.Parsers
{
    internal class MethodNodeProvider : RootSyntaxNodeList
    {
        /// <summary>
        /// This root list produces MethodNode items owned by itself.
        /// </summary>
        public override INode Clone()
        {
            return new MethodNode(this);
        }
        public MethodNodeProvider()
        {
        }
    }
}
