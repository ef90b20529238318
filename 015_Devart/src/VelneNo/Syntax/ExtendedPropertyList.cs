/*
 * Backs an IEntryList with an ArrayList: Entries appends and EntryAt inserts at a position, and
 * each returns the new object so the caller can fill it.
 */
namespace VelneNo.Syntax
{
    /// <summary>
    /// Holds ExtendedProperty objects exposed through IExtendedProperty; both add methods create fresh instances.
    /// </summary>
    [System.Reflection.DefaultMemberAttribute("Item")]
    internal class ExtendedPropertyList : System.Collections.ArrayList, VelneNo.Syntax.IEntryList
    {
        public VelneNo.Syntax.IExtendedProperty Entries()
        {
            VelneNo.Syntax.IExtendedProperty property = new VelneNo.Syntax.ExtendedProperty();
            base.Add(property);
            return property;
        }
        
        public VelneNo.Syntax.IExtendedProperty EntryAt(System.Int32 index)
        {
            VelneNo.Syntax.IExtendedProperty property = new VelneNo.Syntax.ExtendedProperty();
            // index may be 0 through Count; ArrayList.Insert throws ArgumentOutOfRangeException
            // outside that range.
            base.Insert(index, property);
            return property;
        }
        
        public VelneNo.Syntax.IExtendedProperty Indexer(int index)
        {
            // A stored element that is not an IExtendedProperty makes this cast throw
            // InvalidCastException.
            return ((VelneNo.Syntax.IExtendedProperty)(base[index]));
        }
    }
}
