/*
 * Event data naming a node; the constructor fills only Sender and Name, leaving Value null and
 * Node at its default.
 */
namespace VelneNo.Syntax
{
    internal class NodeEventArgs : System.EventArgs
    {
        public object Sender;
        
        public string Name;
        
        public object Value;
        
        public VelneNo.Syntax.ParseFlags Node;
        
        public NodeEventArgs(object sender, string name)
        {
            this.Sender = sender;
            this.Name = name;
        }
    }
}
