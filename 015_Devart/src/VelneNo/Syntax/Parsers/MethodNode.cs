/*
 * Builds the text shown for a method entry. GetFullSignature composes a one-line signature from
 * the node's parts and can add a count suffix. GetDisplayText joins the children's stored texts
 * into a parenthesised, comma-separated list in which the current child can be wrapped in
 * highlight markers. Both methods return a non-empty hint or base text unchanged before building
 * their own.
 */
using VelneNo.Common;
namespace VelneNo.Syntax.Parsers
{
    internal class MethodNode : SyntaxNode
    {
        public MethodNode()
        {
        }
        public MethodNode(INodeList owner) : base(owner)
        {
        }
        /// <summary>
        /// The signature is composed only when GetHint is null or empty, and is trimmed twice along
        /// the way. A positive GetDepth appends that number formatted through OverloadsCountFormat;
        /// zero or a negative depth adds nothing.
        /// </summary>
        public override string GetFullSignature()
        {
            string text = this.GetHint();
            if (text == null || text == string.Empty)
            {
                text = string.Concat(new string[]
                {
                    this.get_Children(),
                    " ",
                    string.Concat(this.get_Depth(), " ", this.GetCaption()).Trim().Trim(),
                    " ",
                    this.GetText()
                }).Trim();
                if (this.GetDepth() > 0)
                {
                    text = text + " " + string.Format(LocalizedStrings.OverloadsCountFormat, this.GetDepth());
                }
            }
            return text.Trim();
        }
        /// <summary>
        /// The highlight is kept only when the parent collection reports IsSorted. The child whose
        /// index equals GetChildIndex is wrapped between LexerConstants.ay and az. Example:
        /// children a, b and c with current index 1 give "(a, " + ay + "b" + az + ", c)". A null
        /// child array yields an empty string, not "()".
        /// </summary>
        public override string GetDisplayText(bool highlightCurrent)
        {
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
                    string parameterText = index == this.GetChildIndex() && highlightCurrent ? LexerConstants.ay + parameter.Number() + LexerConstants.az : parameter.Number();
                    text = ((text != string.Empty) ? (text + ", " + parameterText) : parameterText);
                }
                text = "(" + text + ")";
            }
            return text;
        }
    }
}
