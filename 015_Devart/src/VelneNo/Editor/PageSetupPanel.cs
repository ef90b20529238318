/*
 * Lays out and paints one page of a paged editor view and keeps that page's paper, orientation,
 * margin and gap settings. Margins are held twice: once in hundredths of an inch in a Margins
 * object, and once as pixel values scaled by the device resolution. Every setter converts one form
 * into the other. Each rectangle getter starts from the paper size and orientation, snaps the
 * height to whole text lines, and shifts the result by the view's scroll position. SetPrinter uses
 * those rectangles to paint the frame, the shadow, the outside fill, the corner marks and the two
 * margin handles, then paints the page content. Setters that change the layout call back into the
 * shared IPageSettings so that it can recompute its pages.
 */
namespace VelneNo.Editor
{
    using VelneNo.Common;
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Printing;

    internal class PageSetupPanel : IPrintLayout
    {
        /// <summary>
        /// Shared page settings and the editor-view source. When it is null, most getters fall back
        /// to raw paper bounds or zero, and the change predicates return true.
        /// </summary>
        private IPageSettings settings;
        /// <summary>
        /// Margins in hundredths of an inch. This object belongs to the panel: set_Margins copies
        /// values into it and never replaces it.
        /// </summary>
        private Margins margins;
        /// <summary>
        /// Paper size in portrait terms. set_IsLandscape swaps width and height when landscape is
        /// set.
        /// </summary>
        private Size paperSize;
        private PaperKind paperKind;
        private bool landscape;
        private MarginHandle topHandle;
        private MarginHandle bottomHandle;
        /// <summary>
        /// Passed to the bottom handle's DrawBox as its last argument; the top handle always gets
        /// false.
        /// </summary>
        private bool bottomHandleVisible = true;
        /// <summary>
        /// When false, get_Copies reports the paper size as differing from settings. Turning it
        /// back on pulls every value from settings again.
        /// </summary>
        private bool followSettings = true;
        /// <summary>
        /// Top-left corner that page bounds start from, before scrolling is applied.
        /// </summary>
        private Point origin;
        /// <summary>
        /// Zero-based position of this page within settings.GetPageCount(). It decides first-page,
        /// last-page and neighbour lookups.
        /// </summary>
        private int pageIndex;
        private int pageScale;
        private int pageOffset;
        /// <summary>
        /// The four pixel margins below mirror margins, scaled by resolution. They are kept in step
        /// by UpdateMarginPixels and the individual margin setters.
        /// </summary>
        private int leftMargin;
        private int rightMargin;
        private int topMargin;
        private int bottomMargin;
        /// <summary>
        /// Device resolution, used as pixels per inch in the hundredths-of-an-inch conversions.
        /// </summary>
        private Size resolution;
        /// <summary>
        /// Horizontal gap; a value other than this default makes get_FirstPage return true.
        /// </summary>
        private int horizontalGap = EditorDefaults.DefaultCapacity;
        /// <summary>
        /// Vertical gap used for gutter bands and gapped bounds; a value other than this default
        /// makes get_IsColor return true.
        /// </summary>
        private int verticalGap = EditorDefaults.DefaultLineSpacing;

        public PageSetupPanel(IPageSettings pageSettings)
        {
            // Settings must be stored first, because get_Content returns this field and supplies
            // the resolution a few lines below.
            this.settings = pageSettings;
            this.topHandle = new MarginHandle(this);
            this.bottomHandle = new MarginHandle(this);
            this.origin = new Point(0, 0);
            this.paperSize = pageSettings.GetPaperSize();
            // Builds a new Margins from the four values, so the setters write to an object this
            // panel owns.
            this.margins = new Margins(pageSettings.GetMargins().Left, pageSettings.GetMargins().Right, pageSettings.GetMargins().Top, pageSettings.GetMargins().Bottom);
            this.paperKind = pageSettings.GetPaperKind();
            this.landscape = pageSettings.GetLandscape();
            // Resolution has to be read before UpdateMarginPixels, since the pixel conversion
            // divides by it.
            this.resolution = this.get_Content().GetResolution();
            this.UpdateMarginPixels();
        }

        /// <summary>
        /// Converts hundredths of an inch into pixels with integer division. For example, a 100
        /// margin at 96 pixels per inch gives 96 pixels, and a 25 margin gives 24.
        /// </summary>
        private void UpdateMarginPixels()
        {
            this.leftMargin = (this.margins.Left * this.resolution.Width) / 100;
            this.rightMargin = (this.margins.Right * this.resolution.Width) / 100;
            this.topMargin = (this.margins.Top * this.resolution.Height) / 100;
            this.bottomMargin = (this.margins.Bottom * this.resolution.Height) / 100;
        }

        /// <summary>
        /// Paints a one-pixel frame with shadow-coloured corner pixels. It then grows bounds
        /// through ref to cover what was drawn, so the caller's later fills do not paint over the
        /// frame.
        /// </summary>
        private void DrawPageFrame(IGraphicsContext graphics, ref Rectangle bounds, Color frameColor, Color shadowColor, bool drawShadow)
        {
            Color color = graphics.BackColor;
            Color color2 = graphics.BorderColor;
            graphics.BackColor = frameColor;
            graphics.BorderColor = frameColor;
            try
            {
                // The frame is drawn one pixel short in both directions; the right edge is added
                // by hand so its top pixel can take the shadow colour.
                graphics.FrameRect(new Rectangle(bounds.Location, new Size(bounds.Width - 1, bounds.Height - 1)));
                graphics.DrawLine(bounds.Right, bounds.Top + 1, bounds.Right, bounds.Bottom);
                graphics.BorderColor = shadowColor;
                graphics.DrawLine(bounds.Right, bounds.Top, bounds.Right, bounds.Top + 1);
                // The bottom edge is drawn only with a shadow or on the last page. On other pages
                // the next page continues directly below.
                if (drawShadow || this.IsLastPage())
                {
                    graphics.BorderColor = frameColor;
                    graphics.DrawLine(bounds.Left + 1, bounds.Bottom, bounds.Right - 1, bounds.Bottom);
                    graphics.BorderColor = shadowColor;
                    graphics.DrawLine(bounds.Left, bounds.Bottom, bounds.Left + 1, bounds.Bottom);
                }
                if (drawShadow)
                {
                    graphics.BorderColor = frameColor;
                    graphics.DrawLine(bounds.Right + 1, bounds.Top + 1, bounds.Right + 1, bounds.Bottom + 1);
                    graphics.DrawLine(bounds.Left + 1, bounds.Bottom + 1, bounds.Right + 1, bounds.Bottom + 1);
                    graphics.BorderColor = shadowColor;
                    graphics.DrawLine(bounds.Right + 1, bounds.Top, bounds.Right + 1, bounds.Top + 1);
                    graphics.DrawLine(bounds.Left, bounds.Bottom + 1, bounds.Left, bounds.Bottom + 2);
                }
                // Width always grows by one for the right edge, and height grows by one only when
                // the bottom edge was drawn. With a shadow, both grow by one more pixel.
                bounds.Width++;
                if (drawShadow || this.IsLastPage())
                {
                    bounds.Height++;
                }
                if (drawShadow)
                {
                    bounds.Width++;
                    bounds.Height++;
                }
            }
            finally
            {
                graphics.BorderColor = color2;
                graphics.BackColor = color;
            }
        }

        /// <summary>
        /// Fills only the part of area that lies inside bounds. Negative-width strips, such as when
        /// the page starts left of bounds, intersect to empty and are skipped.
        /// </summary>
        private void FillIntersection(IGraphicsContext graphics, Rectangle bounds, Rectangle area)
        {
            Rectangle rectangle = Rectangle.Intersect(bounds, area);
            if (!rectangle.IsEmpty)
            {
                graphics.FillRect(rectangle);
            }
        }

        /// <summary>
        /// Moves bounds against the view's scroll position. In Right mode the two scroll values are
        /// used as pixels. Otherwise they count columns and lines: a column of 3 with CharWidth 8
        /// shifts the rectangle 24 pixels left.
        /// </summary>
        private void ApplyScroll(ref Rectangle bounds)
        {
            if (this.settings != null)
            {
                IEditorView curRender = this.settings.GetEditorView();
                if (this.settings.GetLayoutMode() == AlignMode.Right)
                {
                    bounds.Offset(-curRender.Scrolling().get_Column(), -curRender.Scrolling().get_SelectionStart());
                }
                else
                {
                    bounds.Offset((-curRender.Scrolling().get_Column() * curRender.Painter().CharWidth), (-curRender.Scrolling().get_SelectionStart() * curRender.Painter().LineHeight));
                }
            }
        }

        /// <summary>
        /// Paints the four strips of bounds that lie outside page: left, right, then above and
        /// below the page's own width. The page interior is left untouched.
        /// </summary>
        protected internal void DrawOutsideFrame(IGraphicsContext graphics, Rectangle bounds, Rectangle page, Color color, bool skip)
        {
            if (((!skip && !page.IsEmpty) && !bounds.IsEmpty) && !page.IsEmpty)
            {
                Color color2 = graphics.BackColor;
                graphics.BackColor = color;
                try
                {
                    this.FillIntersection(graphics, bounds, new Rectangle(bounds.Left, bounds.Top, page.Left - bounds.Left, bounds.Height));
                    this.FillIntersection(graphics, bounds, new Rectangle(page.Right, bounds.Top, bounds.Right - page.Right, bounds.Height));
                    this.FillIntersection(graphics, bounds, new Rectangle(page.Left, bounds.Top, page.Width, page.Top - bounds.Top));
                    this.FillIntersection(graphics, bounds, new Rectangle(page.Left, page.Bottom, page.Width, bounds.Bottom - page.Bottom));
                }
                finally
                {
                    graphics.BackColor = color2;
                }
            }
        }

        /// <summary>
        /// Draws short L-shaped marks outward from each corner of area, each DefaultGutterWidth
        /// long. They are clamped to bounds, using Right-1 and Bottom-1 because those edges are
        /// exclusive.
        /// </summary>
        protected void DrawCornerMarks(IGraphicsContext graphics, Rectangle bounds, Rectangle area, Color color)
        {
            if (!area.IsEmpty)
            {
                Color color2 = graphics.BorderColor;
                graphics.BorderColor = color;
                try
                {
                    int num = EditorDefaults.DefaultGutterWidth;
                    graphics.DrawLine(area.Left, area.Top, Math.Max(area.Left - num, bounds.Left), area.Top);
                    graphics.DrawLine(area.Left, area.Top, area.Left, Math.Max(area.Top - num, bounds.Top));
                    graphics.DrawLine(area.Right, area.Top, Math.Min((int) (area.Right + num), (int) (bounds.Right - 1)), area.Top);
                    graphics.DrawLine(area.Right, area.Top, area.Right, Math.Max(area.Top - num, bounds.Top));
                    graphics.DrawLine(area.Left, area.Bottom, Math.Max(area.Left - num, bounds.Left), area.Bottom);
                    graphics.DrawLine(area.Left, area.Bottom, area.Left, Math.Min((int) (area.Bottom + num), (int) (bounds.Bottom - 1)));
                    graphics.DrawLine(area.Right, area.Bottom, Math.Min((int) (area.Right + num), (int) (bounds.Right - 1)), area.Bottom);
                    graphics.DrawLine(area.Right, area.Bottom, area.Right, Math.Min((int) (area.Bottom + num), (int) (bounds.Bottom - 1)));
                }
                finally
                {
                    graphics.BorderColor = color2;
                }
            }
        }

        /// <summary>
        /// Paints this page. Nothing is painted in Left mode. HitTestRender is first called with
        /// ScrollMode.Off; only when that returns false does the decoration get drawn and
        /// HitTestRender run again with On. DrawPage then paints the content at pageScale in Right
        /// mode.
        /// </summary>
        public void SetPrinter(IGraphicsContext graphics)
        {
            if ((this.settings != null) && (this.settings.GetLayoutMode() != AlignMode.Left))
            {
                ChartModel vBarRender = (ChartModel) this.settings.GetEditorView();
                Rectangle rectangle = this.GetContentArea();
                TokenState stackXFromQuery = new TokenState();
                if (this.settings.GetLayoutMode() == AlignMode.Center)
                {
                    Rectangle rectangle2 = vBarRender.GetClientBounds();
                    // In Center mode, the content band spans the view's client width, starting
                    // just right of the gutter.
                    rectangle.X = rectangle2.Left + ((GutterControl) vBarRender.Gutter()).GetContentWidth();
                    rectangle.Width = rectangle2.Right - rectangle.Left;
                    // Pages other than the last get a dotted separator line along their bottom
                    // edge.
                    if (!this.IsLastPage())
                    {
                        stackXFromQuery.Reset();
                        stackXFromQuery.LineNumber = this.GetPageIndex();
                        if (!vBarRender.HitTestRender(graphics, rectangle, ScrollMode.Off, StyleFlags.Flag23, stackXFromQuery))
                        {
                            graphics.DrawDashedLine(rectangle.Left, rectangle.Bottom - 1, rectangle.Right - 1, rectangle.Bottom - 1, this.settings.GetBorderColor(), 1, DashStyle.Dot);
                            vBarRender.HitTestRender(graphics, rectangle, ScrollMode.On, StyleFlags.Flag23, stackXFromQuery);
                        }
                    }
                }
                else
                {
                    Rectangle rectangle3 = this.GetPageArea();
                    stackXFromQuery.Reset();
                    stackXFromQuery.LineNumber = this.GetPageIndex();
                    if (!vBarRender.HitTestRender(graphics, rectangle3, ScrollMode.Off, StyleFlags.Flag23, stackXFromQuery))
                    {
                        bool flag = this.settings.GetShowMargins();
                        int num2 = vBarRender.Painter().LineHeight;
                        if (num2 != 0)
                        {
                            // Snaps the content height to whole lines. With 1000 pixels and a
                            // LineHeight of 16, this gives 62 lines, or 992 pixels.
                            rectangle.Height = (rectangle.Height / num2) * num2;
                        }
                        Rectangle rectangle4 = this.GetFullWidthArea();
                        // Inflates the page by one pixel so the frame sits just outside the page
                        // area. DrawPageFrame then widens it further over the drawn pixels.
                        rectangle3.Inflate(1, 1);
                        this.DrawPageFrame(graphics, ref rectangle3, this.settings.GetBorderColor(), this.settings.GetShadowColor(), flag);
                        if (!this.settings.IsTransparent(true))
                        {
                            // The shadow colour fills the full view width outside the framed page,
                            // unless settings report transparency.
                            this.DrawOutsideFrame(graphics, rectangle4, rectangle3, this.settings.GetShadowColor(), false);
                        }
                        // Re-reads the unframed page area, so the background fill and corner marks
                        // use the page's real edges rather than the inflated frame.
                        rectangle3 = this.GetPageArea();
                        this.DrawOutsideFrame(graphics, rectangle3, rectangle, vBarRender.BackColor, this.settings.IsTransparent(false));
                        this.DrawCornerMarks(graphics, rectangle3, rectangle, this.settings.GetShadowColor());
                        if ((this.settings == null) || this.settings.GetShowMargins())
                        {
                            int left = rectangle.Left;
                            Point point = this.topHandle.GetOffset();
                            // The top handle spans the content width, widened on each side by its
                            // X offset and clamped to the page. It sits above the content by its Y
                            // offset plus its height, but never above the page top.
                            int x = Math.Max((int) (left - point.X), rectangle3.Left);
                            int num5 = rectangle.Left + rectangle.Width;
                            point = this.topHandle.GetOffset();
                            int num6 = Math.Min((int) (num5 + point.X), rectangle3.Right);
                            Rectangle bounds = new Rectangle(x, Math.Max((int) (rectangle.Top - (this.topHandle.GetOffset().Y + this.topHandle.GetSize().Height)), (int) this.GetPageArea().Top), num6 - x, this.topHandle.GetSize().Height);
                            this.topHandle.DrawBox(graphics, bounds, this.GetPageIndex(), this.settings.GetPageCount(), false);
                            x = Math.Max((int) (rectangle.Left - this.bottomHandle.GetOffset().X), rectangle3.Left);
                            num6 = Math.Min((int) ((rectangle.Left + rectangle.Width) + this.bottomHandle.GetOffset().X), rectangle3.Right);
                            // The bottom handle sits below the content by its Y offset, but no
                            // lower than the page bottom minus its own height.
                            bounds = new Rectangle(x, Math.Min((int) (rectangle.Bottom + this.bottomHandle.GetOffset().Y), (int) (rectangle3.Bottom - this.bottomHandle.GetSize().Height)), num6 - x, this.bottomHandle.GetSize().Height);
                            this.bottomHandle.DrawBox(graphics, bounds, this.GetPageIndex(), this.settings.GetPageCount(), this.bottomHandleVisible);
                        }
                        vBarRender.HitTestRender(graphics, rectangle3, ScrollMode.On, StyleFlags.Flag23, stackXFromQuery);
                    }
                    // Content is drawn from a zero origin into the line-snapped content rectangle,
                    // placed at the content's location.
                    vBarRender.DrawPage(graphics, this.pageScale, new Rectangle(0, 0, rectangle.Width, rectangle.Height), rectangle.Location, 1f, 1f, true, false);
                }
            }
        }

        /// <summary>
        /// Asks settings to update this page without the immediate flag. The explicit
        /// IPrintLayout.Print forwards here.
        /// </summary>
        public void PrintPreview()
        {
            this.GetPageBounds(false);
        }

        void IPrintLayout.Print()
        {
            this.PrintPreview();
        }

        /// <summary>
        /// Hands this page to settings.UpdatePage. The setters pass true, while PrintPreview and
        /// the gap setters pass false.
        /// </summary>
        public void GetPageBounds(bool immediate)
        {
            if (this.settings != null)
            {
                this.settings.UpdatePage(this, immediate);
            }
        }

        /// <summary>
        /// Hands this page to settings.RefreshPage. The explicit IPrintLayout.PrintPreview, the
        /// handle-node setters and set_ShowHeaders all route here.
        /// </summary>
        public void get_PageCount()
        {
            if (this.settings != null)
            {
                this.settings.RefreshPage(this);
            }
        }

        void IPrintLayout.PrintPreview()
        {
            this.get_PageCount();
        }

        /// <summary>
        /// Returns settings.BeginUpdate(), or 0 with no settings. CopyFrom uses it to open a batch
        /// of changes.
        /// </summary>
        public int get_CurrentPage()
        {
            if (this.settings == null)
            {
                return 0;
            }
            return this.settings.BeginUpdate();
        }

        int IPrintLayout.get_PageCount()
        {
            return this.get_CurrentPage();
        }

        /// <summary>
        /// Returns settings.EndUpdate(), or 0 with no settings. CopyFrom calls it to close the
        /// batch begun by get_CurrentPage.
        /// </summary>
        public int GetTrailingIndex()
        {
            if (this.settings == null)
            {
                return 0;
            }
            return this.settings.EndUpdate();
        }

        int IPrintLayout.get_CurrentPage()
        {
            return this.GetTrailingIndex();
        }

        /// <summary>
        /// Copies paper, orientation, margins, gaps, handle nodes and bottom-handle visibility from
        /// another layout. The finally block makes sure EndUpdate runs even if one of the setters
        /// throws.
        /// </summary>
        public void CopyFrom(IPrintLayout source)
        {
            this.get_CurrentPage();
            try
            {
                this.set_PaperKind(source.get_PaperKind());
                this.set_PaperSize(source.get_PaperSize());
                // The source's explicit get_IsLandscape returns its orientation, which
                // set_ShowMargins stores in landscape here.
                this.set_ShowMargins(source.get_IsLandscape());
                this.set_Margins(source.get_Margins());
                this.SetHorizontalGap(source.get_Copies());
                this.SetVerticalGap(source.get_FirstPage());
                this.set_Preview(source.get_Preview());
                this.set_Content(source.get_Content());
                this.set_ShowHeaders(source.GetBottomHandleVisible());
            }
            finally
            {
                this.GetTrailingIndex();
            }
        }

        /// <summary>
        /// Computes page bounds at origin, with width and height swapped for landscape. Outside
        /// Right mode, the height is only snapped to whole lines. withGaps adds the surrounding
        /// gaps that belong to this page.
        /// </summary>
        public Rectangle set_IsLandscape(bool withGaps)
        {
            Rectangle fullSize;
            if (this.landscape)
            {
                fullSize = new Rectangle(this.origin.X, this.origin.Y, this.paperSize.Height, this.paperSize.Width);
            }
            else
            {
                fullSize = new Rectangle(this.origin.X, this.origin.Y, this.paperSize.Width, this.paperSize.Height);
            }
            if (this.settings != null)
            {
                IEditorView curRender = this.settings.GetEditorView();
                int num = curRender.Painter().LineHeight;
                if (this.settings.GetLayoutMode() == AlignMode.Right)
                {
                    if (!this.settings.GetShowMargins())
                    {
                        // Without margins, the margins are removed and the height snapped to
                        // lines. Eight pixels are then added back, matching the 4-pixel top and
                        // bottom inset used by GetContentArea.
                        fullSize.Height -= this.bottomMargin + this.topMargin;
                        if (num != 0)
                        {
                            fullSize.Height = (fullSize.Height / num) * num;
                        }
                        fullSize.Height += 8;
                        if (withGaps)
                        {
                            // With a LineHeight of 16, a 1100 height with margins of 96 and 96
                            // becomes 908, then 896, then 904. Only the first page also extends 4
                            // pixels upward.
                            int num2 = (this.pageIndex == 0) ? 4 : 0;
                            fullSize = new Rectangle(fullSize.Left - this.horizontalGap, fullSize.Top - num2, fullSize.Width + this.horizontalGap, ((fullSize.Height + num2) + 1));
                        }
                    }
                    else if (withGaps)
                    {
                        // With margins shown, the bounds grow left by horizontalGap and up by
                        // verticalGap, plus 3 extra pixels of height.
                        fullSize = new Rectangle(fullSize.Left - this.horizontalGap, fullSize.Top - this.verticalGap, fullSize.Width + this.horizontalGap, (fullSize.Height + this.verticalGap) + 3);
                    }
                }
                else if (num != 0)
                {
                    fullSize.Height = (fullSize.Height / num) * num;
                }
            }
            return fullSize;
        }

        Rectangle IPrintLayout.GetPageBounds(bool withGaps)
        {
            return this.set_IsLandscape(withGaps);
        }

        /// <summary>
        /// True when there are no settings or the orientation differs from settings. The four
        /// predicates that follow work the same way for margins, paper kind and paper size.
        /// </summary>
        public bool IsOrientationChanged()
        {
            return ((this.settings == null) || (this.landscape != this.settings.GetLandscape()));
        }

        public bool IsMarginChanged()
        {
            return (((((this.settings == null) || (this.margins.Left != this.settings.GetMargins().Left)) || ((this.margins.Right != this.settings.GetMargins().Right) || (this.margins.Top != this.settings.GetMargins().Top))) || (this.margins.Bottom != this.settings.GetMargins().Bottom)));
        }

        public bool get_IsLandscape()
        {
            return ((this.settings == null) || (this.paperKind != this.settings.GetPaperKind()));
        }

        /// <summary>
        /// Also true whenever followSettings is off, whatever the actual sizes are.
        /// </summary>
        public bool get_Copies()
        {
            return ((((this.settings == null) || !this.followSettings) || (this.paperSize.Width != this.settings.GetPaperSize().Width)) || (this.paperSize.Height != this.settings.GetPaperSize().Height));
        }

        /// <summary>
        /// Compares against the field's initial default. get_IsColor does the same for the vertical
        /// gap.
        /// </summary>
        public bool get_FirstPage()
        {
            return (this.horizontalGap != EditorDefaults.DefaultCapacity);
        }

        public bool get_IsColor()
        {
            return (this.verticalGap != EditorDefaults.DefaultLineSpacing);
        }

        protected internal int get_IsCollated()
        {
            return this.leftMargin;
        }

        /// <summary>
        /// Sets the left margin in pixels and converts back to hundredths of an inch, rounding
        /// down. At 96 pixels per inch, 50 pixels becomes 52, and 52 later converts back to 49
        /// pixels. The other three margin setters work the same way.
        /// </summary>
        protected internal void set_Copies(int value)
        {
            if (this.leftMargin != value)
            {
                this.leftMargin = value;
                this.margins.Left = (value * 100) / this.resolution.Width;
            }
        }

        protected internal int get_Header()
        {
            return this.rightMargin;
        }

        protected internal void set_FirstPage(int value)
        {
            if (this.rightMargin != value)
            {
                this.rightMargin = value;
                this.margins.Right = (value * 100) / this.resolution.Width;
            }
        }

        protected internal int get_Footer()
        {
            return this.topMargin;
        }

        protected internal void SetTopMargin(int value)
        {
            if (this.topMargin != value)
            {
                this.topMargin = value;
                this.margins.Top = (value * 100) / this.resolution.Height;
            }
        }

        protected internal int get_Preview()
        {
            return this.bottomMargin;
        }

        protected internal void SetBottomMargin(int value)
        {
            if (this.bottomMargin != value)
            {
                this.bottomMargin = value;
                this.margins.Bottom = (value * 100) / this.resolution.Height;
            }
        }

        protected internal IPageSettings get_Content()
        {
            return this.settings;
        }

        /// <summary>
        /// Replaces settings without updating any cached size, margin or resolution.
        /// </summary>
        protected internal void SetSettings(IPageSettings value)
        {
            this.settings = value;
        }

        /// <summary>
        /// Returns the width left for text. Outside Left mode this is the paper width minus the
        /// pixel margins; otherwise it is the content area width. In both cases the gutter's
        /// content width is subtracted when settings exist.
        /// </summary>
        protected internal int get_Origin()
        {
            Rectangle rectangle = this.GetContentArea();
            int width = rectangle.Width;
            if (this.settings != null)
            {
                if (this.settings.GetLayoutMode() != AlignMode.Left)
                {
                    width = this.paperSize.Width - (this.leftMargin + this.rightMargin);
                }
                width -= ((GutterControl) this.settings.GetEditorView().Gutter()).GetContentWidth();
            }
            return width;
        }

        public int get_PrintableArea()
        {
            return this.pageScale;
        }

        int IPrintLayout.get_Scale()
        {
            return this.get_PrintableArea();
        }

        /// <summary>
        /// Only stored here; SetPrinter passes it to DrawPage as the scale.
        /// </summary>
        public void SetPageScale(int value)
        {
            this.pageScale = value;
        }

        public int GetPageOffset()
        {
            return this.pageOffset;
        }

        public void SetPageOffset(int value)
        {
            this.pageOffset = value;
        }

        public int GetPageIndex()
        {
            return this.pageIndex;
        }

        public void SetPageIndex(int value)
        {
            this.pageIndex = value;
        }

        public Size GetPaperSize()
        {
            return this.paperSize;
        }

        Size IPrintLayout.get_PaperSize()
        {
            return this.GetPaperSize();
        }

        /// <summary>
        /// Only a real change triggers an immediate UpdatePage. The other layout setters follow the
        /// same pattern.
        /// </summary>
        public void set_PaperSize(Size value)
        {
            if (!this.paperSize.Equals(value))
            {
                this.paperSize = value;
                this.GetPageBounds(true);
            }
        }

        public Margins GetMargins()
        {
            return this.margins;
        }

        Margins IPrintLayout.get_Margins()
        {
            return this.GetMargins();
        }

        /// <summary>
        /// Margins' equality operators compare values, so identical margins trigger nothing. Values
        /// are copied field by field into the owned object, then the pixel mirror and the page are
        /// refreshed.
        /// </summary>
        public void set_Margins(Margins value)
        {
            if ((this.margins != value) && (value != null))
            {
                this.margins.Left = value.Left;
                this.margins.Top = value.Top;
                this.margins.Right = value.Right;
                this.margins.Bottom = value.Bottom;
                this.UpdateMarginPixels();
                this.GetPageBounds(true);
            }
        }

        public PaperKind GetPaperKind()
        {
            return this.paperKind;
        }

        PaperKind IPrintLayout.get_PaperKind()
        {
            return this.GetPaperKind();
        }

        public void set_PaperKind(PaperKind value)
        {
            if (this.paperKind != value)
            {
                this.paperKind = value;
                if (this.settings != null)
                {
                    // Settings rewrite paperSize by ref for the new kind, so the size and the kind
                    // stay consistent.
                    this.settings.UpdatePaperSize(this.GetPaperKind(), ref this.paperSize);
                }
                this.GetPageBounds(true);
            }
        }

        public bool GetLandscape()
        {
            return this.landscape;
        }

        bool IPrintLayout.get_IsLandscape()
        {
            return this.GetLandscape();
        }

        public void set_ShowMargins(bool value)
        {
            if (this.landscape != value)
            {
                this.landscape = value;
                this.GetPageBounds(true);
            }
        }

        void IPrintLayout.set_IsLandscape(bool value)
        {
            this.set_ShowMargins(value);
        }

        public int GetHorizontalGap()
        {
            return this.horizontalGap;
        }

        int IPrintLayout.get_Copies()
        {
            return this.GetHorizontalGap();
        }

        /// <summary>
        /// Gap changes call PrintPreview, so the update runs without the immediate flag, unlike the
        /// paper setters.
        /// </summary>
        public void SetHorizontalGap(int value)
        {
            if (this.GetHorizontalGap() != value)
            {
                this.horizontalGap = value;
                this.PrintPreview();
            }
        }

        void IPrintLayout.set_Copies(int value)
        {
            this.SetHorizontalGap(value);
        }

        public int GetVerticalGap()
        {
            return this.verticalGap;
        }

        int IPrintLayout.get_FirstPage()
        {
            return this.GetVerticalGap();
        }

        public void SetVerticalGap(int value)
        {
            if (this.verticalGap != value)
            {
                this.verticalGap = value;
                this.PrintPreview();
            }
        }

        void IPrintLayout.set_FirstPage(int value)
        {
            this.SetVerticalGap(value);
        }

        public bool IsFirstPage()
        {
            return (this.pageIndex == 0);
        }

        bool IPrintLayout.get_IsColor()
        {
            return this.IsFirstPage();
        }

        /// <summary>
        /// False when there are no settings. DrawPageFrame relies on this to decide whether the
        /// bottom edge is closed.
        /// </summary>
        public bool IsLastPage()
        {
            return ((this.settings != null) && (this.pageIndex == (this.settings.GetPageCount() - 1)));
        }

        bool IPrintLayout.get_IsCollated()
        {
            return this.IsLastPage();
        }

        /// <summary>
        /// Returns null on the first page or without settings; GetNextPage likewise returns null on
        /// the last page.
        /// </summary>
        public IPrintLayout GetPreviousPage()
        {
            if ((this.pageIndex <= 0) || (this.settings == null))
            {
                return null;
            }
            return this.settings.GetPage(this.pageIndex - 1);
        }

        IPrintLayout IPrintLayout.get_Header()
        {
            return this.GetPreviousPage();
        }

        public IPrintLayout GetNextPage()
        {
            if ((this.settings == null) || (this.pageIndex >= (this.settings.GetPageCount() - 1)))
            {
                return null;
            }
            return this.settings.GetPage(this.pageIndex + 1);
        }

        IPrintLayout IPrintLayout.get_Footer()
        {
            return this.GetNextPage();
        }

        public Point GetOrigin()
        {
            return this.origin;
        }

        Point IPrintLayout.get_Origin()
        {
            return this.GetOrigin();
        }

        public void SetOrigin(Point value)
        {
            this.origin = value;
        }

        /// <summary>
        /// Page bounds without gaps, moved by scrolling. This is the base for most other area
        /// getters.
        /// </summary>
        public Rectangle GetPageArea()
        {
            Rectangle bounds = this.set_IsLandscape(false);
            this.ApplyScroll(ref bounds);
            return bounds;
        }

        Rectangle IPrintLayout.get_PrintableArea()
        {
            return this.GetPageArea();
        }

        /// <summary>
        /// In Right mode, insets the page by the pixel margins. Without shown margins it uses a
        /// fixed 4-pixel top inset and 8 pixels of total height, the same 8 that set_IsLandscape
        /// added.
        /// </summary>
        public Rectangle GetContentArea()
        {
            Rectangle r = this.GetPageArea();
            if ((this.settings != null) && (this.settings.GetLayoutMode() == AlignMode.Right))
            {
                bool flag = this.settings.GetShowMargins();
                r = new Rectangle(r.X + this.leftMargin, r.Y + (flag ? this.topMargin : 4), r.Width - (this.leftMargin + this.rightMargin), r.Height - (flag ? (this.topMargin + this.bottomMargin) : 8));
            }
            return r;
        }

        Rectangle IPrintLayout.get_Bounds()
        {
            return this.GetContentArea();
        }

        /// <summary>
        /// Page bounds including gaps, moved by scrolling.
        /// </summary>
        public Rectangle GetClipArea()
        {
            Rectangle bounds = this.set_IsLandscape(true);
            this.ApplyScroll(ref bounds);
            return bounds;
        }

        /// <summary>
        /// Stretches the gapped bounds across the whole view display width, starting at x 0.
        /// SetPrinter fills the shadow area around the frame from this.
        /// </summary>
        public Rectangle GetFullWidthArea()
        {
            Rectangle rectangle = this.GetClipArea();
            if (this.settings != null)
            {
                rectangle.X = 0;
                rectangle.Width = ((ChartModel) this.settings.GetEditorView()).GetDisplayBounds(true).Width;
            }
            return rectangle;
        }

        /// <summary>
        /// In Right mode, returns the band just above the page: verticalGap tall with margins
        /// shown, or half of it otherwise, so 20 becomes 10. Other modes get an empty rectangle.
        /// Without settings, the page area itself is returned.
        /// </summary>
        public Rectangle GetTopGutterArea()
        {
            Rectangle rectangle = this.GetPageArea();
            if (this.settings != null)
            {
                if (this.settings.GetLayoutMode() == AlignMode.Right)
                {
                    bool flag = this.settings.GetShowMargins();
                    rectangle = new Rectangle(rectangle.Left, rectangle.Top - (flag ? this.verticalGap : (this.verticalGap / 2)), rectangle.Width, flag ? this.verticalGap : (this.verticalGap / 2));
                    return rectangle;
                }
                rectangle = new Rectangle(0, 0, 0, 0);
            }
            return rectangle;
        }

        /// <summary>
        /// Like GetTopGutterArea, but for the band that starts at the page's bottom edge.
        /// </summary>
        public Rectangle GetBottomGutterArea()
        {
            Rectangle rectangle = this.GetPageArea();
            if (this.settings != null)
            {
                if (this.settings.GetLayoutMode() == AlignMode.Right)
                {
                    bool flag = this.settings.GetShowMargins();
                    rectangle = new Rectangle(rectangle.Left, rectangle.Bottom, rectangle.Width, flag ? this.verticalGap : (this.verticalGap / 2));
                    return rectangle;
                }
                rectangle = new Rectangle(0, 0, 0, 0);
            }
            return rectangle;
        }

        public ILayoutNode GetTopHandle()
        {
            return this.topHandle;
        }

        ILayoutNode IPrintLayout.get_Preview()
        {
            return this.GetTopHandle();
        }

        /// <summary>
        /// Adds the node under the top handle rather than replacing it, then asks settings to
        /// refresh the page. set_Content does the same for the bottom handle.
        /// </summary>
        public void set_Preview(ILayoutNode value)
        {
            this.topHandle.AddChild(value);
            this.get_PageCount();
        }

        public ILayoutNode GetBottomHandle()
        {
            return this.bottomHandle;
        }

        ILayoutNode IPrintLayout.get_Content()
        {
            return this.GetBottomHandle();
        }

        public void set_Content(ILayoutNode value)
        {
            this.bottomHandle.AddChild(value);
            this.get_PageCount();
        }

        public bool GetBottomHandleVisible()
        {
            return this.bottomHandleVisible;
        }

        public void set_ShowHeaders(bool value)
        {
            if (this.bottomHandleVisible != value)
            {
                this.bottomHandleVisible = value;
                this.get_PageCount();
            }
        }

        void IPrintLayout.set_ShowMargins(bool value)
        {
            this.set_ShowHeaders(value);
        }

        public bool GetFollowSettings()
        {
            return this.followSettings;
        }

        /// <summary>
        /// Turning this on pulls all values back from settings. Paper kind is applied before paper
        /// size so that the explicit size from settings wins over the size derived from the kind.
        /// </summary>
        public void SetFollowSettings(bool value)
        {
            if (this.followSettings != value)
            {
                this.followSettings = value;
                if ((value && (this.settings != null)))
                {
                    this.set_Margins(this.settings.GetMargins());
                    this.set_PaperKind(this.settings.GetPaperKind());
                    this.set_PaperSize(this.settings.GetPaperSize());
                    this.set_ShowMargins(this.settings.GetLandscape());
                }
            }
        }

        void IPrintLayout.set_ShowHeaders(bool value)
        {
            this.SetFollowSettings(value);
        }

        /// <summary>
        /// Returns a PageSetupState snapshot built from this panel.
        /// </summary>
        public object SaveState()
        {
            return new PageSetupState(this);
        }

        /// <summary>
        /// The argument must be a PageSetupState, as from SaveState. Any other object fails the
        /// cast with an InvalidCastException.
        /// </summary>
        public void RestoreState(object state)
        {
            ((PageSetupState) state).Apply(this);
        }
    }
}
