/*
 * Four snippet label strings with CopyFrom to take all four from another ISyntaxLabels; text
 * defaults to LexerConstants.a1 while start, end and separator default to empty.
 */
namespace VelneNo.Syntax
{
    internal class SnippetSettings : VelneNo.Syntax.ISyntaxLabels
    {
        private string text = VelneNo.Syntax.LexerConstants.a1;
        
        private string start = System.String.Empty;
        
        private string end = System.String.Empty;
        
        private string separator = System.String.Empty;
        
        public SnippetSettings()
        {
        }
        
        public void CopyFrom(VelneNo.Syntax.ISyntaxLabels source)
        {
            // Copies values one by one, so this object keeps its identity and holders of a
            // reference to it, such as a Snippet, see the new values.
            this.Text(source.Text());
            this.Start(source.Start());
            this.End(source.End());
            this.Separator(source.Separator());
        }
        
        public string Text()
        {
            return this.text;
        }
        
        public void Text(string value)
        {
            this.text = value;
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
        
        public string Separator()
        {
            return this.separator;
        }
        
        public void Separator(string value)
        {
            this.separator = value;
        }
    }
}
