/*
 * Formats type entries with colon notation. Reset rewrites each child's text as modifiers and name
 * followed by " : type", and stores it through Number(text). GetText2 builds the node's own line
 * with a " : " clause and an optional count suffix. GetDisplayText joins the stored child texts
 * into a parenthesised list, wrapping the current child in highlight markers.
 */
using VelneNo.Common;
namespace VelneNo.Syntax.Parsers
{
    internal class TypeNode : SyntaxNode
    {
        public TypeNode()
        {
        }
        public TypeNode(INodeList owner) : base(owner)
        {
        }
        public override void Reset()
        {
            if (this.GetChildren() != null)
            {
                foreach (ISyntaxStyle parameter in this.GetChildren())
                {
                    // Comment and Keyword are joined with a space and trimmed, so an empty Comment
                    // leaves just the name. For example, "out", "x" and type "int" give "out x :
                    // int", while an empty type adds no clause.
                    string text = string.Concat(parameter.Comment(), " ", parameter.Keyword()).Trim();
                    if (parameter.Type() != string.Empty)
                    {
                        text = text + " : " + parameter.Type();
                    }
                    parameter.Number(text);
                }
            }
        }
        public override string GetText2()
        {
            // Without a hint, the line is the children text and caption, then GetText. A " : "
            // clause follows when get_Depth is neither null nor empty, and the GetDepth count
            // formatted through OverloadsCountFormat is added when it is positive.
            string text = this.GetHint();
            if (text == null || text == string.Empty)
            {
                text = (this.get_Children() + " " + this.GetCaption()).Trim() + " " + this.GetText();
                text = text.Trim();
                if (this.get_Depth() != null && this.get_Depth() != string.Empty)
                {
                    text = text + " : " + this.get_Depth();
                }
                if (this.GetDepth() > 0)
                {
                    text = text + " " + string.Format(LocalizedStrings.OverloadsCountFormat, this.GetDepth());
                }
            }
            return text.Trim();
        }
        public override string GetDisplayText(bool highlightCurrent)
        {
            // A null child array gives an empty string instead of "()". The highlight needs the
            // parent to report IsSorted and applies only to the child at GetChildIndex.
            string text = base.GetDisplayText(highlightCurrent);
            if (text != null && text != string.Empty)
            {
                return text;
            }
            text = string.Empty;
            if (this.GetChildren() != null)
            {
                if (this.get_Parent() != null)
                {
                    highlightCurrent &= ((ISyntaxCollection)this.get_Parent()).IsSorted();
                }
                for (int index = 0; index < this.GetChildren().Length; index++)
                {
                    ISyntaxStyle parameter = this.GetChildren()[index];
                    string parameterText =  index == this.GetChildIndex() && highlightCurrent ? LexerConstants.ay + parameter.Number() + LexerConstants.az : parameter.Number();
                    text = ((text != string.Empty) ? (text + ", " + parameterText) : parameterText);
                }
                text = "(" + text + ")";
            }
            return text;
        }
    }
}
