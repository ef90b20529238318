/*
 * Holds one ErrorLevel value as a delimiter rule; it keeps the type's default value until
 * Pattern(value) sets it.
 */
namespace VelneNo.Syntax
{
    internal class SnippetRef : VelneNo.Syntax.IDelimiterRule
    {
        private VelneNo.Syntax.ErrorLevel pattern;
        
        public SnippetRef()
        {
        }
        
        public VelneNo.Syntax.ErrorLevel Pattern()
        {
            return this.pattern;
        }
        
        public void Pattern(VelneNo.Syntax.ErrorLevel value)
        {
            this.pattern = value;
        }
    }
}
