/*
 * A mutable start and end string pair implementing IPairHolder; both begin empty rather than null,
 * and each setter stores its value unchanged.
 */
namespace VelneNo.Syntax
{
    internal class PairItem : VelneNo.Syntax.IPairHolder
    {
        private string start = System.String.Empty;
        
        private string end = System.String.Empty;
        
        public PairItem()
        {
        }
        
        public string Start()
        {
            return this.start;
        }
        
        public void Start(string value)
        {
            this.start = value;
        }
        
        public string End()
        {
            return this.end;
        }
        
        public void End(string value)
        {
            this.end = value;
        }
    }
}
