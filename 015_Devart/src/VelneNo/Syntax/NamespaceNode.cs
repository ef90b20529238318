/*
 * A named tree node holding two lists, child blocks and leaf snippets, plus a reference to the
 * list that owns it, from which it walks upward to build a qualified name. The array accessors let
 * a serializer read and rebuild both lists; after each rebuild the node points every entry's owner
 * back at its own list, which QualifiedName and snippet display depend on. GetItems merges the two
 * lists for consumers that want one sequence, and CompareTo orders nodes by name ignoring case.
 */
namespace VelneNo.Syntax
{
    internal class NamespaceNode : VelneNo.Syntax.ISyntaxBlock, System.IComparable
    {
        private string name;
        
        private string alias;
        
        private int level;
        
        /// <summary>
        /// The list containing this node; null for a root, which is where QualifiedName stops.
        /// </summary>
        private VelneNo.Syntax.ISyntaxBlockList owner;
        
        private VelneNo.Syntax.ISyntaxBlockList children;
        
        private VelneNo.Syntax.ISyntaxItemList snippets;
        
        public NamespaceNode()
        {
            this.name = System.String.Empty;
            this.alias = System.String.Empty;
            // Depth() reports -1 until Level assigns a value.
            this.level = (-1);
            // Both lists are created with this node as their owner, so each node starts with its
            // own empty lists.
            this.children = new VelneNo.Syntax.GroupItemList(this);
            this.snippets = new VelneNo.Syntax.LeafItemList(this);
        }
        
        protected void Name()
        {
            System.Collections.IEnumerator enumerator = ((System.Collections.IEnumerator)this.children.GetEnumerator());
            while (enumerator.MoveNext())
            {
                VelneNo.Syntax.ISyntaxBlock block = ((VelneNo.Syntax.ISyntaxBlock)enumerator.Current);
                // Points each child's owner at this node's children list; ChildArray calls this
                // after refilling the list so that children added from an array know their
                // container.
                block.Next(this.children);
            }
        }
        
        protected void Value()
        {
            System.Collections.IEnumerator enumerator = ((System.Collections.IEnumerator)this.snippets.GetEnumerator());
            while (enumerator.MoveNext())
            {
                VelneNo.Syntax.ISyntaxItem item = ((VelneNo.Syntax.ISyntaxItem)enumerator.Current);
                // Sets each snippet's containing list to this node's snippets, which
                // Snippet.DisplayText consults when choosing its separator.
                item.Children(this.snippets);
            }
        }
        
        public NamespaceNode(VelneNo.Syntax.ISyntaxBlockList owner) : 
                this()
        {
            this.owner = owner;
        }
        
        public virtual int CompareTo(object obj)
        {
            if ((obj is VelneNo.Syntax.ISyntaxBlock))
            {
                // Case-insensitive, so names System and system compare equal; any argument that is
                // not an ISyntaxBlock, including null, throws ArgumentException.
                return System.String.Compare(this.name, ((VelneNo.Syntax.ISyntaxBlock)(obj)).Name(), true);
            }
            throw new System.ArgumentException();
        }
        
        public VelneNo.Syntax.ISyntaxBlockList Next()
        {
            return this.owner;
        }
        
        public void Next(VelneNo.Syntax.ISyntaxBlockList value)
        {
            this.owner = value;
        }
        
        public string QualifiedName()
        {
            string result = System.String.Empty;
            VelneNo.Syntax.ISyntaxBlock next;
            for (VelneNo.Syntax.ISyntaxBlock block = this; (block != null); block = next)
            {
                // Each step prepends the block's name and the LexerConstants.a2 string; for node B
                // whose owner list's Last() yields A, which has no owner, result goes B, then A +
                // a2 + B. The walk ends when a block has no owner list or that list's Last()
                // returns null.
                result = ((result == System.String.Empty) ? block.Name() : ((block.Name() + VelneNo.Syntax.LexerConstants.a2) + result));
                next = ((block.Next() != null) ? block.Next().Last() : null);
            }
            // A trailing a2 is added only when some name was collected, so the example ends as A +
            // a2 + B + a2, while a chain of empty names yields an empty string.
            if ((result != System.String.Empty))
            {
                result = (result + VelneNo.Syntax.LexerConstants.a2);
            }
            return result;
        }
        
        string VelneNo.Syntax.ISyntaxBlock.Value()
        {
            return this.QualifiedName();
        }
        
        public string Start()
        {
            return this.name;
        }
        
        string VelneNo.Syntax.ISyntaxBlock.Name()
        {
            return this.Start();
        }
        
        public void Name(string value)
        {
            this.name = value;
        }
        
        public string Finish()
        {
            return this.alias;
        }
        
        string VelneNo.Syntax.ISyntaxBlock.Alias()
        {
            return this.Finish();
        }
        
        public void Alias(string value)
        {
            this.alias = value;
        }
        
        public int Depth()
        {
            return this.level;
        }
        
        int VelneNo.Syntax.ISyntaxBlock.d()
        {
            return this.Depth();
        }
        
        public void Level(int value)
        {
            this.level = value;
        }
        
        public VelneNo.Syntax.IStreamableList GetItems()
        {
            // With no children the live snippets list itself is returned, and with no snippets the
            // live children list, so changes to those results change this node; when both are
            // empty the snippets list is returned.
            if ((this.children.Count == 0))
            {
                return this.snippets;
            }
            if ((this.snippets.Count == 0))
            {
                return this.children;
            }
            // Only when both lists have entries is a new RootNodeList built, snippets first and
            // children after, so two snippets and one child give three entries in that order.
            VelneNo.Syntax.IStreamableList items = new VelneNo.Syntax.RootNodeList(this);
            System.Collections.IEnumerator enumerator = ((System.Collections.IEnumerator)this.snippets.GetEnumerator());
            while (enumerator.MoveNext())
            {
                VelneNo.Syntax.ISyntaxItem item = ((VelneNo.Syntax.ISyntaxItem)enumerator.Current);
                items.Add(item);
            }
            enumerator = ((System.Collections.IEnumerator)this.children.GetEnumerator());
            while (enumerator.MoveNext())
            {
                VelneNo.Syntax.ISyntaxBlock block = ((VelneNo.Syntax.ISyntaxBlock)enumerator.Current);
                items.Add(block);
            }
            return items;
        }
        
        public VelneNo.Syntax.ISyntaxBlockList Children()
        {
            return this.children;
        }
        
        VelneNo.Syntax.ISyntaxBlockList VelneNo.Syntax.ISyntaxBlock.Start()
        {
            return this.Children();
        }
        
        public VelneNo.Syntax.NamespaceNode[] ChildArray()
        {
            // The cast relies on children being the GroupItemList the constructor created.
            VelneNo.Syntax.NamespaceNode[] result = new VelneNo.Syntax.NamespaceNode[this.Children().Count + 1 - 1];
            ((VelneNo.Syntax.GroupItemList)(this.Children())).CopyTo(result);
            return result;
        }
        
        public void ChildArray(VelneNo.Syntax.NamespaceNode[] value)
        {
            // The list is cleared before value is read, so a null array throws after the children
            // are already gone.
            this.Children().Clear();
            VelneNo.Syntax.NamespaceNode[] items = value;
            for (int index = 0; (index < items.Length); index = (index + 1))
            {
                VelneNo.Syntax.NamespaceNode node = items[index];
                this.Children().Add(node);
            }
            this.Name();
        }
        
        public VelneNo.Syntax.ISyntaxItemList Snippets()
        {
            return this.snippets;
        }
        
        VelneNo.Syntax.ISyntaxItemList VelneNo.Syntax.ISyntaxBlock.Finish()
        {
            return this.Snippets();
        }
        
        public VelneNo.Syntax.Snippet[] SnippetArray()
        {
            VelneNo.Syntax.Snippet[] result = new VelneNo.Syntax.Snippet[this.Snippets().Count + 1 - 1];
            ((VelneNo.Syntax.LeafItemList)(this.Snippets())).CopyTo(result);
            return result;
        }
        
        public void SnippetArray(VelneNo.Syntax.Snippet[] value)
        {
            this.Snippets().Clear();
            VelneNo.Syntax.Snippet[] items = value;
            for (int index = 0; (index < items.Length); index = (index + 1))
            {
                VelneNo.Syntax.Snippet snippet = items[index];
                this.Snippets().Add(snippet);
            }
            this.Value();
        }
    }
}
