/*
 * Keeps an editor's selection as a type (None, Stream or Block), a rectangle in column/line
 * coordinates and an anchor point, and runs commands on it: extending it from caret moves and
 * mouse drags, reading the selected text row by row, deleting, inserting, clipboard transfer, and
 * per-line string transforms such as case changes, indentation and line comments. Nearly every
 * change goes through SetSelection and UpdateSelection, which coerce the type, repaint the old and
 * new painted regions and raise the selection-changed event. BeginEdit and EndEdit nest a counter;
 * while it is above zero, change events are held back, and the outermost EndEdit raises one if the
 * rectangle or type differs from the snapshot taken by the first BeginEdit. A WinForms timer
 * drives mouse drags: each tick reads the cursor and, according to mouseState, moves the caret or
 * extends the selection by character, word or whole line. Most public members are thin
 * ICommandSink bridges to these core routines.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	internal class SelectionController : ICommandSink
	{
		/// <summary>
		/// Each transform delegate is bound once here, so the same instances can be handed to
		/// CommandApplyEdit and CommandApplyEditFlags on every call. The drag timer is created
		/// disabled and only ticks after StartDragTimer.
		/// </summary>
		public SelectionController()
		{
			this.dragAction = new VoidAction(this.UpdateDragCaret);
			this.tabifyTransform = new StringTransform(this.TabifyText);
			this.untabifyTransform = new StringTransform(this.UntabifyText);
			this.indentTransform = new StringTransform(this.IndentText);
			this.outdentTransform = new StringTransform(this.OutdentText);
			this.lowerCaseTransform = new StringTransform(this.LowerCaseText);
			this.upperCaseTransform = new StringTransform(this.UpperCaseText);
			this.capitalizeTransform = new StringTransform(this.CapitalizeText);
			this.removeWhitespaceTransform = new StringTransform(this.RemoveWhitespace);
			this.commentTransform = new StringTransform(this.CommentText);
			this.uncommentTransform = new StringTransform(this.UncommentText);
			this.dragTimer = new Timer();
			this.dragTimer.Enabled = false;
			// The tick interval, in milliseconds, is taken from EditorDefaults.SpaceWidth.
			this.dragTimer.Interval = EditorDefaults.SpaceWidth;
			this.dragTimer.Tick += new EventHandler(this.OnTimerTick);
		}

		/// <summary>
		/// Most members dereference view without a check, so this overload must be used before any
		/// selection work; the parameterless constructor leaves view null.
		/// </summary>
		public SelectionController(IEditorView view) : this()
		{
			this.view = view;
		}

		/// <summary>
		/// The finalizer is the only place the drag timer is disposed; StopDrag only stops it.
		/// </summary>
		~SelectionController()
		{
			this.dragTimer.Dispose();
		}

		/// <summary>
		/// Moves the left edge while the right edge stays put: X=4, Width=6 (Right=10) with left=2
		/// gives X=2, Width=8.
		/// </summary>
		private void SetLeft(ref Rectangle rect, int left)
		{
			int width = rect.Right - left;
			rect.X = left;
			rect.Width = width;
		}

		/// <summary>
		/// Same as SetLeft on the vertical axis: Y=3, Height=5 (Bottom=8) with top=1 gives Y=1,
		/// Height=7.
		/// </summary>
		private void SetTop(ref Rectangle rect, int top)
		{
			int height = rect.Bottom - top;
			rect.Y = top;
			rect.Height = height;
		}

		/// <summary>
		/// Leaves the pair ordered so first &lt;= second; equal values are left as they are.
		/// </summary>
		private void SortPair(ref int first, ref int second)
		{
			if (second < first)
			{
				int num = first;
				first = second;
				second = num;
			}
		}

		/// <summary>
		/// Swaps the two corners: Location becomes the old Location plus Size, and the size is
		/// negated. X=5, Y=3, Width=-2, Height=-1 becomes X=3, Y=2, Width=2, Height=1. In Stream
		/// mode the result may still hold a negative Width, because Left and Right are columns on
		/// different lines.
		/// </summary>
		private void NormalizeRect(ref Rectangle rect, bool unused)
		{
			Point location = rect.Location;
			Point point = rect.Location + rect.Size;
			rect.Location = point;
			rect.Width = location.X - rect.X;
			rect.Height = location.Y - rect.Y;
		}

		/// <summary>
		/// With ViewMode.Default every type becomes None. Stream turns into Block when the Compact
		/// bit is clear and returns at once, without checking Expanded; Block turns into Stream
		/// when the Expanded bit is clear. None and any other type pass through unchanged.
		/// </summary>
		private void CoerceSelectionType(ref SelectionType type)
		{
			if (this.viewMode == ViewMode.Default)
			{
				type = SelectionType.None;
				return;
			}
			switch (type)
			{
			case SelectionType.Stream:
				if ((this.viewMode & ViewMode.Compact) == 0)
				{
					type = SelectionType.Block;
					return;
				}
				break;
			case SelectionType.Block:
				if ((this.viewMode & ViewMode.Expanded) == 0)
				{
					type = SelectionType.Stream;
				}
				break;
			}
		}

		/// <summary>
		/// Rebuilds the selection from anchorPoint to wherever the caret lands after action runs;
		/// action is the caret mover, such as a CommandSlot delegate or UpdateDragCaret. All of it
		/// runs inside BeginEdit/EndEdit, so at most one selection-changed event fires.
		/// </summary>
		private void ExtendSelection(SelectionType oldType, SelectionType newType, Point anchorPoint, VoidAction action)
		{
			Rectangle rectangle = this.CommandBounds();
			int x = anchorPoint.X;
			int y = anchorPoint.Y;
			int x2 = x;
			int y2 = y;
			// Block columns assume every character has the same width, so a proportional font
			// drops the request to Stream before the view mode coerces it.
			if (newType == SelectionType.Block && !this.view.Painter().IsFixedPitch())
			{
				newType = SelectionType.Stream;
			}
			this.CoerceSelectionType(ref newType);
			this.BeginEdit();
			try
			{
				TextBuffer buffer = (TextBuffer)this.view.DisplayLines();
				if (oldType == SelectionType.None || !this.CommandIsPointSelected(anchorPoint))
				{
					rectangle.X = anchorPoint.X;
					rectangle.Y = anchorPoint.Y;
					rectangle.Width = 0;
					rectangle.Height = 0;
				}
				// The anchor is turned into visible (display) coordinates before the action moves
				// the caret, so both block corners are later compared in the same space.
				Point point = buffer.ToVisiblePoint(x, y);
				if (action != null)
				{
					// For a block extension without word wrap, the caret style carries
					// DrawOptions.Grid only while the action runs; the finally block restores the
					// old style even if the action throws.
					if (newType == SelectionType.Block && !this.view.IsWordWrap())
					{
						TextEditor editor = this.view.Source() as TextEditor;
						DrawOptions options = editor.MaxLength();
						try
						{
							editor.SetCaretStyle(options | DrawOptions.Grid);
							action();
						}
						finally
						{
							editor.SetCaretStyle(options);
						}
					}
					else
					{
						action();
					}
				}
				Point point2 = this.view.CaretPosition();
				x2 = point2.X;
				y2 = this.view.CaretPosition().Y;
				// A caret at or past the line count is clamped to column 0 of the line count, one
				// past the last line index.
				if (y2 >= this.view.Lines().Count)
				{
					x2 = 0;
					y2 = this.view.Lines().Count;
				}
				// Block corners are sorted on each axis separately in visible space. Anchor (8,5)
				// with caret (3,2) gives top-left (3,2) and bottom-right (8,5). Both are then
				// mapped back through GetVisiblePoint before the rectangle is built.
				if (newType == SelectionType.Block)
				{
					Point point3 = buffer.ToVisiblePoint(x2, y2);
					if (point3.X < point.X)
					{
						int x3 = point.X;
						point.X = point3.X;
						point3.X = x3;
					}
					if (point3.Y < point.Y)
					{
						int y3 = point.Y;
						point.Y = point3.Y;
						point3.Y = y3;
					}
					point = buffer.GetVisiblePoint(point.X, point.Y, true, false, false);
					point3 = buffer.GetVisiblePoint(point3.X, point3.Y, true, false, false);
					rectangle = new Rectangle(point.X, point.Y, point3.X - point.X, point3.Y - point.Y);
				}
				else
				{
					// Stream extents are the raw caret minus anchor. When the caret lies before
					// the anchor, NormalizeRect moves Location to the earlier point: anchor (10,4)
					// with caret (2,4) gives Width -8, Height 0, which becomes X=2, Width=8.
					rectangle = new Rectangle(x, y, x2 - x, y2 - y);
					if (rectangle.Height < 0 || (rectangle.Width < 0 && rectangle.Height == 0))
					{
						this.NormalizeRect(ref rectangle, false);
					}
				}
				// The old selection region is repainted before it is replaced, but only when no
				// document update is open; the region is disposed here after use.
				if (this.view.Source().UpdateDepth() == 0 && !this.IsEmptySelection())
				{
					Region region = this.GetSelectionRegion(this.CommandSelectionType(), this.CommandBounds());
					if (region != null)
					{
						((ChartModel)this.view).Invalidate(region);
						region.Dispose();
					}
				}
				// startWrapped and endWrapped take buffer.Buffer() only when the caret sits on the
				// matching corner. TextToScreen, GetVisiblePointNoWrap and SelectionRegion later
				// read these flags for that corner.
				if (newType != SelectionType.None)
				{
					if (rectangle.Location == this.view.CaretPosition())
					{
						this.startWrapped = buffer.Buffer();
					}
					if (this.view.CaretPosition() == new Point(rectangle.Right, rectangle.Bottom))
					{
						this.endWrapped = buffer.Buffer();
					}
				}
				this.SetSelection(newType, rectangle);
			}
			finally
			{
				this.EndEdit();
			}
		}

		/// <summary>
		/// Re-anchors first: with keepAnchor true the anchor stays if the caret is at one end of
		/// the current selection. Then the selection is extended with the current type as the old
		/// type.
		/// </summary>
		private void RunSelectionCommand(SelectionType type, VoidAction action)
		{
			this.ExtendToCaret(true);
			this.ExtendSelection(this.selectionType, type, this.anchor, action);
		}

		/// <summary>
		/// The selection's start corner when a selection exists, otherwise the caret.
		/// </summary>
		private Point SelectionStart()
		{
			if (!this.IsEmptySelection())
			{
				return this.selectionRect.Location;
			}
			return this.view.CaretPosition();
		}

		/// <summary>
		/// Only with ExportOptions.Option11 set and a span found around point. If the anchor is not
		/// inside that same span, X snaps to the span's far edge in the drag direction: forward
		/// drags go to num2+1, backward drags to num. Anchor (3,0) with point (12,0) in span 10..14
		/// gives X=15.
		/// </summary>
		private Point SnapToWord(Point point)
		{
			Point result = point;
			int num = 0;
			int num2 = 0;
			if ((this.CommandBinding() & ExportOptions.Option11) != 0 && ((ITextScanner)this.view.Lines()).FindSpanAt(point.Y, point.X, out num, out num2))
			{
				if (point.Y != this.anchor.Y || this.anchor.X < num || this.anchor.X > num2)
				{
					bool flag = point.Y > this.anchor.Y || (point.Y == this.anchor.Y && point.X >= this.anchor.X);
					result.X = (flag ? (num2 + 1) : num);
				}
			}
			return result;
		}

		/// <summary>
		/// Acts only in the Zoom3 state. The point is first clamped by the caret host, under the
		/// Grid caret style when the selection is Block, and then moved to the start of its span or
		/// one past its end.
		/// </summary>
		private void SnapDragPoint(ref Point point, bool toEnd)
		{
			if (this.mouseState == ZoomLevel2.Zoom3)
			{
				if (this.selectionType == SelectionType.Block)
				{
					TextEditor editor = this.view.Source() as TextEditor;
					DrawOptions options = editor.MaxLength();
					try
					{
						editor.SetCaretStyle(options | DrawOptions.Grid);
						editor.ClampCaret(ref point);
					}
					finally
					{
						editor.SetCaretStyle(options);
					}
				}
				else
				{
					((ICaretHost)this.view.Source()).ClampCaret(ref point);
				}
				int num;
				int num2;
				if (((ITextScanner)this.view.Lines()).FindSpanAt(point.Y, point.X, out num, out num2))
				{
					point.X = (toEnd ? (num2 + 1) : num);
				}
			}
		}

		/// <summary>
		/// This is the dragAction that ExtendSelection runs. It moves the caret to the snapped drag
		/// point, and ExtendSelection then reads the caret back as the new selection end.
		/// </summary>
		private void UpdateDragCaret()
		{
			Point point = this.SnapToWord(this.dragPoint);
			this.SnapDragPoint(ref point, this.dragForward);
			if (this.selectionType == SelectionType.Block)
			{
				TextEditor editor = this.view.Source() as TextEditor;
				DrawOptions options = editor.MaxLength();
				try
				{
					editor.SetCaretStyle(options | DrawOptions.Grid);
					((ICaretHost)this.view).SetCaretPosition(point);
				}
				finally
				{
					editor.SetCaretStyle(options);
				}
			}
			else
			{
				((ICaretHost)this.view).SetCaretPosition(point);
			}
		}

		/// <summary>
		/// Each maximal run of spaces is replaced by CreateIndent, given the run length and
		/// StartsWithAt measured at the run's start; every other character is copied as is. For "a
		/// b" the run starts at 1 with length 3. The result is built by repeated string
		/// concatenation.
		/// </summary>
		private string TabifyText(string text)
		{
			string result = string.Empty;
			int i = 0;
			while (i < text.Length)
			{
				if (text[i] == ' ')
				{
					int j;
					for (j = i; j + 1 < text.Length && text[j + 1] == ' '; j++)
					{
					}
					result += ((TextBuffer2)this.view.Lines()).CreateIndent(j - i + 1, ((ITextBuffer)this.view.Lines()).StartsWithAt(text, i), false);
					i = j + 1;
				}
				else
				{
					result += text[i].ToString();
					i++;
				}
			}
			return result;
		}

		private string UntabifyText(string text)
		{
			return ((ITextBuffer)this.view.Lines()).Extract(text);
		}

		/// <summary>
		/// Adds a tab when lines.IsDirty() is false; otherwise adds a run of spaces whose length is
		/// IndexOfChar(0).
		/// </summary>
		private string IndentText(string text)
		{
			IDocumentNodes lines = this.view.Lines();
			string prefix;
			if (!lines.IsDirty())
			{
				prefix = "\t";
			}
			else
			{
				prefix = new string(' ', ((ITextBuffer)lines).IndexOfChar(0));
			}
			return prefix + text;
		}

		/// <summary>
		/// Removes at most num leading whitespace characters, where num is IndexOfChar(0) when the
		/// lines are dirty and 1 otherwise, and stops at the first non-whitespace. With num=4, "
		/// x" loses its 2 spaces; with num=1, "\t\tfoo" loses one tab. An empty string is returned
		/// unchanged.
		/// </summary>
		private string OutdentText(string text)
		{
			if (text != string.Empty)
			{
				IDocumentNodes lines = this.view.Lines();
				int num = lines.IsDirty() ? ((ITextBuffer)lines).IndexOfChar(0) : 1;
				string head = text.Substring(0, Math.Min(num, text.Length));
				num = head.Length;
				num -= head.TrimStart(null).Length;
				if (num > 0)
				{
					text = text.Remove(0, num);
				}
			}
			return text;
		}

		/// <summary>
		/// ToLower and ToUpper use the current culture.
		/// </summary>
		private string LowerCaseText(string text)
		{
			return text.ToLower();
		}

		private string UpperCaseText(string text)
		{
			return text.ToUpper();
		}

		/// <summary>
		/// Lower-cases everything, then upper-cases each non-delimiter that is either first or
		/// follows a delimiter, as the scanner's IsDelimiter decides. If space is a delimiter,
		/// "hELLO world" becomes "Hello World".
		/// </summary>
		private string CapitalizeText(string text)
		{
			char[] array = text.ToLower().ToCharArray();
			IDocumentNodes lines = this.view.Lines();
			for (int j = 0; j < array.Length; j++)
			{
				bool flag = !((ITextScanner)lines).IsDelimiter(array[j]);
				if (j != 0)
				{
					flag = (flag && ((ITextScanner)lines).IsDelimiter(array[j - 1]));
				}
				if (flag)
				{
					array[j] = char.ToUpper(array[j]);
				}
			}
			return new string(array);
		}

		/// <summary>
		/// Removes spaces and tabs only; other whitespace such as line breaks stays. Empty input
		/// gives an empty result.
		/// </summary>
		private string RemoveWhitespace(string text)
		{
			string result = string.Empty;
			string source = text;
			for (int i = 0; i < source.Length; i++)
			{
				char c = source[i];
				if (c != ' ' && c != '\t')
				{
					result += c.ToString();
				}
			}
			return result;
		}

		/// <summary>
		/// The prefix is the syntax document's get_Title(). With no ISyntaxDocument lexer, or an
		/// empty prefix, the text is returned unchanged.
		/// </summary>
		private string CommentText(string text)
		{
			if (this.view.Lexer() is ISyntaxDocument)
			{
				string prefix = ((ISyntaxDocument)this.view.Lexer()).get_Title();
				if (prefix != string.Empty)
				{
					return prefix + text;
				}
			}
			return text;
		}

		/// <summary>
		/// The first occurrence of the prefix is removed only if it starts inside the leading
		/// whitespace. With "//", "  //x" becomes "  x", but "x //y" is left alone because the
		/// index 2 lies past 0 leading whitespace characters.
		/// </summary>
		private string UncommentText(string text)
		{
			if (this.view.Lexer() is ISyntaxDocument)
			{
				string prefix = ((ISyntaxDocument)this.view.Lexer()).get_Title();
				if (prefix != string.Empty)
				{
					int num = text.IndexOf(prefix);
					if (num >= 0 && num <= text.Length - text.TrimStart(new char[0]).Length)
					{
						return text.Remove(num, prefix.Length);
					}
				}
			}
			return text;
		}

		/// <summary>
		/// The caller owns the returned Region and disposes it; it may be null.
		/// </summary>
		private Region GetSelectionRegion(SelectionType type, Rectangle rect)
		{
			return ((ChartModel)this.view).SelectionRegion(type, rect, this.startWrapped, this.endWrapped);
		}

		/// <summary>
		/// The end is exclusive and clamped to the string length: "abcdef" with 2..4 gives "cd",
		/// and with end int.MaxValue gives "cdef". A start at or past the length gives an empty
		/// string.
		/// </summary>
		private string SubstringRange(string text, int start, int end)
		{
			if (start >= text.Length)
			{
				return string.Empty;
			}
			if (end < text.Length)
			{
				return text.Substring(start, end - start);
			}
			return text.Substring(start);
		}

		/// <summary>
		/// Same clamping as the string overload; each short becomes one char of the result.
		/// </summary>
		private string SubstringRange(short[] data, int start, int end)
		{
			if (start >= data.Length)
			{
				return string.Empty;
			}
			char[] array = new char[Math.Min(end, data.Length) - start];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = (char)data[i + start];
			}
			return new string(array);
		}

		/// <summary>
		/// Appends this document line's selected segments to segments and returns the list's total
		/// count, including entries added before. Stream adds one segment: the first line runs from
		/// Left, the last line ends at Right, and int.MaxValue stands for the end of the line.
		/// Block walks every visible row of the line, which is more than one under word wrap, and
		/// maps each row's range from TryGetLineRange back to this line.
		/// </summary>
		private int GetLineSegments(int line, ArrayList segments)
		{
			switch (this.selectionType)
			{
			case SelectionType.Stream:
				if (line <= this.selectionRect.Bottom && line >= this.selectionRect.Top)
				{
					int start;
					int end;
					if (line == this.selectionRect.Top)
					{
						if (line == this.selectionRect.Bottom)
						{
							start = this.selectionRect.Left;
							end = this.CommandBounds().Right;
						}
						else
						{
							start = this.selectionRect.Left;
							end = int.MaxValue;
						}
					}
					else if (line == this.selectionRect.Bottom)
					{
						start = 0;
						end = this.selectionRect.Right;
					}
					else
					{
						start = 0;
						end = int.MaxValue;
					}
					segments.Add(new Segment(start, line, end, line));
				}
				break;
			case SelectionType.Block:
			{
				TextBuffer buffer = (TextBuffer)this.view.DisplayLines();
				Point point = buffer.ToVisiblePoint(0, line);
				for (int i = point.Y; i <= buffer.ToVisiblePoint(this.view.Lines().CountAt(line), line).Y; i++)
				{
					int start;
					int end;
					if (this.TryGetLineRange(i, out start, out end, false))
					{
						Point point2 = buffer.GetPointAtLine(start, i);
						Point point3 = buffer.GetVisiblePoint(end, i, false, false, true);
						if (line >= point2.Y && line <= point3.Y)
						{
							if (line == point2.Y)
							{
								if (line == point3.Y)
								{
									start = point2.X;
									end = point3.X;
								}
								else
								{
									start = point2.X;
									end = int.MaxValue;
								}
							}
							else if (line == point3.Y)
							{
								start = 0;
								end = point3.X;
							}
							else
							{
								start = 0;
								end = int.MaxValue;
							}
							segments.Add(new Segment(start, line, end, line));
						}
					}
				}
				break;
			}
			}
			return segments.Count;
		}

		/// <summary>
		/// For rows after the first, Block calls UpdateBlockSelection; other types move the caret
		/// to column 0 of the next line. The text is then written with ReadLine. The returned
		/// length lets InsertTextAs step the caret back before the next block row.
		/// </summary>
		private int InsertLine(SelectionType type, string text, bool newLine)
		{
			if (newLine)
			{
				if (type == SelectionType.Block)
				{
					this.view.UpdateBlockSelection();
				}
				else
				{
					((IDocumentOptions)this.view.Source()).IsReadOnly();
					((ICaretHost)this.view).ExtendCaretTo(0, this.view.CaretPosition().Y + 1);
				}
			}
			((IDocumentOptions)this.view.Source()).ReadLine(text);
			return text.Length;
		}

		/// <summary>
		/// The command table whose CommandSlot delegates are the caret movers handed to
		/// RunSelectionCommand.
		/// </summary>
		private EditorCommands Commands()
		{
			return ((KeyBindingMap)this.view.KeyBindings()).Commands;
		}

		/// <summary>
		/// Measures a string of level tab characters through StartsWithAt, passing level as the
		/// second argument.
		/// </summary>
		private int IndentWidth(int level)
		{
			return ((ITextBuffer)this.view.Lines()).StartsWithAt(new string('\t', level), level);
		}

		/// <summary>
		/// Runs only outside edits: SetSelection calls it when updateCount is 0, and EndEdit calls
		/// it when the outermost edit closes with a change. The sender is this controller.
		/// </summary>
		protected internal void OnSelectionChanged()
		{
			((ChartModel)this.view).DisplayLines();
			if (this.selectionChanged != null)
			{
				this.selectionChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The plain selected text always goes on the data object. With Option16, a temporary
		/// TextBuffer2 formatted by the view saves the same text, and the output is added under
		/// TextDataFormat.Rtf. The selection type is stored under DataFormats.Serializable so
		/// PasteText can restore Block pastes, and SetDataObject with true keeps the data after the
		/// application exits.
		/// </summary>
		protected void CopyToClipboard()
		{
			DataObject dataObject = new DataObject();
			string text = this.CommandLabel();
			if (text != string.Empty)
			{
				dataObject.SetText(text);
				if ((this.options & ExportOptions.Option16) != 0)
				{
					TextBuffer2 buffer = new TextBuffer2((TextEditor)null);
					buffer.Formatter(this.view);
					buffer.SetText(text, this.view.Source().ClearSelectionRects() ? this.SelectedTextRaw() : null);
					StringWriter stringWriter = new StringWriter();
					try
					{
						buffer.SaveToWriter(stringWriter, ReadMode.Text);
						text = stringWriter.ToString();
						if (text != string.Empty)
						{
							dataObject.SetText(text, TextDataFormat.Rtf);
						}
					}
					finally
					{
						stringWriter.Close();
					}
				}
			}
			else
			{
				dataObject.SetData(text);
			}
			if (this.CommandSelectionType() != SelectionType.None)
			{
				dataObject.SetData(DataFormats.Serializable, this.CommandSelectionType());
			}
			Clipboard.SetDataObject(dataObject, true);
		}

		/// <summary>
		/// Reads the modifier keys at the moment of the call; drag ticks use it to choose Block
		/// over Stream.
		/// </summary>
		protected bool IsAltPressed()
		{
			return (Control.ModifierKeys & Keys.Alt) != Keys.None;
		}

		/// <summary>
		/// Does nothing unless the type or rectangle differs. Option1 or an invalid rectangle
		/// forces None, and None resets the rectangle to Empty and clears both wrap flags. The old
		/// region is taken before the fields change and joined with the new one, so a single
		/// invalidate repaints both; with a document update open, nothing is repainted.
		/// </summary>
		protected void UpdateSelection(ref SelectionType type, SelectionType newType, ref Rectangle rect, Rectangle newRect, ref bool changed)
		{
			changed = false;
			if (type != newType || rect != newRect)
			{
				bool flag = this.view.Source().UpdateDepth() == 0;
				Region region = flag ? this.GetSelectionRegion(type, rect) : null;
				if ((this.options & ExportOptions.Option1) != 0)
				{
					newType = SelectionType.None;
				}
				else if (this.IsInvalidSelection(newType, newRect))
				{
					newType = SelectionType.None;
				}
				if (newType == SelectionType.None)
				{
					newRect = Rectangle.Empty;
					this.startWrapped = false;
					this.endWrapped = false;
				}
				changed = true;
				rect = newRect;
				type = newType;
				if (flag)
				{
					Region region2 = this.GetSelectionRegion(newType, newRect);
					if (region == null)
					{
						region = region2;
					}
					else if (region2 != null)
					{
						region.Union(region2);
						region2.Dispose();
					}
					if (region != null)
					{
						((ChartModel)this.view).Invalidate(region, false);
						region.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Works only for auto-indent languages. With no selection it selects the whole given line;
		/// an empty line gives Width 0 and Height 0, which IsInvalidSelection turns into None, so
		/// the method returns. Each selected line is formatted by the syntax document and given the
		/// smart indent level. Caret and selection are saved as offsets beforehand and restored in
		/// the finally block.
		/// </summary>
		protected void ReindentLines(bool clearModified, bool includeEmpty, int line)
		{
			if (!((TextEditor)this.view.Source()).IsAutoIndentLanguage())
			{
				return;
			}
			if (this.IsEmptySelection())
			{
				this.SetSelection(SelectionType.Stream, new Rectangle(0, line, this.view.Lines().NameAt(line).Length, 0));
			}
			if (this.IsEmptySelection())
			{
				return;
			}
			TextEditor editor = (TextEditor)this.view.Source();
			this.BeginEdit();
			editor.FindBufferIndex(TokenKind.InsertBlock);
			editor.SetBufferSource(editor.ChangeFlags() | PaintFlags.Flag21);
			SelectionType type;
			int start;
			int end;
			int caret;
			this.SaveState((ITextDocument)editor, out type, out start, out end, out caret);
			try
			{
				if (clearModified)
				{
					editor.ClearModified();
				}
				ISyntaxDocument syntax = (ISyntaxDocument)this.view.Source().DocumentMetadata();
				TextBuffer2 lines = (TextBuffer2)this.view.Lines();
				for (int i = this.selectionRect.Top; i <= this.selectionRect.Bottom; i++)
				{
					IEditorSource source = lines.CountAt(i);
					if (source != null)
					{
						string text = source.a();
						string text2 = text.TrimStart(new char[0]);
						// Blank lines are skipped unless includeEmpty is set.
						if (text2 != string.Empty || includeEmpty)
						{
							string text3 = syntax.Format(i, text, source.b());
							int num = text.Length - text2.Length;
							int level = syntax.GetSmartIndent(i, false);
							// Nothing is written when there is no indent level and the formatter
							// left the text as it was.
							if (level >= 0 || text3 != text)
							{
								string text4 = (level >= 0) ? lines.IsInRange(this.IndentWidth(level), 0) : string.Empty;
								// A changed line is rewritten whole, as the new indent plus the
								// trimmed formatted text. When the length is unchanged, RedoStack
								// and BufferSource bracket the write, and the finally block still
								// runs when continue leaves the iteration.
								if (text3 != text)
								{
									bool flag = text3.Length == text.Length;
									if (flag)
									{
										editor.RedoStack();
									}
									try
									{
										editor.MoveCaretTo2(0, i);
										editor.CaretPointAt(int.MaxValue);
										editor.WriteLine(text4 + text3.TrimStart(new char[0]));
										continue;
									}
									finally
									{
										if (flag)
										{
											editor.BufferSource();
										}
									}
								}
								// Reached only with identical text, so level is non-negative here.
								// Only the leading whitespace is replaced, and only when it
								// differs from the computed indent.
								if (text4 != text.Substring(0, num))
								{
									if (num >= 0)
									{
										editor.MoveCaretTo2(0, i);
										editor.CaretPointAt(num);
									}
									editor.WriteLine(text4);
								}
							}
						}
					}
				}
			}
			finally
			{
				// The order matters: restore caret and selection from the saved offsets, close the
				// editor's edit, then close this controller's edit so a single change event fires.
				this.RestoreState((ITextDocument)editor, type, start, end, caret);
				editor.EndEdit();
				this.EndEdit();
			}
		}

		/// <summary>
		/// Every line from Top through Bottom is tested, including the last line of the selection.
		/// </summary>
		private bool HasReadOnlyLines()
		{
			if (!this.IsEmptySelection())
			{
				Rectangle rectangle = this.CommandBounds();
				int top = rectangle.Top;
				while (top <= this.CommandBounds().Bottom)
				{
					// The scan stops at the first line whose option flag is set; CanCut and
					// CanPaste use this result.
					if (((IDocumentOptions)this.view.Source()).IsOptionFlagSet(top))
					{
						return true;
					}
					top++;
				}
			}
			return false;
		}

		protected internal bool CommandPointToLine(Point point)
		{
			Rectangle rectangle = this.view.ViewBounds();
			Rectangle rectangle2 = rectangle;
			rectangle2.Inflate(-this.view.Painter().CharWidth, -this.view.Painter().LineHeight);
			if (this.view.IsWordWrap())
			{
				if (this.view.IsWrapAtMargin())
				{
					if (point.X >= this.view.SnapViewCoords(this.view.Margin().Width, 0).X)
					{
						return point.Y >= rectangle.Top && point.Y <= rectangle.Bottom && (point.Y < rectangle2.Top || point.Y > rectangle2.Bottom);
					}
				}
				else
				{
					return point.Y >= rectangle.Top && point.Y <= rectangle.Bottom && (point.Y < rectangle2.Top || point.Y > rectangle2.Bottom);
				}
			}
			return rectangle.Contains(point) && !rectangle2.Contains(point);
		}

		/// <summary>
		/// Scrolls one axis per call when point is within one line height of the top or bottom, or
		/// one char width of the left or right; vertical is checked first. The step is the pixel
		/// size when Pages().Alignment() is AlignMode.Right and 1 otherwise. Returns true only when
		/// Column or SelectionStart actually changed.
		/// </summary>
		protected internal bool CommandPointToColumn(Point point)
		{
			Rectangle rectangle = this.view.ViewBounds();
			int num = this.view.Scrolling().get_Column();
			int num2 = this.view.Scrolling().get_SelectionStart();
			bool flag = this.view.Pages().Alignment() == AlignMode.Right;
			int t = this.view.Painter().LineHeight;
			int s = this.view.Painter().CharWidth;
			if (point.Y - t < rectangle.Top)
			{
				IScrollableText scroll = this.view.Scrolling();
				scroll.set_SelectionStart(scroll.get_SelectionStart() - (flag ? t : 1));
			}
			else if (point.Y + t > rectangle.Bottom)
			{
				IScrollableText scroll2 = this.view.Scrolling();
				scroll2.set_SelectionStart(scroll2.get_SelectionStart() + (flag ? t : 1));
			}
			else if (point.X - s < rectangle.Left)
			{
				IScrollableText scroll3 = this.view.Scrolling();
				scroll3.set_Column(scroll3.get_Column() - (flag ? s : 1));
			}
			else if (point.X + s > rectangle.Right)
			{
				IScrollableText scroll4 = this.view.Scrolling();
				scroll4.set_Column(scroll4.get_Column() + (flag ? s : 1));
			}
			return num != this.view.Scrolling().get_Column() || num2 != this.view.Scrolling().get_SelectionStart();
		}

		/// <summary>
		/// Screen rectangle from the start corner to the end corner; one line height is added so
		/// the last line is covered. Start (16,16) and end (40,48) with a 16-pixel line give
		/// (16,16,24,48). With no selection the result is all zeros.
		/// </summary>
		protected internal Rectangle SelectionBounds()
		{
			if (!this.IsEmptySelection())
			{
				Point point = ((ChartModel)this.view).TextToScreen(this.selectionRect.Location, this.startWrapped);
				Point point2 = ((ChartModel)this.view).TextToScreen(this.selectionRect.Location + this.selectionRect.Size, this.endWrapped);
				return new Rectangle(point.X, point.Y, point2.X - point.X, point2.Y - point.Y + this.view.Painter().LineHeight);
			}
			return new Rectangle(0, 0, 0, 0);
		}

		/// <summary>
		/// Each tick maps the cursor to a text position and acts on mouseState. It passes None as
		/// the old type to ExtendSelection when called by the timer (non-null e) and the current
		/// type when called with null EventArgs.
		/// </summary>
		protected internal void OnTimerTick(object sender, EventArgs e)
		{
			// Zoom0 means no drag is active; an open document update also suppresses the tick.
			if (this.mouseState == ZoomLevel2.Zoom0 || this.view.Source().UpdateDepth() > 0)
			{
				return;
			}
			Point point = this.view.PointToClient(Cursor.Position);
			bool wrapped = false;
			Point result = Point.Empty;
			TextEditor editor = this.view.Source() as TextEditor;
			DrawOptions options = editor.MaxLength();
			try
			{
				// Screen-to-text mapping runs with the Rulers flag removed from the caret style,
				// restored in finally.
				editor.SetCaretStyle(options & ~DrawOptions.Rulers);
				result = ((ChartModel)this.view).ScreenToText(point.X, point.Y, ref wrapped);
			}
			finally
			{
				editor.SetCaretStyle(options);
			}
			// An unchanged position skips the tick, except in Zoom4, which always recomputes its
			// line anchor.
			if (result.Equals(this.dragPoint) && this.mouseState != ZoomLevel2.Zoom4)
			{
				return;
			}
			TextBuffer buffer = this.view.DisplayLines() as TextBuffer;
			switch (this.mouseState)
			{
			// Zoom1 only moves the caret, and only when the cursor is inside the view and outside
			// the edge strip. The IsIndexVisible calls with Text()+1 and Text()-1 bracket every
			// branch, the second one in finally.
			case ZoomLevel2.Zoom1:
				if (this.view.ViewBounds().Contains(point) && !this.CommandPointToLine(point))
				{
					this.BeginEdit();
					buffer.IsIndexVisible(buffer.Text() + 1);
					try
					{
						buffer.SetLogicalXFlag(wrapped);
						((ICaretHost)this.view).SetCaretPosition(result);
					}
					finally
					{
						buffer.IsIndexVisible(buffer.Text() - 1);
						this.EndEdit();
					}
				}
				break;
			// Character drag: the drag point is recorded, and ExtendSelection runs UpdateDragCaret
			// to place the caret; holding Alt asks for Block.
			case ZoomLevel2.Zoom2:
				this.BeginEdit();
				buffer.IsIndexVisible(buffer.Text() + 1);
				try
				{
					this.dragPoint = result;
					buffer.SetLogicalXFlag(wrapped);
					this.ExtendSelection((e != null) ? SelectionType.None : this.selectionType, this.IsAltPressed() ? SelectionType.Block : SelectionType.Stream, this.anchor, this.dragAction);
				}
				finally
				{
					buffer.IsIndexVisible(buffer.Text() - 1);
					this.EndEdit();
				}
				break;
			case ZoomLevel2.Zoom4:
				this.BeginEdit();
				buffer.IsIndexVisible(buffer.Text() + 1);
				try
				{
					buffer.SetLogicalXFlag(wrapped);
					Point lineAnchor = this.anchor;
					if (result.Y < this.anchor.Y)
					{
						lineAnchor = new Point(0, this.anchor.Y + 1);
					}
					else if (result.Y >= this.anchor.Y)
					{
						lineAnchor.X = 0;
					}
					if (result.X != 0)
					{
						lineAnchor.X = 0;
						this.mouseState = ZoomLevel2.Zoom2;
					}
					else if (result.Y >= this.anchor.Y)
					{
						result.Y++;
					}
					if (!this.dragPoint.Equals(result) || !this.anchor.Equals(lineAnchor))
					{
						this.dragPoint = result;
						this.ExtendSelection((e != null) ? SelectionType.None : this.selectionType, this.IsAltPressed() ? SelectionType.Block : SelectionType.Stream, lineAnchor, this.dragAction);
					}
				}
				finally
				{
					buffer.IsIndexVisible(buffer.Text() - 1);
					this.EndEdit();
				}
				break;
			// Word drag. dragForward is computed from the previous drag point before it is
			// overwritten. The anchor snaps to its word's start on forward drags and to one past
			// its end on backward drags, so the anchor word stays fully selected.
			case ZoomLevel2.Zoom3:
				this.BeginEdit();
				buffer.IsIndexVisible(buffer.Text() + 1);
				try
				{
					buffer.SetLogicalXFlag(wrapped);
					this.dragForward = (this.dragPoint.Y > this.anchor.Y || (this.dragPoint.Y == this.anchor.Y && this.dragPoint.X >= this.anchor.X));
					Point wordAnchor = this.anchor;
					this.SnapDragPoint(ref wordAnchor, !this.dragForward);
					this.dragPoint = result;
					this.ExtendSelection((e != null) ? SelectionType.None : this.selectionType, this.IsAltPressed() ? SelectionType.Block : SelectionType.Stream, wordAnchor, this.dragAction);
				}
				finally
				{
					buffer.IsIndexVisible(buffer.Text() - 1);
					this.EndEdit();
				}
				break;
			}
		}

		/// <summary>
		/// line is a visible row. Block selections, and selections on a single row, use the corner
		/// columns. A zero-width block spanning rows selects whole rows (0 to int.MaxValue), except
		/// that the last row stays (0,0) when the column is 0. A multi-row stream runs from the
		/// start column to the line end on the first row, covers middle rows entirely, and runs
		/// from 0 to the end column on the last. nonEmpty also requires end &gt; start.
		/// </summary>
		protected internal bool TryGetLineRange(int line, out int start, out int end, bool nonEmpty)
		{
			bool flag = false;
			start = 0;
			end = 0;
			if (!this.IsEmptySelection())
			{
				TextBuffer buffer = (TextBuffer)this.view.DisplayLines();
				Point point = buffer.GetVisiblePointNoWrap(this.selectionRect.Left, this.selectionRect.Top, this.startWrapped);
				Point point2 = buffer.GetVisiblePointNoWrap(this.selectionRect.Right, this.selectionRect.Bottom, this.endWrapped);
				flag = (line >= point.Y && line <= point2.Y);
				if (flag)
				{
					if (this.selectionType == SelectionType.Block || point.Y == point2.Y)
					{
						start = point.X;
						end = point2.X;
						if (this.selectionType == SelectionType.Block && start == end && point.Y != point2.Y)
						{
							if (start != 0 || line != point2.Y)
							{
								end = int.MaxValue;
							}
							start = 0;
						}
					}
					else if (line == point.Y)
					{
						start = point.X;
						end = int.MaxValue;
					}
					else if (line == point2.Y)
					{
						start = 0;
						end = point2.X;
					}
					else
					{
						start = 0;
						end = int.MaxValue;
					}
					this.SortPair(ref start, ref end);
				}
			}
			return flag && (!nonEmpty || end > start);
		}

		/// <summary>
		/// Tests whether point is an end of the selection, not whether it lies inside. Stream
		/// checks the start and end points. Block accepts any of the four corners in visible space.
		/// With no selection it returns true. ICommandSink callers get IsPointSelected instead.
		/// </summary>
		protected internal bool CommandIsPointSelected(Point point)
		{
			switch (this.selectionType)
			{
			case SelectionType.Stream:
				return (this.selectionRect.Top == point.Y && this.selectionRect.Left == point.X) || (this.selectionRect.Bottom == point.Y && this.selectionRect.Right == point.X);
			case SelectionType.Block:
			{
				TextBuffer buffer = (TextBuffer)this.view.DisplayLines();
				Point point2 = buffer.GetVisiblePointNoWrap(this.selectionRect.Left, this.selectionRect.Top, this.startWrapped);
				Point point3 = buffer.GetVisiblePointNoWrap(this.selectionRect.Right, this.selectionRect.Bottom, this.endWrapped);
				Point point4 = buffer.SelectPoint(point);
				return (point2.Y == point4.Y || point3.Y == point4.Y) && (point2.X == point4.X || point3.X == point4.X);
			}
			default:
				return true;
			}
		}

		protected internal bool IsInvalidSelection(Rectangle rect)
		{
			return this.IsInvalidSelection(this.selectionType, rect);
		}

		/// <summary>
		/// Stream is invalid when Height is negative, or when Height is 0 and Width &lt;= 0, so
		/// (3,2,0,0) is rejected while (3,2,-1,1), ending at column 2 of the next line, is kept.
		/// Block is invalid when Height is negative or its visible left X exceeds its right X; a
		/// zero-width block is valid. Any other type counts as invalid.
		/// </summary>
		protected internal bool IsInvalidSelection(SelectionType type, Rectangle rect)
		{
			switch (type)
			{
			case SelectionType.Stream:
				return rect.Height < 0 || (rect.Height == 0 && rect.Width <= 0);
			case SelectionType.Block:
			{
				TextBuffer buffer = (TextBuffer)this.view.DisplayLines();
				if (rect.Height >= 0)
				{
					Point point = buffer.GetVisiblePointNoWrap(rect.Left, rect.Top, this.startWrapped);
					return point.X > buffer.GetVisiblePointNoWrap(rect.Right, rect.Bottom, this.endWrapped).X;
				}
				return true;
			}
			default:
				return true;
			}
		}

		protected internal bool HasInvalidSelection()
		{
			return this.IsInvalidSelection(this.selectionRect);
		}

		/// <summary>
		/// Repaints the current selection region unless a document update is open.
		/// </summary>
		protected internal void InvalidateSelection()
		{
			if (this.view.Source().UpdateDepth() == 0)
			{
				Region region = this.GetSelectionRegion(this.selectionType, this.selectionRect);
				if (region != null)
				{
					((ChartModel)this.view).Invalidate(region, false);
					region.Dispose();
				}
			}
		}

		/// <summary>
		/// Repaints only when a selection exists and either Option5 is set, or the fore and border
		/// colours differ, or the back and error colours differ.
		/// </summary>
		protected internal void RefreshSelectionColors()
		{
			if (!this.IsEmptySelection())
			{
				if ((this.options & ExportOptions.Option5) != 0 || this.CommandForeColor() != this.CommandBorderColor() || this.CommandBackColor() != this.CommandErrorColor())
				{
					this.InvalidateSelection();
				}
			}
		}

		protected internal void ExtendToCaret(bool keepAnchor)
		{
			this.CommandClickAt(this.view.CaretPosition(), keepAnchor);
		}

		/// <summary>
		/// The anchor moves unless keepAnchor is set, a selection exists and point is one of its
		/// ends; extending from the caret end therefore keeps the opposite end fixed.
		/// </summary>
		protected internal void CommandClickAt(Point point, bool keepAnchor)
		{
			if (!keepAnchor || this.selectionType == SelectionType.None || !this.CommandIsPointSelected(point))
			{
				this.anchor = point;
			}
		}

		/// <summary>
		/// When CanEditText holds, the selection is deleted and nothing else happens. At or past
		/// the line end the document's IsDirty() is called. The word form extends through
		/// CommandMoveRight, which runs CommandSlot14, then deletes, all as one Delete group; a
		/// failed delete that leaves a selection clears it. Otherwise HasOptionFlag(1) is called.
		/// </summary>
		protected internal void MoveCaretRight(bool word)
		{
			if (this.CanEditText())
			{
				this.DeleteSelection();
				return;
			}
			Point point = this.view.CaretPosition();
			if (point.X >= this.view.Lines().CountAt(this.view.CaretPosition().Y))
			{
				((IDocumentOptions)this.view.Source()).IsDirty();
				return;
			}
			if (word)
			{
				bool flag = true;
				((IBufferView)this.view.Source()).FindBufferIndex(TokenKind.Delete);
				this.BeginEdit();
				try
				{
					this.CommandMoveRight();
					flag = this.DeleteSelection();
				}
				finally
				{
					this.EndEdit();
					this.view.Source().EndUpdate();
				}
				if (!flag && !this.IsEmptySelection())
				{
					this.ClearSelection();
					return;
				}
			}
			else
			{
				((IDocumentOptions)this.view.Source()).HasOptionFlag(1);
			}
		}

		/// <summary>
		/// At column 0 of any line but the first, the caret moves to the end of the previous line
		/// and IsDirty() is called inside an UnbreakLine group. Column 0 of the first line does
		/// nothing. The word form extends through CommandMoveLeft, which runs CommandSlot13, then
		/// deletes. Otherwise SetOptionFlag(1) is called.
		/// </summary>
		protected internal void MoveCaretLeft(bool word)
		{
			if (this.CanEditText())
			{
				this.DeleteSelection();
				return;
			}
			Point point = this.view.CaretPosition();
			if (point.X == 0)
			{
				Point point2 = this.view.CaretPosition();
				if (point2.Y > 0)
				{
					((IBufferView)this.view.Source()).FindBufferIndex(TokenKind.UnbreakLine);
					try
					{
						((ICaretHost)this.view).ExtendCaretTo(this.view.Lines().CountAt(this.view.CaretPosition().Y - 1), this.view.CaretPosition().Y - 1);
						((IDocumentOptions)this.view.Source()).IsDirty();
					}
					finally
					{
						this.view.Source().EndUpdate();
					}
				}
			}
			else if (word)
			{
				bool flag = true;
				this.BeginEdit();
				((IBufferView)this.view.Source()).FindBufferIndex(TokenKind.Delete);
				try
				{
					this.CommandMoveLeft();
					flag = this.DeleteSelection();
				}
				finally
				{
					this.view.Source().EndUpdate();
					this.EndEdit();
				}
				if (!flag && !this.IsEmptySelection())
				{
					this.ClearSelection();
					return;
				}
			}
			else
			{
				((IDocumentOptions)this.view.Source()).SetOptionFlag(1);
			}
		}

		/// <summary>
		/// Positions are stored as ints from CaretLineAt rather than as points. Without a
		/// selection, start and end are -1, which makes RestoreState clear the selection.
		/// </summary>
		protected internal void SaveState(ITextDocument document, out SelectionType type, out int start, out int end, out int caret)
		{
			type = this.CommandSelectionType();
			if (!this.IsEmptySelection())
			{
				start = ((ICaretHost)document).CaretLineAt(this.selectionRect.Location);
				end = ((ICaretHost)document).CaretLineAt(new Point(this.selectionRect.Right, this.selectionRect.Bottom));
			}
			else
			{
				start = -1;
				end = -1;
			}
			caret = ((ICaretHost)document).CaretLineAt(document.CaretPosition());
		}

		/// <summary>
		/// The caret is restored first, then the selection from the stored start and end through
		/// CommandPointSelection.
		/// </summary>
		protected internal void RestoreState(ITextDocument document, SelectionType type, int start, int end, int caret)
		{
			((ICaretHost)document).SetCaretPosition(((ICaretHost)document).CaretPointAt(caret));
			if (start >= 0 && end >= 0)
			{
				Point point = ((ICaretHost)document).CaretPointAt(end);
				Point point2 = ((ICaretHost)document).CaretPointAt(start);
				this.CommandPointSelection(type, point2, point);
				return;
			}
			this.ClearSelection();
		}

		/// <summary>
		/// Runs only outside edits and with a selection. Each corner is clipped by
		/// EdgeList.ClipPoint, the end corner with the true flag, and the selection is reset only
		/// when either call reports a change.
		/// </summary>
		protected internal void ClipToBounds(int left, int top, int right, int bottom)
		{
			if (this.updateCount == 0 && !this.IsEmptySelection())
			{
				Point point = this.selectionRect.Location;
				Point point2 = new Point(this.selectionRect.Right, this.selectionRect.Bottom);
				bool flag = EdgeList.ClipPoint(left, top, right, bottom, ref point, false);
				bool flag2 = EdgeList.ClipPoint(left, top, right, bottom, ref point2, true);
				if (flag || flag2)
				{
					this.SetSelection(this.selectionType, new Rectangle(point.X, point.Y, point2.X - point.X, point2.Y - point.Y));
				}
			}
		}

		protected internal void StartDragTimer()
		{
			this.dragTimer.Start();
		}

		/// <summary>
		/// Callers set MouseState before StartDragTimer, because a tick in Zoom0 returns at once.
		/// </summary>
		protected internal void StopDrag()
		{
			if (this.mouseState != ZoomLevel2.Zoom0)
			{
				this.dragTimer.Stop();
				this.mouseState = ZoomLevel2.Zoom0;
				this.dragForward = false;
			}
		}

		/// <summary>
		/// Needs Option9 set, Option8 clear and a selection; InsertText and CommandToggleBookmark
		/// delete the selection before writing only when this holds.
		/// </summary>
		protected internal bool CanAutoScroll()
		{
			return (this.options & ExportOptions.Option9) != 0 && (this.options & ExportOptions.Option8) == 0 && !this.IsEmptySelection();
		}

		protected internal bool CanEditText()
		{
			return (this.options & ExportOptions.Option8) == 0 && !this.IsEmptySelection();
		}

		/// <summary>
		/// Any exception from Clipboard.GetDataObject becomes null, so callers test for null
		/// instead of catching.
		/// </summary>
		protected internal IDataObject GetClipboardData()
		{
			IDataObject result;
			try
			{
				result = Clipboard.GetDataObject();
			}
			catch
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Maps (x,y) to a visible row and column, then tests against that row's non-empty range
		/// with a half-open end. For range 3..7, x=7 counts only when inclusive is true.
		/// </summary>
		protected internal bool IsCharSelected(int x, int y, bool inclusive)
		{
			if (!this.IsEmptySelection())
			{
				Point point = this.view.DisplayLines().IsInRange(x, y);
				int num;
				int num2;
				if (this.TryGetSelectionLine(point.Y, out num, out num2))
				{
					return point.X >= num && (point.X < num2 || (inclusive && point.X == num2));
				}
			}
			return false;
		}

		/// <summary>
		/// The options are copied first, so an Option1 source forces the copied selection to None;
		/// the selection then passes through SetSelection's coercion and validation.
		/// </summary>
		public void CopyCommandSink(ICommandSink source)
		{
			this.SetCommandBinding(source.CommandBinding());
			this.SetCommandBackColor(source.CommandBackColor());
			this.SetCommandForeColor(source.CommandForeColor());
			this.SetCommandHighlightColor(source.CommandErrorColor());
			this.SetCommandBorderColor(source.CommandBorderColor());
			this.SetCommandErrorColor(source.CommandHighlightColor());
			this.SetSelection(source.CommandSelectionType(), source.CommandBounds());
		}

		public void CommandApplyEdit(StringTransform transform)
		{
			this.CommandApplyEditFlags(transform, false, false);
		}

		/// <summary>
		/// Applies transform to each selected row and writes the result back as one replacement.
		/// With no selection (allowEmpty), wholeLines rewrites the caret line and keeps the caret's
		/// distance from the line end. On "foo bar" with the caret at 5, num is -2; a transform
		/// adding one character makes num 6. Without wholeLines only the character under the caret
		/// is transformed, and a caret at or past the line end does nothing.
		/// </summary>
		public void CommandApplyEditFlags(StringTransform transform, bool allowEmpty, bool wholeLines)
		{
			if (!allowEmpty && this.IsEmptySelection())
			{
				return;
			}
			int num = 0;
			ITextDocument document = this.view.Source();
			if (this.IsEmptySelection())
			{
				IDocumentNodes lines = document.DocumentEncoding();
				Point point = document.CaretPosition();
				string text = lines.NameAt(point.Y);
				if (!wholeLines)
				{
					point = document.CaretPosition();
					if (point.X >= text.Length)
					{
						return;
					}
				}
				((IBufferView)document).FindBufferIndex(TokenKind.Update);
				try
				{
					if (wholeLines)
					{
						Point point2 = document.CaretPosition();
						num = point2.X - text.Length;
						((ICaretHost)document).SetCaretLine(0);
						((IDocumentOptions)document).HasOptionFlag(int.MaxValue);
						text = transform(text);
						num += text.Length;
						((IDocumentOptions)document).ReadLine(text);
						((ICaretHost)document).SetCaretLine(num);
					}
					else
					{
						char c = text[document.CaretPosition().X];
						((IDocumentOptions)document).HasOptionFlag(1);
						((IDocumentOptions)document).ReadLine(transform(c.ToString()));
					}
				}
				finally
				{
					document.EndUpdate();
				}
				return;
			}
			num = 0;
			// wholeLines widens the selection to column 0 while keeping Right and Height, and
			// remembers the original Left.
			if (wholeLines)
			{
				Rectangle rectangle = this.CommandBounds();
				num = rectangle.Left;
				this.Selection(new Rectangle(0, rectangle.Top, rectangle.Right, rectangle.Height));
			}
			StringBuilder stringBuilder = new StringBuilder();
			int num2 = this.CommandCount();
			for (int j = 0; j < num2; j++)
			{
				string text2 = this.SetCommandStatus(j);
				string text3;
				// A stream whose last row ends at column 0 contributes that row untransformed; a
				// selection made by SelectLine ends like this.
				if (j == num2 - 1 && this.selectionType == SelectionType.Stream && this.selectionRect.Right == 0)
				{
					text3 = text2;
				}
				else
				{
					text3 = transform(text2);
				}
				// The first row's change in length shifts the restored Left: Left 4 with one
				// character added becomes 5, never below 0.
				if (wholeLines && j == 0)
				{
					num += text3.Length - text2.Length;
				}
				stringBuilder.Append(text3);
				if (j < num2 - 1)
				{
					// Rows are joined with the document's ClearStatus() string.
					stringBuilder.Append(((ITitled)document).ClearStatus());
				}
			}
			this.InsertTextAs(stringBuilder.ToString(), (this.CommandSelectionType() != SelectionType.None) ? this.CommandSelectionType() : SelectionType.Stream);
			if (wholeLines)
			{
				Rectangle rectangle2 = this.CommandBounds();
				this.CommandPointSelection(this.CommandSelectionType(), new Point(Math.Max(rectangle2.Left + num, 0), rectangle2.Top), new Point(rectangle2.Right, rectangle2.Bottom));
			}
		}

		public bool TryGetSelectionLine(int line, out int start, out int end)
		{
			return this.TryGetLineRange(line, out start, out end, true);
		}

		public bool IsPointSelected(Point point)
		{
			return this.IsCharSelected(point.X, point.Y, false);
		}

		/// <summary>
		/// ICommandSink callers get this inside test, not the endpoint test of the protected
		/// CommandIsPointSelected.
		/// </summary>
		bool ICommandSink.CommandIsPointSelected(Point point)
		{
			return this.IsPointSelected(point);
		}

		public bool CommandIsRangeSelected(int x, int y)
		{
			return this.IsCharSelected(x, y, false);
		}

		public void ClearSelection()
		{
			this.SetCommandSelectionType(SelectionType.None);
		}

		/// <summary>
		/// Moves or copies the selection to point. It runs only when point is outside the
		/// selection, the source is not read-only and a selection exists. The drop point becomes an
		/// int through CaretLineAt before any deletion and a point again through CaretPointAt
		/// afterwards; the text is re-inserted with the original type. The return value says
		/// whether the attempt was made, not whether it succeeded.
		/// </summary>
		public bool CommandExtendAtPoint(Point point, bool move)
		{
			bool flag = !this.IsPointSelected(point) && !((IEditorModes)this.view.Source()).ReadOnly && !this.IsEmptySelection();
			if (flag)
			{
				bool flag2 = true;
				SelectionType type = this.selectionType;
				ITextDocument document = this.view.Source();
				this.BeginEdit();
				((IBufferView)document).FindBufferIndex(TokenKind.Update);
				try
				{
					int num = ((ICaretHost)document).CaretLineAt(point);
					string text = this.CommandLabel();
					if (move)
					{
						flag2 = this.DeleteSelection();
					}
					((ICaretHost)document).SetCaretPosition(((ICaretHost)document).CaretPointAt(num));
					if (flag2)
					{
						this.ClearSelection();
						this.InsertTextAs(text, type);
					}
				}
				finally
				{
					document.EndUpdate();
					this.EndEdit();
				}
				if (!flag2 && !this.IsEmptySelection())
				{
					this.ClearSelection();
				}
			}
			return flag;
		}

		/// <summary>
		/// Unlike the protected CommandClickAt, which only sets the anchor, this interface member
		/// performs the drop.
		/// </summary>
		bool ICommandSink.CommandClickAt(Point point, bool move)
		{
			return this.CommandExtendAtPoint(point, move);
		}

		/// <summary>
		/// The stored type is coerced first, in case the view mode changed; the change event fires
		/// only outside edits.
		/// </summary>
		public void SetSelection(SelectionType type, Rectangle rect)
		{
			this.CoerceSelectionType(ref this.selectionType);
			bool flag = false;
			this.UpdateSelection(ref this.selectionType, type, ref this.selectionRect, rect, ref flag);
			if (flag && this.updateCount == 0)
			{
				this.OnSelectionChanged();
			}
			if (this.IsEmptySelection())
			{
				this.selectionType = SelectionType.None;
			}
		}

		void ICommandSink.CommandRectSelection(SelectionType type, Rectangle rect)
		{
			this.SetSelection(type, rect);
		}

		/// <summary>
		/// Reversed points give negative sizes. IsInvalidSelection then decides: a Stream with
		/// negative height becomes None.
		/// </summary>
		public void CommandPointSelection(SelectionType type, Point start, Point end)
		{
			this.SetSelection(type, new Rectangle(start.X, start.Y, end.X - start.X, end.Y - start.Y));
		}

		/// <summary>
		/// Each public method in this run forwards to a Command…Selection method with
		/// SelectionType.Stream, and each explicit ICommandSink member forwards to one of them; the
		/// public names do not match the interface members they serve, for example
		/// ICommandSink.CommandCut reaches CommandCutSelection through CommandMoveUp.
		/// </summary>
		public void CommandMoveUp()
		{
			this.CommandCutSelection(SelectionType.Stream);
		}

		void ICommandSink.CommandCut()
		{
			this.CommandMoveUp();
		}

		public void CommandMoveDown()
		{
			this.CommandCopySelection(SelectionType.Stream);
		}

		void ICommandSink.CommandCopy()
		{
			this.CommandMoveDown();
		}

		public void CommandMoveLeft()
		{
			this.CommandPasteSelection(SelectionType.Stream);
		}

		void ICommandSink.CommandPaste()
		{
			this.CommandMoveLeft();
		}

		public void CommandMoveRight()
		{
			this.CommandDeleteSelection(SelectionType.Stream);
		}

		void ICommandSink.CommandDelete()
		{
			this.CommandMoveRight();
		}

		public void CommandHome()
		{
			this.CommandSelectAllOf(SelectionType.Stream);
		}

		void ICommandSink.CommandSelectAll()
		{
			this.CommandHome();
		}

		public void CommandEnd()
		{
			this.CommandIndentSelection(SelectionType.Stream);
		}

		void ICommandSink.CommandIndent()
		{
			this.CommandEnd();
		}

		public void CommandPageUp()
		{
			this.CommandOutdentSelection(SelectionType.Stream);
		}

		void ICommandSink.CommandOutdent()
		{
			this.CommandPageUp();
		}

		public void CommandPageDown()
		{
			this.CommandCommentSelection(SelectionType.Stream);
		}

		void ICommandSink.CommandComment()
		{
			this.CommandPageDown();
		}

		public void CommandWordLeft()
		{
			this.CommandUncommentSelection(SelectionType.Stream);
		}

		void ICommandSink.CommandUncomment()
		{
			this.CommandWordLeft();
		}

		public void CommandWordRight()
		{
			this.CommandUpperCaseSelection(SelectionType.Stream);
		}

		void ICommandSink.CommandUpperCase()
		{
			this.CommandWordRight();
		}

		public void CommandDeleteWordLeft()
		{
			this.CommandLowerCaseSelection(SelectionType.Stream);
		}

		void ICommandSink.CommandLowerCase()
		{
			this.CommandDeleteWordLeft();
		}

		public void CommandDeleteWordRight()
		{
			this.CommandTitleCaseSelection(SelectionType.Stream);
		}

		void ICommandSink.CommandTitleCase()
		{
			this.CommandDeleteWordRight();
		}

		public void CommandDeleteLine()
		{
			this.CommandSortSelection(SelectionType.Stream);
		}

		void ICommandSink.CommandSort()
		{
			this.CommandDeleteLine();
		}

		public void CommandDuplicateLine()
		{
			this.CommandTrimSelection(SelectionType.Stream);
		}

		void ICommandSink.CommandTrim()
		{
			this.CommandDuplicateLine();
		}

		/// <summary>
		/// Selects from the start of the caret's layout row to the start of the next row, so the
		/// line break is included and the selection ends at column 0. The Rulers flag is on the
		/// caret style only while the points are mapped.
		/// </summary>
		public void SelectLine()
		{
			TextEditor editor = this.view.Source() as TextEditor;
			DrawOptions options = editor.MaxLength();
			try
			{
				editor.SetCaretStyle(options | DrawOptions.Rulers);
				Point value = this.view.DisplayLines().MoveLayoutTo(this.view.CaretPosition());
				value.X = 0;
				Point point = this.view.DisplayLines().LayoutAtPoint(value);
				value.Y++;
				Point point2 = this.view.DisplayLines().LayoutAtPoint(value);
				this.CommandPointSelection(SelectionType.Stream, point, point2);
			}
			finally
			{
				editor.SetCaretStyle(options);
			}
		}

		void ICommandSink.SelectLine()
		{
			this.SelectLine();
		}

		public void SelectWordAtCaret()
		{
			IDocumentNodes lines = this.view.Lines();
			Point point = this.view.CaretPosition();
			string text = this.view.Lines().NameAt(point.Y);
			// When StartsWithAt is true at the caret but false just before it, the caret steps
			// back one column so the span on the left is found.
			if (point.X > 0 && point.X < text.Length && ((ITextScanner)this.view.Lines()).StartsWithAt(text, point.X) && !((ITextScanner)this.view.Lines()).StartsWithAt(text, point.X - 1))
			{
				point.X--;
			}
			int start;
			int end;
			// Spans have an inclusive end: span 4..8 selects (4,y,5,0), places the caret at 9 and
			// the anchor at 4.
			if (((ITextScanner)lines).FindSpanAt(point.Y, point.X, out start, out end))
			{
				((ICaretHost)this.view).ExtendCaretTo(end + 1, point.Y);
				this.anchor = new Point(start, point.Y);
				this.SetSelection(SelectionType.Stream, new Rectangle(start, point.Y, end - start + 1, 0));
			}
		}

		void ICommandSink.SelectWordAtCaret()
		{
			this.SelectWordAtCaret();
		}

		/// <summary>
		/// Skips characters for which StartsWithAt is true, moving across lines and past lines that
		/// run out. If such a character is found, the caret moves there and the word is selected.
		/// Returns false at the end of the document without moving the caret.
		/// </summary>
		public bool MoveToNextWordStart()
		{
			IDocumentNodes lines = this.view.Lines();
			Point point = this.view.CaretPosition();
			while (point.Y < lines.Count)
			{
				string text = lines.NameAt(point.Y);
				int length = text.Length;
				while (point.X < length && ((ITextScanner)lines).StartsWithAt(text, point.X))
				{
					point.X++;
				}
				if (point.X < length)
				{
					break;
				}
				point.Y++;
				point.X = 0;
			}
			if (point.Y < lines.Count)
			{
				((ICaretHost)this.view).SetCaretPosition(point);
				this.SelectWordAtCaret();
			}
			return point.Y < lines.Count;
		}

		/// <summary>
		/// First skips characters on the current line for which StartsWithAt is false, then
		/// continues with MoveToNextWordStart.
		/// </summary>
		public bool MoveToNextWordEnd()
		{
			IDocumentNodes lines = this.view.Lines();
			Point point = this.view.CaretPosition();
			string text = lines.NameAt(point.Y);
			while (point.X < text.Length && !((ITextScanner)lines).StartsWithAt(text, point.X))
			{
				point.X++;
			}
			((ICaretHost)this.view).SetCaretPosition(point);
			return this.MoveToNextWordStart();
		}

		/// <summary>
		/// Selects from (0,0) to the end of the last line; because Stream's Right is Left plus
		/// Width, it lands on the last line's length. A document holding one empty line gives an
		/// invalid rectangle, which becomes None.
		/// </summary>
		public void SelectAll()
		{
			if (this.view.Lines().Count > 0)
			{
				this.anchor = this.view.CaretPosition();
				this.SetSelection(SelectionType.Stream, new Rectangle(0, 0, this.view.Lines().CountAt(this.view.Lines().Count - 1), this.view.Lines().Count - 1));
			}
		}

		void ICommandSink.SelectAll()
		{
			this.SelectAll();
		}

		/// <summary>
		/// Each of these runs one CommandSlot delegate as the caret mover and lets ExtendSelection
		/// turn the caret's new position into the selection end.
		/// </summary>
		public void CommandCutSelection(SelectionType type)
		{
			this.RunSelectionCommand(type, this.Commands().CommandSlot09);
		}

		public void CommandCopySelection(SelectionType type)
		{
			this.RunSelectionCommand(type, this.Commands().CommandSlot10);
		}

		public void CommandPasteSelection(SelectionType type)
		{
			this.RunSelectionCommand(type, this.Commands().CommandSlot13);
		}

		public void CommandDeleteSelection(SelectionType type)
		{
			this.RunSelectionCommand(type, this.Commands().CommandSlot14);
		}

		public void CommandSelectAllOf(SelectionType type)
		{
			this.RunSelectionCommand(type, this.Commands().CommandSlot11);
		}

		public void CommandIndentSelection(SelectionType type)
		{
			this.RunSelectionCommand(type, this.Commands().CommandSlot12);
		}

		public void CommandOutdentSelection(SelectionType type)
		{
			this.RunSelectionCommand(type, this.Commands().CommandSlot15);
		}

		public void CommandCommentSelection(SelectionType type)
		{
			this.RunSelectionCommand(type, this.Commands().CommandSlot16);
		}

		public void CommandUncommentSelection(SelectionType type)
		{
			this.RunSelectionCommand(type, this.Commands().CommandSlot17);
		}

		public void CommandUpperCaseSelection(SelectionType type)
		{
			this.RunSelectionCommand(type, this.Commands().CommandSlot18);
		}

		public void CommandLowerCaseSelection(SelectionType type)
		{
			this.RunSelectionCommand(type, this.Commands().CommandSlot19);
		}

		public void CommandTitleCaseSelection(SelectionType type)
		{
			this.RunSelectionCommand(type, this.Commands().CommandSlot20);
		}

		public void CommandSortSelection(SelectionType type)
		{
			this.RunSelectionCommand(type, this.Commands().CommandSlot21);
		}

		public void CommandTrimSelection(SelectionType type)
		{
			this.RunSelectionCommand(type, this.Commands().CommandSlot22);
		}

		/// <summary>
		/// Keeps the current selection type, or Stream when there is none.
		/// </summary>
		public void SelectToLineEndRaw()
		{
			this.RunSelectionCommand((this.CommandSelectionType() != SelectionType.None) ? this.CommandSelectionType() : SelectionType.Stream, this.Commands().CommandSlot72);
		}

		void ICommandSink.SelectToLineEndRaw()
		{
			this.SelectToLineEndRaw();
		}

		public void SelectToLineStartRaw()
		{
			this.RunSelectionCommand((this.CommandSelectionType() != SelectionType.None) ? this.CommandSelectionType() : SelectionType.Stream, this.Commands().CommandSlot74);
		}

		void ICommandSink.CommandMoveUp()
		{
			this.SelectToLineStartRaw();
		}

		/// <summary>
		/// A caret on an open or close bracket widens the result one column to the right. A caret
		/// just after an open bracket widens both sides, the left side only when X &gt; 0. A caret
		/// just after a close bracket does not widen. Widening happens only if CommandSlot76 moved
		/// the caret and left a selection.
		/// </summary>
		public void ToggleWordEdge()
		{
			Point point = this.view.CaretPosition();
			bool flag = false;
			bool flag2 = false;
			if (Array.IndexOf<char>(this.view.Braces().OpenBrackets(), this.view.Lines().CharAtPoint(point)) >= 0)
			{
				flag = false;
				flag2 = true;
			}
			else if (Array.IndexOf<char>(this.view.Braces().CloseBrackets(), this.view.Lines().CharAtPoint(point)) >= 0)
			{
				flag = false;
				flag2 = true;
			}
			else if (point.X > 0 && Array.IndexOf<char>(this.view.Braces().OpenBrackets(), this.view.Lines().CharAtPoint(new Point(point.X - 1, point.Y))) >= 0)
			{
				flag = true;
				flag2 = true;
			}
			else if (point.X > 0 && Array.IndexOf<char>(this.view.Braces().CloseBrackets(), this.view.Lines().CharAtPoint(new Point(point.X - 1, point.Y))) >= 0)
			{
				flag = false;
				flag2 = false;
			}
			this.ExtendSelection(this.selectionType, (this.CommandSelectionType() != SelectionType.None) ? this.CommandSelectionType() : SelectionType.Stream, point, this.Commands().CommandSlot76);
			if (flag || flag2)
			{
				if (!this.view.CaretPosition().Equals(point) && !this.IsEmptySelection())
				{
					Rectangle rectangle = this.CommandBounds();
					if (flag && rectangle.X > 0)
					{
						rectangle.X--;
						rectangle.Width++;
					}
					if (flag2)
					{
						rectangle.Width++;
					}
					this.SetSelection(this.selectionType, rectangle);
				}
			}
		}

		void ICommandSink.CommandMoveDown()
		{
			this.ToggleWordEdge();
		}

		/// <summary>
		/// Only with a syntax lexer. No selection means the caret line is used. The type is forced
		/// to Stream and whole lines are prefixed; a selection ending at column 0 leaves its last
		/// row unchanged.
		/// </summary>
		public void CommentLines()
		{
			if (this.view.Lexer() is ISyntaxDocument)
			{
				if (this.IsEmptySelection())
				{
					this.SelectLine();
				}
				this.SetCommandSelectionType(SelectionType.Stream);
				this.CommandApplyEditFlags(this.commentTransform, false, true);
			}
		}

		void ICommandSink.CommandMoveLeft()
		{
			this.CommentLines();
		}

		public void UncommentLines()
		{
			if (this.view.Lexer() is ISyntaxDocument)
			{
				if (this.IsEmptySelection())
				{
					this.SelectLine();
				}
				this.SetCommandSelectionType(SelectionType.Stream);
				this.CommandApplyEditFlags(this.uncommentTransform, false, true);
			}
		}

		void ICommandSink.CommandMoveRight()
		{
			this.UncommentLines();
		}

		/// <summary>
		/// Needs Option10 and an auto-indent language. The node at the caret is found and
		/// ApplyEditAt runs at its point. Within one Insert group the caret line is re-indented,
		/// empty lines included. The caret's offset, taken by MoveCaretToPoint beforehand, is
		/// restored through SetOptionFlag.
		/// </summary>
		public void FormatBlock()
		{
			if ((this.CommandBinding() & ExportOptions.Option10) != 0 && ((TextEditor)this.view.Source()).IsAutoIndentLanguage())
			{
				TextEditor editor = (TextEditor)this.view.Source();
				ISyntaxDocument syntax = (ISyntaxDocument)editor.SelectLine();
				Point point;
				ISyntaxToken token = syntax.GetNodeAt(editor.HistoryDepth(), out point);
				if (token != null)
				{
					token.GetBounds();
					syntax.ApplyEditAt(point);
					editor.FindBufferIndex(TokenKind.Insert);
					try
					{
						int offset = editor.MoveCaretToPoint(editor.HistoryDepth());
						this.ClearSelection();
						this.ReindentLines(false, true, this.view.CaretPosition().Y);
						this.ClearSelection();
						editor.SetBufferSource(editor.ChangeFlags() | PaintFlags.Flag12);
						editor.SetCaretPosition(editor.SetOptionFlag(offset));
					}
					finally
					{
						editor.EndEdit();
					}
				}
			}
		}

		void ICommandSink.CommandEnd()
		{
			this.FormatBlock();
		}

		/// <summary>
		/// Selects the bounds of the node at the caret, re-indents its non-empty lines and restores
		/// the caret by offset. When the brace settings allow it, one selection rectangle from the
		/// selection start to the node's point is set. The method ends with TryMatchAtCaret and
		/// clears the selection.
		/// </summary>
		public void FormatNode()
		{
			if ((this.CommandBinding() & ExportOptions.Option10) != 0 && ((TextEditor)this.view.Source()).IsAutoIndentLanguage())
			{
				TextEditor editor = (TextEditor)this.view.Source();
				ISyntaxDocument syntax = (ISyntaxDocument)editor.SelectLine();
				Point caret = editor.HistoryDepth();
				editor.ClearModified();
				Point point;
				ISyntaxToken token = syntax.GetNodeAt(caret, out point);
				if (token != null)
				{
					Extent extent = token.GetBounds();
					extent.a();
					this.CommandPointSelection(SelectionType.Stream, extent.a(), extent.b());
					int offset = editor.MoveCaretToPoint(editor.HistoryDepth());
					this.ReindentLines(false, false, this.view.CaretPosition().Y);
					if (this.view.Braces().SelectionFlags() != 0 && !this.view.Braces().IsPaintAntialiased())
					{
						editor.SetSelectionRects(new Rectangle[]
						{
							new Rectangle(this.selectionRect.Left, this.selectionRect.Top, point.X - this.selectionRect.Left, point.Y - this.selectionRect.Top)
						});
					}
					editor.SetCaretPosition(editor.SetOptionFlag(offset));
					editor.TryMatchAtCaret();
					this.ClearSelection();
				}
			}
		}

		void ICommandSink.CommandPageUp()
		{
			this.FormatNode();
		}

		/// <summary>
		/// Re-indents the current selection if there is one, otherwise the caret line, and clears
		/// the modified state first.
		/// </summary>
		public void ReindentCurrentLine()
		{
			this.ReindentLines(true, false, this.view.CaretPosition().Y);
		}

		void ICommandSink.CommandHome()
		{
			this.ReindentCurrentLine();
		}

		public void CommandNameAt(int line)
		{
			this.ReindentLines(false, false, line);
		}

		void ICommandSink.CommandGoToLine(int line)
		{
			this.CommandNameAt(line);
		}

		/// <summary>
		/// Save, select all, re-indent and restore all run in one Update group, so the caret and
		/// selection come back by offset.
		/// </summary>
		public void ReindentAll()
		{
			TextEditor editor = this.view.Source() as TextEditor;
			if (!editor.IsAutoIndentLanguage())
			{
				return;
			}
			editor.FindBufferIndex(TokenKind.Update);
			try
			{
				SelectionType type;
				int start;
				int end;
				int caret;
				this.SaveState((ITextDocument)editor, out type, out start, out end, out caret);
				this.SelectAll();
				this.ReindentCurrentLine();
				this.RestoreState((ITextDocument)editor, type, start, end, caret);
			}
			finally
			{
				editor.EndEdit();
			}
		}

		void ICommandSink.CommandPageDown()
		{
			this.ReindentAll();
		}

		public void TabifySelection()
		{
			this.CommandApplyEdit(this.tabifyTransform);
		}

		void ICommandSink.CommandWordLeft()
		{
			this.TabifySelection();
		}

		public void UntabifySelection()
		{
			this.CommandApplyEdit(this.untabifyTransform);
		}

		void ICommandSink.CommandWordRight()
		{
			this.UntabifySelection();
		}

		/// <summary>
		/// Whole lines are indented unless the selection is Block, which is indented inside its
		/// columns; with nothing selected the caret line is used.
		/// </summary>
		public void IndentSelection()
		{
			this.CommandApplyEditFlags(this.indentTransform, true, this.CommandSelectionType() != SelectionType.Block);
		}

		void ICommandSink.CommandDeleteWordLeft()
		{
			this.IndentSelection();
		}

		public void OutdentSelection()
		{
			this.CommandApplyEditFlags(this.outdentTransform, true, this.CommandSelectionType() != SelectionType.Block);
		}

		void ICommandSink.CommandDeleteWordRight()
		{
			this.OutdentSelection();
		}

		/// <summary>
		/// Applies the lower-case transform, or the upper-case transform in RestoreAfterMove, to
		/// the selection or to the single character under the caret.
		/// </summary>
		public void ToggleComment()
		{
			this.CommandApplyEditFlags(this.lowerCaseTransform, true, false);
		}

		void ICommandSink.CommandDeleteLine()
		{
			this.ToggleComment();
		}

		public void RestoreAfterMove()
		{
			this.CommandApplyEditFlags(this.upperCaseTransform, true, false);
		}

		void ICommandSink.CommandDuplicateLine()
		{
			this.RestoreAfterMove();
		}

		public void CapitalizeSelection()
		{
			this.CommandApplyEditFlags(this.capitalizeTransform, true, false);
		}

		/// <summary>
		/// With no selection, acts only when the caret is before the line end and within the
		/// leading whitespace: in "    foo" a caret at 2 qualifies. The selection is extended
		/// through CommandDeleteWordLeft, which runs CommandSlot19, spaces and tabs are removed
		/// from it, and the selection is cleared. With a selection, the selection is stripped
		/// directly.
		/// </summary>
		public void RemoveSelectionWhitespace()
		{
			if (this.IsEmptySelection())
			{
				IDocumentNodes lines = this.view.Lines();
				Point point = this.view.CaretPosition();
				string text = lines.NameAt(point.Y);
				Point point2 = this.view.CaretPosition();
				if (point2.X < text.Length)
				{
					if (this.view.CaretPosition().X <= text.Length - text.TrimStart(new char[0]).Length)
					{
						this.CommandDeleteWordLeft();
						this.CommandApplyEdit(this.removeWhitespaceTransform);
						this.ClearSelection();
						return;
					}
				}
			}
			else
			{
				this.CommandApplyEdit(this.removeWhitespaceTransform);
			}
		}

		/// <summary>
		/// Collects the outlining items inside the selection; if none are found, it uses the item
		/// at the caret. Nothing happens when both come up empty.
		/// </summary>
		public void ToggleOutlining()
		{
			TextBuffer buffer = (TextBuffer)this.view.DisplayLines();
			ArrayList arrayList = new ArrayList();
			if (!this.IsEmptySelection())
			{
				buffer.HitTestItemRange(arrayList, this.selectionRect.Location, this.selectionRect.Location + this.selectionRect.Size);
			}
			if (arrayList.Count == 0)
			{
				ITokenInfo item = buffer.ReadAt(this.view.CaretPosition());
				if (item != null)
				{
					arrayList.Add(item);
				}
			}
			if (arrayList.Count != 0)
			{
				buffer.ApplyMarkerChange(arrayList, (ITokenInfo)null);
			}
		}

		void ICommandSink.ToggleOutlining()
		{
			this.ToggleOutlining();
		}

		public void ToggleAllOutlining()
		{
			this.view.DisplayLines().InvertSelection();
		}

		void ICommandSink.ToggleAllOutlining()
		{
			this.ToggleAllOutlining();
		}

		/// <summary>
		/// A caret at the end corner moves to the start; any other caret position moves to the end.
		/// </summary>
		public void SwapCaretEnd()
		{
			if (this.IsEmptySelection())
			{
				return;
			}
			this.BeginEdit();
			try
			{
				if (this.view.CaretPosition() == this.selectionRect.Location + this.selectionRect.Size)
				{
					((ICaretHost)this.view).SetCaretPosition(this.selectionRect.Location);
				}
				else
				{
					((ICaretHost)this.view).SetCaretPosition(this.selectionRect.Location + this.selectionRect.Size);
				}
			}
			finally
			{
				this.EndEdit();
			}
		}

		/// <summary>
		/// Copy works with a selection, or without one when Option18 is set; cut also needs a
		/// writable source and no read-only lines in the selection.
		/// </summary>
		public bool CanCopy()
		{
			return !this.IsEmptySelection() || (this.options & ExportOptions.Option18) != 0;
		}

		public bool CanCut()
		{
			return !((IEditorModes)this.view.Source()).ReadOnly && (!this.IsEmptySelection() || (this.options & ExportOptions.Option18) != 0) && !this.HasReadOnlyLines();
		}

		/// <summary>
		/// Needs a writable view, a caret line without the option flag, Unicode or ANSI text on the
		/// clipboard, and no read-only lines in the selection.
		/// </summary>
		public bool CanPaste()
		{
			if (this.view.IsReadOnlyView())
			{
				return false;
			}
			ITextDocument document = this.view.Source();
			Point point = this.view.CaretPosition();
			if (((IDocumentOptions)document).IsOptionFlagSet(point.Y))
			{
				return false;
			}
			IDataObject dataObject = this.GetClipboardData();
			if (dataObject != null && (dataObject.GetDataPresent(DataFormats.UnicodeText) || dataObject.GetDataPresent(DataFormats.Text)))
			{
				return !this.HasReadOnlyLines();
			}
			return false;
		}

		/// <summary>
		/// Copies without deleting. With no selection the current line is selected, copied, and the
		/// selection cleared again; Option7 clears a user selection too.
		/// </summary>
		public void CutLine()
		{
			if (!this.CanCopy())
			{
				return;
			}
			bool flag = this.IsEmptySelection();
			if (flag)
			{
				this.SelectLine();
			}
			this.CopyToClipboard();
			if ((this.options & ExportOptions.Option7) != 0 || flag)
			{
				this.ClearSelection();
			}
		}

		/// <summary>
		/// Gated by CanCut, it copies and then deletes the selection, or the caret line when
		/// nothing is selected.
		/// </summary>
		public void CopyLine()
		{
			if (!this.CanCut())
			{
				return;
			}
			if (this.IsEmptySelection())
			{
				this.SelectLine();
			}
			this.CopyToClipboard();
			this.DeleteSelection();
		}

		/// <summary>
		/// Unicode text is preferred over ANSI. A selection type stored by CopyToClipboard makes
		/// the paste a Block paste. InsertTextAs leaves the pasted text selected, so the optional
		/// untabify (Option15 with dirty lines) and re-indent (Option10 with more than one line)
		/// work on it. The selection is then cleared unless Option8 is set, and the anchor moves to
		/// the caret.
		/// </summary>
		public void PasteText()
		{
			IDataObject dataObject = this.GetClipboardData();
			object obj = (dataObject != null) ? dataObject.GetData(DataFormats.UnicodeText) : null;
			if (obj == null && dataObject != null)
			{
				obj = dataObject.GetData(DataFormats.Text);
			}
			if (obj != null && dataObject != null)
			{
				object data = dataObject.GetData(DataFormats.Serializable);
				this.InsertTextAs((string)obj, (data is SelectionType && (SelectionType)data != SelectionType.None) ? ((SelectionType)data) : SelectionType.Stream);
				if ((this.options & ExportOptions.Option15) != 0 && this.view.Lines().IsDirty())
				{
					this.UntabifySelection();
				}
				if ((this.options & ExportOptions.Option10) != 0 && !this.IsEmptySelection() && this.selectionRect.Height > 0)
				{
					this.ReindentCurrentLine();
				}
				if ((this.options & ExportOptions.Option8) == 0)
				{
					this.ClearSelection();
				}
				this.ExtendToCaret(false);
			}
		}

		/// <summary>
		/// Returns false on a read-only view and true when there is nothing to delete. Stream
		/// deletes the bounding rectangle through ApplyOptionBounds, whose result decides success.
		/// Block collects the segments of every row and handles them last to first, so removing
		/// text from a later segment cannot shift an earlier one; an int.MaxValue end means through
		/// the line end and is followed by IsDirty().
		/// </summary>
		public bool DeleteSelection()
		{
			if (this.view.IsReadOnlyView())
			{
				return false;
			}
			bool flag = true;
			if (!this.IsEmptySelection())
			{
				ITextDocument document = this.view.Source();
				((IBufferView)document).FindBufferIndex(TokenKind.Delete);
				try
				{
					this.BeginEdit();
					try
					{
						if (this.selectionType == SelectionType.Stream)
						{
							flag = ((IDocumentOptions)document).ApplyOptionBounds(this.CommandBounds());
						}
						else
						{
							ArrayList arrayList = new ArrayList();
							for (int i = this.selectionRect.Top; i <= this.selectionRect.Bottom; i++)
							{
								this.GetLineSegments(i, arrayList);
							}
							for (int j = arrayList.Count - 1; j >= 0; j--)
							{
								Extent extent = (Extent)arrayList[j];
								((ICaretHost)document).ExtendCaretTo(extent.a().X, extent.a().Y);
								((IDocumentOptions)document).HasOptionFlag((extent.b().X == int.MaxValue) ? extent.b().X : (extent.b().X - extent.a().X));
								if (extent.b().X == int.MaxValue)
								{
									((IDocumentOptions)document).IsDirty();
								}
							}
						}
					}
					finally
					{
						document.EndUpdate();
					}
					if (flag)
					{
						this.ClearSelection();
					}
				}
				finally
				{
					this.EndEdit();
				}
			}
			return flag;
		}

		/// <summary>
		/// Only the outermost call takes the snapshot. Every BeginEdit must be paired with EndEdit,
		/// usually in finally; otherwise updateCount never returns to 0 and SetSelection stops
		/// raising change events.
		/// </summary>
		public int BeginEdit()
		{
			if (this.updateCount == 0)
			{
				this.savedRect = this.selectionRect;
				this.savedSelectionType = this.selectionType;
			}
			this.updateCount++;
			return this.updateCount;
		}

		/// <summary>
		/// Raises at most one change event, when the outermost edit closes and the rectangle or
		/// type differs from the snapshot.
		/// </summary>
		public int EndEdit()
		{
			this.updateCount--;
			if (this.updateCount == 0 && (this.savedRect != this.selectionRect || this.savedSelectionType != this.selectionType))
			{
				this.OnSelectionChanged();
			}
			return this.updateCount;
		}

		/// <summary>
		/// A drop needs a writable source, Option2 clear, and a target outside the selection.
		/// </summary>
		public bool CanDropAt(Point point)
		{
			return !((IEditorModes)this.view.Source()).ReadOnly && (this.options & ExportOptions.Option2) == 0 && !this.IsPointSelected(point);
		}

		bool ICommandSink.CommandSelectAtPoint(Point point)
		{
			return this.CanDropAt(point);
		}

		public void MoveSelectionTo(Point point, bool move)
		{
			this.CommandExtendAtPoint(point, move);
		}

		void ICommandSink.CommandExtendAtPoint(Point point, bool move)
		{
			this.MoveSelectionTo(point, move);
		}

		/// <summary>
		/// Turns a selection-relative point into a document point. Stream offsets X only on row 0:
		/// with Left 4 and Top 10, (2,0) gives (6,10) and (2,1) gives (2,11). Block offsets both
		/// axes, and None returns the point unchanged. DocumentToSelection below is the inverse.
		/// </summary>
		public Point SelectionToDocument(Point point)
		{
			switch (this.selectionType)
			{
			case SelectionType.Stream:
				if (point.Y == 0)
				{
					return new Point(point.X + this.selectionRect.Left, this.selectionRect.Top);
				}
				return new Point(point.X, this.selectionRect.Top + point.Y);
			case SelectionType.Block:
				return new Point(point.X + this.selectionRect.Left, point.Y + this.selectionRect.Top);
			default:
				return point;
			}
		}

		Point ICommandSink.CommandPointToLine(Point point)
		{
			return this.SelectionToDocument(point);
		}

		public Point DocumentToSelection(Point point)
		{
			switch (this.selectionType)
			{
			case SelectionType.Stream:
				if (point.Y == this.selectionRect.Top)
				{
					return new Point(point.X - this.selectionRect.Left, 0);
				}
				return new Point(point.X, point.Y - this.selectionRect.Top);
			case SelectionType.Block:
				return new Point(point.X - this.selectionRect.Left, point.Y - this.selectionRect.Top);
			default:
				return point;
			}
		}

		Point ICommandSink.CommandPointToColumn(Point point)
		{
			return this.DocumentToSelection(point);
		}

		/// <summary>
		/// Inserts at the selection start, or at the caret when nothing is selected. If the caret
		/// sat at the selection start, it is put back there afterwards. Nothing is inserted if
		/// DeleteSelection fails. Stream text goes in with SetNamedOption. Other types are split
		/// into rows, and for Block each new row first moves the caret back by the previous row's
		/// length: "ab\ncd" at column 5 writes "ab", steps back 2, then writes "cd" at column 5 of
		/// the next row. The inserted range ends up selected.
		/// </summary>
		public void InsertTextAs(string text, SelectionType type)
		{
			this.BeginEdit();
			TextEditor editor = this.view.Source() as TextEditor;
			editor.FindBufferIndex(TokenKind.Update);
			DrawOptions options = editor.MaxLength();
			try
			{
				editor.SetCaretStyle(options | DrawOptions.Grid);
				((ChartModel)this.view).ScrollToCaret();
				Point value;
				if (!this.IsEmptySelection())
				{
					Rectangle rectangle = this.CommandBounds();
					value = rectangle.Location;
				}
				else
				{
					value = editor.HistoryDepth();
				}
				Point point = value;
				bool flag = !this.IsEmptySelection() && editor.HistoryDepth().Equals(point);
				string line = editor.MarkSaved().NameAt(point.Y);
				int num = line.Length;
				// Past the line end on clean lines, the column is recomputed as the line length
				// plus the length of the Slice covering the gap.
				if (point.X > num && !editor.MarkSaved().IsDirty())
				{
					point.X = num + ((ITextBuffer)editor.MarkSaved()).Slice(point.X - num, ((ITextBuffer)editor.MarkSaved()).StartsWithAt(line, num)).Length;
				}
				if (this.DeleteSelection())
				{
					if (text != string.Empty && text != null)
					{
						if (type == SelectionType.Stream)
						{
							editor.SetNamedOption(text);
							this.CommandPointSelection(SelectionType.Stream, point, this.view.CaretPosition());
							if (flag)
							{
								((ICaretHost)this.view).SetCaretPosition(point);
							}
						}
						else
						{
							editor.SetCaretPosition(point);
							editor.FindBufferIndex(TokenKind.Insert);
							try
							{
								string[] array = EditorBuffer.SetText(text);
								num = 0;
								for (int i = 0; i < array.Length; i++)
								{
									if (i > 0 && type == SelectionType.Block)
									{
										editor.MoveCaretBy(-num, 0);
									}
									num = this.InsertLine(type, array[i], i != 0);
								}
								this.CommandPointSelection(type, point, this.view.CaretPosition());
								if (flag)
								{
									((ICaretHost)this.view).SetCaretPosition(point);
								}
							}
							finally
							{
								this.view.Source().EndUpdate();
							}
						}
					}
					// Anchor and drag point move to the new selection's corners so the next
					// extension starts from them.
					this.anchor = new Point(this.selectionRect.Left, this.selectionRect.Top);
					this.dragPoint = new Point(this.selectionRect.Right, this.selectionRect.Bottom);
				}
			}
			finally
			{
				editor.SetCaretStyle(options);
				editor.EndEdit();
				this.EndEdit();
			}
		}

		/// <summary>
		/// Rows Top through Bottom inclusive: Top 3 and Bottom 5 give 3. No selection gives 0.
		/// </summary>
		public int CommandCount()
		{
			if (this.selectionType == SelectionType.None)
			{
				return 0;
			}
			Rectangle rectangle = this.CommandBounds();
			return rectangle.Bottom - this.CommandBounds().Top + 1;
		}

		/// <summary>
		/// index is relative to the selection's top row. Block joins the row's segments, one per
		/// wrapped row, with the view's newline string; Stream takes the single segment. Returns
		/// null when nothing is selected or the row has no segment.
		/// </summary>
		public string SetCommandStatus(int index)
		{
			if (this.IsEmptySelection())
			{
				return null;
			}
			int top = this.selectionRect.Top;
			ArrayList arrayList = new ArrayList();
			this.GetLineSegments(index + top, arrayList);
			if (arrayList.Count == 0)
			{
				return null;
			}
			switch (this.CommandSelectionType())
			{
			case SelectionType.Block:
			{
				StringBuilder stringBuilder = new StringBuilder();
				for (int i = 0; i < arrayList.Count; i++)
				{
					Extent extent = (Extent)arrayList[i];
					stringBuilder.Append(this.SubstringRange(this.view.Lines().NameAt(extent.a().Y), extent.a().X, extent.b().X));
					if (i != arrayList.Count - 1)
					{
						stringBuilder.Append(this.view.GetNewLineStr());
					}
				}
				return stringBuilder.ToString();
			}
			case SelectionType.Stream:
			{
				Extent extent2 = (Extent)arrayList[0];
				return this.SubstringRange(this.view.Lines().NameAt(extent2.a().Y), extent2.a().X, extent2.b().X);
			}
			}
			return null;
		}

		string ICommandSink.CommandNameAt(int index)
		{
			return this.SetCommandStatus(index);
		}

		/// <summary>
		/// Same walk as SetCommandStatus but reads the line's short data. Separators are runs of
		/// '\0' as long as the newline string, so the output lines up character for character with
		/// the plain text; CopyToClipboard passes it through SelectedTextRaw as the second SetText
		/// argument.
		/// </summary>
		public string SetCommandLevel(int index)
		{
			if (this.IsEmptySelection())
			{
				return null;
			}
			int top = this.selectionRect.Top;
			ArrayList arrayList = new ArrayList();
			this.GetLineSegments(index + top, arrayList);
			if (arrayList.Count == 0)
			{
				return null;
			}
			switch (this.CommandSelectionType())
			{
			case SelectionType.Block:
			{
				StringBuilder stringBuilder = new StringBuilder();
				for (int i = 0; i < arrayList.Count; i++)
				{
					Extent extent = (Extent)arrayList[i];
					IDocumentNodes lines = this.view.Lines();
					Point point = extent.a();
					IEditorSource source = lines.LastIndexOfChar(point.Y);
					if (source != null)
					{
						stringBuilder.Append(this.SubstringRange(source.b(), extent.a().X, extent.b().X));
					}
					if (i != arrayList.Count - 1)
					{
						stringBuilder.Append(new string('\0', this.view.GetNewLineStr().Length));
					}
				}
				return stringBuilder.ToString();
			}
			case SelectionType.Stream:
			{
				Extent extent2 = (Extent)arrayList[0];
				IDocumentNodes lines2 = this.view.Lines();
				Point point2 = extent2.a();
				IEditorSource source2 = lines2.LastIndexOfChar(point2.Y);
				if (source2 == null)
				{
					return string.Empty;
				}
				return this.SubstringRange(source2.b(), extent2.a().X, extent2.b().X);
			}
			}
			return null;
		}

		public void MoveCaretBack()
		{
			this.MoveCaretLeft(false);
		}

		public void DeleteWordBack()
		{
			this.MoveCaretLeft(true);
		}

		public void DeleteForward()
		{
			this.MoveCaretRight(false);
		}

		public void DeleteWordForward()
		{
			this.MoveCaretRight(true);
		}

		/// <summary>
		/// Does nothing while bookmarks are locked. In one BreakLine group, an editable view first
		/// loses its selection when CanAutoScroll holds. Further work happens only if
		/// editor.EndUpdate() returns true and TabMode has MatchCase. On a blank line in a folding
		/// language, the current word from TryGetCurrentWord is inserted, re-indented and the caret
		/// restored; a line still blank then gets DeleteBackward over its columns.
		/// </summary>
		public void CommandToggleBookmark()
		{
			if (this.view.IsBookmarkLocked())
			{
				return;
			}
			bool flag = true;
			TextEditor editor = this.view.Source() as TextEditor;
			editor.FindBufferIndex(TokenKind.BreakLine);
			try
			{
				if (!((ChartModel)this.view).IsReadOnlyView())
				{
					if (this.CanAutoScroll())
					{
						flag = this.DeleteSelection();
					}
					if (editor.EndUpdate() && (editor.TabMode & SearchOptions.MatchCase) != 0)
					{
						string text = string.Empty;
						bool expand;
						if (editor.IsFoldingLanguage() && editor.MarkSaved().NameAt(editor.HistoryDepth().Y).Trim() == string.Empty)
						{
							expand = editor.TryGetCurrentWord(out text);
						}
						else
						{
							expand = false;
						}
						if (expand)
						{
							Point caret = editor.HistoryDepth();
							editor.SetNamedOption(text);
							this.CommandPointSelection(SelectionType.Stream, caret, this.view.CaretPosition());
							this.ReindentCurrentLine();
							editor.SetCaretPosition(caret);
							this.ClearSelection();
							if (editor.MarkSaved().NameAt(editor.HistoryDepth().Y).Trim() == string.Empty)
							{
								editor.DeleteBackward(editor.HistoryDepth().X);
								editor.RowHeight();
							}
						}
						else
						{
							// The new line takes the indent the parser gives it (re-indenting selects
							// the line, which is let go again).
							this.ReindentCurrentLine();
							this.ClearSelection();
						}
					}
				}
			}
			finally
			{
				editor.EndEdit();
			}
			if (!flag && !this.IsEmptySelection())
			{
				this.ClearSelection();
			}
		}

		/// <summary>
		/// Both UndoLast and RedoLast act only when the view is not read-only.
		/// </summary>
		public void UndoLast()
		{
			if (!((ChartModel)this.view).IsReadOnlyView())
			{
				((IDocumentOptions)this.view.Source()).IsLocked();
			}
		}

		public void RedoLast()
		{
			if (!((ChartModel)this.view).IsReadOnlyView())
			{
				this.view.Source().IsVisible();
			}
		}

		public void CommandNextBookmark()
		{
			this.SetCommandSelectionType(SelectionType.None);
		}

		/// <summary>
		/// Lines shorter than 2 are ignored, and X is clamped to 1..length-1: a caret at 3 on "abc"
		/// becomes 2. The character at X is taken, the calls run at X, the character is written
		/// again at X-1, and the caret ends at X+1, all in one Insert group.
		/// </summary>
		public void CommandRedoAll()
		{
			Point point = this.view.CaretPosition();
			string text = this.view.Lines().NameAt(point.Y);
			if (text.Length < 2)
			{
				return;
			}
			point.X = Math.Max(Math.Min(point.X, text.Length - 1), 1);
			ITextDocument document = this.view.Source();
			((IBufferView)document).FindBufferIndex(TokenKind.Insert);
			try
			{
				char c = text[point.X];
				((ICaretHost)document).SetCaretLine(point.X);
				((IDocumentOptions)document).HasOptionFlag(1);
				((ICaretHost)this.view).SetCaretLine(point.X - 1);
				((IDocumentOptions)document).ReadLine(c.ToString());
				((ICaretHost)document).SetCaretLine(point.X + 1);
			}
			finally
			{
				document.EndUpdate();
			}
		}

		/// <summary>
		/// Finds the next word (first) and the word after it (second). The second word is replaced
		/// first, so the first word's saved rectangle keeps its coordinates when it is replaced
		/// afterwards. If either word is missing, the caret goes back to where it started.
		/// </summary>
		public void CommandUndoAll()
		{
			((IBufferView)this.view.Source()).FindBufferIndex(TokenKind.Insert);
			try
			{
				Point point = this.view.CaretPosition();
				if (this.MoveToNextWordStart() && !this.IsEmptySelection())
				{
					Rectangle rectangle = this.CommandBounds();
					SelectionType type = this.CommandSelectionType();
					string text = this.CommandLabel();
					this.MoveToNextWordEnd();
					if (!this.IsEmptySelection())
					{
						this.view.CaretPosition();
						string text2 = this.CommandLabel();
						this.DeleteSelection();
						this.InsertText(text);
						((ICaretHost)this.view).MoveCaretToPoint(rectangle.Location);
						this.view.Selection().CommandRectSelection(type, rectangle);
						this.DeleteSelection();
						this.InsertText(text2);
						return;
					}
				}
				((ICaretHost)this.view).SetCaretPosition(point);
			}
			finally
			{
				this.view.Source().EndUpdate();
			}
		}

		/// <summary>
		/// Does nothing on the last line. The caret line's text is copied; after the HasOptionFlag
		/// and IsDirty calls inside BeginUpdate/EndUpdate, the caret moves to column 0 of the next
		/// line and the copy is written there.
		/// </summary>
		public void CommandFormatDocument()
		{
			Point point = this.view.CaretPosition();
			if (point.Y >= this.view.Lines().Count - 1)
			{
				return;
			}
			ITextDocument document = this.view.Source();
			((IBufferView)document).FindBufferIndex(TokenKind.Insert);
			try
			{
				IDocumentNodes lines = this.view.Lines();
				Point value = this.view.CaretPosition();
				string text = lines.NameAt(value.Y);
				this.view.BeginUpdate();
				((IDocumentOptions)document).HasOptionFlag(int.MaxValue);
				((IDocumentOptions)document).IsDirty();
				this.view.EndUpdate();
				((IDocumentOptions)document).IsReadOnly();
				((ICaretHost)document).ExtendCaretTo(0, document.CaretPosition().Y + 1);
				((IDocumentOptions)document).ReadLine(text);
			}
			finally
			{
				document.EndUpdate();
			}
		}

		/// <summary>
		/// Selects the caret line when nothing is selected, then copies it and deletes it through
		/// CopyLine, which is gated by CanCut.
		/// </summary>
		public void CommandToggleOverwrite()
		{
			if (this.IsEmptySelection())
			{
				this.SelectLine();
			}
			this.CopyLine();
		}

		public void DeleteLineOrSelection()
		{
			if (this.IsEmptySelection())
			{
				this.SelectLine();
			}
			this.DeleteSelection();
		}

		/// <summary>
		/// Snippet field navigation runs first. With no selection or a one-row selection, dirty
		/// lines get spaces from the caret column up to IndexOfChar of that column, and other lines
		/// get a tab. A selection of several rows is indented when the source and its lines are
		/// writable.
		/// </summary>
		public void CommandPreviousBookmark()
		{
			if (((ChartModel)this.view).NextSnippetField(this.view.CaretPosition()))
			{
				return;
			}
			if (this.IsEmptySelection() || this.CommandCount() == 1)
			{
				if (this.view.Lines().IsDirty())
				{
					IDocumentNodes lines = this.view.Lines();
					Point point = this.view.CaretPosition();
					point.X = ((ITextBuffer)lines).StartsWithAt(lines.NameAt(point.Y), point.X);
					int num = ((ITextBuffer)lines).IndexOfChar(point.X) - point.X;
					if (num > 0)
					{
						this.InsertText(new string(' ', num));
						return;
					}
				}
				else
				{
					this.InsertText('\t'.ToString());
				}
				return;
			}
			else if (!((IEditorModes)this.view.Source()).ReadOnly && !this.HasReadOnlyLines())
			{
				this.IndentSelection();
			}
		}

		/// <summary>
		/// Snippet field navigation runs first. With no selection the caret column becomes
		/// LastIndexOfChar of the current column; with a selection it is outdented.
		/// </summary>
		public void CommandFoldAll()
		{
			if (((ChartModel)this.view).PreviousSnippetField(this.view.CaretPosition()))
			{
				return;
			}
			if (this.IsEmptySelection())
			{
				((ICaretHost)this.view).SetCaretLine(((ITextBuffer)this.view.Lines()).LastIndexOfChar(this.view.CaretPosition().X));
				return;
			}
			this.OutdentSelection();
		}

		public void CommandUnfoldAll()
		{
			((IEditorModes)this.view.Source()).OverwriteMode = !((IEditorModes)this.view.Source()).OverwriteMode;
		}

		/// <summary>
		/// The selection is replaced only when CanAutoScroll holds, and the whole edit is one
		/// Insert group. A failed delete that leaves a selection clears it.
		/// </summary>
		public void InsertText(string text)
		{
			bool flag = true;
			((IBufferView)this.view.Source()).FindBufferIndex(TokenKind.Insert);
			try
			{
				if (this.CanAutoScroll())
				{
					flag = this.DeleteSelection();
				}
				((IDocumentOptions)this.view.Source()).ReadLine(text);
			}
			finally
			{
				this.view.Source().EndUpdate();
			}
			if (!flag && !this.IsEmptySelection())
			{
				this.ClearSelection();
			}
		}

		void ICommandSink.CommandInsertText(string text)
		{
			this.InsertText(text);
		}

		/// <summary>
		/// Each virtual reset writes one default through its setter, so a repaint happens only on a
		/// real change; the HasCustom… methods below compare the same fields with the same
		/// defaults.
		/// </summary>
		public virtual void CommandStopRecording()
		{
			this.SetCommandBackColor(EditorDefaults.SelectionColor);
		}

		public virtual void CommandRecord()
		{
			this.SetCommandForeColor(EditorDefaults.SelectionTextColor);
		}

		public virtual void CommandMacroReset()
		{
			this.SetCommandHighlightColor(EditorDefaults.InactiveCaptionColor);
		}

		public virtual void CommandPlayback()
		{
			this.SetCommandBorderColor(EditorDefaults.InactiveTextColor);
		}

		public virtual void CommandMacroClear()
		{
			this.SetCommandErrorColor(EditorDefaults.InactiveBarColor);
		}

		public virtual void CommandReset()
		{
			this.SetCommandBinding(EditorDefaults.CharacterKindFlagsValue);
		}

		public virtual void CommandRepeat()
		{
			this.SetCommandHistory(EditorDefaults.LineNumberModeFlagsValue);
		}

		public bool HasCustomLineColor()
		{
			return this.backColor != EditorDefaults.SelectionColor;
		}

		public bool HasCustomCaretColor()
		{
			return this.foreColor != EditorDefaults.SelectionTextColor;
		}

		public bool HasCustomHighlight()
		{
			return this.errorColor != EditorDefaults.InactiveCaptionColor;
		}

		public bool HasCustomMarkColor()
		{
			return this.borderColor != EditorDefaults.InactiveTextColor;
		}

		public bool HasCustomBorderColor()
		{
			return this.highlightColor != EditorDefaults.InactiveBarColor;
		}

		public bool HasCustomOptions()
		{
			return this.options != EditorDefaults.CharacterKindFlagsValue;
		}

		public bool HasCustomSelectionFlags()
		{
			return this.CommandHistory() != EditorDefaults.LineNumberModeFlagsValue;
		}

		public bool IsEmptySelection()
		{
			return this.selectionType == SelectionType.None;
		}

		public ZoomLevel2 MouseState()
		{
			return this.mouseState;
		}

		public void MouseState(ZoomLevel2 value)
		{
			this.mouseState = value;
		}

		/// <summary>
		/// Document offset of the selection start, or of the caret when there is no selection.
		/// </summary>
		public int CaretIndex()
		{
			return this.view.Source().DocumentIndexAt(this.SelectionStart());
		}

		int ICommandSink.CommandStatus()
		{
			return this.CaretIndex();
		}

		/// <summary>
		/// Writes selectionType directly instead of going through SetSelection, so no repaint or
		/// change event follows before the caret moves to the offset.
		/// </summary>
		public void CaretIndex(int value)
		{
			this.selectionType = SelectionType.None;
			((ICaretHost)this.view.Source()).MoveCaretToPoint(this.view.Source().LineAt(value));
		}

		void ICommandSink.SetCommandStatus(int value)
		{
			this.CaretIndex(value);
		}

		/// <summary>
		/// Length of the selected text including the newline strings between rows.
		/// </summary>
		public int CommandLevel()
		{
			return this.CommandLabel().Length;
		}

		/// <summary>
		/// Selects from the selection start to the point value characters past it: start offset 10
		/// with value 5 ends at offset 15. A negative value gives reversed points.
		/// </summary>
		public void MoveCaretBy(int value)
		{
			this.CommandPointSelection(SelectionType.Stream, this.SelectionStart(), this.view.Source().LineAt(this.CaretIndex() + value));
		}

		void ICommandSink.SetCommandLevel(int value)
		{
			this.MoveCaretBy(value);
		}

		/// <summary>
		/// Rows are joined with '\0' runs the length of the newline string; rows that return null
		/// are skipped.
		/// </summary>
		public string SelectedTextRaw()
		{
			if (this.IsEmptySelection())
			{
				return string.Empty;
			}
			StringBuilder stringBuilder = new StringBuilder();
			bool flag = true;
			for (int i = 0; i < this.CommandCount(); i++)
			{
				string text = this.SetCommandLevel(i);
				if (text != null)
				{
					if (!flag)
					{
						stringBuilder.Append(new string('\0', this.view.GetNewLineStr().Length));
					}
					stringBuilder.Append(text);
					flag = false;
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Rows are joined with the view's newline string; rows that return null are skipped, so no
		/// empty lines are added for them.
		/// </summary>
		public string CommandLabel()
		{
			if (this.IsEmptySelection())
			{
				return string.Empty;
			}
			StringBuilder stringBuilder = new StringBuilder();
			bool flag = true;
			for (int i = 0; i < this.CommandCount(); i++)
			{
				string text = this.SetCommandStatus(i);
				if (text != null)
				{
					if (!flag)
					{
						stringBuilder.Append(this.view.GetNewLineStr());
					}
					stringBuilder.Append(text);
					flag = false;
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Assigning text replaces the selection, or inserts at the caret, as Stream text.
		/// </summary>
		public void SelectedText(string value)
		{
			this.InsertTextAs(value, SelectionType.Stream);
		}

		void ICommandSink.SetCommandLabel(string value)
		{
			this.SelectedText(value);
		}

		public Rectangle CommandBounds()
		{
			return this.selectionRect;
		}

		/// <summary>
		/// Keeps the current type and passes the new rectangle through SetSelection's validation.
		/// </summary>
		public void Selection(Rectangle value)
		{
			this.SetSelection(this.selectionType, value);
		}

		void ICommandSink.SetCommandBounds(Rectangle value)
		{
			this.Selection(value);
		}

		public SelectionType CommandSelectionType()
		{
			return this.selectionType;
		}

		public void SetCommandSelectionType(SelectionType value)
		{
			this.SetSelection(value, this.selectionRect);
		}

		public ExportOptions CommandBinding()
		{
			return this.options;
		}

		/// <summary>
		/// Option1 clears the selection at once; while it stays set, UpdateSelection forces every
		/// new selection to None.
		/// </summary>
		public void SetCommandBinding(ExportOptions value)
		{
			if (this.options != value)
			{
				this.options = value;
				if ((value & ExportOptions.Option1) != 0)
				{
					this.ClearSelection();
				}
				if (this.view != null)
				{
					((ChartModel)this.view).RefreshView();
				}
				this.InvalidateSelection();
			}
		}

		public ViewMode CommandHistory()
		{
			return this.viewMode;
		}

		/// <summary>
		/// Re-submits the current selection so the new mode's coercion and validation apply to it.
		/// </summary>
		public void SetCommandHistory(ViewMode value)
		{
			if (this.viewMode != value)
			{
				this.viewMode = value;
				this.SetSelection(this.selectionType, this.selectionRect);
			}
		}

		/// <summary>
		/// Current nesting depth of BeginEdit/EndEdit.
		/// </summary>
		public int CommandSequence()
		{
			return this.updateCount;
		}

		/// <summary>True while an update is open (between BeginUpdate and EndUpdate).</summary>
		public bool IsCommandRecording()
		{
			return this.updateCount > 0;
		}

		public Color CommandForeColor()
		{
			return this.foreColor;
		}

		/// <summary>
		/// Each colour setter repaints the selection only when the value actually changes.
		/// </summary>
		public void SetCommandForeColor(Color value)
		{
			if (this.foreColor != value)
			{
				this.foreColor = value;
				this.InvalidateSelection();
			}
		}

		public Color CommandBackColor()
		{
			return this.backColor;
		}

		public void SetCommandBackColor(Color value)
		{
			if (this.backColor != value)
			{
				this.backColor = value;
				this.InvalidateSelection();
			}
		}

		public Color CommandBorderColor()
		{
			return this.borderColor;
		}

		public void SetCommandBorderColor(Color value)
		{
			if (this.borderColor != value)
			{
				this.borderColor = value;
				this.InvalidateSelection();
			}
		}

		public Color CommandErrorColor()
		{
			return this.errorColor;
		}

		public void SetCommandHighlightColor(Color value)
		{
			if (this.errorColor != value)
			{
				this.errorColor = value;
				this.InvalidateSelection();
			}
		}

		void ICommandSink.SetCommandErrorColor(Color value)
		{
			this.SetCommandHighlightColor(value);
		}

		public Color CommandHighlightColor()
		{
			return this.highlightColor;
		}

		public void SetCommandErrorColor(Color value)
		{
			if (this.highlightColor != value)
			{
				this.highlightColor = value;
				this.InvalidateSelection();
			}
		}

		void ICommandSink.SetCommandHighlightColor(Color value)
		{
			this.SetCommandErrorColor(value);
		}

		/// <summary>
		/// The memento is filled from this controller at once and applied back through
		/// RestoreMemento; callers should treat it as opaque.
		/// </summary>
		public object CreateMemento()
		{
			SelectionMemento memento = new SelectionMemento(this);
			memento.Load();
			return memento;
		}

		public void RestoreMemento(object memento)
		{
			((SelectionMemento)memento).Apply(this);
		}

		/// <summary>
		/// Synchronized instance methods lock the controller itself while the handler list is
		/// combined or removed.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddCommandExecuted(EventHandler handler)
		{
			this.selectionChanged = (EventHandler)Delegate.Combine(this.selectionChanged, handler);
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveCommandExecuted(EventHandler handler)
		{
			this.selectionChanged = (EventHandler)Delegate.Remove(this.selectionChanged, handler);
		}

		/// <summary>
		/// Source of the lines, caret, painter and document; most members cast it to ChartModel,
		/// ICaretHost or other interfaces.
		/// </summary>
		private IEditorView view;

		/// <summary>
		/// None means there is no selection, whatever selectionRect holds.
		/// </summary>
		private SelectionType selectionType;

		/// <summary>
		/// Location is the start corner. In Stream mode Right and Bottom give the end column and
		/// line, so Width may be negative across lines; in Block mode it spans the corners.
		/// </summary>
		private Rectangle selectionRect;

		/// <summary>
		/// Open BeginEdit depth; change events are held back while it is above zero.
		/// </summary>
		private int updateCount;

		/// <summary>
		/// Wrap flags for the start and end corners, read whenever a corner is mapped to visible or
		/// screen coordinates.
		/// </summary>
		private bool startWrapped;

		private bool endWrapped;

		/// <summary>
		/// Together with savedRect, the snapshot taken by the outermost BeginEdit and compared by
		/// EndEdit.
		/// </summary>
		private SelectionType savedSelectionType;

		/// <summary>
		/// Drag mode read by the timer: Zoom0 idle, Zoom1 caret only, Zoom2 character, Zoom3 word,
		/// Zoom4 line.
		/// </summary>
		private ZoomLevel2 mouseState;

		/// <summary>
		/// Direction of the current word drag, reset by StopDrag.
		/// </summary>
		private bool dragForward;

		private Timer dragTimer;

		private VoidAction dragAction;

		private StringTransform tabifyTransform;

		private StringTransform untabifyTransform;

		private StringTransform indentTransform;

		private StringTransform outdentTransform;

		private StringTransform lowerCaseTransform;

		private StringTransform upperCaseTransform;

		private StringTransform capitalizeTransform;

		private StringTransform removeWhitespaceTransform;

		private StringTransform commentTransform;

		private StringTransform uncommentTransform;

		/// <summary>
		/// Selection-changed handlers, raised by OnSelectionChanged.
		/// </summary>
		private EventHandler selectionChanged;

		private ExportOptions options = EditorDefaults.CharacterKindFlagsValue;

		private ViewMode viewMode = EditorDefaults.LineNumberModeFlagsValue;

		private Color foreColor = EditorDefaults.SelectionTextColor;

		private Color backColor = EditorDefaults.SelectionColor;

		private Color borderColor = EditorDefaults.InactiveTextColor;

		private Color errorColor = EditorDefaults.InactiveCaptionColor;

		private Color highlightColor = EditorDefaults.InactiveBarColor;

		private Rectangle savedRect = Rectangle.Empty;

		/// <summary>
		/// Fixed end of the selection during extension and drags.
		/// </summary>
		private Point anchor = new Point(0, 0);

		/// <summary>
		/// Last text position reached by a drag; UpdateDragCaret moves the caret there.
		/// </summary>
		private Point dragPoint = new Point(0, 0);
	}
}
