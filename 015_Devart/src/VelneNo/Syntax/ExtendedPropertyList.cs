namespace VelneNo.Syntax
{
    /// <summary>
    /// Holds ExtendedProperty objects exposed through a2; both add methods create fresh instances.
    /// </summary>
    [System.Reflection.DefaultMemberAttribute("Item")]
    internal class ExtendedPropertyList : System.Collections.ArrayList, VelneNo.Syntax.IEntryList
    {
        public VelneNo.Syntax.a2 Entries()
        {
            VelneNo.Syntax.a2 property = new VelneNo.Syntax.ExtendedProperty();
            base.Add(property);
            return property;
        }
        
        public VelneNo.Syntax.a2 EntryAt(System.Int32 index)
        {
            VelneNo.Syntax.a2 property = new VelneNo.Syntax.ExtendedProperty();
            base.Insert(index, property);
            return property;
        }
        
        public VelneNo.Syntax.a2 Indexer(int index)
        {
            return ((VelneNo.Syntax.a2)(base[index]));
        }
    }
}
