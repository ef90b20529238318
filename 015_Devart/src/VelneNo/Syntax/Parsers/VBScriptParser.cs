namespace VelneNo.Syntax.Parsers
{
	internal class VBScriptParser : TypeNameResolver
	{
		public VBScriptParser(bool caseSensitive, ParserContext context) : base(caseSensitive, context)
		{
		}

		protected override bool IsSkippable(DocNode node)
		{
			// Nodes without a declaration are also skipped.
			return base.IsSkippable(node) || node.GetDeclaration() == null;
		}

		protected override DocNode ResolveRoot(ParserContext context, DocNode node)
		{
			// Only the parser's own root is remapped to the given context's root; every other node
			// goes to the base resolution.
			if (node == base.GetContext().GetRoot())
			{
				return context.GetRoot();
			}
			return base.ResolveRoot(context, node);
		}

		protected override void VisitNode(CompletionList list, DocNode node, string name, LookupFlags flags)
		{
			base.VisitNode(list, node, name, flags);
			if ((node.GetModifiers() & ModifierFlags.Module) != 0)
			{
				this.VisitMembers(list, node, name, flags);
			}
			// Kind 8 nodes pass their children back through VisitNode, so each child also gets the
			// module-member and kind checks; the recursion stops only at childless nodes.
			if (node.GetKind() == 8 && node.HasChildren())
			{
				foreach (DocNode child in node.GetChildren())
				{
					this.VisitNode(list, child, name, flags);
				}
			}
		}

		protected override bool ShouldVisitChildren(DocNode node)
		{
			return base.ShouldVisitChildren(node) && node != base.GetContext().GetRoot();
		}

		protected override bool MatchesLanguage(string language)
		{
			return language == "vbscript";
		}
	}
}
