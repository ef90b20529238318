/*
 * Declares the enums and contracts around a parsed document: stages and flags for completion and
 * scanning, an error-level enum and parameter flags. ISyntaxDocument joins token reading from
 * ISyntaxState with loading from ITextSource and adds lookups by position. Its tree is made of
 * ISyntaxToken nodes, each holding child tokens, ISyntaxPair key/value entries with a location,
 * and ISyntaxRange spans with text, tooltip and bounds. ISyntaxEditor resolves, evaluates and
 * collects items for a token at a point, several of its methods returning ParseFlags through out
 * parameters. ISyntaxView exposes a root and a top token and takes position updates tagged with a
 * TokenKind.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Collections;

namespace VelneNo.Syntax
{
    /// <summary>
    /// What a completion request shows; also passed to TryGetToken.
    /// </summary>
    internal enum ParseStage
    {
        None,
        QuickInfo,
        ListMembers,
        ParameterInfo,
        CompleteWord,
        ListAlternatives,
        ListSnippets
    }

    /// <summary>
    /// Values are positional, from Navigate 0 through Update 7; ISyntaxView.UpdatePositions takes
    /// one as its last argument.
    /// </summary>
    internal enum TokenKind
    {
        Navigate,
        Insert,
        Delete,
        BreakLine,
        UnbreakLine,
        DeleteBlock,
        InsertBlock,
        Update
    }

    [Flags()]
    internal enum ParseFlags
    {
        /// <summary>
        /// None is 0 as the first member, and every other member is one distinct bit from 0x1 to
        /// 0x4000. Members therefore combine with |, e.g. Instance | Static | Field = 0x1 | 0x2 |
        /// 0x10 = 0x13, and (flags &amp; ParseFlags.Field) != 0 tests a single bit.
        /// </summary>
        None,
        Instance = 1,
        Static = 2,
        NonPublic = 4,
        Private = 8,
        Field = 0x10,
        Property = 0x20,
        Method = 0x40,
        Qualified = 0x80,
        FullName = 0x100,
        Imports = 0x200,
        Snippet = 0x400,
        /// <summary>
        /// b and c tell how a completion word was read: b a plain name, c a qualified one.
        /// </summary>
        b = 0x800,
        c = 0x1000,
        /// <summary>
        /// The members found are shown as a tooltip list rather than a completion list.
        /// </summary>
        Tooltip = 0x2000,
        /// <summary>
        /// The reading a parser reports when it gives no answer of its own.
        /// </summary>
        a = 0x4000
    }

    [Flags()]
    internal enum ScanFlags
    {
        /// <summary>
        /// The seven non-zero members are the bits 0x1 to 0x40, so all of them set together give
        /// 0x7F; ISyntaxDocument reads and writes this type through ScanOptions and SetFlags.
        /// </summary>
        None = 0,
        AutoIndent = 0x1,
        Brackets = 0x2,
        Folding = 0x4,
        Highlight = 0x8,
        Completion = 0x10,
        Outline = 0x20,
        Runnable = 0x40
    }

    internal delegate void NodeEventHandler2(object sender, ChangeEventArgs e);
    internal delegate void NodeExpandingEventHandler(object sender, NodeExpandingEventArgs e);

    /// <summary>
    /// Members are numbered by position from None = 0, so State8 is 8.
    /// </summary>
    internal enum ScanState
    {
        None,
        State1,
        State2,
        State3,
        State4,
        State5,
        State6,
        State7,
        State8
    }

    internal enum ErrorLevel
    {
        /// <summary>
        /// Values rise from None 0 to Error 3, so a comparison such as level &gt;=
        /// ErrorLevel.Warning matches Warning and Error only.
        /// </summary>
        None = 0,
        Info = 1,
        Warning = 2,
        Error = 3
    }

    /// <summary>
    /// Flags of a parameter in a signature hint (TypeDeclaration.Style); bits combine.
    /// </summary>
    [Flags()]
    internal enum CharClass
    {
        None = 0x0,
        Optional = 0x1,
        /// <summary>
        /// Since None is 0, test a bit with &amp; rather than by equality; for example, Out | ByRef
        /// is 0x4 | 0x8 = 0xC, which equals neither Out nor ByRef.
        /// </summary>
        In = 0x2,
        Out = 0x4,
        ByRef = 0x8,
        Retval = 0x10
    }

    internal interface IParseListener
    {
        /// <summary>
        /// IParseEvents.AddChanged and RemoveChanged take listeners of this interface, while
        /// ISyntaxDocument.AddChanged takes a plain EventHandler.
        /// </summary>
        void OnEvent(object sender, EventArgs e);
    }

    /// <summary>
    /// ISyntaxDocument inherits LoadFromReader(TextReader) twice, returning void from IParseContext
    /// and bool from ITextSource, so an implementing class has to implement at least one of them
    /// explicitly.
    /// </summary>
    internal interface ISyntaxDocument : ISyntaxState, IParseContext, ITextSource
    {

        void Load();
        bool ApplyEditAt(Point position);
        bool TryGetToken(Point position, out ISyntaxToken token, ParseStage stage);
        int MakeInputHintList(IList items);
        int GetSmartIndent(int index, bool exact);
        string Format(int index, string text, short[] styles);
        /// <summary>
        /// Fills the list with the ISyntaxRange blocks (error ranges with their messages) of the tree.
        /// </summary>
        int GetOutlineRanges(IList items);

        void Attach(string name, Point position, CompletionRequest callback);
        bool GetWordAt(Point position, out string text);

        string get_Title();
        /// <summary>
        /// GetNodeAt also returns a second Point through out location, while GetTokenAt takes the
        /// same position and returns only the token.
        /// </summary>
        ISyntaxToken GetNodeAt(Point position, out Point location);
        ISyntaxToken GetTokenAt(Point position);
        bool ShiftBlock(ISyntaxToken token);
        object Evaluate(string text, Point position);
        int CollectChildren(ISyntaxToken token, ISyntaxItemList2 items);

        void ResetParser();
        void ClearKeywords();
        void LoadReservedWords();
        void ClearComments();
        void ClearDelimiters();
        bool IsSeparatorLine(int index);
        
        ScanFlags ScanOptions();
        void SetFlags(ScanFlags value);
        ISyntaxView ScanCommentStart();
        void SetView(ISyntaxView value);
        ISyntaxEditor ScanComment();
        void SetEditor(ISyntaxEditor value);
        IStreamableList ScanCDataEnd();

        bool ScanCData();
        bool ScanWhitespace();
        void SetEnabled(bool value);

        char[] ScanText();
        void SetTextChars(char[] value);
        char[] ScanTagOpen();
        void SetTagChars(char[] value);
        char[] Comments();
        void SetComments(char[] value);
        char[] Delimiters();
        void IsItemAt(char[] value);

        void AddChanged(EventHandler handler);
        void RemoveChanged(EventHandler handler);
    }
    [Flags()]
    internal enum ModifierFlags
    {
        /// <summary>
        /// Each member is a single bit from 0x1 to 0x20, so members combine, e.g. Hint | Labeled =
        /// 0x2 | 0x10 = 0x12.
        /// </summary>
        None = 0,
        a = 1,
        /// <summary>Adds an indent level to the lines inside the node.</summary>
        Hint = 2,
        Token = 4,
        Active = 8,
        /// <summary>The node makes an outlining region (multi-line comments, bodies, elements).</summary>
        Labeled = 0x10,
        /// <summary>Its members are visited along with it (a VB module).</summary>
        Expandable = 0x20
    }

    /// <summary>
    /// Each of these three lists adds a typed GetItem/SetItem pair over the object-based IList
    /// indexer, one list for each kind of content an ISyntaxToken holds: pairs, child tokens and
    /// ranges.
    /// </summary>
    internal interface ISyntaxTokenList : IList, ICollection, IEnumerable
    {
        [System.Runtime.CompilerServices.SpecialName]
        ISyntaxPair GetItem(int index);
        [System.Runtime.CompilerServices.SpecialName]
        void SetItem(int index, ISyntaxPair value);
    }
    internal interface ISyntaxItemList2 : IList, ICollection, IEnumerable
    {
        ISyntaxToken GetItem(int index);
        void SetItem(int index, ISyntaxToken value);
    }
    internal interface ISyntaxSpanList : IList, ICollection, IEnumerable
    {
        [System.Runtime.CompilerServices.SpecialName]
        ISyntaxRange GetItem(int index);
        [System.Runtime.CompilerServices.SpecialName]
        void SetItem(int index, ISyntaxRange value);
    }
    internal interface ISyntaxEditor
    {

        object Resolve(string text, ISyntaxToken token, Point position);
        /// <summary>
        /// The range resolvers take pattern, start and end by ref, so the call may change the
        /// caller's values, and they must assign flags because it is out. The longer ResolveRange
        /// overload also returns start and end indexes.
        /// </summary>
        object ResolveRange(string text, ISyntaxToken token, ref string pattern, ref Point start, ref Point end, out ParseFlags flags);
        object ResolveNextRange(string text, ISyntaxToken token, ref string pattern, ref Point start, ref Point end, out ParseFlags flags);
        object ResolveRange(string text, ISyntaxToken token, ref string pattern, ref Point start, ref Point end, out int startIndex, out int endIndex, out ParseFlags flags);

        void Collect(ISyntaxToken token, Point position, INodeList nodes, object data, string text, ParseFlags flags, ref int index);
        void Collect(INodeList nodes, object data, string text, int index, ParseFlags flags);
        object Evaluate(ISyntaxToken token, Point position, object data, string text, out ParseFlags flags);
        string Format(INodeList nodes, ISyntaxToken token, object data, string text, bool full);
        object ResolveAt(string pattern, ISyntaxToken token, Point position);

        int CollectChildren(ISyntaxToken token, ISyntaxItemList2 items);

        void AddObserver(ISyntaxView view);
        bool RemoveObserver(ISyntaxView view);

        void SetState(string name, bool folded);
        bool Insert(string name);
        IStreamableList GetState(string name);

        bool IsEnabled();
        void SetEnabled(bool value);

        bool IsActive();

        ISyntaxView GetView();

        IList GetItems();

        void AddNodeRequested(TokenEventHandler handler);
        void RemoveNodeRequested(TokenEventHandler handler);

        void AddTextRequested(NodeEventHandler handler);
        void RemoveTextRequested(NodeEventHandler handler);


    }

    internal interface ISyntaxToken
    {


        void Clear();

        int AddChild(ISyntaxToken child);

        ISyntaxToken ToString();

        /// <summary>
        /// InsertChild, FindChild and SortChildren each take the IComparer to order by, so the
        /// ordering comes from the caller, not from the token.
        /// </summary>
        int InsertChild(ISyntaxToken child, IComparer comparer);

        void AddChildren(ISyntaxItemList2 children);

        int AddToken(ISyntaxPair token);

        ISyntaxPair get_Start();

        void AddTokens(ISyntaxTokenList tokens);

        int AddBlock(ISyntaxRange block);

        ISyntaxRange get_End();

        void AddBlocks(ISyntaxSpanList blocks);

        ISyntaxToken FindChildByText(string text);

        ISyntaxToken FindChildByDepth(int depth);

        ISyntaxToken FindChild(object value, IComparer comparer);

        ISyntaxPair FindToken(string key);

        void SortChildren(IComparer comparer);

        int AdjustLength(int index, int count);

        ISyntaxToken GetParent();
        VelneNo.Common.Extent GetBounds();
        Point GetLocation();
        Size GetSize();
        string GetText();
        int GetDepth();
        ModifierFlags GetOptions();

        void SetBounds(VelneNo.Common.Extent value);
        void SetLocation(Point value);
        void SetSize(Size value);

        void SetText(string value);
        void SetDepth(int value);

        void SetParent(ISyntaxToken value);
        void SetOptions(ModifierFlags value);

        /// <summary>
        /// Children, pairs and ranges each appear as an array with a getter and setter, as a typed
        /// list, and through a Has check and a count.
        /// </summary>
        ISyntaxToken[] GetChildArray();
        void SetChildArray(ISyntaxToken[] value);
        ISyntaxPair[] GetTokenArray();
        void SetTokenArray(ISyntaxPair[] value);
        ISyntaxRange[] GetBlockArray();
        void SetBlockArray(ISyntaxRange[] value);

        ISyntaxItemList2 GetChildList();
        ISyntaxTokenList GetTokenList();
        ISyntaxSpanList GetBlockList();
        bool HasChildren();
        bool HasTokens();
        bool HasBlocks();
        int CountAncestors();
        int ChildCount();
        int TokenCount();
        int BlockCount();
        int IndexInParent();



    }

    internal interface ISyntaxPair
    {



        string Key { get; set; }
        object Value { get; set; }
        Point Location { get; set; }


    }

    internal interface ISyntaxRange
    {
        string Text { get; set; }
        string Tooltip { get; set; }
        Point Location { get; set; }
        Size Extent { get; set; }
        VelneNo.Common.Extent Bounds { get; set; }
    }

    internal interface ISyntaxView
    {
        void Refresh();
        void Push(ISyntaxToken value);
        ISyntaxToken Clear();
        void RemoveRegion(Rectangle rect);
        void UpdatePositions(int left, int top, int width, int height, TokenKind type);

        ISyntaxToken Find(object value, IComparer comparer);

        void Sort(IComparer comparer);

        ISyntaxToken Root();
        ISyntaxToken Top();

    }

    /// <summary>
    /// Members are numbered by position from None = 0, so Stage11 is 11.
    /// </summary>
    internal enum LexerStage
    {
        None,
        Stage1,
        Stage2,
        Stage3,
        Stage4,
        Stage5,
        Stage6,
        Stage7,
        Stage8,
        Stage9,
        Stage10,
        Stage11
    }

}
