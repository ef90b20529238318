/*
 * Holds a text buffer together with the state layered on it: the caret, undo and redo histories,
 * per-line lexer state and cell attributes, outline and linked spans, keyword and word-check
 * marks, and bracket matching. Every mutating method opens a batch with FindBufferIndex, changes
 * the buffer, records an inverse action with RecordEdit, reports the shift through OnEditApplied
 * while the caret is still at the edit point, and closes with EndEdit. Nested batches only raise
 * updateCount, so the outermost EndEdit alone works out the modified state, trims the redo list,
 * schedules reparsing and raises Changed. Each line stores its lexer entry and exit state plus a
 * Read bit, and SetBufferRange re-lexes only lines whose bit is cleared or whose entry state no
 * longer matches. Undo replays recorded actions through the same editing methods with redoing
 * flipped, so every replayed edit is recorded onto the opposite list. Most explicit interface
 * members just forward to a public method.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	/// <summary>
	/// Text source of the editor: lines, caret, undo and highlighting state.
	/// </summary>
	[ToolboxBitmap(typeof(TextEditor), "Images.TextSource.bmp")]
	internal class TextEditor : Component, ITextDocument, IDocumentOptions, IEditorModes, ICaretHost, IEditSession, IBufferView, IRowMetrics, IParseEvents, IParseListener, ITextSource, ITitled, ITextSink, IStatusBar, IFindable, ISelectionProvider, IValidator
	{
		/// <summary>
		/// Pairs a line index with a flag; ShiftLineFlags keeps these in a sorted EdgeList to work
		/// out which current lines the undo history touched.
		/// </summary>
		private class LineFlag
		{
			public int LineIndex;
			public bool Flagged;

			public LineFlag(int lineIndex, bool flagged)
			{
				LineIndex = lineIndex;
				Flagged = flagged;
			}
		}

		/// <summary>
		/// Compares a LineFlag with a boxed int line index so EdgeList.FindRightmost can search the
		/// sorted flag list by line number; x must be a LineFlag and y an int, or the casts throw.
		/// </summary>
		protected internal class LineComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return ((LineFlag)x).LineIndex - (int)y;
			}
		}

		/// <summary>
		/// Line store; Initialize subscribes this editor to its change notifications and the
		/// finalizer unsubscribes.
		/// </summary>
		private TextBuffer2 buffer;
		private ArrayList markers;
		private IEditorView view;
		private RowCollection rows;
		private EventList events;
		private SpanList outlineSpans;
		private SpanCollection linkedSpans;
		private MarkedSpan activeSpan;
		/// <summary>
		/// While nonzero, edits that touch linked spans keep them instead of clearing them (see
		/// OnEditApplied and ApplyOptionBounds).
		/// </summary>
		private int paintSuspendCount;
		private System.Windows.Forms.Timer parseTimer;
		private Point caret;
		private bool readOnly;
		private bool overwrite;
		private bool modified;
		/// <summary>
		/// Raised around the editor's own buffer writes; OnDocumentChanged returns without
		/// resetting anything while it is nonzero.
		/// </summary>
		private int lineLock;
		private bool singleLine;
		private int maxLength;
		/// <summary>
		/// Raised by RedoStack and lowered by BufferSource; while positive, OnEditApplied returns
		/// at once, so no Changed event fires and no stored position is shifted.
		/// </summary>
		private int notifyLock;
		/// <summary>
		/// Nesting depth of edit batches; per-batch state is reset only when FindBufferIndex starts
		/// from 0 and processed only when EndEdit returns to 0.
		/// </summary>
		private int updateCount;
		/// <summary>
		/// PaintFlags gathered during the current batch; cleared when the outermost batch starts
		/// and read by EndEdit.
		/// </summary>
		private PaintFlags changes;
		/// <summary>
		/// First line whose attributes may be stale; HasOptionFlag processes lines up to a
		/// requested one and advances it, and EndEdit pulls it back to the first edited line.
		/// </summary>
		private int parsedLine;
		/// <summary>
		/// Caret position when the outermost batch began; EndEdit compares against it to detect
		/// caret moves and line changes.
		/// </summary>
		private Point oldCaret;
		/// <summary>
		/// Set only by InsertLinesWithSelect when asked to select; spans from the insert start to
		/// the caret after the insert.
		/// </summary>
		private Rectangle insertedRect;
		private int oldLineCount;
		/// <summary>
		/// Flags stamped onto the next recorded undo action; set to Visible at batch start and
		/// cleared after each record, so only the first action of a batch carries Visible, which
		/// Undo treats as a batch boundary.
		/// </summary>
		private ToolFlags editFlags;
		/// <summary>
		/// Kind of the outermost batch; RecordEdit copies it into each action's Mode.
		/// </summary>
		private TokenKind updateKind;
		/// <summary>
		/// Saved points that OnEditApplied shifts with every edit; MoveCaretToPoint adds one and
		/// SetOptionFlag takes it back out by index.
		/// </summary>
		private ArrayList positions;
		/// <summary>
		/// Set when text changed since the last reparse; ReparseNow clears it.
		/// </summary>
		private bool parsePending;
		/// <summary>
		/// Whether the parse timer was running when a text batch began; EndEdit treats it as a text
		/// change so the stopped timer gets restarted.
		/// </summary>
		private bool parseTimerWasEnabled;
		private ArrayList undoList;
		private ArrayList redoList;
		/// <summary>
		/// When true ActiveUndoList returns redoList, so RecordEdit writes there; Undo and Redo
		/// flip it around a replay.
		/// </summary>
		private bool redoing;
		/// <summary>
		/// Maximum undo actions; 0 means no limit.
		/// </summary>
		private int undoLimit;
		/// <summary>
		/// While above zero RecordEdit records nothing.
		/// </summary>
		private int undoSuspendCount;
		/// <summary>
		/// Compound nesting depth, stored in each action's Index; Undo keeps replaying through
		/// actions with a depth above zero.
		/// </summary>
		private int groupDepth;
		/// <summary>
		/// Line index to flag map built lazily from the undo list; EndEdit drops it whenever text
		/// or modified state changes.
		/// </summary>
		private Hashtable lineFlagCache;
		private IComparer lineComparer;
		private IParseContext lexer;
		private int parsingLine;
		private bool keywordHighlight;
		/// <summary>
		/// One instance reused for every IsKeyword call, so handlers must not keep it.
		/// </summary>
		private TextChangeEventArgs keywordArgs;
		/// <summary>
		/// Maps each word character to true when it may start a word (letters) or false when it may
		/// only continue one.
		/// </summary>
		private Hashtable wordChars;
		private RowChangedHandler keywordCheck;
		private bool spellCheck;
		/// <summary>
		/// One instance reused for every ValidateTextAt call.
		/// </summary>
		private TextEditEventArgs validateArgs;
		private Hashtable delimiters;
		private NodeChangedHandler validateText;
		private TextFlags bracketMode;
		private AutomationList brackets;
		private Rectangle[] highlightRects;
		private System.Windows.Forms.Timer matchTimer;
		private string fileName = string.Empty;
		private DrawOptions caretStyle = EditorDefaults.ViewModeFlagsValue;
		private SearchOptions tabMode = EditorDefaults.MarkerStyleFlagsValue;
		private int firstChangedLine = -1;
		private int lastChangedLine = -1;
		private ChangeFlags undoPolicy = EditorDefaults.PrintOptionFlagsValue;
		/// <summary>
		/// Index in the active undo list of the last action at the moment the document was marked
		/// unmodified; -1 when that point is not in the history.
		/// </summary>
		private int savedUndoIndex = -1;
		/// <summary>
		/// Extra actions dropped beyond the limit when the undo list is trimmed, so trimming
		/// happens in chunks rather than on every record.
		/// </summary>
		private int undoShrink = 16;
		/// <summary>
		/// Caret position at which the word check last skipped the word under the caret; (-1, -1)
		/// when nothing was skipped.
		/// </summary>
		private Point spellCaret = new Point(-1, -1);
		private char[] openBrackets = EditorDefaults.OpenBrackets;
		private char[] closeBrackets = EditorDefaults.CloseBrackets;
		/// <summary>
		/// Positions of the currently highlighted bracket pair; (-1, -1) means none, which
		/// InsertAtPoint ignores because Y is negative.
		/// </summary>
		private Point openMatch = new Point(-1, -1);
		private Point closeMatch = new Point(-1, -1);
		/// <summary>
		/// Text passed to the latest WriteLine; cleared at the start of every outermost batch.
		/// </summary>
		private string lastInsertedText = string.Empty;

		/// <summary>
		/// Raised with SyntaxChangeEventArgs from OnEditApplied, RegionEventArgs from DeleteRange,
		/// and EventArgs.Empty at the end of each batch with changes.
		/// </summary>
		private event EventHandler Changed;

		#region Constructors

		/// <summary>
		/// Registers the new instance with the given container after the default constructor has
		/// built all state.
		/// </summary>
		public TextEditor(IContainer container)
			: this()
		{
			container.Add(this);
		}

		public TextEditor()
		{
			Initialize();
		}

		/// <summary>
		/// Stops and disposes both timers, empties the histories and unsubscribes from the buffer.
		/// </summary>
		~TextEditor()
		{
			if (parseTimer != null)
			{
				parseTimer.Enabled = false;
				parseTimer.Dispose();
			}
			if (matchTimer != null)
			{
				matchTimer.Enabled = false;
				matchTimer.Dispose();
			}
			ClearUndo();
			ClearRedo();
			buffer.RemoveChanged((IParseListener)this);
		}

		#endregion

		#region Initialization

		/// <summary>
		/// Creates the buffer first and subscribes to it, then every list and collection, so that
		/// no edit can run before the histories exist; the argument objects are created once and
		/// reused.
		/// </summary>
		private void Initialize()
		{
			buffer = new TextBuffer2(this);
			buffer.AddChanged((IParseListener)this);
			undoList = new ArrayList();
			redoList = new ArrayList();
			markers = new ArrayList();
			positions = new ArrayList();
			caret = new Point(0, 0);
			lastInsertedText = string.Empty;
			rows = new RowCollection((ITextDocument)this);
			events = new EventList(this);
			outlineSpans = new SpanList();
			linkedSpans = new SpanCollection();
			brackets = new AutomationList();
			lineComparer = new LineComparer();
			keywordArgs = new TextChangeEventArgs("", false);
			validateArgs = new TextEditEventArgs("", true, -1);
			ThemeLoader.Initialize();
		}

		#endregion

		#region Parsing

		/// <summary>
		/// Parse timer tick; stopping the timer first makes each pause in typing produce a single
		/// reparse.
		/// </summary>
		protected void OnEvent(object sender, EventArgs e)
		{
			StopParseTimer();
			if (HasSyntaxHost())
			{
				ReparseNow();
			}
		}

		private void ScheduleParse(bool textChanged, bool lineChanged)
		{
			parsePending |= textChanged;
			if (textChanged)
			{
				StopParseTimer();
				if (HasSyntaxHost())
				{
					if ((changes & PaintFlags.Flag22) != 0 || (changes & PaintFlags.Flag5) != 0 || !IsHighlightLanguage())
					{
						if (parseTimer == null)
						{
							parseTimer = new System.Windows.Forms.Timer();
							parseTimer.Enabled = false;
							parseTimer.Interval = EditorDefaults.RepaintDelay;
							parseTimer.Tick += new EventHandler(OnEvent);
						}
						parseTimer.Enabled = true;
					}
				}
			}
			if (lineChanged && parsePending && IsHighlightLanguage())
			{
				StopParseTimer();
				ReparseNow();
			}
		}

		private void StopParseTimer()
		{
			if (parseTimer != null)
			{
				parseTimer.Enabled = false;
			}
		}

		/// <summary>
		/// Walks backward so RemoveAt does not skip the entry that slides into the freed slot; each
		/// range starting on the given line has its Flag7 cells cleared and is dropped.
		/// </summary>
		private void InvalidateLineRanges(IList ranges, int line)
		{
			for (int i = ranges.Count - 1; i >= 0; i--)
			{
				ISyntaxRange range = (ISyntaxRange)ranges[i];
				if (range.Location.Y == line)
				{
					InvalidateRegion(new Rectangle(range.Location, range.Extent), LayoutFlags.Flag7, false);
					ranges.RemoveAt(i);
				}
			}
		}

		private void InvalidateRanges(IList ranges)
		{
			foreach (ISyntaxRange range in ranges)
			{
				InvalidateRegion(new Rectangle(range.Location, range.Extent), LayoutFlags.Flag7, false);
			}
		}

		/// <summary>
		/// Asks the syntax document for fresh outline ranges, sorts them, drops old spans that
		/// contain a new range start and end at the same point, makes sure lines are processed up
		/// to the last range, clears Flag7 on the remaining old spans, sets it on the new ones and
		/// then replaces the list.
		/// </summary>
		private void UpdateOutlineRanges()
		{
			ISyntaxDocument document = (ISyntaxDocument)SelectLine();
			SpanList ranges = new SpanList();
			document.GetOutlineRanges(ranges);
			ranges.Sort();
			foreach (ISyntaxRange range in ranges)
			{
				int index;
				if (outlineSpans.FindContaining(range.Location, true, out index))
				{
					Point end = ((ISyntaxRange)outlineSpans[index]).Bounds.b();
					if (end.Equals(range.Bounds.b()))
					{
						outlineSpans.RemoveAt(index);
					}
				}
			}
			if (ranges.Count > 0)
			{
				// Processes lines up to the last range start (clamped to the last buffer line) so
				// its cells exist before attributes are written to them.
				HasOptionFlag(Math.Min(((ISyntaxRange)ranges[ranges.Count - 1]).Location.Y, buffer.Count - 1));
			}
			InvalidateRanges(outlineSpans);
			foreach (ISyntaxRange range in ranges)
			{
				InvalidateRegion(new Rectangle(range.Location, range.Extent), LayoutFlags.Flag7, true);
			}
			outlineSpans.Clear();
			foreach (ISyntaxRange range in ranges)
			{
				// Stores new TextToken objects built from each range's location, text, tooltip and
				// end point rather than the ranges handed back by the lexer.
				ISyntaxRange copy = new TextToken(range.Location, range.Text, range.Tooltip);
				copy.Bounds.b(range.Bounds.b());
				outlineSpans.Add(copy);
			}
		}

		/// <summary>
		/// Runs inside one Update batch: gives the syntax document the buffer, loads it, refreshes
		/// outline ranges when the lexer supports them and requests a repaint.
		/// </summary>
		private void Reparse()
		{
			FindBufferIndex(TokenKind.Update);
			try
			{
				ISyntaxDocument document = (ISyntaxDocument)SelectLine();
				((ISyntaxState)document).SetLines((IFileCollection)MarkSaved());
				document.Load();
				if (IsOutlineLanguage())
				{
					UpdateOutlineRanges();
				}
				changes |= PaintFlags.Flag7 | PaintFlags.Flag14 | PaintFlags.Flag20;
			}
			finally
			{
				EndEdit();
			}
		}

		#endregion

		#region Linked spans

		/// <summary>
		/// Returns the span's text on its start line only: for a multi-line span, the rest of that
		/// line. Example: line "abcdef", span (2,0)-(4,0) gives "cd"; an end X of 10 is clamped to
		/// 6 and gives "cdef". A start outside the line or after the end gives an empty string.
		/// </summary>
		private string GetSpanText(MarkedSpan span)
		{
			IDocumentNodes nodes = MarkSaved();
			string line = nodes.NameAt(span.Start.Y);
			if (span.Start.X >= 0 && span.Start.X < line.Length)
			{
				if (span.End.Y == span.Start.Y)
				{
					if (span.Start.X > span.End.X)
					{
						return string.Empty;
					}
					return line.Substring(span.Start.X, Math.Min(span.End.X, line.Length) - span.Start.X);
				}
				return line.Substring(span.Start.X);
			}
			return string.Empty;
		}

		/// <summary>
		/// Moves the caret to the span start, deletes the span (to the end of the line for a
		/// multi-line span, as CaretPointAt clamps int.MaxValue to the line length) and inserts the
		/// new text there, all as one Insert batch.
		/// </summary>
		private void SetSpanText(MarkedSpan span, string text)
		{
			FindBufferIndex(TokenKind.Insert);
			try
			{
				CaretLineAt(span.Start);
				CaretPointAt(span.End.Y == span.Start.Y ? span.End.X - span.Start.X : int.MaxValue);
				WriteLine(text);
			}
			finally
			{
				EndEdit();
			}
		}

		/// <summary>
		/// Copies the span's text into every other linked span with the same OpenTag whose text
		/// differs; the caret is parked in the positions list so the edits shift it, and it is
		/// restored afterwards.
		/// </summary>
		private void SyncLinkedSpans(MarkedSpan span)
		{
			int saved = MoveCaretToPoint(HistoryDepth());
			FindBufferIndex(TokenKind.Insert);
			try
			{
				string text = GetSpanText(span);
				for (int i = linkedSpans.Count - 1; i >= 0; i--)
				{
					MarkedSpan other = (MarkedSpan)linkedSpans[i];
					if (other != span && other.OpenTag == span.OpenTag && GetSpanText(other) != text)
					{
						SetSpanText(other, text);
					}
				}
			}
			finally
			{
				SetCaretPosition(SetOptionFlag(saved));
				EndEdit();
			}
		}

		/// <summary>
		/// Marks the lines from the first linked span's start to the last span's end as changed
		/// without a text change and requests a repaint.
		/// </summary>
		private void InvalidateActiveSpan()
		{
			if (linkedSpans.Count > 0)
			{
				FindBufferIndex(TokenKind.Update);
				try
				{
					SetBufferRangeFlag(((Extent)linkedSpans[0]).a().Y, ((Extent)linkedSpans[linkedSpans.Count - 1]).b().Y, false);
					changes |= PaintFlags.Flag7;
				}
				finally
				{
					EndEdit();
				}
			}
		}

		/// <summary>
		/// Returns the outline span containing the point, or null.
		/// </summary>
		protected internal ISyntaxRange SetDocumentRange(int x, int y)
		{
			int index;
			if (!outlineSpans.FindContaining(new Point(x, y), false, out index))
			{
				return null;
			}
			return outlineSpans[index] as ISyntaxRange;
		}

		/// <summary>
		/// Returns the live outline span list, not a copy.
		/// </summary>
		protected internal IList IsVisible()
		{
			return outlineSpans;
		}

		/// <summary>
		/// Clears the Flag8 cells of every linked span, then empties the list.
		/// </summary>
		protected internal void BeginEdit()
		{
			foreach (Extent span in linkedSpans)
			{
				// A size of end minus start makes the rectangle's Right and Bottom equal the span
				// end, which is how InvalidateRegion reads them.
				InvalidateRegion(new Rectangle(span.a(), new Size(span.b().X - span.a().X, span.b().Y - span.a().Y)), LayoutFlags.Flag8, false);
			}
			linkedSpans.Clear();
		}

		/// <summary>
		/// Returns the linked span at the point, or null.
		/// </summary>
		protected internal MarkedSpan DocumentIndexAt(Point position)
		{
			int index;
			if (!linkedSpans.HitTestPoint(position, false, out index))
			{
				return null;
			}
			return linkedSpans[index] as MarkedSpan;
		}

		/// <summary>
		/// True only when the point lies in a linked span that is the first occurrence of its
		/// group.
		/// </summary>
		protected internal bool IsSelectionAt(Point position)
		{
			int index;
			return linkedSpans.HitTestPoint(position, false, out index) && linkedSpans.IsFirstOccurrence(index);
		}

		#endregion

		#region Positions

		protected internal Point MoveByColumns(Point start, int count)
		{
			int lineCount = buffer.Count;
			int length = 0;
			Point result = start;
			while (count > 0)
			{
				if (start.Y < lineCount)
				{
					// Lines past the end of the buffer have length 0, so each further step only
					// consumes a line break.
					length = result.Y < lineCount ? buffer.RemoveNode(result.Y) : 0;
					if (result.Y == start.Y)
					{
						length -= start.X;
					}
					// A start beyond the line end would give a negative remainder; it counts as 0.
					length = Math.Max(length, 0);
				}
				if (count > length)
				{
					result.Y += 1;
				}
				else
				{
					result.X = count;
					if (start.Y == result.Y)
					{
						result.X += start.X;
					}
					break;
				}
				count -= length + 2;
				if (count <= 0 && start.Y != result.Y)
				{
					result.X = Math.Max(count, 0);
				}
			}
			return result;
		}

		/// <summary>
		/// Both offset conversions go through buffer.ReadAt; the reverse conversions go through
		/// buffer.ToPoint.
		/// </summary>
		public int PointToOffset(Point position)
		{
			return buffer.ReadAt(position);
		}
		int ITextDocument.LineIndexAt(Point position)
		{
			return PointToOffset(position);
		}

		public Point DocumentPointAt(int offset)
		{
			return buffer.ToPoint(offset);
		}
		Point ITextDocument.LineAt(int offset)
		{
			return DocumentPointAt(offset);
		}

		public int PointToCharOffset(Point position)
		{
			return buffer.ReadAt(position);
		}
		int ITextDocument.DocumentIndexAt(Point position)
		{
			return PointToCharOffset(position);
		}

		public Point ReplaceLine(int offset)
		{
			return buffer.ToPoint(offset);
		}
		Point ITextDocument.DocumentPointAt(int offset)
		{
			return ReplaceLine(offset);
		}

		/// <summary>
		/// Re-processes a single line's lexer state and attributes.
		/// </summary>
		public void RemoveLine(int line)
		{
			SetBufferRange(line, line);
		}
		void ITextDocument.ReplaceLine(int line)
		{
			RemoveLine(line);
		}

		#endregion

		#region Line states

		/// <summary>
		/// True when any per-line pass is active: a lexer, word checking, keyword marking or
		/// bracket tracking; SetBufferRange does nothing otherwise.
		/// </summary>
		public bool CommitEdit()
		{
			return lexer != null || spellCheck || keywordHighlight || bracketMode != TextFlags.None;
		}
		bool ITextDocument.ClearSelectionRects()
		{
			return CommitEdit();
		}

		public void SetBufferRange(int first, int last)
		{
			if (CommitEdit())
			{
				int state = first > 0 && first - 1 < buffer.Count ? buffer.CountAt(first - 1).GetCaretLine() : lexer != null ? lexer.Revision() : 0;
				first = Math.Max(first, 0);
				last = Math.Min(last, buffer.Count - 1);
				for (int i = first; i <= last; i++)
				{
					IEditorSource line = buffer.CountAt(i);
					if ((line.GetStyle() & FileFlags.Read) == 0 || line.GetCaretColumn() != state)
					{
						line.SetCaretColumn(state);
						state = ProcessLineContent(state, line, i, false);
						line.SetCaretLine(state);
						line.SetStyle(line.GetStyle() | FileFlags.Read);
					}
					else
					{
						state = line.GetCaretLine();
					}
				}
				// Re-applies the Flag8 marks of linked spans after lines have been processed.
				HighlightActiveSpans();
			}
		}
		void ITextDocument.SetDocumentRange(int first, int last)
		{
			SetBufferRange(first, last);
		}

		/// <summary>
		/// Virtual factory for line objects built from a string.
		/// </summary>
		public virtual IEditorSource SetStatusText(string text)
		{
			return new EditorBuffer(text);
		}
		IEditorSource ITextDocument.FindDocumentText(string text)
		{
			return SetStatusText(text);
		}

		/// <summary>
		/// Processes lines lazily from parsedLine through the requested line and advances
		/// parsedLine past it; a request at or before an already processed line does nothing.
		/// Example: parsedLine 10, request 25 processes 10..25 and sets parsedLine to 26.
		/// Afterwards the bracket pair and highlight rectangles are drawn again on the fresh cells.
		/// </summary>
		public void HasOptionFlag(int line)
		{
			if (parsedLine <= line)
			{
				SetBufferRange(parsedLine, line);
				parsedLine = line + 1;
				// MatchBracketsAt draws the pair itself when the match changed, so the pair is
				// drawn here only when it did not.
				if (bracketMode != TextFlags.None && !TryMatchAtCaret())
				{
					DrawBracketMatch();
				}
				if (highlightRects != null)
				{
					InvalidateHighlightRects(true);
				}
			}
		}
		void ITextDocument.RemoveLine(int line)
		{
			HasOptionFlag(line);
		}

		public void InvalidateRegion(Rectangle rect, LayoutFlags flags, bool set)
		{
			for (int line = rect.Top; line <= rect.Bottom; line++)
			{
				int start;
				int end;
				if (line == rect.Top)
				{
					start = rect.Left;
					end = line == rect.Bottom ? rect.Right : int.MaxValue;
				}
				else if (line == rect.Bottom)
				{
					start = 0;
					end = rect.Right;
				}
				else
				{
					start = 0;
					end = int.MaxValue;
				}
				InsertAtPoint(new Point(start, line), end == int.MaxValue ? end : end - start, flags, set);
			}
		}

		/// <summary>
		/// Sets or clears layout flags on length cells of one line in its own Update batch,
		/// clamping the length to the line end. A negative Y or a missing line does nothing; an X
		/// outside the line changes no cells but still marks the line dirty and requests a repaint.
		/// </summary>
		public void InsertAtPoint(Point position, int length, LayoutFlags flags, bool set)
		{
			if (position.Y >= 0)
			{
				IEditorSource line = MarkSaved().LastIndexOfChar(position.Y);
				if (line != null)
				{
					FindBufferIndex(TokenKind.Update);
					try
					{
						int lineLength = line.GetCells().Length;
						if (position.X >= 0 && position.X < lineLength)
						{
							length = Math.Min(length, lineLength - position.X);
							if (length > 0)
							{
								line.SetAttributeRange(position.X, length, flags, set);
							}
						}
						MarkLinesDirty(position.Y, position.Y);
						changes |= PaintFlags.Flag7;
					}
					finally
					{
						EndEdit();
					}
				}
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns the live linked span collection.
		/// </summary>
		protected internal SpanCollection CanUndo()
		{
			return linkedSpans;
		}

		/// <summary>
		/// Clears the old linked spans and their marks, then adds and marks the new ones.
		/// </summary>
		protected internal void SetLinkedSpans(SpanCollection spans)
		{
			BeginEdit();
			foreach (object span in spans)
			{
				linkedSpans.Add(span);
			}
			HighlightActiveSpans();
		}

		/// <summary>
		/// fileName starts empty; HasText reports whether it was set.
		/// </summary>
		public string CanRedo()
		{
			return fileName;
		}
		string ITextDocument.InvertRegions()
		{
			return CanRedo();
		}

		public void FindDocumentText(string value)
		{
			fileName = value;
		}
		void ITextDocument.SetDocumentText(string value)
		{
			FindDocumentText(value);
		}

		public IList ClearHistory()
		{
			return markers;
		}
		IList ITextDocument.SelectionFlags()
		{
			return ClearHistory();
		}

		/// <summary>
		/// Returns the buffer itself, not a copy.
		/// </summary>
		public IDocumentNodes MarkSaved()
		{
			return buffer;
		}
		IDocumentNodes ITextDocument.DocumentEncoding()
		{
			return MarkSaved();
		}

		public void SetDocumentEncoding(IDocumentNodes value)
		{
			buffer.SetLines(value);
		}

		public IEditorView LineCount()
		{
			return view;
		}
		IEditorView ITextDocument.DocumentLanguage()
		{
			return LineCount();
		}

		public void SetDocumentLanguage(IEditorView value)
		{
			view = value;
		}

		/// <summary>
		/// Returns the whole text through IFileCollection.g(); TruncateToMaxLength uses its length
		/// as the current size.
		/// </summary>
		public string CharCount()
		{
			return ((IFileCollection)MarkSaved()).g();
		}
		string ITextDocument.DocumentPath()
		{
			return CharCount();
		}

		public void SetDocumentText(string value)
		{
			((IFileCollection)MarkSaved()).ReadLine(value);
		}
		void ITextDocument.WriteLine(string value)
		{
			SetDocumentText(value);
		}

		public IItemList CursorLine()
		{
			return rows;
		}
		IItemList ITextDocument.DocumentFormat()
		{
			return CursorLine();
		}

		public void SetDocumentFormat(IItemList value)
		{
			rows.CopyItemList(value);
		}

		public IItemList2 CursorColumn()
		{
			return events;
		}
		IItemList2 ITextDocument.DocumentStyle()
		{
			return CursorColumn();
		}

		public void SetDocumentStyle(IItemList2 value)
		{
			events.AddRange(value);
		}

		public IParseContext SelectLine()
		{
			return lexer;
		}
		IParseContext ITextDocument.DocumentMetadata()
		{
			return SelectLine();
		}

		/// <summary>
		/// Moves the Changed subscription from the old lexer to the new one when they raise events,
		/// then resets highlighting so every line is re-lexed; passing the current lexer again does
		/// nothing.
		/// </summary>
		public void SetDocumentMetadata(IParseContext value)
		{
			if (lexer != value)
			{
				if (lexer is IParseEvents)
				{
					((IParseEvents)lexer).RemoveChanged(this);
				}
				lexer = value;
				if (lexer is IParseEvents)
				{
					((IParseEvents)lexer).AddChanged(this);
				}
				ResetHighlighting();
			}
		}

		/// <summary>
		/// Index of the line most recently handed to ProcessLineContent.
		/// </summary>
		public int SelectWord()
		{
			return parsingLine;
		}
		int ITextDocument.DocumentRevision()
		{
			return SelectWord();
		}

		#endregion

		#region Caret

		/// <summary>
		/// Unlike EditOptions2, sets the style without re-clamping the caret.
		/// </summary>
		protected internal void SetCaretStyle(DrawOptions value)
		{
			caretStyle = value;
		}

		/// <summary>
		/// When buffer.get_FileName() is true, removes trailing whitespace from the caret line.
		/// With moveCaret the removal is a recorded delete and the caret X is restored afterwards,
		/// or limited to the trimmed length when keepInside is set; otherwise the line is rewritten
		/// directly under lineLock with no undo record. Example: "ab  " with caret at 4 deletes 2
		/// characters and leaves the caret at 4, or at 2 with keepInside.
		/// </summary>
		protected void TrimTrailingWhitespace(bool moveCaret, bool keepInside)
		{
			if (!buffer.get_FileName())
			{
				return;
			}
			string line = buffer.GetLineText(caret.Y);
			string trimmed = line.TrimEnd();
			int count = line.Length - trimmed.Length;
			if (count > 0)
			{
				FindBufferIndex(TokenKind.Delete);
				try
				{
					if (moveCaret)
					{
						DrawOptions oldStyle = caretStyle;
						try
						{
							// The Grid bit lets ClampCaret leave X past the line end while the
							// caret moves to the trimmed end.
							caretStyle |= DrawOptions.Grid;
							int x = caret.X;
							IsOptionFlagSet(trimmed.Length);
							CaretPointAt(count);
							// Assigning caret.X directly records no navigation action.
							caret.X = keepInside ? Math.Min(x, trimmed.Length) : x;
						}
						finally
						{
							caretStyle = oldStyle;
						}
					}
					else
					{
						lineLock++;
						try
						{
							buffer.SetNameAt(caret.Y, trimmed);
						}
						finally
						{
							lineLock--;
						}
					}
					// A changed exit state means later lines need re-lexing, so the changed range
					// runs to the end.
					if (SetCaretLine(caret.Y))
					{
						SetBufferRangeFlag(caret.Y, int.MaxValue, true);
					}
					else
					{
						SetBufferRangeFlag(caret.Y, caret.Y, true);
					}
				}
				finally
				{
					EndEdit();
				}
			}
		}

		/// <summary>
		/// Clamps to non-negative values; Y stays within the last line unless the Rulers bit is set
		/// and the editor is not single-line; X stays within the line length unless the Grid bit is
		/// set. On an empty buffer the result is (0,0).
		/// </summary>
		public void ClampCaret(ref Point position)
		{
			if (position.Y < 0)
			{
				position.Y = 0;
			}
			if (position.X < 0)
			{
				position.X = 0;
			}
			if ((caretStyle & DrawOptions.Rulers) == 0 || singleLine)
			{
				if (position.Y >= buffer.Count)
				{
					position.Y = Math.Max(buffer.Count - 1, 0);
				}
			}
			if ((caretStyle & DrawOptions.Grid) == 0)
			{
				int length = position.Y < buffer.Count ? buffer.RemoveNode(position.Y) : 0;
				if (position.X >= length)
				{
					position.X = length;
				}
			}
		}

		/// <summary>
		/// Adds a point that every later edit shifts and returns its index; removing an entry
		/// lowers the index of each later one.
		/// </summary>
		public int MoveCaretToPoint(Point position)
		{
			return positions.Add(position);
		}
		int ICaretHost.CaretLineAt(Point position)
		{
			return MoveCaretToPoint(position);
		}

		/// <summary>
		/// Returns and removes the saved point, or (0,0) when the index is past the end.
		/// </summary>
		public Point SetOptionFlag(int index)
		{
			Point position;
			if (index < positions.Count)
			{
				position = (Point)positions[index];
				positions.RemoveAt(index);
			}
			else
			{
				position = new Point(0, 0);
			}
			return position;
		}
		Point ICaretHost.CaretPointAt(int index)
		{
			return SetOptionFlag(index);
		}

		/// <summary>
		/// Moves the caret relatively inside a Navigate batch. A vertical move first trims trailing
		/// whitespace on the line being left. Under the auto-record policy the actual clamped delta
		/// is recorded so undo can move back by it; otherwise a marker without data is recorded.
		/// Example: caret (5,3) moved by -10 clamps to (0,3) and records (-5,0).
		/// </summary>
		public void MoveCaretBy(int dx, int dy)
		{
			if (dx != 0 || dy != 0)
			{
				FindBufferIndex(TokenKind.Navigate);
				try
				{
					if (dy != 0)
					{
						TrimTrailingWhitespace((caretStyle & DrawOptions.Rulers) == 0, false);
					}
					Point old = caret;
					caret.Offset(dx, dy);
					ClampCaret(ref caret);
					if (IsAutoRecord())
					{
						RecordEdit(ZoomLevel.Zoom70, new Point(caret.X - old.X, caret.Y - old.Y));
					}
					else
					{
						RecordEdit(ZoomLevel.Zoom70, null);
					}
				}
				finally
				{
					EndEdit();
				}
			}
		}
		void ICaretHost.MoveCaretTo(int dx, int dy)
		{
			MoveCaretBy(dx, dy);
		}

		/// <summary>
		/// Absolute caret move expressed as a relative one, so it is recorded and clamped the same
		/// way.
		/// </summary>
		public void MoveCaretTo2(int x, int y)
		{
			MoveCaretBy(x - caret.X, y - caret.Y);
		}
		void ICaretHost.ExtendCaretTo(int x, int y)
		{
			MoveCaretTo2(x, y);
		}

		/// <summary>
		/// Sets only the caret column.
		/// </summary>
		public void IsOptionFlagSet(int x)
		{
			MoveCaretBy(x - caret.X, 0);
		}
		void ICaretHost.SetCaretLine(int x)
		{
			IsOptionFlagSet(x);
		}

		/// <summary>
		/// Sets only the caret line.
		/// </summary>
		public void SetHistoryDepth(int y)
		{
			MoveCaretBy(0, y - caret.Y);
		}
		void ICaretHost.SetCaretColumn(int y)
		{
			SetHistoryDepth(y);
		}

		public void CaretLineAt(Point position)
		{
			MoveCaretTo2(position.X, position.Y);
		}
		void ICaretHost.MoveCaretToPoint(Point position)
		{
			CaretLineAt(position);
		}

		/// <summary>
		/// Restores the default caret style through EditOptions2, which re-clamps the caret.
		/// </summary>
		public virtual void EditFlags()
		{
			EditOptions2(EditorDefaults.ViewModeFlagsValue);
		}
		void ICaretHost.ShowCaret()
		{
			EditFlags();
		}

		public Point HistoryDepth()
		{
			return caret;
		}
		Point ICaretHost.CaretPosition()
		{
			return HistoryDepth();
		}

		public void SetCaretPosition(Point position)
		{
			MoveCaretTo2(position.X, position.Y);
		}

		public DrawOptions MaxLength()
		{
			return caretStyle;
		}
		DrawOptions ICaretHost.CaretStyle()
		{
			return MaxLength();
		}

		/// <summary>
		/// The clamping bounds depend on the Rulers and Grid bits, so a style change re-clamps the
		/// caret.
		/// </summary>
		public void EditOptions2(DrawOptions value)
		{
			if (caretStyle != value)
			{
				caretStyle = value;
				ClampCaret(ref caret);
			}
		}
		void ICaretHost.SetCaretStyle(DrawOptions value)
		{
			EditOptions2(value);
		}

		#endregion

		#region Editing helpers

		/// <summary>
		/// With a positive maxLength, cuts text to the room left. Example: maxLength 10, current
		/// length 8, "abcde" becomes "ab"; when the text is already at or over the limit the result
		/// is empty.
		/// </summary>
		private void TruncateToMaxLength(ref string text)
		{
			if (maxLength > 0)
			{
				int remaining = maxLength - CharCount().Length;
				if (remaining > text.Length)
				{
					return;
				}
				text = text.Substring(0, Math.Max(0, remaining));
			}
		}

		/// <summary>
		/// Same limit for several lines, counting the length of get_FileName() once between each
		/// pair of lines. Example: 7 left, separator length 2, ["abc","defgh"]: "abc" uses 3, the
		/// separator brings it to 5, "defgh" would reach 10, so it keeps 2 characters and the
		/// result is ["abc","de"].
		/// </summary>
		private void TruncateToMaxLength(ref string[] lines)
		{
			if (maxLength > 0)
			{
				int remaining = maxLength - CharCount().Length;
				int total = 0;
				int separatorLength = ((IFileCollection)MarkSaved()).get_FileName().Length;
				int count = lines.Length;
				for (int i = 0; i < lines.Length; i++)
				{
					total += lines[i].Length;
					if (total > remaining)
					{
						int keep = lines[i].Length - (total - remaining);
						lines[i] = lines[i].Substring(0, Math.Max(0, keep));
						count = i + 1;
						break;
					}
					total += separatorLength;
				}
				if (count < lines.Length)
				{
					string[] result = new string[count];
					Array.Copy(lines, 0, result, 0, count);
					lines = result;
				}
			}
		}

		/// <summary>
		/// True when any action from start to the end of the list is neither a navigation action
		/// (Zoom70) nor a group-end marker (Zoom90).
		/// </summary>
		private bool HasTextChanges(ArrayList list, int start, bool fromUndo)
		{
			start = Math.Max(0, start);
			for (int i = list.Count - 1; i >= start; i--)
			{
				PendingDrag action = (PendingDrag)list[i];
				if (action.Model != ZoomLevel.Zoom70 && action.Model != ZoomLevel.Zoom90)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Appends empty lines until the caret line exists, then marks them as changed.
		/// </summary>
		private void EnsureCaretLine()
		{
			if (caret.Y >= buffer.Count)
			{
				while (caret.Y >= buffer.Count)
				{
					buffer.HasName(string.Empty);
				}
				SetBufferRangeFlag(caret.Y, int.MaxValue, false);
			}
		}

		/// <summary>
		/// Returns the leading whitespace of the nearest non-blank line above the caret and its
		/// visual column; blank lines are skipped, and with none found the result is empty with
		/// column 0.
		/// </summary>
		private string GetPreviousIndent(out int column)
		{
			column = 0;
			for (int i = caret.Y - 1; i >= 0; i--)
			{
				string line = MarkSaved().NameAt(i);
				if (line.Trim() != string.Empty)
				{
					int length = line.Length - line.TrimStart().Length;
					column = ((ITextBuffer)MarkSaved()).StartsWithAt(line, length);
					return line.Substring(0, length);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Visual width of count tab characters.
		/// </summary>
		private int TabsToColumns(int count)
		{
			return buffer.StartsWithAt(new string('\t', count), count);
		}

		/// <summary>
		/// The MatchCase bit turns auto-indent on. With WholeWord and an auto-indent lexer, the
		/// lexer's smart indent level is turned into columns and then into padding by
		/// buffer.IsInRange; otherwise the previous line's indent is copied as is under UseRegex or
		/// rebuilt from its visual column.
		/// </summary>
		private string GetAutoIndent()
		{
			if ((tabMode & SearchOptions.MatchCase) != 0)
			{
				if ((tabMode & SearchOptions.WholeWord) != 0 && IsAutoIndentLanguage())
				{
					ISyntaxDocument document = (ISyntaxDocument)lexer;
					int level = Math.Max(document.GetSmartIndent(HistoryDepth().Y, true), 0);
					return buffer.IsInRange(TabsToColumns(level), 0);
				}
				int column;
				string indent = GetPreviousIndent(out column);
				if ((tabMode & SearchOptions.UseRegex) != 0)
				{
					return indent;
				}
				return buffer.IsInRange(column, 0);
			}
			return string.Empty;
		}

		/// <summary>
		/// Re-lexes the line in check-only mode from the previous line's exit state and reports
		/// whether its exit state differs from the stored one. Check-only still stores new lexer
		/// cells but skips the keyword, word and bracket passes.
		/// </summary>
		protected bool SetCaretLine(int line)
		{
			if (lexer != null && line >= 0 && line < buffer.Count)
			{
				int state = buffer.CountAt(line).GetCaretLine();
				int previous = line > 0 && line - 1 < buffer.Count ? buffer.CountAt(line - 1).GetCaretLine() : lexer.Revision();
				IEditorSource source = buffer.CountAt(line);
				return ProcessLineContent(previous, source, line, true) != state;
			}
			return false;
		}

		/// <summary>
		/// Runs when Modified is set to false. With the redo-list policy it marks all undo actions
		/// Enabled, clears that bit on redo actions and remembers the save point; otherwise it
		/// empties both histories.
		/// </summary>
		protected void UndoStack()
		{
			if (!modified)
			{
				if (UsesRedoList())
				{
					for (int i = 0; i < undoList.Count; i++)
					{
						PendingDrag action = (PendingDrag)undoList[i];
						action.Info |= ToolFlags.Enabled;
					}
					for (int i = 0; i < redoList.Count; i++)
					{
						PendingDrag action = (PendingDrag)redoList[i];
						action.Info &= ~ToolFlags.Enabled;
					}
					savedUndoIndex = ActiveUndoList().Count - 1;
				}
				else
				{
					ClearUndo();
					ClearRedo();
				}
			}
			changes |= PaintFlags.Flag4;
		}

		/// <summary>
		/// The lexer colors the line's cells from the previous state and returns the exit state;
		/// with no lexer the state passes through unchanged. Full runs then add keyword marks, word
		/// checks (only with a handler) and bracket entries.
		/// </summary>
		protected int ProcessLineContent(int previousState, IEditorSource line, int index, bool checkOnly)
		{
			parsingLine = index;
			int state = previousState;
			if (lexer != null)
			{
				short[] colors = line.GetCells();
				state = lexer.ParseLine(previousState, index, line.GetText(), ref colors);
				line.SetCells(colors);
			}
			if (!checkOnly)
			{
				if (keywordHighlight)
				{
					MarkWordHighlights(line, index);
				}
				if (spellCheck && validateText != null)
				{
					HighlightBrackets(line, index, false);
				}
				if (bracketMode != TextFlags.None)
				{
					FindBrackets(line, index);
				}
			}
			return state;
		}

		protected internal void RedoStack()
		{
			notifyLock++;
		}

		protected internal void BufferSource()
		{
			notifyLock--;
		}

		/// <summary>
		/// Must run after a change and before the caret moves, since the caret is the edit origin:
		/// it raises Changed and shifts brackets, outline spans, linked spans, events, rows, the
		/// lexer's comment positions and the saved positions by (dx,dy) from the caret. Linked
		/// spans on the edited row are cleared unless painting is suspended.
		/// </summary>
		protected internal void OnEditApplied(TokenKind kind, int dx, int dy)
		{
			if (notifyLock > 0)
			{
				return;
			}
			if (Changed != null)
			{
				Changed(this, new SyntaxChangeEventArgs(kind, dx, dy));
			}
			brackets.ShiftEvents(caret.X, caret.Y, dx, dy);
			outlineSpans.ShiftPoints(caret.X, caret.Y, dx, dy);
			linkedSpans.ClipToRegion(caret.X, caret.Y, dx, dy, (changes & PaintFlags.Flag21) != 0);
			if (paintSuspendCount == 0)
			{
				if (linkedSpans.IntersectsRow(caret.Y))
				{
					BeginEdit();
				}
			}
			if (events.UpdateRange(caret.X, caret.Y, dx, dy))
			{
				changes |= PaintFlags.Flag8;
			}
			if (rows.UpdateRange(caret.X, caret.Y, dx, dy))
			{
				changes |= PaintFlags.Flag8;
			}
			if (lexer is ISyntaxDocument && ((ISyntaxDocument)lexer).ScanOptions() != ScanFlags.None)
			{
				((ISyntaxDocument)lexer).ScanCommentStart().UpdatePositions(caret.X, caret.Y, dx, dy, kind);
			}
			for (int i = 0; i < positions.Count; i++)
			{
				Point position = (Point)positions[i];
				EdgeList.ClipPoint(caret.X, caret.Y, dx, dy, ref position, false);
				positions[i] = position;
			}
		}

		/// <summary>
		/// Handles buffer changes made outside the editor's own edit methods: both histories are
		/// dropped, attached items in the changed line range are removed, Read bits are cleared and
		/// broad repaint flags are set. The caret goes to the first changed line, or with the
		/// Labels bit only back inside the buffer when it is on or past the last line.
		/// </summary>
		protected void OnDocumentChanged(object sender, EventArgs e)
		{
			if (lineLock == 0)
			{
				FindBufferIndex(TokenKind.Update);
				try
				{
					ClearUndo();
					ClearRedo();
					int first = ((IDocumentNodes)sender).RowHeight();
					int last = ((IDocumentNodes)sender).RowSpacing();
					ApplyOptionBounds(new Rectangle(0, first, 0, last - first));
					// EndEdit first sets modified because Flag12 is set, then recomputes it from
					// the now empty undo list, so the document ends up unmodified.
					modified = false;
					MarkLinesDirty(first, last);
					SetBufferSource(ChangeFlags() | PaintFlags.Flag12 | PaintFlags.Flag1 | PaintFlags.Flag4 | PaintFlags.Flag2 | PaintFlags.Flag22);
					OnEditApplied(TokenKind.Update, 0, 0);
					MoveCaretTo(first, last);
					if ((caretStyle & DrawOptions.Labels) == 0)
					{
						SetHistoryDepth(Math.Max(Math.Min(first, buffer.Count - 1), 0));
					}
					else if (HistoryDepth().Y >= buffer.Count - 1)
					{
						SetHistoryDepth(Math.Max(buffer.Count - 1, 0));
					}
				}
				finally
				{
					EndEdit();
				}
			}
		}

		/// <summary>
		/// Removes events, rows and linked spans intersecting the deleted characters; on a line
		/// left empty from column 0 the range runs to the line end.
		/// </summary>
		protected void MarkLineRange(Point position, int length)
		{
			if (position.X == 0 && buffer.GetLineText(position.Y) == string.Empty)
			{
				length = int.MaxValue;
			}
			Rectangle rect = new Rectangle(position.X, position.Y, length, 0);
			if (((SortedItemList)events).RemoveIntersecting(rect))
			{
				changes |= PaintFlags.Flag8;
			}
			if (((SortedItemList)rows).RemoveIntersecting(rect))
			{
				changes |= PaintFlags.Flag8;
			}
			if (linkedSpans.RemoveInRectangle(rect))
			{
				changes |= PaintFlags.Flag7;
			}
		}

		/// <summary>
		/// Removes every position-bearing item inside a region about to be deleted; when the region
		/// starts at column 0 or spans lines and the line at Bottom is no longer than the Width,
		/// the width becomes int.MaxValue so items at that line's end go too.
		/// </summary>
		protected void ApplyOptionBounds(Rectangle rect)
		{
			if (rect.X == 0 || rect.Height > 0)
			{
				if (buffer.RemoveNode(rect.Bottom) <= rect.Width)
				{
					rect.Width = int.MaxValue;
				}
			}
			brackets.RemoveLanesIn(rect);
			outlineSpans.RemoveInRect(rect);
			linkedSpans.RemoveInRectangle(rect);
			if (paintSuspendCount == 0 && linkedSpans.IntersectsRectangle(rect))
			{
				BeginEdit();
			}
			if (((SortedItemList)events).RemoveIntersecting(rect))
			{
				changes |= PaintFlags.Flag8;
			}
			if (((SortedItemList)rows).RemoveIntersecting(rect))
			{
				changes |= PaintFlags.Flag8;
			}
			if (lexer is ISyntaxDocument && ((ISyntaxDocument)lexer).ScanOptions() != ScanFlags.None)
			{
				((ISyntaxDocument)lexer).ScanCommentStart().RemoveRegion(rect);
			}
		}

		/// <summary>
		/// Applies auto-indent at the caret: with the Wrap bit the caret moves right by the
		/// indent's visual width into virtual space (Grid set so ClampCaret allows it) and no
		/// characters are inserted; otherwise the indent text is inserted.
		/// </summary>
		protected internal void RowHeight()
		{
			string indent = GetAutoIndent();
			if (indent != string.Empty)
			{
				if ((tabMode & SearchOptions.Wrap) != 0)
				{
					DrawOptions oldStyle = caretStyle;
					try
					{
						caretStyle |= DrawOptions.Grid;
						MoveCaretBy(buffer.StartsWithAt(indent, indent.Length), 0);
					}
					finally
					{
						caretStyle = oldStyle;
					}
				}
				else
				{
					WriteLine(indent);
				}
			}
		}

		#endregion

		#region Text editing

		/// <summary>
		/// A line is write-protected when its style has the Write bit; a missing line counts as
		/// unprotected.
		/// </summary>
		public bool SetCaretColumn(int line)
		{
			IEditorSource source = buffer.CountAt(line);
			return source != null && (source.GetStyle() & FileFlags.Write) != 0;
		}
		bool IDocumentOptions.IsOptionFlagSet(int line)
		{
			return SetCaretColumn(line);
		}

		public void SetOptionState(int line, bool value)
		{
			IEditorSource source = buffer.CountAt(line);
			if (source != null)
			{
				if (value)
				{
					source.SetStyle(source.GetStyle() | FileFlags.Write);
					return;
				}
				source.SetStyle(source.GetStyle() & ~FileFlags.Write);
			}
		}

		/// <summary>
		/// Inserts text at the caret on one line. Returns false when read-only or the caret line is
		/// protected. When the caret is beyond the line end, padding for the gap is prepended and
		/// the caret moves to the line end, so the text appears at the caret's visual column.
		/// Example: line "ab", caret at 5, text "x" inserts 3 columns of padding then "x".
		/// </summary>
		public bool WriteLine(string text)
		{
			if (readOnly || SetCaretColumn(caret.Y))
			{
				return false;
			}
			// Truncation can leave an empty string; the insert still goes ahead.
			TruncateToMaxLength(ref text);
			lastInsertedText = text;
			FindBufferIndex(TokenKind.Insert);
			lineLock++;
			try
			{
				EnsureCaretLine();
				string line = buffer.GetLineText(caret.Y);
				int length = line.Length;
				if (caret.X > length)
				{
					text = buffer.IsInRange(caret.X - length, ((ITextBuffer)MarkSaved()).StartsWithAt(line, length)) + text;
					MoveCaretTo2(length, caret.Y);
				}
				buffer.SetNameAt(caret.Y, line.Insert(caret.X, text));
				length = text.Length;
				// The recorded length includes any padding, so undo removes the padding too.
				RecordEdit(ZoomLevel.Zoom10, length);
				if (SetCaretLine(caret.Y))
				{
					SetBufferRangeFlag(caret.Y, int.MaxValue, true);
				}
				else
				{
					SetBufferRangeFlag(caret.Y, caret.Y, true);
				}
				OnEditApplied(TokenKind.Insert, length, 0);
				// During undo replay (Flag11) with auto-record the caret is moved by the replayed
				// navigation actions instead; in other replays the move is made with recording
				// suspended.
				if (!IsAutoRecord() || (changes & PaintFlags.Flag11) == 0)
				{
					if ((changes & PaintFlags.Flag11) != 0)
					{
						BeginUndoGroup();
						try
						{
							MoveCaretBy(length, 0);
						}
						finally
						{
							EndUndoGroup();
						}
					}
					else
					{
						MoveCaretBy(length, 0);
					}
				}
			}
			finally
			{
				lineLock--;
				EndEdit();
			}
			return true;
		}
		bool IDocumentOptions.ReadLine(string text)
		{
			return WriteLine(text);
		}

		/// <summary>
		/// Splits the text into lines with a temporary buffer, then inserts them as a block.
		/// </summary>
		public bool ReadLine(string text)
		{
			if (readOnly)
			{
				return false;
			}
			IDocumentNodes nodes = new TextBuffer2((TextEditor)null);
			((ITextSource)nodes).ReadLine(text);
			return ApplyOptionSet(nodes);
		}
		bool IDocumentOptions.SetNamedOption(string text)
		{
			return ReadLine(text);
		}

		/// <summary>
		/// Deletes up to count characters after the caret on the caret line only, never joining
		/// lines. Returns false when read-only, protected, count is 0 or less, or the caret is past
		/// the last line or at or after the line end. Example: "hello" with caret at 3 and count 10
		/// deletes 2 and leaves "hel".
		/// </summary>
		public bool CaretPointAt(int count)
		{
			if (readOnly || SetCaretColumn(caret.Y) || count <= 0 || caret.Y >= buffer.Count || caret.X >= buffer.RemoveNode(caret.Y))
			{
				return false;
			}
			FindBufferIndex(TokenKind.Delete);
			lineLock++;
			try
			{
				string line = buffer.GetLineText(caret.Y);
				count = Math.Min(count, line.Length - caret.X);
				// The removed substring is recorded so undo can insert it again.
				RecordEdit(ZoomLevel.Zoom20, line.Substring(caret.X, count));
				line = line.Remove(caret.X, count);
				buffer.SetNameAt(caret.Y, line);
				MarkLineRange(caret, count);
				if (SetCaretLine(caret.Y))
				{
					SetBufferRangeFlag(caret.Y, int.MaxValue, true);
				}
				else
				{
					SetBufferRangeFlag(caret.Y, caret.Y, true);
				}
				OnEditApplied(TokenKind.Delete, -count, 0);
			}
			finally
			{
				lineLock--;
				EndEdit();
			}
			return true;
		}
		bool IDocumentOptions.HasOptionFlag(int count)
		{
			return CaretPointAt(count);
		}

		/// <summary>
		/// Moves the caret left by at most caret.X and deletes forward from there in one Delete
		/// batch, so it never crosses the line start. Example: caret at 2, count 5 deletes the 2
		/// characters before it.
		/// </summary>
		public bool DeleteBackward(int count)
		{
			if (readOnly)
			{
				return false;
			}
			FindBufferIndex(TokenKind.Delete);
			try
			{
				count = Math.Min(count, caret.X);
				MoveCaretBy(-count, 0);
				return CaretPointAt(count);
			}
			finally
			{
				EndEdit();
			}
		}
		bool IDocumentOptions.SetOptionFlag(int count)
		{
			return DeleteBackward(count);
		}

		/// <summary>
		/// Splits the text with EditorBuffer.SetText and inserts the resulting lines as a block.
		/// </summary>
		public bool SetNamedOption(string text)
		{
			return ApplyOptionList(EditorBuffer.SetText(text));
		}
		bool IDocumentOptions.IsNamedOptionEnabled(string text)
		{
			return SetNamedOption(text);
		}

		public bool ApplyOptionList(string[] lines)
		{
			return InsertLinesWithSelect(lines, false);
		}

		/// <summary>
		/// Inserts lines at the caret: the first joins the text left of the caret, middle lines
		/// become new lines and the last gets the original line's tail. Single-line mode keeps only
		/// the first element. When select is true the inserted area is stored in insertedRect.
		/// </summary>
		public bool InsertLinesWithSelect(string[] lines, bool select)
		{
			if (readOnly || SetCaretColumn(caret.Y) || lines.Length == 0)
			{
				return false;
			}
			if (singleLine)
			{
				lines = new string[] { lines[0] };
			}
			TruncateToMaxLength(ref lines);
			FindBufferIndex(TokenKind.InsertBlock);
			lineLock++;
			try
			{
				Point start = HistoryDepth();
				EnsureCaretLine();
				string line = buffer.GetLineText(caret.Y);
				int length = line.Length;
				string tail = string.Empty;
				if (caret.X > length)
				{
					lines[0] = buffer.IsInRange(caret.X - length, ((ITextBuffer)MarkSaved()).StartsWithAt(line, length)) + lines[0];
					MoveCaretTo2(length, caret.Y);
				}
				length = 0;
				// Counts each line break as 2 characters, the same unit MoveByColumns uses, so
				// undo's DeleteToColumn removes exactly this text. Example: ["ab","cde"] gives 2 +
				// 2 + 3 = 7, recorded with 1 line break.
				foreach (string text in lines)
				{
					length += text.Length + 2;
				}
				length -= 2;
				RecordEdit(ZoomLevel.Zoom50, new Point(length, lines.Length - 1));
				for (int i = 0; i < lines.Length; i++)
				{
					if (i == 0)
					{
						string first = buffer.GetLineText(caret.Y);
						length = first.Length;
						if (caret.X < length)
						{
							tail = first.Substring(caret.X, length - caret.X);
							first = first.Substring(0, caret.X) + lines[0];
						}
						else
						{
							first += lines[0];
						}
						if (i == lines.Length - 1)
						{
							first += tail;
						}
						buffer.SetNameAt(caret.Y, first);
					}
					else if (i == lines.Length - 1)
					{
						buffer.SetName(caret.Y + i, lines[i] + tail);
					}
					else
					{
						buffer.SetName(caret.Y + i, lines[i]);
					}
				}
				// The line count changes, so the changed range runs to the end.
				SetBufferRangeFlag(caret.Y, int.MaxValue, true);
				// On a multi-line insert dx is relative to the caret X, which leaves the caret at
				// the end of the last inserted line. Example: caret (4,0) and ["ab","cde"] give dx
				// 3 - 4 = -1, ending at (3,1).
				int dy = lines.Length - 1;
				int dx = lines[lines.Length - 1].Length;
				if (dy > 0)
				{
					dx -= HistoryDepth().X;
				}
				OnEditApplied(TokenKind.InsertBlock, dx, dy);
				if (!IsAutoRecord() || (changes & PaintFlags.Flag11) == 0)
				{
					MoveCaretBy(dx, dy);
				}
				if (select)
				{
					changes |= PaintFlags.Flag17;
					insertedRect = new Rectangle(start, new Size(caret.X - start.X, caret.Y - start.Y));
				}
			}
			finally
			{
				lineLock--;
				EndEdit();
			}
			return true;
		}

		/// <summary>
		/// Inserts every line of the given nodes as a block.
		/// </summary>
		public bool ApplyOptionSet(IDocumentNodes nodes)
		{
			return !readOnly && ApplyOptionList(nodes.NameList());
		}

		/// <summary>
		/// Deletes count characters forward measured by MoveByColumns, so each line break counts as
		/// 2.
		/// </summary>
		public bool DeleteToColumn(int count)
		{
			Point end = MoveByColumns(caret, count);
			return DeleteRange(new Rectangle(caret.X, caret.Y, end.X - caret.X, end.Y - caret.Y));
		}

		/// <summary>
		/// Deletes from (Left,Top) to (Right,Bottom), Bottom inclusive and Right being the end
		/// column on the last line; Bottom is clamped to buffer.Count. Returns false if read-only
		/// or any covered line is protected. Example: "abcdef","ghij","klmno" with (2,0) to (3,2)
		/// leaves "abno" and records ["cdef","ghij","klm"].
		/// </summary>
		public bool DeleteRange(Rectangle rect)
		{
			if (readOnly)
			{
				return false;
			}
			rect.Height = Math.Min(rect.Bottom, buffer.Count) - rect.Top;
			if (rect.Height < 0)
			{
				return false;
			}
			for (int i = rect.Top; i <= rect.Bottom; i++)
			{
				if (SetCaretColumn(i))
				{
					return false;
				}
			}
			FindBufferIndex(TokenKind.DeleteBlock);
			lineLock++;
			try
			{
				ApplyOptionBounds(rect);
				if (Changed != null)
				{
					Changed(this, new RegionEventArgs(rect));
				}
				MoveCaretTo2(rect.Left, rect.Top);
				string line = buffer.GetLineText(rect.Top);
				int length = line.Length;
				int spaces = rect.Left - length;
				// A one-line range starting past the line end deletes no text and returns false.
				if (rect.Top == rect.Bottom && spaces > 0)
				{
					return false;
				}
				int last = rect.Bottom;
				if (last == buffer.Count)
				{
					last--;
				}
				string[] removed = new string[last - rect.Top + 1];
				// The array is recorded before it is filled; since arrays are references, the
				// recorded action holds the removed text once the loop below has written it.
				RecordEdit(ZoomLevel.Zoom60, removed);
				// Middle lines are removed from the bottom up so the indexes still to be read do
				// not move.
				for (int i = rect.Bottom - 1; i > rect.Top; i--)
				{
					removed[i - rect.Top] = buffer.GetLineText(i);
					buffer.LastIndexOfChar(i);
				}
				if (rect.Left < length)
				{
					if (rect.Top == rect.Bottom)
					{
						length = Math.Min(rect.Right, length) - rect.Left;
					}
					else
					{
						length = line.Length - rect.Left;
					}
					if (removed.Length > 0)
					{
						removed[0] = line.Substring(rect.Left, length);
					}
					if (rect.Top < buffer.Count)
					{
						buffer.SetNameAt(rect.Top, line.Remove(rect.Left, length));
					}
				}
				else if (removed.Length > 0)
				{
					removed[0] = string.Empty;
				}
				// After the middle lines are gone the old Bottom line sits at Top + 1; its text
				// from Right onward is appended to the Top line, padded with spaces when Left was
				// past that line's end, and the line is removed.
				if (rect.Top != rect.Bottom)
				{
					line = buffer.GetLineText(rect.Top + 1);
					length = Math.Min(line.Length, rect.Right);
					if (rect.Bottom - rect.Top < removed.Length)
					{
						removed[rect.Bottom - rect.Top] = line.Substring(0, length);
					}
					if (rect.Top < buffer.Count)
					{
						buffer.SetNameAt(rect.Top, string.Concat(buffer.GetLineText(rect.Top), spaces > 0 ? new string(' ', spaces) : string.Empty, line.Remove(0, length)));
						if (rect.Top + 1 < buffer.Count)
						{
							buffer.LastIndexOfChar(rect.Top + 1);
						}
					}
				}
				OnEditApplied(TokenKind.DeleteBlock, -(rect.Right - rect.Left), -(rect.Bottom - rect.Top));
				SetBufferRangeFlag(rect.Top, int.MaxValue, true);
			}
			finally
			{
				lineLock--;
				EndEdit();
			}
			return true;
		}
		bool IDocumentOptions.ApplyOptionBounds(Rectangle rect)
		{
			return DeleteRange(rect);
		}

		/// <summary>
		/// Splits the caret line at the caret, moving the text to the right onto a new line below;
		/// the caret itself does not move. Refused when read-only, protected, single-line, or
		/// maxLength leaves no room for a separator. Past the last line it is allowed only with the
		/// Rulers bit, which creates the missing lines.
		/// </summary>
		public bool RowSpacing()
		{
			if (readOnly || SetCaretColumn(caret.Y))
			{
				return false;
			}
			if (maxLength > 0)
			{
				string separator = ((IFileCollection)MarkSaved()).get_FileName();
				TruncateToMaxLength(ref separator);
				if (separator == string.Empty)
				{
					return false;
				}
			}
			if (caret.Y == 0 && buffer.Count == 0)
			{
				buffer.HasName(string.Empty);
			}
			if (singleLine)
			{
				return false;
			}
			if (caret.Y >= buffer.Count)
			{
				if ((caretStyle & DrawOptions.Rulers) != 0)
				{
					EnsureCaretLine();
				}
				else
				{
					return false;
				}
			}
			FindBufferIndex(TokenKind.BreakLine);
			lineLock++;
			try
			{
				string line = buffer.GetLineText(caret.Y);
				int length = line.Length;
				if (caret.X < length)
				{
					buffer.SetName(caret.Y + 1, line.Substring(caret.X, length - caret.X));
					buffer.SetNameAt(caret.Y, line.Substring(0, caret.X));
				}
				else
				{
					buffer.SetName(caret.Y + 1, string.Empty);
				}
				RecordEdit(ZoomLevel.Zoom30, null);
				SetBufferRangeFlag(caret.Y, int.MaxValue, true);
				// Items right of the caret move to the start of the next line.
				OnEditApplied(TokenKind.BreakLine, -caret.X, 1);
				// Outside undo replay the trailing whitespace of the left part is trimmed.
				if ((changes & PaintFlags.Flag11) == 0)
				{
					TrimTrailingWhitespace(true, true);
				}
			}
			finally
			{
				lineLock--;
				EndEdit();
			}
			return true;
		}
		bool IDocumentOptions.IsReadOnly()
		{
			return RowSpacing();
		}

		/// <summary>
		/// Joins the next line onto the caret line when caret.X + 1 reaches the line length.
		/// Refused when read-only, on the last line or when either line is protected. When the
		/// caret is past the line end and the next line is not empty, spaces fill the gap. Example:
		/// "ab" with caret at 4 and next line "cd" gives "ab  cd".
		/// </summary>
		public bool get_TokenCount()
		{
			if (readOnly || caret.Y >= buffer.Count - 1 || buffer.Count <= 1 || SetCaretColumn(caret.Y) || SetCaretColumn(caret.Y + 1))
			{
				return false;
			}
			string line = buffer.GetLineText(caret.Y);
			// In undo replay, whitespace after the caret that starts within one column of it is
			// dropped before joining.
			if ((changes & PaintFlags.Flag11) != 0 && caret.X + 1 < line.Length && caret.X + 1 >= line.TrimEnd().Length)
			{
				line = line.Substring(0, caret.X);
			}
			int length = line.Length;
			if (caret.X + 1 >= length)
			{
				FindBufferIndex(TokenKind.UnbreakLine);
				lineLock++;
				try
				{
					length = caret.X - length;
					if (length >= 0 && buffer.GetLineText(caret.Y + 1) != string.Empty)
					{
						buffer.SetNameAt(caret.Y, string.Concat(line, new string(' ', length), buffer.GetLineText(caret.Y + 1)));
					}
					else
					{
						buffer.SetNameAt(caret.Y, string.Concat(line, buffer.GetLineText(caret.Y + 1)));
					}
					buffer.LastIndexOfChar(caret.Y + 1);
					RecordEdit(ZoomLevel.Zoom40, null);
					SetBufferRangeFlag(caret.Y, int.MaxValue, true);
					OnEditApplied(TokenKind.UnbreakLine, caret.X, -1);
				}
				finally
				{
					lineLock--;
					EndEdit();
				}
				return true;
			}
			return false;
		}
		bool IDocumentOptions.IsDirty()
		{
			return get_TokenCount();
		}

		/// <summary>
		/// Splits at the caret, moves the caret to column 0 of the next line and applies
		/// auto-indent there.
		/// </summary>
		public bool EndUpdate()
		{
			if (singleLine)
			{
				return false;
			}
			FindBufferIndex(TokenKind.BreakLine);
			try
			{
				bool result = RowSpacing();
				MoveCaretTo2(0, HistoryDepth().Y + 1);
				RowHeight();
				return result;
			}
			finally
			{
				EndEdit();
			}
		}
		bool IDocumentOptions.IsSaved()
		{
			return EndUpdate();
		}

		/// <summary>
		/// Splits at column 0, which pushes the whole line down and leaves the caret on a new empty
		/// line, then inserts the auto-indent.
		/// </summary>
		public bool RaiseChanged()
		{
			if (singleLine)
			{
				return false;
			}
			FindBufferIndex(TokenKind.BreakLine);
			try
			{
				IsOptionFlagSet(0);
				bool result = RowSpacing();
				string indent = GetAutoIndent();
				if (indent != string.Empty)
				{
					WriteLine(indent);
				}
				return result;
			}
			finally
			{
				EndEdit();
			}
		}
		bool IDocumentOptions.IsLocked()
		{
			return RaiseChanged();
		}

		/// <summary>
		/// Moves to the line end, splits, moves to the new line below and inserts the auto-indent.
		/// </summary>
		public bool UpdateDepth()
		{
			if (singleLine)
			{
				return false;
			}
			FindBufferIndex(TokenKind.BreakLine);
			try
			{
				IsOptionFlagSet(MarkSaved().NameAt(HistoryDepth().Y).Length);
				bool result = RowSpacing();
				MoveCaretTo2(0, HistoryDepth().Y + 1);
				string indent = GetAutoIndent();
				if (indent != string.Empty)
				{
					WriteLine(indent);
				}
				return result;
			}
			finally
			{
				EndEdit();
			}
		}
		bool IDocumentOptions.IsVisible()
		{
			return UpdateDepth();
		}

		#endregion

		#region Modes

		/// <summary>
		/// Virtual reset methods that restore each mode to its default value.
		/// </summary>
		public virtual void ResetTabMode()
		{
			TabMode = EditorDefaults.MarkerStyleFlagsValue;
		}
		void IEditorModes.ResetTabMode()
		{
			ResetTabMode();
		}

		/// <summary>
		/// Sets the limit to 0, which disables truncation.
		/// </summary>
		public virtual void ClearMaxLength()
		{
			MaxLength(0);
		}
		void IEditorModes.ClearMaxLength()
		{
			ClearMaxLength();
		}

		public virtual void ClearModified()
		{
			Modified = false;
		}

		public virtual void ClearOverwrite()
		{
			OverwriteMode = false;
		}
		void IEditorModes.ClearOverwrite()
		{
			ClearOverwrite();
		}

		public virtual void ClearReadOnly()
		{
			ReadOnly = false;
		}
		void IEditorModes.ClearReadOnly()
		{
			ClearReadOnly();
		}

		public void ClearSingleLine()
		{
			SingleLine = false;
		}
		void IEditorModes.ClearSingleLine()
		{
			ClearSingleLine();
		}

		/// <summary>
		/// Changes run in an Update batch so EndEdit processes them like any other edit.
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				return readOnly;
			}
			set
			{
				if (readOnly != value)
				{
					FindBufferIndex(TokenKind.Update);
					try
					{
						readOnly = value;
					}
					finally
					{
						EndEdit();
					}
				}
			}
		}
		bool IEditorModes.ReadOnly
		{
			get { return ReadOnly; }
			set { ReadOnly = value; }
		}

		public bool OverwriteMode
		{
			get
			{
				return overwrite;
			}
			set
			{
				if (overwrite != value)
				{
					FindBufferIndex(TokenKind.Update);
					try
					{
						// Flag3 makes the batch end raise Changed.
						SetBufferSource(ChangeFlags() | PaintFlags.Flag3);
						overwrite = value;
					}
					finally
					{
						EndEdit();
					}
				}
			}
		}
		bool IEditorModes.OverwriteMode
		{
			get { return OverwriteMode; }
			set { OverwriteMode = value; }
		}

		public bool Modified
		{
			get
			{
				return modified;
			}
			set
			{
				if (modified != value)
				{
					FindBufferIndex(TokenKind.Update);
					try
					{
						modified = value;
						// Marking the document unmodified sets the save point or clears the
						// histories.
						UndoStack();
					}
					finally
					{
						EndEdit();
					}
				}
			}
		}
		bool IEditorModes.Modified
		{
			get { return Modified; }
			set { Modified = value; }
		}

		public bool SingleLine
		{
			get
			{
				return singleLine;
			}
			set
			{
				if (singleLine != value)
				{
					singleLine = value;
					if (value && buffer.Count > 1)
					{
						DeleteRange(new Rectangle(0, 1, 0, buffer.Count - 1));
						SetHistoryDepth(0);
					}
				}
			}
		}
		bool IEditorModes.SingleLine
		{
			get { return SingleLine; }
			set { SingleLine = value; }
		}

		public SearchOptions TabMode
		{
			get
			{
				return tabMode;
			}
			set
			{
				tabMode = value;
			}
		}
		SearchOptions IEditorModes.TabMode
		{
			get { return TabMode; }
		}

		public int MaxLength2()
		{
			return maxLength;
		}
		int IEditorModes.MaxLength2()
		{
			return MaxLength2();
		}

		/// <summary>
		/// Limits later inserts only; existing text is not shortened.
		/// </summary>
		public void MaxLength(int value)
		{
			maxLength = value;
		}
		void IEditorModes.MaxLength(int value)
		{
			MaxLength(value);
		}

		#endregion

		#region Notifications

		/// <summary>
		/// Buffer notifications go to OnDocumentChanged and lexer notifications reset highlighting;
		/// both arrive through the same listener method.
		/// </summary>
		public void HandleDocumentEvent(object sender, EventArgs e)
		{
			if (sender is IDocumentNodes)
			{
				OnDocumentChanged(sender, e);
				return;
			}
			if (sender is IParseContext)
			{
				ResetHighlighting();
			}
		}
		void IParseListener.OnEvent(object sender, EventArgs e)
		{
			HandleDocumentEvent(sender, e);
		}

		/// <summary>
		/// Opens a batch, or nests in the current one, and returns the new depth; every caller
		/// pairs it with EndEdit in a finally block. Only the outermost call resets the per-batch
		/// state. Text edits (not Update or Navigate) also clear the bracket match, strip outline
		/// marks on the caret line and stop the parse timer after noting whether it ran.
		/// </summary>
		public int FindBufferIndex(TokenKind kind)
		{
			if (updateCount == 0)
			{
				if (kind != TokenKind.Update && kind != TokenKind.Navigate)
				{
					if (bracketMode != TextFlags.None)
					{
						ClearBracketMatch();
					}
					InvalidateLineRanges(outlineSpans, caret.Y);
					parseTimerWasEnabled = parseTimer != null && parseTimer.Enabled;
					StopParseTimer();
				}
				if (kind != TokenKind.Update)
				{
					ClearHighlights();
				}
				lastInsertedText = string.Empty;
				changes = PaintFlags.None;
				firstChangedLine = -1;
				lastChangedLine = -1;
				oldCaret = caret;
				insertedRect = Rectangle.Empty;
				updateKind = kind;
				editFlags = ToolFlags.Visible;
				oldLineCount = buffer.Count;
			}
			updateCount++;
			return updateCount;
		}

		public int BeginEditDefault()
		{
			return FindBufferIndex(TokenKind.Update);
		}
		int IParseEvents.get_TokenCount()
		{
			return BeginEditDefault();
		}

		/// <summary>
		/// Closes a batch; at depth 0 it works out what the batch did. A caret move adds Flag1, a
		/// text change marks the document modified and pulls parsedLine back, and a new edit
		/// outside undo replay clears the redo list. It then recomputes modified against the save
		/// point, schedules reparsing and raises Changed, and rematches brackets or rechecks a
		/// skipped word as needed.
		/// </summary>
		public int EndEdit()
		{
			updateCount--;
			if (updateCount == 0)
			{
				if (caret != oldCaret)
				{
					changes |= PaintFlags.Flag1;
				}
				if ((changes & PaintFlags.Flag12) != 0)
				{
					if (!modified)
					{
						changes |= PaintFlags.Flag4;
					}
					modified = true;
					// Highlighting is valid only up to parsedLine; pulling it back to the first
					// edited line makes HasOptionFlag reparse from there. A firstChangedLine of -1
					// means no line was marked in this batch.
					if (firstChangedLine >= 0)
					{
						parsedLine = Math.Min(parsedLine, firstChangedLine);
					}
				}
				if ((changes & PaintFlags.Flag12) != 0 || (changes & PaintFlags.Flag4) != 0)
				{
					ClearLineFlagCache();
				}
				if (buffer.Count != oldLineCount)
				{
					changes |= PaintFlags.Flag2;
				}
				// Flag11 marks undo or redo replay, during which the redo list must survive.
				if ((changes & PaintFlags.Flag11) == 0)
				{
					if ((changes & PaintFlags.Flag12) != 0 || (changes & PaintFlags.Flag1) != 0 && IsAutoRecord())
					{
						ClearRedo();
					}
				}
				if (changes != PaintFlags.None)
				{
					bool wasModified = modified;
					if (UsesRedoList())
					{
						// The save point is at savedUndoIndex. With more undo actions than that,
						// only actions after it matter; otherwise the actions undone past it sit
						// on the redo list. Example: saved with 5 actions (index 4), then two
						// undone: the undo list has 3, so both redo entries, from 2 + 3 - 5 = 0,
						// are checked and any text edit among them makes the document modified.
						if (undoList.Count > savedUndoIndex)
						{
							modified = HasTextChanges(undoList, savedUndoIndex + 1, true);
						}
						else
						{
							modified = HasTextChanges(redoList, redoList.Count + undoList.Count - (savedUndoIndex + 1), false);
						}
					}
					else
					{
						modified = HasTextChanges(undoList, 0, true);
					}
					if (wasModified != modified)
					{
						changes |= PaintFlags.Flag4;
					}
					// A parse timer stopped at batch start counts as a text change so that it gets
					// restarted.
					bool textChanged = parseTimerWasEnabled || (changes & PaintFlags.Flag12) != 0 || (changes & PaintFlags.Flag5) != 0 || (changes & PaintFlags.Flag22) != 0;
					bool lineChanged = caret.Y != oldCaret.Y || (changes & PaintFlags.Flag2) != 0;
					if (textChanged || lineChanged)
					{
						// Raising the depth makes batches opened by an immediate reparse nest here
						// instead of running end-of-batch processing again.
						updateCount++;
						try
						{
							ScheduleParse(textChanged, lineChanged);
						}
						finally
						{
							updateCount--;
						}
					}
					parseTimerWasEnabled = false;
					RaiseChanged2();
				}
				// Brackets are rematched here only on pure caret moves; edits clear the match in
				// FindBufferIndex and rematch after lines are processed.
				if (bracketMode != TextFlags.None && (changes & PaintFlags.Flag1) != 0 && (changes & PaintFlags.Flag12) == 0)
				{
					TryMatchAtCaret();
				}
				// When the caret leaves the line whose word was skipped while being typed, that
				// line is checked again and redrawn.
				if (spellCheck && (changes & PaintFlags.Flag1) != 0 && spellCaret.Y >= 0 && spellCaret.X >= 0 && spellCaret.Y == oldCaret.Y && oldCaret.Y != caret.Y)
				{
					IEditorSource line = buffer.CountAt(oldCaret.Y);
					if (line != null)
					{
						HighlightBrackets(line, oldCaret.Y, true);
					}
				}
			}
			return updateCount;
		}
		int IParseEvents.EndUpdate()
		{
			return EndEdit();
		}

		/// <summary>
		/// Delegates over the same target and method compare equal, so RemoveChanged can remove
		/// with a newly built delegate.
		/// </summary>
		public void AddChanged(IParseListener listener)
		{
			Changed += new EventHandler(listener.OnEvent);
		}

		public void RemoveChanged(IParseListener listener)
		{
			Changed -= new EventHandler(listener.OnEvent);
		}

		public void RaiseChanged2()
		{
			if (Changed != null)
			{
				Changed(this, EventArgs.Empty);
			}
		}
		void IParseEvents.RaiseChanged()
		{
			RaiseChanged2();
		}

		/// <summary>
		/// Records lines as changed without flagging a text change.
		/// </summary>
		public void MarkLinesDirty(int first, int last)
		{
			SetBufferRangeFlag(first, last, false);
		}
		void IBufferView.SetBufferRange(int first, int last)
		{
			MarkLinesDirty(first, last);
		}

		/// <summary>
		/// Widens the batch's changed line range; a first value of -1 means no line was recorded
		/// yet. A textChanged call adds Flag12 and Flag13. Callers pass int.MaxValue as last to
		/// reach the end of the buffer.
		/// </summary>
		public void SetBufferRangeFlag(int first, int last, bool textChanged)
		{
			if (firstChangedLine == -1)
			{
				firstChangedLine = first;
			}
			else
			{
				firstChangedLine = Math.Min(firstChangedLine, first);
			}
			lastChangedLine = Math.Max(lastChangedLine, last);
			if (textChanged)
			{
				changes |= PaintFlags.Flag12 | PaintFlags.Flag13;
			}
		}

		/// <summary>
		/// Caret position at the start of the outermost batch.
		/// </summary>
		protected internal Point SelectionAnchor()
		{
			return oldCaret;
		}

		protected internal int PaintSuspendCount
		{
			get
			{
				return paintSuspendCount;
			}
			set
			{
				paintSuspendCount = value;
			}
		}

		/// <summary>
		/// Leaving a linked span that is the first of its group copies its text into the other
		/// spans of the group before the new span becomes active; the spans' lines are then
		/// repainted.
		/// </summary>
		protected internal MarkedSpan ActiveRange
		{
			get
			{
				return activeSpan;
			}
			set
			{
				if (activeSpan != value)
				{
					if (activeSpan != null)
					{
						int index = linkedSpans.IndexOf(activeSpan);
						if (index >= 0 && CanUndo().IsFirstOccurrence(index))
						{
							SyncLinkedSpans(activeSpan);
						}
					}
					activeSpan = value;
					InvalidateActiveSpan();
				}
			}
		}

		protected internal Rectangle DirtyRegion()
		{
			return insertedRect;
		}

		public int BatchDepth()
		{
			return updateCount;
		}
		int IParseEvents.UpdateDepth()
		{
			return BatchDepth();
		}

		public PaintFlags ChangeFlags()
		{
			return changes;
		}
		PaintFlags IBufferView.BufferSource()
		{
			return ChangeFlags();
		}

		/// <summary>
		/// Replaces the flags outright, so callers OR their bits with ChangeFlags().
		/// </summary>
		public void SetBufferSource(PaintFlags value)
		{
			changes = value;
		}

		public int SelectionStartLine()
		{
			return firstChangedLine;
		}
		int IRowMetrics.RowHeight()
		{
			return SelectionStartLine();
		}

		public int SelectionEndLine()
		{
			return lastChangedLine;
		}
		int IRowMetrics.RowSpacing()
		{
			return SelectionEndLine();
		}

		#endregion

		#region Undo and Redo

		/// <summary>
		/// When the list is at or over the limit, drops the oldest undoShrink plus the excess.
		/// Example: limit 100 with 100 actions removes 16, leaving 84. The save point moves down by
		/// the same count; if it falls off, it becomes -1 and modified is recomputed from what
		/// remains.
		/// </summary>
		private void ShrinkUndo()
		{
			if (undoLimit != 0 && undoList.Count >= undoLimit)
			{
				int count = Math.Min(undoShrink + (undoList.Count - undoLimit), undoList.Count);
				for (int i = 0; i < count; i++)
				{
					undoList.RemoveAt(0);
				}
				savedUndoIndex -= count;
				if (savedUndoIndex < 0)
				{
					savedUndoIndex = -1;
					modified = HasTextChanges(undoList, 0, true);
				}
			}
		}

		/// <summary>
		/// Trailing navigation markers without data are replayed, which records them again on the
		/// opposite list, and removed; returns true when nothing else was left.
		/// </summary>
		private bool DiscardTrailingMoves(ArrayList list)
		{
			if (list.Count != 0)
			{
				PendingDrag action = (PendingDrag)list[list.Count - 1];
				if (action.Model == ZoomLevel.Zoom70 && action.Data == null)
				{
					FindBufferIndex(TokenKind.Navigate);
					try
					{
						while (list.Count > 0)
						{
							action = (PendingDrag)list[list.Count - 1];
							if (action.Model != ZoomLevel.Zoom70 || action.Data != null)
							{
								break;
							}
							ApplyEdit(action);
							list.RemoveAt(list.Count - 1);
						}
					}
					finally
					{
						EndEdit();
					}
				}
			}
			return list.Count == 0;
		}

		protected ArrayList ActiveUndoList()
		{
			if (redoing)
			{
				return redoList;
			}
			return undoList;
		}

		/// <summary>
		/// Under auto-record any entry counts; otherwise a list holding only navigation actions
		/// counts as empty.
		/// </summary>
		protected internal bool IsUndoEmpty(ArrayList list)
		{
			if (IsAutoRecord())
			{
				return list.Count == 0;
			}
			for (int i = list.Count - 1; i >= 0; i--)
			{
				PendingDrag action = (PendingDrag)list[i];
				if (action.Model != ZoomLevel.Zoom70)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Stamps the action with the caret position at the change, the batch kind, the compound
		/// depth and the pending flags, and appends it to the active list. Only the undo list is
		/// trimmed, and not during replay; clearing editFlags leaves Visible on the first action of
		/// a batch only.
		/// </summary>
		protected internal void RecordEdit(ZoomLevel model, object data)
		{
			if (IsUndoEnabled() && undoSuspendCount == 0)
			{
				PendingDrag action = new PendingDrag(model, data);
				action.Location = caret;
				action.Mode = updateKind;
				action.Index = groupDepth;
				action.Info = editFlags;
				ActiveUndoList().Add(action);
				if (!redoing && undoLimit != 0 && undoList.Count >= undoLimit)
				{
					ShrinkUndo();
				}
				editFlags = ToolFlags.None;
			}
		}

		/// <summary>
		/// Replays the inverse of a recorded action. Without auto-record the caret first returns to
		/// the recorded location for text edits and Zoom80. Each case calls the editing method that
		/// undoes the recorded one: WriteLine's inserts are deleted, CaretPointAt's deletions
		/// reinserted, block inserts deleted, block deletes reinserted, splits joined and joins
		/// split. Each replayed edit records its own action onto the opposite list.
		/// </summary>
		public void ApplyEdit(PendingDrag action)
		{
			if (!IsAutoRecord())
			{
				// Relies on enum order: every model up to Zoom60 is a text edit.
				if (action.Model <= ZoomLevel.Zoom60 || action.Model == ZoomLevel.Zoom80)
				{
					caret = action.Location;
				}
			}
			// Carries the action's Enabled bit onto the action the replay records, so the saved
			// mark survives undo and redo.
			editFlags = (action.Info & ToolFlags.Enabled) != 0 ? editFlags | ToolFlags.Enabled : editFlags & ~ToolFlags.Enabled;
			switch (action.Model)
			{
				case ZoomLevel.Zoom10:
					CaretPointAt((int)action.Data);
					return;
				case ZoomLevel.Zoom20:
					WriteLine((string)action.Data);
					return;
				case ZoomLevel.Zoom50:
					DeleteToColumn(((Point)action.Data).X);
					return;
				case ZoomLevel.Zoom60:
					// Block deletes replayed within a Delete or DeleteBlock batch reselect the
					// restored text.
					InsertLinesWithSelect((string[])action.Data, updateKind == TokenKind.Delete || updateKind == TokenKind.DeleteBlock);
					return;
				case ZoomLevel.Zoom30:
					get_TokenCount();
					return;
				case ZoomLevel.Zoom40:
					RowSpacing();
					return;
				case ZoomLevel.Zoom70:
					if (action.Data != null)
					{
						MoveCaretBy(-((Point)action.Data).X, -((Point)action.Data).Y);
						return;
					}
					RecordEdit(ZoomLevel.Zoom70, null);
					return;
				case ZoomLevel.Zoom80:
					RecordEdit(ZoomLevel.Zoom80, action.Data);
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// Replays actions from the end of the active list, which is redoList when called from
		/// Redo. Flipping redoing makes the replay record onto the other list, and Flag11 marks the
		/// batch as replay. The loop stops at an action of another kind at depth 0, at a group-end
		/// marker unless the run began at one, or after a batch's first action when grouping is off
		/// or a line split or join ends a step under the Renamed policy. Example: three separate
		/// WriteLine batches undo one at a time without the Deleted policy and all together with
		/// it.
		/// </summary>
		public void Undo()
		{
			ArrayList list = ActiveUndoList();
			if (IsUndoEnabled() && list.Count > 0 && !readOnly)
			{
				redoing = !redoing;
				try
				{
					if (DiscardTrailingMoves(list))
					{
						return;
					}
					PendingDrag action = (PendingDrag)list[list.Count - 1];
					TokenKind kind = action.Mode;
					bool groupEnd = action.Model == ZoomLevel.Zoom90;
					FindBufferIndex(kind);
					try
					{
						changes |= PaintFlags.Flag11;
						while (list.Count > 0)
						{
							action = (PendingDrag)list[list.Count - 1];
							int depth = action.Index;
							if (kind != action.Mode && depth == 0)
							{
								break;
							}
							bool first = (action.Info & ToolFlags.Visible) != 0;
							ZoomLevel model = action.Model;
							if (model == ZoomLevel.Zoom90 && !groupEnd)
							{
								break;
							}
							ApplyEdit(action);
							list.RemoveAt(list.Count - 1);
							if (first && (!IsUndoGrouping() && depth <= 0 || (undoPolicy & VelneNo.Editor.ChangeFlags.Renamed) != 0 && (kind == TokenKind.BreakLine || kind == TokenKind.UnbreakLine)))
							{
								break;
							}
						}
					}
					finally
					{
						EndEdit();
					}
				}
				finally
				{
					redoing = !redoing;
				}
			}
		}
		void IEditSession.BeginEdit()
		{
			Undo();
		}

		/// <summary>
		/// Flips redoing so Undo reads the redo list; Undo's own flip then records the replay onto
		/// the undo list.
		/// </summary>
		public void Redo()
		{
			redoing = !redoing;
			try
			{
				Undo();
			}
			finally
			{
				redoing = !redoing;
			}
		}
		void IEditSession.CommitEdit()
		{
			Redo();
		}

		public bool CanUndo2()
		{
			return IsUndoEnabled() && !IsUndoEmpty(undoList);
		}
		bool IEditSession.CanUndo()
		{
			return CanUndo2();
		}

		public bool CanRedo2()
		{
			return IsUndoEnabled() && !IsUndoEmpty(redoList);
		}
		bool IEditSession.CanRedo()
		{
			return CanRedo2();
		}

		/// <summary>
		/// The save point is left untouched here.
		/// </summary>
		public void ClearUndo()
		{
			undoList.Clear();
		}
		void IEditSession.ClearHistory()
		{
			ClearUndo();
		}

		/// <summary>
		/// A save point that now lies beyond the undo list is reachable only through redo, so it is
		/// forgotten.
		/// </summary>
		public void ClearRedo()
		{
			redoList.Clear();
			if (savedUndoIndex >= undoList.Count)
			{
				savedUndoIndex = -1;
			}
		}
		void IEditSession.MarkSaved()
		{
			ClearRedo();
		}

		/// <summary>
		/// Suspends recording while the counter is above zero.
		/// </summary>
		public int BeginUndoGroup()
		{
			undoSuspendCount++;
			return undoSuspendCount;
		}
		int IEditSession.LineCount()
		{
			return BeginUndoGroup();
		}

		public int EndUndoGroup()
		{
			undoSuspendCount--;
			return undoSuspendCount;
		}
		int IEditSession.CharCount()
		{
			return EndUndoGroup();
		}

		/// <summary>
		/// Actions recorded inside carry a depth above zero; when the outermost compound ends, a
		/// group-end marker is recorded, and an undo run starting at that marker continues through
		/// those actions.
		/// </summary>
		public int BeginCompound()
		{
			groupDepth++;
			return groupDepth;
		}
		int IEditSession.CursorLine()
		{
			return BeginCompound();
		}

		public int EndCompound()
		{
			groupDepth--;
			if (groupDepth == 0)
			{
				RecordEdit(ZoomLevel.Zoom90, null);
			}
			return groupDepth;
		}
		int IEditSession.CursorColumn()
		{
			return EndCompound();
		}

		public virtual void ClearUndoLimit()
		{
			UndoLimit = 0;
		}
		void IEditSession.SelectWord()
		{
			ClearUndoLimit();
		}

		public virtual void ResetUndoPolicy()
		{
			SetEditFlags(EditorDefaults.PrintOptionFlagsValue);
		}
		void IEditSession.SelectLine()
		{
			ResetUndoPolicy();
		}

		/// <summary>
		/// Policy bits: Inserted enables undo, Deleted merges consecutive batches of one kind,
		/// Moved keeps a save point in the history, Modified records caret moves with their deltas.
		/// </summary>
		protected bool IsUndoEnabled()
		{
			return (undoPolicy & VelneNo.Editor.ChangeFlags.Inserted) != 0;
		}

		protected bool IsUndoGrouping()
		{
			return (undoPolicy & VelneNo.Editor.ChangeFlags.Deleted) != 0;
		}

		protected bool UsesRedoList()
		{
			return (undoPolicy & VelneNo.Editor.ChangeFlags.Moved) != 0;
		}

		protected bool IsAutoRecord()
		{
			return (undoPolicy & VelneNo.Editor.ChangeFlags.Modified) != 0;
		}

		public ChangeFlags UndoPolicy()
		{
			return undoPolicy;
		}
		ChangeFlags IEditSession.EditFlags()
		{
			return UndoPolicy();
		}

		/// <summary>
		/// Turning undo on or off drops both histories.
		/// </summary>
		public void SetEditFlags(ChangeFlags value)
		{
			if (undoPolicy != value)
			{
				if (((undoPolicy ^ value) & VelneNo.Editor.ChangeFlags.Inserted) != 0)
				{
					ClearUndo();
					ClearRedo();
				}
				undoPolicy = value;
			}
		}

		/// <summary>
		/// Setting a lower limit trims at once.
		/// </summary>
		public int UndoLimit
		{
			get
			{
				return undoLimit;
			}
			set
			{
				if (undoLimit != value)
				{
					undoLimit = value;
					ShrinkUndo();
				}
			}
		}
		int IEditSession.HistoryDepth()
		{
			return UndoLimit;
		}
		void IEditSession.SetHistoryDepth(int value)
		{
			UndoLimit = value;
		}

		/// <summary>
		/// Returns the recording-suspension counter.
		/// </summary>
		public int UndoGroupDepth()
		{
			return undoSuspendCount;
		}
		int IEditSession.MaxLength()
		{
			return UndoGroupDepth();
		}

		public IList UndoList()
		{
			return undoList;
		}
		IList IEditSession.UndoStack()
		{
			return UndoList();
		}

		public IList RedoList()
		{
			return redoList;
		}
		IList IEditSession.RedoStack()
		{
			return RedoList();
		}

		#endregion

		#region Line flags

		/// <summary>
		/// Binary search on line number; on a miss, index is where the entry belongs.
		/// </summary>
		private bool FindLineFlag(EdgeList flags, int line, out int index)
		{
			return flags.FindRightmost(line, out index, lineComparer);
		}

		/// <summary>
		/// An existing entry keeps its flag true only if every contribution is true; a new one is
		/// inserted at the searched index, so the list stays sorted.
		/// </summary>
		private void AddLineFlag(EdgeList flags, int line, bool value)
		{
			int index;
			if (FindLineFlag(flags, line, out index))
			{
				((LineFlag)flags[index]).Flagged &= value;
				return;
			}
			flags.Insert(index, new LineFlag(line, value));
		}

		protected void ShiftLineFlags(ArrayList actions, EdgeList flags)
		{
			for (int i = 0; i < actions.Count; i++)
			{
				PendingDrag action = (PendingDrag)actions[i];
				int line = action.Location.Y;
				int delta = 0;
				bool counts = true;
				switch (action.Model)
				{
					case ZoomLevel.Zoom10:
					case ZoomLevel.Zoom20:
						delta = 0;
						break;
					case ZoomLevel.Zoom30:
						delta = 1;
						break;
					case ZoomLevel.Zoom40:
						delta = -1;
						break;
					case ZoomLevel.Zoom50:
						delta = ((Point)action.Data).Y;
						break;
					case ZoomLevel.Zoom60:
						delta = -((string[])action.Data).Length + 1;
						break;
					default:
						counts = false;
						break;
				}
				if (counts)
				{
					bool flagged = (action.Info & ToolFlags.Enabled) != 0;
					if (delta != 0)
					{
						for (int j = flags.Count - 1; j >= 0; j--)
						{
							LineFlag flag = (LineFlag)flags[j];
							// The list is sorted, so the first flag above the edit line ends the
							// scan.
							if (flag.LineIndex < line)
							{
								break;
							}
							if (flag.LineIndex + delta < line)
							{
								flagged &= flag.Flagged;
								flags.RemoveAt(j);
							}
							else
							{
								flag.LineIndex += delta;
							}
						}
					}
					for (int j = 0; j <= Math.Max(delta, 0); j++)
					{
						AddLineFlag(flags, line + j, flagged);
					}
				}
			}
		}

		/// <summary>
		/// Builds the line map from the undo list only; redo actions are not counted.
		/// </summary>
		protected void BuildLineFlagCache()
		{
			lineFlagCache = new Hashtable();
			EdgeList flags = new EdgeList();
			ShiftLineFlags(undoList, flags);
			foreach (LineFlag flag in flags)
			{
				lineFlagCache[flag.LineIndex] = flag.Flagged;
			}
			flags.Clear();
		}

		protected void ClearLineFlagCache()
		{
			if (lineFlagCache != null)
			{
				lineFlagCache.Clear();
			}
			lineFlagCache = null;
		}

		/// <summary>
		/// Returns whether any undo action touched the line, and in flagged whether all of them
		/// carried Enabled, which UndoStack sets when the document is marked unmodified.
		/// </summary>
		public virtual bool ValidateIndex(int line, out bool flagged)
		{
			if (lineFlagCache == null)
			{
				BuildLineFlagCache();
			}
			object value = lineFlagCache[line];
			flagged = value != null ? (bool)value : false;
			return value != null;
		}

		#endregion

		#region Highlighting

		/// <summary>
		/// Forces a full re-process: parsedLine goes to 0, every Read bit is cleared, bracket
		/// entries and outline marks are removed and linked spans are cleared.
		/// </summary>
		private void ResetHighlighting()
		{
			FindBufferIndex(TokenKind.Update);
			try
			{
				parsedLine = 0;
				changes |= PaintFlags.Flag5;
				MoveCaretTo(0, buffer.Count - 1);
				brackets.Clear();
				InvalidateRanges(outlineSpans);
				BeginEdit();
			}
			finally
			{
				EndEdit();
			}
		}

		/// <summary>
		/// Clears the Read bit on lines first..last, clamped to the buffer; the caret does not
		/// move.
		/// </summary>
		protected void MoveCaretTo(int first, int last)
		{
			for (int i = first; i <= Math.Min(last, buffer.Count - 1); i++)
			{
				IEditorSource line = buffer.CountAt(i);
				line.SetStyle(line.GetStyle() & ~FileFlags.Read);
			}
		}

		/// <summary>
		/// Marks attributes stale from the line and forgets the recorded start of the changed
		/// range.
		/// </summary>
		protected internal void SetDirtyFrom(int line)
		{
			parsedLine = line;
			firstChangedLine = -1;
		}

		#endregion

		#region Load and save

		/// <summary>
		/// Passes the name to buffer.SaveAs with no encoding.
		/// </summary>
		public bool IsNamedOptionEnabled(string fileName)
		{
			return LoadFromFileWithEncoding(fileName, (Encoding)null);
		}
		bool ITextSink.WriteLine(string fileName)
		{
			return IsNamedOptionEnabled(fileName);
		}

		public bool LoadFromFileWithEncoding(string fileName, Encoding encoding)
		{
			return buffer.SaveAs(fileName, encoding);
		}

		public bool SaveToWriter(TextWriter writer)
		{
			return buffer.SaveToWriter(writer);
		}

		public bool WriteToStream(Stream stream)
		{
			return Save(stream, (Encoding)null);
		}

		/// <summary>
		/// A StreamWriter built without an encoding writes UTF-8; closing the writer also closes
		/// the stream.
		/// </summary>
		public bool Save(Stream stream, Encoding encoding)
		{
			TextWriter writer = encoding != null ? new StreamWriter(stream, encoding) : new StreamWriter(stream);
			try
			{
				return SaveToWriter(writer);
			}
			finally
			{
				writer.Close();
			}
		}

		/// <summary>
		/// Reads and writes the whole text through the buffer's LineSeparator overloads.
		/// </summary>
		public string Text
		{
			get
			{
				return buffer.LineSeparator();
			}
			set
			{
				buffer.LineSeparator(value);
			}
		}
		string ITitled.ClearStatus()
		{
			return Text;
		}
		void ITitled.SetStatusText(string value)
		{
			Text = value;
		}

		public bool ReadFromFile(string fileName)
		{
			return ReadFromFileWithEncoding(fileName, (Encoding)null);
		}
		bool ITextSource.ReadLine(string fileName)
		{
			return ReadFromFile(fileName);
		}

		public bool ReadFromFileWithEncoding(string fileName, Encoding encoding)
		{
			return buffer.LoadFile(fileName, encoding);
		}

		public bool LoadFromReader(TextReader reader)
		{
			return buffer.LoadFromReader(reader);
		}

		public bool ReadFromStream(Stream stream)
		{
			return Load(stream, (Encoding)null);
		}
		bool ITextSource.Load(Stream stream)
		{
			return ReadFromStream(stream);
		}
		bool ITextSource.Load(string fileName, Encoding encoding)
		{
			return ReadFromFileWithEncoding(fileName, encoding);
		}

		/// <summary>
		/// A StreamReader built without an encoding reads UTF-8 and honours a byte order mark;
		/// closing it also closes the stream.
		/// </summary>
		public bool Load(Stream stream, Encoding encoding)
		{
			TextReader reader = encoding != null ? new StreamReader(stream, encoding) : new StreamReader(stream);
			try
			{
				return LoadFromReader(reader);
			}
			finally
			{
				reader.Close();
			}
		}

		#endregion

		#region Keywords

		/// <summary>
		/// Letters may start a word; digits and EditorDefaults.UrlSafeChars may only continue one.
		/// Hashtable.Add throws on a duplicate key, so UrlSafeChars must not repeat a letter, a
		/// digit or one of its own characters.
		/// </summary>
		private void EnsureWordChars()
		{
			if (wordChars == null)
			{
				wordChars = new Hashtable();
				for (char c = 'A'; c <= 'Z'; c++)
				{
					wordChars.Add(c, true);
				}
				for (char c = 'a'; c <= 'z'; c++)
				{
					wordChars.Add(c, true);
				}
				for (char c = '0'; c <= '9'; c++)
				{
					wordChars.Add(c, false);
				}
				foreach (char c in EditorDefaults.UrlSafeChars.ToCharArray())
				{
					wordChars.Add(c, false);
				}
			}
		}

		/// <summary>
		/// Skips to the next character that may start a word, extends over all word characters, and
		/// marks the word with Flag5 when IsKeyword accepts it. Example: in "9ab x", "9" cannot
		/// start a word, so "ab" and then "x" are tested.
		/// </summary>
		protected internal void MarkWordHighlights(IEditorSource line, int index)
		{
			string text = line.GetText();
			int length = text.Length;
			int pos = 0;
			int end = 0;
			int start = 0;
			EnsureWordChars();
			while (pos < length)
			{
				start = pos;
				for (; pos < length; pos++)
				{
					object value = wordChars[text[pos]];
					if (value != null && (bool)value)
					{
						break;
					}
				}
				end = pos;
				while (end < length && wordChars.ContainsKey(text[end]))
				{
					end++;
				}
				if (end != pos && IsKeyword(text.Substring(pos, end - pos)))
				{
					line.SetAttributeRange(pos, end - pos, LayoutFlags.Flag5, true);
				}
				pos = end;
				// Guarantees progress when a step consumes nothing.
				if (pos == start)
				{
					pos++;
				}
			}
		}

		/// <summary>
		/// InputValidator gives the default answer, and a registered handler may override it
		/// through the reused argument object.
		/// </summary>
		public bool IsKeyword(string word)
		{
			bool result = InputValidator.IsRecognized(word);
			if (keywordCheck != null)
			{
				keywordArgs.Text = word;
				keywordArgs.Enabled = result;
				keywordCheck(this, keywordArgs);
				result = keywordArgs.Enabled;
			}
			return result;
		}
		bool IStatusBar.SetStatusText(string word)
		{
			return IsKeyword(word);
		}

		public virtual void ClearWordWrap()
		{
			WordWrap = false;
		}
		void IStatusBar.ClearStatus()
		{
			ClearWordWrap();
		}

		/// <summary>
		/// Turning keyword marking on or off re-processes every line.
		/// </summary>
		public bool WordWrap
		{
			get
			{
				return keywordHighlight;
			}
			set
			{
				if (keywordHighlight != value)
				{
					keywordHighlight = value;
					ResetHighlighting();
				}
			}
		}
		bool IStatusBar.IsStatusVisible()
		{
			return WordWrap;
		}
		void IStatusBar.SetStatusVisible(bool value)
		{
			WordWrap = value;
		}

		/// <summary>
		/// Returns the live table; changes to it affect later scans.
		/// </summary>
		public Hashtable WordCharTable()
		{
			if (wordChars == null)
			{
				EnsureWordChars();
			}
			return wordChars;
		}

		public void AddStatusListener(RowChangedHandler handler)
		{
			keywordCheck += handler;
		}

		public void RemoveStatusListener(RowChangedHandler handler)
		{
			keywordCheck -= handler;
		}

		#endregion

		#region Spell checking

		private void EnsureDelimiters()
		{
			if (delimiters == null)
			{
				delimiters = new Hashtable();
				foreach (char c in EditorDefaults.DelimiterChars.ToCharArray())
				{
					delimiters.Add(c, c);
				}
			}
		}

		/// <summary>
		/// Validates the substring, passing its first cell value as the position, and marks
		/// rejected words with Flag4; with redraw the line is also repainted.
		/// </summary>
		private void CheckWord(IEditorSource line, int index, int start, int end, bool redraw)
		{
			if (start != end && !ValidateTextAt(line.GetText().Substring(start, end - start), line.GetCells()[start]))
			{
				line.SetAttributeRange(start, end - start, LayoutFlags.Flag4, true);
				if (redraw)
				{
					MarkLinesDirty(index, index);
					changes |= PaintFlags.Flag7;
				}
			}
		}

		/// <summary>
		/// Splits the line into runs of delimiter and non-delimiter characters and checks each word
		/// run. On the caret line during a text change, the word holding the caret is skipped while
		/// it is being typed and spellCaret records it so EndEdit can check it later. Example: "ab,
		/// cd" with the caret at 2 skips "ab" and checks "cd".
		/// </summary>
		protected internal void HighlightBrackets(IEditorSource line, int index, bool redraw)
		{
			string text = line.GetText();
			if (text != string.Empty)
			{
				EnsureDelimiters();
				bool atCaret = (changes & PaintFlags.Flag12) != 0 && caret.Y == index;
				spellCaret = atCaret ? caret : new Point(-1, -1);
				int start = 0;
				bool wasDelimiter = false;
				bool isDelimiter = false;
				int length = text.Length;
				if (redraw)
				{
					// Redraw calls form their own Update batch.
					FindBufferIndex(TokenKind.Update);
				}
				try
				{
					for (int i = 0; i < length; i++)
					{
						isDelimiter = delimiters.ContainsKey(text[i]) || buffer.IsDelimiterAt(text, i);
						if (i == 0)
						{
							wasDelimiter = isDelimiter;
						}
						if (wasDelimiter != isDelimiter)
						{
							if (isDelimiter)
							{
								if (!atCaret || spellCaret.X <= start || spellCaret.X > i)
								{
									CheckWord(line, index, start, i, redraw);
								}
							}
							wasDelimiter = isDelimiter;
							start = i;
						}
					}
					if (!wasDelimiter)
					{
						if (!atCaret || spellCaret.X <= start || spellCaret.X > length)
						{
							CheckWord(line, index, start, length, redraw);
						}
					}
				}
				finally
				{
					if (redraw)
					{
						EndEdit();
					}
				}
			}
		}

		protected internal bool HasValidateHandler()
		{
			return validateText != null;
		}

		public bool ValidateText(string text)
		{
			return ValidateTextAt(text, 0);
		}
		bool IFindable.SetStatusText(string text)
		{
			return ValidateText(text);
		}

		/// <summary>
		/// Words are valid unless a handler sets Visible to false.
		/// </summary>
		public bool ValidateTextAt(string text, int position)
		{
			bool valid = true;
			if (validateText != null)
			{
				validateArgs.Name = text;
				validateArgs.Visible = valid;
				validateArgs.Position = position;
				validateText(this, validateArgs);
				valid = validateArgs.Visible;
			}
			return valid;
		}

		public virtual void ResetValidation()
		{
			BracketMatch = false;
		}
		void IFindable.ClearStatus()
		{
			ResetValidation();
		}

		protected internal Hashtable BracketTable()
		{
			return delimiters;
		}

		/// <summary>
		/// Turns word checking on or off and re-processes every line.
		/// </summary>
		public bool BracketMatch
		{
			get
			{
				return spellCheck;
			}
			set
			{
				if (spellCheck != value)
				{
					spellCheck = value;
					ResetHighlighting();
				}
			}
		}
		bool IFindable.IsStatusVisible()
		{
			return BracketMatch;
		}
		void IFindable.SetStatusVisible(bool value)
		{
			BracketMatch = value;
		}

		public void AddFindListener(NodeChangedHandler handler)
		{
			validateText += handler;
		}

		public void RemoveFindListener(NodeChangedHandler handler)
		{
			validateText -= handler;
		}

		#endregion

		#region Brackets

		/// <summary>
		/// Restarts the idle timer; its tick clears the bracket match and highlight rectangles.
		/// </summary>
		private void StartMatchTimer()
		{
			StopMatchTimer();
			if (matchTimer == null)
			{
				matchTimer = new System.Windows.Forms.Timer();
				matchTimer.Enabled = false;
				matchTimer.Interval = EditorDefaults.IdleDelay;
				matchTimer.Tick += new EventHandler(OnMatchTimerTick);
			}
			matchTimer.Enabled = true;
		}

		private void StopMatchTimer()
		{
			if (matchTimer != null)
			{
				matchTimer.Enabled = false;
			}
		}

		private void HighlightActiveSpans()
		{
			for (int i = 0; i < linkedSpans.Count; i++)
			{
				if (linkedSpans.IsFirstOccurrence(i))
				{
					Extent span = (Extent)linkedSpans[i];
					InvalidateRegion(new Rectangle(span.a(), new Size(span.b().X - span.a().X, span.b().Y - span.a().Y)), LayoutFlags.Flag8, true);
				}
			}
		}

		/// <summary>
		/// Rebuilds the bracket entries of one line, skipping cells whose lexer style is a comment
		/// style; the style index is the cell's low byte minus one. Each entry records its index in
		/// the open or close array, which is what pairs an opener with a closer.
		/// </summary>
		private void FindBrackets(IEditorSource line, int index)
		{
			brackets.RemoveLane(index);
			string text = line.GetText();
			short[] colors = line.GetCells();
			for (int i = 0; i < text.Length; i++)
			{
				if (lexer == null || !lexer.Settings().IsCommentStyle((byte)colors[i] - 1))
				{
					char c = text[i];
					int bracket = Array.IndexOf<char>(openBrackets, c);
					if (bracket >= 0)
					{
						brackets.AddAutomationPoint(index, i, bracket, true);
					}
					else
					{
						bracket = Array.IndexOf<char>(closeBrackets, c);
						if (bracket >= 0)
						{
							brackets.AddAutomationPoint(index, i, bracket, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Picks the bracket next to the caret, preferring a closing bracket just before it and
		/// stepping past an opening bracket at it, then searches back for an opener and forward for
		/// its closer. With the Italic bit the pair is kept only when the caret sits at the opener
		/// or just after the closer. Example: a pair at (1,0) and (3,0) is kept for a caret at
		/// (4,0).
		/// </summary>
		private bool MatchBracketsAt(Point position)
		{
			Point oldOpen = openMatch;
			Point oldClose = closeMatch;
			Point open = position;
			openMatch = new Point(-1, -1);
			closeMatch = new Point(-1, -1);
			bool found = false;
			bool isOpen = false;
			if (position.X > 0 && brackets.TryGetPointValue(new Point(position.X - 1, position.Y), out isOpen) && !isOpen)
			{
				open.X -= 1;
			}
			else if (brackets.TryGetPointValue(position, out isOpen))
			{
				if (isOpen)
				{
					open.X += 1;
				}
			}
			int index = -1;
			if (FindOpeningBracket(ref open, ref index))
			{
				Point close = open;
				close.X += 1;
				if (FindClosingBracket(ref close, ref index))
				{
					if ((bracketMode & TextFlags.Italic) == 0 || position.Equals(open) || position.Equals(new Point(close.X + 1, close.Y)))
					{
						openMatch = open;
						closeMatch = close;
						found = true;
					}
				}
			}
			// Old cells are cleared before the new pair is drawn; with the Underline bit a found
			// pair disappears after the idle delay.
			bool changed = openMatch != oldOpen || closeMatch != oldClose;
			if (changed)
			{
				InvalidateBracket(oldOpen, false);
				InvalidateBracket(oldClose, false);
				DrawBracketMatch();
			}
			if (found && (bracketMode & TextFlags.Underline) != 0)
			{
				StartMatchTimer();
			}
			return changed;
		}

		/// <summary>
		/// Sets Flag6 on both positions of the current pair; (-1,-1) positions are skipped.
		/// </summary>
		private void DrawBracketMatch()
		{
			InvalidateBracket(openMatch, true);
			InvalidateBracket(closeMatch, true);
		}

		private void InvalidateHighlightRects(bool set)
		{
			if (highlightRects != null)
			{
				foreach (Rectangle rect in highlightRects)
				{
					InvalidateRegion(rect, LayoutFlags.Flag6, set);
				}
			}
		}

		/// <summary>
		/// Marks or clears the single cell at the position.
		/// </summary>
		private void InvalidateBracket(Point position, bool set)
		{
			InsertAtPoint(position, 1, LayoutFlags.Flag6, set);
		}

		private bool FindClosingBracket(ref Point position, ref int index)
		{
			if (closeBrackets == null)
			{
				return false;
			}
			return brackets.FindNextCrossing(ref position, ref index, closeBrackets.Length);
		}

		private bool FindOpeningBracket(ref Point position, ref int index)
		{
			if (openBrackets == null)
			{
				return false;
			}
			return brackets.FindPreviousCrossing(ref position, ref index, openBrackets.Length);
		}

		protected internal void ClearBracketMatch()
		{
			InvalidateBracket(openMatch, false);
			InvalidateBracket(closeMatch, false);
			openMatch = new Point(-1, -1);
			closeMatch = new Point(-1, -1);
			StopMatchTimer();
		}

		protected internal bool TryMatchAtCaret()
		{
			return MatchBracketsAt(caret);
		}

		/// <summary>
		/// Compares element by element and stops at the first difference.
		/// </summary>
		protected internal bool CharArraysEqual(char[] first, char[] second)
		{
			bool equal = first.Length == second.Length;
			if (equal)
			{
				for (int i = 0; i < first.Length; i++)
				{
					equal = first[i] == second[i];
					if (!equal)
					{
						break;
					}
				}
			}
			return equal;
		}

		protected void OnMatchTimerTick(object sender, EventArgs e)
		{
			if (bracketMode != TextFlags.None)
			{
				ClearBracketMatch();
			}
			ClearHighlights();
		}

		/// <summary>
		/// Moves the point to the matching closing bracket found from it.
		/// </summary>
		bool ISelectionProvider.ClampCaret(ref Point position)
		{
			int index = -1;
			return FindClosingBracket(ref position, ref index);
		}

		/// <summary>
		/// Leaves x and y unchanged when no bracket is found.
		/// </summary>
		public bool GetSelectionRange(ref int x, ref int y)
		{
			Point position = new Point(x, y);
			if (((ISelectionProvider)this).ClampCaret(ref position))
			{
				x = position.X;
				y = position.Y;
				return true;
			}
			return false;
		}

		bool ISelectionProvider.GetSelectionAnchorPoint(ref Point position)
		{
			int index = -1;
			return FindOpeningBracket(ref position, ref index);
		}

		public bool GetSelectionAnchor(ref int x, ref int y)
		{
			Point position = new Point(x, y);
			if (((ISelectionProvider)this).GetSelectionAnchorPoint(ref position))
			{
				x = position.X;
				y = position.Y;
				return true;
			}
			return false;
		}

		public void SetSelectionRects(Rectangle[] rects)
		{
			HighlightRects = rects;
		}

		/// <summary>
		/// Highlight rectangles and the bracket pair share Flag6, so the pair is drawn again after
		/// the rectangles are cleared.
		/// </summary>
		public void ClearHighlights()
		{
			HighlightRects = null;
			DrawBracketMatch();
		}
		void ISelectionProvider.ClearHighlights()
		{
			ClearHighlights();
		}

		public virtual void ResetOpenBrackets()
		{
			SetWordSeparators(EditorDefaults.OpenBrackets);
		}
		void ISelectionProvider.SelectAllRegions()
		{
			ResetOpenBrackets();
		}

		public virtual void ResetCloseBrackets()
		{
			SetBreakCharacters(EditorDefaults.CloseBrackets);
		}
		void ISelectionProvider.InvertRegions()
		{
			ResetCloseBrackets();
		}

		public virtual void ResetBracketMode()
		{
			SetSelectionFlags(TextFlags.None);
		}
		void ISelectionProvider.ClearSelectionRects()
		{
			ResetBracketMode();
		}

		public bool HasCustomOpenBrackets()
		{
			return !CharArraysEqual(openBrackets, EditorDefaults.OpenBrackets);
		}

		public bool HasCustomCloseBrackets()
		{
			return !CharArraysEqual(closeBrackets, EditorDefaults.CloseBrackets);
		}

		/// <summary>
		/// Clears the old rectangles, marks the new ones and starts the idle timer so they
		/// disappear again.
		/// </summary>
		protected internal Rectangle[] HighlightRects
		{
			get
			{
				return highlightRects;
			}
			set
			{
				if (highlightRects != value)
				{
					InvalidateHighlightRects(false);
					highlightRects = value;
					InvalidateHighlightRects(true);
					if (value != null)
					{
						StartMatchTimer();
					}
				}
			}
		}

		public char[] OpenBrackets()
		{
			return openBrackets;
		}
		char[] ISelectionProvider.OpenBrackets()
		{
			return OpenBrackets();
		}

		/// <summary>
		/// Stores a copy, so later changes to the caller's array have no effect; bracket entries
		/// are rebuilt when bracket tracking is on.
		/// </summary>
		public void SetWordSeparators(char[] value)
		{
			openBrackets = new char[value.Length];
			Array.Copy(value, openBrackets, value.Length);
			if (bracketMode != TextFlags.None)
			{
				ResetHighlighting();
			}
		}

		public char[] CloseBrackets()
		{
			return closeBrackets;
		}
		char[] ISelectionProvider.CloseBrackets()
		{
			return CloseBrackets();
		}

		public void SetBreakCharacters(char[] value)
		{
			closeBrackets = new char[value.Length];
			Array.Copy(value, closeBrackets, value.Length);
			if (bracketMode != TextFlags.None)
			{
				ResetHighlighting();
			}
		}

		public TextFlags BracketMode()
		{
			return bracketMode;
		}
		TextFlags ISelectionProvider.SelectionFlags()
		{
			return BracketMode();
		}

		/// <summary>
		/// A new mode re-processes every line; without Underline the highlight rectangles are
		/// cleared, and with Bold the pair at the caret is matched at once.
		/// </summary>
		public void SetSelectionFlags(TextFlags value)
		{
			if (bracketMode != value)
			{
				bracketMode = value;
				ResetHighlighting();
				if ((value & TextFlags.Underline) == 0)
				{
					InvalidateHighlightRects(false);
				}
				if ((value & TextFlags.Bold) != 0)
				{
					TryMatchAtCaret();
				}
			}
		}

		#endregion

		#region Language

		/// <summary>
		/// Works only with a folding lexer and asks it for the word at the caret position recorded
		/// at batch start.
		/// </summary>
		public bool TryGetCurrentWord(out string word)
		{
			word = string.Empty;
			return IsFoldingLanguage() && ((ISyntaxDocument)lexer).GetWordAt(oldCaret, out word);
		}

		/// <summary>
		/// These checks report whether a value differs from its default or is set.
		/// </summary>
		public bool HasText()
		{
			return fileName != string.Empty;
		}

		public bool ShowCaret()
		{
			return buffer.Count > 0;
		}

		public bool CaretStyle()
		{
			return SelectLine() != null;
		}

		public bool CaretPosition()
		{
			return caretStyle != EditorDefaults.ViewModeFlagsValue;
		}

		public bool HasUndoPolicy()
		{
			return undoPolicy != EditorDefaults.PrintOptionFlagsValue;
		}

		public bool HasTabMode()
		{
			return tabMode != EditorDefaults.MarkerStyleFlagsValue;
		}

		/// <summary>
		/// Clears the pending flag and stops the timer before reparsing.
		/// </summary>
		public void ReparseNow()
		{
			parsePending = false;
			StopParseTimer();
			if (HasSyntaxHost())
			{
				Reparse();
			}
		}
		void ITextDocument.ReparseNow()
		{
			ReparseNow();
		}

		/// <summary>
		/// Each check is true only when the lexer is a syntax document with that scan option.
		/// </summary>
		public bool IsAutoIndentLanguage()
		{
			return lexer is ISyntaxDocument && (((ISyntaxDocument)lexer).ScanOptions() & ScanFlags.AutoIndent) != 0;
		}

		public bool IsBracketLanguage()
		{
			return lexer is ISyntaxDocument && (((ISyntaxDocument)lexer).ScanOptions() & ScanFlags.Brackets) != 0;
		}

		public bool HasSyntaxHost()
		{
			return lexer is ISyntaxDocument && ((ISyntaxDocument)lexer).ScanOptions() != ScanFlags.None;
		}

		public bool IsFoldingLanguage()
		{
			return lexer is ISyntaxDocument && (((ISyntaxDocument)lexer).ScanOptions() & ScanFlags.Folding) != 0;
		}

		public bool IsHighlightLanguage()
		{
			return lexer is ISyntaxDocument && (((ISyntaxDocument)lexer).ScanOptions() & ScanFlags.Highlight) != 0;
		}

		public bool IsCompletionLanguage()
		{
			return lexer is ISyntaxDocument && (((ISyntaxDocument)lexer).ScanOptions() & ScanFlags.Completion) != 0;
		}

		public bool IsOutlineLanguage()
		{
			return lexer is ISyntaxDocument && (((ISyntaxDocument)lexer).ScanOptions() & ScanFlags.Outline) != 0;
		}

		public bool IsRunnableLanguage()
		{
			return lexer is ISyntaxDocument && (((ISyntaxDocument)lexer).ScanOptions() & ScanFlags.Runnable) != 0;
		}

		#endregion

		#region Lines and state

		/// <summary>
		/// The getter returns a new array of copies; the setter runs between the buffer's
		/// get_TokenCount and EndUpdate calls, calls NameList and then appends each line with
		/// HasName.
		/// </summary>
		public string[] Lines
		{
			get
			{
				string[] lines = new string[buffer.Count];
				for (int i = 0; i < buffer.Count; i++)
				{
					lines[i] = buffer.GetLineText(i);
				}
				return lines;
			}
			set
			{
				buffer.get_TokenCount();
				try
				{
					buffer.NameList();
					foreach (string line in value)
					{
						buffer.HasName(line);
					}
				}
				finally
				{
					buffer.EndUpdate();
				}
			}
		}

		/// <summary>
		/// Captures the current state in a new EditorMemento; RestoreMemento casts its argument to
		/// EditorMemento and applies it.
		/// </summary>
		public virtual object CreateMemento()
		{
			EditorMemento memento = new EditorMemento(this);
			memento.Load();
			return memento;
		}

		public virtual void RestoreMemento(object memento)
		{
			((EditorMemento)memento).Apply(this);
		}

		#endregion
	}
}
