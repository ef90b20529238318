/*
 * An ArrayList of name holders: NameHolders appends and NameHolderAt inserts a new NameItem with
 * an empty name, returning it so the caller can set the name.
 */
namespace VelneNo.Syntax
{
    [System.Reflection.DefaultMemberAttribute("Item")]
    internal class NameList : System.Collections.ArrayList, VelneNo.Syntax.INameHolderList
    {
        public NameList()
        {
        }
        
        public VelneNo.Syntax.INameHolder NameHolders()
        {
            VelneNo.Syntax.INameHolder name = new VelneNo.Syntax.NameItem();
            base.Add(name);
            return name;
        }
        
        public VelneNo.Syntax.INameHolder NameHolderAt(System.Int32 index)
        {
            VelneNo.Syntax.INameHolder name = new VelneNo.Syntax.NameItem();
            // Valid index range is 0 through Count inclusive.
            base.Insert(index, name);
            return name;
        }
        
        public VelneNo.Syntax.INameHolder Indexer(int index)
        {
            return ((VelneNo.Syntax.INameHolder)(base[index]));
        }
    }
}
