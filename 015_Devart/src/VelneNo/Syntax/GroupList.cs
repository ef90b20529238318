/*
 * An ArrayList of highlight rules built as PatternFilter objects for one ISyntaxOptions owner,
 * with lookup by position or by pattern string.
 */
namespace VelneNo.Syntax
{
    [System.Reflection.DefaultMemberAttribute("Item")]
    internal class GroupList : System.Collections.ArrayList, VelneNo.Syntax.ITokenList
    {
        private VelneNo.Syntax.ISyntaxOptions owner;
        
        public GroupList(VelneNo.Syntax.ISyntaxOptions owner)
        {
            this.owner = owner;
        }
        
        public VelneNo.Syntax.IHighlightRule Tokens()
        {
            // Only appended filters are tied to the owner; TokenAt uses the parameterless
            // constructor.
            VelneNo.Syntax.PatternFilter filter = new VelneNo.Syntax.PatternFilter(this.owner);
            this.Add(filter);
            return filter;
        }
        
        public VelneNo.Syntax.IHighlightRule TokenAt(System.Int32 index)
        {
            VelneNo.Syntax.IHighlightRule filter = new VelneNo.Syntax.PatternFilter();
            base.Insert(index, filter);
            return filter;
        }
        
        public VelneNo.Syntax.IHighlightRule TokenNamed(string pattern)
        {
            // Returns the first filter whose get_Pattern() equals pattern by ordinal comparison,
            // or null; a later filter with the same pattern is never reached.
            System.Collections.IEnumerator enumerator = ((System.Collections.IEnumerator)this.GetEnumerator());
            while (enumerator.MoveNext())
            {
                VelneNo.Syntax.IHighlightRule filter = ((VelneNo.Syntax.IHighlightRule)enumerator.Current);
                if ((filter.get_Pattern() == pattern))
                {
                    return filter;
                }
            }
            return null;
        }
        
        public VelneNo.Syntax.IHighlightRule Indexer(int index)
        {
            // An out-of-range index throws ArgumentOutOfRangeException from ArrayList.
            return ((VelneNo.Syntax.IHighlightRule)(base[index]));
        }
    }
}
