/*
 * A tag set for one snippet property with open, close, open-end, close-end and comment strings,
 * all starting empty, and an enabled flag that starts true.
 */
namespace VelneNo.Syntax
{
    internal class SnippetProperty : VelneNo.Syntax.ITagSet
    {
        private string openTag = System.String.Empty;
        
        private string closeTag = System.String.Empty;
        
        private string openEndTag = System.String.Empty;
        
        private string commentTag = System.String.Empty;
        
        private bool enabled = true;
        
        private string closeEndTag = System.String.Empty;
        
        public SnippetProperty()
        {
        }
        
        public string OpenTag()
        {
            return this.openTag;
        }
        
        public void OpenTag(string value)
        {
            this.openTag = value;
        }
        
        public string CloseTag()
        {
            return this.closeTag;
        }
        
        public void CloseTag(string value)
        {
            this.closeTag = value;
        }
        
        public string OpenEndTag()
        {
            return this.openEndTag;
        }
        
        public void OpenEndTag(string value)
        {
            this.openEndTag = value;
        }
        
        /// <summary>
        /// Public names and fields cross in the last three groups: CloseEndTag reads and writes
        /// commentTag, CommentTag() returns enabled while CommentTag(string) writes closeEndTag,
        /// and IsEnabled() returns closeEndTag while IsEnabled(bool) writes enabled.
        /// </summary>
        public string CloseEndTag()
        {
            return this.commentTag;
        }
        
        /// <summary>
        /// Through ITagSet the mapping lines up: CommentTag uses commentTag, IsEnabled uses enabled
        /// and CloseEndTag uses closeEndTag, so code going through the interface sees matching
        /// names.
        /// </summary>
        string VelneNo.Syntax.ITagSet.CommentTag()
        {
            return this.CloseEndTag();
        }
        
        public void CloseEndTag(string value)
        {
            this.commentTag = value;
        }
        
        void VelneNo.Syntax.ITagSet.CommentTag(string value)
        {
            this.CloseEndTag(value);
        }
        
        public bool CommentTag()
        {
            return this.enabled;
        }
        
        bool VelneNo.Syntax.ITagSet.IsEnabled()
        {
            return this.CommentTag();
        }
        
        public void IsEnabled(bool value)
        {
            this.enabled = value;
        }
        
        public string IsEnabled()
        {
            return this.closeEndTag;
        }
        
        string VelneNo.Syntax.ITagSet.CloseEndTag()
        {
            return this.IsEnabled();
        }
        
        public void CommentTag(string value)
        {
            this.closeEndTag = value;
        }
        
        void VelneNo.Syntax.ITagSet.CloseEndTag(string value)
        {
            this.CommentTag(value);
        }
    }
}
