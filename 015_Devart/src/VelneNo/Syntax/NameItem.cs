/*
 * A mutable INameHolder whose name starts as an empty string rather than null; Name(value) stores
 * any value, including null.
 */
namespace VelneNo.Syntax
{
    internal class NameItem : VelneNo.Syntax.INameHolder
    {
        private string name = System.String.Empty;
        
        public NameItem()
        {
        }
        
        public string Name()
        {
            return this.name;
        }
        
        public void Name(string value)
        {
            this.name = value;
        }
    }
}
