/*
 * Parses and validates a source tree whose node kinds come from NetNodeType, on top of the
 * highlighter base. ReparseDocument tokenizes everything, closes still-open nodes, folds
 * unfinished nodes into their parents, and then inserts the nodes queued in deferredNodes at their
 * positions. ApplyEditAt reparses only the region around an edit, choosing a strategy from the
 * node found at the edit position. Validation checks that declarations sit in allowed containers
 * and records errors as blocks on the node Tokens().d() returns. AddErrorAt, ReportMissingName and
 * ReportError add nothing while any saved state exists. The type-registry methods forward to the
 * provider.
 */
using VelneNo.Common;
using System.Drawing;
using System;
namespace VelneNo.Syntax.Parsers
{
    internal partial class SyntaxColorizer : SyntaxHighlighter
    {
        /// <summary>
        /// deferredNodes must exist before any parse, because ResolveDeferredNodes, ResetParser and
        /// ApplyEditAt all walk or clear it.
        /// </summary>
        public SyntaxColorizer()
        {
            deferredNodes = new NodeCollection();
        }
        /// <summary>
        /// Comments and strings pass true as the last ApplyStyle argument and XML comments pass
        /// false. Only code snippets get a background colour besides the foreground colour.
        /// </summary>
        protected override void OnInitialize()
        {
            base.ApplyStyle(LocalizedStrings.IdentsInternalName, SystemColors.ControlText);
            base.ApplyStyle(LocalizedStrings.NumbersInternalName, Color.Green);
            base.ApplyStyle(LocalizedStrings.ReswordsInternalName, Color.Blue);
            this.ApplyStyle(LocalizedStrings.CommentsInternalName, Color.Green, FontStyle.Regular, true);
            this.ApplyStyle(LocalizedStrings.XmlCommentsInternalName, Color.Gray, FontStyle.Regular, false);
            base.ApplyStyle(LocalizedStrings.SymbolsInternalName, Color.Gray);
            base.ApplyStyle(LocalizedStrings.WhiteSpaceInternalName, Color.Empty);
            this.ApplyStyle(LocalizedStrings.StringsInternalName, Color.Maroon, FontStyle.Regular, true);
            base.ApplyStyle(LocalizedStrings.DirectivesInternalName, Color.Blue);
            base.ApplyStyle(LocalizedStrings.SyntaxErrorsInternalName, Color.Red);
            this.ApplyStyle(LocalizedStrings.CodeSnippetsInternalName, Color.Black, Color.FromArgb(180, 228, 180), FontStyle.Regular, false);
        }
        /// <summary>
        /// Strips one pair of outer quotes, single or double, only when the text has at least two
        /// characters and the first and last characters are the same quote. "'a'" becomes "a",
        /// while "'a\"" or a lone quote is returned unchanged.
        /// </summary>
        private string Unquote(string text)
        {
            if (text.Length < 2 || (text[0] != '"' && text[0] != '\'' || text[text.Length - 1] != text[0]))
            {
                return text;
            }
            return text.Substring(1, text.Length - 2);
        }
        /// <summary>
        /// This is a pre-order search that starts with node itself. A node matches when its code is
        /// 57 and h() equals name, ignoring case. When parameterName is non-empty, the child that
        /// FindChildByDepth(59) returns must also hold a child named parameterName (ignoring case).
        /// That child must carry an XmlParameter token whose string value, trimmed and unquoted,
        /// equals parameterValue exactly. The first match found is returned; otherwise the result
        /// is null.
        /// </summary>
        protected ISyntaxToken FindMatchingNode(ISyntaxToken node, string name, string parameterName, string parameterValue)
        {
            ISyntaxToken result = null;
            if (node.i() == 57 && string.Compare(name, node.h(), true) == 0)
            {
                if (parameterName != string.Empty)
                {
                    ISyntaxToken parameters = node.FindChildByDepth(59);
                    if (parameters != null && parameters.HasChildren())
                    {
                        foreach (ISyntaxToken parameter in parameters.GetChildList())
                        {
                            if (string.Compare(parameter.h(), parameterName, true) == 0)
                            {
                                ISyntaxPair attribute = parameter.FindToken(NetNodeType.XmlParameter.ToString());
                                // The value comparison is case-sensitive, unlike the name
                                // comparisons. A value "\"x\"" matches parameterValue "x" after
                                // Trim and Unquote, and a non-string value never matches.
                                if (attribute != null && attribute.get_Value() is string && parameterValue == this.Unquote(((string)attribute.get_Value()).Trim()))
                                {
                                    result = node;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    result = node;
                }
            }
            // Children are searched only when the node itself did not match, so an outer match is
            // returned ahead of any nested one.
            if (result == null && node.HasChildren())
            {
                foreach (ISyntaxToken child in node.GetChildList())
                {
                    result = this.FindMatchingNode(child, name, parameterName, parameterValue);
                    if (result != null)
                    {
                        break;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Concatenates h() of every code-60 node in pre-order with no separators. A code-60 node
        /// "a" with a code-60 child "b" gives "ab"; nodes with other codes contribute only their
        /// descendants' text.
        /// </summary>
        protected virtual string GetNodeText(ISyntaxToken node)
        {
            string text = node.i() == 60 ? node.h() : string.Empty;
            if (node.HasChildren())
            {
                foreach (ISyntaxToken child in node.GetChildList())
                {
                    text += this.GetNodeText(child);
                }
            }
            return text;
        }
        /// <summary>
        /// Only the immediately preceding sibling is examined. If its code is 55, the match search
        /// runs inside it and the matched node's collected text is returned. A parentless node, a
        /// first child, another sibling code or no match all give an empty string.
        /// </summary>
        protected virtual string GetPreviousMatchText(ISyntaxToken node, string name, string parameterName, string parameterValue)
        {
            if (node.j() != null)
            {
                int index = node.IndexInParent() - 1;
                if (index >= 0)
                {
                    node = node.j().GetChildList().a(index);
                    if (node.i() == 55)
                    {
                        node = this.FindMatchingNode(node, name, parameterName, parameterValue);
                        if (node != null)
                        {
                            return this.GetNodeText(node);
                        }
                    }
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Adds 55 to a node code. A buffer node with code 2 becomes 57, the code FindMatchingNode
        /// looks for, and code 0 becomes 55.
        /// </summary>
        protected int OffsetNodeCode(int code)
        {
            return 55 + code;
        }
        protected virtual bool ParseSelection(ISyntaxToken node)
        {
            XmlSyntaxHighlighter buffer = this.EnsureEditorBuffer();
            ((LineCollection)(object)((Tokenizer)buffer).GetLines()).Clear();
            Point start = node.e().a();
            int line = start.Y;
            while (line <= node.e().b().Y)
            {
                ((LineCollection)(object)((Tokenizer)buffer).GetLines()).Add(line == node.e().a().Y ? this.GetLines().NameAt(line).Substring(node.e().a().X) : this.GetLines().NameAt(line));
                line++;
            }
            buffer.d4();
            // Each top-level node of the buffer's tree is copied, with positions shifted by
            // node.f(), so its coordinates match the document again.
            if (buffer.Tokens().c().HasChildren())
            {
                foreach (ISyntaxToken child in buffer.Tokens().c().GetChildList())
                {
                    this.CopyNodeTree(node, child, node.f());
                }
            }
            return true;
        }
        /// <summary>
        /// Only row 0 gets the horizontal offset, because only the first buffer line was cut at the
        /// start column. With offset (4,10), buffer point (2,0) becomes (6,10) and (2,1) becomes
        /// (2,11).
        /// </summary>
        protected Point ShiftPoint(Point point, Point offset)
        {
            return new Point(point.X + (point.Y == 0 ? offset.X : 0), point.Y + offset.Y);
        }
        /// <summary>
        /// Copies source and its whole subtree under parent as new TextNode and DefaultToken
        /// objects. Each node code is raised by 55, and every start, end and token position is
        /// shifted, so the buffer tree is rebuilt in document coordinates.
        /// </summary>
        protected virtual void CopyNodeTree(ISyntaxToken parent, ISyntaxToken source, Point offset)
        {
            ISyntaxToken copy = new TextNode(this.ShiftPoint(source.f(), offset), source.h(), this.OffsetNodeCode(source.i()));
            copy.e().b(this.ShiftPoint(source.e().b(), offset));
            parent.AddChild(copy);
            if (source.HasTokens())
            {
                foreach (ISyntaxPair pair in source.GetTokenList())
                {
                    copy.AddToken(new DefaultToken(this.ShiftPoint(pair.c(), offset), pair.get_Key(), pair.get_Value()));
                }
            }
            if (source.HasChildren())
            {
                foreach (ISyntaxToken child in source.GetChildList())
                {
                    this.CopyNodeTree(copy, child, offset);
                }
            }
        }
        /// <summary>
        /// The buffer is created once and reused; ParseSelection clears its lines at the start of
        /// every call.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected XmlSyntaxHighlighter EnsureEditorBuffer()
        {
            if (editorBuffer == null)
            {
                editorBuffer = new CommentOffsetAdjuster();
                ((Tokenizer)editorBuffer).SetLines(new LineCollection());
            }
            return editorBuffer;
        }
        /// <summary>
        /// Each call builds a new resolver over eg() and Tokens() and loads the default assemblies
        /// into it.
        /// </summary>
        public override ITypeSource CreateDocumentProvider()
        {
            TypeNameResolver resolver = new TypeNameResolver(eg(), Tokens());
            resolver.LoadDefaultAssemblies();
            return resolver;
        }
        /// <summary>
        /// Only tokens whose c is 0 are classified here. '(' gives stage d and '.' gives stage c.
        /// Any other character is looked up in Keywords() and gives c when found. Everything else
        /// falls through to GetStyleOf.
        /// </summary>
        public override ParseStage ClassifyToken(b4 token)
        {
            if (token.c == 0)
            {
                char ch = token.b;
                if (ch != '(')
                {
                    if (ch == '.')
                    {
                        return ParseStage.c;
                    }
                }
                else
                {
                    return ParseStage.d;
                }
                if (Array.IndexOf(Keywords(), token.b) >= 0)
                {
                    return ParseStage.c;
                }
            }
            return base.GetStyleOf(token);
        }
        /// <summary>
        /// This and the registry methods below each forward straight to Provider() cast to
        /// ITypeRegistry. A provider that does not implement that interface makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public void AddSymbol(string name)
        {
            ((ITypeRegistry)(object)Provider()).w(name);
        }
        public bool ContainsSymbol(string name)
        {
            return ((ITypeRegistry)(object)Provider()).x(name);
        }
        public void SetProperty(string name, object value)
        {
            ((ITypeRegistry)(object)Provider()).y(name, value);
        }
        public bool HasProperty(string name)
        {
            return ((ITypeRegistry)(object)Provider()).z(name);
        }
        public void RegisterType(string name, Type type)
        {
            ((ITypeRegistry)(object)Provider()).a(name, type);
        }
        public void RegisterTypeScoped(string name, Type type, bool scoped)
        {
            ((ITypeRegistry)(object)Provider()).a(name, type, scoped);
        }
        public bool ReadLine(string name)
        {
            return ((ITypeRegistry)(object)Provider()).c(name);
        }
        public void LoadAssembly(System.Reflection.Assembly assembly)
        {
            ((ITypeRegistry)(object)Provider()).a(assembly);
        }
        public bool ContainsNamespace(string name)
        {
            return ((ITypeRegistry)(object)Provider()).d(name);
        }
        public bool LoadAssemblyTypes(System.Reflection.Assembly assembly, bool flag)
        {
            return ((ITypeRegistry)(object)Provider()).a(assembly, flag);
        }
        public bool ImportNamespace(string name, bool flag)
        {
            return ((ITypeRegistry)(object)Provider()).b(name, flag);
        }
        public void BeginUpdate()
        {
            ((ITypeRegistry)(object)Provider()).e();
        }
        public void EndUpdate2()
        {
            ((ITypeRegistry)(object)Provider()).f();
        }
        /// <summary>
        /// Follows the last child at every level, so it returns the deepest last node of the
        /// subtree, or node itself when it has no children.
        /// </summary>
        protected virtual ISyntaxToken GetLastDescendant(ISyntaxToken node)
        {
            if (node.HasChildren())
            {
                return this.GetLastDescendant(node.GetChildList().a(node.GetChildList().Count - 1));
            }
            return node;
        }
        /// <summary>
        /// The child goes to whatever Tokens().d() returns at the moment of the call.
        /// ParseSelectedNode changes that node by calling Tokens().a(node) and later Tokens().b().
        /// </summary>
        protected virtual void AddNode(ISyntaxToken node)
        {
            ((SyntaxHighlighter)this).Tokens().d().AddChild(node);
        }
        protected virtual void AddAttribute(ISyntaxPair attribute)
        {
            ((SyntaxHighlighter)this).Tokens().d().AddToken(attribute);
        }
        /// <summary>
        /// Walks up past ancestors with code 39 and stops at the first node with another code or at
        /// a node without a parent. A node whose own code isn't 39 is returned as is.
        /// </summary>
        protected virtual ISyntaxToken GetEnclosingNode(ISyntaxToken node)
        {
            for (; node.j() != null && node.i() == 39; node = node.j())
            {
            }
            return node;
        }
        /// <summary>
        /// The error block starts at start, carries text and message, and ends at end. It is
        /// attached to the node Tokens().d() returns.
        /// </summary>
        protected virtual void AddErrorAt(Point start, Point end, string text, string message)
        {
            if (((SyntaxHighlighter)this).GetSavedStates().Count == 0)
            {
                ISyntaxRange error = new TextToken(start, text, message);
                error.e().b(end);
                ((SyntaxHighlighter)this).Tokens().d().AddBlock(error);
            }
        }
        /// <summary>
        /// Reports the generic SyntaxErrorText at the current position.
        /// </summary>
        protected virtual void ReportMissingName()
        {
            if (((SyntaxHighlighter)this).GetSavedStates().Count == 0)
            {
                this.ReportError(LocalizedStrings.SyntaxErrorText);
            }
        }
        protected virtual void ReportError(string message)
        {
            // The block starts at GetStartPoint and uses GetCurrentText as its text.
            if (((SyntaxHighlighter)this).GetSavedStates().Count == 0)
            {
                ((SyntaxHighlighter)this).Tokens().d().AddBlock(new TextToken(this.GetStartPoint(), this.GetCurrentText(), message));
            }
        }
        /// <summary>
        /// Checks node against the kind of the nearest non-39 ancestor of the node Tokens().d()
        /// returns, starting with that node itself. Kinds with no case below are always accepted.
        /// Most rejections add a positioned error block and return false.
        /// </summary>
        protected virtual bool ValidateNodeContext(ISyntaxToken node)
        {
            bool valid = true;
            NetNodeType parentType = (NetNodeType)this.GetEnclosingNode(((SyntaxHighlighter)this).Tokens().d()).i();
            switch ((NetNodeType)node.i())
            {
            // Using entries are accepted only directly in a unit or a namespace.
            case NetNodeType.UsingList:
            case NetNodeType.Using:
                if (parentType != NetNodeType.Unit && parentType != NetNodeType.Namespace)
                {
                    valid = false;
                    this.ReportMissingName();
                }
                break;
            case NetNodeType.Namespace:
                // Inside a unit or namespace, a Modifier token equal to internal, private or
                // protected is an error. The first such token stops the scan; other modifier
                // values, or non-string ones, are ignored.
                if (parentType == NetNodeType.Unit || parentType == NetNodeType.Namespace)
                {
                    if (node.HasTokens())
                    {
                        foreach (ISyntaxPair pair in node.GetTokenList())
                        {
                            if (pair.get_Key() == NetNodeType.Modifier.ToString() && pair.get_Value() is string)
                            {
                                string modifier = (string)pair.get_Value();
                                if (modifier == "internal" || modifier == "private" || modifier == "protected")
                                {
                                    this.ReportError(LocalizedStrings.NamespaceAccessModifierError);
                                    valid = false;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    this.ReportMissingName();
                }
                break;
            case NetNodeType.Class:
            case NetNodeType.Struct:
            case NetNodeType.Interface:
            case NetNodeType.Enum:
            case NetNodeType.Operator:
                // Type declarations and operators are rejected only when the enclosing kind is an
                // interface.
                if (parentType == NetNodeType.Interface)
                {
                    this.AddErrorAt(node.f(), this.GetStartPoint(), node.h(), LocalizedStrings.InterfaceMembersError);
                    valid = false;
                }
                break;
            case NetNodeType.Constructor:
            case NetNodeType.Destructor:
                // Constructors and destructors are rejected at namespace or unit level and inside
                // an interface, each case with its own message.
                if (parentType == NetNodeType.Namespace || parentType == NetNodeType.Unit)
                {
                    this.AddErrorAt(node.f(), this.GetStartPoint(), node.h(), LocalizedStrings.NamespaceContentsError);
                    valid = false;
                }
                else if (parentType == NetNodeType.Interface)
                {
                    this.AddErrorAt(node.f(), this.GetStartPoint(), node.h(), LocalizedStrings.InterfaceMembersError);
                    valid = false;
                }
                break;
            case NetNodeType.Event:
                if (parentType == NetNodeType.Namespace || parentType == NetNodeType.Unit)
                {
                    this.AddErrorAt(node.f(), this.GetStartPoint(), node.h(), LocalizedStrings.NamespaceContentsError);
                    valid = false;
                }
                break;
            case NetNodeType.Delegate:
                if (parentType == NetNodeType.Interface)
                {
                    this.AddErrorAt(node.f(), this.GetStartPoint(), node.h(), LocalizedStrings.InterfaceMembersError);
                    valid = false;
                }
                else if (parentType == NetNodeType.Struct)
                {
                    this.ReportMissingName();
                    valid = false;
                }
                break;
            case NetNodeType.Method:
            case NetNodeType.Property:
            case NetNodeType.Indexer:
                // These spans end at currentPoint, which ParseNextToken sets from GetEndPoint just
                // before advancing, rather than at GetStartPoint.
                if (parentType == NetNodeType.Namespace || parentType == NetNodeType.Unit)
                {
                    this.AddErrorAt(node.f(), currentPoint, node.h(), LocalizedStrings.NamespaceContentsError);
                    valid = false;
                }
                break;
            case NetNodeType.Field:
                if (parentType == NetNodeType.Namespace || parentType == NetNodeType.Unit)
                {
                    this.AddErrorAt(node.f(), currentPoint, node.h(), LocalizedStrings.NamespaceContentsError);
                    valid = false;
                }
                else if (parentType == NetNodeType.Interface)
                {
                    this.AddErrorAt(node.f(), currentPoint, node.h(), LocalizedStrings.InterfaceMembersError);
                    valid = false;
                }
                break;
            }
            return valid;
        }
        /// <summary>
        /// For method-like kinds that carry a LexerConstants.v token, node gets ModifierFlags.e.
        /// Inside an interface, an InterfaceDefinitionError block is also added at that token's
        /// position. The enclosing kind is taken once per call from the current node, not from
        /// node's own ancestors, so every level of the recursion is checked against it.
        /// </summary>
        protected virtual bool ValidateDeclarationModifiers(ISyntaxToken node)
        {
            bool valid = true;
            NetNodeType parentType = (NetNodeType)this.GetEnclosingNode(((SyntaxHighlighter)this).Tokens().d()).i();
            NetNodeType nodeType = (NetNodeType)node.i();
            switch (nodeType)
            {
            case NetNodeType.Method:
            case NetNodeType.Constructor:
            case NetNodeType.Destructor:
            case NetNodeType.Event:
            case NetNodeType.PropertyAccessor:
                ISyntaxPair body = node.FindToken(LexerConstants.v);
                if (body != null)
                {
                    node.SetOptions(node.l() | ModifierFlags.e);
                    if (parentType == NetNodeType.Interface)
                    {
                        node.AddBlock(new TextToken(body.c(), body.get_Key(), LocalizedStrings.InterfaceDefinitionError));
                        valid = false;
                    }
                }
                break;
            }
            // Children are checked only while everything so far is valid. A failing child makes
            // the result false, but the remaining children are still checked.
            if (valid && node.HasChildren())
            {
                foreach (ISyntaxToken child in node.GetChildList())
                {
                    if (!this.ValidateDeclarationModifiers(child))
                    {
                        valid = false;
                    }
                }
            }
            return valid;
        }
        /// <summary>
        /// This is the last step of a full parse. The root gets depth 1, location Point.Empty and
        /// an end at currentPoint. ReportUnclosedNodes pops back to the root first, so
        /// ResolveNodeNesting then walks the whole tree from Tokens().d().
        /// </summary>
        protected virtual bool FinalizeParse()
        {
            bool valid = true;
            ISyntaxToken root = Tokens().c();
            root.SetDepth(1);
            root.SetLocation(Point.Empty);
            valid = this.HasPendingInput();
            Tokens().c().e().b(currentPoint);
            if (!this.ReportUnclosedNodes())
            {
                valid = false;
            }
            if (!this.ResolveNodeNesting(Tokens().d()))
            {
                valid = false;
            }
            return valid;
        }
        /// <summary>
        /// Each node between the current node and the root gets an EndOfFileText error one column
        /// wide at its start. Its end is set to currentPoint, and it is popped with Tokens().b().
        /// The result is false if any node was still open.
        /// </summary>
        protected virtual bool ReportUnclosedNodes()
        {
            bool valid = true;
            ISyntaxToken node = Tokens().d();
            while (node != Tokens().c())
            {
                this.AddErrorAt(node.f(), new Point(node.f().X + 1, node.f().Y), node.h(), LocalizedStrings.EndOfFileText);
                node.e().b(currentPoint);
                Tokens().b();
                node = Tokens().d();
                valid = false;
            }
            return valid;
        }
        /// <summary>
        /// Children are processed first, from last to first, and then the node itself.
        /// </summary>
        protected virtual bool ResolveNodeNesting(ISyntaxToken node)
        {
            bool valid = true;
            if (node.HasChildren())
            {
                for (int index = node.GetChildList().Count - 1; index >= 0; index--)
                {
                    if (!this.ResolveNodeNesting(node.GetChildList().a(index)))
                    {
                        valid = false;
                    }
                }
            }
            // A code-39 node without ModifierFlags.e that has a parent hands its children to that
            // parent and clears its own list. It also leaves an EndOfFileText block on the parent
            // at its own start.
            if (node.i() == 39 && (node.l() & ModifierFlags.e) == 0 && node.j() != null)
            {
                if (node.HasChildren())
                {
                    foreach (ISyntaxToken child in node.GetChildList())
                    {
                        node.j().AddChild(child);
                    }
                    node.GetChildList().Clear();
                }
                node.j().AddBlock(new TextToken(node.f(), node.h(), LocalizedStrings.EndOfFileText));
            }
            return valid;
        }
        /// <summary>
        /// The base version treats no token as a terminator, so SkipWhileTerminator does nothing
        /// here.
        /// </summary>
        protected virtual bool IsTerminator(int token)
        {
            return false;
        }
        protected virtual bool SkipWhileTerminator()
        {
            while (this.IsTerminator(this.GetResultCode()))
            {
                this.NextToken();
            }
            return true;
        }
        /// <summary>
        /// Saves the end of the previous token in currentPoint, then advances until AcceptToken
        /// takes a token or input ends. A run of terminators is skipped in one go, and the result
        /// code reached after it is tested next.
        /// </summary>
        protected virtual int ParseNextToken()
        {
            currentPoint = this.GetEndPoint();
            int token = this.NextToken();
            while (!this.IsAtEnd() && !this.AcceptToken(token))
            {
                if (this.IsTerminator(this.GetResultCode()))
                {
                    this.SkipWhileTerminator();
                    token = this.GetResultCode();
                }
                else
                {
                    token = this.NextToken();
                }
            }
            return token;
        }
        /// <summary>
        /// Only codes 17, 18 and 19 count; HasNodeOnLine uses this test when looking for a node
        /// that ends on a line.
        /// </summary>
        protected virtual bool IsTypeDeclarationNode(ISyntaxToken node)
        {
            switch (node.i())
            {
            case 17:
            case 18:
            case 19:
                return true;
            default:
                return false;
            }
        }
        /// <summary>
        /// Applies NodeUtils.j to the nearest non-39 ancestor of node, or to node itself.
        /// </summary>
        protected virtual bool IsPlaceholderNode(ISyntaxToken node)
        {
            return NodeUtils.j(this.GetEnclosingNode(node));
        }
        /// <summary>
        /// Each queued node is inserted at position bvk into the node that Tokens().a finds at its
        /// start point with bvj. It first gets ModifierFlags.e when that target passes
        /// IsPlaceholderNode. A queued node with no target at its point is dropped, because the
        /// queue is emptied afterwards in every case.
        /// </summary>
        protected virtual void ResolveDeferredNodes()
        {
            foreach (ISyntaxToken deferred in deferredNodes)
            {
                ISyntaxToken target = Tokens().a((object)deferred.f(), bvj);
                if (target != null)
                {
                    if (this.IsPlaceholderNode(target))
                    {
                        deferred.SetOptions(deferred.l() | ModifierFlags.e);
                    }
                    target.InsertChild(deferred, bvk);
                }
            }
            deferredNodes.Clear();
        }
        /// <summary>
        /// This hook and the four below do nothing and return false here. The ParseXxxAt methods
        /// call them, and subclasses override them.
        /// </summary>
        protected virtual bool NodeAttributeEntry()
        {
            return false;
        }
        protected virtual bool CanOpenBlock(ISyntaxToken node)
        {
            return false;
        }
        protected virtual bool CanCloseBlock(ISyntaxToken node)
        {
            return false;
        }
        protected virtual bool HasPendingInput()
        {
            return false;
        }
        protected virtual bool IsHeaderNode(ISyntaxToken node)
        {
            return false;
        }
        /// <summary>
        /// Each ParseXxxAt method moves the tokenizer to node's start, empties node and reads the
        /// first token before running its own step. All of them return true whatever that step
        /// returns. The declaration variant re-tokenizes the selection and then places the deferred
        /// nodes.
        /// </summary>
        protected virtual bool ParseDeclarationAt(ISyntaxToken node)
        {
            ((Tokenizer)this).SetPosition(node.f().Y, node.f().X, 0);
            node.Clear();
            this.ParseNextToken();
            this.ParseSelection(node);
            this.ResolveDeferredNodes();
            deferredNodes.Clear();
            return true;
        }
        protected virtual bool ParseBlockAt(ISyntaxToken node)
        {
            ((Tokenizer)this).SetPosition(node.f().Y, node.f().X, 0);
            node.Clear();
            this.ParseNextToken();
            this.CanCloseBlock(node);
            return true;
        }
        protected virtual bool ParseHeaderAt(ISyntaxToken node)
        {
            ((Tokenizer)this).SetPosition(node.f().Y, node.f().X, 0);
            node.Clear();
            this.ParseNextToken();
            this.CanOpenBlock(node);
            return true;
        }
        protected virtual bool ParseCommentAt(ISyntaxToken node)
        {
            ((Tokenizer)this).SetPosition(node.f().Y, node.f().X, 0);
            node.Clear();
            this.ParseNextToken();
            this.IsHeaderNode(node);
            return true;
        }
        /// <summary>
        /// Starts from NodeUtils.c(node) and climbs while the current node carries a
        /// LexerConstants.z token, moving to NodeUtils.c of its parent. It returns the last node
        /// reached, or null when the first lookup finds nothing.
        /// </summary>
        protected virtual ISyntaxToken FindTopLevelNode(ISyntaxToken node, Point position)
        {
            ISyntaxToken current = NodeUtils.c(node);
            for (; current != null; current = node)
            {
                if (current.FindToken(LexerConstants.z) == null)
                {
                    break;
                }
                node = NodeUtils.c(current.j());
                if (node == null)
                {
                    break;
                }
            }
            return current;
        }
        /// <summary>
        /// Reparses from the node's LexerConstants.y token. Node is cleared and passed to
        /// Tokens().a, so the nodes Tokens().d() receives while parsing go into node. The finally
        /// block calls Tokens().b() even if parsing throws. Afterwards, when both exist, the
        /// parent's v and x tokens are updated through a(...) with the c() of the node's own v and
        /// x tokens. The result is false only when node has no y token.
        /// </summary>
        protected virtual bool ParseSelectedNode(ISyntaxToken node, Point position)
        {
            ISyntaxPair start = node.FindToken(LexerConstants.y);
            if (start != null)
            {
                ((Tokenizer)this).SetPosition(start.c().Y, start.c().X, 0);
                node.Clear();
                ((SyntaxHighlighter)this).Tokens().a(node);
                try
                {
                    this.ParseNextToken();
                    this.NodeAttributeEntry();
                    if (node.j() != null)
                    {
                        start = node.FindToken(LexerConstants.v);
                        ISyntaxPair parentPair;
                        if (start != null)
                        {
                            parentPair = node.j().FindToken(LexerConstants.v);
                            if (parentPair != null)
                            {
                                parentPair.a(start.c());
                            }
                        }
                        start = node.FindToken(LexerConstants.x);
                        if (start != null)
                        {
                            parentPair = node.j().FindToken(LexerConstants.x);
                            if (parentPair != null)
                            {
                                parentPair.a(start.c());
                            }
                        }
                    }
                }
                finally
                {
                    ((SyntaxHighlighter)this).Tokens().b();
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// If NodeUtils.c finds a node at position, start is one column right of that node's start
        /// and its parent is returned. Otherwise, if NodeUtils.f finds one, start is one column
        /// right of its v token, or exactly its own start when it has no v token, and the node
        /// found at position is returned. In any other case the result is null and start is
        /// Point.Empty.
        /// </summary>
        public override ISyntaxToken GetNodeAt(Point position, out Point start)
        {
            start = Point.Empty;
            ISyntaxToken node = ((SyntaxHighlighter)this).Tokens().a((object)position, bvj);
            ISyntaxToken found = node != null ? NodeUtils.c(node) : null;
            if (found != null)
            {
                start = found.f();
                start.X += 1;
                return found.j();
            }
            found = node != null ? NodeUtils.f(node) : null;
            if (found != null)
            {
                ISyntaxPair body = found.FindToken(LexerConstants.v);
                start = body != null ? body.c() : found.f();
                if (body != null)
                {
                    start.X += 1;
                }
                return node;
            }
            return null;
        }
        public override bool IsValidNode(ISyntaxToken node)
        {
            // A null node is never valid; others are tested with NodeUtils.j.
            return node != null && NodeUtils.j(node);
        }
        /// <summary>
        /// Descends from the root through the child FindChild returns for line with bvi. It returns
        /// true as soon as such a child ends on that line and passes IsTypeDeclarationNode. It
        /// stops with false when no child is returned or when a non-root node starts on that line.
        /// </summary>
        public override bool HasNodeOnLine(int line)
        {
            ISyntaxToken node = ((SyntaxHighlighter)this).Tokens().c();
            while (node != null)
            {
                Point location = node.f();
                if (location.Y == line && node != ((SyntaxHighlighter)this).Tokens().c())
                {
                    break;
                }
                node = node.FindChild((object)line, bvi);
                if (node != null)
                {
                    if (node.e().b().Y == line && this.IsTypeDeclarationNode(node))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Pairs with RestoreCursorPosition: currentPoint is saved next to the base state and is
        /// put back only when restore is true.
        /// </summary>
        public override void SaveCursorPosition()
        {
            base.SaveState();
            savedPoint = currentPoint;
        }
        public override void RestoreCursorPosition(bool restore)
        {
            base.f(restore);
            if (restore)
            {
                currentPoint = savedPoint;
            }
        }
        /// <summary>
        /// Clearing the queue here keeps nodes queued by an abandoned parse from being inserted
        /// later.
        /// </summary>
        public override void ResetParser()
        {
            base.ClearState();
            deferredNodes.Clear();
        }
        /// <summary>
        /// Deferred nodes are placed only after FinalizeParse has closed open nodes and folded
        /// unfinished ones, so their targets are looked up in the finished tree.
        /// </summary>
        public override void ReparseDocument()
        {
            this.Reset3();
            this.ParseNextToken();
            this.FinalizeParse();
            this.ResolveDeferredNodes();
            base.d4();
        }
        /// <summary>
        /// Picks a reparse strategy for the node at position. A NodeUtils.i node reparses its
        /// NodeUtils.g node as a declaration, code 3 uses ParseHeaderAt and code 2 uses
        /// ParseBlockAt. A NodeUtils.a match, which may replace node through ref, uses
        /// ParseCommentAt. Code 1 reparses its child at depth 2 as a block, and anything else goes
        /// through FindTopLevelNode and ParseSelectedNode. The deferred queue is cleared first and
        /// flushed at the end whichever branch ran, and false is returned when no node is found.
        /// </summary>
        public override bool ApplyEditAt(Point position)
        {
            bool result = false;
            deferredNodes.Clear();
            ISyntaxToken node = Tokens().a((object)position, bvj);
            if (node != null)
            {
                if (NodeUtils.i(node))
                {
                    node = NodeUtils.g(node);
                    result = node != null ? this.ParseDeclarationAt(node) : false;
                }
                else if (node.i() == 3)
                {
                    result = this.ParseHeaderAt(node);
                }
                else if (node.i() == 2)
                {
                    result = this.ParseBlockAt(node);
                }
                else if (NodeUtils.a(ref node, true))
                {
                    result = this.ParseCommentAt(node);
                }
                else if (node.i() == 1)
                {
                    ISyntaxToken block = node.FindChildByDepth(2);
                    if (block != null)
                    {
                        result = this.ParseBlockAt(block);
                    }
                }
                else
                {
                    node = this.FindTopLevelNode(node, position);
                    result = node != null ? this.ParseSelectedNode(node, position) : false;
                }
            }
            this.ResolveDeferredNodes();
            return result;
        }
        public override void ApplyCommentStyle()
        {
            ((SyntaxHighlighter)this).a(LexerConstants.t);
        }
        /// <summary>
        /// Open delimiters come from LexerConstants.ap, close delimiters from ar and separators
        /// from as. The Has methods below return the negation of a(...) over the same three sets.
        /// </summary>
        public override void AddOpenDelimiters()
        {
            base.a(LexerConstants.ap.ToCharArray());
        }
        public override void AddCloseDelimiters()
        {
            this.b(LexerConstants.ar.ToCharArray());
        }
        public override void AddSeparators()
        {
            this.IsItemAt(LexerConstants.@as.ToCharArray());
        }
        public override bool HasKeywords()
        {
            return !this.a(Keywords(), LexerConstants.ap.ToCharArray());
        }
        public override bool HasOperators()
        {
            return !this.a(Operators(), LexerConstants.ar.ToCharArray());
        }
        public override bool HasComments()
        {
            return !this.a(this.Comments(), LexerConstants.@as.ToCharArray());
        }
        [System.Runtime.CompilerServices.SpecialName]
        public override bool IsCaseSensitive()
        {
            return true;
        }
    }
}
