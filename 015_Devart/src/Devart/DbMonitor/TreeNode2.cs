/*
 * Tree node with selection and open flags whose Parent setter also registers the node in the new
 * parent's Children list. The two Find methods walk upward from the parent past every selected or
 * active ancestor.
 */
using System;
using System.Collections.Generic;

namespace Devart.DbMonitor
{
    internal class TreeNode2
    {
        private string text;
        private bool isSelected;
        private bool isOpen;
        private bool isReadOnly;
        private TreeNode2 parent;
        private List<TreeNode2> children;

        public TreeNode2()
        {
            children = new List<TreeNode2>();
        }

        /// <summary>
        /// Starts at the parent, not this node, and returns the first ancestor that is not
        /// selected, or null; with unselected A above selected B above C, C returns A.
        /// </summary>
        public TreeNode2 FindOutermostSelected()
        {
            TreeNode2 node = Parent;
            while (node != null && node.IsSelected)
                node = node.Parent;
            return node;
        }

        /// <summary>
        /// Same walk as above, but it passes ancestors that are selected or open.
        /// </summary>
        public TreeNode2 FindOutermostActive()
        {
            TreeNode2 node = Parent;
            while (node != null && node.IsActive)
                node = node.Parent;
            return node;
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; }
        }

        public bool IsOpen
        {
            get { return isOpen; }
            set { isOpen = value; }
        }

        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set { isReadOnly = value; }
        }

        internal TreeNode2 Parent
        {
            get { return parent; }
            set
            {
                // Reassigning the current parent does nothing, so the node is not added to its
                // Children twice; setting null on a node that has a parent throws, while null on a
                // root is ignored.
                if (parent != value)
                {
                    if (value == null)
                        throw new ArgumentNullException("Parent");
                    parent = value;
                    parent.Children.Add(this);
                }
            }
        }

        internal List<TreeNode2> Children
        {
            get { return children; }
            set { children = value; }
        }

        public bool IsActive
        {
            // True when the node is selected, open, or both.
            get { return IsSelected | IsOpen; }
        }
    }
}
