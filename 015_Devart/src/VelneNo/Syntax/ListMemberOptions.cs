/*
 * XML-serializable holder for member-list settings that works in two modes. With no SyntaxNodeList
 * attached, the five flags and the node array live in its own fields; once a list is attached,
 * getters read the list and setters write both the field and the list. SetList attaches a list and
 * then pushes every stored value into it, items first, so values set before attachment, such as
 * during XML deserialization, reach the list. Because setters keep the fields current, a later
 * SetList replays them onto the new list and overwrites what that list held.
 */
namespace VelneNo.Syntax
{
    [System.Xml.Serialization.XmlRootAttribute("ListMembersCollection")]
    internal partial class ListMemberOptions
    {
        private bool showFields;
        private bool showEvents;
        private bool showProperties;
        private bool showNamespaces;
        private bool showMethods;
        /// <summary>
        /// The attached list; null until the list constructor or SetList supplies one, and the
        /// getters read the fields only while it is null.
        /// </summary>
        private VelneNo.Syntax.SyntaxNodeList fol;
        /// <summary>
        /// Node array kept for the detached state and replayed by SetList.
        /// </summary>
        private VelneNo.Syntax.SyntaxNode[] fom;
        public ListMemberOptions()
        {
        }
        
        public ListMemberOptions(VelneNo.Syntax.SyntaxNodeList list) : 
                this()
        {
            this.fol = list;
        }
        
        public virtual void SetList(VelneNo.Syntax.SyntaxNodeList list)
        {
            this.fol = list;
            // Items runs first and clears the list before adding nodes; a null fom with a list
            // attached throws NullReferenceException inside Items.
            this.Items(this.fom);
            this.ShowFields(this.showFields);
            this.ShowEvents(this.showEvents);
            this.ShowProperties(this.showProperties);
            this.ShowNamespaces(this.showNamespaces);
            this.ShowMethods(this.showMethods);
        }
        
        /// <summary>
        /// The flags map to list members with unrelated names; keep each getter paired with its
        /// setter: IsSorted3 with IsSorted2, GetCanInsert with SetCanInsert, GetReadOnly with
        /// IsReadOnly, SelectedIndex with ShowHeader, and GetCanMove with AllowEdit.
        /// </summary>
        public bool ShowMethods()
        {
            if ((this.fol == null))
            {
                return this.showMethods;
            }
            return this.fol.IsSorted3();
        }
        
        public void ShowMethods(bool value)
        {
            this.showMethods = value;
            if ((this.fol != null))
            {
                this.fol.IsSorted2(value);
            }
        }
        
        public bool ShowFields()
        {
            if ((this.fol == null))
            {
                return this.showFields;
            }
            return this.fol.GetCanInsert();
        }
        
        public void ShowFields(bool value)
        {
            this.showFields = value;
            if ((this.fol != null))
            {
                this.fol.SetCanInsert(value);
            }
        }
        
        public bool ShowEvents()
        {
            if ((this.fol == null))
            {
                return this.showEvents;
            }
            return this.fol.GetReadOnly();
        }
        
        public void ShowEvents(bool value)
        {
            this.showEvents = value;
            if ((this.fol != null))
            {
                this.fol.IsReadOnly(value);
            }
        }
        
        public bool ShowProperties()
        {
            if ((this.fol == null))
            {
                return this.showProperties;
            }
            return this.fol.SelectedIndex();
        }
        
        public void ShowProperties(bool value)
        {
            this.showProperties = value;
            if ((this.fol != null))
            {
                this.fol.ShowHeader(value);
            }
        }
        
        public bool ShowNamespaces()
        {
            if ((this.fol == null))
            {
                return this.showNamespaces;
            }
            return this.fol.GetCanMove();
        }
        
        public void ShowNamespaces(bool value)
        {
            this.showNamespaces = value;
            if ((this.fol != null))
            {
                this.fol.AllowEdit(value);
            }
        }
        
        public VelneNo.Syntax.SyntaxNode[] Items()
        {
            if ((this.fol != null))
            {
                // Returns a fresh array sized to the list's Count, so editing it leaves the list
                // unchanged; while detached the stored array itself is returned.
                VelneNo.Syntax.SyntaxNode[] result = new VelneNo.Syntax.SyntaxNode[this.fol.Count + 1 - 1];
                this.fol.CopyTo(result);
                return result;
            }
            return this.fom;
        }
        
        public void Items(VelneNo.Syntax.SyntaxNode[] value)
        {
            this.fom = value;
            if ((this.fol != null))
            {
                // The list is cleared before the loop, so a null value throws after the list is
                // already emptied; with a three-node array the list ends holding exactly those
                // three nodes in array order.
                this.fol.Clear();
                VelneNo.Syntax.SyntaxNode[] items = value;
                for (int index = 0; (index < items.Length); index = (index + 1))
                {
                    VelneNo.Syntax.SyntaxNode node = items[index];
                    this.fol.Add(node);
                }
            }
        }
    }
}
