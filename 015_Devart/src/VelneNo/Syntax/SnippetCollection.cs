/*
 * XML-serializable wrapper for a snippet array that keeps it in a field until a LeafItemList is
 * attached. Afterwards reads copy the list into a new array and writes refill the list, and
 * SetList replays the stored array into the new list.
 */
namespace VelneNo.Syntax
{
    [System.Xml.Serialization.XmlRootAttribute("CodeSnippetCollection")]
    internal partial class SnippetCollection
    {
        private VelneNo.Syntax.Snippet[] snippets;
        private VelneNo.Syntax.LeafItemList fmx;
        
        public SnippetCollection()
        {
        }
        
        public SnippetCollection(VelneNo.Syntax.LeafItemList list) : 
                this()
        {
            this.fmx = list;
        }
        
        public virtual void SetList(VelneNo.Syntax.LeafItemList list)
        {
            this.fmx = list;
            this.Snippets(this.snippets);
        }
        
        public VelneNo.Syntax.Snippet[] Snippets()
        {
            if ((this.fmx != null))
            {
                VelneNo.Syntax.Snippet[] result = new VelneNo.Syntax.Snippet[this.fmx.Count + 1 - 1];
                this.fmx.CopyTo(result);
                return result;
            }
            return this.snippets;
        }
        
        public void Snippets(VelneNo.Syntax.Snippet[] value)
        {
            this.snippets = value;
            if ((this.fmx != null))
            {
                this.fmx.Clear();
                VelneNo.Syntax.Snippet[] items = value;
                for (int index = 0; (index < items.Length); index = (index + 1))
                {
                    VelneNo.Syntax.Snippet snippet = items[index];
                    this.fmx.Add(snippet);
                    // Each snippet's containing list is set to this list, which its DisplayText
                    // consults; while detached, no containing list is assigned.
                    snippet.Children(this.fmx);
                }
            }
        }
    }
}
