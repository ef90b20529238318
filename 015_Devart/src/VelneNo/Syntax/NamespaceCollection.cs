/*
 * XML-serializable wrapper for a namespace array that keeps the array in a field until a
 * GroupItemList is attached. After that, reads come from the list's Images() and writes go to both
 * the field and the list's SetGroups. SetList replays the stored array into the newly attached
 * list.
 */
namespace VelneNo.Syntax
{
    [System.Xml.Serialization.XmlRootAttribute("CodeSnippetCollection")]
    internal partial class NamespaceCollection
    {
        private VelneNo.Syntax.NamespaceNode[] namespaces;
        private VelneNo.Syntax.GroupItemList fnf;
        
        public NamespaceCollection()
        {
        }
        
        public NamespaceCollection(VelneNo.Syntax.GroupItemList list) : 
                this()
        {
            this.fnf = list;
        }
        
        public virtual void SetList(VelneNo.Syntax.GroupItemList list)
        {
            this.fnf = list;
            this.Namespaces(this.namespaces);
        }
        
        public VelneNo.Syntax.NamespaceNode[] Namespaces()
        {
            if ((this.fnf == null))
            {
                return this.namespaces;
            }
            // Reads return whatever the attached list now holds, not the stored field.
            return this.fnf.Images();
        }
        
        public void Namespaces(VelneNo.Syntax.NamespaceNode[] value)
        {
            this.namespaces = value;
            if ((this.fnf != null))
            {
                this.fnf.SetGroups(value);
            }
        }
    }
}
