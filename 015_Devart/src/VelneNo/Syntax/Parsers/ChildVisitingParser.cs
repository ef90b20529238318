/*
 * Extends the base parser so that nodes without a parent are skipped, its own context's root
 * resolves to the root of the supplied context, and visiting a node can also walk that node's
 * members and children.
 */
namespace VelneNo.Syntax.Parsers
{
    internal class ChildVisitingParser : ParserBase
    {
        public ChildVisitingParser(bool inherited, ISyntaxView context) : base(inherited, context)
        {
        }
        protected override bool ShouldSkipNode(ISyntaxToken node)
        {
            // Any node the base rules keep is still skipped when it has no parent.
            return base.ShouldSkipNode(node) || node.GetParent() == null;
        }
        protected override ISyntaxToken ResolveSubstitute(ISyntaxView context, ISyntaxToken node)
        {
            if (node == this.GetContext().Root())
            {
                return context.Root();
            }
            return base.ResolveSubstitute(context, node);
        }
        protected override void VisitNode(INodeList list, ISyntaxToken node, string prefix, ParseFlags flags)
        {
            base.VisitNode(list, node, prefix, flags);
            // Members are visited after the base visit, and only when the Expandable flag is set.
            if ((node.GetOptions() & ModifierFlags.Expandable) != 0)
            {
                this.VisitMembers(list, node, prefix, flags);
            }
            // Each child re-enters this override, so its own flag and depth are checked again.
            if (node.GetDepth() == 8 && node.HasChildren())
            {
                foreach (ISyntaxToken child in node.GetChildList())
                {
                    VisitNode(list, child, prefix, flags);
                }
            }
        }
    }
}
