/*
 * Plain holder for one monitor tree entry: an id, display text, flags and an upward Parent link,
 * with no logic of its own.
 */
using Devart.Common;
namespace Devart.DbMonitor
{
    internal class TreeItem
    {
        private int id;
        private bool isExpanded;
        private string title;
        /// <summary>
        /// Typed with DbMonitorEventType, the same enum as the Kind field of QueryMessage.
        /// </summary>
        private DbMonitorEventType owner;
        private string label;
        private TreeItem parent;
        private bool isHidden;

        public TreeItem()
        {
        }

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { isExpanded = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        internal DbMonitorEventType Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        /// <summary>
        /// Only an upward link; no child list is kept, and assigning it has no side effects.
        /// </summary>
        internal TreeItem Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public bool IsHidden
        {
            get { return isHidden; }
            set { isHidden = value; }
        }
    }
}
