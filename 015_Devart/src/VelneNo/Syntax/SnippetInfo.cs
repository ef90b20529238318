/*
 * Header data for a snippet: four strings, all starting empty, and a list of SnippetRef entries.
 * CopyFrom takes all values from any ISyntaxElement, and RefArray lets a serializer read or
 * replace the refs.
 */
namespace VelneNo.Syntax
{
    internal class SnippetInfo : VelneNo.Syntax.ISyntaxElement
    {
        private VelneNo.Syntax.SnippetRefList refs;
        
        private string id = System.String.Empty;
        
        private string open = System.String.Empty;
        
        private string close = System.String.Empty;
        
        private string body = System.String.Empty;
        
        public SnippetInfo()
        {
            this.refs = new VelneNo.Syntax.SnippetRefList();
        }
        
        public void CopyFrom(VelneNo.Syntax.ISyntaxElement source)
        {
            this.Id(source.Id());
            this.Open(source.Open());
            this.Close(source.Close());
            this.Body(source.Body());
            // The refs are rebuilt rather than shared: each source rule yields a new SnippetRef
            // appended by Rules() with only its Pattern value copied, so later changes to the
            // source list do not affect this one.
            this.refs.Clear();
            VelneNo.Syntax.ISyntaxElement element = source;
            System.Collections.IEnumerator enumerator = ((System.Collections.IEnumerator)element.Attributes().GetEnumerator());
            while (enumerator.MoveNext())
            {
                VelneNo.Syntax.IDelimiterRule rule = ((VelneNo.Syntax.IDelimiterRule)enumerator.Current);
                this.refs.Rules().Pattern(rule.Pattern());
            }
        }
        
        public string Id()
        {
            return this.id;
        }
        
        public void Id(string value)
        {
            this.id = value;
        }
        
        public string Open()
        {
            return this.open;
        }
        
        public void Open(string value)
        {
            this.open = value;
        }
        
        public string Close()
        {
            return this.close;
        }
        
        public void Close(string value)
        {
            this.close = value;
        }
        
        public string Body()
        {
            return this.body;
        }
        
        public void Body(string value)
        {
            this.body = value;
        }
        
        public VelneNo.Syntax.IDelimiterRuleList Attributes()
        {
            return this.refs;
        }
        
        public VelneNo.Syntax.SnippetRef[] RefArray()
        {
            // Returns a new array; editing it leaves the refs unchanged.
            VelneNo.Syntax.SnippetRef[] result = new VelneNo.Syntax.SnippetRef[this.Attributes().Count + 1 - 1];
            ((VelneNo.Syntax.SnippetRefList)(this.Attributes())).CopyTo(result);
            return result;
        }
        
        public void RefArray(VelneNo.Syntax.SnippetRef[] value)
        {
            // Unlike CopyFrom, this adds the given SnippetRef objects themselves, so they are
            // shared with the caller's array; a null array throws after the refs are cleared.
            this.refs.Clear();
            VelneNo.Syntax.SnippetRef[] items = value;
            for (int index = 0; (index < items.Length); index = (index + 1))
            {
                VelneNo.Syntax.SnippetRef item = items[index];
                this.refs.Add(item);
            }
        }
    }
}
