using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Editor.Dialogs;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	/// <summary>
	/// IEditorView members of the editor control: coordinates, parts, caret moves (as the key map
	/// binds them), search and replace, zoom, files and events.
	/// </summary>
	internal partial class ChartModel
	{
		#region Coordinates and scrolling

		public Point ToViewPoint(Point position)
		{
			return TextToScreen(position, false);
		}

		public Point ToDocumentPoint(Point position)
		{
			bool wrapped = false;
			return ScreenToText(position.X, position.Y, ref wrapped);
		}

		public Point ToViewCoords(int x, int y)
		{
			return TextToScreen(new Point(x, y), false);
		}

		public Point ToDocumentCoords(int x, int y)
		{
			bool wrapped = false;
			return ScreenToText(x, y, ref wrapped);
		}

		/// <summary>The client point of a text position, kept inside the text area.</summary>
		public Point ClampViewCoords(int x, int y)
		{
			Point p = TextToScreen(new Point(x, y), false);
			Rectangle bounds = GetClientBounds();
			return new Point(Math.Min(Math.Max(p.X, bounds.Left), bounds.Right), Math.Min(Math.Max(p.Y, bounds.Top), bounds.Bottom));
		}

		/// <summary>The client point of a column on the first visible row.</summary>
		public Point SnapViewCoords(int x, int y)
		{
			return new Point(GutterWidth() + (x - scrolling.get_Column()) * Math.Max(painter.CharWidth, 1), y);
		}

		public void RefreshView()
		{
			Invalidate();
		}

		public void ScrollToPoint(Point position)
		{
			Point visible = displayLines.IsInRange(position.X, position.Y);
			scrolling.set_SelectionStart(Math.Max(visible.Y, 0));
			if (!wordWrap)
			{
				scrolling.set_Column(Math.Max(visible.X - VisibleColumns() / 2, 0));
			}
			Invalidate();
		}

		public void ScrollToLine(int line)
		{
			scrolling.set_SelectionStart(Math.Max(Math.Min(line, displayLines.GetCount() - 1), 0));
			Invalidate();
		}

		public void ResetScroll()
		{
			scrolling.set_SelectionStart(0);
			scrolling.set_Column(0);
			Invalidate();
		}

		public int LineHeightAt(int line)
		{
			return line * Math.Max(painter.LineHeight, 1);
		}

		public int LineOffsetAt(int line)
		{
			return (line - scrolling.get_SelectionStart()) * Math.Max(painter.LineHeight, 1);
		}

		public void SelectAtPoint(Point position, ref HitTestInfo hitInfo)
		{
			SelectAtCoords(position.X, position.Y, ref hitInfo);
		}

		public void SelectAtCoords(int x, int y, ref HitTestInfo hitInfo)
		{
			HitTest(new Point(x, y), ref hitInfo);
			PlaceCaret(hitInfo.Column, hitInfo.Line, false);
			Invalidate();
		}

		public void ExtendSelectionToPoint(Point position, ref HitTestInfo hitInfo)
		{
			ExtendSelectionToCoords(position.X, position.Y, ref hitInfo);
		}

		public void ExtendSelectionToCoords(int x, int y, ref HitTestInfo hitInfo)
		{
			HitTest(new Point(x, y), ref hitInfo);
			PlaceCaret(hitInfo.Column, hitInfo.Line, true);
			Invalidate();
		}

		/// <summary>Rows that fit in the text area.</summary>
		public int VisibleLines()
		{
			return Math.Max(ScrollableArea().Height / Math.Max(painter.LineHeight, 1), 1);
		}

		/// <summary>Columns that fit in the text area.</summary>
		public int VisibleColumns()
		{
			return Math.Max(GetClientBounds().Width / Math.Max(painter.CharWidth, 1), 1);
		}

		public Rectangle ViewBounds()
		{
			return GetClientBounds();
		}

		#endregion

		#region Parts

		public void SetDocumentHost(ITextDocument value)
		{
			source = value;
			source.SetDocumentLanguage(this);
			displayLines = new TextBuffer(this, source.DocumentEncoding());
			outlining = (IHighlightLayout)displayLines;
			Invalidate();
		}

		public void SetOptions(IDocumentNodes value)
		{
			((TextBuffer2)source.DocumentEncoding()).SetLines(value);
			Invalidate();
		}

		public void SetCommandSink(ICommandSink value)
		{
			selection = value;
		}

		public void SetBookmarks(IGutter value)
		{
			gutter = value;
			Invalidate();
		}

		public void SetGutter(IDrawingSurface value)
		{
			margin = value;
			Invalidate();
		}

		public void SetRuler(ISeriesList value)
		{
			lexStyles = value;
			Invalidate();
		}

		public void SetPrintJob(IPrintJob value)
		{
			printing = value;
		}

		public void SetStatusSink(ICharSettings value)
		{
			whiteSpace = value;
			Invalidate();
		}

		public void SetFindSink(IPanelState value)
		{
			lineSeparator = value;
			Invalidate();
		}

		public void SetHighlightLayout(IHighlightLayout value)
		{
			outlining = value;
			Invalidate();
		}

		public void SetPaintSettings(IPaintSettings value)
		{
			braces = value;
			Invalidate();
		}

		public void SetMarkerSink(IRecordView value)
		{
			hyperText = value;
		}

		public void SetSearchHost(IFindHost value)
		{
			spelling = value;
		}

		public void SetTooltipSink(IScrollableText value)
		{
			scrolling = value;
		}

		public void SetCompletionSink(IPageGrid value)
		{
			pages = value;
			Invalidate();
		}

		#endregion

		#region View state

		public bool IsWordWrap()
		{
			return wordWrap;
		}

		public void SetWordWrap(bool value)
		{
			if (wordWrap != value)
			{
				wordWrap = value;
				// The display lines keep the wrap flag under IGridState's dirty flag and rewrap on
				// a change.
				((IGridState)displayLines).set_IsDirty(value);
				Invalidate();
			}
		}

		public bool IsWrapAtMargin()
		{
			return wrapAtMargin;
		}

		/// <summary>Lays the display lines out again after the wrap width changed.</summary>
		public void UpdateWordWrap()
		{
			if (displayLines is TextBuffer)
			{
				// Lays all lines out again (TextBuffer's whole-range pass).
				((TextBuffer)displayLines).IsReadOnly();
			}
			Invalidate();
		}

		public bool IsReadOnlyView()
		{
			return readOnlyView;
		}

		public void SetReadOnlyView(bool value)
		{
			readOnlyView = value;
			Invalidate();
		}

		public bool IsBookmarkLocked()
		{
			return bookmarkLocked || readOnlyView;
		}

		public TextAlignment ViewTheme()
		{
			return viewTheme;
		}

		public void SetViewTheme(TextAlignment value)
		{
			viewTheme = value;
			Invalidate();
		}

		public void SetTextAlignment(TextAlignment value)
		{
			SetViewTheme(value);
		}

		public DrawOptions ViewOptions()
		{
			return viewOptions;
		}

		public void SetViewOptions(DrawOptions value)
		{
			viewOptions = value;
			Invalidate();
		}

		public Color BackgroundColor()
		{
			return BackColor;
		}

		public void SetBackgroundColor(Color value)
		{
			BackColor = value;
		}

		public Color ForegroundColor()
		{
			return ForeColor;
		}

		public void SetForegroundColor(Color value)
		{
			ForeColor = value;
		}

		public bool IsViewFocused()
		{
			return Focused;
		}

		public void SetViewFocused(bool value)
		{
			if (value)
			{
				Focus();
			}
		}

		public bool IsViewVisible()
		{
			return Visible;
		}

		public void SetViewVisible(bool value)
		{
			Visible = value;
		}

		public bool IsViewEnabled()
		{
			return Enabled;
		}

		public void SetViewEnabled(bool value)
		{
			Enabled = value;
		}

		public bool IsViewModified()
		{
			return modified;
		}

		public void SetViewModified(bool value)
		{
			modified = value;
		}

		public void UpdateBlockSelection()
		{
			Invalidate();
		}

		public void BeginUpdate()
		{
			updateDepth++;
		}

		public void EndUpdate()
		{
			if (updateDepth > 0 && --updateDepth == 0)
			{
				Invalidate();
			}
		}

		#endregion

		#region Caret moves, as the key map binds them

		// EditorCommands binds these members to keys: MoveToLineStart to Left, MoveToLineEnd to
		// Right, MoveToPageStart to Up, MoveToPageEnd to Down, MoveToDocumentStart/End to
		// Ctrl+Left/Right, MoveToMatchingBracket/NextChange to PageUp/PageDown,
		// MoveToPreviousChange/NextBookmark to Ctrl+PageUp/PageDown, MoveToNextWord/ParagraphEnd
		// to Home/End, MoveToNextBracket/PreviousBracket to Ctrl+Home/End,
		// MoveToPreviousBookmark/NextError to Ctrl+Up/Down, MoveToPreviousSelection to Ctrl+].

		private Point Caret
		{
			get { return ((ICaretHost)source).CaretPosition(); }
		}

		private void MoveCaret(int x, int y)
		{
			int lastLine = Math.Max(Lines().Count - 1, 0);
			y = Math.Min(Math.Max(y, 0), lastLine);
			x = Math.Min(Math.Max(x, 0), Lines().CountAt(y));
			PlaceCaret(x, y, (ModifierKeys & Keys.Shift) != 0);
			ScrollToCaret();
		}

		public void MoveToLineStart()
		{
			Point c = Caret;
			if (c.X > 0)
				MoveCaret(c.X - 1, c.Y);
			else if (c.Y > 0)
				MoveCaret(Lines().CountAt(c.Y - 1), c.Y - 1);
		}

		public void MoveToLineEnd()
		{
			Point c = Caret;
			if (c.X < Lines().CountAt(c.Y))
				MoveCaret(c.X + 1, c.Y);
			else if (c.Y < Lines().Count - 1)
				MoveCaret(0, c.Y + 1);
		}

		public void MoveToPageStart()
		{
			Point c = Caret;
			MoveCaret(c.X, c.Y - 1);
		}

		public void MoveToPageEnd()
		{
			Point c = Caret;
			MoveCaret(c.X, c.Y + 1);
		}

		public void MoveToDocumentStart()
		{
			Point c = Caret;
			string line = Lines().NameAt(c.Y);
			int x = Math.Min(c.X, line.Length);
			if (x == 0)
			{
				MoveToLineStart();
				return;
			}
			while (x > 0 && char.IsWhiteSpace(line[x - 1])) x--;
			while (x > 0 && char.IsLetterOrDigit(line[x - 1])) x--;
			MoveCaret(x == c.X ? x - 1 : x, c.Y);
		}

		public void MoveToDocumentEnd()
		{
			Point c = Caret;
			string line = Lines().NameAt(c.Y);
			int x = c.X;
			if (x >= line.Length)
			{
				MoveToLineEnd();
				return;
			}
			while (x < line.Length && char.IsLetterOrDigit(line[x])) x++;
			while (x < line.Length && char.IsWhiteSpace(line[x])) x++;
			MoveCaret(x == c.X ? x + 1 : x, c.Y);
		}

		public void MoveToMatchingBracket()
		{
			Point c = Caret;
			scrolling.set_SelectionStart(Math.Max(scrolling.get_SelectionStart() - VisibleLines(), 0));
			MoveCaret(c.X, c.Y - VisibleLines());
		}

		public void MoveToNextChange()
		{
			Point c = Caret;
			scrolling.set_SelectionStart(Math.Max(Math.Min(scrolling.get_SelectionStart() + VisibleLines(), displayLines.GetCount() - VisibleLines()), 0));
			MoveCaret(c.X, c.Y + VisibleLines());
		}

		public void MoveToPreviousChange()
		{
			MoveCaret(Caret.X, scrolling.get_SelectionStart());
		}

		public void MoveToNextBookmark()
		{
			MoveCaret(Caret.X, scrolling.get_SelectionStart() + VisibleLines() - 1);
		}

		public void MoveToNextWord()
		{
			Point c = Caret;
			string line = Lines().NameAt(c.Y);
			int indent = 0;
			while (indent < line.Length && char.IsWhiteSpace(line[indent])) indent++;
			// Home goes to the first non-blank character, and from there to column 0.
			MoveCaret(c.X == indent ? 0 : indent, c.Y);
		}

		public void MoveToParagraphEnd()
		{
			Point c = Caret;
			MoveCaret(Lines().CountAt(c.Y), c.Y);
		}

		public void MoveToPreviousWord()
		{
			MoveToDocumentStart();
		}

		public void MoveToParagraphStart()
		{
			MoveCaret(0, Caret.Y);
		}

		public void MoveToNextBracket()
		{
			MoveCaret(0, 0);
		}

		public void MoveToPreviousBracket()
		{
			int last = Math.Max(Lines().Count - 1, 0);
			MoveCaret(Lines().CountAt(last), last);
		}

		public void MoveToPreviousBookmark()
		{
			scrolling.set_SelectionStart(Math.Max(scrolling.get_SelectionStart() - 1, 0));
			Invalidate();
		}

		public void MoveToNextError()
		{
			scrolling.set_SelectionStart(Math.Min(scrolling.get_SelectionStart() + 1, Math.Max(displayLines.GetCount() - 1, 0)));
			Invalidate();
		}

		public void MoveToPreviousError()
		{
			MoveToPreviousBookmark();
		}

		/// <summary>Goes to the bracket that matches the one at the caret.</summary>
		public void MoveToPreviousSelection()
		{
			Point c = Caret;
			Point match = FindMatchingBracket(c);
			if (match.Y < 0 && c.X > 0)
			{
				match = FindMatchingBracket(new Point(c.X - 1, c.Y));
			}
			if (match.Y >= 0)
			{
				MoveCaret(match.X, match.Y);
			}
		}

		public void MoveToNextSelection()
		{
			MoveToPreviousSelection();
		}

		private Point FindMatchingBracket(Point at)
		{
			char[] open = braces.OpenBrackets() ?? EditorDefaults.OpenBrackets;
			char[] close = braces.CloseBrackets() ?? EditorDefaults.CloseBrackets;
			char ch = Lines().CharAtPoint(at);
			int o = Array.IndexOf(open, ch), cl = Array.IndexOf(close, ch);
			if (o < 0 && cl < 0)
			{
				return new Point(-1, -1);
			}
			int step = o >= 0 ? 1 : -1;
			char same = ch, other = o >= 0 ? close[o] : open[cl];
			int depth = 0;
			int x = at.X, y = at.Y;
			while (y >= 0 && y < Lines().Count)
			{
				string line = Lines().NameAt(y);
				for (; x >= 0 && x < line.Length; x += step)
				{
					if (line[x] == same) depth++;
					else if (line[x] == other && --depth == 0) return new Point(x, y);
				}
				y += step;
				if (y >= 0 && y < Lines().Count)
				{
					x = step > 0 ? 0 : Lines().NameAt(y).Length - 1;
				}
			}
			return new Point(-1, -1);
		}

		#endregion

		#region Search and replace

		public bool Search(string text)
		{
			return SearchWithOptions(text, searchSettings);
		}

		public bool SearchWithOptions(string text, SearchOptions2 options)
		{
			return SearchWithRegex(text, options, null);
		}

		public bool SearchWithRegex(string text, SearchOptions2 options, Regex regex)
		{
			return SearchWithRegexResults(text, options, regex, null);
		}

		/// <summary>
		/// Finds text from the caret; the match is selected and, when results is given, every
		/// match is added to it.
		/// </summary>
		public bool SearchWithRegexResults(string text, SearchOptions2 options, Regex regex, IList results)
		{
			searchPattern = text ?? string.Empty;
			searchSettings = options;
			Point position = Caret;
			int length;
			Match match;
			searchFound = Lines().MatchAt(searchPattern, options, regex, ref position, out length, out match);
			if (!searchFound && searchWrap)
			{
				position = new Point(0, 0);
				searchFound = Lines().MatchAt(searchPattern, options, regex, ref position, out length, out match);
			}
			if (searchFound)
			{
				searchMatchCount++;
				if (results != null)
				{
					results.Add(position);
				}
				selection.CommandPointSelection(SelectionType.Stream, position, new Point(position.X + length, position.Y));
				((ICaretHost)source).SetCaretPosition(new Point(position.X + length, position.Y));
				ScrollToCaret();
			}
			return searchFound;
		}

		public bool IsSearchActive()
		{
			return searchPattern.Length > 0;
		}

		public bool IsSearchWrapped()
		{
			return searchWrap;
		}

		public bool IsSearchBackward()
		{
			return searchBackward;
		}

		public bool IsSearchCaseSensitive()
		{
			return (searchSettings & SearchOptions2.MatchCase) != 0;
		}

		public bool IsSearchWholeWord()
		{
			return (searchSettings & SearchOptions2.WholeWord) != 0;
		}

		public bool IsSearchRegex()
		{
			return (searchSettings & SearchOptions2.Regex) != 0;
		}

		public bool IsSearchFound()
		{
			return searchFound;
		}

		public bool IsSearchComplete()
		{
			return !searchFound && searchMatchCount > 0;
		}

		public bool ReplaceText(string text, string replacement)
		{
			return ReplaceWithOptions(text, replacement, searchSettings);
		}

		public bool ReplaceWithOptions(string text, string replacement, SearchOptions2 options)
		{
			return ReplaceWithRegex(text, replacement, options, null);
		}

		/// <summary>Replaces the next match from the caret.</summary>
		public bool ReplaceWithRegex(string text, string replacement, SearchOptions2 options, Regex regex)
		{
			if (!SearchWithRegex(text, options, regex))
			{
				return false;
			}
			selection.CommandInsertText(replacement ?? string.Empty);
			modified = true;
			OnTextChanged(EventArgs.Empty);
			return true;
		}

		public bool ReplaceCount(string text, string replacement, out int count)
		{
			return ReplaceWithOptionsCount(text, replacement, searchSettings, out count);
		}

		public bool ReplaceWithOptionsCount(string text, string replacement, SearchOptions2 options, out int count)
		{
			return ReplaceWithRegexCount(text, replacement, options, null, out count);
		}

		/// <summary>Replaces every match in the document.</summary>
		public bool ReplaceWithRegexCount(string text, string replacement, SearchOptions2 options, Regex regex, out int count)
		{
			count = 0;
			bool wrap = searchWrap;
			searchWrap = false;
			try
			{
				((ICaretHost)source).SetCaretPosition(new Point(0, 0));
				while (ReplaceWithRegex(text, replacement, options, regex))
				{
					count++;
				}
			}
			finally
			{
				searchWrap = wrap;
			}
			return count > 0;
		}

		public int FindIndex(string text, bool selectFirst)
		{
			return FindIndexWithOptions(text, searchSettings, selectFirst);
		}

		public int FindIndexWithOptions(string text, SearchOptions2 options, bool selectFirst)
		{
			return FindIndexWithRegex(text, options, null, selectFirst);
		}

		/// <summary>Counts the matches in the document; the first is selected when asked.</summary>
		public int FindIndexWithRegex(string text, SearchOptions2 options, Regex regex, bool selectFirst)
		{
			int count = 0;
			Point position = new Point(0, 0);
			Point first = new Point(-1, -1);
			int firstLength = 0;
			int length;
			Match match;
			while (Lines().MatchAt(text, options, regex, ref position, out length, out match))
			{
				if (count++ == 0)
				{
					first = position;
					firstLength = length;
				}
				position.X += Math.Max(length, 1);
			}
			if (selectFirst && count > 0)
			{
				selection.CommandPointSelection(SelectionType.Stream, first, new Point(first.X + firstLength, first.Y));
			}
			searchMatchCount = count;
			return count;
		}

		public bool GetMatch(out Match match)
		{
			Point position = searchOrigin;
			int length;
			return Lines().MatchAt(searchPattern, searchSettings, null, ref position, out length, out match);
		}

		public bool GetMatchWithOptions(string text, SearchOptions2 options, Match match)
		{
			Point position = searchOrigin;
			int length;
			Match found;
			return Lines().MatchAt(text, options, null, ref position, out length, out found);
		}

		public void ResetSearch()
		{
			searchPattern = string.Empty;
			searchMatchCount = 0;
			searchFound = false;
		}

		public void SetSearchBackward(bool value)
		{
			searchBackward = value;
		}

		public void ClearSearchResults()
		{
			searchMatchCount = 0;
			searchFound = false;
		}

		/// <summary>Shortens the incremental search pattern by one character, or searches text.</summary>
		public bool SelectMatch(string text, bool backward)
		{
			if (string.IsNullOrEmpty(text) && searchPattern.Length > 0)
			{
				searchPattern = searchPattern.Substring(0, searchPattern.Length - 1);
				return searchPattern.Length == 0 || Search(searchPattern);
			}
			searchBackward = backward;
			return Search(text);
		}

		public bool GetSearchText(out string text)
		{
			text = searchPattern;
			return searchPattern.Length > 0;
		}

		public void SetSearchText(string text)
		{
			searchPattern = text ?? string.Empty;
		}

		public bool SearchEnabled()
		{
			return searchDialog != null || searchPattern.Length > 0;
		}

		public string SearchPattern()
		{
			return searchPattern;
		}

		public Point SearchOrigin()
		{
			return searchOrigin;
		}

		public void SetSearchOrigin(Point value)
		{
			searchOrigin = value;
		}

		public SearchOptions2 SearchSettings()
		{
			return searchSettings;
		}

		public void SetSearchSettings(SearchOptions2 value)
		{
			searchSettings = value;
		}

		public int SearchMatchCount()
		{
			return searchMatchCount;
		}

		public bool SearchWrapEnabled()
		{
			return searchWrap;
		}

		public void SetSearchWrapEnabled(bool value)
		{
			searchWrap = value;
		}

		public IDialogHost SearchDialogState()
		{
			return searchDialog;
		}

		public void SetSearchDialogState(IDialogHost value)
		{
			searchDialog = value;
		}

		public IPromptDialog ReplaceDialogState()
		{
			return replaceDialog;
		}

		public void SetReplaceDialogState(IPromptDialog value)
		{
			replaceDialog = value;
		}

		public DialogResult ShowEditorDialog(FindOptions options)
		{
			if (searchDialog == null)
			{
				return DialogResult.None;
			}
			searchSettings = (SearchOptions2)(int)options;
			return searchDialog.Show(this, (options & FindOptions.Backwards) != 0, (options & FindOptions.Wrap) != 0);
		}

		#endregion

		#region Dialogs and completion

		// EditorCommands binds: Ctrl+F ShowFindDialog, Ctrl+H ShowReplaceDialog, Ctrl+G
		// ShowGotoLineDialog; Ctrl+Space (Alt+Right) CompleteWord, Ctrl+K,L ListMembers, Ctrl+K,I
		// QuickInfo, Ctrl+Shift+Space ParameterInfo, Ctrl+K,X ListSnippets.

		public void ShowFindDialog()
		{
			if (searchDialog != null)
			{
				searchDialog.Show(this, false, false);
			}
		}

		public void ShowReplaceDialog()
		{
			if (searchDialog != null)
			{
				searchDialog.Show(this, true, false);
			}
		}

		/// <summary>Asks for a line number (1-based) and moves the caret there.</summary>
		public void ShowGotoLineDialog()
		{
			if (replaceDialog == null)
			{
				return;
			}
			int line = Caret.Y + 1;
			if (replaceDialog.Prompt(this, Lines().Count, ref line) == DialogResult.OK)
			{
				MoveCaret(0, line - 1);
			}
		}

		public void CompleteWord()
		{
			RequestCompletion(ParseStage.CompleteWord, '\0', 1);
		}

		public void ListMembers()
		{
			RequestCompletion(ParseStage.ListMembers, '\0', 1);
		}

		public void QuickInfo()
		{
			RequestCompletion(ParseStage.QuickInfo, '\0', 1);
		}

		public void ParameterInfo()
		{
			RequestCompletion(ParseStage.ParameterInfo, '\0', 1);
		}

		public void ListSnippets()
		{
			RequestCompletion(ParseStage.ListSnippets, '\0', 1);
		}

		private AutoCompleteBox completionBox;
		private HintPopup hintBox;

		/// <summary>
		/// Asks the parser what to offer at the caret - after a typed character (trigger 0) or a
		/// command - and shows it: a list to pick from, or a hint when the parser marks it a
		/// tooltip. Listeners of AddSelectionChanged see the request first.
		/// </summary>
		public CompletionRequest RequestCompletion(ParseStage stage, char typed, int trigger)
		{
			ISyntaxDocument document = lexer as ISyntaxDocument;
			if (document == null)
			{
				return null;
			}
			CompletionRequest request = new CompletionRequest();
			request.b = typed;
			request.c = trigger;
			request.Stage = stage;
			request.Position = Caret;
			request.StartPosition = Caret;
			if (selectionChanged != null)
			{
				selectionChanged(this, request);
			}
			// The parser works on its last parse of the text: a pending parse is done first.
			source.ReparseNow();
			document.Attach(Lines().NameAt(request.Position.Y), request.Position, request);
			if (request.Items == null || ((ICollection)request.Items).Count == 0)
			{
				return request;
			}
			Point start = TextToScreen(request.StartPosition);
			start.Y += Math.Max(painter.LineHeight, 1);
			ToolWindowBase window;
			if (request.IsTooltip)
			{
				if (hintBox == null)
					hintBox = new HintPopup(this);
				window = hintBox;
			}
			else
			{
				if (completionBox == null)
				{
					completionBox = new AutoCompleteBox(this);
					// Enter, a double click or the list's Select() choose the item; Escape closes.
					((IEditableItem)completionBox).AddEditorEvent(new EditorEventHandler(OnCompletionClosed));
					completionBox.GetListBox().DoubleClick += delegate { ((IEditableItem)completionBox).Select(); };
				}
				window = completionBox;
				completion = request;
			}
			window.Owner = request.Items;
			// The popup sizes itself, stays on the screen and closes on a click outside it.
			((IEditableItem)window).MoveTo(PointToScreen(start));
			return request;
		}

		private CompletionRequest completion;

		/// <summary>
		/// The completion list closed: a chosen item replaces the word that starts where the list
		/// was asked for (after "x." the column typed so far, and its rest right of the caret).
		/// </summary>
		private void OnCompletionClosed(object sender, AlertMessageHandler e)
		{
			CompletionRequest request = completion;
			completion = null;
			if (!e.Accepted || request == null || readOnlyView || e.Index < 0 || e.Index >= ((ICollection)request.Items).Count)
			{
				return;
			}
			Point start = request.StartPosition;
			string line = Lines().NameAt(start.Y);
			int end = Caret.Y == start.Y ? Math.Max(Caret.X, start.X) : start.X;
			while (end < line.Length && (char.IsLetterOrDigit(line[end]) || line[end] == '_'))
			{
				end++;
			}
			selection.CommandPointSelection(SelectionType.Stream, start, new Point(end, start.Y));
			((ICaretHost)source).SetCaretPosition(new Point(end, start.Y));
			selection.CommandInsertText(request.Items.Names()[e.Index]);
			modified = true;
			ScrollToCaret();
			OnTextChanged(EventArgs.Empty);
			Focus();
		}

		/// <summary>The completion list now shown, or null.</summary>
		public AutoCompleteBox CompletionBox()
		{
			return completionBox != null && completionBox.Visible ? completionBox : null;
		}

		#endregion

		#region Snippet fields

		// Tab and Shift+Tab move between the fields of an inserted snippet (the document's linked
		// spans) while the caret is in one; otherwise they indent and outdent.

		public bool NextSnippetField(Point caret)
		{
			return MoveToSnippetField(caret, 1);
		}

		public bool PreviousSnippetField(Point caret)
		{
			return MoveToSnippetField(caret, -1);
		}

		private static int Compare(Point a, Point b)
		{
			return a.Y != b.Y ? a.Y.CompareTo(b.Y) : a.X.CompareTo(b.X);
		}

		private bool MoveToSnippetField(Point caret, int step)
		{
			TextEditor editor = source as TextEditor;
			SpanCollection fields = editor == null ? null : editor.CanUndo();
			if (fields == null || fields.Count == 0)
			{
				return false;
			}
			int current = -1;
			for (int i = 0; i < fields.Count; i++)
			{
				Extent field = (Extent)fields[i];
				if (Compare(field.a(), caret) <= 0 && Compare(caret, field.b()) <= 0)
				{
					current = i;
					break;
				}
			}
			if (current < 0)
			{
				return false;
			}
			Extent target = (Extent)fields[(current + step + fields.Count) % fields.Count];
			selection.CommandPointSelection(SelectionType.Stream, target.a(), target.b());
			((ICaretHost)source).SetCaretPosition(new Point(target.b().X, target.b().Y));
			Invalidate();
			return true;
		}

		#endregion

		#region Settings the settings dialog reads and applies

		private int indentSize = EditorDefaults.DefaultTabCount;

		/// <summary>The indent step the settings dialog shows and applies.</summary>
		public int IndentSize()
		{
			return indentSize;
		}

		public void SetIndentSize(int value)
		{
			indentSize = value;
		}

		public bool ShowLineNumbers()
		{
			return gutter is GutterControl && ((GutterControl)gutter).GetShowLineNumbers();
		}

		public void SetShowLineNumbers(bool value)
		{
			if (gutter is GutterControl)
			{
				((GutterControl)gutter).SetShowLineNumbers(value);
			}
			Invalidate();
		}

		public void SetShowIndentGuides(bool value)
		{
			showIndentGuides = value;
			Invalidate();
		}

		#endregion

		#region Split bars

		// RichTextScrollManager shows a split bar beside each scroll bar while splitting is
		// allowed; pressing it makes the splitter that the user then drags.
		private bool allowSplit;
		private Splitter verticalSplitter;
		private Splitter horizontalSplitter;

		public bool AllowVerticalSplit()
		{
			return allowSplit;
		}

		public bool AllowHorizontalSplit()
		{
			return allowSplit;
		}

		public void CreateVerticalSplitter()
		{
			if (verticalSplitter == null)
			{
				verticalSplitter = new Splitter();
				verticalSplitter.Dock = DockStyle.Top;
				Controls.Add(verticalSplitter);
			}
		}

		public void CreateHorizontalSplitter()
		{
			if (horizontalSplitter == null)
			{
				horizontalSplitter = new Splitter();
				horizontalSplitter.Dock = DockStyle.Left;
				Controls.Add(horizontalSplitter);
			}
		}

		public Splitter VerticalSplitter()
		{
			return verticalSplitter;
		}

		public Splitter HorizontalSplitter()
		{
			return horizontalSplitter;
		}

		#endregion

		#region Zoom

		public void ZoomIn()
		{
			ZoomBy(1);
		}

		public void ZoomOut()
		{
			ZoomBy(-1);
		}

		private void ZoomBy(int step)
		{
			if (zoomLocked)
			{
				return;
			}
			if (zoomBaseSize == 0)
			{
				zoomBaseSize = Font.Size;
			}
			Font = new Font(Font.FontFamily, Math.Max(Font.Size + step * EditorDefaults.ZoomStep, 1), Font.Style);
		}

		public void ZoomAt(int x, int y)
		{
			ZoomIn();
			ScrollToPoint(ToDocumentCoords(x, y));
		}

		public Size ZoomAtPoint(Point position)
		{
			ZoomAt(position.X, position.Y);
			return new Size(painter.CharWidth, painter.LineHeight);
		}

		public void ZoomReset()
		{
			if (zoomBaseSize != 0)
			{
				Font = new Font(Font.FontFamily, zoomBaseSize, Font.Style);
			}
		}

		/// <summary>Makes the font as large as lets the longest line fit the width.</summary>
		public void ZoomFit()
		{
			int longest = Math.Max(displayLines.k(), 1);
			while (!zoomLocked && Font.Size > 1 && longest * Math.Max(painter.CharWidth, 1) > GetClientBounds().Width)
			{
				ZoomOut();
			}
		}

		public void ZoomToSelection()
		{
			ScrollToPoint(selection.CommandBounds().Location);
		}

		public bool IsZoomLocked()
		{
			return zoomLocked;
		}

		public void SetZoomLocked(bool value)
		{
			zoomLocked = value;
		}

		#endregion

		#region Grid state

		bool IGridState.IsReadOnly()
		{
			return readOnlyView;
		}

		public bool TryMoveTo(int row, int column)
		{
			if (row < 0 || row >= Lines().Count)
			{
				return false;
			}
			MoveCaret(column, row);
			return true;
		}

		public int GetRowCount()
		{
			return Lines().Count;
		}

		public void Reset2()
		{
			ResetScroll();
			selection.ClearSelection();
		}

		public bool get_IsDirty()
		{
			return modified;
		}

		public void set_IsDirty(bool value)
		{
			modified = value;
		}

		public bool get_IsLocked()
		{
			return updateDepth > 0;
		}

		public void set_IsLocked(bool value)
		{
			if (value)
				BeginUpdate();
			else
				EndUpdate();
		}

		/// <summary>The width that lines wrap at, in pixels.</summary>
		public int get_Zoom()
		{
			return wrapAtMargin ? margin.Width * Math.Max(painter.CharWidth, 1) : GetClientBounds().Width;
		}

		#endregion

		#region Files

		public string get_SourcePath()
		{
			return sourcePath;
		}

		public void set_SourcePath(string value)
		{
			sourcePath = value;
		}

		public bool LoadFromPath(string path, ReadMode mode)
		{
			return LoadFromPathWithEncoding(path, mode, Encoding.Default);
		}

		public bool LoadFromPathWithEncoding(string path, ReadMode mode, Encoding encoding)
		{
			sourcePath = path;
			return AfterLoad(((ITextSource)Lines()).Load(path, encoding));
		}

		public bool LoadFromReader(TextReader reader, ReadMode mode)
		{
			return AfterLoad(((ITextSource)Lines()).LoadFromReader(reader));
		}

		public bool LoadFromStream(Stream stream, ReadMode mode)
		{
			return AfterLoad(((ITextSource)Lines()).Load(stream));
		}

		public bool LoadFromStreamWithEncoding(Stream stream, ReadMode mode, Encoding encoding)
		{
			return AfterLoad(((ITextSource)Lines()).Load(stream, encoding));
		}

		private bool AfterLoad(bool loaded)
		{
			if (loaded)
			{
				modified = false;
				ResetScroll();
				if (this.loaded != null)
				{
					this.loaded(this, EventArgs.Empty);
				}
				OnTextChanged(EventArgs.Empty);
			}
			return loaded;
		}

		public void Save()
		{
			if (string.IsNullOrEmpty(sourcePath))
			{
				SaveAs();
				return;
			}
			WriteToPath(sourcePath);
		}

		public void SaveAs()
		{
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.FileName = sourcePath;
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					sourcePath = dialog.FileName;
					WriteToPath(sourcePath);
				}
			}
		}

		public void WriteToStream(Stream stream)
		{
			((IFileSaver)Lines()).SaveToStream(stream, ReadMode.Auto);
		}

		public void WriteToWriter(TextWriter writer)
		{
			((IFileSaver)Lines()).SaveToWriter(writer, ReadMode.Auto);
		}

		public void WriteToPath(string path)
		{
			if (((IFileSaver)Lines()).SaveToPath(path, ReadMode.Auto))
			{
				modified = false;
			}
		}

		public void WriteStreamCopy(Stream stream)
		{
			MemoryStream copy = new MemoryStream();
			WriteToStream(copy);
			copy.WriteTo(stream);
		}

		public void ReadFromReader(TextReader reader)
		{
			LoadFromReader(reader, ReadMode.Auto);
		}

		public void ExportToPath(string path)
		{
			WriteToPath(path);
		}

		public void set_AutoSave(bool value)
		{
			autoSave = value;
		}

		public void set_Backup(bool value)
		{
			backup = value;
		}

		private bool autoSave;
		private bool backup;

		public IPrintLayout[] GetPages()
		{
			IPrintLayout[] result = new IPrintLayout[pages == null ? 0 : pages.ItemCount()];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = pages.GetItem(i);
			}
			return result;
		}

		#endregion

		#region Syntax items, lookup, colours and events

		public void CopyItem(ISyntaxCollection item)
		{
			CopyItemAt(item, Caret);
		}

		/// <summary>Puts the item's text on the clipboard.</summary>
		public void CopyItemAt(ISyntaxCollection item, Point position)
		{
			if (item != null)
			{
				Clipboard.SetText(item.ToString());
			}
		}

		public void PasteItem(ISyntaxCollection item)
		{
			PasteItemAt(item, Caret);
		}

		/// <summary>Inserts the item's text at a position.</summary>
		public void PasteItemAt(ISyntaxCollection item, Point position)
		{
			if (item != null && !readOnlyView)
			{
				((ICaretHost)source).SetCaretPosition(new Point(position.X, position.Y));
				selection.CommandInsertText(item.ToString());
				OnTextChanged(EventArgs.Empty);
			}
		}

		public bool HitTest(Point position)
		{
			return GetClientBounds().Contains(position);
		}

		/// <summary>The characters that end a word for the document's lines.</summary>
		public void SetDelimiters(char[] delimiters)
		{
			((ITextScanner)Lines()).Buffer(delimiters);
		}

		public string GetLineText(int index)
		{
			return Lines().NameAt(index);
		}

		public void AddSelectionChanged(SelectionChangedHandler handler)
		{
			selectionChanged = (SelectionChangedHandler)Delegate.Combine(selectionChanged, handler);
		}

		public void RemoveSelectionChanged(SelectionChangedHandler handler)
		{
			selectionChanged = (SelectionChangedHandler)Delegate.Remove(selectionChanged, handler);
		}

		/// <summary>Looks a key up in the name=value lines set through the separators.</summary>
		public bool TryGetValue(string key, out string value)
		{
			value = (string)lookup[key];
			return value != null;
		}

		public void SetSeparators(char[] separators)
		{
			lookupSeparators = separators;
			lookup.Clear();
			for (int i = 0; i < Lines().Count; i++)
			{
				string line = Lines().NameAt(i);
				int at = line.IndexOfAny(separators);
				if (at > 0)
				{
					lookup[line.Substring(0, at).Trim()] = line.Substring(at + 1).Trim();
				}
			}
		}

		public void set_CaseSensitive(bool value)
		{
			Hashtable table = new Hashtable(value ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase);
			foreach (DictionaryEntry entry in lookup)
			{
				table[entry.Key] = entry.Value;
			}
			lookup = table;
		}

		public void AddTokenChanged(TokenChangedHandler handler)
		{
			tokenChanged = (TokenChangedHandler)Delegate.Combine(tokenChanged, handler);
		}

		public void RemoveTokenChanged(TokenChangedHandler handler)
		{
			tokenChanged = (TokenChangedHandler)Delegate.Remove(tokenChanged, handler);
		}

		void IColorScheme.set_BackColor(Color value)
		{
			BackColor = value;
		}

		void IColorScheme.set_ForeColor(Color value)
		{
			ForeColor = value;
		}

		void IColorScheme.set_SelectionColor(Color value)
		{
			selection.SetCommandBackColor(value);
		}

		void IColorScheme.set_LineColor(Color value)
		{
			lineSeparator.Tint = value;
		}

		public void AddClick(EventHandler handler)
		{
			Click += handler;
		}

		public void RemoveClick(EventHandler handler)
		{
			Click -= handler;
		}

		public void AddChanged(EventHandler handler)
		{
			TextChanged += handler;
		}

		public void RemoveChanged(EventHandler handler)
		{
			TextChanged -= handler;
		}

		public void AddLoaded(EventHandler handler)
		{
			loaded = (EventHandler)Delegate.Combine(loaded, handler);
		}

		public void RemoveLoaded(EventHandler handler)
		{
			loaded = (EventHandler)Delegate.Remove(loaded, handler);
		}

		public void AddClosed(EventHandler handler)
		{
			closed = (EventHandler)Delegate.Combine(closed, handler);
		}

		public void RemoveClosed(EventHandler handler)
		{
			closed = (EventHandler)Delegate.Remove(closed, handler);
		}

		public void AddViewListener(LayoutChangeEventHandler handler)
		{
			viewListener = (LayoutChangeEventHandler)Delegate.Combine(viewListener, handler);
		}

		public void RemoveViewListener(LayoutChangeEventHandler handler)
		{
			viewListener = (LayoutChangeEventHandler)Delegate.Remove(viewListener, handler);
		}

		public void AddViewChanged(EventHandler handler)
		{
			viewChanged = (EventHandler)Delegate.Combine(viewChanged, handler);
		}

		public void RemoveViewChanged(EventHandler handler)
		{
			viewChanged = (EventHandler)Delegate.Remove(viewChanged, handler);
		}

		public void AddViewPaint(PaintEventHandler handler)
		{
			Paint += handler;
		}

		public void RemoveViewPaint(PaintEventHandler handler)
		{
			Paint -= handler;
		}

		/// <summary>The document or its parser changed: the view is laid out and painted again.</summary>
		public void OnEvent(object sender, EventArgs e)
		{
			// An edit at the source's caret: the display lines track their widest line (the
			// horizontal scroll range) and drop collapsed sections the edit cuts into.
			SyntaxChangeEventArgs change = e as SyntaxChangeEventArgs;
			if (change != null && displayLines is TextBuffer)
			{
				Point at = ((ICaretHost)source).CaretPosition();
				((TextBuffer)displayLines).NotifyEdit(change.Kind, at.X, at.Y, change.Start, change.End);
			}
			if (outlining != null && outlining.IsLayoutValid() && lexer is ISyntaxDocument)
			{
				// The parser's outline regions become the display lines' collapsible sections.
				ArrayList regions = new ArrayList();
				((ISyntaxDocument)lexer).MakeInputHintList(regions);
				outlining.ReplaceItems(regions);
			}
			if (updateDepth == 0)
			{
				// The line count may have changed: the scroll bars take the new range.
				if (scrolling != null)
				{
					((RichTextScrollManager)scrolling).get_Redo();
				}
				Invalidate();
			}
			if (viewChanged != null)
			{
				viewChanged(this, e);
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			((RichTextScrollManager)scrolling).get_Redo();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The completion list and hint are popups of this view: they go with it.
				if (completionBox != null)
				{
					completionBox.Dispose();
					completionBox = null;
				}
				if (hintBox != null)
				{
					hintBox.Dispose();
					hintBox = null;
				}
				if (closed != null)
				{
					closed(this, EventArgs.Empty);
				}
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
