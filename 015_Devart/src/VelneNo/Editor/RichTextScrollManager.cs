/*
 * Keeps a text view's vertical and horizontal scroll offsets and shows them in one of two ways:
 * through WinForms ScrollBar controls that are created on first use and parented to the host view,
 * or, when SelectionFlags.Flag4 is set, through the host window's own scroll bars via
 * WindowHelper. Offsets change through the clamping setters or through HandleVerticalScroll and
 * HandleHorizontalScroll, which turn bar actions into offset steps. Each accepted change pushes
 * the values back into the bars, calls the host's OnScroll with the previous offsets and raises an
 * event. ApplyLayout recomputes ranges and visibility and places split bars and extra item
 * controls along the bars. It is held off while the counter raised by get_IsWordWrap and lowered
 * by get_Undo is above zero, and a separate depth counter blocks scroll input while values are
 * being pushed into the bars.
 */
#pragma warning disable 1591

namespace VelneNo.Editor
{
    using VelneNo.Common;
    using System;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    /// <summary>
    /// Implements IScrollableText mostly through explicit members that forward to public ones under
    /// different names. For example, the interface's get_Line and set_Line read and write the
    /// fallback extent, and its get_SelectionStart reads the vertical offset.
    /// </summary>
    internal class RichTextScrollManager : IScrollableText
    {
        /// <summary>
        /// Current scroll positions, in lines and columns, or in pixels when the host pages are
        /// right-aligned, matching how the extents and step sizes are computed below.
        /// </summary>
        private int horizontalOffset;
        private int verticalOffset;
        /// <summary>
        /// Above zero only inside get_SelectionStart; HandleVerticalScroll and
        /// HandleHorizontalScroll ignore all input meanwhile.
        /// </summary>
        private int syncDepth;
        private System.Windows.Forms.RichTextBoxScrollBars scrollBars;
        /// <summary>
        /// Horizontal extent used when a horizontal bar is forced or the character width is zero;
        /// get_Alignment resets it to EditorDefaults.MaxColorValue.
        /// </summary>
        private int fallbackExtent;
        private ScrollBar horizontalScrollBar;
        private ScrollBar verticalScrollBar;
        /// <summary>
        /// Extra item controls: get_Column stacks horizontalItems beside the vertical bar and
        /// verticalItems beside the horizontal bar.
        /// </summary>
        private IRowList verticalItems;
        private IRowList horizontalItems;
        /// <summary>
        /// Created on first demand by the split bar getters, and only when the matching split is
        /// allowed, so they may stay null.
        /// </summary>
        private IIconSource horizontalSplitBar;
        private IIconSource verticalSplitBar;
        /// <summary>
        /// Nesting count of pending updates; ApplyLayout does nothing while it is positive.
        /// </summary>
        private int updateCount;
        /// <summary>
        /// True only after WindowHelper.InitializeFlatScrollBars succeeded in
        /// ToggleNativeScrolling; it is passed to every WindowHelper scroll call.
        /// </summary>
        private bool flatScrollBars;
        private SelectionFlags options;
        private IEditorView host;
        /// <summary>
        /// verticalScrolled and horizontalScrolled are raised with the host as sender after the
        /// matching offset changes; itemEvent is raised by OnItemEvent with the item as sender.
        /// </summary>
        private EventHandler verticalScrolled;
        private EventHandler horizontalScrolled;
        private EventHandler itemEvent;

        /// <summary>
        /// Starts with both bars allowed and the default fallback extent and option flags. No bar
        /// controls are made here, and both item collections receive this instance as owner.
        /// </summary>
        public RichTextScrollManager(IEditorView owner)
        {
            this.scrollBars = RichTextBoxScrollBars.Both;
            this.fallbackExtent = EditorDefaults.MaxColorValue;
            this.options = EditorDefaults.ScrollModeFlagsValue;
            this.host = owner;
            this.verticalItems = new StyleRuleCollection(this);
            this.horizontalItems = new StyleRuleCollection(this);
        }

        /// <summary>
        /// Empties both item collections when this object is finalized. Its view and the view's
        /// scroll bars are unreachable by then, and may be disposed and finalized already: the
        /// view is dropped first, so that clearing lays nothing out.
        /// </summary>
        ~RichTextScrollManager()
        {
            this.host = null;
            this.verticalItems.Clear();
            this.horizontalItems.Clear();
        }

        /// <summary>
        /// Vertical scroll extent: the pixel height of all pages when they are right-aligned,
        /// otherwise the number of display lines, and 0 without a host.
        /// </summary>
        private int GetVerticalExtent()
        {
            if (this.host != null)
            {
                if (this.host.Pages().Alignment() == AlignMode.Right)
                {
                    return this.host.Pages().TotalHeight();
                }
                else
                {
                    return this.host.DisplayLines().GetCount();
                }
            }
            return 0;
        }

        /// <summary>
        /// Horizontal scroll extent, chosen in this order: center alignment, right alignment (page
        /// width), a forced horizontal bar with a positive fallback extent, word wrap at the margin
        /// (margin width), word wrap without it (visible columns), then the width from k()
        /// converted to columns. Returns 0 without a host.
        /// </summary>
        private int GetHorizontalExtent()
        {
            if (this.host == null)
            {
                return 0;
            }
            AlignMode mode;
            if ((mode = this.host.Pages().Alignment()) == AlignMode.Center)
            {
                return this.host.LineHeightAt(this.host.Pages().PageWidth());
            }
            else if (mode == AlignMode.Right)
            {
                return this.host.Pages().PageWidth();
            }
            else
            {
                // A forced horizontal bar uses fallbackExtent before any wrap setting is checked;
                // a zero or negative fallback falls through to the checks below.
                if ((this.scrollBars == RichTextBoxScrollBars.ForcedBoth || this.scrollBars == RichTextBoxScrollBars.ForcedHorizontal) && this.fallbackExtent > 0)
                    return this.fallbackExtent;
                if (this.host.IsWordWrap())
                {
                    if (this.host.IsWrapAtMargin())
                    {
                        return this.host.Margin().Width;
                    }
                    else
                    {
                        // This equals the page size UpdateScrollBars uses, so with this kind of
                        // wrap the bar is hidden unless it is forced.
                        return this.host.VisibleColumns();
                    }
                }
                else
                {
                    // Rounds up to whole columns: a width of 95 with CharWidth 10 gives 9
                    // remainder 5, so 10 columns. A zero CharWidth would divide by zero, so the
                    // fallback extent is returned instead.
                    int width = this.host.DisplayLines().k();
                    if (this.host.Painter().CharWidth != 0)
                    {
                        int columns = width / this.host.Painter().CharWidth;
                        if (width % this.host.Painter().CharWidth != 0)
                        {
                            ++columns;
                        }
                        return columns;
                    }
                    return this.fallbackExtent;
                }
            }
        }

        /// <summary>
        /// Decodes scrollBars into which bars may appear and whether they stay shown when the
        /// content fits; None, or any value not listed, leaves all three false.
        /// </summary>
        private void GetScrollBarModes(out bool vertical, out bool horizontal, out bool forced)
        {
            vertical = false;
            horizontal = false;
            forced = false;
            switch (this.scrollBars)
            {
                case RichTextBoxScrollBars.Both:
                    {
                        vertical = true;
                        horizontal = true;
                        return;
                    }
                case RichTextBoxScrollBars.Horizontal:
                    {
                        horizontal = true;
                        return;
                    }
                case RichTextBoxScrollBars.Vertical:
                    {
                        vertical = true;
                        return;
                    }
                case RichTextBoxScrollBars.ForcedBoth:
                    {
                        horizontal = true;
                        vertical = true;
                        forced = true;
                        return;
                    }
                case RichTextBoxScrollBars.ForcedHorizontal:
                    {
                        horizontal = true;
                        forced = true;
                        return;
                    }
                case RichTextBoxScrollBars.ForcedVertical:
                    {
                        vertical = true;
                        forced = true;
                        return;
                    }
            }
        }

        /// <summary>
        /// Applies range and page size to one bar. A true flag selects the vertical bar, which is
        /// how UpdateScrollBars calls it, and a negative largeChange hides the bar.
        /// </summary>
        private void SetScrollRange(int maximum, int largeChange, bool horizontal)
        {
            // In native mode the range goes to the host window's bar as maximum minus one, floored
            // at 0, so 100 lines give 99.
            if ((this.options & SelectionFlags.Flag4) != 0)
            {
                WindowHelper.ShowScrollBar(this.host.Handle, this.flatScrollBars, Math.Max(maximum - 1, 0), largeChange, horizontal);
                return;
            }
            // Hiding reads the fields directly, so a bar that was never made is not created just
            // to hide it. Its Height (true) or Width (false) is set to 0.
            ScrollBar scrollBar = horizontal ? this.verticalScrollBar : this.horizontalScrollBar;
            if (largeChange < 0)
            {
                if (scrollBar != null)
                {
                    scrollBar.Visible = false;
                    if (horizontal)
                    {
                        scrollBar.Height = 0;
                    }
                    else
                    {
                        scrollBar.Width = 0;
                    }
                }
                return;
            }
            // Showing goes through the getters, which create the control on first use.
            scrollBar = horizontal ? this.get_VerticalScrollBar() : this.get_HorizontalScrollBar();
            scrollBar.Visible = true;
            scrollBar.Maximum = maximum;
            scrollBar.SmallChange = 1;
            scrollBar.LargeChange = largeChange;
            // Disabled when the page is larger than the range, which only a forced bar can reach:
            // 30 lines with 40 visible leave a forced bar shown but disabled.
            scrollBar.Enabled = (maximum >= largeChange);
        }

        /// <summary>
        /// Pushes an offset into one bar; true selects the vertical bar.
        /// </summary>
        private void SetScrollValue(bool vertical, int value)
        {
            if ((this.options & SelectionFlags.Flag4) != 0)
            {
                WindowHelper.EnableScrollBar(this.host.Handle, this.flatScrollBars, value, vertical);
                return;
            }
            ScrollBar scrollBar = vertical ? this.verticalScrollBar : this.horizontalScrollBar;
            if (scrollBar != null)
            {
                // ScrollBar.Value throws outside Minimum to Maximum, so the value is capped at
                // Maximum. A bar not yet created is skipped.
                scrollBar.Value = Math.Min(value, scrollBar.Maximum);
            }
        }

        /// <summary>
        /// A vertical split bar needs option Flag7 and the host's consent; get_Line does the same
        /// for the horizontal split with Flag6.
        /// </summary>
        protected bool get_ScrollBars()
        {
            return (this.options & SelectionFlags.Flag7) != 0 && this.host.AllowVerticalSplit();
        }

        protected bool get_Line()
        {
            return (this.options & SelectionFlags.Flag6) != 0 && this.host.AllowHorizontalSplit();
        }

        /// <summary>
        /// Lays out the bar controls in the host's client area. The area first loses the thickness
        /// of each visible bar. horizontalItems and the horizontal split bar are then fitted along
        /// the vertical bar, which takes whatever height remains. Then the area is restored, and
        /// verticalItems and the vertical split bar are fitted along the horizontal bar, which
        /// takes the remaining width.
        /// </summary>
        protected void get_Column()
        {
            Rectangle bounds = this.host.ClientRectangle;
            if (this.get_HasVerticalScrollBar())
            {
                bounds.Width -= this.get_VerticalScrollBar().Width;
            }
            if (this.get_HasHorizontalScrollBar())
            {
                bounds.Height -= this.get_HorizontalScrollBar().Height;
            }
            // Kept so that the second pass starts from the same area and the bars can be placed at
            // its right and bottom edges.
            Rectangle clientBounds = bounds;
            this.PositionItems(this.horizontalItems, true, ref bounds);
            if (this.get_HasVerticalScrollBar())
            {
                this.get_VerticalScrollBar().Bounds = new Rectangle(clientBounds.Right, bounds.Top, this.get_VerticalScrollBar().Width, bounds.Height);
            }
            bounds = clientBounds;
            this.PositionItems(this.verticalItems, false, ref bounds);
            if (this.get_HasHorizontalScrollBar())
            {
                this.get_HorizontalScrollBar().Bounds = new Rectangle(bounds.Left, clientBounds.Bottom, bounds.Width, this.get_HorizontalScrollBar().Height);
            }
        }

        /// <summary>
        /// Recomputes range, page size and visibility of both bars from the current extents. A bar
        /// that is not forced is hidden when its content fits: 50 lines with 50 visible give
        /// maximum 50 and page 50, so largeChange becomes -1. Does nothing until the host has a
        /// window handle.
        /// </summary>
        protected void UpdateScrollBars(bool resize)
        {
            bool showHorizontal;
            bool forced;
            bool showVertical;
            bool hadHorizontal;
            bool hadVertical;
            int maximum;
            int largeChange;
            if (this.host == null || !this.host.IsHandleCreated)
            {
                return;
            }
            maximum = 0;
            largeChange = 0;
            this.GetScrollBarModes(out showVertical, out showHorizontal, out forced);
            hadVertical = this.get_HasVerticalScrollBar();
            hadHorizontal = this.get_HasHorizontalScrollBar();
            if (showVertical)
            {
                maximum = this.GetVerticalExtent();
                // Right-aligned pages are measured in pixels, so the page is the view height;
                // otherwise it is the number of visible lines.
                largeChange = (this.host.Pages().Alignment() == AlignMode.Right) ? this.host.ViewBounds().Height : this.host.VisibleLines();
                if (!forced && maximum <= largeChange)
                {
                    largeChange = -1;
                }
                this.SetScrollRange(maximum, largeChange, true);
            }
            else
            {
                this.SetScrollRange(0, -1, true);
            }
            if (showHorizontal)
            {
                maximum = this.GetHorizontalExtent();
                largeChange = (this.host.Pages().Alignment() == AlignMode.Right) ? this.host.ViewBounds().Width : this.host.VisibleColumns();
                if (!forced && maximum <= largeChange)
                {
                    largeChange = -1;
                }
                this.SetScrollRange(maximum, largeChange, false);
            }
            else
            {
                this.SetScrollRange(0, -1, false);
            }
            // Controls are laid out only in WinForms mode, and only when asked to or when a bar
            // appeared or disappeared.
            if ((this.options & SelectionFlags.Flag4) == 0)
            {
                if (resize || (hadVertical != this.get_HasVerticalScrollBar() || hadHorizontal != this.get_HasHorizontalScrollBar()))
                {
                    this.get_Column();
                }
            }
        }

        /// <summary>
        /// Copies both offsets into the bars the current mode allows. syncDepth is raised for the
        /// duration, and the finally block lowers it even if a bar throws.
        /// </summary>
        protected void get_SelectionStart()
        {
            if (this.host == null || !this.host.IsHandleCreated)
            {
                return;
            }
            try
            {
                ++this.syncDepth;
                bool vertical;
                bool horizontal;
                bool forced;
                this.GetScrollBarModes(out vertical, out horizontal, out forced);
                if (vertical)
                {
                    this.SetScrollValue(true, this.verticalOffset);
                }
                if (horizontal)
                {
                    this.SetScrollValue(false, this.horizontalOffset);
                }
            }
            finally
            {
                --this.syncDepth;
            }
        }

        /// <summary>
        /// Handles a press on a split bar control: the host creates the matching splitter. If that
        /// splitter has a handle, the host and both bars are updated before a window message is
        /// sent to the splitter's handle. A sender that is neither split bar is ignored.
        /// </summary>
        protected void OnSplitBarMouseDown(object sender, MouseEventArgs e)
        {
            Splitter splitter = null;
            // Split bars are cast to HelpTooltip to reach their controls; CreateSplitBar makes
            // them as HelpTooltipLabel.
            if (this.verticalSplitBar != null && sender == ((HelpTooltip)this.verticalSplitBar).GetControl())
            {
                this.host.CreateVerticalSplitter();
                splitter = this.host.VerticalSplitter();
            }
            else if (this.horizontalSplitBar != null && sender == ((HelpTooltip)this.horizontalSplitBar).GetControl())
            {
                this.host.CreateHorizontalSplitter();
                splitter = this.host.HorizontalSplitter();
            }
            if (splitter != null && splitter.IsHandleCreated)
            {
                if (this.host.IsHandleCreated)
                {
                    this.host.Update();
                    if (this.verticalScrollBar != null)
                    {
                        this.verticalScrollBar.Update();
                    }
                    if (this.horizontalScrollBar != null)
                    {
                        this.horizontalScrollBar.Update();
                    }
                }
                WindowHelper.SendWindowMessage(splitter.Handle, 513, IntPtr.Zero, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Maps a control event back to its item: the sender is matched against each item's
        /// control, first in horizontalItems and then in verticalItems, and itemEvent is raised
        /// with the first match as sender. Nothing is raised when no handler is attached or no
        /// control matches.
        /// </summary>
        protected internal void OnItemEvent(object sender, EventArgs e)
        {
            if (this.itemEvent != null)
            {
                foreach (HelpTooltip field in this.horizontalItems)
                {
                    if (sender == field.GetControl())
                    {
                        this.itemEvent(field, e);
                        return;
                    }
                }
                foreach (HelpTooltip field in this.verticalItems)
                {
                    if (sender == field.GetControl())
                    {
                        this.itemEvent(field, e);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Builds an inactive split bar whose control is parented to the host, brought to the
        /// front, undocked and wired to OnSplitBarMouseDown. A vertical bar gets the VSplit cursor
        /// and EditorDefaults.MaxHistory as its width; a horizontal one gets HSplit and that value
        /// as its height.
        /// </summary>
        protected virtual IIconSource CreateSplitBar(bool isVertical)
        {
            HelpTooltipLabel label = new HelpTooltipLabel();
            label.set_IsActive(false);
            SplitterControl splitter = label.GetControl();
            if (isVertical)
            {
                splitter.Cursor = Cursors.VSplit;
                splitter.Width = EditorDefaults.MaxHistory;
            }
            else
            {
                splitter.Cursor = Cursors.HSplit;
                splitter.Height = EditorDefaults.MaxHistory;
            }
            splitter.Parent = (Control)this.host;
            splitter.BringToFront();
            splitter.Dock = DockStyle.None;
            splitter.MouseDown += new MouseEventHandler(this.OnSplitBarMouseDown);
            return label;
        }

        /// <summary>
        /// Fits one split bar along a scroll bar and shrinks clientRectangle by it. The argument
        /// names the scroll bar and is then negated, so false handles the vertical split bar beside
        /// the horizontal scroll bar, and true handles the horizontal split bar beside the vertical
        /// one.
        /// </summary>
        protected virtual void PositionSplitBar(bool isVertical, ref Rectangle clientRectangle)
        {
            ScrollBar scrollBar = isVertical ? this.verticalScrollBar : this.horizontalScrollBar;
            isVertical = !isVertical;
            IIconSource splitBar;
            // With no visible bar, or with the split not allowed, an existing split bar is
            // deactivated and the area is left as it is.
            if (scrollBar == null || !scrollBar.Visible || (isVertical && !this.get_ScrollBars() || !isVertical && !this.get_Line()))
            {
                splitBar = isVertical ? this.verticalSplitBar : this.horizontalSplitBar;
                if (splitBar != null)
                {
                    splitBar.set_IsActive(false);
                }
                return;
            }
            if (isVertical && this.get_ScrollBars())
            {
                splitBar = this.get_VerticalSplitBar();
                if (splitBar != null)
                {
                    SplitterControl splitter = ((HelpTooltip)splitBar).GetControl();
                    splitter.Height = scrollBar.Height;
                    // Placed at the left edge below the text area, so the area now starts after
                    // it: with a split bar 6 wide and an area at X 0 and width 300, the area
                    // becomes X 6 and width 294.
                    splitter.Location = new Point(0, clientRectangle.Bottom);
                    clientRectangle.X += splitter.Width;
                    clientRectangle.Width -= splitter.Width;
                    splitter.Visible = true;
                }
            }
            if (!isVertical && this.get_Line())
            {
                splitBar = this.get_HorizontalSplitBar();
                if (splitBar != null)
                {
                    SplitterControl splitter = ((HelpTooltip)splitBar).GetControl();
                    splitter.Width = scrollBar.Width;
                    // Placed at the top of the column right of the area, which then loses the
                    // split bar's height from its top.
                    splitter.Location = new Point(clientRectangle.Right, 0);
                    clientRectangle.Y += splitter.Height;
                    clientRectangle.Height -= splitter.Height;
                    splitter.Visible = true;
                }
            }
        }

        /// <summary>
        /// Places each item's control as a square as thick as the bar, stacked along it, and sets
        /// each item active only if it is shown. Items beside the vertical bar need Flag9 and stack
        /// upwards from the bottom of the area; items beside the horizontal bar need Flag8 and
        /// stack rightwards from its left edge. With no visible bar, every item is deactivated.
        /// </summary>
        protected virtual void PositionItems(IRowList collection, bool horizontal, ref Rectangle clientRectangle)
        {
            this.PositionSplitBar(horizontal, ref clientRectangle);
            ScrollBar scrollBar = horizontal ? this.verticalScrollBar : this.horizontalScrollBar;
            foreach (HelpTooltip item in collection)
            {
                SplitterControl control = item.GetControl();
                // The result is the same for every item, since neither the bar nor the flags
                // change inside the loop.
                bool visible = scrollBar != null && scrollBar.Visible && (horizontal && (this.options & SelectionFlags.Flag9) != 0 || !horizontal && (this.options & SelectionFlags.Flag8) != 0);
                if (visible)
                {
                    if (horizontal)
                    {
                        control.Width = scrollBar.Width;
                        control.Height = scrollBar.Width;
                        control.Location = new Point(clientRectangle.Right, clientRectangle.Bottom - control.Height);
                        clientRectangle.Height -= control.Height;
                    }
                    else
                    {
                        control.Height = scrollBar.Height;
                        control.Width = scrollBar.Height;
                        control.Location = new Point(clientRectangle.X, clientRectangle.Bottom);
                        clientRectangle.X += control.Width;
                        clientRectangle.Width -= control.Width;
                    }
                }
                item.set_IsActive(visible);
            }
        }

        /// <summary>
        /// Relayout without forcing control placement; HandleVerticalScroll uses it when scrolling
        /// ends in a word-wrapped view.
        /// </summary>
        protected internal void get_HorizontalBar()
        {
            this.ApplyLayout(false);
        }

        /// <summary>
        /// Full refresh in a fixed order. The offsets are passed back through their setters so that
        /// they are clamped to the current extents; then ranges and visibility are rebuilt, the
        /// clamped values are pushed into the bars and the host view refreshes. Skipped while
        /// updates are pending; resize forces the controls to be laid out again.
        /// </summary>
        protected internal void ApplyLayout(bool resize)
        {
            if (this.updateCount > 0)
            {
                return;
            }
            this.set_VerticalOffset(this.verticalOffset);
            this.set_HorizontalOffset(this.horizontalOffset);
            this.UpdateScrollBars(resize);
            this.get_SelectionStart();
            if (this.host != null)
            {
                ((ChartModel)this.host).RefreshView();
            }
        }

        /// <summary>
        /// Writes the offset directly, with no clamping, bar sync, OnScroll call or event;
        /// set_Column does the same for the horizontal offset.
        /// </summary>
        protected internal void set_Line(int value)
        {
            this.verticalOffset = value;
        }

        protected internal void set_Column(int value)
        {
            this.horizontalOffset = value;
        }

        /// <summary>
        /// Raises verticalScrolled with the host as sender; get_IsMultiline does the same for
        /// horizontalScrolled.
        /// </summary>
        protected void get_VerticalBar()
        {
            if (this.verticalScrolled != null)
            {
                this.verticalScrolled(this.host, EventArgs.Empty);
            }
        }

        protected void get_IsMultiline()
        {
            if (this.horizontalScrolled != null)
            {
                this.horizontalScrolled(this.host, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Entry point for scroll messages in native mode: the message value is turned into a
        /// ScrollEventType, and the position is read back from the host window's bar. A true flag
        /// goes to HandleVerticalScroll.
        /// </summary>
        protected internal void SetNativeScrollPosition(int realValue, bool horizontal)
        {
            if (horizontal)
            {
                this.HandleVerticalScroll(WindowHelper.ToScrollEventType(realValue), WindowHelper.GetScrollBarInfo(this.host.Handle, this.flatScrollBars, true));
                return;
            }
            this.HandleHorizontalScroll(WindowHelper.ToScrollEventType(realValue), WindowHelper.GetScrollBarInfo(this.host.Handle, this.flatScrollBars, false));
        }

        /// <summary>
        /// Scrolls vertically as if the thumb were dropped there, so, unlike set_VerticalOffset, it
        /// is ignored while syncDepth is above zero.
        /// </summary>
        protected internal void set_SelectionStart(int value)
        {
            this.HandleVerticalScroll(ScrollEventType.ThumbPosition, value);
        }

        protected void OnVerticalScroll(object sender, ScrollEventArgs e)
        {
            this.HandleVerticalScroll(e.Type, e.NewValue);
        }

        protected void OnHorizontalScroll(object sender, ScrollEventArgs e)
        {
            this.HandleHorizontalScroll(e.Type, e.NewValue);
        }

        /// <summary>
        /// Turns a scroll action into a new vertical offset through set_VerticalOffset, which
        /// clamps it. Small steps are one line, or LineHeight pixels with right-aligned pages;
        /// large steps are one page. Ignored without a host or while offsets are being pushed into
        /// the bars.
        /// </summary>
        protected internal void HandleVerticalScroll(ScrollEventType action, int value)
        {
            if (this.syncDepth > 0 || this.host == null)
            {
                return;
            }
            switch (action)
            {
                case ScrollEventType.SmallDecrement:
                    {
                        this.set_VerticalOffset(this.get_VerticalOffset() - ((this.host.Pages().Alignment() == AlignMode.Right) ? this.host.Painter().LineHeight : 1));
                        return;
                    }
                case ScrollEventType.SmallIncrement:
                    {
                        this.set_VerticalOffset(this.get_VerticalOffset() + ((this.host.Pages().Alignment() == AlignMode.Right) ? this.host.Painter().LineHeight : 1));
                        return;
                    }
                case ScrollEventType.LargeDecrement:
                    {
                        this.set_VerticalOffset(this.get_VerticalOffset() - ((this.host.Pages().Alignment() == AlignMode.Right) ? this.host.ViewBounds().Height : this.host.VisibleLines()));
                        return;
                    }
                case ScrollEventType.LargeIncrement:
                    {
                        this.set_VerticalOffset(this.get_VerticalOffset() + ((this.host.Pages().Alignment() == AlignMode.Right) ? this.host.ViewBounds().Height : this.host.VisibleLines()));
                        return;
                    }
                case ScrollEventType.ThumbPosition:
                    {
                        this.set_VerticalOffset(value);
                        return;
                    }
                // During a drag, Flag1 moves the offset live, and Flag2 asks the host to scroll to
                // the line. That line is the clamped offset when Flag1 also applied, otherwise the
                // bar's current Value.
                case ScrollEventType.ThumbTrack:
                    {
                        if ((this.options & SelectionFlags.Flag1) != 0)
                        {
                            this.set_VerticalOffset(value);
                        }
                        if ((this.options & SelectionFlags.Flag2) != 0)
                        {
                            if ((this.options & SelectionFlags.Flag1) != 0)
                            {
                                value = this.get_VerticalOffset();
                            }
                            else
                            {
                                value = this.get_VerticalScrollBar().Value;
                            }
                            this.host.ScrollToLine(value);
                        }
                        return;
                    }
                case ScrollEventType.First:
                    {
                        this.set_VerticalOffset(0);
                        return;
                    }
                case ScrollEventType.Last:
                    {
                        // The extent is passed as it is; set_VerticalOffset decides how far it is
                        // cut back.
                        this.set_VerticalOffset(this.GetVerticalExtent());
                        return;
                    }
                // After scrolling ends, a word-wrapped view is laid out again, and under Flag2 the
                // host's ResetScroll runs.
                case ScrollEventType.EndScroll:
                    {
                        if (this.host.IsWordWrap())
                        {
                            this.get_HorizontalBar();
                        }
                        if ((this.options & SelectionFlags.Flag2) != 0)
                        {
                            this.host.ResetScroll();
                        }
                        return;
                    }
            }
        }

        /// <summary>
        /// Horizontal counterpart of set_SelectionStart, also ignored while syncDepth is above
        /// zero.
        /// </summary>
        protected internal void ScrollHorizontalThumb(int value)
        {
            this.HandleHorizontalScroll(ScrollEventType.ThumbPosition, value);
        }

        /// <summary>
        /// Horizontal twin of HandleVerticalScroll: small steps are one column, or CharWidth pixels
        /// with right-aligned pages. There is no EndScroll handling, and thumb tracking only moves
        /// the offset under Flag1.
        /// </summary>
        protected internal void HandleHorizontalScroll(ScrollEventType action, int value)
        {
            if (this.syncDepth > 0 || this.host == null)
            {
                return;
            }
            switch (action)
            {
                case ScrollEventType.SmallDecrement:
                    {
                        this.set_HorizontalOffset(this.get_HorizontalOffset() - ((this.host.Pages().Alignment() == AlignMode.Right) ? this.host.Painter().CharWidth : 1));
                        return;
                    }
                case ScrollEventType.SmallIncrement:
                    {
                        this.set_HorizontalOffset(this.get_HorizontalOffset() + ((this.host.Pages().Alignment() == AlignMode.Right) ? this.host.Painter().CharWidth : 1));
                        return;
                    }
                case ScrollEventType.LargeDecrement:
                    {
                        this.set_HorizontalOffset(this.get_HorizontalOffset() - ((this.host.Pages().Alignment() == AlignMode.Right) ? this.host.ViewBounds().Width : this.host.VisibleColumns()));
                        return;
                    }
                case ScrollEventType.LargeIncrement:
                    {
                        this.set_HorizontalOffset(this.get_HorizontalOffset() + ((this.host.Pages().Alignment() == AlignMode.Right) ? this.host.ViewBounds().Width : this.host.VisibleColumns()));
                        return;
                    }
                case ScrollEventType.ThumbPosition:
                    {
                        this.set_HorizontalOffset(value);
                        return;
                    }
                case ScrollEventType.ThumbTrack:
                    {
                        if ((this.options & SelectionFlags.Flag1) != 0)
                        {
                            this.set_HorizontalOffset(value);
                        }
                        return;
                    }
                case ScrollEventType.First:
                    {
                        this.set_HorizontalOffset(0);
                        return;
                    }
                case ScrollEventType.Last:
                    {
                        this.set_HorizontalOffset(this.GetHorizontalExtent());
                        return;
                    }
            }
        }

        /// <summary>
        /// With create true, it only hides both native bars of the host window (range 0, page -1),
        /// and only once the host has a handle. With false, it disposes the WinForms bars and
        /// positions both item collections in an empty area; the bars are now null, so every item
        /// and any split bar is deactivated.
        /// </summary>
        protected internal void ResetScrollBars(bool create)
        {
            if (create)
            {
                if (this.host.IsHandleCreated)
                {
                    WindowHelper.ShowScrollBar(this.host.Handle, this.flatScrollBars, 0, -1, false);
                    WindowHelper.ShowScrollBar(this.host.Handle, this.flatScrollBars, 0, -1, true);
                }
                return;
            }
            if (this.verticalScrollBar != null)
            {
                this.verticalScrollBar.Dispose();
                this.verticalScrollBar = null;
            }
            if (this.horizontalScrollBar != null)
            {
                this.horizontalScrollBar.Dispose();
                this.horizontalScrollBar = null;
            }
            Rectangle bounds = Rectangle.Empty;
            this.PositionItems(this.horizontalItems, true, ref bounds);
            this.PositionItems(this.verticalItems, false, ref bounds);
        }

        /// <summary>
        /// Turns flat native scroll bars on or off. The field records whether initialisation
        /// succeeded, and uninitialising happens only if it did. Nothing happens before the host
        /// has a handle.
        /// </summary>
        protected internal void ToggleNativeScrolling(bool enable)
        {
            if (!this.host.IsHandleCreated)
            {
                return;
            }
            if (enable)
            {
                this.flatScrollBars = WindowHelper.InitializeFlatScrollBars(this.host.Handle);
                return;
            }
            else if (this.flatScrollBars)
            {
                WindowHelper.UninitializeFlatScrollBars(this.host.Handle);
                this.flatScrollBars = false;
                return;
            }
        }

        /// <summary>
        /// Begins a batched update by raising updateCount; it must be paired with get_Undo, as
        /// CopyFrom does with try/finally.
        /// </summary>
        public int get_IsWordWrap()
        {
            ++this.updateCount;
            return this.updateCount;
        }

        /// <summary>
        /// Ends a batched update; reaching zero runs one full ApplyLayout(true). Extra calls drive
        /// the count below zero, where layouts are no longer held off.
        /// </summary>
        public int get_Undo()
        {
            --this.updateCount;
            if (this.updateCount == 0)
            {
                this.get_Redo();
            }
            return this.updateCount;
        }

        public void get_Redo()
        {
            this.ApplyLayout(true);
        }

        /// <summary>
        /// Copies all settings from another instance inside one batched update, so the setters' own
        /// layouts are skipped and a single layout runs when the count returns to zero. On the
        /// source, get_Line is the fallback extent, get_SelectionStart the vertical offset, and
        /// get_Undo and get_Redo the vertical and horizontal items.
        /// </summary>
        public void CopyFrom(IScrollableText obj)
        {
            this.get_IsWordWrap();
            try
            {
                this.set_ScrollBars(obj.get_ScrollBars());
                this.set_FallbackExtent(obj.get_Line());
                this.set_HorizontalOffset(obj.get_Column());
                this.set_VerticalOffset(obj.get_SelectionStart());
                this.set_Alignment(obj.get_Alignment());
                this.verticalItems.CopyFrom(obj.get_Undo());
                this.horizontalItems.CopyFrom(obj.get_Redo());
            }
            finally
            {
                this.get_Undo();
            }
        }

        /// <summary>
        /// Resets the fallback extent to its default. The explicit ScrollToEnd calls it, just as
        /// ScrollToStart resets the bar mode and ScrollToCaret the option flags.
        /// </summary>
        public virtual void get_Alignment()
        {
            this.set_FallbackExtent(EditorDefaults.MaxColorValue);
        }

        void IScrollableText.ScrollToEnd()
        {
            this.get_Alignment();
        }

        public virtual void get_CanUndo()
        {
            this.set_ScrollBars(RichTextBoxScrollBars.Both);
        }

        void IScrollableText.ScrollToStart()
        {
            this.get_CanUndo();
        }

        public virtual void get_CanRedo()
        {
            this.set_Alignment(EditorDefaults.ScrollModeFlagsValue);
        }

        void IScrollableText.ScrollToCaret()
        {
            this.get_CanRedo();
        }

        /// <summary>
        /// True when the option flags differ from EditorDefaults.ScrollModeFlagsValue;
        /// HasFallbackExtent does the same for the fallback extent.
        /// </summary>
        public bool HasCustomOptions()
        {
            return !this.options.Equals(EditorDefaults.ScrollModeFlagsValue);
        }

        public bool HasFallbackExtent()
        {
            return !this.fallbackExtent.Equals(EditorDefaults.MaxColorValue);
        }

        [SpecialName]
        public IEditorView get_Host()
        {
            return this.host;
        }

        [SpecialName]
        public RichTextBoxScrollBars get_ScrollBars2()
        {
            return this.scrollBars;
        }

        RichTextBoxScrollBars IScrollableText.get_ScrollBars()
        {
            return this.get_ScrollBars2();
        }

        /// <summary>
        /// No-op when the value is unchanged; a new mode forces a full relayout, since bars may
        /// appear or disappear.
        /// </summary>
        [SpecialName]
        public void set_ScrollBars(RichTextBoxScrollBars value)
        {
            if (this.scrollBars != value)
            {
                this.scrollBars = value;
                this.ApplyLayout(true);
            }
        }

        [SpecialName]
        public int get_FallbackExtent()
        {
            return this.fallbackExtent;
        }

        int IScrollableText.get_Line()
        {
            return this.get_FallbackExtent();
        }

        /// <summary>
        /// No-op when the value is unchanged; only the horizontal extent reads this value, so the
        /// layout runs without forcing control placement.
        /// </summary>
        [SpecialName]
        public void set_FallbackExtent(int value)
        {
            if (this.fallbackExtent != value)
            {
                this.fallbackExtent = value;
                this.ApplyLayout(false);
            }
        }

        void IScrollableText.set_Line(int value)
        {
            this.set_FallbackExtent(value);
        }

        [SpecialName]
        public int get_VerticalOffset()
        {
            return this.verticalOffset;
        }

        int IScrollableText.get_SelectionStart()
        {
            return this.get_VerticalOffset();
        }

        /// <summary>
        /// Clamps, then applies, a vertical offset; negative values become 0. With right-aligned
        /// pages the limit is total height minus view height, so 1000 and 400 give 600, and no
        /// limit applies when the content is shorter than the view. Otherwise, unless bit 2 of
        /// ViewOptions is set, the limit is line count minus visible lines plus one, so 100 and 20
        /// give 81. Without a host nothing is stored.
        /// </summary>
        [SpecialName]
        public void set_VerticalOffset(int value)
        {
            value = Math.Max(value, 0);
            if (this.host != null)
            {
                if (this.host.Pages().Alignment() == AlignMode.Right)
                {
                    int extent = this.host.Pages().TotalHeight();
                    Rectangle viewBounds = this.host.ViewBounds();
                    int limit = extent - viewBounds.Height;
                    if (value >= limit && limit >= 0)
                    {
                        value = limit;
                    }
                }
                else if ((2 & (int)this.host.ViewOptions()) == 0)
                {
                    int lastLine = this.host.DisplayLines().GetCount() - this.host.VisibleLines() + 1;
                    if (value >= lastLine)
                    {
                        value = Math.Max(lastLine, 0);
                    }
                }
                // The field is set before the bars are synced, so OnScroll and the handlers see
                // the new offset; OnScroll also receives the old vertical and the current
                // horizontal value.
                if (this.verticalOffset != value)
                {
                    int oldVerticalValue = this.verticalOffset;
                    this.verticalOffset = value;
                    this.get_SelectionStart();
                    ((ChartModel)this.host).OnScroll(oldVerticalValue, this.horizontalOffset);
                    this.get_VerticalBar();
                }
            }
        }

        void IScrollableText.set_SelectionStart(int value)
        {
            this.set_VerticalOffset(value);
        }

        [SpecialName]
        public int get_HorizontalOffset()
        {
            return this.horizontalOffset;
        }

        int IScrollableText.get_Column()
        {
            return this.get_HorizontalOffset();
        }

        /// <summary>
        /// Horizontal twin of set_VerticalOffset. With right-aligned pages the limit is page width
        /// minus view width. Otherwise a limit applies only when bit 1 of ViewOptions is clear, the
        /// font is fixed pitch with a nonzero CharWidth and the display lines report HasScrollBars.
        /// That limit is k() / CharWidth minus visible columns, with no plus one: 800 / 8 - 60
        /// gives 40.
        /// </summary>
        [SpecialName]
        public void set_HorizontalOffset(int value)
        {
            value = Math.Max(value, 0);
            if (this.host != null)
            {
                if (this.host.Pages().Alignment() == AlignMode.Right)
                {
                    int extent = this.host.Pages().PageWidth();
                    Rectangle viewBounds = this.host.ViewBounds();
                    int limit = extent - viewBounds.Width;
                    if (value >= limit && limit >= 0)
                    {
                        value = limit;
                    }
                }
                else if ((1 & (int)this.host.ViewOptions()) == 0 && this.host.Painter().IsFixedPitch() && this.host.Painter().CharWidth != 0 && ((TextBuffer)this.host.DisplayLines()).HasScrollBars())
                {
                    int lastColumn = this.host.DisplayLines().k() / this.host.Painter().CharWidth - this.host.VisibleColumns();
                    if (value >= lastColumn)
                    {
                        value = Math.Max(lastColumn, 0);
                    }
                }
            }
            // The mirror of the vertical setter: with a host, the field is updated, the bars are
            // synced, and g receives the old horizontal offset before horizontalScrolled fires.
            if (this.host != null && this.horizontalOffset != value)
            {
                int oldHorizontalValue = this.horizontalOffset;
                this.horizontalOffset = value;
                this.get_SelectionStart();
                ((ChartModel)this.host).OnScroll(this.verticalOffset, oldHorizontalValue);
                this.get_IsMultiline();
            }
        }

        void IScrollableText.set_Column(int value)
        {
            this.set_HorizontalOffset(value);
        }

        [SpecialName]
        public SelectionFlags get_Options()
        {
            return this.options;
        }

        SelectionFlags IScrollableText.get_Alignment()
        {
            return this.get_Options();
        }

        /// <summary>
        /// Stores new option flags and applies what depends on them. Switching Flag4 on clears the
        /// split and item flags Flag6 to Flag9 and disposes the WinForms bars. Switching it off
        /// clears Flag5 and hides the native bars. The method ends with a full relayout.
        /// </summary>
        [SpecialName]
        public void set_Alignment(SelectionFlags value)
        {
            if (this.options != value)
            {
                bool nativeChanged = (((this.options ^ value) & SelectionFlags.Flag4) != 0);
                if (nativeChanged)
                {
                    if ((value & SelectionFlags.Flag4) != 0)
                    {
                        if ((value & SelectionFlags.Flag6) != 0)
                        {
                            value &= ~SelectionFlags.Flag6;
                        }
                        if ((value & SelectionFlags.Flag7) != 0)
                        {
                            value &= ~SelectionFlags.Flag7;
                        }
                        if ((value & SelectionFlags.Flag9) != 0)
                        {
                            value &= ~SelectionFlags.Flag9;
                        }
                        if ((value & SelectionFlags.Flag8) != 0)
                        {
                            value &= ~SelectionFlags.Flag8;
                        }
                        this.ResetScrollBars(false);
                    }
                    else
                    {
                        if ((value & SelectionFlags.Flag5) != 0)
                        {
                            value &= ~SelectionFlags.Flag5;
                        }
                        this.ResetScrollBars(true);
                    }
                }
                // Computed after those clears, so leaving native mode with Flag5 on also turns
                // flat scrolling off.
                bool flatChanged = (((this.options ^ value) & SelectionFlags.Flag5) != 0);
                this.options = value;
                if (nativeChanged)
                {
                    // ResetScrollBars runs again under the stored mode: in native mode it disposes
                    // the WinForms bars, otherwise it hides the native bars.
                    this.ResetScrollBars((this.options & SelectionFlags.Flag4) == 0);
                }
                if (flatChanged)
                {
                    this.ToggleNativeScrolling((this.options & SelectionFlags.Flag5) != 0);
                }
                this.ApplyLayout(true);
            }
        }

        /// <summary>
        /// Creates the vertical bar on first use: hidden, zero height, parented to the host and in
        /// front, with its Scroll routed to HandleVerticalScroll. UpdateScrollBars makes it visible
        /// and get_Column sizes it.
        /// </summary>
        [SpecialName]
        public ScrollBar get_VerticalScrollBar()
        {
            if (this.verticalScrollBar == null)
            {
                this.verticalScrollBar = new VScrollBar();
                this.verticalScrollBar.Visible = false;
                this.verticalScrollBar.Height = 0;
                this.verticalScrollBar.Cursor = Cursors.Default;
                this.verticalScrollBar.Parent = (Control)this.host;
                this.verticalScrollBar.Scroll += new ScrollEventHandler(this.OnVerticalScroll);
                this.verticalScrollBar.BringToFront();
            }
            return this.verticalScrollBar;
        }

        ScrollBar IScrollableText.get_VerticalBar()
        {
            return this.get_VerticalScrollBar();
        }

        /// <summary>
        /// Same as the vertical getter, but with zero width and Scroll routed to
        /// HandleHorizontalScroll.
        /// </summary>
        [SpecialName]
        public ScrollBar get_HorizontalScrollBar()
        {
            if (this.horizontalScrollBar == null)
            {
                this.horizontalScrollBar = new HScrollBar();
                this.horizontalScrollBar.Visible = false;
                this.horizontalScrollBar.Width = 0;
                this.horizontalScrollBar.Cursor = Cursors.Default;
                this.horizontalScrollBar.Parent = (Control)this.host;
                this.horizontalScrollBar.Scroll += new ScrollEventHandler(this.OnHorizontalScroll);
                this.horizontalScrollBar.BringToFront();
            }
            return this.horizontalScrollBar;
        }

        ScrollBar IScrollableText.get_HorizontalBar()
        {
            return this.get_HorizontalScrollBar();
        }

        /// <summary>
        /// Only the WinForms bar counts, and a bar never created counts as absent;
        /// get_IsHorizontalVisible also covers native mode.
        /// </summary>
        [SpecialName]
        public bool get_HasHorizontalScrollBar()
        {
            return this.horizontalScrollBar != null && this.horizontalScrollBar.Visible;
        }

        bool IScrollableText.get_IsMultiline()
        {
            return this.get_HasHorizontalScrollBar();
        }

        [SpecialName]
        public bool get_HasVerticalScrollBar()
        {
            return this.verticalScrollBar != null && this.verticalScrollBar.Visible;
        }

        bool IScrollableText.get_IsWordWrap()
        {
            return this.get_HasVerticalScrollBar();
        }

        /// <summary>
        /// In native mode, asks the host window for the vertical bar's flags and counts any value
        /// above zero as visible; it returns false without a handle. Otherwise it reports the
        /// WinForms bar's visibility.
        /// </summary>
        [SpecialName]
        public bool get_IsVerticalVisible()
        {
            if ((this.options & SelectionFlags.Flag4) != 0)
            {
                return this.host.IsHandleCreated && WindowHelper.GetScrollBarFlags(this.host.Handle, this.flatScrollBars, true) > 0;
            }
            return this.get_HasVerticalScrollBar();
        }

        bool IScrollableText.get_CanUndo()
        {
            return this.get_IsVerticalVisible();
        }

        [SpecialName]
        public bool get_IsHorizontalVisible()
        {
            if ((this.options & SelectionFlags.Flag4) != 0)
            {
                return this.host.IsHandleCreated && WindowHelper.GetScrollBarFlags(this.host.Handle, this.flatScrollBars, false) > 0;
            }
            return this.get_HasHorizontalScrollBar();
        }

        bool IScrollableText.get_CanRedo()
        {
            return this.get_IsHorizontalVisible();
        }

        [SpecialName]
        public IRowList get_VerticalItems()
        {
            return this.verticalItems;
        }

        IRowList IScrollableText.get_Undo()
        {
            return this.get_VerticalItems();
        }

        [SpecialName]
        public IRowList get_HorizontalItems()
        {
            return this.horizontalItems;
        }

        IRowList IScrollableText.get_Redo()
        {
            return this.get_HorizontalItems();
        }

        /// <summary>
        /// The cast holds because the constructor fills both collections with StyleRuleCollection
        /// and nothing else assigns them.
        /// </summary>
        [SpecialName]
        public StyleRuleCollection get_VerticalItemCollection()
        {
            return (StyleRuleCollection)this.verticalItems;
        }

        [SpecialName]
        public StyleRuleCollection get_HorizontalItemCollection()
        {
            return (StyleRuleCollection)this.horizontalItems;
        }

        /// <summary>
        /// Created only while a vertical split is allowed, so it may return null. Once created it
        /// is kept even if the split is later disallowed; PositionSplitBar then deactivates it.
        /// </summary>
        [SpecialName]
        public IIconSource get_VerticalSplitBar()
        {
            if (this.verticalSplitBar == null && this.get_ScrollBars())
            {
                this.verticalSplitBar = this.CreateSplitBar(true);
            }
            return this.verticalSplitBar;
        }

        [SpecialName]
        public IIconSource get_HorizontalSplitBar()
        {
            if (this.horizontalSplitBar == null && this.get_Line())
            {
                this.horizontalSplitBar = this.CreateSplitBar(false);
            }
            return this.horizontalSplitBar;
        }

        /// <summary>
        /// Returns an EditorViewProxy loaded from this instance. RestoreState casts its argument to
        /// that type, so any other object throws InvalidCastException.
        /// </summary>
        [SpecialName]
        public object SaveState()
        {
            EditorViewProxy saver = new EditorViewProxy(this);
            saver.Load();
            return saver;
        }

        [SpecialName]
        public void RestoreState(object saver)
        {
            ((EditorViewProxy)saver).Attach(this);
        }

        /// <summary>
        /// Adds a handler for vertical offset changes, despite the name; Synchronized locks on the
        /// instance for each add or remove. AddSelectionChanged feeds horizontalScrolled, and
        /// AddScrolled feeds itemEvent.
        /// </summary>
        [SpecialName]
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddTextChanged(EventHandler handler)
        {
            this.verticalScrolled += handler;
        }

        [SpecialName]
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveTextChanged(EventHandler handler)
        {
            this.verticalScrolled -= handler;
        }

        [SpecialName]
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddSelectionChanged(EventHandler handler)
        {
            this.horizontalScrolled += handler;
        }

        [SpecialName]
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveSelectionChanged(EventHandler handler)
        {
            this.horizontalScrolled -= handler;
        }

        [SpecialName]
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddScrolled(EventHandler handler)
        {
            this.itemEvent += handler;
        }

        [SpecialName]
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveScrolled(EventHandler handler)
        {
            this.itemEvent -= handler;
        }
    }
}
