/*
 * A style entry made of keyword, type, string and comment text plus a CharClass, whose Number
 * value is either an explicit display text or one composed from the parts.
 */
namespace VelneNo.Syntax
{
    internal class TypeDeclaration : VelneNo.Syntax.ISyntaxStyle
    {
        private VelneNo.Syntax.CharClass style;
        public string Keyword()
        {
            return this.keyword;
        }
        
        public void Keyword(string value)
        {
            this.keyword = value;
        }
        
        public string Type()
        {
            return this.type;
        }
        
        public void Type(string value)
        {
            this.type = value;
        }
        
        public string String()
        {
            return this.stringValue;
        }
        
        public void String(string value)
        {
            this.stringValue = value;
        }
        
        public string Comment()
        {
            return this.comment;
        }
        
        public void Comment(string value)
        {
            this.comment = value;
        }
        
        public virtual string Number()
        {
            // An explicit value wins whenever it is not the empty string; setting it to null makes
            // the getter return null.
            if ((this.displayText != System.String.Empty))
            {
                return this.displayText;
            }
            // Comment, Type and Keyword are joined with spaces and trimmed after each join, so an
            // empty Comment, Type "class" and Keyword "Foo" give "class Foo" with no stray spaces.
            return ((this.Comment() + " " + this.Type()).Trim() + " " + this.Keyword()).Trim();
        }
        
        public virtual void Number(string value)
        {
            this.displayText = value;
        }
        
        public VelneNo.Syntax.CharClass Style()
        {
            return this.style;
        }
        
        public void Style(VelneNo.Syntax.CharClass value)
        {
            this.style = value;
        }
        
        private string comment = System.String.Empty;
        
        private string keyword = System.String.Empty;
        
        private string stringValue = System.String.Empty;
        
        private string type = System.String.Empty;
        
        private string displayText = System.String.Empty;
        
        public TypeDeclaration()
        {
        }
    }
}
