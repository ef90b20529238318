/*
 * A code snippet entry made of a header, member, name and pair lists, display settings, an order
 * number and an opaque data object, plus a link to the list that contains it. Most parts come in
 * two forms: a list accessor for the ISyntaxItem interface, and an array getter and setter for a
 * serializer, which rebuilds the list by clearing it and adding the array's items. The header and
 * settings objects are never replaced after construction; their setters copy values into them.
 * DisplayText combines header fields into the text shown to users.
 */
namespace VelneNo.Syntax
{
    internal class Snippet : VelneNo.Syntax.ISyntaxItem, System.IComparable
    {
        private object data;
        
        /// <summary>
        /// The containing list, assigned through Children(list) by SnippetCollection and
        /// NamespaceNode after they fill a list; DisplayText reads it to pick a separator.
        /// </summary>
        private VelneNo.Syntax.ISyntaxItemList parent;
        
        private VelneNo.Syntax.ISyntaxElement header = new VelneNo.Syntax.SnippetInfo();
        
        private VelneNo.Syntax.ILexerSetList members = new VelneNo.Syntax.MemberList();
        
        private VelneNo.Syntax.INameHolderList names = new VelneNo.Syntax.NameList();
        
        private VelneNo.Syntax.IPairHolderList pairs = new VelneNo.Syntax.PairList();
        
        private VelneNo.Syntax.ISyntaxLabels settings = new VelneNo.Syntax.SnippetSettings();
        
        /// <summary>
        /// Order() reports -1 until Depth(int) assigns a value.
        /// </summary>
        private int order = (-1);
        
        public Snippet()
        {
        }
        
        public Snippet(VelneNo.Syntax.ISyntaxItemList parent) : 
                this()
        {
            this.parent = parent;
        }
        
        public VelneNo.Syntax.ISyntaxItemList Parent()
        {
            return this.parent;
        }
        
        VelneNo.Syntax.ISyntaxItemList VelneNo.Syntax.ISyntaxItem.Children()
        {
            return this.Parent();
        }
        
        public void Children(VelneNo.Syntax.ISyntaxItemList value)
        {
            this.parent = value;
        }
        
        public virtual int CompareTo(object obj)
        {
            if ((obj is VelneNo.Syntax.ISyntaxItem))
            {
                // Both sides use the header Id, because ISyntaxItem.Parent() returns the header
                // here; Ids Abc and abc compare equal, and a non-ISyntaxItem argument, including
                // null, throws ArgumentException.
                return System.String.Compare(this.Kind().Id(), ((VelneNo.Syntax.ISyntaxItem)(obj)).Parent().Id(), true);
            }
            throw new System.ArgumentException();
        }
        
        public VelneNo.Syntax.ISyntaxElement Kind()
        {
            return this.header;
        }
        
        VelneNo.Syntax.ISyntaxElement VelneNo.Syntax.ISyntaxItem.Parent()
        {
            return this.Kind();
        }
        
        public void Parent(VelneNo.Syntax.ISyntaxElement value)
        {
            // CopyFrom writes values into the existing header, so references obtained earlier from
            // Kind() or Options() stay valid and see the new values.
            this.header.CopyFrom(value);
        }
        
        public VelneNo.Syntax.SnippetInfo Options()
        {
            // The cast holds because header is only ever the SnippetInfo created by its
            // initializer.
            return ((VelneNo.Syntax.SnippetInfo)(this.header));
        }
        
        public void HeaderInfo(VelneNo.Syntax.SnippetInfo value)
        {
            this.header.CopyFrom(((VelneNo.Syntax.ISyntaxElement)(value)));
        }
        
        public VelneNo.Syntax.ILexerSetList Flags()
        {
            return this.members;
        }
        
        VelneNo.Syntax.ILexerSetList VelneNo.Syntax.ISyntaxItem.Kind()
        {
            return this.Flags();
        }
        
        public VelneNo.Syntax.SnippetMember[] Rule()
        {
            VelneNo.Syntax.SnippetMember[] result = new VelneNo.Syntax.SnippetMember[this.Flags().Count + 1 - 1];
            ((VelneNo.Syntax.MemberList)(this.Flags())).CopyTo(result);
            return result;
        }
        
        public void Members(VelneNo.Syntax.SnippetMember[] value)
        {
            // Clearing happens before value is read, so a null array throws with the members
            // already removed; Names and Pairs follow the same order.
            this.members.Clear();
            VelneNo.Syntax.SnippetMember[] items = value;
            for (int index = 0; (index < items.Length); index = (index + 1))
            {
                VelneNo.Syntax.SnippetMember member = items[index];
                this.Flags().Add(member);
            }
        }
        
        public VelneNo.Syntax.INameHolderList Text()
        {
            return this.names;
        }
        
        VelneNo.Syntax.INameHolderList VelneNo.Syntax.ISyntaxItem.Options()
        {
            return this.Text();
        }
        
        public VelneNo.Syntax.NameItem[] Depth()
        {
            VelneNo.Syntax.NameItem[] result = new VelneNo.Syntax.NameItem[this.Text().Count + 1 - 1];
            ((VelneNo.Syntax.NameList)(this.Text())).CopyTo(result);
            return result;
        }
        
        public void Names(VelneNo.Syntax.NameItem[] value)
        {
            this.names.Clear();
            VelneNo.Syntax.NameItem[] items = value;
            for (int index = 0; (index < items.Length); index = (index + 1))
            {
                VelneNo.Syntax.NameItem name = items[index];
                this.Text().Add(name);
            }
        }
        
        public VelneNo.Syntax.IPairHolderList Tag()
        {
            return this.pairs;
        }
        
        VelneNo.Syntax.IPairHolderList VelneNo.Syntax.ISyntaxItem.Flags()
        {
            return this.Tag();
        }
        
        /// <summary>
        /// This public Children() returns a copy of the pairs, not the containing list, which is
        /// reached through ISyntaxItem.Children().
        /// </summary>
        public VelneNo.Syntax.PairItem[] Children()
        {
            VelneNo.Syntax.PairItem[] result = new VelneNo.Syntax.PairItem[this.Tag().Count + 1 - 1];
            ((VelneNo.Syntax.PairList)(this.Tag())).CopyTo(result);
            return result;
        }
        
        public void Pairs(VelneNo.Syntax.PairItem[] value)
        {
            this.pairs.Clear();
            VelneNo.Syntax.PairItem[] items = value;
            for (int index = 0; (index < items.Length); index = (index + 1))
            {
                VelneNo.Syntax.PairItem pair = items[index];
                this.Tag().Add(pair);
            }
        }
        
        public VelneNo.Syntax.ISyntaxLabels Settings()
        {
            return this.settings;
        }
        
        VelneNo.Syntax.ISyntaxLabels VelneNo.Syntax.ISyntaxItem.Rule()
        {
            return this.Settings();
        }
        
        public void Rule(VelneNo.Syntax.ISyntaxLabels value)
        {
            // Copies into the existing settings object rather than replacing it.
            this.settings.CopyFrom(value);
        }
        
        public VelneNo.Syntax.SnippetSettings SettingsInfo()
        {
            return ((VelneNo.Syntax.SnippetSettings)(this.settings));
        }
        
        public void SettingsInfo(VelneNo.Syntax.SnippetSettings value)
        {
            this.settings.CopyFrom(((VelneNo.Syntax.ISyntaxLabels)(value)));
        }
        
        public string DisplayText()
        {
            string text = this.header.Open();
            // A null or empty Body leaves the text as the header's Open value alone.
            if (((this.header.Body() != null) 
                        && (this.header.Body() != System.String.Empty)))
            {
                // The separator is LexerConstants.a0 when the containing list exists and reports
                // IsSorted(), otherwise a CRLF line break; the Body is then placed through the
                // localized ShortcutFormat pattern.
                text = ((text + ((this.parent != null) 
                                    && this.parent.IsSorted() ? VelneNo.Syntax.LexerConstants.a0 : "\r\n")) + System.String.Format(VelneNo.Common.LocalizedStrings.ShortcutFormat, this.header.Body()));
            }
            // Trim drops leading and trailing whitespace, so an Open of "  for " with no Body
            // gives "for".
            return text.Trim();
        }
        
        string VelneNo.Syntax.ISyntaxItem.Text()
        {
            return this.DisplayText();
        }
        
        public int Order()
        {
            return this.order;
        }
        
        int VelneNo.Syntax.ISyntaxItem.Depth()
        {
            return this.Order();
        }
        
        public void Depth(int value)
        {
            this.order = value;
        }
        
        public object Data()
        {
            return this.data;
        }
        
        object VelneNo.Syntax.ISyntaxItem.Tag()
        {
            return this.Data();
        }
        
        public void Data(object value)
        {
            this.data = value;
        }
        
        void VelneNo.Syntax.ISyntaxItem.Tag(object value)
        {
            this.Data(value);
        }
    }
}
