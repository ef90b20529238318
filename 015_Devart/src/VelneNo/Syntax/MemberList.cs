/*
 * An ArrayList of ILexerSets whose add methods create an empty SnippetMember, append it or insert
 * it at index, and return it for the caller to fill.
 */
namespace VelneNo.Syntax
{
    [System.Reflection.DefaultMemberAttribute("Item")]
    internal class MemberList : System.Collections.ArrayList, VelneNo.Syntax.ILexerSetList
    {
        public MemberList()
        {
        }
        
        public VelneNo.Syntax.ILexerSets LexerSets()
        {
            VelneNo.Syntax.ILexerSets member = new VelneNo.Syntax.SnippetMember();
            base.Add(member);
            return member;
        }
        
        public VelneNo.Syntax.ILexerSets LexerSetAt(System.Int32 index)
        {
            VelneNo.Syntax.ILexerSets member = new VelneNo.Syntax.SnippetMember();
            base.Insert(index, member);
            return member;
        }
        
        public VelneNo.Syntax.ILexerSets Indexer(int index)
        {
            // Throws InvalidCastException for an element that is not an ILexerSets.
            return ((VelneNo.Syntax.ILexerSets)(base[index]));
        }
    }
}
