/*
 * Paints the text area of a syntax editor one display line at a time. RenderSurface first
 * refreshes per-pass state: the separator-mark table, selection colors and visibility, and the
 * syntax-error and code-snippet styles. It then calls _wordsLoop for each display line. _wordsLoop
 * splits the line into runs that share token type, selection state, overlapping range color and
 * indent-guide state, and draws each run with drawText. After the text it draws end-of-line
 * symbols, the rest of the row background, block-selection borders and marks, then the separator
 * rules and the background below the last line. Almost every primitive is bracketed by two
 * HitTestRender calls through the shared _cdp state. A true result from the ScrollMode.Off call
 * skips the built-in drawing, and the ScrollMode.On call always follows.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	internal partial class SyntaxLinePainter : SyntaxTextRenderer
	{
		/// <summary>
		/// Caches every settings object the host model exposes in fields that all drawing methods
		/// read. LexStyles is cast to SeriesList because FindSpanAt indexes it by a range's Offset.
		/// </summary>
		public SyntaxLinePainter(IGraphicsContext graphics, ChartModel iEditor)
			: base(graphics, iEditor)
		{
			_g = graphics;
			_ColoringEditor = iEditor;
			_DisplayLines = iEditor.DisplayLines();
			_WhiteSpace = iEditor.WhiteSpace();
			_Selection = iEditor.Selection();
			_LexStyles = (SeriesList)iEditor.LexStyles();
			_LineSeparator = iEditor.LineSeparator();
			_Gutter = iEditor.Gutter();
			_Braces = iEditor.Braces();
			_Outlining = iEditor.Outlining();
			_Spelling = iEditor.Spelling();
			_HyperText = iEditor.HyperText();
			// RenderSurface clears this list at the start of each pass. _wordsLoop hands it to the
			// document format's InsertItems for each line and then queries it through FindSpanAt.
			_overlaped_colorers = new System.Collections.ArrayList();
		}
		#region Privates

		private void _fillSeparatorMark()
		{
			if (_separatorMarks == null)
				_separatorMarks = new Hashtable();
			// Cleared on every call so that flags from the previous pass do not carry over.
			_separatorMarks.Clear();
			TextEditor ctrl = (TextEditor)_ColoringEditor.Source();
			foreach (ISyntaxRange mark in ctrl.IsVisible())
			{
				Point position = mark.Location;
				if (position.X >= ctrl.MarkSaved().CountAt(mark.Location.Y))
					_separatorMarks[mark.Location.Y] = true;
			}
		}

		/// <summary>
		/// Draws only the top and bottom rules of a highlighted span, in the line separator's
		/// border color, and only when that color is set. The flags start at Flag5 and add Flag2
		/// for a text run or Flag9 for a background, plus Flag3 when selected. The word, offsets
		/// and style code are loaded into _cdp so the hit-test hook can see what is being drawn.
		/// </summary>
		private void drawSelectionLine(int x, int y, int xRight, int yBottom, int style, int linePos, int textLine, string word, bool isSelected, bool isBackground)
		{
			if (_LineSeparator.Border != Color.Empty)
			{
				_g.BorderColor = _LineSeparator.Border;
				Rectangle rect = new Rectangle(x, y, xRight - x, yBottom - y);
				StyleFlags dtf = StyleFlags.Flag5;
				if (!isBackground)
					dtf |= StyleFlags.Flag2;
				else
					dtf |= StyleFlags.Flag9;
				if (isSelected)
					dtf |= StyleFlags.Flag3;
				_cdp.Reset();
				_cdp.Text = word;
				_cdp.EndOffset = textLine;
				_cdp.StartOffset = linePos;
				_cdp.Kind = (short)style;
				// A true result from the Off pass suppresses the two rules; the On pass runs
				// either way.
				if (!HitTestRender(_g, rect, ScrollMode.Off, dtf, _cdp))
				{
					_g.DrawLine(x, y, xRight, y);
					_g.DrawLine(x, yBottom, xRight, yBottom);
				}
				HitTestRender(_g, rect, ScrollMode.On, dtf, _cdp);
			}
		}

		/// <summary>
		/// Works like drawSelectionLine, but takes its color from the range style's Outline and
		/// starts from Flag24. It draws nothing when that outline is empty.
		/// </summary>
		private void drawLineColor(int x, int y, int xRight, int yBottom, int style, int linePos, int textLine, string word, bool isSelected, bool isBackground, ISeries lineColor)
		{
			if (lineColor.Outline != Color.Empty)
			{
				_g.BorderColor = lineColor.Outline;
				Rectangle rect = new Rectangle(x, y, xRight - x, yBottom - y);
				StyleFlags dtf = StyleFlags.Flag24;
				if (!isBackground)
					dtf |= StyleFlags.Flag2;
				else
					dtf |= StyleFlags.Flag9;
				if (isSelected)
					dtf |= StyleFlags.Flag3;
				_cdp.Reset();
				_cdp.Text = word;
				_cdp.EndOffset = textLine;
				_cdp.StartOffset = linePos;
				_cdp.Kind = (short)style;
				if (!HitTestRender(_g, rect, ScrollMode.Off, dtf, _cdp))
				{
					_g.DrawLine(x, y, xRight, y);
					_g.DrawLine(x, yBottom, xRight, yBottom);
				}
				HitTestRender(_g, rect, ScrollMode.On, dtf, _cdp);
			}
		}

		/// <summary>
		/// Fills the rectangle with whatever BackColor the caller set on _g. It then overlays
		/// outline rules: the range style's rules only when its Flags include Flag1, and the
		/// separator rules when the row is highlighted. Style -1 and an empty word mark these as
		/// background calls.
		/// </summary>
		private void drawBackground(int x, int y, int w, int h, int textLine, bool isSelected, bool isHighlighted, ISeries lineColor)
		{
			Rectangle rect = new Rectangle(x, y, w, h);
			StyleFlags dtf = StyleFlags.Flag9;
			if (isSelected)
				dtf |= StyleFlags.Flag3;
			_cdp.Reset();
			_cdp.EndOffset = textLine;
			if (!HitTestRender(_g, rect, ScrollMode.Off, dtf, _cdp))
			{
				_g.FillRectangle(x, y, w, h);
			}
			HitTestRender(_g, rect, ScrollMode.On, dtf, _cdp);

			// The rules are passed y - 1 and y + h - 1, so both sit inside a row whose top is at
			// y.
			if (lineColor != null && lineColor.Outline != Color.Empty && (lineColor.Flags & MarkFlags.Flag1) != 0)
				drawLineColor(x, y - 1, x + w, y + h - 1, -1, 0, textLine, string.Empty, isSelected, true, lineColor);
			if (isHighlighted)
				drawSelectionLine(x, y - 1, x + w, y + h - 1, -1, 0, textLine, string.Empty, isSelected, true);
		}

		/// <summary>
		/// Paints the row from the end of the drawn text (point.X) to xRight. When a selection
		/// reaches this area it is split into up to three bands: plain before the selection, the
		/// selection color, and plain after. Otherwise one plain band is drawn, followed by indent
		/// guides when requested.
		/// </summary>
		private void drawSelection(int xRight, Point point, ColorStyle wordColor, bool hasSelection, bool isFullySelected, int tabIndent, int selStart, int selEnd, int currentLine, bool isHighlighted, bool isReadOnly, bool drawGuides, int startX, int guideCount)
		{
			if (xRight > point.X)
			{
				// Plain color: a range style with Flag1 resolves a foreground against the editor
				// back color. Without one, a highlighted row uses the separator background when
				// set, else the editor back color.
				Color pColor = (wordColor != null && (wordColor.Flags & MarkFlags.Flag1) != 0) ? wordColor.ResolveForeground(_ColoringEditor.GetBackColor(isReadOnly)) : ((isHighlighted && _LineSeparator.Background != Color.Empty) ? _LineSeparator.Background : _ColoringEditor.GetBackColor(isReadOnly));
				// Because && binds tighter than ||, hasSelection gates only the CommandBinding
				// bit-4 test. Block selection type or isFullySelected alone are enough.
				bool selected = hasSelection && (4 & (int)_Selection.CommandBinding()) != 0 || _Selection.CommandSelectionType() == SelectionType.Block || isFullySelected;
				// On a transparent editor or one with a back image, plain bands are left unpainted
				// unless the row is highlighted or a range color applies.
				bool transparent = (_ColoringEditor.IsTransparent() || _ColoringEditor.HasBackImage()) && !isHighlighted && wordColor == null;
				int height = _g.LineHeight;
				if (selected)
				{
					// For an empty line selected in full, selStart is 0, so this measures one
					// column, from 0 to 1.
					if (isFullySelected)
					{
						selEnd = selStart + 1;
					}
					int mIndent = ((GutterControl)_Gutter).GetContentWidth();
					// MeasureLine returns int.MaxValue for a column past the line. Since tabIndent
					// is the gutter width minus the line's start x, subtracting (tabIndent -
					// mIndent) adds that start x. For example, start x 40 and a measure of 24 give
					// 64.
					int startPos = MeasureLine(currentLine, 0, selStart);
					if (startPos != int.MaxValue)
						startPos -= (tabIndent - mIndent);
					int endPos = MeasureLine(currentLine, 0, selEnd);
					if (endPos != int.MaxValue)
						endPos -= (tabIndent - mIndent);
					else
						endPos = xRight;
					// If the selection ends at or before the current x, the plain band below is
					// used instead.
					if (endPos > point.X)
					{
						// Clamped so the selection band never starts inside text that was already
						// drawn.
						startPos = Math.Max(startPos, point.X);
						if (startPos > point.X && !transparent)
						{
							_g.BackColor = pColor;
							drawBackground(point.X, point.Y, startPos - point.X, height, currentLine, false, isHighlighted, (ISeries)wordColor);
						}
						_g.BackColor = _SelectionBackColor;
						drawBackground(startPos, point.Y, endPos - startPos, height, currentLine, true, isHighlighted, (ISeries)wordColor);
						if (endPos < xRight && !transparent)
						{
							_g.BackColor = pColor;
							drawBackground(endPos, point.Y, xRight - endPos, height, currentLine, false, isHighlighted, (ISeries)wordColor);
						}
						// Rows handled as selected return here, so they get no indent guides.
						return;
					}
				}
				if (!transparent)
				{
					_g.BackColor = pColor;
					drawBackground(point.X, point.Y, xRight - point.X, _g.LineHeight, currentLine, false, isHighlighted, (ISeries)wordColor);
				}

				if (drawGuides)
				{
					for (int i = 1; i <= guideCount; ++i)
					{
						// A guide is drawn at column i only when the line buffer's IndexOfChar(i -
						// 1) returns i. Columns inside the selection span are skipped.
						if (i == ((ITextBuffer)_ColoringEditor.Lines()).IndexOfChar(i - 1))
						{
							if (!hasSelection || i < selStart || i > selEnd)
							{
								// The x position is startX plus MeasureChar(' ', i). For example,
								// a result of 28 with startX 40 places the guide at 68.
								int pos = _g.MeasureChar(' ', i) + startX;
								this.drawLine(pos, point.Y, point.Y + height);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Draws the requested sides of rect in the given color using inclusive pixel edges (Width
		/// - 1, Height - 1), then restores the previous border color. It does nothing for an empty
		/// color, no sides, or a negative width.
		/// </summary>
		private void _drawBounds(Rectangle rect, Border3DSide style, Color color)
		{
			if (color != Color.Empty && style != 0 && rect.Width >= 0)
			{
				Color bkColor = _g.BorderColor;
				_g.BorderColor = color;
				if ((style & Border3DSide.Left) != 0)
				{
					_g.DrawLine(rect.X, rect.Y, rect.X, rect.Y + rect.Height - 1);
				}
				if ((style & Border3DSide.Right) != 0)
				{
					_g.DrawLine(rect.X + rect.Width - 1, rect.Y, rect.X + rect.Width - 1, rect.Y + rect.Height - 1);
				}
				if ((style & Border3DSide.Top) != 0)
				{
					_g.DrawLine(rect.X, rect.Y, rect.X + rect.Width - 1, rect.Y);
				}
				if ((style & Border3DSide.Bottom) != 0)
				{
					_g.DrawLine(rect.X, rect.Y + rect.Height - 1, rect.X + rect.Width - 1, rect.Y + rect.Height - 1);
				}
				_g.BorderColor = bkColor;
			}
		}

		/// <summary>
		/// Converts a text column on a display line to a screen x. int.MaxValue means the selection
		/// runs past the line end. In block mode or with CommandBinding bit 4, it maps to the full
		/// display width; otherwise it maps to the x just after the line's last character.
		/// </summary>
		private int _RealPosToXPosX(int xPos, int yPosY)
		{
			if (xPos == int.MaxValue)
			{
				if ((4 & (int)_ColoringEditor.Selection().CommandBinding()) != 0 || _Selection.CommandSelectionType() == SelectionType.Block)
				{
					xPos = _ColoringEditor.DisplaySize().Width;
				}
				else
				{
					Point pnt = _ColoringEditor.TextToScreen(_DisplayLines.NameAt(yPosY).Length, yPosY);
					xPos = pnt.X;
				}
			}
			else
			{
				xPos = _ColoringEditor.TextToScreen(xPos, yPosY).X;
			}
			return xPos;
		}

		/// <summary>
		/// Returns the selected span of a neighbouring display line in screen x. It returns false
		/// when the line index is out of range, the line has no selection, or the span is empty
		/// before or after conversion.
		/// </summary>
		private bool _canColoringBlockLines(int indexLine, out int x1, out int x2)
		{
			x1 = 0; x2 = 0;
			if (indexLine < 0 || indexLine >= _DisplayLines.GetCount())
				return false;
			if (!_Selection.TryGetSelectionLine(indexLine, out x1, out x2))
				return false;
			if (x2 <= x1)
				return false;
			x1 = _RealPosToXPosX(x1, indexLine);
			x2 = _RealPosToXPosX(x2, indexLine);
			return x2 > x1;
		}

		/// <summary>
		/// Outlines one row of a block selection. The left and right edges are always drawn. The
		/// top and bottom edges are drawn only where the row above or below has no selection
		/// covering them, so stacked rows merge into one outline. For example, with this row at
		/// 100..200 and the row above at 120..180, the top is drawn over 100..120 and 180..200.
		/// </summary>
		private void _drawBorderOfSelectionBlock(int selStart, int selEnd, int yPosY, int line, int length)
		{
			int nonVisibleBeforeWidthRE = _RealPosToXPosX(selStart, line);
			int visibleRIghtWidthRE = _RealPosToXPosX(selEnd, line);

			if (visibleRIghtWidthRE > nonVisibleBeforeWidthRE)
			{
				this._drawBounds(new Rectangle(nonVisibleBeforeWidthRE, yPosY, visibleRIghtWidthRE - nonVisibleBeforeWidthRE, _g.LineHeight), Border3DSide.Left | Border3DSide.Right, _Selection.CommandHighlightColor());

				int visLineStart, visLineEnd;
				if (_canColoringBlockLines(line - 1, out visLineStart, out visLineEnd))
				{
					if (visLineStart > nonVisibleBeforeWidthRE)
					{
						visLineStart = Math.Min(visLineStart, visibleRIghtWidthRE);
						this._drawBounds(new Rectangle(nonVisibleBeforeWidthRE, yPosY, Math.Min(visLineStart, visLineEnd) - nonVisibleBeforeWidthRE, _g.LineHeight), Border3DSide.Top, _Selection.CommandHighlightColor());
					}
					if (visLineEnd < visibleRIghtWidthRE)
					{
						this._drawBounds(new Rectangle(visLineEnd, yPosY, visibleRIghtWidthRE - visLineEnd, _g.LineHeight), Border3DSide.Top, _Selection.CommandHighlightColor());
					}
				}
				else
				{
					// No selection on the line above, so the whole top edge is drawn.
					this._drawBounds(new Rectangle(nonVisibleBeforeWidthRE, yPosY, visibleRIghtWidthRE - nonVisibleBeforeWidthRE, _g.LineHeight), Border3DSide.Top, _Selection.CommandHighlightColor());
				}
				if (_canColoringBlockLines(line + 1, out visLineStart, out visLineEnd))
				{
					if (visLineStart > nonVisibleBeforeWidthRE)
					{
						visLineStart = Math.Min(visLineStart, visibleRIghtWidthRE);
						this._drawBounds(new Rectangle(nonVisibleBeforeWidthRE, yPosY, visLineStart - nonVisibleBeforeWidthRE, _g.LineHeight), Border3DSide.Bottom, _Selection.CommandHighlightColor());
					}
					if (visLineEnd < visibleRIghtWidthRE)
					{
						// Clamped to this row's left edge so the bottom segment never starts left
						// of the row.
						visLineEnd = Math.Max(visLineEnd, nonVisibleBeforeWidthRE);
						this._drawBounds(new Rectangle(visLineEnd, yPosY, visibleRIghtWidthRE - visLineEnd, _g.LineHeight), Border3DSide.Bottom, _Selection.CommandHighlightColor());
					}
				}
				else
					this._drawBounds(new Rectangle(nonVisibleBeforeWidthRE, yPosY, visibleRIghtWidthRE - nonVisibleBeforeWidthRE, _g.LineHeight), Border3DSide.Bottom, _Selection.CommandHighlightColor());
			}
		}

		/// <summary>
		/// Runs only when the editor's ActiveRange is in its CanUndo collection. It then outlines
		/// every span in that collection with the same OpenTag: FrameRectOutline for the active
		/// span and DrawBox for the others. Both use the code-snippet style's fore color or the
		/// default plain text color.
		/// </summary>
		private void drawActiveSpans(IGraphicsContext pkg)
		{
			TextEditor editor = (TextEditor)_ColoringEditor.Source();
			if (editor.ActiveRange != null && editor.CanUndo().Contains((Extent)editor.ActiveRange))
			{
				foreach (MarkedSpan link in editor.CanUndo())
				{
					if (link.OpenTag == editor.ActiveRange.OpenTag)
					{
						Point sourcePos = link.End;
						Point destPos = link.Start;
						// Zero-length spans, whose start equals their end, are skipped.
						if (sourcePos.Y == destPos.Y && sourcePos.X == destPos.X)
							continue;
						Point connSourcePos = _ColoringEditor.TextToScreen(link.Start);
						Point connDestPos = _ColoringEditor.TextToScreen(link.End);
						// The height adds one line height to the row difference, so a span on a
						// single row is exactly one line tall.
						Rectangle rect = new Rectangle(connSourcePos, new Size(connDestPos.X - connSourcePos.X, connDestPos.Y - connSourcePos.Y + pkg.LineHeight));
						Color color = (_CodeSnippetStyle != null) ? _CodeSnippetStyle.ForeColor : EditorDefaults.PlainTextColor;
						// A reference comparison: only the very object stored in ActiveRange is
						// drawn with the frame.
						if ((object)link == (object)editor.ActiveRange)
						{
							// FrameRectOutline draws with BackColor here, so the back color is
							// swapped in and restored afterwards.
							Color oldColor = pkg.BackColor;
							pkg.BackColor = color;
							pkg.FrameRectOutline(rect.Left, rect.Top, rect.Width - 1, rect.Height - 1);
							pkg.BackColor = oldColor;
						}
						else
							pkg.DrawBox(rect.Left, rect.Top, rect.Width - 1, rect.Height - 1, color);
					}
				}
			}
		}

		/// <summary>
		/// Draws a vertical indent guide in the editor's guide color and restores the previous
		/// border color.
		/// </summary>
		private void drawLine(int x, int yTop, int yBottom)
		{
			Color brushColor = _g.BorderColor;
			_g.BorderColor = _ColoringEditor.IndentGuideColor();
			_g.DrawLine(x, yTop, x, yBottom);
			_g.BorderColor = brushColor;
		}

		/// <summary>
		/// Draws the run word[startPos..endPos] and returns its measured width, which the caller
		/// adds to x. startPos 0 with endPos -1 means the whole word. Colors come from the token
		/// style looked up by pos, or from editor defaults. Range colors, whitespace symbols and
		/// overlays for outlining, braces, spelling and syntax errors follow.
		/// </summary>
		private int drawText(Point point, string word, int pos, ColorStyle wordColor, bool isSelected, int textLine, int startPos, int endPos, bool isSymbol, bool isHighlighted, bool isReadOnly, bool showGuide)
		{
			LayoutFlags tt = LayoutFlags.None;
			IStyle fs = this.GetTokenStyle(pos, ref tt);
			bool hasBackImage = _ColoringEditor.HasBackImage();
			// When IsRenderDirty reports true, token styles are ignored and the editor's font and
			// colors are used.
			if (this.IsRenderDirty())
				fs = null;
			// Example: for "return x;" with startPos 0 and endPos 5, the run is "return", of
			// length 5 - 0 + 1.
			string tmpWord = (startPos == 0 && endPos == -1) ? word : word.Substring(startPos, endPos - startPos + 1);
			if (fs != null)
			{
				_g.Style = this.GetFontStyle(fs.FontStyle, tt);
				if (isSelected)
				{
					// ResolveSelectionColor keeps the token's color when CommandBinding bit 8 is
					// set; otherwise the selection fore color is used.
					_g.TextColor = this.ResolveSelectionColor(this.GetForeColor(fs.ForeColor, tt));
					_g.BackColor = _SelectionBackColor;
				}
				else
				{
					if (isHighlighted && _LineSeparator.Foreground != Color.Empty)
						_g.TextColor = _LineSeparator.Foreground;
					else
						_g.TextColor = this.GetForeColor(fs.ForeColor, tt);
					if (isHighlighted && _LineSeparator.Background != Color.Empty)
						_g.BackColor = _LineSeparator.Background;
					else
						_g.BackColor = this.GetBackColor(fs.BackColor != Color.Empty ? fs.BackColor : _ColoringEditor.GetBackColor(isReadOnly), tt);
				}
			}
			else
			{
				_g.Style = this.GetFontStyle(_ColoringEditor.Font.Style, tt);
				if (isSelected)
				{
					_g.TextColor = _SelectionForeColor;
					_g.BackColor = _SelectionBackColor;
				}
				else
				{
					if (isHighlighted && _LineSeparator.Foreground != Color.Empty)
						_g.TextColor = _LineSeparator.Foreground;
					else
						_g.TextColor = this.GetForeColor(_ColoringEditor.ForeColor, tt);
					if (isHighlighted && _LineSeparator.Background != Color.Empty)
						_g.BackColor = _LineSeparator.Background;
					else
						_g.BackColor = this.GetBackColor(_ColoringEditor.GetBackColor(isReadOnly), tt);
				}
			}

			Color textForeColor = Color.Empty;
			// A range color affects only unselected runs with no token back color that are not
			// Flag3 or Flag8 runs. The range's ResolveForeground is applied to the back color and
			// ResolveBackground to the text color. The resulting text color is kept for the
			// underlines below.
			if (!isSelected && wordColor != null)
			{
				if (fs == null || fs.BackColor == Color.Empty)
				{
					if ((tt & LayoutFlags.Flag3) == 0 && (tt & LayoutFlags.Flag8) == 0)
					{
						_g.BackColor = wordColor.ResolveForeground(_g.BackColor);
						textForeColor = wordColor.ResolveBackground(_g.TextColor);
						_g.TextColor = textForeColor;
					}
				}
			}
			// The width is measured before whitespace is swapped for visible symbols, so showing
			// whitespace does not change the advance returned to the caller.
			int spaceWidth = _g.MeasureText(tmpWord);
			Rectangle rect = new Rectangle(point.X, point.Y, spaceWidth, _g.LineHeight);

			int spaceExt = -1;
			if (!isSymbol && _WhiteSpace.IsEnabled())
			{
				// A tab run (Flag1) or space run (Flag2) is redrawn as its symbol repeated once
				// per character. The width of one space is passed to DrawTextFormatted as
				// spaceExt. Symbol runs are never substituted.
				if (_WhiteSpace.TabSymbol() != 0 && (tt & LayoutFlags.Flag1) != 0)
				{
					tmpWord = new string(_WhiteSpace.TabSymbol(), tmpWord.Length);
					spaceExt = _g.MeasureChar(' ', 1);
				}
				else if (_WhiteSpace.SpaceSymbol() != 0 && (tt & LayoutFlags.Flag2) != 0)
				{
					tmpWord = new string(_WhiteSpace.SpaceSymbol(), tmpWord.Length);
					spaceExt = _g.MeasureChar(' ', 1);
				}
			}

			StyleFlags dtf = StyleFlags.Flag2;
			if (isSelected)
				dtf |= StyleFlags.Flag3;
			if (isSymbol)
				dtf |= StyleFlags.Flag4;
			if ((tt & LayoutFlags.Flag8) != 0)
				dtf |= StyleFlags.Flag25;
			// When only text is drawn over a transparent or image background, UseCachedMetrics is
			// turned off for this draw and back on at the end, so the two assignments must stay
			// paired.
			bool drawOnlyText = (_ColoringEditor.IsTransparent() || hasBackImage) && (!isSelected && !isHighlighted) && wordColor == null;
			if (drawOnlyText)
				_g.UseCachedMetrics = false;
			_cdp.Reset();
			_cdp.Text = tmpWord;
			_cdp.Kind = (short)pos;
			_cdp.EndOffset = textLine;
			_cdp.StartOffset = startPos;
			if (!HitTestRender(_g, rect, ScrollMode.Off, dtf, _cdp))
			{
				_g.DrawTextFormatted(tmpWord, -1, rect, rect.Left, rect.Top, !hasBackImage, !_ColoringEditor.IsTransparent() && !hasBackImage, spaceExt);
			}
			HitTestRender(_g, rect, ScrollMode.On, dtf, _cdp);
			if (drawOnlyText)
				_g.UseCachedMetrics = true;

			// A range outline takes precedence over the separator highlight rules for the same
			// run.
			if (wordColor != null && wordColor.Outline != Color.Empty)
				drawLineColor(rect.Left, rect.Top - 1, rect.Right, rect.Bottom - 1, pos, startPos, textLine, tmpWord, isSelected, false, (ISeries)wordColor);
			else if (isHighlighted)
				drawSelectionLine(rect.Left, rect.Top - 1, rect.Right, rect.Bottom - 1, pos, startPos, textLine, tmpWord, isSelected, false);

			// Flag3 runs get a frame in the outlining highlight color; both graphics colors are
			// saved and restored around it.
			if ((tt & LayoutFlags.Flag3) != 0)
			{
				Color oldPen = _g.BorderColor;
				Color oldBack = _g.BackColor;
				_g.BackColor = _Outlining.HighlightColor();
				_g.BorderColor = _Outlining.HighlightColor();
				if (!HitTestRender(_g, rect, ScrollMode.Off, dtf | StyleFlags.Flag17, _cdp))
				{
					_g.FrameRectOutline(rect.Left, rect.Top, rect.Width - 1, rect.Height - 1);
				}
				HitTestRender(_g, rect, ScrollMode.On, dtf | StyleFlags.Flag17, _cdp);
				_g.BorderColor = oldPen;
				_g.BackColor = oldBack;
			}

			if (showGuide)
				drawLine(rect.Left, rect.Top, rect.Bottom);

			// With antialiased brace painting, brace tokens (Flag6) get a frame in the brace
			// color. Whitespace runs and blank text are excluded. Without antialiasing, brace
			// styling comes through GetFontStyle, GetForeColor and GetBackColor instead.
			if (_Braces.IsPaintAntialiased() && (tt & LayoutFlags.Flag6) != 0 && (tt & LayoutFlags.Flag2) == 0 && (tt & LayoutFlags.Flag1) == 0 && tmpWord.Trim() != string.Empty)
			{
				Color oldBack = _g.BackColor;
				_g.BackColor = _Braces.PaintColor();
				if (!HitTestRender(_g, rect, ScrollMode.Off, dtf | StyleFlags.Flag8, _cdp))
				{
					_g.FrameRectOutline(rect.Left, rect.Top, rect.Width - 1, rect.Height - 1);
				}
				HitTestRender(_g, rect, ScrollMode.On, dtf | StyleFlags.Flag8, _cdp);
				_g.BackColor = oldBack;
			}
			// A spelling zigzag is drawn for Flag4 runs while spelling status is visible. It
			// prefers the range-derived text color.
			if (((IFindable)_Spelling).IsStatusVisible() && (tt & LayoutFlags.Flag4) != 0)
			{
				if (!HitTestRender(_g, rect, ScrollMode.Off, dtf | StyleFlags.Flag19, _cdp))
				{
					_g.DrawZigzag(rect, textForeColor != Color.Empty ? textForeColor : _Spelling.FindHighlight());
				}
				HitTestRender(_g, rect, ScrollMode.On, dtf | StyleFlags.Flag19, _cdp);
			}
			// Flag7 runs get a zigzag in the range text color, the syntax-error style color or the
			// default removed-text color, in that order.
			if ((tt & LayoutFlags.Flag7) != 0)
			{
				if (!HitTestRender(_g, rect, ScrollMode.Off, dtf | StyleFlags.Flag20, _cdp))
				{
					_g.DrawZigzag(rect, textForeColor != Color.Empty ? textForeColor : (_SyntaxErrorStyle != null ? _SyntaxErrorStyle.ForeColor : EditorDefaults.RemovedTextColor));
				}
				HitTestRender(_g, rect, ScrollMode.On, dtf | StyleFlags.Flag20, _cdp);
			}
			return spaceWidth;
		}

		/// <summary>
		/// Paints one display line. beginPos is the display line and realLine the text line.
		/// Starting at column 1, it extends the current run until the run exceeds MaxBufferSize,
		/// the selection or guide state changes, AreTokensEqual rejects the two types, or
		/// IsWordBoundary reports a range-color change. At that point it draws the run and starts a
		/// new one. Drawing stops once x reaches the right edge of rect.
		/// </summary>
		private void _wordsLoop(int beginPos, int realLine, string text, short[] syntaxArr, Point point, Rectangle rect)
		{
			int rectTypePosRight = rect.Right;
			int columnTypePosX1 = 0;
			int columnTypePosX2 = 0;
			int indentX = point.X;
			// & binds tighter than &&, so TryGetSelectionLine runs only when the selection is
			// visible and not empty. It fills the selected column span for this line.
			bool blockSelectionYPos = _SelectionVisible & !_Selection.IsEmptySelection() && _Selection.TryGetSelectionLine(beginPos, out columnTypePosX1, out columnTypePosX2);

			bool isSelected = false;
			bool isGuide = false;
			bool isReadOnly = ((IDocumentOptions)_ColoringEditor.Source()).IsOptionFlagSet(realLine);
			IList pat_lst = _overlaped_colorers;
			_ColoringEditor.Source().DocumentFormat().InsertItems(realLine, pat_lst);
			ColorStyle wordHiColor = FindSpanAt(beginPos, 0, pat_lst);
			// Indent guides are disabled when a range color covers column 0 or no guide color is
			// set.
			bool showGuides = (wordHiColor == null) && _ColoringEditor.ShowIndentGuides() && _ColoringEditor.IndentGuideColor() != Color.Empty;
			int lineLength = text.Length;
			bool isHighlighted = ((LineHighlight)_LineSeparator).ShouldHighlightRow(beginPos, true);
			// This is the gutter width minus the line's start x; drawSelection uses it to turn
			// measured columns into screen x.
			int tabIndent = ((GutterControl)_Gutter).GetContentWidth() - point.X;
			bool isWrapped = false;
			if (_WhiteSpace.IsEnabled() || _separatorMarks.Count > 0 || showGuides)
			{
				// The line counts as wrapped when the next display line's column 0 reports a
				// nonzero X from ReadRange. It is computed only when whitespace, marks or guides
				// need it.
				isWrapped = _ColoringEditor.WordWrap() && _DisplayLines.ReadRange(0, beginPos + 1).X > 0;
			}
			if (isWrapped)
				showGuides = false;

			int guideCount = 0;
			if (showGuides)
			{
				// guideCount is the width of the leading whitespace. For example, "    foo" gives
				// 7 - 3 = 4. A blank line borrows the count from the nearest earlier non-blank
				// line, so guides continue through blank lines; if there is none, it stays 0.
				guideCount = text.TrimStart().Length;
				if (guideCount == 0)
				{
					for (int prevLine = beginPos - 1; prevLine >= 0; prevLine--)
					{
						short[] prevSyntax = null;
						string prevText = string.Empty;
						LoadLineText(prevLine, ref prevText, ref prevSyntax);
						guideCount = prevText.TrimStart().Length;
						if (guideCount != 0)
						{
							guideCount = prevText.Length - guideCount;
							break;
						}
					}
				}
				else
					guideCount = lineLength - guideCount;
			}

			if (text != string.Empty)
			{
				// Syntax codes are read as ushort, so values above 32767 stay positive.
				int curType = (ushort)syntaxArr[0];
				int oldType = curType;
				int startIndex = 0;
				// The first run starts selected only when the selection span begins at column 0.
				isSelected = blockSelectionYPos && columnTypePosX1 == 0 && columnTypePosX2 > 0;
				bool isSelectedNow = isSelected;
				bool isGuideNow = false;
				ColorStyle tmpHiColor = wordHiColor;
				for (int i = 1; i < lineLength; i++)
				{
					curType = (ushort)syntaxArr[i];
					isSelectedNow = blockSelectionYPos && columnTypePosX1 <= i && columnTypePosX2 > i;
					tmpHiColor = FindSpanAt(beginPos, i, pat_lst);
					isGuideNow = showGuides && !isSelected && i < guideCount && i == ((ITextBuffer)_ColoringEditor.Lines()).IndexOfChar(i - 1);

					if (i - startIndex > EditorDefaults.MaxBufferSize || isSelectedNow != isSelected || isGuide != isGuideNow || !base.AreTokensEqual(oldType, curType, true) || !this.IsWordBoundary(tmpHiColor, wordHiColor, curType, oldType))
					{
						// The finished run spans startIndex..i-1 and is drawn with the state
						// collected so far. The state of column i then becomes the new run's
						// state.
						point.X += drawText(point, text, oldType, wordHiColor, isSelected, beginPos, startIndex, i - 1, false, isHighlighted, isReadOnly, isGuide);
						if (point.X >= rectTypePosRight)
						{
							break;
						}
						oldType = curType;
						startIndex = i;
						wordHiColor = tmpHiColor;
						isSelected = isSelectedNow;
						isGuide = isGuideNow;
					}
				}

				// Flushes the final run unless the loop already reached the right edge.
				if (startIndex < lineLength && point.X < rectTypePosRight)
				{
					point.X += drawText(point, text, oldType, wordHiColor, isSelected, beginPos, startIndex, lineLength - 1, false, isHighlighted, isReadOnly, isGuide);
				}
			}

			// Once text fills the width, end symbols, trailing background, borders and marks are
			// all skipped.
			if (point.X >= rectTypePosRight)
			{
				return;
			}

			if (_WhiteSpace.IsEnabled())
			{
				// Picks the wrap symbol for a wrapped line, the EOF symbol for the last display
				// line, and the EOL symbol otherwise. Each is used only when its character is set.
				// It is drawn as token type 256 with the symbol flag.
				string symbol = string.Empty;
				if (isWrapped && _WhiteSpace.WrapSymbol() != 0)
					symbol = _WhiteSpace.WrapString();
				else if (!isWrapped)
				{
					bool isLastLine = beginPos == _DisplayLines.GetCount() - 1;
					if (isLastLine && _WhiteSpace.EofSymbol() != 0)
						symbol = _WhiteSpace.EofString();
					else if (!isLastLine && _WhiteSpace.EolSymbol() != 0)
						symbol = _WhiteSpace.EolString();
				}
				if (symbol != string.Empty)
				{
					// The end symbol counts as selected only in block or bit-4 mode when the span
					// covers column lineLength.
					isSelected = blockSelectionYPos
						&& ((4 & (int)_ColoringEditor.Selection().CommandBinding()) != 0 || _Selection.CommandSelectionType() == SelectionType.Block)
						&& columnTypePosX1 <= lineLength && columnTypePosX2 > lineLength;
					point.X += drawText(point, symbol, 256, wordHiColor, isSelected, beginPos, 0, 0, true, isHighlighted, isReadOnly, isGuide);
				}
			}

			// The row counts as fully selected when the line is empty, the span is 0..int.MaxValue
			// and bit 4 is clear. Guides in the trailing area are passed a count only for blank
			// lines.
			this.drawSelection(rectTypePosRight, point, wordHiColor, blockSelectionYPos,
				blockSelectionYPos && text == string.Empty && columnTypePosX1 == 0 && columnTypePosX2 == int.MaxValue && (4 & (int)_Selection.CommandBinding()) == 0,
				tabIndent, columnTypePosX1, columnTypePosX2, beginPos, isHighlighted, isReadOnly, showGuides, indentX,
				text.TrimStart() == string.Empty ? guideCount : 0);

			// Block borders need CommandBinding Option12 and a non-empty highlight color.
			if (blockSelectionYPos && (_Selection.CommandBinding() & ExportOptions.Option12) != 0 && _Selection.CommandHighlightColor() != Color.Empty)
				_drawBorderOfSelectionBlock(columnTypePosX1, columnTypePosX2, point.Y, beginPos, text.Length);

			// Marks are drawn for lines flagged by _fillSeparatorMark when there is room and the
			// line is not wrapped. The range color is passed only if the last run was unselected.
			if (rectTypePosRight > point.X && !isWrapped && _separatorMarks[realLine] != null)
				this.drawMarkers(rectTypePosRight, point, realLine, !isSelected ? wordHiColor : null);
		}

		/// <summary>
		/// Draws a one-character zigzag at the current x. The color comes from the range's
		/// ResolveBackground of the current text color, then the syntax-error style, then the
		/// default removed-text color.
		/// </summary>
		private void drawMarkers(int xRight, Point point, int textLine, ColorStyle wordColor)
		{
			Rectangle rect = new Rectangle(point.X, point.Y, _g.CharWidth, _g.LineHeight);
			_cdp.Reset();
			_cdp.EndOffset = textLine;
			if (!HitTestRender(_g, rect, ScrollMode.Off, StyleFlags.Flag9 | StyleFlags.Flag20, _cdp))
			{
				Color color = wordColor != null ? wordColor.ResolveBackground(_g.TextColor) : Color.Empty;
				_g.DrawZigzag(rect, color != Color.Empty ? color : (_SyntaxErrorStyle != null ? _SyntaxErrorStyle.ForeColor : EditorDefaults.RemovedTextColor));
			}
			HitTestRender(_g, rect, ScrollMode.On, StyleFlags.Flag9 | StyleFlags.Flag20, _cdp);
		}

		/// <summary>
		/// RenderSurface uses this for an empty line range: it draws only the EOF symbol and fills
		/// the rest of the row. Returning true tells the caller a row was used. It returns false
		/// when whitespace display or the EOF symbol is off.
		/// </summary>
		private bool _drawSimpleText(Rectangle rect, Point point, int textLine, bool isReadOnly, ColorStyle wordColor)
		{
			if (_WhiteSpace.IsEnabled() && _WhiteSpace.EofSymbol() != 0)
			{
				int right = rect.Right;
				int count = _ColoringEditor.Lines().Count;
				bool isHighlighted = ((LineHighlight)_LineSeparator).ShouldHighlightRow(count, false);
				point.X += drawText(point, _WhiteSpace.EofString(), 256, wordColor, false, textLine, 0, 0, true, isHighlighted, isReadOnly, false);
				this.drawSelection(right, point, wordColor, false, false, 0, 0, 0, count, isHighlighted, isReadOnly, false, 0, 0);
				return true;
			}
			return false;
		}

		#endregion

		/// <summary>
		/// Maps the display position to a text position with ReadRange. It returns the style of the
		/// first range whose half-open span [start, end) contains that position, so list order
		/// decides between overlapping ranges. Without ViewportWidth, a range ends at the end of
		/// its start row. Ranges whose Offset is outside the style list are passed over.
		/// </summary>
		protected ColorStyle FindSpanAt(int line, int pos, IList ranges)
		{
			if (ranges.Count > 0)
			{
				Point point = _DisplayLines.ReadRange(pos, line);
				foreach (RangeStyle range in ranges)
				{
					Point start = new Point(range.Column(), ((TokenPosition)range).Row());
					Point end = range.ViewportWidth() != null ? range.ViewportWidth().b() : new Point(int.MaxValue, ((TokenPosition)range).Row());
					if (point.Y > start.Y || point.Y == start.Y && point.X >= start.X)
					{
						if (point.Y < end.Y || point.Y == end.Y && point.X < end.X)
						{
							if (range.Offset() >= 0 && range.Offset() < _LexStyles.Count)
								return (ColorStyle)_LexStyles[range.Offset()];
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// With CommandBinding bit 8 set, selected text keeps its token color.
		/// </summary>
		protected internal Color ResolveSelectionColor(Color color)
		{
			if ((8 & (int)_Selection.CommandBinding()) != 0)
				return color;
			return _SelectionForeColor;
		}

		/// <summary>
		/// Used by _wordsLoop to read earlier lines when looking for a guide count; the returned
		/// real line is not needed here.
		/// </summary>
		protected override void LoadLineText(int line, ref string text, ref short[] syntaxArr)
		{
			((TextBuffer)_DisplayLines).GetLineTextForEdit(line, ref text, ref syntaxArr, true);
		}

		/// <summary>
		/// Hyperlink style (Flag5) takes precedence; the brace font style applies only when braces
		/// are not painted antialiased.
		/// </summary>
		public override FontStyle GetFontStyle(FontStyle style, LayoutFlags flags)
		{
			if ((flags & LayoutFlags.Flag5) != 0)
				return style | _HyperText.get_FontStyle();
			if ((flags & LayoutFlags.Flag6) != 0 && !_Braces.IsPaintAntialiased())
				return style | _Braces.PaintFontStyle();
			return style;
		}

		/// <summary>
		/// When IsRenderEnabled is true, every run gets the editor fore color regardless of flags.
		/// Otherwise the order is hyperlink, whitespace accent, outlining and non-antialiased
		/// braces, and each is skipped when its color is empty.
		/// </summary>
		public override Color GetForeColor(Color color, LayoutFlags flags)
		{
			if (this.IsRenderEnabled())
				return _ColoringEditor.ForeColor;
			Color result;
			if ((flags & LayoutFlags.Flag5) != 0)
			{
				result = _HyperText.get_TextColor();
				if (result != Color.Empty)
					return result;
			}
			if ((flags & LayoutFlags.Flag1) != 0 || (flags & LayoutFlags.Flag2) != 0)
			{
				result = _WhiteSpace.Accent();
				if (result != Color.Empty)
					return result;
			}
			if ((flags & LayoutFlags.Flag3) != 0)
			{
				result = _Outlining.HighlightColor();
				if (result != Color.Empty)
					return result;
			}
			if ((flags & LayoutFlags.Flag6) != 0 && !_Braces.IsPaintAntialiased())
			{
				result = _Braces.ForeColor();
				if (result != Color.Empty)
					return result;
			}
			return color;
		}

		/// <summary>
		/// Snippet color (Flag8) comes first, then non-antialiased brace color. An empty input
		/// falls back to the current graphics back color.
		/// </summary>
		public override Color GetBackColor(Color color, LayoutFlags flags)
		{
			if ((flags & LayoutFlags.Flag8) != 0)
			{
				Color snippetColor = _CodeSnippetStyle != null ? _CodeSnippetStyle.BackColor : EditorDefaults.MatchHighlightColor;
				if (snippetColor != Color.Empty)
					return snippetColor;
			}
			if ((flags & LayoutFlags.Flag6) != 0 && !_Braces.IsPaintAntialiased())
			{
				Color braceColor = _Braces.PaintColor();
				if (braceColor != Color.Empty)
					return braceColor;
			}
			if (color == Color.Empty)
				return _g.BackColor;
			return color;
		}

		public override void RenderAt(int beginPos, Point point, Rectangle Rect)
		{
			string text = string.Empty;
			short[] syntaxArr = null;
			// GetLineTextForEdit fills the text and syntax codes for the display line and returns
			// its text line.
			int realLine = ((TextBuffer)_DisplayLines).GetLineTextForEdit(beginPos, ref text, ref syntaxArr, true);
			this._wordsLoop(beginPos, realLine, text, syntaxArr, point, Rect);
		}

		/// <summary>
		/// Same as RenderAt, but it reports the text line through indent so RenderSurface can test
		/// for a document separator.
		/// </summary>
		public virtual void PaintLineWithHeight(int beginPos, Point point, Rectangle Rect, out int indent)
		{
			string text = string.Empty;
			short[] syntaxArr = null;
			indent = ((TextBuffer)_DisplayLines).GetLineTextForEdit(beginPos, ref text, ref syntaxArr, true);
			this._wordsLoop(beginPos, indent, text, syntaxArr, point, Rect);
		}

		/// <summary>
		/// Paints display lines from beginPos up to, but not including, endPos. Everything the
		/// per-line methods read for a pass is set up here, so this must run before them.
		/// </summary>
		public override void RenderSurface(IGraphicsContext graphics, int beginPos, int endPos, Point pointer, Rectangle Rect, bool LastLine)
		{
			_fillSeparatorMark();
			_overlaped_colorers.Clear();
			// Focused editors use the command back and fore colors. Unfocused ones show the
			// selection only when CommandBinding bit 16 is clear, and use the error and border
			// colors.
			if (_ColoringEditor.IsFocused())
			{
				_SelectionBackColor = _Selection.CommandBackColor();
				_SelectionForeColor = _Selection.CommandForeColor();
				_SelectionVisible = true;
			}
			else
			{
				_SelectionVisible = (16 & (int)_Selection.CommandBinding()) == 0;
				_SelectionBackColor = _Selection.CommandErrorColor();
				_SelectionForeColor = _Selection.CommandBorderColor();
			}
			// Styles are looked up by name on each pass and stay null when there is no lexer.
			_SyntaxErrorStyle = this.RenderMode() != null ? this.RenderMode().Settings().Styles.FindStyle(LocalizedStrings.SyntaxErrorsInternalName) : null;
			_CodeSnippetStyle = this.RenderMode() != null ? this.RenderMode().Settings().Styles.FindStyle(LocalizedStrings.CodeSnippetsInternalName) : null;
			int lineHeight = graphics.LineHeight;
			int indent = 0;
			for (int i = beginPos; i < endPos; ++i)
			{
				this.PaintLineWithHeight(i, pointer, Rect, out indent);
				pointer.Y += lineHeight;
				// Stops below the bottom. Reaching the bottom exactly stops only when LastLine is
				// set. For example, with line height 16 and bottom 160, y 160 continues only when
				// LastLine is false.
				if (pointer.Y > Rect.Bottom || pointer.Y == Rect.Bottom && LastLine)
					break;
				// With PrintFlags.Flag5 and a lexer that is an ISyntaxDocument, a rule is drawn in
				// the separator tint after text lines it reports as separators.
				if ((_ColoringEditor.LineSeparator().PrintOptions & PrintFlags.Flag5) != 0 && this.RenderMode() != null && this.RenderMode() is ISyntaxDocument && ((ISyntaxDocument)this.RenderMode()).IsSeparatorLine(indent))
				{
					graphics.BorderColor = _ColoringEditor.LineSeparator().Tint;
					graphics.DrawLine(Rect.Left, pointer.Y - 1, Rect.Right - 1, pointer.Y - 1);
				}
				else if ((_LineSeparator.PrintOptions & PrintFlags.Flag3) != 0)
				{
					// Flag3 draws a rule after every line. Without Flag4, lines whose next display
					// line continues the same text line are skipped.
					if ((_LineSeparator.PrintOptions & PrintFlags.Flag4) == 0)
					{
						Point curPosition = _DisplayLines.ReadRange(0, i + 1);
						if (curPosition.X != 0)
							continue;
					}
					graphics.BorderColor = _LineSeparator.Border;
					Rectangle recti = new Rectangle(Rect.Left, pointer.Y, Rect.Width, graphics.LineHeight);
					_cdp.Reset();
					_cdp.EndOffset = i;
					if (!HitTestRender(graphics, recti, ScrollMode.Off, StyleFlags.Flag6, _cdp))
					{
						graphics.DrawLine(Rect.Left, pointer.Y - 1, Rect.Right - 1, pointer.Y - 1);
					}
					HitTestRender(graphics, recti, ScrollMode.On, StyleFlags.Flag6, _cdp);
				}
			}

			// Active spans are drawn after all lines so their boxes are not covered by later rows.
			this.drawActiveSpans(graphics);

			if (pointer.Y < Rect.Bottom && endPos == beginPos && this._drawSimpleText(Rect, pointer, endPos, false, null))
			{
				pointer.Y += lineHeight;
			}
			if (pointer.Y < Rect.Bottom)
			{
				// The area below the last line is filled with the editor back color unless the
				// editor is transparent or has a back image.
				graphics.BackColor = _ColoringEditor.GetBackColor(false);
				Rectangle backgroundRect = new Rectangle(0, pointer.Y, Rect.Right,
						Rect.Bottom - pointer.Y);

				_cdp.Reset();

				if (!_ColoringEditor.IsTransparent() && !_ColoringEditor.HasBackImage())
				{
					if (!HitTestRender(graphics, backgroundRect, ScrollMode.Off, StyleFlags.Flag10, _cdp))
					{
						graphics.FillRect(backgroundRect);
					}
					HitTestRender(graphics, backgroundRect, ScrollMode.On, StyleFlags.Flag10, _cdp);
				}
				// With Flag3 and Flag6 set, rules continue down the empty area every line height.
				// EndOffset counts up from endPos, so with endPos 20 the first rule reports 21.
				if ((_LineSeparator.PrintOptions & PrintFlags.Flag3) != 0 && (_LineSeparator.PrintOptions & PrintFlags.Flag6) != 0)
				{
					graphics.BorderColor = _LineSeparator.Border;
					backgroundRect = new Rectangle(Rect.Left, pointer.Y, Rect.Width,
						graphics.LineHeight);

					_cdp.Reset();
					_cdp.EndOffset = endPos;
					while (pointer.Y < Rect.Bottom)
					{
						_cdp.EndOffset++;
						if (!HitTestRender(graphics, backgroundRect, ScrollMode.Off, StyleFlags.Flag6, _cdp))
						{
							graphics.DrawLine(Rect.Left, pointer.Y - 1, Rect.Right - 1, pointer.Y - 1);
						}
						HitTestRender(graphics, backgroundRect, ScrollMode.On, StyleFlags.Flag6, _cdp);

						pointer.Y += lineHeight;
					}
				}
			}
		}

		/// <summary>
		/// Draws one marker for each item in the source's DocumentStyle list.
		/// </summary>
		public void PaintCursors(IGraphicsContext graphics, Rectangle Rect)
		{
			IItemList2 lst = _ColoringEditor.Source().DocumentStyle();
			for (int i = 0; i < lst.Count; i++)
				PaintCursor(graphics, lst.ItemAt(i), Rect);
		}

		/// <summary>
		/// Draws a small triangle with half size 3 on the bottom pixel row of the marked position.
		/// It is skipped when the outlining layout is valid and does not contain that position. For
		/// example, a screen point (100, 40) with line height 16 gives a base from 97 to 103 at y
		/// 55 and an apex at (100, 52).
		/// </summary>
		public void PaintCursor(IGraphicsContext graphics, IViewportInfo Mark, Rectangle Rect)
		{
			if (!_Outlining.IsLayoutValid() || _Outlining.IsPointInLayout(new Point(Mark.ViewportHeight(), Mark.ViewportWidth())))
			{
				int MarkerHalfSize = 3;
				Point pnt = ((TextBuffer)_DisplayLines).GetVisiblePointNoWrap(Mark.ViewportHeight(), Mark.ViewportWidth(), false);
				Point MarkPnt = _ColoringEditor.TextToScreen(pnt.X, pnt.Y);
				MarkPnt.Y += graphics.LineHeight - 1;

				// Drawn only when the triangle is clear of the gutter and within the rectangle's
				// width and height.
				if (MarkPnt.X + MarkerHalfSize >= ((GutterControl)_Gutter).GetContentWidth() && MarkPnt.X - MarkerHalfSize < Rect.Width &&
					MarkPnt.Y > 0 && MarkPnt.Y - MarkerHalfSize < Rect.Height)
				{
					Point[] pnts = new Point[3];
					pnts[0] = new Point(MarkPnt.X - MarkerHalfSize, MarkPnt.Y);
					pnts[1] = new Point(MarkPnt.X + MarkerHalfSize, MarkPnt.Y);
					pnts[2] = new Point(MarkPnt.X, MarkPnt.Y - MarkerHalfSize);

					Rectangle markrect = new Rectangle(
							MarkPnt.X - MarkerHalfSize, MarkPnt.Y - MarkerHalfSize,
							MarkerHalfSize * 2, MarkerHalfSize * 2);

					_cdp.Reset();
					_cdp.EndOffset = pnt.Y;
					_cdp.StartOffset = pnt.X;
					if (!HitTestRender(graphics, markrect, ScrollMode.Off, StyleFlags.Flag7, _cdp))
					{
						graphics.FillPolygon(((GutterControl)_Gutter).GetHighlightColor(), pnts);
					}
					HitTestRender(graphics, markrect, ScrollMode.On, StyleFlags.Flag7, _cdp);
				}
			}
		}

		public ChartModel GetHost()
		{
			return this._ColoringEditor;
		}

		/// <summary>
		/// The lexer serves as the parse context; when it is null, RenderSurface finds no styles
		/// and skips the separator check.
		/// </summary>
		public override IParseContext RenderMode()
		{
			return this._ColoringEditor.Lexer();
		}

		private IGraphicsContext _g;
		/// <summary>
		/// Shared hit-test state; every caller resets it and fills it before each pair of
		/// HitTestRender calls.
		/// </summary>
		private TokenState _cdp;
		private ChartModel _ColoringEditor;
		private IDocumentView _DisplayLines;
		private ICharSettings _WhiteSpace;
		private ICommandSink _Selection;
		private SeriesList _LexStyles;
		private IPanelState _LineSeparator;
		private IGutter _Gutter;
		private IPaintSettings _Braces;
		private IHighlightLayout _Outlining;
		private IFindHost _Spelling;
		private IRecordView _HyperText;
		private ArrayList _overlaped_colorers;
		/// <summary>
		/// Maps text line numbers to true; rebuilt by _fillSeparatorMark on each pass.
		/// </summary>
		private Hashtable _separatorMarks;
		private IStyle _SyntaxErrorStyle;
		private IStyle _CodeSnippetStyle;
		/// <summary>
		/// These three fields are set on each pass by RenderSurface according to focus.
		/// </summary>
		private Color _SelectionBackColor;
		private Color _SelectionForeColor;
		private bool _SelectionVisible;
	}
}
