/*
 * An ArrayList of pair holders: PairHolders appends and PairHolderAt inserts a new PairItem with
 * empty start and end, returning it so the caller can fill it.
 */
namespace VelneNo.Syntax
{
    [System.Reflection.DefaultMemberAttribute("Item")]
    internal class PairList : System.Collections.ArrayList, VelneNo.Syntax.IPairHolderList
    {
        public PairList()
        {
        }
        
        public VelneNo.Syntax.IPairHolder PairHolders()
        {
            VelneNo.Syntax.IPairHolder pair = new VelneNo.Syntax.PairItem();
            base.Add(pair);
            return pair;
        }
        
        public VelneNo.Syntax.IPairHolder PairHolderAt(System.Int32 index)
        {
            VelneNo.Syntax.IPairHolder pair = new VelneNo.Syntax.PairItem();
            base.Insert(index, pair);
            return pair;
        }
        
        public VelneNo.Syntax.IPairHolder Indexer(int index)
        {
            // An element that is not an IPairHolder makes this cast throw InvalidCastException.
            return ((VelneNo.Syntax.IPairHolder)(base[index]));
        }
    }
}
