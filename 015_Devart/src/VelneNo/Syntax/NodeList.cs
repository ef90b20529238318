/*
 * An ArrayList of style sets that creates a ReswordSet on each add call and can report which set
 * contains a given word.
 */
namespace VelneNo.Syntax
{
    [System.Reflection.DefaultMemberAttribute("Item")]
    internal class NodeList : System.Collections.ArrayList, VelneNo.Syntax.IUnitList
    {
        public VelneNo.Syntax.IStyleSet Units()
        {
            VelneNo.Syntax.ReswordSet set = new VelneNo.Syntax.ReswordSet();
            base.Add(set);
            return set;
        }
        
        public VelneNo.Syntax.IStyleSet UnitAt(System.Int32 index)
        {
            VelneNo.Syntax.IStyleSet set = new VelneNo.Syntax.ReswordSet();
            base.Insert(index, set);
            return set;
        }
        
        public int CountOf(string word)
        {
            // Returns the index of the first set whose ContainsWord accepts word, scanning from 0,
            // or -1 when none does; it is not a count.
            for (int index = 0; (index < this.Count); index = (index + 1))
            {
                if (this.Indexer(index).ContainsWord(word))
                {
                    return index;
                }
            }
            return (-1);
        }
        
        public VelneNo.Syntax.IStyleSet Indexer(int index)
        {
            return ((VelneNo.Syntax.IStyleSet)(base[index]));
        }
    }
}
