/*
 * Formats parameter entries with ByVal, ByRef, As and square-bracket notation. Reset rewrites each
 * child's display text from its modifier text, flags, name and type, and stores it through
 * Number(text). GetDisplayText later reads those stored texts back through Number() and joins them
 * into a parenthesised list. GetText2 builds the node's own line, with an " As " clause and an
 * optional count suffix.
 */
using VelneNo.Common;
namespace VelneNo.Syntax.Parsers
{
    internal class ParameterNode : SyntaxNode
    {
        public ParameterNode()
        {
        }
        public ParameterNode(INodeList owner) : base(owner)
        {
        }
        /// <summary>
        /// The modifier text is lowered and searched for substrings, so any occurrence of byval,
        /// byref or optional anywhere in it adds the matching flag on top of the flags already
        /// returned by Style().
        /// </summary>
        public override void Reset()
        {
            if (this.GetChildren() != null)
            {
                foreach (ISyntaxStyle parameter in this.GetChildren())
                {
                    string modifiers = parameter.Comment().ToLower();
                    CharClass flags = parameter.Style();
                    if (modifiers.IndexOf("byval") >= 0)
                    {
                        flags |= CharClass.In;
                    }
                    if (modifiers.IndexOf("byref") >= 0)
                    {
                        flags |= CharClass.ByRef;
                    }
                    if (modifiers.IndexOf("optional") >= 0)
                    {
                        flags |= CharClass.Optional;
                    }
                    string text = parameter.Keyword();
                    string type = parameter.Type();
                    // A trailing '&' on the type marks a by-reference parameter: the '&' is
                    // stripped and ByRef is set. For example, name x with type "Integer&" becomes
                    // "ByRef x As Integer". An empty type adds no As clause.
                    if (type != string.Empty)
                    {
                        if (type[type.Length - 1] == '&')
                        {
                            type = type.Substring(0, type.Length - 1);
                            flags |= CharClass.ByRef;
                        }
                        text = text + " As " + type;
                    }
                    // In takes precedence over Out and ByRef, so a parameter carrying both In and
                    // ByRef is written with ByVal only. The optional brackets wrap the whole text,
                    // so x with type Integer, In and Optional gives "[ByVal x As Integer]".
                    if ((flags & CharClass.In) != 0)
                    {
                        text = "ByVal " + text;
                    }
                    else if ((flags & CharClass.Out) != 0 || (flags & CharClass.ByRef) != 0)
                    {
                        text = "ByRef " + text;
                    }
                    if ((flags & CharClass.Optional) != 0)
                    {
                        text = "[" + text + "]";
                    }
                    parameter.Number(text);
                }
            }
        }
        public override string GetText2()
        {
            // Without a hint, the line is built from the children text, the caption and GetText.
            // Next comes " As " plus get_Depth when that value is not the empty string. Last comes
            // the GetDepth count formatted through OverloadsCountFormat when it is positive.
            string text = this.GetHint();
            if (text == null || text == string.Empty)
            {
                text = (this.get_Children() + " " + this.GetCaption() + " ").Trim() + this.GetText();
                text = text.Trim();
                if (this.get_Depth() != string.Empty)
                {
                    text = text + " As " + this.get_Depth();
                }
                if (this.GetDepth() > 0)
                {
                    text = text + " " + string.Format(LocalizedStrings.OverloadsCountFormat, this.GetDepth());
                }
            }
            return text.Trim();
        }
        /// <summary>
        /// This follows the same rules as the method node's list: the highlight needs the parent to
        /// report IsSorted, the child at GetChildIndex is wrapped in ay/az, and a null child array
        /// gives an empty string.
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
