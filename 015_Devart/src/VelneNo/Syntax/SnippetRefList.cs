/*
 * An ArrayList of delimiter rules whose add methods create an empty SnippetRef, append or insert
 * it, and return it so the caller can set its Pattern.
 */
namespace VelneNo.Syntax
{
    [System.Reflection.DefaultMemberAttribute("Item")]
    internal class SnippetRefList : System.Collections.ArrayList, VelneNo.Syntax.IDelimiterRuleList
    {
        public SnippetRefList()
        {
        }
        
        public VelneNo.Syntax.IDelimiterRule Rules()
        {
            VelneNo.Syntax.IDelimiterRule rule = new VelneNo.Syntax.SnippetRef();
            base.Add(rule);
            return rule;
        }
        
        public VelneNo.Syntax.IDelimiterRule RuleAt(System.Int32 index)
        {
            VelneNo.Syntax.IDelimiterRule rule = new VelneNo.Syntax.SnippetRef();
            base.Insert(index, rule);
            return rule;
        }
        
        public VelneNo.Syntax.IDelimiterRule Indexer(int index)
        {
            // Uses as, so an element that is not an IDelimiterRule yields null instead of
            // throwing.
            return (base[index] as VelneNo.Syntax.IDelimiterRule);
        }
    }
}
