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
	/// The view side of the editor control: coordinates, painting, keys, mouse, scrolling and the
	/// members its parts call through IEditorView.
	/// </summary>
	internal partial class ChartModel : IEditorView
	{
		private SyntaxLinePainter renderer;
		private IParseContext lexer;
		private int updateDepth;
		private int keySlot;
		private bool wordWrap;
		private bool wrapAtMargin;
		private bool readOnlyView;
		private bool modified;
		private bool bookmarkLocked;
		private bool transparent;
		private bool showIndentGuides;
		private bool zoomLocked;
		private float zoomBaseSize;
		private bool mouseSelecting;
		private string sourcePath;
		private TextAlignment viewTheme;
		private DrawOptions viewOptions;
		private Color indentGuideColor = SystemColors.ControlLight;
		private Color readOnlyBackColor = SystemColors.Control;
		private Color selectionColor = SystemColors.Highlight;
		private Color lineColor = SystemColors.ControlDark;
		private Hashtable lookup = new Hashtable(StringComparer.OrdinalIgnoreCase);
		private char[] lookupSeparators = new char[] { '=' };
		private string searchPattern = string.Empty;
		private SearchOptions2 searchSettings;
		private Point searchOrigin;
		private int searchMatchCount;
		private bool searchWrap = true;
		private bool searchFound;
		private bool searchBackward;
		private IDialogHost searchDialog;
		private IPromptDialog replaceDialog;
		private ArrayList keyObservers = new ArrayList();
		private EventHandler loaded;
		private EventHandler closed;
		private EventHandler viewChanged;
		private LayoutChangeEventHandler viewListener;
		private SelectionChangedHandler selectionChanged;
		private TokenChangedHandler tokenChanged;

		#region Painting

		protected override void OnPaint(PaintEventArgs e)
		{
			painter.BeginDrawing(e.Graphics);
			try
			{
				painter.Font = Font;
				Rectangle client = ClientRectangle;
				int gutterWidth = GutterWidth();
				if (gutterWidth > 0)
				{
					gutter.DrawGutter(painter, new Rectangle(0, client.Top, gutterWidth, client.Height), scrolling.get_SelectionStart());
				}
				Rectangle text = new Rectangle(gutterWidth, client.Top, Math.Max(client.Width - gutterWidth, 0), client.Height);
				painter.IntersectClipRect(text.Left, text.Top, text.Width, text.Height);
				int first = scrolling.get_SelectionStart();
				int count = displayLines.GetCount();
				int last = Math.Min(count, first + VisibleLines() + 1);
				// The lexer colours the lines through the last one shown first (ITextDocument.RemoveLine
				// runs the document's parse-to-line).
				if (Lines().Count > 0)
				{
					source.RemoveLine(Math.Min(last, Lines().Count - 1));
				}
				Point origin = new Point(text.Left - scrolling.get_Column() * Math.Max(painter.CharWidth, 1), text.Top);
				renderer.RenderSurface(painter, first, last, origin, text, last >= count);
			}
			finally
			{
				painter.EndDrawing();
			}
			base.OnPaint(e);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// The painter fills every row and the area below the text itself.
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			painter.Font = Font;
			UpdateWordWrap();
			Invalidate();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (wordWrap)
			{
				UpdateWordWrap();
			}
			// The scroll bars' ranges and places follow the new size.
			((RichTextScrollManager)scrolling).get_Redo();
			Invalidate();
		}

		/// <summary>The width of the gutter at the left of the text.</summary>
		private int GutterWidth()
		{
			return gutter is GutterControl ? ((GutterControl)gutter).GetContentWidth() : 0;
		}

		public Color GetBackColor(bool readOnly)
		{
			return readOnly && readOnlyBackColor != Color.Empty ? readOnlyBackColor : BackColor;
		}

		public bool IsTransparent()
		{
			return transparent;
		}

		public bool HasBackImage()
		{
			return BackgroundImage != null;
		}

		public Color IndentGuideColor()
		{
			return indentGuideColor;
		}

		public bool ShowIndentGuides()
		{
			return showIndentGuides;
		}

		public bool IsFocused()
		{
			return Focused;
		}

		public bool WordWrap()
		{
			return wordWrap;
		}

		/// <summary>The size of the whole text in pixels.</summary>
		public Size DisplaySize()
		{
			return new Size(displayLines.k() * Math.Max(painter.CharWidth, 1) + GutterWidth(), displayLines.GetCount() * Math.Max(painter.LineHeight, 1));
		}

		/// <summary>The client area less the scroll bars shown at its right and bottom.</summary>
		private Rectangle ScrollableArea()
		{
			Rectangle r = ClientRectangle;
			RichTextScrollManager manager = scrolling as RichTextScrollManager;
			if (manager != null)
			{
				if (manager.get_HasVerticalScrollBar())
				{
					r.Width = Math.Max(r.Width - manager.get_VerticalScrollBar().Width, 0);
				}
				if (manager.get_HasHorizontalScrollBar())
				{
					r.Height = Math.Max(r.Height - manager.get_HorizontalScrollBar().Height, 0);
				}
			}
			return r;
		}

		/// <summary>The text area: the client area right of the gutter, left of and above the scroll bars.</summary>
		public Rectangle GetClientBounds()
		{
			Rectangle r = ScrollableArea();
			int gutterWidth = GutterWidth();
			return new Rectangle(r.Left + gutterWidth, r.Top, Math.Max(r.Width - gutterWidth, 0), r.Height);
		}

		public Rectangle GetDisplayBounds(bool withGutter)
		{
			return withGutter ? ClientRectangle : GetClientBounds();
		}

		/// <summary>Client position of a text position (column, line).</summary>
		public Point TextToScreen(int column, int line)
		{
			return TextToScreen(new Point(column, line), false);
		}

		public Point TextToScreen(Point position)
		{
			return TextToScreen(position, false);
		}

		public Point TextToScreen(Point position, bool wrapped)
		{
			Point visible = displayLines.IsInRange(position.X, position.Y);
			int charWidth = Math.Max(painter.CharWidth, 1);
			int x = GutterWidth() + (visible.X - scrolling.get_Column()) * charWidth;
			int y = (visible.Y - scrolling.get_SelectionStart()) * Math.Max(painter.LineHeight, 1);
			return new Point(x, y);
		}

		/// <summary>Text position (column, line) at a client point.</summary>
		public Point ScreenToText(int x, int y, ref bool wrapped)
		{
			int charWidth = Math.Max(painter.CharWidth, 1);
			int row = Math.Max(scrolling.get_SelectionStart() + y / Math.Max(painter.LineHeight, 1), 0);
			int column = Math.Max(scrolling.get_Column() + (x - GutterWidth() + charWidth / 2) / charWidth, 0);
			row = Math.Min(row, Math.Max(displayLines.GetCount() - 1, 0));
			Point position = displayLines.ReadRange(column, row);
			wrapped = row > 0 && displayLines.ReadRange(0, row).X > 0;
			return position;
		}

		/// <summary>The region of the client area that shows the lines between rect.Top and rect.Bottom.</summary>
		public Region LinesRegion(Rectangle lines)
		{
			Point top = TextToScreen(0, lines.Top);
			int height = (lines.Bottom - lines.Top + 1) * Math.Max(painter.LineHeight, 1);
			return new Region(new Rectangle(0, top.Y, ClientRectangle.Width, height));
		}

		/// <summary>The region covered by a selection of the given kind.</summary>
		public Region SelectionRegion(SelectionType type, Rectangle selection, bool startWrapped, bool endWrapped)
		{
			if (type == SelectionType.Block)
			{
				Point a = TextToScreen(selection.Location, startWrapped);
				Point b = TextToScreen(selection.Location + selection.Size, endWrapped);
				return new Region(Rectangle.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X) + 1, Math.Max(a.Y, b.Y) + Math.Max(painter.LineHeight, 1)));
			}
			return LinesRegion(new Rectangle(0, selection.Top, 0, selection.Height));
		}

		/// <summary>Paints lines from firstLine onto another surface (print preview and printing).</summary>
		public void DrawPage(IGraphicsContext graphics, int firstLine, Rectangle bounds, Point location, float scaleX, float scaleY, bool withGutter, bool lastPage)
		{
			graphics.ApplyScale(location.X, location.Y, scaleX, scaleY);
			try
			{
				graphics.Font = Font;
				SyntaxLinePainter pagePainter = new SyntaxLinePainter(graphics, this);
				int lineHeight = Math.Max(graphics.LineHeight, 1);
				int count = displayLines.GetCount();
				int last = Math.Min(count, firstLine + bounds.Height / lineHeight);
				pagePainter.RenderSurface(graphics, firstLine, last, bounds.Location, bounds, lastPage || last >= count);
			}
			finally
			{
				graphics.ClearWorldTransform();
			}
		}

		/// <summary>The view scrolled from the given first line and column: it is painted again.</summary>
		public void OnScroll(int oldLine, int oldColumn)
		{
			if (oldLine != scrolling.get_SelectionStart() || oldColumn != scrolling.get_Column())
			{
				Invalidate();
				if (viewChanged != null)
				{
					viewChanged(this, EventArgs.Empty);
				}
			}
		}

		public int ClientHeight()
		{
			return ClientRectangle.Height;
		}

		/// <summary>Takes the control's font into the painter and lays the lines out again.</summary>
		public void UpdateFontMetrics()
		{
			painter.Font = Font;
			UpdateWordWrap();
		}

		/// <summary>Brackets are matched while the brace settings select a bracket kind.</summary>
		public bool IsBraceMatchingEnabled()
		{
			return braces != null && braces.SelectionFlags() != TextFlags.None;
		}

		public Point CaretPosition()
		{
			return ((ICaretHost)source).CaretPosition();
		}

		/// <summary>Client point of a column on a client row; the margin is drawn there.</summary>
		public Point ColumnToPoint(int column, int y, bool clip)
		{
			int x = GutterWidth() + (column - scrolling.get_Column()) * Math.Max(painter.CharWidth, 1);
			if (clip)
			{
				Rectangle bounds = GetClientBounds();
				x = Math.Min(Math.Max(x, bounds.Left), bounds.Right);
			}
			return new Point(x, y);
		}

		/// <summary>The area the text lines take.</summary>
		public Rectangle LineBounds
		{
			get { return GetClientBounds(); }
		}

		public bool HitTestRender(IGraphicsContext graphics, Rectangle bounds, ScrollMode scrollMode, StyleFlags style, TokenState state)
		{
			return ((IRenderHost)renderer).HitTestRender(graphics, bounds, scrollMode, style, state);
		}

		#endregion

		#region Keys and mouse

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
				case Keys.Tab:
				case Keys.Enter:
				case Keys.Escape:
				case Keys.PageUp:
				case Keys.PageDown:
				case Keys.Home:
				case Keys.End:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled)
			{
				return;
			}
			// The open completion list takes its keys, as if it had the focus: the arrows and
			// pages move in it, Enter chooses, Escape closes.
			AutoCompleteBox list = CompletionBox();
			if (list != null && (e.KeyData == Keys.Return || e.KeyData == Keys.Escape || Array.IndexOf(list.GetListBox().NavigationKeys, e.KeyData) >= 0))
			{
				WindowHelper.SendWindowMessage(list.GetListBox().Handle, 0x100, (IntPtr)(int)e.KeyData, IntPtr.Zero);
				e.SuppressKeyPress = true;
				return;
			}
			// The key map runs the command bound to the key in the current chord table; a chord
			// prefix only switches the table. A key the map runs drops the character it makes
			// (Enter, Ctrl+Z); one that makes none (End, an arrow) leaves the next alone.
			if (keyBindings.TryGetKeyCode(e.KeyData, ref keySlot))
			{
				e.SuppressKeyPress = true;
				Invalidate();
			}
		}

		/// <summary>Every character is the editor's to take, none is a mnemonic of the form.</summary>
		protected override bool IsInputChar(char charCode)
		{
			return true;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			// Only printable characters reach the text; control characters are left to the key map.
			if (!e.Handled && e.KeyChar >= ' ' && !readOnlyView)
			{
				InsertChar(e.KeyChar);
				e.Handled = true;
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (!Focused)
			{
				Focus();
			}
			if (e.Button == MouseButtons.Left && e.X >= GutterWidth())
			{
				bool extend = (ModifierKeys & Keys.Shift) != 0;
				SetCaretAtPoint(new Point(e.X, e.Y), extend && e.Clicks < 2);
				if (e.Clicks == 2)
				{
					// A double click selects the word under the pointer.
					((ICommandSink)selection).SelectWordAtCaret();
					Invalidate();
					return;
				}
				mouseSelecting = true;
				Capture = true;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (mouseSelecting)
			{
				SetCaretAtPoint(new Point(e.X, e.Y), true);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			mouseSelecting = false;
			Capture = false;
			if (e.Button == MouseButtons.Right)
			{
				ShowContextMenu(new Point(e.X, e.Y));
			}
		}

		#region Context menu

		private bool contextMenuEnabled = true;
		private ContextMenu editMenu;
		private MenuItem undoItem, redoItem, cutItem, copyItem, pasteItem, selectAllItem, deleteItem;

		public bool GetContextMenuEnabled()
		{
			return contextMenuEnabled;
		}

		public void SetContextMenuEnabled(bool value)
		{
			contextMenuEnabled = value;
		}

		/// <summary>
		/// The items are kept so UpdateMenuState can enable them before each show; "-" entries
		/// are separators. The selection's CopyLine cuts, CutLine copies and PasteText pastes.
		/// </summary>
		protected virtual void CreateContextMenu()
		{
			editMenu = new ContextMenu();
			undoItem = new MenuItem(LocalizedStrings.UndoMenuText, delegate { Undo(); });
			redoItem = new MenuItem(LocalizedStrings.RedoMenuText, delegate { Redo(); });
			cutItem = new MenuItem(LocalizedStrings.CutMenuText, delegate { selection.CopyLine(); OnTextChanged(EventArgs.Empty); });
			copyItem = new MenuItem(LocalizedStrings.CopyMenuText, delegate { selection.CutLine(); });
			pasteItem = new MenuItem(LocalizedStrings.PasteMenuText, delegate { selection.PasteText(); OnTextChanged(EventArgs.Empty); });
			selectAllItem = new MenuItem(LocalizedStrings.SelectAllMenuText, delegate { selection.SelectAll(); Invalidate(); });
			deleteItem = new MenuItem(LocalizedStrings.DeleteMenuText, delegate { DeleteChar(); });
			editMenu.MenuItems.Add(undoItem);
			editMenu.MenuItems.Add(redoItem);
			editMenu.MenuItems.Add("-");
			editMenu.MenuItems.Add(cutItem);
			editMenu.MenuItems.Add(copyItem);
			editMenu.MenuItems.Add(pasteItem);
			editMenu.MenuItems.Add(selectAllItem);
			editMenu.MenuItems.Add("-");
			editMenu.MenuItems.Add(deleteItem);
		}

		protected virtual void UpdateMenuState()
		{
			SelectionController controller = selection as SelectionController;
			undoItem.Enabled = !readOnlyView;
			redoItem.Enabled = !readOnlyView;
			cutItem.Enabled = controller == null || controller.CanCut();
			copyItem.Enabled = controller == null || controller.CanCopy();
			pasteItem.Enabled = controller == null || controller.CanPaste();
			selectAllItem.Enabled = Text != string.Empty;
		}

		/// <summary>Builds the menu on first use and refreshes it every time it is shown.</summary>
		protected virtual void ShowContextMenu(Point point)
		{
			if (!contextMenuEnabled)
			{
				return;
			}
			if (editMenu == null)
			{
				CreateContextMenu();
			}
			UpdateMenuState();
			editMenu.Show(this, point);
		}

		#endregion

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			scrolling.set_SelectionStart(Math.Max(scrolling.get_SelectionStart() - Math.Sign(e.Delta) * 3, 0));
			Invalidate();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		/// <summary>True while something listens for the keys the map runs.</summary>
		public bool HasObservers()
		{
			return keyObservers.Count > 0;
		}

		public void NotifyObservers(FontOption binding)
		{
			foreach (ObjectAction observer in (ArrayList)keyObservers.Clone())
			{
				observer(binding);
			}
		}

		#endregion

		#region Text and caret

		public override string Text
		{
			get
			{
				return source == null ? string.Empty : ((IFileCollection)source.DocumentEncoding()).g();
			}
			set
			{
				if (source == null)
				{
					return;
				}
				((IFileCollection)source.DocumentEncoding()).ReadLine(value ?? string.Empty);
				((ICaretHost)source).SetCaretPosition(new Point(0, 0));
				scrolling.set_SelectionStart(0);
				scrolling.set_Column(0);
				Invalidate();
				OnTextChanged(EventArgs.Empty);
			}
		}

		public void SetSyntaxParser(IParseContext value)
		{
			lexer = value;
			source.SetDocumentMetadata(value);
			Invalidate();
		}

		public IParseContext Lexer()
		{
			return lexer;
		}

		public void SetCursorPos(Point position)
		{
			((ICaretHost)source).SetCaretPosition(new Point(position.X, position.Y));
			Invalidate();
		}

		public void HitTest(Point point, ref HitTestInfo info)
		{
			bool wrapped = false;
			Point position = ScreenToText(point.X, point.Y, ref wrapped);
			info.Column = position.X;
			info.Line = position.Y;
		}

		public void InsertChar(char value)
		{
			if (readOnlyView)
			{
				return;
			}
			// A character that ends the word closes the completion list without a choice.
			if (CompletionBox() != null && !char.IsLetterOrDigit(value) && value != '_')
			{
				((IEditableItem)completionBox).Deselect();
			}
			selection.CommandInsertText(value == '\r' ? GetNewLineStr() : value.ToString());
			modified = true;
			ScrollToCaret();
			OnTextChanged(EventArgs.Empty);
			// A typed character may open completion (the parser decides, e.g. after a '.').
			if (value != '\r')
			{
				RequestCompletion(ParseStage.None, value, 0);
			}
		}

		public void DeleteChar()
		{
			if (!readOnlyView)
			{
				selection.DeleteForward();
				OnTextChanged(EventArgs.Empty);
			}
		}

		public void Undo()
		{
			source.Undo();
			Invalidate();
			OnTextChanged(EventArgs.Empty);
		}

		public void Redo()
		{
			source.Redo();
			Invalidate();
			OnTextChanged(EventArgs.Empty);
		}

		public string SelectedText()
		{
			return selection.CommandLabel();
		}

		/// <summary>The line separator of the document's lines.</summary>
		public string GetNewLineStr()
		{
			TextBuffer2 lines = source.DocumentEncoding() as TextBuffer2;
			return lines != null ? lines.LineSeparator() : Environment.NewLine;
		}

		/// <summary>Scrolls so that the caret is in view.</summary>
		public void ScrollToCaret()
		{
			Point caret = ((ICaretHost)source).CaretPosition();
			Point visible = displayLines.IsInRange(caret.X, caret.Y);
			int first = scrolling.get_SelectionStart();
			int lines = Math.Max(VisibleLines(), 1);
			if (visible.Y < first)
			{
				scrolling.set_SelectionStart(visible.Y);
			}
			else if (visible.Y >= first + lines)
			{
				scrolling.set_SelectionStart(visible.Y - lines + 1);
			}
			int column = scrolling.get_Column();
			int columns = Math.Max(VisibleColumns(), 1);
			if (!wordWrap && visible.X < column)
			{
				scrolling.set_Column(visible.X);
			}
			else if (!wordWrap && visible.X >= column + columns)
			{
				scrolling.set_Column(visible.X - columns + 1);
			}
			Invalidate();
		}

		private Point selectionAnchor;

		/// <summary>
		/// Puts the caret at a text position. Extending keeps the selection's anchor (the caret
		/// position before the first extending move) and selects from it to the new position.
		/// </summary>
		private void PlaceCaret(int x, int y, bool extend)
		{
			Point caret = ((ICaretHost)source).CaretPosition();
			Point target = new Point(x, y);
			if (extend)
			{
				if (selection.IsEmptySelection())
				{
					selectionAnchor = caret;
				}
				((ICaretHost)source).SetCaretPosition(target);
				Point start = selectionAnchor, end = ((ICaretHost)source).CaretPosition();
				if (start.Y > end.Y || start.Y == end.Y && start.X > end.X)
				{
					Point swap = start;
					start = end;
					end = swap;
				}
				selection.CommandPointSelection(SelectionType.Stream, start, end);
			}
			else
			{
				selection.ClearSelection();
				((ICaretHost)source).SetCaretPosition(target);
			}
		}

		public void SetCaretAtPoint(Point position, bool extend)
		{
			bool wrapped = false;
			Point text = ScreenToText(position.X, position.Y, ref wrapped);
			PlaceCaret(text.X, text.Y, extend);
			Invalidate();
		}

		#endregion
	}
}
