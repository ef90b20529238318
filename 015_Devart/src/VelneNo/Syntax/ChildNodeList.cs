/*
 * An ArrayList of style providers that creates SyntaxPattern entries on demand and looks them up
 * by position or by Name. Appended patterns receive the document and this list, and take their
 * enabled state from the owning rule.
 */
namespace VelneNo.Syntax
{
    [System.Reflection.DefaultMemberAttribute("Item")]
    internal class ChildNodeList : System.Collections.ArrayList, VelneNo.Syntax.IWordList, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
    {
        private VelneNo.Syntax.ISyntaxOptions document;
        
        private VelneNo.Syntax.IHighlightRule rule;
        
        public ChildNodeList(VelneNo.Syntax.IHighlightRule rule, VelneNo.Syntax.ISyntaxOptions document)
        {
            this.document = document;
            this.rule = rule;
        }
        
        public VelneNo.Syntax.IStyleProvider Words()
        {
            VelneNo.Syntax.SyntaxPattern pattern = new VelneNo.Syntax.SyntaxPattern(this.document, this);
            // Enabled is false when no rule was given; otherwise it takes rule.GetGroupMap() once,
            // at creation time.
            pattern.Enabled = ((this.rule != null) 
                        && this.rule.GetGroupMap());
            this.Add(pattern);
            return pattern;
        }
        
        public VelneNo.Syntax.IStyleProvider WordAt(System.Int32 index)
        {
            // Unlike Words, the pattern comes from the parameterless constructor, so it gets
            // neither the document nor this list, and Enabled is not set here.
            VelneNo.Syntax.IStyleProvider pattern = new VelneNo.Syntax.SyntaxPattern();
            base.Insert(index, pattern);
            return pattern;
        }
        
        public VelneNo.Syntax.IStyleProvider WordNamed(string name)
        {
            // Linear scan that returns the first entry whose Name equals name under ordinal,
            // case-sensitive string equality, or null when none matches; an element that is not an
            // IStyleProvider makes the cast throw.
            System.Collections.IEnumerator enumerator = ((System.Collections.IEnumerator)this.GetEnumerator());
            while (enumerator.MoveNext())
            {
                VelneNo.Syntax.IStyleProvider provider = ((VelneNo.Syntax.IStyleProvider)enumerator.Current);
                if ((provider.Name == name))
                {
                    return provider;
                }
            }
            return null;
        }
        
        public VelneNo.Syntax.IStyleProvider Indexer(int index)
        {
            return ((VelneNo.Syntax.IStyleProvider)(base[index]));
        }
    }
}
