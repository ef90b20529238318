using VelneNo.Common;
using System.Drawing;
using System;
namespace VelneNo.Syntax.Parsers
{
    internal partial class SyntaxColorizer : SyntaxHighlighter
    {
        // Nodes (such as comments) set aside during a parse and put into the tree after it; the
        // XML buffer that documentation comments are parsed in; where the last token ended, and
        // its saved copy.
        private NodeCollection deferredNodes;
        private XmlSyntaxHighlighter editorBuffer;
        private Point currentPoint;
        private Point savedPoint;
        /// <summary>
        /// The deferred list is created here so ClearState and ApplyEditAt can clear it before any
        /// parse has run.
        /// </summary>
        public SyntaxColorizer()
        {
            deferredNodes = new NodeCollection();
        }
        protected override void OnInitialize()
        {
            base.ApplyStyle(LocalizedStrings.IdentsInternalName, SystemColors.ControlText);
            base.ApplyStyle(LocalizedStrings.NumbersInternalName, Color.Green);
            base.ApplyStyle(LocalizedStrings.ReswordsInternalName, Color.Blue);
            // Comments and strings go through the four-argument overload with true, while XML
            // comments pass false; the other styles use the base two-argument form.
            this.ApplyStyle(LocalizedStrings.CommentsInternalName, Color.Green, FontStyle.Regular, true);
            this.ApplyStyle(LocalizedStrings.XmlCommentsInternalName, Color.Gray, FontStyle.Regular, false);
            base.ApplyStyle(LocalizedStrings.SymbolsInternalName, Color.Gray);
            base.ApplyStyle(LocalizedStrings.WhiteSpaceInternalName, Color.Empty);
            this.ApplyStyle(LocalizedStrings.StringsInternalName, Color.Maroon, FontStyle.Regular, true);
            base.ApplyStyle(LocalizedStrings.DirectivesInternalName, Color.Blue);
            base.ApplyStyle(LocalizedStrings.SyntaxErrorsInternalName, Color.Red);
            // Code snippets are the only style given a background colour, a pale green behind
            // black text.
            this.ApplyStyle(LocalizedStrings.CodeSnippetsInternalName, Color.Black, Color.FromArgb(180, 228, 180), FontStyle.Regular, false);
        }
        /// <summary>
        /// Strips one pair of matching single or double quotes. Text shorter than two characters,
        /// or whose last character differs from the first, comes back unchanged, so "'a\"" is not
        /// unquoted.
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
        /// Depth-first search for the first node of kind 57 whose name matches without regard to
        /// case. If parameterName is empty, the name alone is enough; otherwise a child of the
        /// kind-59 node must carry that parameter with the given value after trimming and
        /// unquoting.
        /// </summary>
        protected ISyntaxToken FindMatchingNode(ISyntaxToken node, string name, string parameterName, string parameterValue)
        {
            ISyntaxToken result = null;
            if (node.GetDepth() == 57 && string.Compare(name, node.GetText(), true) == 0)
            {
                if (parameterName != string.Empty)
                {
                    ISyntaxToken parameters = node.FindChildByDepth(59);
                    if (parameters != null && parameters.HasChildren())
                    {
                        foreach (ISyntaxToken parameter in parameters.GetChildList())
                        {
                            if (string.Compare(parameter.GetText(), parameterName, true) == 0)
                            {
                                ISyntaxPair attribute = parameter.FindToken(NetNodeType.XmlParameter.ToString());
                                // The value is compared with ordinal equality after unquoting, so
                                // case differences in the value still count as a mismatch, unlike
                                // the name checks above.
                                if (attribute != null && attribute.Value is string && parameterValue == this.Unquote(((string)attribute.Value).Trim()))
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
            // Children are searched only when this node did not match, so an outer match always
            // hides any inner ones.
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
        /// Joins the names of every kind-60 node in the subtree in document order; nodes of other
        /// kinds add nothing themselves but their children are still visited.
        /// </summary>
        protected virtual string GetNodeText(ISyntaxToken node)
        {
            string text = node.GetDepth() == 60 ? node.GetText() : string.Empty;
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
        /// Looks only at the sibling directly before the node, and only when that sibling is of
        /// kind 55; a root node or a first child yields an empty string.
        /// </summary>
        protected virtual string GetPreviousMatchText(ISyntaxToken node, string name, string parameterName, string parameterValue)
        {
            if (node.GetParent() != null)
            {
                int index = node.IndexInParent() - 1;
                if (index >= 0)
                {
                    node = node.GetParent().GetChildList().GetItem(index);
                    if (node.GetDepth() == 55)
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
        /// Shifts a code from the secondary buffer's numbering into this parser's range, so code 2
        /// becomes 57.
        /// </summary>
        protected int OffsetNodeCode(int code)
        {
            return 55 + code;
        }
        /// <summary>
        /// Copies the node's source text into the reusable buffer, parses it there, then grafts the
        /// resulting tree back under the node with its positions shifted to document coordinates.
        /// </summary>
        protected virtual bool ParseSelection(ISyntaxToken node)
        {
            XmlSyntaxHighlighter buffer = this.EnsureEditorBuffer();
            ((LineCollection)(object)((Tokenizer)buffer).GetLines()).Clear();
            Point start = node.GetBounds().a();
            // Line numbers run from the node's start line to its end line inclusive. The first
            // line is cut at the start column so that buffer column 0 lines up with the node's
            // start.
            int line = start.Y;
            while (line <= node.GetBounds().b().Y)
            {
                ((LineCollection)(object)((Tokenizer)buffer).GetLines()).Add(line == node.GetBounds().a().Y ? this.GetLines().NameAt(line).Substring(node.GetBounds().a().X) : this.GetLines().NameAt(line));
                line++;
            }
            buffer.ReparseDocument();
            if (buffer.Tokens.Root().HasChildren())
            {
                foreach (ISyntaxToken child in buffer.Tokens.Root().GetChildList())
                {
                    this.CopyNodeTree(node, child, node.GetLocation());
                }
            }
            return true;
        }
        /// <summary>
        /// Only points on buffer line 0 get the column offset, because only that first line was cut
        /// at the node's start column. For example, (3,0) with offset (10,5) becomes (13,5), while
        /// (3,1) becomes (3,6).
        /// </summary>
        protected Point ShiftPoint(Point point, Point offset)
        {
            return new Point(point.X + (point.Y == 0 ? offset.X : 0), point.Y + offset.Y);
        }
        /// <summary>
        /// Copies recursively, shifting the start, the end and every attribute position, and
        /// remapping each kind through OffsetNodeCode.
        /// </summary>
        protected virtual void CopyNodeTree(ISyntaxToken parent, ISyntaxToken source, Point offset)
        {
            ISyntaxToken copy = new TextNode(this.ShiftPoint(source.GetLocation(), offset), source.GetText(), this.OffsetNodeCode(source.GetDepth()));
            copy.GetBounds().b(this.ShiftPoint(source.GetBounds().b(), offset));
            parent.AddChild(copy);
            if (source.HasTokens())
            {
                foreach (ISyntaxPair pair in source.GetTokenList())
                {
                    copy.AddToken(new DefaultToken(this.ShiftPoint(pair.Location, offset), pair.Key, pair.Value));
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
        [System.Runtime.CompilerServices.SpecialName]
        protected XmlSyntaxHighlighter EnsureEditorBuffer()
        {
            // The buffer is created once, on first use, and reused afterwards; ParseSelection
            // clears its lines before each use.
            if (editorBuffer == null)
            {
                editorBuffer = new CommentOffsetAdjuster();
                ((Tokenizer)editorBuffer).SetLines(new LineCollection());
            }
            return editorBuffer;
        }
        public override ISyntaxEditor CreateDocumentProvider()
        {
            TypeNameResolver resolver = new TypeNameResolver(IsCaseSensitive(), Tokens);
            resolver.LoadDefaultAssemblies();
            return resolver;
        }
        /// <summary>
        /// Kind-0 tokens get special treatment: '(' maps to stage d, while '.' and any keyword map
        /// to stage c. Every other token falls through to the base style.
        /// </summary>
        public override ParseStage GetStyleOf(CompletionRequest token)
        {
            if (token.c == 0)
            {
                char ch = token.b;
                if (ch != '(')
                {
                    if (ch == '.')
                    {
                        return ParseStage.ListMembers;
                    }
                }
                else
                {
                    return ParseStage.ParameterInfo;
                }
                if (Array.IndexOf(Keywords, token.b) >= 0)
                {
                    return ParseStage.ListMembers;
                }
            }
            return base.GetStyleOf(token);
        }
        public void AddSymbol(string name)
        {
            ((ITypeRegistry)(object)Provider).RemoveValue(name);
        }
        public bool ContainsSymbol(string name)
        {
            return ((ITypeRegistry)(object)Provider).ContainsValue(name);
        }
        public void SetProperty(string name, object value)
        {
            ((ITypeRegistry)(object)Provider).SetValue(name, value);
        }
        public bool HasProperty(string name)
        {
            return ((ITypeRegistry)(object)Provider).ContainsKey(name);
        }
        public void RegisterType(string name, Type type)
        {
            ((ITypeRegistry)(object)Provider).RegisterType(name, type);
        }
        public void RegisterTypeScoped(string name, Type type, bool scoped)
        {
            ((ITypeRegistry)(object)Provider).RegisterTypeWithImport(name, type, scoped);
        }
        public bool ReadLine(string name)
        {
            return ((ITypeRegistry)(object)Provider).UnregisterType(name);
        }
        public void LoadAssembly(System.Reflection.Assembly assembly)
        {
            ((ITypeRegistry)(object)Provider).RegisterAssembly(assembly);
        }
        public bool ContainsNamespace(string name)
        {
            return ((ITypeRegistry)(object)Provider).LoadAssembly(name);
        }
        public bool LoadAssemblyTypes(System.Reflection.Assembly assembly, bool flag)
        {
            return ((ITypeRegistry)(object)Provider).UnregisterAssembly(assembly, flag);
        }
        public bool ImportNamespace(string name, bool flag)
        {
            return ((ITypeRegistry)(object)Provider).UnregisterAssemblyByName(name, flag);
        }
        public void BeginUpdate()
        {
            ((ITypeRegistry)(object)Provider).RegisterLoadedAssemblies();
        }
        public void EndUpdate2()
        {
            ((ITypeRegistry)(object)Provider).LoadDefaultAssemblies();
        }
        /// <summary>
        /// Follows the last child at each level down to a leaf; a node with no children is returned
        /// as is.
        /// </summary>
        protected virtual ISyntaxToken GetLastDescendant(ISyntaxToken node)
        {
            if (node.HasChildren())
            {
                return this.GetLastDescendant(node.GetChildList().GetItem(node.GetChildList().Count - 1));
            }
            return node;
        }
        protected virtual void AddNode(ISyntaxToken node)
        {
            ((SyntaxHighlighter)this).Tokens.Top().AddChild(node);
        }
        protected virtual void AddAttribute(ISyntaxPair attribute)
        {
            ((SyntaxHighlighter)this).Tokens.Top().AddToken(attribute);
        }
        /// <summary>
        /// Climbs past nodes of kind 39 until it reaches a node of another kind or the root.
        /// </summary>
        protected virtual ISyntaxToken GetEnclosingNode(ISyntaxToken node)
        {
            for (; node.GetParent() != null && node.GetDepth() == 39; node = node.GetParent())
            {
            }
            return node;
        }
        /// <summary>
        /// Errors are dropped while any saved state exists, so a speculative parse that is later
        /// rolled back leaves no errors behind. The same guard applies in ReportMissingName and
        /// ReportError.
        /// </summary>
        protected virtual void AddErrorAt(Point start, Point end, string text, string message)
        {
            if (this.GetSavedStates().Count == 0)
            {
                ISyntaxRange error = new TextToken(start, text, message);
                error.Bounds.b(end);
                ((SyntaxHighlighter)this).Tokens.Top().AddBlock(error);
            }
        }
        protected virtual void ReportMissingName()
        {
            if (this.GetSavedStates().Count == 0)
            {
                this.ReportError(LocalizedStrings.SyntaxErrorText);
            }
        }
        protected virtual void ReportError(string message)
        {
            if (this.GetSavedStates().Count == 0)
            {
                ((SyntaxHighlighter)this).Tokens.Top().AddBlock(new TextToken(this.GetStartPoint(), this.GetCurrentText(), message));
            }
        }
        /// <summary>
        /// Checks whether the node's kind is allowed under the nearest enclosing node that is not
        /// of kind 39. Each rejection records an error and returns false; kinds not listed are
        /// always accepted.
        /// </summary>
        protected virtual bool ValidateNodeContext(ISyntaxToken node)
        {
            bool valid = true;
            NetNodeType parentType = (NetNodeType)this.GetEnclosingNode(((SyntaxHighlighter)this).Tokens.Top()).GetDepth();
            switch ((NetNodeType)node.GetDepth())
            {
            case NetNodeType.UsingList:
            case NetNodeType.Using:
                if (parentType != NetNodeType.Unit && parentType != NetNodeType.Namespace)
                {
                    valid = false;
                    this.ReportMissingName();
                }
                break;
            // A namespace declared anywhere other than the unit or another namespace reports an
            // error but leaves valid set to true.
            case NetNodeType.Namespace:
                if (parentType == NetNodeType.Unit || parentType == NetNodeType.Namespace)
                {
                    if (node.HasTokens())
                    {
                        foreach (ISyntaxPair pair in node.GetTokenList())
                        {
                            if (pair.Key == NetNodeType.Modifier.ToString() && pair.Value is string)
                            {
                                string modifier = (string)pair.Value;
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
                if (parentType == NetNodeType.Interface)
                {
                    this.AddErrorAt(node.GetLocation(), this.GetStartPoint(), node.GetText(), LocalizedStrings.InterfaceMembersError);
                    valid = false;
                }
                break;
            case NetNodeType.Constructor:
            case NetNodeType.Destructor:
                if (parentType == NetNodeType.Namespace || parentType == NetNodeType.Unit)
                {
                    this.AddErrorAt(node.GetLocation(), this.GetStartPoint(), node.GetText(), LocalizedStrings.NamespaceContentsError);
                    valid = false;
                }
                else if (parentType == NetNodeType.Interface)
                {
                    this.AddErrorAt(node.GetLocation(), this.GetStartPoint(), node.GetText(), LocalizedStrings.InterfaceMembersError);
                    valid = false;
                }
                break;
            case NetNodeType.Event:
                if (parentType == NetNodeType.Namespace || parentType == NetNodeType.Unit)
                {
                    this.AddErrorAt(node.GetLocation(), this.GetStartPoint(), node.GetText(), LocalizedStrings.NamespaceContentsError);
                    valid = false;
                }
                break;
            case NetNodeType.Delegate:
                if (parentType == NetNodeType.Interface)
                {
                    this.AddErrorAt(node.GetLocation(), this.GetStartPoint(), node.GetText(), LocalizedStrings.InterfaceMembersError);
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
                if (parentType == NetNodeType.Namespace || parentType == NetNodeType.Unit)
                {
                    // Methods, properties, indexers and fields end their error span at
                    // currentPoint, while the cases above end it at GetStartPoint().
                    this.AddErrorAt(node.GetLocation(), currentPoint, node.GetText(), LocalizedStrings.NamespaceContentsError);
                    valid = false;
                }
                break;
            case NetNodeType.Field:
                if (parentType == NetNodeType.Namespace || parentType == NetNodeType.Unit)
                {
                    this.AddErrorAt(node.GetLocation(), currentPoint, node.GetText(), LocalizedStrings.NamespaceContentsError);
                    valid = false;
                }
                else if (parentType == NetNodeType.Interface)
                {
                    this.AddErrorAt(node.GetLocation(), currentPoint, node.GetText(), LocalizedStrings.InterfaceMembersError);
                    valid = false;
                }
                break;
            }
            return valid;
        }
        /// <summary>
        /// Flags with ModifierFlags.Labeled every declaration that has a body token, and rejects bodies
        /// inside interfaces. Children are checked only while valid is still true.
        /// </summary>
        protected virtual bool ValidateDeclarationModifiers(ISyntaxToken node)
        {
            bool valid = true;
            NetNodeType parentType = (NetNodeType)this.GetEnclosingNode(((SyntaxHighlighter)this).Tokens.Top()).GetDepth();
            NetNodeType nodeType = (NetNodeType)node.GetDepth();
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
                    node.SetOptions(node.GetOptions() | ModifierFlags.Labeled);
                    if (parentType == NetNodeType.Interface)
                    {
                        node.AddBlock(new TextToken(body.Location, body.Key, LocalizedStrings.InterfaceDefinitionError));
                        valid = false;
                    }
                }
                break;
            }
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
        /// The root's span is stretched to currentPoint before the unclosed nodes are reported, so
        /// errors still appear at the end of the file.
        /// </summary>
        protected virtual bool FinalizeParse()
        {
            bool valid = true;
            ISyntaxToken root = Tokens.Root();
            root.SetDepth(1);
            root.SetLocation(Point.Empty);
            valid = this.HasPendingInput();
            Tokens.Root().GetBounds().b(currentPoint);
            if (!this.ReportUnclosedNodes())
            {
                valid = false;
            }
            if (!this.ResolveNodeNesting(Tokens.Top()))
            {
                valid = false;
            }
            return valid;
        }
        /// <summary>
        /// Reports every node still open on the stack and pops each one until the root is reached.
        /// Each error is one column wide, and each popped node's end is set to currentPoint.
        /// </summary>
        protected virtual bool ReportUnclosedNodes()
        {
            bool valid = true;
            ISyntaxToken node = Tokens.Top();
            while (node != Tokens.Root())
            {
                this.AddErrorAt(node.GetLocation(), new Point(node.GetLocation().X + 1, node.GetLocation().Y), node.GetText(), LocalizedStrings.EndOfFileText);
                node.GetBounds().b(currentPoint);
                Tokens.Clear();
                node = Tokens.Top();
                valid = false;
            }
            return valid;
        }
        /// <summary>
        /// Children are visited last to first so that re-parenting during the walk does not disturb
        /// the indexes still to be visited. An unflagged node of kind 39 gives its children to its
        /// parent and leaves an end-of-file error there.
        /// </summary>
        protected virtual bool ResolveNodeNesting(ISyntaxToken node)
        {
            bool valid = true;
            if (node.HasChildren())
            {
                for (int index = node.GetChildList().Count - 1; index >= 0; index--)
                {
                    if (!this.ResolveNodeNesting(node.GetChildList().GetItem(index)))
                    {
                        valid = false;
                    }
                }
            }
            if (node.GetDepth() == 39 && (node.GetOptions() & ModifierFlags.Labeled) == 0 && node.GetParent() != null)
            {
                if (node.HasChildren())
                {
                    foreach (ISyntaxToken child in node.GetChildList())
                    {
                        node.GetParent().AddChild(child);
                    }
                    node.GetChildList().Clear();
                }
                node.GetParent().AddBlock(new TextToken(node.GetLocation(), node.GetText(), LocalizedStrings.EndOfFileText));
            }
            return valid;
        }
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
        /// currentPoint is captured before advancing, so it marks where the previous token ended.
        /// Tokens are then skipped until one is accepted or the input ends.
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
        protected virtual bool IsTypeDeclarationNode(ISyntaxToken node)
        {
            switch (node.GetDepth())
            {
            case 17:
            case 18:
            case 19:
                return true;
            default:
                return false;
            }
        }
        protected virtual bool IsPlaceholderNode(ISyntaxToken node)
        {
            return NodeUtils.j(this.GetEnclosingNode(node));
        }
        /// <summary>
        /// Inserts each deferred node into the node found at its position, marking it with
        /// ModifierFlags.Labeled when the target is a placeholder. Nodes with no target are dropped when
        /// the list is cleared.
        /// </summary>
        protected virtual void ResolveDeferredNodes()
        {
            foreach (ISyntaxToken deferred in deferredNodes)
            {
                ISyntaxToken target = Tokens.Find((object)deferred.GetLocation(), pointComparer);
                if (target != null)
                {
                    if (this.IsPlaceholderNode(target))
                    {
                        deferred.SetOptions(deferred.GetOptions() | ModifierFlags.Labeled);
                    }
                    target.InsertChild(deferred, orderComparer);
                }
            }
            deferredNodes.Clear();
        }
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
        /// The four ParseXAt methods share one pattern: rewind the tokenizer to the node's start,
        /// empty the node, then parse again from there.
        /// </summary>
        protected virtual bool ParseDeclarationAt(ISyntaxToken node)
        {
            ((Tokenizer)this).SetPosition(node.GetLocation().Y, node.GetLocation().X, 0);
            node.Clear();
            this.ParseNextToken();
            this.ParseSelection(node);
            deferredNodes.Clear();
            return true;
        }
        protected virtual bool ParseBlockAt(ISyntaxToken node)
        {
            ((Tokenizer)this).SetPosition(node.GetLocation().Y, node.GetLocation().X, 0);
            node.Clear();
            this.ParseNextToken();
            this.CanCloseBlock(node);
            return true;
        }
        protected virtual bool ParseHeaderAt(ISyntaxToken node)
        {
            ((Tokenizer)this).SetPosition(node.GetLocation().Y, node.GetLocation().X, 0);
            node.Clear();
            this.ParseNextToken();
            this.CanOpenBlock(node);
            return true;
        }
        protected virtual bool ParseCommentAt(ISyntaxToken node)
        {
            ((Tokenizer)this).SetPosition(node.GetLocation().Y, node.GetLocation().X, 0);
            node.Clear();
            this.ParseNextToken();
            this.IsHeaderNode(node);
            return true;
        }
        /// <summary>
        /// Walks outward from the node through enclosing nodes as long as each one carries the
        /// LexerConstants.z token, and returns the last one reached.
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
                node = NodeUtils.c(current.GetParent());
                if (node == null)
                {
                    break;
                }
            }
            return current;
        }
        protected virtual bool ParseSelectedNode(ISyntaxToken node, Point position)
        {
            ISyntaxPair start = node.FindToken(LexerConstants.y);
            if (start != null)
            {
                ((Tokenizer)this).SetPosition(start.Location.Y, start.Location.X, 0);
                node.Clear();
                ((SyntaxHighlighter)this).Tokens.Push(node);
                try
                {
                    this.ParseNextToken();
                    this.NodeAttributeEntry();
                    // After reparsing, the positions of the v and x tokens are copied onto the
                    // parent's matching tokens so the parent's span stays in step with the edit.
                    if (node.GetParent() != null)
                    {
                        start = node.FindToken(LexerConstants.v);
                        ISyntaxPair parentPair;
                        if (start != null)
                        {
                            parentPair = node.GetParent().FindToken(LexerConstants.v);
                            if (parentPair != null)
                            {
                                parentPair.Location = start.Location;
                            }
                        }
                        start = node.FindToken(LexerConstants.x);
                        if (start != null)
                        {
                            parentPair = node.GetParent().FindToken(LexerConstants.x);
                            if (parentPair != null)
                            {
                                parentPair.Location = start.Location;
                            }
                        }
                    }
                }
                finally
                {
                    ((SyntaxHighlighter)this).Tokens.Clear();
                }
                return true;
            }
            return false;
        }
        public override ISyntaxToken GetNodeAt(Point position, out Point start)
        {
            start = Point.Empty;
            ISyntaxToken node = ((SyntaxHighlighter)this).Tokens.Find((object)position, pointComparer);
            ISyntaxToken found = node != null ? NodeUtils.c(node) : null;
            if (found != null)
            {
                start = found.GetLocation();
                // One column is added so the position falls just after the opening character.
                start.X += 1;
                return found.GetParent();
            }
            found = node != null ? NodeUtils.f(node) : null;
            if (found != null)
            {
                ISyntaxPair body = found.FindToken(LexerConstants.v);
                start = body != null ? body.Location : found.GetLocation();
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
            return node != null && NodeUtils.j(node);
        }
        /// <summary>
        /// Descends through the children that cover the line and returns true only when a type
        /// declaration ends on that line. The search stops at the first non-root node that starts
        /// on the line.
        /// </summary>
        public override bool HasNodeOnLine(int line)
        {
            ISyntaxToken node = ((SyntaxHighlighter)this).Tokens.Root();
            while (node != null)
            {
                Point location = node.GetLocation();
                if (location.Y == line && node != ((SyntaxHighlighter)this).Tokens.Root())
                {
                    break;
                }
                node = node.FindChild((object)line, startComparer);
                if (node != null)
                {
                    if (node.GetBounds().b().Y == line && this.IsTypeDeclarationNode(node))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public override void SaveState()
        {
            base.SaveState();
            savedPoint = currentPoint;
        }
        public override void RestoreCursorPosition(bool restore)
        {
            base.RestoreCursorPosition(restore);
            if (restore)
            {
                currentPoint = savedPoint;
            }
        }
        public override void ClearState()
        {
            base.ClearState();
            deferredNodes.Clear();
        }
        public override void ReparseDocument()
        {
            this.Reset3();
            this.ParseNextToken();
            this.FinalizeParse();
            this.ResolveDeferredNodes();
            base.ReparseDocument();
        }
        /// <summary>
        /// Picks the narrowest reparse for the kind of node at the edit position. Deferred nodes
        /// are cleared first so that only those gathered during this reparse get resolved.
        /// </summary>
        public override bool ApplyEditAt(Point position)
        {
            bool result = false;
            deferredNodes.Clear();
            ISyntaxToken node = Tokens.Find((object)position, pointComparer);
            if (node != null)
            {
                if (NodeUtils.i(node))
                {
                    node = NodeUtils.g(node);
                    result = node != null ? this.ParseDeclarationAt(node) : false;
                }
                else if (node.GetDepth() == 3)
                {
                    result = this.ParseHeaderAt(node);
                }
                else if (node.GetDepth() == 2)
                {
                    result = this.ParseBlockAt(node);
                }
                else if (NodeUtils.a(ref node, true))
                {
                    result = this.ParseCommentAt(node);
                }
                else if (node.GetDepth() == 1)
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
            this.Parser = LexerConstants.t;
        }
        public override void AddOpenDelimiters()
        {
            this.Keywords = LexerConstants.ap.ToCharArray();
        }
        public override void AddCloseDelimiters()
        {
            this.Operators = LexerConstants.ar.ToCharArray();
        }
        public override void AddSeparators()
        {
            this.Delimiters = LexerConstants.@as.ToCharArray();
        }
        public override bool HasKeywords()
        {
            return !this.CharArray(Keywords, LexerConstants.ap.ToCharArray());
        }
        public override bool HasOperators()
        {
            return !this.CharArray(Operators, LexerConstants.ar.ToCharArray());
        }
        public override bool HasComments()
        {
            return !this.CharArray(this.Comments, LexerConstants.@as.ToCharArray());
        }
        [System.Runtime.CompilerServices.SpecialName]
        public override bool IsCaseSensitive()
        {
            return true;
        }
    }
}
