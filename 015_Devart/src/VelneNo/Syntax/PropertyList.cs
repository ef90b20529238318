/*
 * An ArrayList of ITagSet entries whose add methods create a SnippetProperty, enabled and with
 * empty tags, then append or insert it and return it.
 */
namespace VelneNo.Syntax
{
    [System.Reflection.DefaultMemberAttribute("Item")]
    internal class PropertyList : System.Collections.ArrayList, VelneNo.Syntax.ITagSetList
    {
        public PropertyList()
        {
        }
        
        public VelneNo.Syntax.ITagSet TagSets()
        {
            VelneNo.Syntax.ITagSet property = new VelneNo.Syntax.SnippetProperty();
            base.Add(property);
            return property;
        }
        
        public VelneNo.Syntax.ITagSet TagSetAt(System.Int32 index)
        {
            VelneNo.Syntax.ITagSet property = new VelneNo.Syntax.SnippetProperty();
            // Inserting at Count appends; a larger or negative index throws
            // ArgumentOutOfRangeException.
            base.Insert(index, property);
            return property;
        }
        
        public VelneNo.Syntax.ITagSet Indexer(int index)
        {
            return ((VelneNo.Syntax.ITagSet)(base[index]));
        }
    }
}
