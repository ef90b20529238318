/*
 * Keeps a tree of syntax tokens under one TextNode root together with a stack of open tokens.
 * Callers push tokens as they open and pop them as they close, and Top gives the innermost open
 * token, or the root when nothing is open. Region removal and position updates go to the root with
 * a comparer that orders tokens by start point, while Find descends the tree with a comparer the
 * caller supplies.
 */
namespace VelneNo.Syntax
{
    internal class TreeStack : VelneNo.Syntax.ISyntaxView
    {
        private VelneNo.Syntax.ISyntaxToken root;
        
        private System.Collections.ArrayList stack;
        
        private System.Collections.IComparer comparer;
        
        public TreeStack()
        {
            this.stack = new System.Collections.ArrayList();
            this.root = new VelneNo.Syntax.TextNode();
            this.comparer = new VelneNo.Syntax.TreeStack.PointComparer();
        }
        
        /// <summary>
        /// Delegates to the root using the point comparer; both assume the root is a
        /// TextNode.
        /// </summary>
        public void RemoveRegion(System.Drawing.Rectangle rect)
        {
            ((VelneNo.Syntax.TextNode)(this.root)).RemoveIntersecting(rect, this.comparer);
        }
        
        public void UpdatePositions(int startX, int startY, int endX, int endY, VelneNo.Syntax.TokenKind kind)
        {
            ((VelneNo.Syntax.TextNode)(this.root)).MoveWithin(startX, startY, endX, endY, this.comparer);
        }
        
        public void Push(VelneNo.Syntax.ISyntaxToken token)
        {
            this.stack.Add(token);
        }
        
        public VelneNo.Syntax.ISyntaxToken Refresh()
        {
            // Pops the top entry; an empty stack returns null and leaves the stack as it was.
            VelneNo.Syntax.ISyntaxToken token = ((this.stack.Count > 0) ? (this.stack[(this.stack.Count - 1)] as VelneNo.Syntax.ISyntaxToken) : null);
            if ((token != null))
            {
                this.stack.RemoveAt((this.stack.Count - 1));
            }
            return token;
        }
        
        /// <summary>
        /// ISyntaxView.Clear maps to a pop, while ISyntaxView.Refresh below maps to a full reset.
        /// </summary>
        VelneNo.Syntax.ISyntaxToken VelneNo.Syntax.ISyntaxView.Clear()
        {
            return this.Refresh();
        }
        
        public void Sort(System.Collections.IComparer nodeComparer)
        {
            this.Root().SortChildren(nodeComparer);
        }
        
        public void Clear()
        {
            // Resets both the tree and the stack, so Top returns the root afterwards.
            this.root.Clear();
            this.stack.Clear();
        }
        
        void VelneNo.Syntax.ISyntaxView.Refresh()
        {
            this.Clear();
        }
        
        public VelneNo.Syntax.ISyntaxToken Find(object key, System.Collections.IComparer nodeComparer)
        {
            VelneNo.Syntax.ISyntaxToken node = this.Root();
            VelneNo.Syntax.ISyntaxToken found = null;
            // Each step asks the current node for a child matching key, and the last node reached
            // is returned, so a key that matches no child of the root returns the root itself
            // rather than null.
            for (; (node != null); node = node.FindChild(key, nodeComparer))
            {
                found = node;
            }
            return found;
        }
        
        public VelneNo.Syntax.ISyntaxToken Root()
        {
            return this.root;
        }
        
        public VelneNo.Syntax.ISyntaxToken Top()
        {
            if ((this.stack.Count <= 0))
            {
                return this.root;
            }
            return (this.stack[(this.stack.Count - 1)] as VelneNo.Syntax.ISyntaxToken);
        }
        
        private class PointComparer : System.Collections.IComparer
        {
            public int Compare(object x, object y)
            {
                // x must be a token and y a boxed Point; other types throw InvalidCastException.
                System.Drawing.Point first = ((VelneNo.Syntax.ISyntaxToken)(x)).GetBounds().a();
                System.Drawing.Point second = ((System.Drawing.Point)(y));
                // Orders by line, then column: a token starting at (5,2) against point (3,2) gives
                // a Y difference of 0, then an X difference of 2, so a positive result.
                int result = (first.Y - second.Y);
                if ((result == 0))
                {
                    result = (first.X - second.X);
                }
                return result;
            }
        }
    }
}
