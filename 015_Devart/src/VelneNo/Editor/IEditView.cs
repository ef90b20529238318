/*
 * Declares the contracts that an editor view, its text document and their helper objects
 * implement, along with the flag and value enums they share; nothing here has a body, so all
 * behaviour lives in the implementers. IEditorView and ITextDocument are composites: each inherits
 * a long list of smaller interfaces and adds members of its own. The two can reference each other
 * through IEditorView.SetDocumentHost/Source and
 * ITextDocument.SetDocumentLanguage/DocumentLanguage. Most helper objects of the view are attached
 * with a SetX(value) call and read back through a getter of the same type. Several inherited
 * members share a name but differ in return type, so implementers of the composites need explicit
 * interface implementations.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Syntax;
using VelneNo.Editor.Dialogs;

namespace VelneNo.Editor {
	/// <summary>
	/// Options are addressed in two ways: by string name (SetNamedOption, IsNamedOptionEnabled,
	/// ApplyOptionList) and by int flag (HasOptionFlag, SetOptionFlag, IsOptionFlagSet,
	/// SetOptionState). SetOptionState is the only member here that takes the wanted state as an
	/// argument; the others take just the flag or the name.
	/// </summary>
	internal interface IDocumentOptions : IEditorModes {
		bool ReadLine(string line);
		bool SetNamedOption(string name);
		bool HasOptionFlag(int flag);
		bool SetOptionFlag(int flag);
		bool IsNamedOptionEnabled(string name);
		bool ApplyOptionList(string[] names);
		bool ApplyOptionSet(IDocumentNodes options);
		bool ApplyOptionBounds(Rectangle bounds);
		bool IsReadOnly();
		bool IsDirty();
		bool IsSaved();
		bool IsLocked();
		bool IsVisible();
		bool IsOptionFlagSet(int flag);
		void SetOptionState(int flag, bool enabled);
	}

	/// <summary>
	/// Binds WinForms Keys values to one of two delegate shapes: ObjectAction, which comes with a
	/// parameter object, or VoidAction, which has none. The variants with two trailing ints pass an
	/// extra pair of numbers along. Unbinding is declared only for the command and action shapes,
	/// and it takes the same key, delegate and parameter that were used to bind.
	/// </summary>
	internal interface IKeyBindings {
		void BindKeyWithArgs(Keys key, ObjectAction action, object parameter, int first, int second);
		void BindKeyToRange(Keys key, VoidAction action, int first, int second);
		void BindKeyToCommand(Keys key, ObjectAction action, object parameter);
		void BindKeyToAction(Keys key, VoidAction action);
		void UnbindKeyCommand(Keys key, ObjectAction action, object parameter);
		void UnbindKeyAction(Keys key, VoidAction action);
		void SetKeyRepeat(Keys key, int repeat);
		void ResetKey(Keys key);
		void ResetAllKeys();
		/// <summary>
		/// code is passed by ref, not out, so C# requires the caller to assign it before the call,
		/// and the implementer can read the incoming value.
		/// </summary>
		bool TryGetKeyCode(Keys key, ref int code);
		bool IsKeyBound(Keys key, int code);
		EditorCommands KeyMap();
	}

	/// <summary>
	/// Drawing and measuring contract. RenderAt and MeasureSpan address text by line index, while
	/// RenderText and MeasureText receive the string and a short[] colors array directly.
	/// BeginRender and EndRender are declared as a pair, and the enabled and dirty states each have
	/// a getter and a setter.
	/// </summary>
	internal interface IRenderHost {
		void RenderSurface(IGraphicsContext graphics, int line, int column, Point location, Rectangle clip, bool selected);
		void RenderAt(int line, Point location, Rectangle clip);
		void RenderText(int line, string text, short[] colors, Point location, Rectangle clip);
		int MeasureSpan(int line, int start, int length);
		/// <summary>
		/// This is the width-limited form of MeasureSpan. Besides its int result it reports count
		/// through out, which C# requires the implementer to assign on every return path, even when
		/// nothing fits.
		/// </summary>
		int MeasureSpanOut(int line, int start, int length, int width, out int count, bool exact);
		int MeasureText(string text, short[] colors, int start, int length);
		int MeasureTextOut(string text, short[] colors, int start, int length, int width, out int count, bool exact);
		bool HitTestRender(IGraphicsContext graphics, Rectangle bounds, ScrollMode scrollMode, StyleFlags style, TokenState state);
		void BeginRender();
		void EndRender();
		bool IsRenderEnabled();
		void SetRenderEnabled(bool value);
		bool IsRenderDirty();
		void SetRenderDirty(bool value);
		IParseContext RenderMode();
		void SetRenderMode(IParseContext value);
		void AddRenderListener(ItemEventHandler handler);
		void RemoveRenderListener(ItemEventHandler handler);
	}

	/// <summary>
	/// Print contract built on System.Drawing.Printing and WinForms types. It exposes a
	/// PrintDocument and PrinterSettings, the three standard dialogs typed as PrintDialog,
	/// PageSetupDialog and PrintPreviewDialog, and a fourth options panel typed as IModalDialog.
	/// Each Show method returns its dialog's DialogResult, so a caller can check for
	/// DialogResult.OK before calling StartPrint.
	/// </summary>
	internal interface IPrintJob {
		void CopyPrintJob(IPrintJob source);
		void ResetPrintJob();
		DialogResult ShowPrintDialog();
		DialogResult ShowPageSetup();
		DialogResult ShowPrintPreview();
		DialogResult ShowOptionsDialog();
		void StartPrint();
		void CancelPrint();
		PrintDocument Document();
		PrinterSettings PrinterSettings();
		ScrollFlags HeaderFormat();
		void SetHeaderFormat(ScrollFlags value);
		ScrollFlags FooterFormat();
		void SetFooterFormat(ScrollFlags value);
		ILayoutNode PageMargins();
		void SetPageMargins(ILayoutNode value);
		ILayoutNode PageRange();
		void SetPageRange(ILayoutNode value);
		PrintDialog PrintDialogView();
		PageSetupDialog PageSetupView();
		PrintPreviewDialog PrintPreviewView();
		IModalDialog PrintOptionsPanel();
		void SetPrintOptionsPanel(IModalDialog value);
		void AddPrintListener(PrintRequestEventHandler handler);
		void RemovePrintListener(PrintRequestEventHandler handler);
		void AddPrintCompleted(EventHandler handler);
		void RemovePrintCompleted(EventHandler handler);
	}
	/// <summary>
	/// Field order is the struct's memory layout, because C# structs default to sequential layout
	/// and every field here is blittable. That makes the size 32 bytes in a 64-bit process: two
	/// 8-byte handles, the 4-byte Length, 4 bytes of padding, then Cookie. In a 32-bit process it
	/// is 16 bytes. Reordering or adding fields changes this layout for any native use.
	/// </summary>
	internal struct NativeBufferInfo {
		public IntPtr Handle;
		public IntPtr Reserved;
		public int Length;
		public IntPtr Cookie;
	}
	/// <summary>
	/// Layout items can be created in four address shapes, and each shape has a twin that also
	/// takes a name: line/column/length, flat start/length, start and end Points with an int kind,
	/// and start and end Points alone. Every create method returns ITokenInfo. Items are then
	/// reached by Point or by index. Selection works per index (SelectIndex, DeselectIndex,
	/// ToggleIndex) or over everything (SelectAll, InvertSelection, ClearSelection).
	/// </summary>
	internal interface ILayoutModel {
		ITokenInfo CreateLayoutAt(int line, int column, int length);
		ITokenInfo CreateLayoutSpan(int start, int length);
		ITokenInfo CreateLayoutBetween(Point start, Point end, int kind);
		ITokenInfo CreateLayoutRange(Point start, Point end);
		ITokenInfo CreateNamedLayoutAt(int line, int column, int length, string name);
		ITokenInfo CreateNamedLayout(int start, int length, string name);
		ITokenInfo CreateNamedLayoutBetween(Point start, Point end, int kind, string name);
		ITokenInfo CreateNamedLayoutRange(Point start, Point end, string name);
		void MoveLayoutTo(Point position);
		void ScrollLayoutBy(int delta);
		ITokenInfo LayoutAtPoint(Point position);
		ITokenInfo LayoutAtIndex(int index);
		bool IsIndexVisible(int index);
		bool IsIndexSelected(int index);
		bool IsPointInLayout(Point position);
		bool IsIndexEditable(int index);
		void SelectIndex(int index);
		void DeselectIndex(int index);
		void ToggleIndex(int index);
		void SelectPoint(Point position);
		void AddItems(IList items);
		void ClearSelection();
		void RemoveItems(IList items);
		void SelectAll();
		void InvertSelection();
		string FormatLayout(ITokenInfo token);
		int IndexOfItem(IList items, int index);
		int HitTestItem(IList items, Point position);
		int HitTestItemRange(IList items, Point start, Point end);
		int CountItems(IList items);
		void ReplaceItems(IList items);
		void SetItemsEnabled(IList items, bool enabled);
		int FirstVisibleIndex();
		int LastVisibleIndex();
		void ResetLayout();
		void RefreshLayout();
		int LayoutWidth();
		int LayoutHeight();
		bool IsLayoutValid();
		void SetLayoutValid(bool value);
		EditFlags LayoutGrid();
		void SetLayoutGrid(EditFlags value);
	}

	/// <summary>
	/// Extends ILayoutModel, so an implementer must also supply every layout member. On the view
	/// side, IEditorView.SetHighlightLayout and Outlining() are the slot typed with this interface.
	/// </summary>
	internal interface IHighlightLayout : ILayoutModel {
		void CopyHighlightLayout(IHighlightLayout source);
		void ClearHighlight();
		void ApplyHighlight();
		void SetHighlightColor(Color value);
		Color HighlightColor();
	}

	/// <summary>
	/// Theme values are exposed as getter/setter method pairs. UseAntialiasing is the only value
	/// with a getter and no setter. SyntaxPalette is typed as Orientation and FontFamily as
	/// TagFlags, not as a colour or a font name.
	/// </summary>
	internal interface IThemeSettings : EditorPanel {
		void CopyTheme(IThemeSettings source);
		void ResetTheme();
		void LoadTheme();
		void SaveTheme();
		void ApplyTheme();
		Color AccentColor();
		void SetAccentColor(Color value);
		bool IsDarkTheme();
		void SetDarkTheme(bool value);
		int FontSize();
		void SetFontSize(int value);
		int LineSpacing();
		void SetLineSpacing(int value);
		int TabWidth();
		void SetTabWidth(int value);
		int MarginWidth();
		void SetMarginWidth(int value);
		int PaddingSize();
		void SetPaddingSize(int value);
		Orientation SyntaxPalette();
		void SetSyntaxPalette(Orientation value);
		TagFlags FontFamily();
		void SetFontFamily(TagFlags value);
		bool UseAntialiasing();
		void AddThemeChanged(EventHandler handler);
		void RemoveThemeChanged(EventHandler handler);
	}

	/// <summary>
	/// Inside VelneNo.Editor this type takes precedence over System.Windows.Forms.SortOrder, which
	/// is imported by the using directive above. The numbering differs: here Ascending is 0 and
	/// Descending is 1, whereas the WinForms enum has None = 0 and Ascending = 1. Casting ints or
	/// mixing the two therefore swaps meanings.
	/// </summary>
	internal enum SortOrder {
		Ascending,
		Descending
	}

	internal interface IViewportInfo {
		void CopyViewport(IViewportInfo source);
		int ViewportWidth();
		int ViewportHeight();
		int ViewportScroll();
		Point ViewportOrigin();
	}
	/// <summary>
	/// Anything implementing this must satisfy every IList, ICollection and IEnumerable member as
	/// well as the additions. MoveItemRange and SwapItemRange extend the single-item MoveItem and
	/// SwapItems with a count.
	/// </summary>
	internal interface IItemList : IList, ICollection, IEnumerable {
		void CopyItemList(IItemList source);
		void RemoveItemAt(int index);
		void MoveItem(int from, int to);
		void MoveItemRange(int from, int to, int count);
		int ItemIndexOf(int value);
		int InsertItems(int index, IList items);
		void SwapItems(int first, int second);
		void SwapItemRange(int first, int second, int count);
		void ItemAtPoint(Point position, int start, int length);
		void ItemFromSource(Extent source, int start, int length);
	}

	/// <summary>
	/// The view's full surface. It aggregates the rendering, search, caret, file and command
	/// contracts, and adds coordinate conversion, scrolling, selection by point, dialog entry
	/// points and slots for its helper objects. EditorPanel appears in the base list, so it must
	/// itself be an interface.
	/// </summary>
	internal interface IEditorView : IRenderHost, ISearchEngine, IRegexMatcher, IParseListener, IZoomable, ICursorCommands, ICaretHost, IEditorModes, IGridState, IDocumentSource, IFileSaver, ITextSink, IFileLoader, ITextSource, IEditorCommands, IDocumentWriter, IColorScheme, IEventRelay, ITextLookup, EditorPanel {
		/// <summary>
		/// Each conversion has a Point overload and an x/y overload. Clamp and Snap exist only in
		/// the x/y form.
		/// </summary>
		Point ToViewPoint(Point position);
		Point ToDocumentPoint(Point position);
		Point ToViewCoords(int x, int y);
		Point ToDocumentCoords(int x, int y);
		Point ClampViewCoords(int x, int y);
		Point SnapViewCoords(int x, int y);
		void RefreshView();
		void ScrollToPoint(Point position);
		void SetCaretAtPoint(Point position, bool extend);
		void ScrollToLine(int line);
		void ResetScroll();
		int LineHeightAt(int line);
		int LineOffsetAt(int line);
		/// <summary>
		/// hitInfo is passed by ref, so the caller must provide an assigned variable that the
		/// implementer can read and overwrite. The Extend variants take it the same way.
		/// </summary>
		void SelectAtPoint(Point position, ref HitTestInfo hitInfo);
		void SelectAtCoords(int x, int y, ref HitTestInfo hitInfo);
		void ExtendSelectionToPoint(Point position, ref HitTestInfo hitInfo);
		void ExtendSelectionToCoords(int x, int y, ref HitTestInfo hitInfo);
		string SelectedText();
		DialogResult ShowEditorDialog(FindOptions options);
		void InsertChar(char value);
		void DeleteChar();
		void Undo();
		void Redo();
		/// <summary>
		/// Each of these slots except SetPrintJob has a getter below that returns the same type,
		/// matched by type rather than by name: SetDocumentHost/Source, SetOptions/Lines,
		/// SetCommandSink/Selection, SetBookmarks/Gutter, SetGutter/Margin, SetRuler/LexStyles,
		/// SetStatusSink/WhiteSpace, SetFindSink/LineSeparator, SetHighlightLayout/Outlining,
		/// SetPaintSettings/Braces, SetMarkerSink/HyperText, SetSearchHost/Spelling,
		/// SetTooltipSink/Scrolling and SetCompletionSink/Pages.
		/// </summary>
		void SetDocumentHost(ITextDocument value);
		void SetOptions(IDocumentNodes value);
		void SetCommandSink(ICommandSink value);
		void SetBookmarks(IGutter value);
		void SetGutter(IDrawingSurface value);
		void SetRuler(ISeriesList value);
		void SetPrintJob(IPrintJob value);
		void SetStatusSink(ICharSettings value);
		void SetFindSink(IPanelState value);
		void SetHighlightLayout(IHighlightLayout value);
		void SetPaintSettings(IPaintSettings value);
		void SetMarkerSink(IRecordView value);
		void SetSearchHost(IFindHost value);
		void SetTooltipSink(IScrollableText value);
		void SetCompletionSink(IPageGrid value);
		bool IsWordWrap();
		void SetWordWrap(bool value);
		bool IsReadOnlyView();
		void SetReadOnlyView(bool value);
		TextAlignment ViewTheme();
		void SetViewTheme(TextAlignment value);
		Color BackgroundColor();
		void SetBackgroundColor(Color value);
		Rectangle ViewBounds();
		bool IsViewFocused();
		void SetViewFocused(bool value);
		bool IsViewVisible();
		void SetViewVisible(bool value);
		bool IsViewEnabled();
		void SetViewEnabled(bool value);
		bool IsViewModified();
		void SetViewModified(bool value);
		/// <summary>
		/// ForegroundColor and BackgroundColor are separate members from the ForeColor and
		/// BackColor properties declared further down.
		/// </summary>
		Color ForegroundColor();
		void SetForegroundColor(Color value);
		void AddViewListener(LayoutChangeEventHandler handler);
		void RemoveViewListener(LayoutChangeEventHandler handler);
		void AddViewChanged(EventHandler handler);
		void RemoveViewChanged(EventHandler handler);
		void AddViewPaint(PaintEventHandler handler);
		void RemoveViewPaint(PaintEventHandler handler);
		ITextDocument Source();
		IDocumentNodes Lines();
		IDocumentView DisplayLines();
		ICommandSink Selection();
		IGraphicsContext Painter();
		IHighlightLayout Outlining();
		IScrollableText Scrolling();
		IPageGrid Pages();
		IGutter Gutter();
		IDrawingSurface Margin();
		IPanelState LineSeparator();
		IPaintSettings Braces();
		IRecordView HyperText();
		IFindHost Spelling();
		ICharSettings WhiteSpace();
		IKeyBindings KeyBindings();
		ISeriesList LexStyles();
		IParseContext Lexer();
		bool IsWrapAtMargin();
		void UpdateWordWrap();
		int VisibleLines();
		int VisibleColumns();
		string GetNewLineStr();
		DrawOptions ViewOptions();
		bool IsBookmarkLocked();
		void UpdateBlockSelection();
		void BeginUpdate();
		void EndUpdate();
		/// <summary>
		/// These eight members have the same signatures as Handle, Font, Focused, BackColor,
		/// ForeColor, Update, PointToClient and PointToScreen on System.Windows.Forms.Control. A
		/// Control subclass that implements IEditorView therefore satisfies them implicitly with
		/// its inherited public members.
		/// </summary>
		IntPtr Handle { get; }
		Font Font { get; set; }
		bool Focused { get; }
		Color BackColor { get; set; }
		Color ForeColor { get; set; }
		void Update();
		Point PointToClient(Point p);
		Point PointToScreen(Point p);
		void ShowFindDialog();
		void ShowReplaceDialog();
		void ShowGotoLineDialog();
		void CompleteWord();
		void ListMembers();
		void QuickInfo();
		void ParameterInfo();
		void ListSnippets();
		bool AllowVerticalSplit();
		bool AllowHorizontalSplit();
		void CreateVerticalSplitter();
		void CreateHorizontalSplitter();
		Splitter VerticalSplitter();
		Splitter HorizontalSplitter();
	}

	/// <summary>
	/// Adds a find-highlight colour and copy/reset members to IFindable. IEditorView.SetSearchHost
	/// and Spelling() are the view-side slot typed with this interface.
	/// </summary>
	internal interface IFindHost : IFindable {
		void CopyFindHost(IFindHost source);
		void ResetFindHost();
		void SetFindHighlight(Color value);
		Color FindHighlight();
	}

	/// <summary>
	/// Values are powers of two so they can be combined. For example, Inserted | Modified is 5, and
	/// HasFlag(Modified) is true for it. None is 0, and HasFlag(None) returns true for every value.
	/// </summary>
	[System.Flags]
	internal enum ChangeFlags {
		None = 0,
		Inserted = 1,
		Deleted = 2,
		Modified = 4,
		Moved = 8,
		Renamed = 16
	}

	/// <summary>
	/// Implicit values make None 0, Visible 1 and Enabled 2, stored in a byte, so both flags
	/// together are 3. A new member needs an explicit power of two such as 4, because the next
	/// implicit value would be 3 and would equal Visible | Enabled.
	/// </summary>
	[System.Flags]
	internal enum ToolFlags : byte {
		None,
		Visible,
		Enabled
	}

	/// <summary>
	/// The member names end in 10 through 100, but the values are the implicit 0 through 9. For
	/// example, (int)ZoomLevel.Zoom50 is 4, not 50.
	/// </summary>
	internal enum ZoomLevel {
		Zoom10,
		Zoom20,
		Zoom30,
		Zoom40,
		Zoom50,
		Zoom60,
		Zoom70,
		Zoom80,
		Zoom90,
		Zoom100
	}

	/// <summary>
	/// Bold | Italic is 3. ISelectionProvider's SelectionFlags getter and setter use this type.
	/// </summary>
	[System.Flags]
	internal enum TextFlags {
		None = 0,
		Bold = 1,
		Italic = 2,
		Underline = 4
	}

	/// <summary>
	/// There are six single-bit values, so all of them combined are 63. IEditorView.ViewOptions and
	/// ICaretHost.CaretStyle both use this type.
	/// </summary>
	[System.Flags]
	internal enum DrawOptions {
		None = 0,
		Grid = 1,
		Rulers = 2,
		Guides = 4,
		Shadows = 8,
		Outlines = 16,
		Labels = 32
	}

	/// <summary>
	/// MatchCase | WholeWord | Wrap is 11. ISearchEngine's methods take SearchOptions2, which is a
	/// different type from this enum.
	/// </summary>
	[System.Flags]
	internal enum SearchOptions {
		None = 0,
		MatchCase = 1,
		WholeWord = 2,
		UseRegex = 4,
		Wrap = 8
	}

	/// <summary>
	/// ClampCaret changes the caller's Point in place through ref. ISelectionProvider declares a
	/// ClampCaret(ref Point) that returns bool instead. A class implementing both, as ITextDocument
	/// requires, must implement at least one explicitly, and callers cast to pick the one they
	/// mean.
	/// </summary>
	internal interface ICaretHost {
		void MoveCaretTo(int x, int y);
		void ExtendCaretTo(int x, int y);
		void MoveCaretToPoint(Point position);
		void SetCaretLine(int line);
		void SetCaretColumn(int column);
		void ClampCaret(ref Point position);
		int CaretLineAt(Point position);
		Point CaretPointAt(int index);
		void ShowCaret();
		DrawOptions CaretStyle();
		void SetCaretStyle(DrawOptions value);
		Point CaretPosition();
		void SetCaretPosition(Point value);
	}

	/// <summary>
	/// Undo and redo history are returned as non-generic IList values. HistoryDepth has a setter,
	/// but MaxLength is read-only here. ICommandSink also declares SelectLine(), so one public
	/// method satisfies both in a class that implements both, unless one is implemented explicitly.
	/// </summary>
	internal interface IEditSession {
		void BeginEdit();
		void ApplyEdit(PendingDrag edit);
		void CommitEdit();
		bool CanUndo();
		bool CanRedo();
		void ClearHistory();
		void MarkSaved();
		int LineCount();
		int CharCount();
		int CursorLine();
		int CursorColumn();
		void SelectLine();
		void SelectWord();
		ChangeFlags EditFlags();
		void SetEditFlags(ChangeFlags value);
		int HistoryDepth();
		void SetHistoryDepth(int value);
		int MaxLength();
		IList UndoStack();
		IList RedoStack();
	}

	internal interface IBufferView : IRowMetrics, IParseEvents {
		int FindBufferIndex(TokenKind kind);
		void SetBufferRange(int start, int end);
		void SetBufferRangeFlag(int start, int end, bool value);
		PaintFlags BufferSource();
		void SetBufferSource(PaintFlags value);
	}
	/// <summary>
	/// Here ClearStatus returns string and SetStatusText returns void, while IStatusBar and
	/// IFindable declare them as void and bool. ITextDocument inherits all three, so each name
	/// needs at least one explicit implementation, and callers holding an ITextDocument cast to the
	/// interface they mean.
	/// </summary>
	internal interface ITitled : ITextSink {
		string ClearStatus();
		void SetStatusText(string value);
	}

	internal interface IStatusBar {
		bool SetStatusText(string text);
		void ClearStatus();
		void SetStatusVisible(bool value);
		void AddStatusListener(RowChangedHandler handler);
		void RemoveStatusListener(RowChangedHandler handler);

		bool IsStatusVisible();
	}

	/// <summary>
	/// The status members match IStatusBar exactly; only the listener delegate type differs. One
	/// public SetStatusText, ClearStatus, SetStatusVisible and IsStatusVisible can therefore
	/// satisfy both interfaces.
	/// </summary>
	internal interface IFindable {
		bool SetStatusText(string text);
		void ClearStatus();
		void SetStatusVisible(bool value);
		void AddFindListener(NodeChangedHandler handler);
		void RemoveFindListener(NodeChangedHandler handler);

		bool IsStatusVisible();
	}

	/// <summary>
	/// Start/end pairs and the anchor Point come back through ref with a bool result. Callers must
	/// assign those variables before the call. IPaintSettings extends this interface, so a
	/// paint-settings object answers every member here too.
	/// </summary>
	internal interface ISelectionProvider {
		bool GetSelectionRange(ref int start, ref int end);
		bool ClampCaret(ref Point position);
		bool GetSelectionAnchor(ref int start, ref int end);
		bool GetSelectionAnchorPoint(ref Point position);
		void SetSelectionRects(Rectangle[] rects);
		void ClearSelectionRects();
		void SelectAllRegions();
		void InvertRegions();
		TextFlags SelectionFlags();
		void SetSelectionFlags(TextFlags value);
		void SetWordSeparators(char[] value);
		void SetBreakCharacters(char[] value);

		void ClearHighlights();

		char[] OpenBrackets();

		char[] CloseBrackets();
	}

	/// <summary>
	/// There are two results: the returned bool and valid, set through out. C# requires the
	/// implementer to assign valid on every return path.
	/// </summary>
	internal interface IValidator {
		bool ValidateIndex(int index, out bool valid);
	}

	/// <summary>
	/// IEditorModes, ITextSink, IRowMetrics and IParseEvents are listed again even though
	/// IDocumentOptions, ITitled and IBufferView already bring them in. Listing them twice adds
	/// nothing.
	/// </summary>
	internal interface ITextDocument : IDocumentOptions, IEditorModes, ICaretHost, IEditSession, IBufferView, IRowMetrics, IParseEvents, IParseListener, ITextSource, ITitled, ITextSink, IStatusBar, IFindable, ISelectionProvider, IValidator {
		int LineIndexAt(Point position);
		Point LineAt(int index);
		int DocumentIndexAt(Point position);
		Point DocumentPointAt(int index);
		void ReplaceLine(int index);
		void SetDocumentRange(int start, int end);
		void RemoveLine(int index);
		/// <summary>
		/// This has the same name and parameters as ISelectionProvider.ClearSelectionRects but
		/// returns bool, so it hides the inherited void member. Calls through an ITextDocument
		/// reference bind here. The inherited one must still be implemented and is reached by
		/// casting to ISelectionProvider.
		/// </summary>
		bool ClearSelectionRects();
		void InsertAtPoint(Point position, int length, LayoutFlags flags, bool update);
		IEditorSource FindDocumentText(string text);
		/// <summary>
		/// This hides ISelectionProvider.InvertRegions (void) in the same way, with a string
		/// result.
		/// </summary>
		string InvertRegions();
		void SetDocumentText(string value);
		/// <summary>
		/// This hides ISelectionProvider.SelectionFlags, which returns TextFlags. Through an
		/// ITextDocument reference the result is an IList.
		/// </summary>
		IList SelectionFlags();
		IDocumentNodes DocumentEncoding();
		void SetDocumentEncoding(IDocumentNodes value);
		string DocumentPath();
		void WriteLine(string value);
		IItemList DocumentFormat();
		void SetDocumentFormat(IItemList value);
		IItemList2 DocumentStyle();
		void SetDocumentStyle(IItemList2 value);
		/// <summary>
		/// This is the back-reference from document to view, the counterpart of
		/// IEditorView.SetDocumentHost and Source.
		/// </summary>
		IEditorView DocumentLanguage();
		void SetDocumentLanguage(IEditorView value);
		IParseContext DocumentMetadata();
		void SetDocumentMetadata(IParseContext value);
		int DocumentRevision();

		void ReparseNow();
		void Undo();
		void Redo();
		bool IsHighlightLanguage();
	}

	/// <summary>
	/// Most editing commands come in two forms: a parameterless one and a twin ending in Selection
	/// that takes a SelectionType, such as CommandCut and CommandCutSelection. The interface also
	/// carries the recording members and appearance values as getter/setter pairs.
	/// </summary>
	internal interface ICommandSink {
		void CopyCommandSink(ICommandSink source);
		void CommandRectSelection(SelectionType selectionType, Rectangle rect);
		void CommandPointSelection(SelectionType selectionType, Point start, Point end);
		void CommandCut();
		void CommandCutSelection(SelectionType selectionType);
		void CommandCopy();
		void CommandCopySelection(SelectionType selectionType);
		void CommandPaste();
		void CommandPasteSelection(SelectionType selectionType);
		void CommandDelete();
		void CommandDeleteSelection(SelectionType selectionType);
		void CommandSelectAll();
		void CommandSelectAllOf(SelectionType selectionType);
		void CommandIndent();
		void CommandIndentSelection(SelectionType selectionType);
		void CommandOutdent();
		void CommandOutdentSelection(SelectionType selectionType);
		void CommandComment();
		void CommandCommentSelection(SelectionType selectionType);
		void CommandUncomment();
		void CommandUncommentSelection(SelectionType selectionType);
		void CommandUpperCase();
		void CommandUpperCaseSelection(SelectionType selectionType);
		void CommandLowerCase();
		void CommandLowerCaseSelection(SelectionType selectionType);
		void CommandTitleCase();
		void CommandTitleCaseSelection(SelectionType selectionType);
		void CommandSort();
		void CommandSortSelection(SelectionType selectionType);
		void CommandTrim();
		void CommandTrimSelection(SelectionType selectionType);
		void CommandMoveUp();
		void CommandMoveDown();
		void CommandMoveLeft();
		void CommandMoveRight();
		void CommandHome();
		void CommandGoToLine(int line);
		void CommandEnd();
		void CommandPageUp();
		void CommandPageDown();
		void CommandWordLeft();
		void CommandWordRight();
		void CommandDeleteWordLeft();
		void CommandDeleteWordRight();
		void CommandDeleteLine();
		void CommandDuplicateLine();
		bool CommandClickAt(Point position, bool extend);
		void CommandToggleOverwrite();
		void CommandToggleBookmark();
		void CommandNextBookmark();
		void CommandPreviousBookmark();
		void CommandFoldAll();
		void CommandUnfoldAll();
		void CommandInsertText(string text);
		void CommandRedoAll();
		void CommandUndoAll();
		void CommandFormatDocument();
		bool CommandSelectAtPoint(Point position);
		void CommandExtendAtPoint(Point position, bool extend);
		void CommandApplyEdit(StringTransform transform);
		void CommandApplyEditFlags(StringTransform transform, bool first, bool second);
		Point CommandPointToLine(Point position);
		Point CommandPointToColumn(Point position);
		bool CommandIsPointSelected(Point position);
		bool CommandIsRangeSelected(int start, int end);
		/// <summary>
		/// start and end are out parameters, so the implementer must assign them even when it
		/// returns false.
		/// </summary>
		bool TryGetSelectionLine(int line, out int start, out int end);
		int CommandCount();
		string CommandNameAt(int index);
		void CommandReset();
		void CommandRepeat();
		void CommandRecord();
		void CommandStopRecording();
		void CommandPlayback();
		void CommandMacroReset();
		void CommandMacroClear();
		int CommandSequence();
		bool IsCommandRecording();
		void SelectLine();
		void SelectWordAtCaret();
		void SelectAll();
		void SelectToLineEndRaw();
		void ToggleOutlining();
		void ToggleAllOutlining();
		int CommandStatus();
		void SetCommandStatus(int value);
		int CommandLevel();
		void SetCommandLevel(int value);
		Rectangle CommandBounds();
		void SetCommandBounds(Rectangle value);
		SelectionType CommandSelectionType();
		void SetCommandSelectionType(SelectionType value);
		string CommandLabel();
		void SetCommandLabel(string value);
		ExportOptions CommandBinding();
		void SetCommandBinding(ExportOptions value);
		Color CommandForeColor();
		void SetCommandForeColor(Color value);
		Color CommandBackColor();
		void SetCommandBackColor(Color value);
		Color CommandBorderColor();
		void SetCommandBorderColor(Color value);
		Color CommandHighlightColor();
		void SetCommandHighlightColor(Color value);
		Color CommandErrorColor();
		void SetCommandErrorColor(Color value);
		ViewMode CommandHistory();
		void SetCommandHistory(ViewMode value);
		void AddCommandExecuted(EventHandler handler);
		void RemoveCommandExecuted(EventHandler handler);
		bool IsEmptySelection();
		string SelectedTextRaw();
		void MoveCaretBack();
		void DeleteWordBack();
		void DeleteForward();
		void DeleteWordForward();
		void DeleteLineOrSelection();
		void ClearSelection();
		void ToggleComment();
		void RemoveSelectionWhitespace();
		void SwapCaretEnd();
		void CutLine();
		void CopyLine();
		void PasteText();
		void ReindentCurrentLine();
		void ReindentAll();
	}

	/// <summary>
	/// IEditorView.SetPaintSettings and Braces() are the view-side slot typed with this interface.
	/// ForeColor() here is a method, unrelated to the ForeColor property on IEditorView.
	/// </summary>
	internal interface IPaintSettings : ISelectionProvider {
		void CopyPaintSettings(IPaintSettings source);
		void SetPaintColor(Color value);
		Color PaintColor();
		void SetPaintOutline(Color value);
		FontStyle PaintFontStyle();
		void SetPaintFontStyle(FontStyle value);
		bool IsPaintAntialiased();
		void SetPaintAntialiased(bool value);

		void i();

		void k();

		void j();

		Color ForeColor();
	}

	/// <summary>
	/// Search, Replace and FindIndex grow by overloads: text alone, then with SearchOptions2, then
	/// with a Regex, and SearchWithRegexResults also takes an IList. The Count variants report a
	/// count through out.
	/// </summary>
	internal interface ISearchEngine : IRegexMatcher {
		bool Search(string text);
		bool SearchWithOptions(string text, SearchOptions2 options);
		bool SearchWithRegex(string text, SearchOptions2 options, System.Text.RegularExpressions.Regex regex);
		bool SearchWithRegexResults(string text, SearchOptions2 options, System.Text.RegularExpressions.Regex regex, IList results);
		bool IsSearchActive();
		bool IsSearchWrapped();
		bool IsSearchBackward();
		bool IsSearchCaseSensitive();
		bool IsSearchWholeWord();
		bool IsSearchRegex();
		bool IsSearchFound();
		bool IsSearchComplete();
		bool ReplaceText(string text, string replacement);
		bool ReplaceWithOptions(string text, string replacement, SearchOptions2 options);
		bool ReplaceWithRegex(string text, string replacement, SearchOptions2 options, System.Text.RegularExpressions.Regex regex);
		bool ReplaceCount(string text, string replacement, out int count);
		bool ReplaceWithOptionsCount(string text, string replacement, SearchOptions2 options, out int count);
		bool ReplaceWithRegexCount(string text, string replacement, SearchOptions2 options, System.Text.RegularExpressions.Regex regex, out int count);
		int FindIndex(string text, bool selectFirst);
		int FindIndexWithOptions(string text, SearchOptions2 options, bool selectFirst);
		int FindIndexWithRegex(string text, SearchOptions2 options, System.Text.RegularExpressions.Regex regex, bool selectFirst);
		/// <summary>
		/// GetMatch hands a Match back through out, whereas GetMatchWithOptions receives a Match as
		/// an ordinary argument.
		/// </summary>
		bool GetMatch(out System.Text.RegularExpressions.Match match);
		bool GetMatchWithOptions(string text, SearchOptions2 options, System.Text.RegularExpressions.Match match);
		void ResetSearch();
		void SetSearchBackward(bool value);
		void ClearSearchResults();
		bool SelectMatch(string text, bool backward);
		bool GetSearchText(out string text);
		void SetSearchText(string text);
		bool SearchEnabled();
		string SearchPattern();
		Point SearchOrigin();
		void SetSearchOrigin(Point value);
		SearchOptions2 SearchSettings();
		void SetSearchSettings(SearchOptions2 value);
		int SearchMatchCount();
		bool SearchWrapEnabled();
		void SetSearchWrapEnabled(bool value);
		IDialogHost SearchDialogState();
		void SetSearchDialogState(IDialogHost value);
		IPromptDialog ReplaceDialogState();
		void SetReplaceDialogState(IPromptDialog value);
	}

	/// <summary>
	/// ZoomAt takes x/y and returns nothing, while ZoomAtPoint takes a Point and returns a Size.
	/// </summary>
	internal interface IZoomable {
		void ZoomIn();
		void ZoomOut();
		void ZoomAt(int x, int y);
		Size ZoomAtPoint(Point position);
		void ZoomReset();
		void ZoomFit();
		void ZoomToSelection();
		bool IsZoomLocked();
		void SetZoomLocked(bool value);
	}

	/// <summary>
	/// Every move except MoveToMatchingBracket comes as a start/end or next/previous pair. Because
	/// this interface already extends ICaretHost, listing both in IEditorView's base list adds
	/// nothing.
	/// </summary>
	internal interface ICursorCommands : ICaretHost {
		void MoveToLineStart();
		void MoveToLineEnd();
		void MoveToDocumentStart();
		void MoveToDocumentEnd();
		void MoveToPageStart();
		void MoveToPageEnd();
		void MoveToParagraphStart();
		void MoveToParagraphEnd();
		void MoveToNextWord();
		void MoveToPreviousWord();
		void MoveToNextBracket();
		void MoveToPreviousBracket();
		void MoveToMatchingBracket();
		void MoveToNextChange();
		void MoveToPreviousChange();
		void MoveToNextBookmark();
		void MoveToPreviousBookmark();
		void MoveToNextError();
		void MoveToPreviousError();
		void MoveToNextSelection();
		void MoveToPreviousSelection();
	}
}
