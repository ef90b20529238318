/*
 * Event data carrying the sender and a name; NewName stays null until a handler or caller sets it.
 */
namespace VelneNo.Syntax
{
    internal class NameEventArgs : System.EventArgs
    {
        public object Sender;
        
        public string Name;
        
        public string NewName;
        
        public NameEventArgs(object sender, string name)
        {
            this.Sender = sender;
            this.Name = name;
        }
    }
}
