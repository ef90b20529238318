/*
 * Resolves type names for the "vbscript" language, skipping parentless tokens, mapping its own
 * root onto the supplied context's root, and widening visits to members and children.
 */
namespace VelneNo.Syntax.Parsers
{
	internal class VBScriptParser : TypeNameResolver
	{
		public VBScriptParser(bool caseSensitive, ISyntaxView context) : base(caseSensitive, context)
		{
		}

		protected override bool IsSkippable(ISyntaxToken node)
		{
			// Tokens with no parent are skipped on top of whatever the base resolver skips.
			return base.IsSkippable(node) || node.GetParent() == null;
		}

		protected override ISyntaxToken ResolveRoot(ISyntaxView context, ISyntaxToken node)
		{
			// Only this resolver's own root is redirected; any other node falls back to base
			// resolution.
			if (node == base.GetContext().Root())
			{
				return context.Root();
			}
			return base.ResolveRoot(context, node);
		}

		protected override void VisitNode(INodeList list, ISyntaxToken node, string name, ParseFlags flags)
		{
			base.VisitNode(list, node, name, flags);
			if ((node.GetOptions() & ModifierFlags.Expandable) != 0)
			{
				this.VisitMembers(list, node, name, flags);
			}
			// Children of depth-8 nodes go back through this override, so they also get member
			// expansion.
			if (node.GetDepth() == 8 && node.HasChildren())
			{
				foreach (ISyntaxToken child in node.GetChildList())
				{
					this.VisitNode(list, child, name, flags);
				}
			}
		}

		protected override bool ShouldVisitChildren(ISyntaxToken node)
		{
			return base.ShouldVisitChildren(node) && node != base.GetContext().Root();
		}

		protected override bool MatchesLanguage(string language)
		{
			return language == "vbscript";
		}
	}
}
