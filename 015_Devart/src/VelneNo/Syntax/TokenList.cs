/*
 * An ArrayList of styles that creates SyntaxStyle entries and finds them by position or by Name;
 * only styles appended through New are built with the owning ISyntaxOptions.
 */
namespace VelneNo.Syntax
{
    [System.Reflection.DefaultMemberAttribute("Item")]
    internal class TokenList : System.Collections.ArrayList, VelneNo.Syntax.ISyntaxNodeList
    {
        private VelneNo.Syntax.ISyntaxOptions owner;
        
        public TokenList(VelneNo.Syntax.ISyntaxOptions owner)
        {
            this.owner = owner;
        }
        
        public VelneNo.Syntax.IStyle New()
        {
            VelneNo.Syntax.SyntaxStyle style = new VelneNo.Syntax.SyntaxStyle(this.owner);
            this.Add(style);
            return style;
        }
        
        public VelneNo.Syntax.IStyle ItemAt(System.Int32 index)
        {
            // The inserted style comes from the parameterless constructor and has no owner.
            VelneNo.Syntax.IStyle style = new VelneNo.Syntax.SyntaxStyle();
            base.Insert(index, style);
            return style;
        }
        
        public VelneNo.Syntax.IStyle FindStyle(string name)
        {
            // The first match by ordinal Name equality wins; null is returned when none matches.
            System.Collections.IEnumerator enumerator = ((System.Collections.IEnumerator)this.GetEnumerator());
            while (enumerator.MoveNext())
            {
                VelneNo.Syntax.IStyle style = ((VelneNo.Syntax.IStyle)enumerator.Current);
                if ((style.Name == name))
                {
                    return style;
                }
            }
            return null;
        }
        
        public VelneNo.Syntax.IStyle GetStyle(int index)
        {
            // An out-of-range index throws ArgumentOutOfRangeException.
            return ((VelneNo.Syntax.IStyle)(base[index]));
        }
    }
}
