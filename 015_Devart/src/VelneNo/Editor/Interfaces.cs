/*
 * Declares the editor's core contracts: a page grid for laying out and moving through print items,
 * list and index state for viewport entries, a text buffer and scanner that read ranges of text, a
 * drawing surface with pen and style state, and a character settings object. IDocumentNodes
 * gathers most of these into one node collection by inheriting ITextBuffer, ITextScanner,
 * IRowMetrics and several syntax interfaces. Paired [SpecialName] methods take the place of
 * properties as getter and setter overloads. Several IDocumentNodes members reuse inherited names
 * with a different return type, which shapes how an implementing class must be written.
 */
#nullable enable
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Editor.Dialogs;
using VelneNo.Syntax;

namespace VelneNo.Editor;

[DefaultMember("Item")]
internal interface IPageGrid : IEnumerable
{
  int ItemCount();

  int SelectedCount();

  void ClearSelection();

  void AddItem(IPrintLayout chain);

  void InsertItem(IPrintLayout chain, bool flag);

  IPrintLayout CurrentItem();

  int IndexOfItem(IPrintLayout chain);

  void RemoveItem(IPrintLayout chain);

  void ClearItems();

  int HitTestRow(Point pos);

  int GetCellIndex(int line, int chr);

  int HitTestColumn(Point pos);

  int GetCellOffset(int line, int chr);

  int Rows();

  IPrintLayout ItemAtPoint(Point pos);

  IPrintLayout ItemAtCell(int line, int chr);

  IPrintLayout CellAtPoint(Point pos);

  IPrintLayout CellAtIndex(int line, int chr);

  IPrintLayout FocusedItem();

  void DrawItem(IGraphicsContext context, Rectangle bounds);

  void ApplyPageSettings(PageSettings settings);

  void MoveFirst();

  void MoveLast();

  void MovePrevious();

  void MoveNext();

  void Undo();

  void Redo();

  void Flush();

  [SpecialName]
  IList Columns();

  /// <summary>
  /// GetItem and SetItem are the typed get and set pair for positions in the grid, beside the
  /// untyped enumeration inherited from IEnumerable.
  /// </summary>
  [SpecialName]
  IPrintLayout GetItem(int index);

  [SpecialName]
  void SetItem(int index, IPrintLayout value);

  [SpecialName]
  AlignMode Alignment();

  [SpecialName]
  void Alignment(AlignMode value);

  [SpecialName]
  PaperKind PaperKind();

  [SpecialName]
  void PaperKind(PaperKind value);

  [SpecialName]
  IPrintLayout Header();

  [SpecialName]
  void Header(IPrintLayout value);

  [SpecialName]
  Color ForeColor();

  [SpecialName]
  void ForeColor(Color value);

  [SpecialName]
  Color BackColor();

  [SpecialName]
  void BackColor(Color value);

  [SpecialName]
  bool Visible();

  [SpecialName]
  void Visible(bool value);

  [SpecialName]
  IThemeSettings HeaderStyle();

  [SpecialName]
  IThemeSettings FooterStyle();

  [SpecialName]
  Orientation Margins();

  [SpecialName]
  void Margins(Orientation value);

  [SpecialName]
  TagFlags Padding();

  [SpecialName]
  void Padding(TagFlags value);

  [SpecialName]
  BorderFlags Orientation();

  [SpecialName]
  void Orientation(BorderFlags value);

  [SpecialName]
  bool Bordered();

  [SpecialName]
  void Bordered(bool value);

  [SpecialName]
  Color GridColor();

  [SpecialName]
  void GridColor(Color value);

  [SpecialName]
  Color LineColor();

  [SpecialName]
  void LineColor(Color value);

  [SpecialName]
  bool Selectable();

  [SpecialName]
  void Selectable(bool value);

  /// <summary>
  /// The Synchronized flag applies to a method body, and attributes on an interface member are not
  /// carried to the implementing method, so an implementation of SubscribeChanged locks only if its
  /// own method declares the attribute.
  /// </summary>
  [MethodImpl(MethodImplOptions.Synchronized)]
  [SpecialName]
  void SubscribeChanged(LineChangedHandler handler);

  [MethodImpl(MethodImplOptions.Synchronized)]
  [SpecialName]
  void UnsubscribeChanged(LineChangedHandler handler);

  int TotalHeight();

  int PageWidth();
}

internal interface IStringSettings : IViewportInfo
{
  [SpecialName]
  string Title();

  [SpecialName]
  void Title(string value);

  [SpecialName]
  string Subtitle();

  [SpecialName]
  void Subtitle(string value);

  [SpecialName]
  string Footer();

  [SpecialName]
  void Footer(string value);
}

/// <summary>
/// Extends IList with point-based and name-based variants of add, insert and remove; numbered names
/// such as Add2 and Remove2 keep them apart from IList's Add and Remove, which take object.
/// </summary>
[DefaultMember("Item")]
internal interface IItemList2 : IList, ICollection, IEnumerable
{
  void AddRange(IItemList2 items);

  int GetCount(int index);

  int CompareBounds(Point p1, Point p2);

  int CompareBoundsWith(Point p1, Point p2, IList list);

  IViewportInfo GetEntry(int index);

  int FindRange(int start, int count);

  IViewportInfo FindByName(string name);

  void SwapItems(int first, int second);

  void InsertAtPoint(Point point, int count);

  void Add2(IViewportInfo item);

  void InsertNamed(Point point, int count, string first, string second, string third);

  /// <summary>
  /// Hands a point back through the out argument and reports through its bool result whether it
  /// did; the implementation must assign point on every path, including a false return.
  /// </summary>
  bool TryGetPoint(int index, out Point point);

  void MoveItem(int from, int to);

  void RemoveAtPoint(Point point, int count);

  void Remove2(IViewportInfo item);

  void RemoveNamed(Point point, int count, string first, string second, string third);

  void RemoveAt2(int index);

  void Reset();

  void SetCapacity(int capacity);

  void SetRange(int start, int count);

  void Select(int index);

  void Clear2();

  int GetHashCode2();

  void Sort2();

  void Refresh();

  [SpecialName]
  IViewportInfo ItemAt(int index);

  void Commit();

  void GotoItem(int id);
}

internal interface IIndexState
{
  void Begin();

  void End();

  [SpecialName]
  int[] Indexes();

  [SpecialName]
  void Indexes(int[] value);

  [SpecialName]
  bool IsDirty();

  [SpecialName]
  void IsDirty(bool value);
}

internal interface ITextBuffer : IIndexState
{
  string Extract(string i);

  int IndexOfChar(int p);

  int LastIndexOfChar(int p);

  string Slice(int p, int l);

  int StartsWithAt(string p, int chr);

  int LastIndexOfText(string p, int chr);
}

internal interface ITextScanner
{
  bool StartsWithAt(string pst, int st);

  bool IsInRange(int start, int len);

  bool IsDelimiter(char chr);

  bool FindSpan(string pst, int st, out int first, out int last);

  bool FindSpanAt(int start, int len, out int first, out int last);

  string ReadRange(int start, int len);

  string ReadAt(Point start);

  void Rewind();

  [SpecialName]
  char[] Buffer();

  [SpecialName]
  void Buffer(char[] value);

  [SpecialName]
  string Text();

  [SpecialName]
  void Text(string value);
}

internal interface IRowMetrics : VelneNo.Syntax.IParseEvents
{
  [SpecialName]
  int RowHeight();

  [SpecialName]
  int RowSpacing();
}

/// <summary>
/// Lists IIndexState and IParseEvents both directly and through ITextBuffer and IRowMetrics; a base
/// interface that appears more than once is still implemented only once.
/// </summary>
[DefaultMember("Item")]
internal interface IDocumentNodes : VelneNo.Syntax.IFileCollection, ICollection, IEnumerable, IRegexMatcher, VelneNo.Syntax.ITextSource, IFileSaver, VelneNo.Syntax.ITextSink, ITextBuffer, IIndexState, ITextScanner, IRowMetrics, VelneNo.Syntax.IParseEvents
{
  /// <summary>
  /// Has the same parameter list as ITextBuffer.Extract(string) but returns int, so it hides the
  /// inherited member; an implementing class must supply both, at least one as an explicit
  /// interface implementation.
  /// </summary>
  int Extract(string text);

  void Normalize();

  bool HasName(string text);

  int CountName(string st);

  void SetName(int index, string name);

  void WriteLine(string text);

  /// <summary>
  /// Hides ITextBuffer's int-returning IndexOfChar(int) with a void one; LastIndexOfChar and Slice
  /// below do the same, each matching an inherited parameter list with a different return type.
  /// </summary>
  void IndexOfChar(int index);

  IEditorSource LastIndexOfChar(int index);

  int CountAt(int index);

  void RemoveNode(int index);

  void Slice(int row, int start);

  IList Names();

  string[] NameList();

  char CharAt(int line, int chr);

  char CharAtPoint(Point pos);

  int IndexAtPoint(Point pos);

  void Compact();

  /// <summary>
  /// Takes the same Point as ITextScanner.ReadAt but returns int rather than string; a call through
  /// an IDocumentNodes reference binds to this one unless the reference is cast to ITextScanner.
  /// </summary>
  int ReadAt(Point pos);

  Point PointAt(int offset);

  [SpecialName]
  ITextDocument Document();

  [SpecialName]
  string NameAt(int index);

  [SpecialName]
  void SetNameAt(int index, string value);

  [SpecialName]
  bool IsLoaded();

  [SpecialName]
  void IsLoaded(bool value);

  Hashtable CharTable();
}

/// <summary>
/// Unlike the other interfaces here, it declares its settable values as ordinary C# properties
/// rather than paired methods.
/// </summary>
internal interface IDrawingSurface
{
  void Merge(IDrawingSurface other);

  void PaintItem(IGraphicsContext context, Rectangle bounds);

  void PaintBackground(IGraphicsContext context, Rectangle bounds);

  void BeginPaint();

  void EndPaint();

  void Invalidate2();

  void Update();

  void Clear();

  void Apply();

  void Restore();

  void Save();

  void Reset();

  bool HitTest(int pos, int len);

  void Offset(int pos, int len);

  int Width { get; set; }

  int[] Dashes { get; set; }

  Pen Pen { get; set; }

  Color FillColor { get; set; }

  Pen StrokePen { get; set; }

  Color TextColor { get; set; }

  bool IsAntialiased { get; set; }

  bool IsVisible { get; set; }

  bool IsBold { get; set; }

  bool IsItalic { get; set; }

  bool IsUnderlined { get; set; }
}

/// <summary>
/// Declares Dispose itself instead of inheriting IDisposable, so a using statement cannot take an
/// ICharSettings reference directly.
/// </summary>
internal interface ICharSettings
{
  void CopyFrom(ICharSettings source);

  void Lock();

  void Unlock();

  void Activate();

  void Deactivate();

  void Dispose();

  [SpecialName]
  bool IsEnabled();

  [SpecialName]
  void IsEnabled(bool value);

  /// <summary>
  /// FirstChar and FirstChar2 are setters only, with no getter for the first character, while
  /// SecondChar through FourthChar each have both.
  /// </summary>
  [SpecialName]
  void FirstChar(char value);

  [SpecialName]
  void FirstChar2(char value);

  [SpecialName]
  char SecondChar();

  [SpecialName]
  void SecondChar(char value);

  [SpecialName]
  char ThirdChar();

  [SpecialName]
  void ThirdChar(char value);

  [SpecialName]
  char FourthChar();

  [SpecialName]
  void FourthChar(char value);

  [SpecialName]
  string Label();

  /// <summary>
  /// The Accent setter carries [SpecialName] but its getter is a plain method; the two share a name
  /// and differ only in parameters.
  /// </summary>
  [SpecialName]
  void Accent(Color value);

  Color Accent();

  char TabSymbol();

  char SpaceSymbol();

  char EolSymbol();

  char EofSymbol();

  char WrapSymbol();

  string EolString();

  string EofString();

  string WrapString();
}

/// <summary>
/// Values are numbered 0 to 3 in declaration order, and First is the type's default value.
/// </summary>
internal enum ViewMode2
{
  First,
  Second,
  Third,
  Fourth
}
