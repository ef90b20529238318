/*
 * Declares the syntax layer's contracts: token and node kinds for an XML lexer, typed lists of tag
 * sets, entries, words, units, tokens, name and pair holders and delimiter rules, the syntax item
 * and block trees, and string-based style and element settings. Most lists extend IList and add a
 * typed accessor beside the object-typed one, often named Indexer and marked [SpecialName].
 * ISyntaxCollection adds loading and saving through files, streams, readers and writers, sorting,
 * and add and remove event subscription; IStreamableList, ISyntaxItemList and ISyntaxBlockList
 * build on it. ISyntaxItem and ISyntaxBlock extend IComparable, so each carries its own ordering
 * through CompareTo.
 */
#nullable enable
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using VelneNo.Editor;

namespace VelneNo.Syntax;

/// <summary>
/// Values run from None = 0 to CDATABody = 13 in declaration order; None is the default, so an
/// unset field reads as None.
/// </summary>
internal enum XmlLexerToken
{
  None,
  WhiteSpace,
  Body,
  OpenTag,
  CloseTag,
  OpenEndTag,
  CloseEndTag,
  Equal,
  TagName,
  ParamName,
  ParamValue,
  Comment,
  CDATA,
  CDATABody
}

/// <summary>
/// XmlUnit through XmlComment are numbered 1 to 7, with None = 0 as the default value.
/// </summary>
internal enum XmlNodeType
{
  None,
  XmlUnit,
  XmlOpenTag,
  XmlCloseTag,
  XmlParameter,
  XmlParameters,
  XmlBody,
  XmlComment
}

internal interface ILexerSets
{
  [SpecialName]
  ITagSetList Primary();

  [SpecialName]
  IEntryList Secondary();
}

/// <summary>
/// Start is typed bool and End is typed int, each with a getter and setter overload.
/// </summary>
internal interface ITokenInfo : VelneNo.Common.Extent
{
  [SpecialName]
  string Label();

  [SpecialName]
  string Prefix();

  [SpecialName]
  bool Start();

  [SpecialName]
  void Start(bool value);

  [SpecialName]
  int End();

  [SpecialName]
  void End(int value);
}

/// <summary>
/// Value, Start and Finish have getters only and Level has only a setter; CompareTo from
/// IComparable decides how blocks order among themselves.
/// </summary>
internal interface ISyntaxBlock : IComparable
{
  [SpecialName]
  string Name();

  [SpecialName]
  void Name(string value);

  [SpecialName]
  string Value();

  [SpecialName]
  string Alias();

  [SpecialName]
  void Alias(string value);

  [SpecialName]
  void Level(int value);

  [SpecialName]
  ISyntaxBlockList Start();

  [SpecialName]
  ISyntaxItemList Finish();

  [SpecialName]
  ISyntaxBlockList Next();

  [SpecialName]
  void Next(ISyntaxBlockList value);

  int d();
}

/// <summary>
/// The style list: New() appends a new style, ItemAt(int) inserts one, FindStyle(string) looks one
/// up by name and GetStyle(int) is the typed counterpart of IList's object indexer.
/// </summary>
[DefaultMember("Item")]
internal interface ISyntaxNodeList : IList, ICollection, IEnumerable
{
  IStyle New();

  IStyle ItemAt(int i);

  IStyle FindStyle(string i);

  IStyle GetStyle(int index);
}

internal interface ITagSet
{
  [SpecialName]
  string OpenTag();

  [SpecialName]
  void OpenTag(string value);

  [SpecialName]
  string CloseTag();

  [SpecialName]
  void CloseTag(string value);

  [SpecialName]
  string OpenEndTag();

  [SpecialName]
  void OpenEndTag(string value);

  [SpecialName]
  string CloseEndTag();

  [SpecialName]
  void CloseEndTag(string value);

  [SpecialName]
  string CommentTag();

  [SpecialName]
  void CommentTag(string value);

  [SpecialName]
  bool IsEnabled();

  [SpecialName]
  void IsEnabled(bool value);
}

/// <summary>
/// DefaultMember("Item") matches the metadata name of IList's indexer, which languages and
/// reflection code that honor DefaultMember treat as the default member; Indexer(int) is the typed
/// way to read an element.
/// </summary>
[DefaultMember("Item")]
internal interface ITagSetList : IList, ICollection, IEnumerable
{
  ITagSet TagSets();

  ITagSet TagSetAt(int index);

  [SpecialName]
  ITagSet Indexer(int index);
}

[DefaultMember("Item")]
internal interface IEntryList : IList, ICollection, IEnumerable
{
  IExtendedProperty Entries();

  IExtendedProperty EntryAt(int index);

  [SpecialName]
  IExtendedProperty Indexer(int index);
}

[DefaultMember("Item")]
internal interface ILexerSetList : IList, ICollection, IEnumerable
{
  ILexerSets LexerSets();

  ILexerSets LexerSetAt(int index);

  [SpecialName]
  ILexerSets Indexer(int index);
}

/// <summary>
/// Besides access by index, WordNamed looks a word up by name; which entry comes back when names
/// repeat is left to the implementation.
/// </summary>
[DefaultMember("Item")]
internal interface IWordList : IList, ICollection, IEnumerable
{
  IStyleProvider Words();

  IStyleProvider WordAt(int index);

  IStyleProvider WordNamed(string name);

  [SpecialName]
  IStyleProvider Indexer(int index);
}

[DefaultMember("Item")]
internal interface IUnitList : IList, ICollection, IEnumerable
{
  IStyleSet Units();

  IStyleSet UnitAt(int index);

  int CountOf(string name);

  [SpecialName]
  IStyleSet Indexer(int index);
}

/// <summary>
/// Mixes plain methods with get-only properties, so the delimiter strings and Styles can be read
/// but not assigned through this interface.
/// </summary>
internal interface ISyntaxOptions
{
  bool IsEnabled();

  bool IsCommentStyle(int i);

  void Reset();

  string Prefix { get; }

  string Suffix { get; }

  string Separator { get; }

  string Terminator { get; }

  string Quote { get; }

  string BlockCommentStart { get; }

  string Escape { get; }

  ISyntaxNodeList Styles { get; }

  ITokenList Filters();
}

[DefaultMember("Item")]
internal interface INameHolderList : IList, ICollection, IEnumerable
{
  INameHolder NameHolders();

  INameHolder NameHolderAt(int index);

  [SpecialName]
  INameHolder Indexer(int index);
}

internal interface INameHolder
{
  [SpecialName]
  string Name();

  [SpecialName]
  void Name(string value);
}

[DefaultMember("Item")]
internal interface IPairHolderList : IList, ICollection, IEnumerable
{
  IPairHolder PairHolders();

  IPairHolder PairHolderAt(int index);

  [SpecialName]
  IPairHolder Indexer(int index);
}

internal interface IPairHolder
{
  [SpecialName]
  string Start();

  [SpecialName]
  void Start(string value);

  [SpecialName]
  string End();

  [SpecialName]
  void End(string value);
}

[DefaultMember("Item")]
internal interface IDelimiterRuleList : IList, ICollection, IEnumerable
{
  IDelimiterRule Rules();

  IDelimiterRule RuleAt(int index);

  [SpecialName]
  IDelimiterRule Indexer(int index);
}

internal interface IDelimiterRule
{
  [SpecialName]
  ErrorLevel Pattern();

  [SpecialName]
  void Pattern(ErrorLevel value);
}

[DefaultMember("Item")]
internal interface ITokenList : IList, ICollection, IEnumerable
{
  IHighlightRule Tokens();

  IHighlightRule TokenAt(int index);

  IHighlightRule TokenNamed(string name);

  [SpecialName]
  IHighlightRule Indexer(int index);
}

/// <summary>
/// Offers three load routes (a file name, a TextReader and a Stream) and two save routes (a
/// TextWriter and a Stream), each reporting success as a bool.
/// </summary>
internal interface ISyntaxCollection : IList, ICollection, IEnumerable
{
  bool IsValidIndex(int index);

  string SubstringAt(int index, int length);

  string GetLabel(int index);

  string GetName(int index);

  int IndexOfLabel(string label, bool ignoreCase);

  ISyntaxCollection Clone();

  /// <summary>
  /// Overloads IList.Contains(object); a call with a string argument binds to this overload at
  /// compile time because string is the more specific parameter type.
  /// </summary>
  bool Contains(string value);

  bool SaveTo(TextWriter writer);

  bool SaveToStream(Stream stream);

  bool Load(string fileName);

  bool LoadFrom(TextReader reader);

  bool LoadFromStream(Stream stream);

  void Sort();

  void Sort(IComparer comparer);

  /// <summary>
  /// As with the other Synchronized subscribe members, the flag covers method bodies only, so an
  /// implementation locks only if it declares the attribute itself.
  /// </summary>
  [MethodImpl(MethodImplOptions.Synchronized)]
  [SpecialName]
  void SubscribeAdded(NodeExpandingEventHandler handler);

  [MethodImpl(MethodImplOptions.Synchronized)]
  [SpecialName]
  void UnsubscribeAdded(NodeExpandingEventHandler handler);

  [MethodImpl(MethodImplOptions.Synchronized)]
  [SpecialName]
  void SubscribeRemoved(NodeEventHandler2 handler);

  [MethodImpl(MethodImplOptions.Synchronized)]
  [SpecialName]
  void UnsubscribeRemoved(NodeEventHandler2 handler);

  int ColumnCount();

  [SpecialName]
  string[] Names();

  [SpecialName]
  int[] Indexes();

  [SpecialName]
  string[] Labels();

  /// <summary>
  /// A method introduced in a derived interface hides base members of the same name that are not
  /// methods, so on an ISyntaxCollection reference IsReadOnly refers to these methods; IList's
  /// IsReadOnly property needs a cast to IList.
  /// </summary>
  [SpecialName]
  bool IsReadOnly();

  [SpecialName]
  void IsReadOnly(bool value);

  [SpecialName]
  int Capacity();

  [SpecialName]
  void Capacity(int value);

  [SpecialName]
  ImageList Images();

  [SpecialName]
  void Images(ImageList value);

  [SpecialName]
  bool ShowImages();

  [SpecialName]
  void ShowImages(bool value);

  [SpecialName]
  bool IsSorted();

  [SpecialName]
  void IsSorted(bool value);

  [SpecialName]
  string Title();

  [SpecialName]
  void Title(string value);

  [SpecialName]
  string Key();
}

/// <summary>
/// FindIndex returns the matching ISyntaxItem for a name, not a number.
/// </summary>
internal interface IStreamableList : ISyntaxCollection, IList, ICollection, IEnumerable
{
  ISyntaxItem FindIndex(string name, bool ignoreCase);
}

internal interface ISyntaxItem : IComparable
{
  [SpecialName]
  ISyntaxElement Parent();

  [SpecialName]
  void Parent(ISyntaxElement value);

  [SpecialName]
  ILexerSetList Kind();

  [SpecialName]
  INameHolderList Options();

  [SpecialName]
  IPairHolderList Flags();

  [SpecialName]
  ISyntaxLabels Rule();

  [SpecialName]
  void Rule(ISyntaxLabels value);

  [SpecialName]
  string Text();

  [SpecialName]
  int Depth();

  [SpecialName]
  void Depth(int value);

  [SpecialName]
  object Tag();

  [SpecialName]
  void Tag(object value);

  [SpecialName]
  ISyntaxItemList Children();

  [SpecialName]
  void Children(ISyntaxItemList value);
}

internal interface ISyntaxLabels
{
  void CopyFrom(ISyntaxLabels source);

  [SpecialName]
  string Text();

  [SpecialName]
  void Text(string value);

  [SpecialName]
  string Start();

  [SpecialName]
  void Start(string value);

  [SpecialName]
  string End();

  [SpecialName]
  void End(string value);

  [SpecialName]
  string Separator();

  [SpecialName]
  void Separator(string value);
}

/// <summary>
/// Root and NodeAt give typed item access over a list whose loading, saving and sorting come from
/// ISyntaxCollection.
/// </summary>
[DefaultMember("Item")]
internal interface ISyntaxItemList : IStreamableList, ISyntaxCollection, IList, ICollection, IEnumerable
{
  ISyntaxItem Root();

  ISyntaxItem NodeAt(int index);

  [SpecialName]
  ISyntaxItem Indexer(int index);
}

[DefaultMember("Item")]
internal interface ISyntaxBlockList : IStreamableList, ISyntaxCollection, IList, ICollection, IEnumerable
{
  ISyntaxBlock Blocks();

  ISyntaxBlock BlockAt(int index);

  [SpecialName]
  ISyntaxBlock Indexer(int index);

  [SpecialName]
  ISyntaxBlock Last();

  [SpecialName]
  void Add3(ISyntaxBlock value);
}

internal interface ISyntaxElement
{
  void CopyFrom(ISyntaxElement source);

  [SpecialName]
  string Id();

  [SpecialName]
  void Id(string value);

  [SpecialName]
  string Open();

  [SpecialName]
  void Open(string value);

  [SpecialName]
  string Close();

  [SpecialName]
  void Close(string value);

  [SpecialName]
  string Body();

  [SpecialName]
  void Body(string value);

  [SpecialName]
  IDelimiterRuleList Attributes();
}

/// <summary>
/// Three of these delegates follow the (sender, args) event shape with different argument classes,
/// while ProviderFunc takes nothing and returns an int.
/// </summary>
internal delegate void ParseEventHandler(object sender, StyledTextEventArgs e);

internal delegate void TokenEventHandler(object sender, NodeEventArgs e);

internal delegate void NodeEventHandler(object sender, NameEventArgs e);

internal delegate int ProviderFunc();

/// <summary>
/// Each style category is a string getter and setter pair; only Style is typed CharClass.
/// </summary>
internal interface ISyntaxStyle
{
  [SpecialName]
  string Keyword();

  [SpecialName]
  void Keyword(string value);

  [SpecialName]
  string Type();

  [SpecialName]
  void Type(string value);

  [SpecialName]
  string String();

  [SpecialName]
  void String(string value);

  [SpecialName]
  string Comment();

  [SpecialName]
  void Comment(string value);

  [SpecialName]
  string Number();

  [SpecialName]
  void Number(string value);

  [SpecialName]
  CharClass Style();

  [SpecialName]
  void Style(CharClass value);
}
