/*
 * Two node-list classes whose Clone overrides each return a new TypeNode, passing the current
 * instance to its constructor.
 */
namespace VelneNo.Syntax.Parsers
{
    internal class ExpressionRuleParser : RootSyntaxNodeList
    {
        public override object Clone()
        {
            return new TypeNode(this);
        }
    }

    internal class StatementRuleParser : SyntaxNodeList
    {
        public override object Clone()
        {
            return new TypeNode(this);
        }
    }
}
