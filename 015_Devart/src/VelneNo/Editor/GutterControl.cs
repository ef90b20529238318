/*
 * Lays out and paints the editor's left gutter and answers hit tests against it. The gutter is a
 * row of columns whose presence and size come from the option flags and size fields: padding with
 * marker images, a marker column, the line-number column, a column painted by RenderChanges and a
 * folding column. The Get*X and Get*W helpers compute where each column starts and how wide it is,
 * and GetContentWidth gives the total. DrawGutter snaps the area to whole rows and passes it to
 * GetRegionAtPoint, which calls the per-column render helpers row by row; TryGetLineMarker runs
 * the same walk for one row in position mode to find the image under a point. Setters store a
 * value and then ask the view to rewrap and repaint, except while BeginUpdate/EndUpdate calls are
 * nested.
 */
namespace VelneNo.Editor;

using Syntax;
using __ 	= Common;
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Resources;

/// <summary>
/// Most public members come in pairs with an explicit IGutter method that only forwards to the
/// public one, so the behavior lives in the public member.
/// </summary>
internal class GutterControl : IGutter
{
	/// <summary>
	/// Only a SolidBrush is ever read for its color; with any other brush, GetBackColor and
	/// DrawGutter fall back to ControlFaceColor and SetBackColor does nothing.
	/// </summary>
	private Brush				backBrush;
	private Pen					borderPen;
	/// <summary>
	/// Column switches read throughout: Flag1 enables the line-number area, Flag2 makes line
	/// numbers share the padding width (max instead of sum), Flag3 keeps rows going past the last
	/// line and widens the digit count to the last visible row, Flag4 enables images from style
	/// bounds, Flag5 enables the RenderChanges column and Flag6 enables the marker column.
	/// </summary>
	private RenderFlags			options;
	private ImageList			images;
	private ImageList			defaultImages;
	/// <summary>
	/// Scratch list refilled by IndexOfItem for one row at a time; drawing and TryGetSyntaxAt both
	/// overwrite it, so it only ever holds the last row queried.
	/// </summary>
	private ArrayList			ranges;
	/// <summary>
	/// Nesting depth of BeginUpdate; UpdateView does nothing while it is above zero.
	/// </summary>
	private int					updateCount;
	/// <summary>
	/// Cached by CalculateGIWidth and includes both margins; layout code reads it through
	/// LineNumbersWidth so that it counts as zero when Flag1 is clear.
	/// </summary>
	private int					lineNumbersWidth;
	/// <summary>
	/// Number of decimal digits of the largest line number to show, set by CalculateMaxLNW and
	/// consumed by CalculateGIWidth.
	/// </summary>
	private int					lineNumberDigits;
	private StringAlignment		lineNumberAlignment;
	private bool				showLineNumbers = true;
	private int					padding = EditorDefaults.SmallIconSize;
	private int					startLine = EditorDefaults.SingleStep;
	private int					leftMarginWidth = EditorDefaults.TabMultiplier;
	private int					rightMarginWidth = EditorDefaults.TabMultiplier;
	private int					innerLeftPadding = EditorDefaults.MinVisibleLines;
	private int					innerRightPadding = EditorDefaults.MinVisibleLines;
	private int					defaultImageIndex = EditorDefaults.HoverDelay;
	private int					markerImageIndex = EditorDefaults.EnterKeyCode;
	private Color				foldLineColor;
	private Color				foldBackgroundColor;
	private Color				separatorColor;
	private Color				numberColor;
	private bool				highlightCurrentLine;
	private bool				drawsBackground = true;
	private Color				highlightColor = EditorDefaults.ErrorColor;
	private int					markerWidth = EditorDefaults.DefaultPanelWidth;
	/// <summary>
	/// One instance shared by every render helper: each helper resets it, fills EndOffset and
	/// sometimes Text or ColumnNumber, then passes it to HitTestRender, so the helpers must not run
	/// interleaved.
	/// </summary>
	private TokenState			tokenState;
	private Color				markerBorderColor;
	private Color				markerFillColor;
	/// <summary>
	/// Template expanded by GetLineIndicator into the text drawn in the marker column.
	/// </summary>
	private string				lineNumberFormat = EditorDefaults.CharsCountToken;
	/// <summary>
	/// Built on first use by GetMarkupPattern and then reused.
	/// </summary>
	private Regex				markupPattern;
	private IEditorView			view;
	private EventHandler		changed;
	private EventHandler		refreshed;
	/// <summary>
	/// Handlers invoked by FormatLineNumber; one that sets IsHandled replaces the token text.
	/// </summary>
	private StateChangedHandler	lineNumberFormatting;

	public GutterControl()
	{
		tokenState		= new TokenState();
		backBrush		= new SolidBrush(EditorDefaults.ControlFaceColor);
		borderPen		= new Pen(EditorDefaults.DisabledTextColor, 1);
		defaultImages	= new ImageList();
		defaultImages.ImageSize = new Size(15, 15);
		ranges			= new ArrayList();

		options				= EditorDefaults.ExpandFlagsValue;
		separatorColor		= EditorDefaults.KeywordColor;
		numberColor			= EditorDefaults.BackgroundColor;
		foldLineColor		= EditorDefaults.WarningHighlightColor;
		foldBackgroundColor	= EditorDefaults.AddedTextColor;
		markerBorderColor	= EditorDefaults.PanelTextColor;
		markerFillColor		= EditorDefaults.PanelColor;

		// If the resource lookup or the cast fails, defaultImages stays empty, so
		// IsImageIndexInRange rejects every index and no marker image is drawn until SetImages or
		// CopyFrom supplies images.
		try
		{
			ResourceManager	resources = new ResourceManager(typeof(ContainerComponent));

			defaultImages.ImageStream = (ImageListStreamer)resources.GetObject("SyntaxEdit.Gutter.Images.ImageStream");
		}
		catch
		{
			// Failed to load image list indicators
			// ignore exception and don't set ImageStream property
		}
		// Set outside the try so the transparent color applies whether or not the stream loaded.
		defaultImages.TransparentColor = EditorDefaults.MarkerColor;
	}

	/// <summary>
	/// Without a view most render and layout helpers return early or give zero widths, so this is
	/// the constructor used for real drawing.
	/// </summary>
	public GutterControl(IEditorView source) : this()
	{
		view		= source;
	}

	/// <summary>
	/// Disposes whatever backBrush and borderPen hold at finalization, which includes objects
	/// handed in through SetBackBrush or SetBorderPen; an ImageList given to SetImages is not
	/// disposed here.
	/// </summary>
	~GutterControl()
	{
		// Dispose mandatory objects.
		ranges.Clear();
		backBrush.Dispose();
		borderPen.Dispose();

		defaultImages.ImageStream = null;
		defaultImages.Dispose();
	}

	/// <summary>
	/// Cached width, or 0 when Flag1 is clear, so width sums ignore a hidden number column.
	/// </summary>
	private int LineNumbersWidth
	{
		get
		{
			return (options & RenderFlags.Flag1) == 0 ? 0 : lineNumbersWidth;
		}
	}

	/// <summary>
	/// Moves the top of rect up to a row boundary while keeping its bottom, so rows are painted
	/// whole. With row height 16, Top 37 and Bottom 100, Y becomes 37/16*16 = 32 and Height 68.
	/// Returns true whenever a view exists and rect is non-empty, even when the row height is 0 and
	/// nothing is moved.
	/// </summary>
	private bool Align(ref Rectangle rect)
	{
		if (view != null && !(rect.IsEmpty))
		{
			int		rowHeight = view.Painter().LineHeight;

			if (rowHeight > 0)
			{
				int		rectBottom = rect.Bottom;

				rect.Y			= rect.Top / rowHeight * rowHeight;
				rect.Height		= rectBottom - rect.Y;
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Centers a BlockSize square vertically and horizontally inside a row by shifting both
	/// coordinates by half the spare height. With row height 16 and a block size of 9, indent is
	/// 7&gt;&gt;1 = 3; when the row is no taller than the block, nothing moves.
	/// </summary>
	private void AlignMarkerPosition(ref int x, ref int y, int rowHeight)
	{
		int			size = EditorDefaults.BlockSize;
		int			indent = (rowHeight - size) >> 1;

		if (indent > 0)
		{
			x			= x + indent;
			y			= y + indent;
		}
	}

	/// <summary>
	/// Draws a one-pixel line and, unless IsEditing() is true, removes that pixel strip from the
	/// clip so later fills in the same pass cannot paint over it; equal x values mean a vertical
	/// strip of height y2-y1, anything else a horizontal strip of width x2-x1.
	/// </summary>
	private void RenderLine(__.IGraphicsContext g, int x1, int y1, int x2, int y2)
	{
		g.DrawLine(x1, y1, x2, y2);

		if (!IsEditing())
		{
			if (x1 == x2) g.ExcludeClipRect(x1, y1, 1, y2 - y1);
			else g.ExcludeClipRect(x1, y1, x2 - x1, 1);
		}
	}

	// Draw styled line region collapsing control
	private void RenderStyleCollapsed(__.IGraphicsContext g, Rectangle rc, bool bUnderlined)
	{
		// Fills the box one pixel inside its frame, draws the frame, a horizontal stroke and, when
		// bUnderlined, a vertical stroke; outside IsEditing() the box plus one extra pixel on the
		// right and bottom is then excluded from the clip.
		Rectangle			rc2 = new Rectangle(rc.Left + 1, rc.Top + 1, rc.Width - 1, rc.Height - 1);
		Color				clrOld;

		// Set the rectangle backgroud
		if (!IsEditing())
		{
			clrOld						= g.BackColor;
			try
			{
				// Background is the gutter color when line numbers are shown and the layout grid
				// has Flag1, otherwise the view's own background, matching what GetRegionAtPoint
				// and DrawGutter paint behind the folding column.
				g.BackColor = showLineNumbers && ((view.Outlining().LayoutGrid() & EditFlags.Flag1) != 0) ? GetBackColor() : ((ChartModel)view).GetBackColor(false);
				g.FillRect(rc2);
			}
			finally
			{
				g.BackColor = clrOld;
			}
		}

		// Strokes are placed from the block size, not from rc: with a size of 9, the horizontal
		// one runs from Left+2 to Left+7 at Top+4 and the vertical one from Top+2 to Top+7 at
		// Left+4.
		int			size = EditorDefaults.BlockSize;

		// Rectangle
		g.FrameRectOutline(rc.Left, rc.Top, rc.Width, rc.Height);

		// Minus
		g.DrawLine(rc.Left + 2, rc.Top + (size >> 1), rc.Left + size - 2, rc.Top + (size >> 1));

		// Plus
		if (bUnderlined)
		{
			g.DrawLine(rc.Left + (size >> 1), rc.Top + 2, rc.Left + (size >> 1), rc.Top + size - 2);
		}

		// Update device
		if (!IsEditing()) g.ExcludeClipRect(rc.Left, rc.Top, rc.Width + 1, rc.Height + 1);
	}

	/// <summary>
	/// Draws the connector for a row that lies inside a fold range: a vertical line through the
	/// center of the block column over the whole row and, when bUnderlined, a bottom tick running
	/// right to one pixel past the block.
	/// </summary>
	private void RenderLineStyleBox(__.IGraphicsContext g, int nState, int x, int y, int rowHeight, bool bUnderlined)
	{
		int			size = EditorDefaults.BlockSize;
		// Keeps the unaligned row top, because AlignMarkerPosition moves y and the lines must
		// still span the full row.
		int			indent = y;
		Rectangle	rc;

		AlignMarkerPosition(ref x, ref y, rowHeight);
		// This hit rectangle is a full row tall, unlike the size-by-size box in RenderRegion.
		rc				= new Rectangle(x, y, size, rowHeight);

		tokenState.Reset();
		tokenState.EndOffset	= nState;

		Color			clrOld = g.TextColor;

		try
		{
			g.TextColor = view.Outlining().HighlightColor();
			// A true result means the host drew this part itself, so the default lines are
			// skipped; the ScrollMode.On call below runs either way.
			if (!((IRenderHost)view).HitTestRender(g, rc, ScrollMode.Off, (StyleFlags.Flag11 | StyleFlags.Flag15), tokenState))
			{
				RenderLine(g, x + (size >> 1), indent, x + (size >> 1), indent + rowHeight);
				if (bUnderlined) RenderLine(g, x + (size >> 1), indent + rowHeight - 1, x + size + 1, indent + rowHeight - 1);
			}
		}
		finally
		{
			g.TextColor = clrOld;
		}

		((IRenderHost)view).HitTestRender(g, rc, ScrollMode.On, (StyleFlags.Flag11 | StyleFlags.Flag15), tokenState);
	}

	/// <summary>
	/// Draws the expand/collapse box for a row where a fold range starts, plus connector lines to
	/// the row top and bottom when bUnderlined is set and the caller says a range continues in that
	/// direction.
	/// </summary>
	private void RenderRegion(__.IGraphicsContext g, int nState, int x, int y, int rowHeight, bool bUnderlined, bool bIsFirst, bool bIsUpperLineVisible, bool bIsBottomLineVisible)
	{
		int			size = EditorDefaults.BlockSize;
		int			indent = y;
		Rectangle	rc;

		AlignMarkerPosition(ref x, ref y, rowHeight);
		// A square box of the block size, placed by AlignMarkerPosition.
		rc				= new Rectangle(x, y, size, size);

		tokenState.Reset();
		tokenState.EndOffset	= nState;

		IHighlightLayout	layout = view.Outlining();

		Color			clrOld = g.BackColor;
		Color			clrOldText = g.TextColor;

		try
		{
			g.BackColor = layout.HighlightColor();
			g.TextColor = layout.HighlightColor();
			// Here the ScrollMode.On call sits inside this branch, so it runs only when the host
			// did not take over the drawing.
			if (!((IRenderHost)view).HitTestRender(g, rc, ScrollMode.Off, (StyleFlags.Flag11 | StyleFlags.Flag16), tokenState))
			{
				// bIsFirst set means no vertical stroke is drawn, leaving a minus; otherwise the
				// box shows a plus.
				RenderStyleCollapsed(g, rc, !bIsFirst);

				if (bUnderlined)
				{
					// Draw upper line
					if (bIsUpperLineVisible)
					{
						// Runs from the row top down to the aligned box top.
						RenderLine(g, x + (size >> 1), indent, x + (size >> 1), y);
					}
					// Draw bottom line
					if (bIsBottomLineVisible)
					{
						// Runs from the box bottom to the row bottom.
						RenderLine(g, x + (size >> 1), y + size, x + (size >> 1), indent + rowHeight);
					}
				}
				((IRenderHost)view).HitTestRender(g, rc, ScrollMode.On, (StyleFlags.Flag11 | StyleFlags.Flag16), tokenState);
			}
		}
		finally
		{
			g.BackColor = clrOld;
			g.TextColor = clrOldText;
		}
	}

	/// <summary>
	/// Classifies a position against a row span: 1 when it lies before start, -1 when at or after
	/// end, 0 inside. An end X of int.MaxValue makes the end line open, so with start (0,5) and end
	/// (int.MaxValue,5), position (3,5) gives 0 and position (2,6) gives -1.
	/// </summary>
	private int IsBookmarkArea(Point ptPosition, Point ptBookmarkStart, Point ptBookmarkEnd)
	{
		if (((ptPosition.Y < ptBookmarkStart.Y) ||
			 ((ptPosition.Y == ptBookmarkStart.Y) && (ptPosition.X < ptBookmarkStart.X))))
		{
			return 1;
		}

		if ((ptPosition.Y > ptBookmarkEnd.Y) ||
			((ptPosition.Y == ptBookmarkEnd.Y) && (((ptPosition.X >= ptBookmarkEnd.X) && (ptBookmarkEnd.X != int.MaxValue)))))
		{
			return -1;
		}

		return 0;
	}

	/// <summary>
	/// Draws one line number in the number column, shrunk by both margins, using the stored
	/// alignment; a host returning true from HitTestRender suppresses the default text.
	/// </summary>
	private void RenderLineNumber(__.IGraphicsContext g, int nLine, int x, int y, bool bIsMaxLine)
	{
		if (view != null)
		{
			Rectangle			rc = new Rectangle(x, y, lineNumbersWidth - (leftMarginWidth + rightMarginWidth), g.LineHeight);

			tokenState.Reset();
			tokenState.EndOffset	= nLine;

			Color				clrOldText = g.BorderColor;
			Color				clrOld = g.BackColor;
			bool				isPrinting = IsEditing();

			try
			{
				g.BorderColor = separatorColor;
				// bIsMaxLine set means the gutter background is used instead of numberColor, the
				// same choice GetRegionAtPoint makes for rows without a number.
				g.BackColor = bIsMaxLine ? GetBackColor() : numberColor;

				// Cached text metrics are turned off while IsEditing() is true and turned back on
				// in the finally block, so an exception cannot leave them off.
				if (isPrinting)
				{
					g.UseCachedMetrics = false;
				}

				// Shown numbers are offset by startLine: display index 0 with startLine 1 prints
				// "1".
				tokenState.Text = (nLine + startLine).ToString();

				if (!((IRenderHost)view).HitTestRender(g, rc, ScrollMode.Off, (StyleFlags.Flag11 | StyleFlags.Flag14), tokenState))
				{
					// Far puts the text's right edge on the cell edge and Center splits the spare
					// space; with a 30-pixel cell and 12-pixel text, Far draws at Left+18 and
					// Center at Left+9.
					switch (lineNumberAlignment)
					{
						case System.Drawing.StringAlignment.Near:
							g.DrawTextInRectWrapped(tokenState.Text, -1, rc, false, !isPrinting); // Default alignment
							break;
						case StringAlignment.Far:
						{
							int			size = g.MeasureText(tokenState.Text);

							g.DrawTextAt(tokenState.Text, -1, rc, rc.Left + rc.Width - size, rc.Top, false, !isPrinting);
							break;
						}
						case StringAlignment.Center:
						{
							int			size = g.MeasureText(tokenState.Text);

							g.DrawTextAt(tokenState.Text, -1, rc, rc.Left + (rc.Width - size) / 2, rc.Top, false, !isPrinting);
							break;
						}
					}
				}

				((IRenderHost)view).HitTestRender(g, rc, ScrollMode.On, (StyleFlags.Flag11 | StyleFlags.Flag14), tokenState);
			}
			finally
			{
				if (isPrinting)
				{
					g.UseCachedMetrics = true;
				}

				g.BorderColor = clrOldText;
				g.BackColor = clrOld;
			}
		}
	}

	/// <summary>
	/// Expands every token matched by GetMarkupPattern in text. LineToken becomes the one-based
	/// line, CharsToken becomes nLineIndex, and other tokens go through FormatLineNumber so
	/// handlers can supply their text.
	/// </summary>
	private string GetLineIndicator(string text, int nLine, int nLineIndex)
	{
		// Match pattern
		MatchCollection	matches = GetMarkupPattern().Matches(text);

		// Matches are applied from last to first, so replacing a token with text of a different
		// length does not move the indexes of the matches still to be applied.
		for (int i = matches.Count - 1; i >= 0; i--)
		{
			Match			m = matches[i];

			if (m.Success)
			{
				string			value = text.Substring(m.Index, m.Length);
				if (string.Compare(value, EditorDefaults.LineToken) == 0) value = (nLine + 1).ToString();
				if (string.Compare(value, EditorDefaults.CharsToken) == 0) value = nLineIndex.ToString();
				else
				{
					FormatLineNumber(ref value, nLine);
				}

				// The token is cut out and the replacement inserted at the same index.
				text			= text.Remove(m.Index, m.Length);
				text			= text.Insert(m.Index, value);
			}
		}

		return text;
	}

	/// <summary>
	/// Draws the marker-column cell for a row at a fixed markerWidth, with the marker colors active
	/// while drawing.
	/// </summary>
	private void RenderLIndicator(__.IGraphicsContext g, int nState, int nLine, int x, int y)
	{
		if (view != null)
		{
			Rectangle			rc = new Rectangle(x, y, markerWidth, g.LineHeight);

			tokenState.Reset();
			tokenState.EndOffset	= nLine;

			Color				clrOldText = g.BorderColor;
			Color				clrOld = g.BackColor;
			bool				isPrinting = IsEditing();

			try
			{
				g.BorderColor = markerBorderColor;
				g.BackColor = markerFillColor;

				if (isPrinting)
				{
					g.UseCachedMetrics = false;
				}

				// Only a row whose state is 0 gets the expanded format text; others get an empty
				// string, so nothing is drawn for them by default.
				tokenState.Text = (nState == 0) ? GetLineIndicator(lineNumberFormat, nLine, view.Lines().CountAt(nLine)) : string.Empty;
				if (!((IRenderHost)view).HitTestRender(g, rc, ScrollMode.Off, (StyleFlags.Flag11 | StyleFlags.Flag26), tokenState))
				{
					g.DrawTextInRectWrapped(tokenState.Text, -1, rc, true, !isPrinting);
				}

				((IRenderHost)view).HitTestRender(g, rc, ScrollMode.On, (StyleFlags.Flag11 | StyleFlags.Flag26), tokenState);
			}
			finally
			{
				if (isPrinting)
				{
					g.UseCachedMetrics = true;
				}

				g.BorderColor = clrOldText;
				g.BackColor = clrOld;
			}
		}
	}

	/// <summary>
	/// Fills a cell in the RenderChanges column when the source's ValidateIndex reports the row,
	/// choosing the color from its out flag; rows not reported are left unpainted by default.
	/// </summary>
	private void RenderChanges(__.IGraphicsContext g, int nState, int x, int y)
	{
		if (view != null)
		{
			Rectangle			rc = new Rectangle(x, y, GetLNW(false), g.LineHeight);

			tokenState.Reset();
			tokenState.EndOffset	= nState;

			Color				clrOld = g.BackColor;

			try
			{
				bool				bItemHasUnrecordedContent;
				bool				bIsUnrecorded = ((IValidator)view.Source()).ValidateIndex(nState, out bItemHasUnrecordedContent);

				if (bIsUnrecorded)
				{
					// The out flag picks the fold background color; otherwise the fold line color
					// is used.
					g.BackColor = bItemHasUnrecordedContent ? GetFoldBackgroundColor() : GetFoldLineColor();
				}
				if (!((IRenderHost)view).HitTestRender(g, rc, ScrollMode.Off, (StyleFlags.Flag11 | StyleFlags.Flag18), tokenState))
				{
					if (bIsUnrecorded)
					{
						g.FillRect(rc);
						// The filled cell is excluded from the clip so the later fill in
						// DrawGutter does not cover it.
						g.ExcludeClipRect(rc.Left, rc.Top, rc.Width, rc.Height);
					}
				}

				((IRenderHost)view).HitTestRender(g, rc, ScrollMode.On, (StyleFlags.Flag11 | StyleFlags.Flag18), tokenState);
			}
			finally
			{
				g.BackColor = clrOld;
			}
		}
	}

	/// <summary>
	/// Flag1 gates every line-number computation; when clear, the number column has zero width and
	/// position.
	/// </summary>
	private bool IsLineNumberAreaVisible()
	{
		return (options & RenderFlags.Flag1) != 0;
	}

	/// <summary>
	/// Left edge of the number column. It follows GetMac only when numbers are shown and Flag2 is
	/// clear, and bSelected adds the left margin to give the text start. With GetMac 20 and margin
	/// 2, it returns 20, or 22 when selected.
	/// </summary>
	private int GetLSX(bool bSelected)
	{
		if (!IsLineNumberAreaVisible())
			return 0;

		return (showLineNumbers && ((options & RenderFlags.Flag2) == 0) ? GetMac() : 0) + (bSelected ? leftMarginWidth : 0);
	}

	/// <summary>
	/// Right edge of the number column; bSelected subtracts both margins. With start 20, width 30
	/// and margins of 2 each, unselected returns 50 and selected returns 22+30-4 = 48.
	/// </summary>
	private int GetLineNumbersX(bool bSelected)
	{
		if (!IsLineNumberAreaVisible())
			return 0;

		return GetLSX(bSelected) + lineNumbersWidth - (bSelected ? leftMarginWidth + rightMarginWidth : 0);
	}

	/// <summary>
	/// Left edge of the folding column, optionally moved right by innerLeftPadding. When the layout
	/// grid has Flag1 and numbers are shown, it sits just before the marker column; otherwise it is
	/// the last column of the content width.
	/// </summary>
	private int GetMarginX(bool bSelected)
	{
		if (view != null && (view.Outlining().LayoutGrid() & EditFlags.Flag1) != 0 && GetShowLineNumbers())
		{
			return GetMac() - GetMW() - GetLIW() + (bSelected ? innerLeftPadding : 0);
		}

		return GetContentWidth() - GetLIW() + (bSelected ? innerLeftPadding : 0);
	}

	/// <summary>
	/// Folding column width: one row height plus both inner paddings, or 0 when outlining is not
	/// enabled.
	/// </summary>
	private int GetLIW()
	{
		if (!IsOutliningEnabled())
			return 0;

		return view.Painter().LineHeight + innerLeftPadding + innerRightPadding;
	}

	/// <summary>
	/// Marker column width, 0 unless Flag6 is set.
	/// </summary>
	private int GetMW()
	{
		if ((options & RenderFlags.Flag6) == 0)
			return 0;

		return markerWidth;
	}

	/// <summary>
	/// Width of the RenderChanges column: IndentStep when Flag5 is set. With bCheckVisibility and
	/// outlining enabled, it is 0 unless numbers are shown and the grid has Flag1.
	/// </summary>
	private int GetLNW(bool bCheckVisibility)
	{
		int			width = (options & RenderFlags.Flag5) != 0 ? EditorDefaults.IndentStep : 0;

		if (width != 0)
		{
			if (bCheckVisibility && IsOutliningEnabled() && view != null)
			{
				if (!GetShowLineNumbers() || ((view.Outlining().LayoutGrid() & EditFlags.Flag1) == 0))
				{
					width		= 0;
				}
			}
		}

		return width;
	}

	/// <summary>
	/// Left edge of the RenderChanges column, measured back from the content width by the folding
	/// width or by that column's own width under the same condition GetLNW uses.
	/// </summary>
	private int GetLNX()
	{
		return GetContentWidth() - ((IsOutliningEnabled() && view != null && (!GetShowLineNumbers() || ((view.Outlining().LayoutGrid() & EditFlags.Flag1) == 0)) ? GetLIW() : GetLNW(false)));
	}

	private int GetMac()
	{
		return GetMac(true);
	}

	/// <summary>
	/// Width of the leading part of the gutter: padding when numbers are shown, widened to the
	/// number width under Flag2, plus the marker column, plus the folding column when the grid has
	/// Flag1 and bCheckVisibility is set. The marker column therefore starts at GetMac() - GetMW().
	/// </summary>
	private int GetMac(bool bCheckVisibility)
	{
		int			width = showLineNumbers ? GetPadding() : 0;

		if ((options & RenderFlags.Flag2) != 0)
		{
			width = System.Math.Max(width, LineNumbersWidth);
		}

		width += GetMW();

		if (bCheckVisibility && view != null && (view.Outlining().LayoutGrid() & EditFlags.Flag1) != 0)
		{
			width 		+= GetLIW();
		}

		return width;
	}

	/// <summary>
	/// Draws one image only when its index is valid and it fits before nMax; the first
	/// HitTestRender call adds Flag13 for the image chosen from style bounds, the second one does
	/// not.
	/// </summary>
	private void RenderBookmark(__.IGraphicsContext g, int nState, int nLine, int x, int y, int nMax, bool bIsMaxLine)
	{
		if (CanDrawImageAt(nState, x, nMax))
		{
			tokenState.Reset();
			tokenState.EndOffset		= nLine;
			tokenState.ColumnNumber		= nState;

			Rectangle		r	= new Rectangle(x, y, GetImages().ImageSize.Width, GetImages().ImageSize.Height);
			if (!((IRenderHost)view).HitTestRender(g, r, ScrollMode.Off, StyleFlags.Flag11 | StyleFlags.Flag12 | (bIsMaxLine ? StyleFlags.Flag13 : 0), tokenState))
			{
				g.DrawImage(GetImages(), nState, r);
			}

			((IRenderHost)view).HitTestRender(g, r, ScrollMode.On, StyleFlags.Flag11 | StyleFlags.Flag12, tokenState);
		}
	}

	/// <summary>
	/// Sets lineNumberDigits from the largest number that can be shown: max(display rows, lines) +
	/// startLine - 1, never below 0. With 250 lines and startLine 1 that is 250, giving 3 digits.
	/// </summary>
	private void CalculateMaxLNW()
	{
		if (view != null)
		{
			int				count = System.Math.Max(System.Math.Max(view.DisplayLines().GetCount(), view.Lines().Count) + startLine - 1, 0);

			// Evaluate the widest visible line
			if ((options & RenderFlags.Flag3) != 0)
			{
				IPrintLayout	line;
				int				visibleItemCount;

				if (view.Pages().Alignment() == AlignMode.Right)
				{
					// Under right alignment the last page's offset is used, or the current item's
					// when there are no pages.
					line		= view.Pages().ItemCount() > 0 ? view.Pages().GetItem(view.Pages().ItemCount() - 1) : view.Pages().CurrentItem();
					visibleItemCount	= line.GetPageOffset();
				}
				else
				{
					visibleItemCount = view.Scrolling().get_SelectionStart();

					int				lineHeight = view.Painter().LineHeight;

					if (lineHeight != 0)
					{
						int				clientHeight = ((ChartModel)view).ClientHeight();

						// Rows in the client area are rounded up so a partial bottom row counts;
						// with clientHeight 100 and lineHeight 16 that adds 6 + 1 = 7 rows to the
						// top row.
						visibleItemCount = visibleItemCount + ((clientHeight / lineHeight) + ((clientHeight % lineHeight) == 0 ? 0 : 1));
					}
				}
				// Maps the visible row index to the Y of the point returned by IsInRange before it
				// takes part in the maximum.
				visibleItemCount				= view.DisplayLines().IsInRange(0, visibleItemCount).Y;

				count			= System.Math.Max(count, visibleItemCount);
			}
			lineNumberDigits	= count.ToString().Length;
		}
	}

	/// <summary>
	/// Width of the number column: digits times the width of "9" plus both margins. With 3 digits,
	/// a 7-pixel digit and margins of 2, that is 25; lineNumberDigits must be current, so
	/// CalculateMaxLNW runs first.
	/// </summary>
	private void CalculateGIWidth()
	{
		if (view != null)
		{
			lineNumbersWidth	= lineNumberDigits * view.Painter().MeasureText("9") + leftMarginWidth + rightMarginWidth;
		}
	}

	/// <summary>
	/// Outlining counts as enabled only with a view whose layout reports valid; every folding width
	/// and hit test depends on this.
	/// </summary>
	private bool IsOutliningEnabled()
	{
		return view != null && view.Outlining().IsLayoutValid();
	}

	/// <summary>
	/// Under right alignment, converts a view point to coordinates relative to the page cell
	/// containing it; otherwise returns it unchanged.
	/// </summary>
	private Point DecodePosition(int x, int y)
	{
		if (view != null && view.Pages().Alignment() == AlignMode.Right)
		{
			Rectangle			r = view.Pages().CellAtIndex(x, y).get_Bounds();

			x				-= r.Left;
			y				-= r.Top;
		}

		return new Point(x, y);
	}

	/// <summary>
	/// Drawing entry into GetRegionAtPoint; the index and flag outputs are discarded.
	/// </summary>
	private void RenderLines(__.IGraphicsContext g, Rectangle rc, int nLine)
	{
		int				nIndex = -1;
		bool			bIsMaxLine = false;

		GetRegionAtPoint(g, rc, false, nLine, 0, ref nIndex, ref bIsMaxLine);
	}

	/// <summary>
	/// Indexes 0 to 9 and the default image index count as built-in, which TryGetLineMarker reports
	/// through its out flag.
	/// </summary>
	private bool IsBuiltInMarker(int nType)
	{
		return ((nType >= 0) && (nType <= 9)) || (nType == defaultImageIndex);
	}

	/// <summary>
	/// Walks display rows from nLine down the work area and paints the RenderChanges, number and
	/// marker cells, the marker images and the folding marks for each. With bCheckPosition it
	/// paints nothing, processes exactly one row and stops at the first image whose horizontal slot
	/// contains x, writing its index into nIndex.
	/// </summary>
	private void GetRegionAtPoint(__.IGraphicsContext _g, Rectangle rcWorkarea, bool bCheckPosition, int nLine, int x, ref int nIndex, ref bool bIsMaxLine)
	{
		int				y = rcWorkarea.Top;
		int				rowHeight = _g.LineHeight;

		EditFlags		gutterStyle	= view.Outlining().LayoutGrid();

		bool			bShowStyle 	= ((gutterStyle & EditFlags.Flag2) != 0);
		bool			bShowExpand	= view.Outlining().IsLayoutValid();
		bool			bShowLN		= ((options & RenderFlags.Flag3) != 0);
		bool			bShowLB		= IsLineNumberAreaVisible();
		bool			bShowBM		= ((options & RenderFlags.Flag4) != 0);
		bool			bShowLI		= GetMW() > 1;
		// True when the number area is on, numbers are shown and Flag2 is set; number cells then
		// use the gutter background instead of numberColor.
		bool			bInvertUpper = bShowLB && showLineNumbers & ((options & RenderFlags.Flag2) != 0);
		bool			bShowLNX	= ((options & RenderFlags.Flag5) != 0);

		int				LNXStart 	= GetLSX(true);
		int				LNXEnd 		= GetLineNumbersX(true);
		int				MarginX 	= GetMarginX(true);
		int				ChangesX	= GetLNX();
		// Right limit of the image strip: images may not extend past the work area's left edge
		// plus the leading width without the folding column.
		int				LMW			= rcWorkarea.Left + GetMac(false);
		// Left edge of the marker column, where RenderLIndicator draws.
		int				IndicatorX	= GetMac() - GetMW();
		int				lines		= view.DisplayLines().GetCount();

		ArrayList		nav			= new ArrayList();
		ArrayList		nav2		= new ArrayList();
		ArrayList		objMarginIDs = new ArrayList();

		// In position mode the condition is always true, so the break before the row advance is
		// what ends the loop after one row.
		while (y < rcWorkarea.Bottom || bCheckPosition)
		{
			Point			grc = view.DisplayLines().IsInRange(0, nLine);

			// Past the last display row the loop ends unless the number area and Flag3 are both
			// on, in which case empty rows keep being drawn until the bottom of the area.
			if ((nLine >= lines) && (!bShowLB || !bShowLN)) break;

			if (bShowLNX && !bCheckPosition)	RenderChanges(_g, grc.Y, ChangesX, y);
			if (bShowLB && !bCheckPosition)
			{
				// A row whose X is 0 gets its number; any other row gets its number cell filled
				// with the same background and no text.
				if (grc.X == 0)
					RenderLineNumber(_g, grc.Y, LNXStart, y, bInvertUpper);
				else if (!IsEditing())
				{
					Color		clrOld = _g.BackColor;

					try
					{
						_g.BackColor = bInvertUpper ? GetBackColor() : numberColor;
						_g.FillRectangle(LNXStart, y, LNXEnd - LNXStart, rowHeight);
					}
					finally
					{
						_g.BackColor = clrOld;
					}
				}
			}
			if (bShowLI && !bCheckPosition)		RenderLIndicator(_g, grc.X, grc.Y, IndicatorX, y);

			if (nLine < lines)
			{
				if (GetShowLineNumbers())
				{
					objMarginIDs.Clear();

					// 1. first check marker and image margin indicators

					int				imageIndex = -1;

					// In word wrap, a row whose X is not 0 gets markerImageIndex first, if that
					// index names an existing image.
					if (view.IsWordWrap() && grc.X != 0 && markerImageIndex >= 0 && IsImageIndexInRange(markerImageIndex))
					{
						objMarginIDs.Add(markerImageIndex);
					}

					// 1.2 check image list indicator
					if (bShowBM)
					{
						Point			pt = ((TextBuffer)view.DisplayLines()).GetVisiblePoint(int.MaxValue, nLine, true, false, false);
						// Fills nav with entries from the document style that fall between the row
						// start and the row's last visible point.
						view.Source().DocumentStyle().CompareBoundsWith(grc, pt, nav);

						foreach (IViewportInfo _item in nav)
						{
							// With outlining active, an entry counts only if its point is inside
							// the layout, so markers inside collapsed text are not shown.
							if (!view.Outlining().IsLayoutValid() || view.Outlining().IsPointInLayout(new Point(_item.ViewportHeight(), _item.ViewportWidth())))
							{
								int			iIndex = _item.ViewportScroll();
								// An entry without its own index uses the default image index.
								if (iIndex == int.MaxValue)
								{
									iIndex = defaultImageIndex;
								}

								if (IsImageIndexInRange(iIndex))
								{
									objMarginIDs.Add(iIndex);
									imageIndex = iIndex;
									// Only the first usable entry is taken; imageIndex remembers
									// it so RenderBookmark can pass Flag13 for it.
									break;
								}
							}
						}
					}

					// 1.3 check bookmark
					if (y >= rcWorkarea.Top - GetImages().ImageSize.Height && grc.X == 0)
					{
						// Bookmarks are read only for rows whose X is 0 whose line is visible in
						// the outline.
						if (!view.Outlining().IsLayoutValid() || view.Outlining().IsIndexVisible(grc.Y))
						{
							((RowCollection)view.Source().DocumentFormat()).InsertItems(grc.Y, nav2);

							if (nav2.Count > 0)
							{
								// Entries are added in reverse order of nav2; each offset is
								// looked up in the lexer styles and its Level is used as the image
								// index.
								for (int i = nav2.Count - 1; i >= 0; i--)
								{
									ISeries			oBookmark = ((SeriesList)view.LexStyles()).TryGetSeries(((RangeStyle)nav2[i]).Offset());

									if (oBookmark != null)
									{
										int				iIndex = oBookmark.Level;

										if (IsImageIndexInRange(iIndex))
										{
											objMarginIDs.Add(iIndex);
										}
									}
								}
							}
						}
					}

					// 2. Update image area
					if (objMarginIDs.Count > 0)
					{
						// Images are laid out left to right from x 0. With LMW 40 and 16-pixel
						// images the background fill covers min(count, 40/16) = 2 slots, 32
						// pixels.
						int				px = 0;
						Size			imageSize = GetImages().ImageSize;
						Rectangle		rectUpdate = Rectangle.Empty;

						if (!IsEditing() && imageSize.Width != 0)
						{
							rectUpdate = new Rectangle(px, y, (System.Math.Min(objMarginIDs.Count, LMW / imageSize.Width) * imageSize.Width), imageSize.Height);
							_g.FillRect(rectUpdate);
						}

						foreach (int n in objMarginIDs)
						{
							// Hit test: the first image whose slot contains x is reported and the
							// walk returns immediately.
							if (bCheckPosition && x >= px && x < (px + imageSize.Width))
							{
								nIndex		= n;
								bIsMaxLine	= IsBuiltInMarker(n);
								return;
							}

							if (!bCheckPosition)
							{
								RenderBookmark(_g, n, grc.Y, px, y, LMW, (imageIndex == n));
							}

							// The position advances only while two more images would still fit, so
							// once space runs out further images are drawn in the same last slot.
							// With LMW 40 and width 16, x goes 0 then 16, then stays at 16.
							if (px <= LMW - imageSize.Width * 2)
							{
								px		+= imageSize.Width;
							}
						}

						if (!IsEditing() && !rectUpdate.IsEmpty)
						{
							_g.ExcludeClipRect(rectUpdate.Left, rectUpdate.Top, rectUpdate.Width, rectUpdate.Height);
						}
					}
				}

				// Folding marks are drawn only in drawing mode and only while the outline layout
				// is valid.
				if (bShowExpand && !bCheckPosition)
				{
					((ILayoutModel)view.Outlining()).IndexOfItem(ranges, grc.Y);

					TextBuffer	aal = (TextBuffer)view.DisplayLines();
					// Last visible point of this row; together with grc it bounds the row for
					// IsBookmarkArea.
					Point		ptMax = aal.GetVisiblePoint(int.MaxValue, nLine, true, false, false);
					bool		bDotted = false;
					bool		bDashed = true;

					foreach (VelneNo.Syntax.ITokenInfo _tag in ranges)
					{
						// A range whose start lies in this row marks the row as a fold start;
						// bDashed stays true only if every such range reports Start().
						if (IsBookmarkArea(((__.Extent)_tag).a(), grc, ptMax) == 0)
						{
							bDashed		&= _tag.Start();
							bDotted		= true;
						}
					}

					if (bDotted)
					{
						__.Extent	_tag = (__.Extent)ranges[0];

						// The connectors follow the first range in the list: a line above when it
						// starts before the row, a line below when it ends after it.
						RenderRegion(
							_g, 
							grc.Y, 
							MarginX, 
							y, 
							rowHeight, 
							bShowStyle, 
							bDashed,
							IsBookmarkArea(_tag.a(), grc, ptMax) > 0,
							IsBookmarkArea(_tag.b(), grc, ptMax) < 0
							);
					}

					if (!bDotted)
					{
						if (bShowStyle)
						{
							bool			firstDetect = false;
							bool			upperLineVisible = false;

							foreach (VelneNo.Syntax.ITokenInfo _tag in ranges)
							{
								int				nStart = IsBookmarkArea(((__.Extent)_tag).a(), grc, ptMax);
								int				nEnd = IsBookmarkArea(((__.Extent)_tag).b(), grc, ptMax);
								
								// A range that started before this row and does not end before it
								// means the row lies inside a fold.
								firstDetect	|= ((nStart > 0) && !(nEnd > 0));
								// A range ending within this row turns on the bottom tick.
								upperLineVisible |= (nEnd == 0);
							}

							if (firstDetect)
							{
								RenderLineStyleBox(_g, grc.Y, MarginX, y, rowHeight, upperLineVisible);
							}
						}
					}
				}
			}

			// Position mode never advances; the single row has been checked.
			if (bCheckPosition) break;

			y				+= rowHeight;
			nLine			++;
		}

		// Once all rows are painted, the number and marker columns are excluded over the painted
		// height so DrawGutter's later fills leave them intact.
		if (!bCheckPosition)
		{
			// Render line numbers box
			if (bShowLB && !IsEditing() && y > rcWorkarea.Top && LNXEnd > LNXStart)
			{
				_g.ExcludeClipRect(LNXStart, rcWorkarea.Top, LNXEnd - LNXStart, y - rcWorkarea.Top);
			}
			// Render indicator box
			if (bShowLI && !IsEditing() && (y > rcWorkarea.Top))
			{
				_g.ExcludeClipRect(IndicatorX, rcWorkarea.Top, GetMW() - 1, y - rcWorkarea.Top);
			}
		}
	}

	/// <summary>
	/// Total gutter width: padding when numbers are shown, plus the number width (or the larger of
	/// the two under Flag2), plus the RenderChanges, folding and marker columns. With padding 16,
	/// numbers 25, folding 20 and the rest 0, that is 61 without Flag2 and 45 with it.
	/// </summary>
	protected internal int GetContentWidth()
	{
		int				width = showLineNumbers ? GetPadding() : 0;

		// line numbers
		int				nGutterWidth = LineNumbersWidth;

		if ((options & RenderFlags.Flag2) == 0)
		{
			width		+= nGutterWidth;
		}
		else
		{
			width		= System.Math.Max(width, nGutterWidth);
		}

		return width + GetLNW(true) + GetLIW() + GetMW();
	}

	/// <summary>
	/// Does nothing while an update batch is open, without a view, or when bUpdateUI is false;
	/// otherwise rewraps and invalidates the view.
	/// </summary>
	protected void UpdateView(bool bUpdateUI)
	{
		if (updateCount == 0 && view != null)
		{
			// Update view
			if (bUpdateUI)
			{
				((ChartModel)view).UpdateWordWrap();
				((__.EditorPanel)view).Invalidate();
			}
		}
	}

	/// <summary>
	/// Calls nest; each must be matched by EndUpdate or redraws stay suppressed.
	/// </summary>
	protected void BeginUpdate()
	{
		updateCount		++;
	}

	/// <summary>
	/// Only the outermost EndUpdate redraws.
	/// </summary>
	protected void EndUpdate()
	{
		updateCount		--;
		if (updateCount == 0)
		{
			RequestRedraw();
		}
	}

	protected void RequestRedraw()
	{
		UpdateView(true);
	}

	/// <summary>
	/// Recomputes the digit count and number width and, only if the width changed, rewraps and
	/// invalidates the view. This path ignores updateCount. Returns true only for a visible number
	/// area whose width changed.
	/// </summary>
	protected internal bool RecalculateLayout()
	{
		bool			bUpdate = IsLineNumberAreaVisible();

		if (bUpdate)
		{
			int				oldWidth = lineNumbersWidth;

			// Recalculate cached values
			CalculateMaxLNW();
			CalculateGIWidth();

			bUpdate		= (oldWidth != lineNumbersWidth);
			if (bUpdate && view != null)
			{
				// Update caret position
				if (view.IsWordWrap())
				{
					view.UpdateWordWrap();
				}

				// Update the view
				((__.EditorPanel)view).Invalidate();
				((ChartModel)view).UpdateWordWrap();
			}
		}

		return bUpdate;
	}

	/// <summary>
	/// True when x, after DecodePosition, lies from the gutter's left edge up to GetMac wide when
	/// bIsSomeRegionVisible is set, or the full content width otherwise; both ends inclusive.
	/// </summary>
	protected internal bool IsPointInLineArea(int px, int py, bool bIsSomeRegionVisible)
	{
		px				= DecodePosition(px, py).X;
		if (px >= GetTextBounds().Left)
		{
			return px <= GetTextBounds().Left + (bIsSomeRegionVisible ? GetMac() : GetContentWidth());
		}

		return false;
	}

	/// <summary>
	/// Tests x against the folding column at its unshifted position; both ends are inclusive.
	/// </summary>
	protected internal bool IsOverFoldArea(int px, int py)
	{
		if (IsOutliningEnabled())
		{
			Point			ptTemp = DecodePosition(px, py);

			px				= ptTemp.X;

			int				markerXStart = GetMarginX(false) + GetTextBounds().Left;

			return (px >= markerXStart) && !(px > markerXStart + GetLIW());
		}

		return false;
	}

	/// <summary>
	/// Also requires the whole image to end at or before nMax, so partly clipped images are never
	/// drawn.
	/// </summary>
	protected internal bool CanDrawImageAt(int nIndex, int x, int nMax)
	{
		if (nIndex >= 0 && nIndex < GetImages().Images.Count)
		{
			return (x + GetImages().ImageSize.Width) <= nMax;
		}

		return false;
	}

	protected internal bool IsImageIndexInRange(int nIndex)
	{
		return nIndex >= 0 && nIndex < GetImages().Images.Count;
	}

	/// <summary>
	/// Only meaningful under Flag5; x is compared with the RenderChanges column bounds from GetLNX
	/// and GetLNW, both ends inclusive.
	/// </summary>
	protected internal bool IsOverBreakpointArea(int px, int py)
	{
		if ((options & RenderFlags.Flag5) != 0)
		{
			Point			ptTemp = DecodePosition(px, py);

			px				= ptTemp.X;

			int				linesX = GetLNX();

			return px >= linesX && !(px > linesX + GetLNW(false));
		}
		return false;
	}

	/// <summary>
	/// Compares x with the unshifted number-column edges, both ends inclusive.
	/// </summary>
	protected internal bool IsOverLineNumberArea(int px, int py)
	{
		if ((options & RenderFlags.Flag1) != 0)
		{
			px			= DecodePosition(px, py).X;

			return (px >= GetLSX(false)) && !(px > GetLineNumbersX(false));
		}

		return false;
	}

	/// <summary>
	/// Reports the marker image under a point by running GetRegionAtPoint in position mode on the
	/// row under it; nIndex stays -1 and the method returns false when no image is hit.
	/// </summary>
	protected internal bool TryGetLineMarker(int px, int py, out int nIndex, out bool bIsMaxLine)
	{
		nIndex		= -1;
		bIsMaxLine	= false;

		if (GetShowLineNumbers() && IsPointInLineArea(px, py, true))
		{
			px			= DecodePosition(px, py).X;

			Point			ptPosition = view.ClampViewCoords(px, py);
			Rectangle		rc = GetTextBounds();

			// The zero-height rectangle is enough because position mode processes the one row
			// regardless of the bottom.
			GetRegionAtPoint(view.Painter(), new Rectangle(rc.Left, rc.Top, GetPadding(), 0), true, ptPosition.Y, px, ref nIndex, ref bIsMaxLine);
		}

		return nIndex >= 0;
	}

	/// <summary>
	/// True when the point falls on the expand box of a row where a fold range starts, allowing one
	/// pixel of slack on each side; position receives the raw start of that row.
	/// </summary>
	protected internal bool TryGetSyntaxAt(int px, int py, ref Point position)
	{
		if (IsOutliningEnabled())
		{
			TextBuffer		aal = (TextBuffer)view.DisplayLines();
			position		= view.ClampViewCoords(px, py);
			// Column 0 is forced so the raw point is the start of the line under the point.
			position.X		= 0;
			int				line = position.Y;
			position		= aal.ToRawPoint(position);

			((ILayoutModel)view.Outlining()).IndexOfItem(ranges, position.Y);

			Point			ptMax = aal.GetVisiblePoint(int.MaxValue, line, true, false, false);
			bool			firstDetect = false;

			foreach (VelneNo.Syntax.ITokenInfo _tag in ranges)
			{
				if (IsBookmarkArea(((__.Extent)_tag).a(), position, ptMax) == 0)
				{
					firstDetect	= true;
					break;
				}
			}

			if (firstDetect)
			{
				int				markerXStart = GetMarginX(true) + GetTextBounds().Left;
				int				rowHeight = view.Painter().LineHeight;
				Point			mp = DecodePosition(px, py);
				int				indent = GetTextBounds().Top;
				// Snaps y to the row top relative to the gutter top; with top 0, row height 16 and
				// y 37, markerY is 32 before AlignMarkerPosition adds its indent.
				int				markerY = rowHeight == 0 ? mp.Y : indent + (mp.Y - indent) / rowHeight * rowHeight;
				int				size = EditorDefaults.BlockSize;

				// Compute aligned coordinates
				AlignMarkerPosition(ref markerXStart, ref markerY, rowHeight);

				return (mp.X >= markerXStart - 1) &&
					   (mp.X <= markerXStart + size + 1) &&           // tolerance (+/-1)
					   (mp.Y >= markerY - 1) &&
					   !(mp.Y > markerY + size + 1);                   // tolerance 1
			}
		}

		return false;
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected internal bool IsEditing()
	{
		// Decides throughout the class whether clip exclusions and background fills are skipped
		// and whether cached metrics are switched off.
		return view != null && view.IsViewFocused();
	}

	/// <summary>
	/// Copies every setting from another gutter inside one update batch, so each setter's redraw is
	/// suppressed and a single redraw follows in EndUpdate; RecalculateLayout calls made by the
	/// setters still invalidate directly.
	/// </summary>
	public void CopyFrom(IGutter A_0)
	{
		BeginUpdate();
		try
		{
			padding			= A_0.GetPadding();

			// Only a solid source brush is copied, and only its color.
			if (A_0.GetBackBrush() is SolidBrush) ((SolidBrush)backBrush).Color = ((SolidBrush)A_0.GetBackBrush()).Color;

			GetBorderPen().Color	= A_0.GetBorderPen().Color;
			GetBorderPen().Width	= A_0.GetBorderPen().Width;

			SetShowLineNumbers(A_0.GetShowLineNumbers());
			SetStartLine(A_0.GetStartLine());
			SetLeftMarginWidth(A_0.GetLeftMarginWidth());
			SetRightMarginWidth(A_0.GetRightMarginWidth());
			SetSeparatorColor(A_0.GetSeparatorColor());
			SetNumberColor(A_0.GetNumberColor());
			SetLineNumberAlignment(A_0.GetLineNumberAlignment());

			SetMarkerBorderColor(A_0.GetMarkerBorderColor());
			SetMarkerFillColor(A_0.GetMarkerFillColor());
			SetLineNumberFormat(A_0.GetLineNumberFormat());
			SetMarkerWidth(A_0.GetMarkerWidth());

			SetInnerLeftPadding(A_0.GetInnerLeftPadding());
			SetInnerRightPadding(A_0.GetInnerRightPadding());
			SetOptions(A_0.GetOptions());

			SetDefaultImageIndex(A_0.GetDefaultImageIndex());
			SetMarkerImageIndex(A_0.GetMarkerImageIndex());

			// Without custom images the source's stream is loaded into the default list; with
			// custom images the source's list itself replaces them.
			if (images == null)
			{
				GetImages().ImageStream = A_0.GetImages().ImageStream;
			}
			else
			{
				SetImages(A_0.GetImages());
			}
		}
		finally
		{
			EndUpdate();
		}
	}

	public virtual void OnChanged(System.EventArgs A_0)
	{
		if (changed != null)
		{
			changed(this, A_0);
		}
	}

	/// <summary>
	/// Lets handlers rewrite a token for the given line; A_0 keeps its value unless a handler sets
	/// IsHandled, in which case it takes args.Tooltip.
	/// </summary>
	public virtual void FormatLineNumber(ref string A_0, int A_1)
	{
		if (lineNumberFormatting != null)
		{
			IndexedTextEventArgs	args = new IndexedTextEventArgs(A_0, A_1);
			lineNumberFormatting(this, args);
			if (args.IsHandled)
			{
				A_0		= args.Tooltip;
			}
		}
	}

	public virtual void OnRefreshed(System.EventArgs A_0)
	{
		if (refreshed != null)
		{
			refreshed(this, A_0);
		}
	}

	/// <summary>
	/// Starts at the view's first scrolled row, or 0 without a view.
	/// </summary>
	public void Draw(__.IGraphicsContext A_0, Rectangle A_1)
	{
		DrawGutter(A_0, A_1, view != null ? view.Scrolling().get_SelectionStart() : 0);
	}

	/// <summary>
	/// Paints the gutter for area A_1 with A_2 as the first row index. Nothing is drawn unless
	/// Align succeeds, and a host returning true from the first HitTestRender takes over the whole
	/// gutter.
	/// </summary>
	public void DrawGutter(__.IGraphicsContext A_0, Rectangle A_1, int A_2)
	{
		if (Align(ref A_1))
		{
			Color			clrOld = A_0.BackColor;

			try
			{
				if (A_0.LineHeight > 0)
				{
					// The first row is moved down by the rows above the snapped area: first row 10
					// with Top 32 and row height 16 gives 12.
					A_2			+= A_1.Top / A_0.LineHeight;
				}

				A_0.BackColor = (backBrush is SolidBrush ? ((SolidBrush)backBrush).Color : EditorDefaults.ControlFaceColor);

				tokenState.Reset();
				if (((IRenderHost)view).HitTestRender(A_0, A_1, ScrollMode.Off, (StyleFlags.Flag11), tokenState))
				{
					return;
				}

				RenderLines(A_0, new Rectangle(A_1.Left, A_1.Top, A_1.Width, A_1.Height), A_2);

				// Draw border
				int				startX = GetMac() - GetMW();
				if (GetShowLineNumbers() && (startX != 0))
				{
					if (!IsEditing())
					{
						A_0.FillRectangle(0, A_1.Top, startX - 1, A_1.Height);
					}
					A_0.DrawDashedLine(startX - 1, 0, startX - 1, A_1.Bottom - 1, GetBorderPen().Color, (int)GetBorderPen().Width, GetBorderPen().DashStyle);
				}

				// Draw gutter divider
				int				width = GetMW();
				// Marker column background with a dotted right edge.
				if (width != 0)
				{
					int				left = GetMac() - width;

					if (!IsEditing())
					{
						A_0.BackColor = markerFillColor;
						A_0.FillRectangle(left, A_1.Top, width, A_1.Height);
					}
					A_0.DrawDottedLine(left + width - 1, 0, left + width - 1, A_1.Bottom, markerBorderColor);
				}

				// Draw right border
				if ((options & RenderFlags.Flag1) != 0)
				{
					// Draws the number column's own background and dotted right edge unless Flag2
					// merges it into the padding while numbers are shown.
					if ((options & RenderFlags.Flag2) == 0 || !GetShowLineNumbers())
					{
						int				left = GetLSX(false);
						int				right = GetLineNumbersX(false);

						if (left < right)
						{
							if (!IsEditing())
							{
								A_0.BackColor = numberColor;
								A_0.FillRectangle(left, A_1.Top, right - left, A_1.Height);
							}
							A_0.DrawDottedLine(right - 1, 0, right - 1, A_1.Bottom, separatorColor);
						}
					}
				}

				// Fill rectangles      
				if (!IsEditing())
				{
					// The folding column gets the view background here only when DrawGutter's
					// layout puts it after the numbers.
					if (((view.Outlining().LayoutGrid() & EditFlags.Flag1) == 0) || !GetShowLineNumbers())
					{
						width			= GetLIW();
						if (width != 0)
						{
							A_0.BackColor = ((ChartModel)view).GetBackColor(false);
							A_0.FillRectangle(GetMarginX(false), A_1.Top, width, A_1.Height);
						}
					}

					// Fills the RenderChanges column; rows already filled by RenderChanges were
					// excluded from the clip and stay visible.
					width		= GetLNW(true);
					if (width != 0)
					{
						A_0.BackColor = ((ChartModel)view).GetBackColor(false);
						A_0.FillRectangle(GetLNX(), A_1.Top, width, A_1.Height);
					}
				}

				((IRenderHost)view).HitTestRender(A_0, A_1, ScrollMode.On, (StyleFlags.Flag11), tokenState);
			}
			finally
			{
				A_0.BackColor = clrOld;
			}
		}
	}

	void IGutter.DrawGutter(VelneNo.Common.IGraphicsContext A_0, System.Drawing.Rectangle A_1, int A_2)
	{	
		DrawGutter(A_0, A_1, A_2);
	}

	/// <summary>
	/// Each Reset method passes the constructor's initial value to its setter, and each Has method
	/// compares with that same value, so a changed default must be changed in all three places.
	/// </summary>
	public virtual void ResetPadding()
	{
		SetPadding(EditorDefaults.SmallIconSize);
	}

	void IGutter.ResetPadding()
	{	
		ResetPadding();
	}

	public void ResetMarkerWidth()
	{
		SetMarkerWidth(EditorDefaults.DefaultPanelWidth);
	}

	void IGutter.ResetMarkerWidth()
	{	
		ResetMarkerWidth();
	}

	public void ResetMarkerBorderColor()
	{
		SetMarkerBorderColor(EditorDefaults.PanelTextColor);
	}

	void IGutter.ResetMarkerBorderColor()
	{	
		ResetMarkerBorderColor();
	}

	public void ResetMarkerFillColor()
	{
		SetMarkerFillColor(EditorDefaults.PanelColor);
	}

	void IGutter.ResetMarkerFillColor()
	{	
		ResetMarkerFillColor();
	}

	public void ResetLineNumberFormat()
	{
		SetLineNumberFormat(EditorDefaults.CharsCountToken);
	}

	void IGutter.ResetLineNumberFormat()
	{	
		ResetLineNumberFormat();
	}

	public virtual void ResetBackColor()
	{
		SetBackColor(EditorDefaults.ControlFaceColor);
	}

	void IGutter.ResetBackColor()
	{	
		ResetBackColor();
	}

	public virtual void ResetBorderColor()
	{
		SetBorderColor(EditorDefaults.DisabledTextColor);
	}

	void IGutter.ResetBorderColor()
	{	
		ResetBorderColor();
	}

	public virtual void ResetSeparatorColor()
	{
		SetSeparatorColor(EditorDefaults.KeywordColor);
	}

	void IGutter.ResetSeparatorColor()
	{	
		ResetSeparatorColor();
	}

	public virtual void ResetNumberColor()
	{
		SetNumberColor(EditorDefaults.BackgroundColor);
	}

	void IGutter.ResetNumberColor()
	{	
		ResetNumberColor();
	}

	public virtual void ResetFoldLineColor()
	{
		SetFoldLineColor(EditorDefaults.WarningHighlightColor);
	}

	void IGutter.ResetFoldLineColor()
	{	
		ResetFoldLineColor();
	}

	public virtual void ResetFoldBackgroundColor()
	{
		SetFoldBackgroundColor(EditorDefaults.AddedTextColor);
	}

	void IGutter.ResetFoldBackgroundColor()
	{	
		ResetFoldBackgroundColor();
	}

	public virtual void ResetShowLineNumbers()
	{
		SetShowLineNumbers(true);
	}

	void IGutter.ResetShowLineNumbers()
	{	
		ResetShowLineNumbers();
	}

	public virtual void ResetStartLine()
	{
		SetStartLine(EditorDefaults.SingleStep);
	}

	void IGutter.ResetStartLine()
	{	
		ResetStartLine();
	}

	public virtual void ResetLeftMarginWidth()
	{
		SetLeftMarginWidth(EditorDefaults.TabMultiplier);
	}

	void IGutter.ResetLeftMarginWidth()
	{	
		ResetLeftMarginWidth();
	}

	public virtual void ResetRightMarginWidth()
	{
		SetRightMarginWidth(EditorDefaults.TabMultiplier);
	}

	void IGutter.ResetRightMarginWidth()
	{	
		ResetRightMarginWidth();
	}

	public virtual void ResetLineNumberAlignment()
	{
		SetLineNumberAlignment(System.Drawing.StringAlignment.Near);
	}

	void IGutter.ResetLineNumberAlignment()
	{	
		ResetLineNumberAlignment();
	}

	public virtual void ResetInnerLeftPadding()
	{
		SetInnerLeftPadding(EditorDefaults.MinVisibleLines);
	}

	void IGutter.ResetInnerLeftPadding()
	{	
		ResetInnerLeftPadding();
	}

	public virtual void ResetInnerRightPadding()
	{
		SetInnerRightPadding(EditorDefaults.MinVisibleLines);
	}

	void IGutter.ResetInnerRightPadding()
	{	
		ResetInnerRightPadding();
	}

	public virtual void ResetOptions()
	{
		SetOptions(EditorDefaults.ExpandFlagsValue);
	}

	void IGutter.ResetOptions()
	{	
		ResetOptions();
	}

	public virtual void ResetDefaultImageIndex()
	{
		SetDefaultImageIndex(EditorDefaults.HoverDelay);
	}

	void IGutter.ResetDefaultImageIndex()
	{	
		ResetDefaultImageIndex();
	}

	public virtual void ResetMarkerImageIndex()
	{
		SetMarkerImageIndex(EditorDefaults.EnterKeyCode);
	}

	void IGutter.ResetMarkerImageIndex()
	{	
		ResetMarkerImageIndex();
	}

	public virtual void DisableHighlightCurrentLine()
	{
		SetHighlightCurrentLine(false);
	}

	void IGutter.DisableHighlightCurrentLine()
	{	
		DisableHighlightCurrentLine();
	}

	public virtual void ResetHighlightColor()
	{
		SetHighlightColor(EditorDefaults.ErrorColor);
	}

	void IGutter.ResetHighlightColor()
	{	
		ResetHighlightColor();
	}

	public void EnableDrawsBackground()
	{
		SetDrawsBackground(true);
	}

	void IGutter.EnableDrawsBackground()
	{	
		EnableDrawsBackground();
	}

	/// <summary>
	/// Reports whether the setting differs from its default value; this pairs with the matching
	/// Reset method.
	/// </summary>
	public bool HasBackColor()
	{
		return GetBackColor() != EditorDefaults.ControlFaceColor;
	}

	public bool HasBorderColor()
	{
		return GetBorderColor() != EditorDefaults.DisabledTextColor;
	}

	public bool HasSeparatorColor()
	{
		return separatorColor != EditorDefaults.KeywordColor;
	}

	public bool HasNumberColor()
	{
		return numberColor != EditorDefaults.BackgroundColor;
	}

	public bool HasHighlightColor()
	{
		return highlightColor != EditorDefaults.ErrorColor;
	}

	public bool HasFoldLineColor()
	{
		return foldLineColor != EditorDefaults.WarningHighlightColor;
	}

	public virtual bool HasFoldBackgroundColor()
	{
		return foldBackgroundColor != EditorDefaults.AddedTextColor;
	}

	public bool HasPadding()
	{
		return padding != EditorDefaults.SmallIconSize;
	}

	public bool HasMarkerWidth()
	{
		return markerWidth != EditorDefaults.DefaultPanelWidth;
	}

	public bool HasMarkerBorderColor()
	{
		return markerBorderColor != EditorDefaults.PanelTextColor;
	}

	public bool HasMarkerFillColor()
	{
		return markerFillColor != EditorDefaults.PanelColor;
	}

	public bool HasLineNumberFormat()
	{
		return lineNumberFormat != EditorDefaults.CharsCountToken;
	}

	public bool HasStartLine()
	{
		return startLine != EditorDefaults.SingleStep;
	}

	public bool HasLeftMarginWidth()
	{
		return leftMarginWidth != EditorDefaults.TabMultiplier;
	}

	public bool HasRightMarginWidth()
	{
		return rightMarginWidth != EditorDefaults.TabMultiplier;
	}

	public bool HasInnerLeftPadding()
	{
		return innerLeftPadding != EditorDefaults.MinVisibleLines;
	}

	public bool HasInnerRightPadding()
	{
		return innerRightPadding != EditorDefaults.MinVisibleLines;
	}

	public bool HasDefaultImageIndex()
	{
		return defaultImageIndex != EditorDefaults.HoverDelay;
	}

	public bool HasMarkerImageIndex()
	{
		return markerImageIndex != EditorDefaults.EnterKeyCode;
	}

	public bool HasOptions()
	{
		return options != EditorDefaults.ExpandFlagsValue;
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected internal Regex GetMarkupPattern()
	{
		if (markupPattern	== null)
		{
			// Matches a literal backslash followed by a bracketed run of letters, digits or
			// underscores, which is the token syntax GetLineIndicator expands.
			markupPattern	= new Regex("\\\\\\[[a-zA-Z_0-9]+\\]", RegexOptions.Singleline);
		}
		return markupPattern;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public Rectangle GetTextBounds()
	{
		// The view's display bounds with the width replaced by the gutter's content width; without
		// a view it is an empty rectangle at the origin with that width.
		Rectangle			r = view != null ? ((ChartModel)view).GetDisplayBounds(true) : new Rectangle(0, 0, 0, 0);

		r.Width				= GetContentWidth();

		return r;
	}

	Rectangle IGutter.GetTextBounds()
	{	
		return GetTextBounds();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetPadding()
	{
		return padding;
	}

	int IGutter.GetPadding()
	{	
		return GetPadding();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetPadding(int A_0)
	{
		// Redraws only when numbers are shown, since padding counts toward the width only then.
		if (padding != A_0)
		{
			padding		= A_0;
			if (showLineNumbers)
			{
				RequestRedraw();
			}
		}
	}

	void IGutter.SetPadding(int A_0)
	{	
		SetPadding(A_0);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public Brush GetBackBrush()
	{
		return backBrush;
	}

	Brush IGutter.GetBackBrush()
	{	
		return GetBackBrush();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetBackBrush(Brush A_0)
	{
		// Compares references; a different brush with the same color still triggers a redraw.
		if (backBrush != A_0)
		{
			backBrush			= A_0;
			RequestRedraw();
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public Color GetBackColor()
	{	
		return (backBrush is SolidBrush ? ((SolidBrush)backBrush).Color : EditorDefaults.ControlFaceColor);
	}

	Color IGutter.GetBackColor()
	{	
		return GetBackColor();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetBackColor(Color A_0)
	{
		// Has no effect unless the current brush is a SolidBrush.
		if (backBrush is SolidBrush)
		{
			if (((SolidBrush)backBrush).Color != A_0)
			{
				((SolidBrush)backBrush).Color = A_0;
				RequestRedraw();
			}
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public Pen GetBorderPen()
	{
		return borderPen;
	}

	Pen IGutter.GetBorderPen()
	{	
		return GetBorderPen();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetBorderPen(Pen A_0)
	{
		if (borderPen != A_0)
		{
			borderPen			= A_0;
			RequestRedraw();
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public Color GetBorderColor()
	{
		return borderPen.Color;
	}

	Color IGutter.GetBorderColor()
	{	
		return GetBorderColor();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetBorderColor(Color A_0)
	{
		if (borderPen.Color != A_0)
		{
			borderPen.Color = A_0;
			RequestRedraw();
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool GetShowLineNumbers()
	{
		return showLineNumbers;
	}

	bool IGutter.GetShowLineNumbers()
	{	
		return GetShowLineNumbers();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetShowLineNumbers(bool A_0)
	{
		// The gutter width changes, so an active word wrap is recomputed for the narrower or wider
		// text area before the redraw.
		if (showLineNumbers != A_0)
		{
			showLineNumbers = A_0;
			if (view != null && view.IsWordWrap())
			{
				view.UpdateWordWrap();
			}

			RequestRedraw();
		}
	}

	void IGutter.SetShowLineNumbers(bool A_0)
	{	
		SetShowLineNumbers(A_0);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetStartLine()
	{
		return startLine;
	}

	int IGutter.GetStartLine()
	{	
		return GetStartLine();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetStartLine(int A_0)
	{
		// The digit count can change: 99 lines with startLine 1 need 2 digits, while startLine 100
		// raises the largest number to 198 and needs 3.
		if (startLine != A_0)
		{
			startLine		= A_0;
			RecalculateLayout();
			RequestRedraw();
		}
	}

	void IGutter.SetStartLine(int A_0)
	{	
		SetStartLine(A_0);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetLeftMarginWidth()
	{
		return leftMarginWidth;
	}

	int IGutter.GetLeftMarginWidth()
	{	
		return GetLeftMarginWidth();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetLeftMarginWidth(int A_0)
	{
		// Only recalculates the layout, which repaints the view only when the number width
		// actually changes.
		if (leftMarginWidth != A_0)
		{
			leftMarginWidth		= A_0;
			RecalculateLayout();
		}
	}

	void IGutter.SetLeftMarginWidth(int A_0)
	{	
		SetLeftMarginWidth(A_0);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetRightMarginWidth()
	{
		return rightMarginWidth;
	}

	int IGutter.GetRightMarginWidth()
	{	
		return GetRightMarginWidth();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetRightMarginWidth(int A_0)
	{
		if (rightMarginWidth != A_0)
		{
			rightMarginWidth		= A_0;
			RecalculateLayout();
		}
	}

	void IGutter.SetRightMarginWidth(int A_0)
	{	
		SetRightMarginWidth(A_0);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public Color GetSeparatorColor()
	{
		return separatorColor;
	}

	Color IGutter.GetSeparatorColor()
	{	
		return GetSeparatorColor();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetSeparatorColor(Color A_0)
	{
		// Repaints only when the number area is visible; the same holds for the number color and
		// alignment setters.
		if (separatorColor != A_0)
		{
			separatorColor = A_0;
			UpdateView(IsLineNumberAreaVisible());
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public Color GetNumberColor()
	{
		return numberColor;
	}

	Color IGutter.GetNumberColor()
	{	
		return GetNumberColor();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetNumberColor(Color A_0)
	{
		if (numberColor != A_0)
		{
			numberColor = A_0;
			UpdateView(IsLineNumberAreaVisible());
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public StringAlignment GetLineNumberAlignment()
	{
		return lineNumberAlignment;
	}

	StringAlignment IGutter.GetLineNumberAlignment()
	{
		return GetLineNumberAlignment();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetLineNumberAlignment(StringAlignment A_0)
	{
		if (lineNumberAlignment != A_0)
		{
			lineNumberAlignment = A_0;
			UpdateView(IsLineNumberAreaVisible());
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetInnerLeftPadding()
	{
		return innerLeftPadding;
	}

	int IGutter.GetInnerLeftPadding()
	{
		return GetInnerLeftPadding();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetInnerLeftPadding(int A_0)
	{
		// Changes the folding column width, so the full redraw with rewrap is requested.
		if (innerLeftPadding != A_0)
		{
			innerLeftPadding = A_0;
			RequestRedraw();
		}
	}

	void IGutter.SetInnerLeftPadding(int A_0)
	{	
		SetInnerLeftPadding(A_0);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetInnerRightPadding()
	{
		return innerRightPadding;
	}

	int IGutter.GetInnerRightPadding()
	{
		return GetInnerRightPadding();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetInnerRightPadding(int A_0)
	{
		if (innerRightPadding != A_0)
		{
			innerRightPadding = A_0;
			RequestRedraw();
		}
	}

	void IGutter.SetInnerRightPadding(int A_0)
	{	
		SetInnerRightPadding(A_0);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public RenderFlags GetOptions()
	{
		return options;
	}

	RenderFlags IGutter.GetOptions()
	{
		return GetOptions();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetOptions(RenderFlags A_0)
	{
		// Flags add or remove whole columns, so the width is recalculated before the redraw.
		if (options != A_0)
		{
			options		= A_0;
			RecalculateLayout();

			RequestRedraw();
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public ImageList GetImages()
	{
		// Falls back to the built-in list whenever no custom list has been set.
		if (images == null)
		{
			return defaultImages;
		}

		return images;
	}

	ImageList IGutter.GetImages()
	{	
		return GetImages();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetImages(ImageList A_0)
	{
		// Passing null returns to the built-in list.
		if (images != A_0)
		{
			images = A_0;
			RequestRedraw();
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetDefaultImageIndex()
	{
		return defaultImageIndex;
	}

	int IGutter.GetDefaultImageIndex()
	{	
		return GetDefaultImageIndex();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetDefaultImageIndex(int A_0)
	{
		if (defaultImageIndex != A_0)
		{
			defaultImageIndex = A_0;
			RequestRedraw();
		}
	}

	void IGutter.SetDefaultImageIndex(int A_0)
	{	
		SetDefaultImageIndex(A_0);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetMarkerImageIndex()
	{
		return markerImageIndex;
	}

	int IGutter.GetMarkerImageIndex()
	{	
		return GetMarkerImageIndex();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetMarkerImageIndex(int A_0)
	{
		if (markerImageIndex != A_0)
		{
			markerImageIndex = A_0;
			RequestRedraw();
		}
	}

	void IGutter.SetMarkerImageIndex(int A_0)
	{	
		SetMarkerImageIndex(A_0);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool IsHighlightCurrentLine()
	{
		return highlightCurrentLine;
	}

	bool IGutter.IsHighlightCurrentLine()
	{	
		return IsHighlightCurrentLine();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetHighlightCurrentLine(bool A_0)
	{
		// Only repaints; the gutter width does not depend on this flag.
		if (highlightCurrentLine != A_0)
		{
			highlightCurrentLine = A_0;
			if (view != null)
			{
				((__.EditorPanel)view).Invalidate();
			}
		}
	}

	void IGutter.SetHighlightCurrentLine(bool A_0)
	{	
		SetHighlightCurrentLine(A_0);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool GetDrawsBackground()
	{
		return drawsBackground;
	}

	bool IGutter.GetDrawsBackground()
	{	
		return GetDrawsBackground();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetDrawsBackground(bool A_0)
	{
		// Stored without any redraw.
		drawsBackground = A_0;
	}

	void IGutter.SetDrawsBackground(bool A_0)
	{	
		SetDrawsBackground(A_0);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public Color GetHighlightColor()
	{
		return highlightColor;
	}

	Color IGutter.GetHighlightColor()
	{	
		return GetHighlightColor();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetHighlightColor(Color A_0)
	{
		// Repaints only while the current line is highlighted.
		if (highlightColor != A_0)
		{
			highlightColor = A_0;
			if (highlightCurrentLine && view != null)
			{
				((__.EditorPanel)view).Invalidate();
			}
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public Color GetFoldLineColor()
	{
		return foldLineColor;
	}

	Color IGutter.GetFoldLineColor()
	{	
		return GetFoldLineColor();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetFoldLineColor(Color A_0)
	{
		// Both fold colors paint the RenderChanges column, so a redraw is requested only when
		// Flag5 is set.
		if (foldLineColor != A_0)
		{
			foldLineColor = A_0;
			UpdateView((options & RenderFlags.Flag5) != 0);
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public Color GetFoldBackgroundColor()
	{
		return foldBackgroundColor;
	}

	Color IGutter.GetFoldBackgroundColor()
	{	
		return GetFoldBackgroundColor();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetFoldBackgroundColor(Color A_0)
	{
		if (foldBackgroundColor != A_0)
		{
			foldBackgroundColor = A_0;
			UpdateView((options & RenderFlags.Flag5) != 0);
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetMarkerWidth()
	{
		return markerWidth;
	}

	int IGutter.GetMarkerWidth()
	{	
		return GetMarkerWidth();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetMarkerWidth(int A_0)
	{
		// Marker settings affect only the marker column, so they redraw only under Flag6; the same
		// holds for the marker color and format setters.
		if (markerWidth != A_0)
		{
			markerWidth = A_0;
			if ((options & RenderFlags.Flag6) != 0)
			{
				RequestRedraw();
			}
		}
	}

	void IGutter.SetMarkerWidth(int A_0)
	{	
		SetMarkerWidth(A_0);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public Color GetMarkerBorderColor()
	{
		return markerBorderColor;
	}

	Color IGutter.GetMarkerBorderColor()
	{	
		return GetMarkerBorderColor();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetMarkerBorderColor(Color A_0)
	{
		if (markerBorderColor != A_0)
		{
			markerBorderColor = A_0;
			if ((options & RenderFlags.Flag6) != 0)
			{
				RequestRedraw();
			}
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public Color GetMarkerFillColor()
	{
		return markerFillColor;
	}

	Color IGutter.GetMarkerFillColor()
	{	
		return GetMarkerFillColor();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetMarkerFillColor(Color A_0)
	{
		if (markerFillColor != A_0)
		{
			markerFillColor = A_0;
			if ((options & RenderFlags.Flag6) != 0)
			{
				RequestRedraw();
			}
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public string GetLineNumberFormat()
	{
		return lineNumberFormat;
	}

	string IGutter.GetLineNumberFormat()
	{	
		return GetLineNumberFormat();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetLineNumberFormat(string A_0)
	{
		// Compares string contents, as string equality does in C#.
		if (lineNumberFormat != A_0)
		{
			lineNumberFormat = A_0;
			if ((options & RenderFlags.Flag6) != 0)
			{
				RequestRedraw();
			}
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public object SaveState()
	{
		// Loads the current settings into a new StyleSettings bound to this gutter; RestoreState
		// accepts only such an object.
		StyleSettings state = new StyleSettings(this);
		state.Load();
		return state;
	}

	/// <summary>
	/// Throws an InvalidCastException for any object other than a StyleSettings.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public void RestoreState(object A_0)
	{
		((StyleSettings)A_0).Attach(this);
	}

	/// <summary>
	/// The Add and Remove methods are synchronized on the instance, so subscriptions from several
	/// threads do not lose handlers; raising the events is not synchronized.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName, System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void AddChanged(System.EventHandler A_0)
	{
		changed		+= A_0;
	}

	[System.Runtime.CompilerServices.SpecialName, System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void RemoveChanged(System.EventHandler A_0)
	{
		changed		-= A_0;
	}

	[System.Runtime.CompilerServices.SpecialName, System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void AddRefreshed(System.EventHandler A_0)
	{
		refreshed		+= A_0;
	}

	[System.Runtime.CompilerServices.SpecialName, System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void RemoveRefreshed(System.EventHandler A_0)
	{
		refreshed		-= A_0;
	}

	[System.Runtime.CompilerServices.SpecialName, System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void AddLineNumberFormatting(StateChangedHandler A_0)
	{
		lineNumberFormatting		+= A_0;
	}

	[System.Runtime.CompilerServices.SpecialName, System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public void RemoveLineNumberFormatting(StateChangedHandler A_0)
	{
		lineNumberFormatting		-= A_0;
	}
	// The setters the view, the print job and the settings dialog call through IGutter.
	void IGutter.CopyFrom(IGutter A_0)
	{
		CopyFrom(A_0);
	}

	void IGutter.SetOptions(RenderFlags A_0)
	{
		SetOptions(A_0);
	}

	void IGutter.SetBackColor(Color A_0)
	{
		SetBackColor(A_0);
	}

	void IGutter.SetBorderColor(Color A_0)
	{
		SetBorderColor(A_0);
	}

	void IGutter.SetNumberColor(Color A_0)
	{
		SetNumberColor(A_0);
	}

	void IGutter.SetHighlightColor(Color A_0)
	{
		SetHighlightColor(A_0);
	}

	void IGutter.SetMarkerFillColor(Color A_0)
	{
		SetMarkerFillColor(A_0);
	}

	void IGutter.SetMarkerBorderColor(Color A_0)
	{
		SetMarkerBorderColor(A_0);
	}
}
