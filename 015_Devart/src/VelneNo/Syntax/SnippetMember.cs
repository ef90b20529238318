/*
 * A member entry holding two lists, plain properties and extended properties, each exposed as a
 * live list and as an array copy that a serializer can read and replace.
 */
namespace VelneNo.Syntax
{
    internal class SnippetMember : VelneNo.Syntax.ILexerSets
    {
        private VelneNo.Syntax.ITagSetList properties = new VelneNo.Syntax.PropertyList();
        
        private VelneNo.Syntax.IEntryList entries = new VelneNo.Syntax.ExtendedPropertyList();
        
        public SnippetMember()
        {
        }
        
        public VelneNo.Syntax.ITagSetList Primary()
        {
            return this.properties;
        }
        
        /// <summary>
        /// The public Secondary() returns a copy of the plain properties, while
        /// ILexerSets.Secondary() returns the extended entries list; the two share a name but not
        /// data.
        /// </summary>
        public VelneNo.Syntax.SnippetProperty[] Secondary()
        {
            VelneNo.Syntax.SnippetProperty[] result = new VelneNo.Syntax.SnippetProperty[this.Primary().Count + 1 - 1];
            ((VelneNo.Syntax.PropertyList)(this.Primary())).CopyTo(result);
            return result;
        }
        
        public void Secondary(VelneNo.Syntax.SnippetProperty[] value)
        {
            // Clearing precedes the loop, so a null array throws with the list already emptied;
            // EntryArray behaves the same way.
            this.properties.Clear();
            VelneNo.Syntax.SnippetProperty[] items = value;
            for (int index = 0; (index < items.Length); index = (index + 1))
            {
                VelneNo.Syntax.SnippetProperty property = items[index];
                this.properties.Add(property);
            }
        }
        
        public VelneNo.Syntax.IEntryList Entries()
        {
            return this.entries;
        }
        
        VelneNo.Syntax.IEntryList VelneNo.Syntax.ILexerSets.Secondary()
        {
            return this.Entries();
        }
        
        public VelneNo.Syntax.ExtendedProperty[] EntryArray()
        {
            // The cast relies on entries being the ExtendedPropertyList from its initializer,
            // which no member replaces.
            VelneNo.Syntax.ExtendedProperty[] result = new VelneNo.Syntax.ExtendedProperty[this.Entries().Count + 1 - 1];
            ((VelneNo.Syntax.ExtendedPropertyList)(this.Entries())).CopyTo(result);
            return result;
        }
        
        public void EntryArray(VelneNo.Syntax.ExtendedProperty[] value)
        {
            this.entries.Clear();
            VelneNo.Syntax.ExtendedProperty[] items = value;
            for (int index = 0; (index < items.Length); index = (index + 1))
            {
                VelneNo.Syntax.ExtendedProperty property = items[index];
                this.entries.Add(property);
            }
        }
    }
}
