/*
 * Handles typed characters, tooltips, the context menu, drag start, window styles and cursors for
 * a Windows Forms syntax editor control. OnKeyPress swallows one key press when ahz is set;
 * otherwise it inserts printable characters through InsertChar. Tooltip requests fill the shared
 * ajh settings, then StartTooltipTimer either calls OnTooltipTimer at once or arms a timer with
 * the delay in ajh.d. OnTooltipTimer places the tip from whichever of ajq, ajp, ajs, ajr, aju or
 * ajw is set. The context menu is built lazily and its items are re-enabled from editor state each
 * time it is shown.
 */
namespace VelneNo.Editor
{
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Syntax Edit
/// </summary>
internal partial class SyntaxEditControl
{
    /// <summary>
    /// A set ahz flag swallows exactly one key press and is cleared, so the next character is
    /// processed normally. After the base handler, a character is inserted only when nothing
    /// handled it, ahy is 0, this.a returns false for it, and its code is at least 32, which
    /// excludes backspace 8 and tab 9.
    /// </summary>
    protected override void OnKeyPress(KeyPressEventArgs e)
    {
        if (ahz)
        {
            ahz = false;
            e.Handled = true;
            return;
        }
        base.OnKeyPress(e);
        if (e.Handled)
        {
            return;
        }
        if (!this.a(e.KeyChar) && ahy == 0 && e.KeyChar >= ' ')
        {
            // agy is updated before InsertChar runs.
            agy = e.KeyChar;
            InsertChar(e.KeyChar);
            this.e(e.KeyChar);
            e.Handled = true;
        }
    }

    /// <summary>
    /// Stores the text and position in ajh and starts the timer; the delay written to ajh.d decides
    /// whether the tip appears at once or later. ajh.g is set true, so OnTooltipTimer uses this.b
    /// for the text when none of its source fields applies.
    /// </summary>
    protected void RequestTooltip(string aTipText, int aX, int aY, bool aShowClose)
    {
        ajh.c = VelneNo.Syntax.cb.e;
        ajh.d = VelneNo.Syntax.c6.a3;
        ajh.f = true;
        ajh.g = true;
        ajh.evu = this.a(aTipText, aShowClose);
        ajh.k = this.k(aX, aY);
        StartTooltipTimer();
    }

    /// <summary>
    /// The tooltip is given this.dn(), cast as shown, before it is asked to display the text.
    /// </summary>
    protected void ShowTooltipOn(VelneNo.Syntax.ci aToolTip, string aTipText, Point aToolTipLocation, VelneNo.Syntax.b4 aToolTipInfo)
    {
        ((VelneNo.Syntax.m)aToolTip).a((VelneNo.Syntax.f)this.dn());
        aToolTip.a(aTipText, aToolTipLocation, aToolTipInfo);
    }

    /// <summary>
    /// this.e() runs first in both paths. A delay of 0 in ajh.d bypasses the timer and calls
    /// OnTooltipTimer directly. Otherwise the timer from this.b7() is given that interval and
    /// enabled.
    /// </summary>
    protected void StartTooltipTimer()
    {
        this.e();
        if (ajh.d == 0)
        {
            OnTooltipTimer(this, EventArgs.Empty);
            return;
        }
        this.b7().Interval = ajh.d;
        this.b7().Enabled = true;
    }

    /// <summary>
    /// When ajh.evu holds text and ajh.c is cb.e, the sources ajq, ajp, ajs, ajr, aju and ajw are
    /// tried in that order, and the first one set decides the position. If ajh.c differs or no
    /// source is set, ajh.g picks between this.b and this.a for the text.
    /// </summary>
    protected void OnTooltipTimer(object sender, EventArgs e)
    {
        this.e();
        if (ajh.evu != null)
        {
            if (ajh.c == VelneNo.Syntax.cb.e)
            {
                if (ajq != null)
                {
                    // Each source branch converts its own point to screen coordinates, moves it
                    // down by ahf.t() plus fo.cu, and replaces X with the mouse X plus fo.ct. This
                    // puts the tip under the source point but beside the cursor.
                    Point pointScreen = PointToScreen(this.b(ajq.g(), false));
                    pointScreen.Y += ahf.t() + VelneNo.Editor.fo.cu;
                    Point mousePosition = Cursor.Position;
                    pointScreen.X = mousePosition.X + VelneNo.Editor.fo.ct;
                    this.a(ajh.evu, pointScreen, ajh.i, ajh.j, ajh.k, true, false, (VelneNo.Syntax.j)null);
                    return;
                }
                if (ajp != null)
                {
                    Point pointScreen = PointToScreen(this.b(((VelneNo.Common.a)ajp).a(), false));
                    pointScreen.Y += ahf.t() + VelneNo.Editor.fo.cu;
                    Point mousePosition = Cursor.Position;
                    pointScreen.X = mousePosition.X + VelneNo.Editor.fo.ct;
                    this.a(ajh.evu, pointScreen, ajh.i, ajh.j, ajh.k, true, false, this.ae());
                    return;
                }
                // ajs must be non-null and non-empty; ajt supplies the coordinates passed to
                // this.m.
                if (ajs != string.Empty && ajs != null)
                {
                    Point pointScreen = PointToScreen(this.m(ajt.X, ajt.Y));
                    pointScreen.Y += ahf.t() + VelneNo.Editor.fo.cu;
                    Point mousePosition = Cursor.Position;
                    pointScreen.X = mousePosition.X + VelneNo.Editor.fo.ct;
                    this.a(ajh.evu, pointScreen, ajh.i, ajh.j, ajh.k, true, false, (VelneNo.Syntax.j)null);
                    return;
                }
                if (ajr != null)
                {
                    Point pointScreen = PointToScreen(this.b(ajr.c(), false));
                    pointScreen.Y += ahf.t() + VelneNo.Editor.fo.cu;
                    Point mousePosition = Cursor.Position;
                    pointScreen.X = mousePosition.X + VelneNo.Editor.fo.ct;
                    this.a(ajh.evu, pointScreen, ajh.i, ajh.j, ajh.k, true, false, (VelneNo.Syntax.j)null);
                    return;
                }
                if (aju != null)
                {
                    Point pointScreen = PointToScreen(ajv);
                    pointScreen.Y += ahf.t() + VelneNo.Editor.fo.cu;
                    Point mousePosition = Cursor.Position;
                    pointScreen.X = mousePosition.X + VelneNo.Editor.fo.ct;
                    this.a(ajh.evu, pointScreen, ajh.i, ajh.j, ajh.k, true, false, (VelneNo.Syntax.j)null);
                    return;
                }
                if (ajw)
                {
                    // Unlike the other branches, this one derives the point from the mouse
                    // position and uses the mouse Y. It returns without showing anything when
                    // ahi.r() is true.
                    if (!ahi.r())
                    {
                        Point pointScreen = PointToClient(MousePosition);
                        pointScreen = PointToScreen(this.m(0, this.j(pointScreen.X, pointScreen.Y).Y));
                        Point mousePosition = MousePosition;
                        pointScreen.Y = mousePosition.Y + VelneNo.Editor.fo.cu;
                        pointScreen.X += VelneNo.Editor.fo.ct;
                        this.a(ajh.evu, pointScreen, ajh.i, ajh.j, ajh.k, true, false, (VelneNo.Syntax.j)null);
                    }
                    return;
                }
            }
            if (ajh.g)
            {
                this.b(ajh.evu);
                return;
            }
            this.a(ajh.evu);
            return;
        }
        // With no text, a non-zero ajh.b leads here. The tooltip from this.ae() is shown only when
        // the cw() check passes, and this.f(ajh) runs either way.
        if (ajh.b != 0)
        {
            if (((bj)this.dm()).cw())
            {
                VelneNo.Syntax.ci toolTip = this.ae() as VelneNo.Syntax.ci;
                ShowTooltipOn(toolTip, this.g(this.a6().Y), this.a6(), ajh);
            }
            this.f(ajh);
        }
    }

    /// <summary>
    /// Removes the header from the top and the gutter from the left when their cv flags are set in
    /// ahw.a0(), skipping both only when non-client area is requested and ahw.an() is ct.c. The
    /// widths and heights from ahr.y() and ahr.z() are then subtracted when reported. For example,
    /// a 400x300 area with a 20-pixel header and 30-pixel gutter becomes X 30, Y 20, 370x280.
    /// </summary>
    protected internal Rectangle GetContentBounds(bool aIncludeNonClient)
    {
        Rectangle clientRectangle = ClientRectangle;
        if (!aIncludeNonClient || ahw.an() != VelneNo.Editor.ct.c)
        {
            if ((ahw.a0() & VelneNo.Editor.cv.b) != 0)
            {
                int headerHeight = ahw.aw().Height;
                clientRectangle.Y += headerHeight;
                clientRectangle.Height -= headerHeight;
            }
            if ((ahw.a0() & VelneNo.Editor.cv.c) != 0)
            {
                int gutterWidth = ahw.ax().Width;
                clientRectangle.X += gutterWidth;
                clientRectangle.Width -= gutterWidth;
            }
        }
        if (ahr.ab())
        {
            clientRectangle.Width -= ahr.y().Width;
        }
        if (ahr.aa())
        {
            clientRectangle.Height -= ahr.z().Height;
        }
        return clientRectangle;
    }

    /// <summary>
    /// Records this.a6() in ajg. Unless ahj.bk() is true, it then runs a blocking DoDragDrop with
    /// all effects allowed on the data from ahj.bp(). Only a Move result calls ahj.ar(), while any
    /// result clears aje and sets ahj to cc.a.
    /// </summary>
    protected void BeginDrag()
    {
        ajg = this.a6();
        if (!ahj.bk())
        {
            DragDropEffects dde = DoDragDrop(ahj.bp(), DragDropEffects.All);
            if (dde == DragDropEffects.Move)
            {
                ahj.ar();
            }
            aje = false;
            ahj.a(VelneNo.Editor.cc.a);
        }
    }

    protected override CreateParams CreateParams
    {
        get
        {
            CreateParams createParams = base.CreateParams;
            // n.c adds 0x800000 to Style, and n.b or n.d add 512 to ExStyle; other values leave
            // the base parameters unchanged.
            switch (ahu)
            {
                case VelneNo.Common.n.c:
                    createParams.Style |= 0x800000;
                    break;
                case VelneNo.Common.n.b:
                case VelneNo.Common.n.d:
                    createParams.ExStyle |= 512;
                    break;
            }
            return createParams;
        }
    }

    /// <summary>
    /// Each menu handler checks the same availability call that UpdateMenuState uses before acting.
    /// The select-all and delete handlers run unconditionally.
    /// </summary>
    protected void OnUndoClick(object sender, EventArgs e)
    {
        if (this.dm().t())
        {
            this.dm().r();
        }
    }

    protected void OnRedoClick(object sender, EventArgs e)
    {
        if (this.dm().u())
        {
            this.dm().s();
        }
    }

    protected void OnCutClick(object sender, EventArgs e)
    {
        if (this.dq().am())
        {
            this.dq().ap();
        }
    }

    protected void OnCopyClick(object sender, EventArgs e)
    {
        if (this.dq().al())
        {
            this.dq().ao();
        }
    }

    protected void OnPasteClick(object sender, EventArgs e)
    {
        if (this.dq().an())
        {
            this.dq().aq();
        }
    }

    protected void OnSelectAllClick(object sender, EventArgs e)
    {
        this.dq().aw();
    }

    protected void OnDeleteClick(object sender, EventArgs e)
    {
        this.dq().q();
    }

    /// <summary>
    /// Keeps the items in fields akb to akh so UpdateMenuState can toggle them. The "-" entries add
    /// separators after the redo item and after the select-all item.
    /// </summary>
    protected virtual void CreateContextMenu()
    {
        aka = new ContextMenu();
        akb = new MenuItem(VelneNo.Common.u.fy, new System.EventHandler(this.OnUndoClick));
        akc = new MenuItem(VelneNo.Common.u.fz, new System.EventHandler(this.OnRedoClick));
        akd = new MenuItem(VelneNo.Common.u.f0, new System.EventHandler(this.OnCutClick));
        ake = new MenuItem(VelneNo.Common.u.f1, new System.EventHandler(this.OnCopyClick));
        akf = new MenuItem(VelneNo.Common.u.f2, new System.EventHandler(this.OnPasteClick));
        akg = new MenuItem(VelneNo.Common.u.f3, new System.EventHandler(this.OnSelectAllClick));
        akh = new MenuItem(VelneNo.Common.u.f4, new System.EventHandler(this.OnDeleteClick));
        aka.MenuItems.Add(akb);
        aka.MenuItems.Add(akc);
        aka.MenuItems.Add("-");
        aka.MenuItems.Add(akd);
        aka.MenuItems.Add(ake);
        aka.MenuItems.Add(akf);
        aka.MenuItems.Add(akg);
        aka.MenuItems.Add("-");
        aka.MenuItems.Add(akh);
    }

    /// <summary>
    /// The select-all item depends on non-empty Text, and the delete item's state is never changed
    /// here.
    /// </summary>
    protected virtual void UpdateMenuState()
    {
        akb.Enabled = this.dm().t();
        akc.Enabled = this.dm().u();
        akd.Enabled = this.dq().am();
        ake.Enabled = this.dq().al();
        akf.Enabled = this.dq().an();
        akg.Enabled = this.Text != string.Empty;
    }

    /// <summary>
    /// Does nothing while ajz is false. Otherwise it creates the menu on first use and refreshes
    /// item states before every show.
    /// </summary>
    protected virtual void ShowContextMenu(Point aPoint)
    {
        if (ajz)
        {
            if (aka == null)
            {
                CreateContextMenu();
            }
            UpdateMenuState();
            aka.Show(this, aPoint);
        }
    }

    /// <summary>
    /// Leaves the caret alone when ahj.b and ahj.c both return true for the mouse point. Otherwise
    /// ahj.at() and this.g() open a section that the finally block closes with this.f() and
    /// ahj.au(), even if positioning throws.
    /// </summary>
    public void MoveCaretToCursor()
    {
        Point mousePosition = PointToClient(Cursor.Position);
        if (ahj.b(mousePosition) && ahj.c(mousePosition))
        {
            return;
        }
        ahj.at();
        this.g();
        try
        {
            bool bDataTip = false;
            mousePosition = this.a(mousePosition.X, mousePosition.Y, ref bDataTip);
            aht.f(bDataTip);
            this.e(mousePosition);
        }
        finally
        {
            this.f();
            ahj.au();
        }
    }

    /// <summary>
    /// The explicit b0 members forward to the public methods, so both routes share one behaviour.
    /// </summary>
    void b0.o()
    {
        this.MoveCaretToCursor();
    }

    /// <summary>
    /// When this.dm().cv() is true, e(1) is called through the a9 cast first. The character then
    /// goes to ahj.k as a one-character string. When agj is set, a z built from it with Keys.None
    /// is passed to this.b afterwards.
    /// </summary>
    public void InsertChar(char aCh)
    {
        if (this.dm().cv())
        {
            ((a9)this.dm()).e(1);
        }
        ahj.k(aCh.ToString());
        if (agj)
        {
            this.b(new z(Keys.None, (cx)null, ahg.b().cd, aCh, -1, 0));
        }
    }

    void b0.a(char aCh)
    {
        this.InsertChar(aCh);
    }

    public override bool PreProcessMessage(ref System.Windows.Forms.Message msg)
    {
        // msg.Msg - message code (WM_SYSKEYDOWN)
        if (msg.Msg == 0x0104)
        {
            // The key code from WParam is combined with the current modifier keys. A true result
            // from this.b marks the message processed, so the base handling never sees it.
            Keys ks = (Keys)(msg.WParam.ToInt32() & (int)Keys.KeyCode);
            if (this.b(ModifierKeys | ks))
            {
                return true;
            }
        }
        return base.PreProcessMessage(ref msg);
    }

    /// <summary>
    /// The control counts as modeless exactly when ahd is null.
    /// </summary>
    public bool IsModeless()
    {
        return ahd == null;
    }

    /// <summary>
    /// Cursors are loaded from embedded resources on first request and cached in ajj, ajk and ajl,
    /// so later calls return the same instance.
    /// </summary>
    protected internal Cursor GetLeftArrowCursor()
    {
        if (ajj == null)
        {
            ajj = new Cursor(typeof(SyntaxEditControl), "Images.LeftArrow.cur");
        }
        return ajj;
    }

    protected internal Cursor GetShowWhiteSpaceCursor()
    {
        if (ajk == null)
        {
            ajk = new Cursor(typeof(SyntaxEditControl), "Images.ShowWhiteSpace.cur");
        }
        return ajk;
    }

    protected internal Cursor GetHideWhiteSpaceCursor()
    {
        if (ajl == null)
        {
            ajl = new Cursor(typeof(SyntaxEditControl), "Images.HideWhiteSpace.cur");
        }
        return ajl;
    }

    /// <summary>
    /// Text reads and writes through this.dn() rather than the base Control text.
    /// </summary>
    public override string Text
    {
        get
        {
            return this.dn().g();
        }
        set
        {
            ((VelneNo.Syntax.f)this.dn()).e(value);
        }
    }

    /// <summary>
    /// Drops are reported as allowed when the base flag is set or when ahj.bq() lacks the cd.c
    /// flag. The setter changes only the base flag, so setting false does not force the getter to
    /// false.
    /// </summary>
    public override bool AllowDrop
    {
        get
        {
            return base.AllowDrop || ((ahj.bq() & VelneNo.Editor.cd.c) == 0);
        }
        set
        {
            base.AllowDrop = value;
        }
    }

    public bool GetContextMenuEnabled()
    {
        return ajz;
    }

    bool b0.a3()
    {
        return this.GetContextMenuEnabled();
    }

    public void SetContextMenuEnabled(bool value)
    {
        ajz = value;
    }

    void b0.f(bool value)
    {
        this.SetContextMenuEnabled(value);
    }

    /// <summary>
    /// Creates the default menu on first request. A menu passed to SetContextMenu replaces it, and
    /// setting null makes the next call build a new default menu.
    /// </summary>
    public ContextMenu GetContextMenu()
    {
        if (aka == null)
        {
            CreateContextMenu();
        }
        return aka;
    }

    public void SetContextMenu(ContextMenu value)
    {
        aka = value;
    }

    /// <summary>
    /// The state is captured in an es object. RestoreState casts its argument back to es, so a
    /// value of any other type throws InvalidCastException.
    /// </summary>
    public virtual object CreateState()
    {
        return new es(this);
    }

    public virtual void RestoreState(object value)
    {
        ((es)value).a(this);
    }

    /// <summary>
    /// The VelneNo.Common.p members map one to one onto Control members. Through this interface
    /// Bounds is write-only, and Enabled, CanFocus, ClientRectangle and IsHandleCreated are
    /// read-only.
    /// </summary>
    void VelneNo.Common.p.Invalidate()
    {
        Invalidate();
    }

    void VelneNo.Common.p.Invalidate(Rectangle rect)
    {
        Invalidate(rect);
    }

    void VelneNo.Common.p.Update()
    {
        Update();
    }

    Point VelneNo.Common.p.PointToClient(Point point)
    {
        return PointToClient(point);
    }

    Point VelneNo.Common.p.PointToScreen(Point point)
    {
        return PointToScreen(point);
    }

    bool VelneNo.Common.p.Focus()
    {
        return Focus();
    }

    bool VelneNo.Common.p.CanFocus
    {
        get
        {
            return CanFocus;
        }
    }

    bool VelneNo.Common.p.Visible
    {
        get
        {
            return Visible;
        }
        set
        {
            Visible = value;
        }
    }

    Point VelneNo.Common.p.Location
    {
        get
        {
            return Location;
        }
        set
        {
            Location = value;
        }
    }

    int VelneNo.Common.p.Left
    {
        get
        {
            return Left;
        }
        set
        {
            Left = value;
        }
    }

    int VelneNo.Common.p.Top
    {
        get
        {
            return Top;
        }
        set
        {
            Top = value;
        }
    }

    int VelneNo.Common.p.Width
    {
        get
        {
            return Width;
        }
        set
        {
            Width = value;
        }
    }

    int VelneNo.Common.p.Height
    {
        get
        {
            return Height;
        }
        set
        {
            Height = value;
        }
    }

    Rectangle VelneNo.Common.p.Bounds
    {
        set
        {
            Bounds = value;
        }
    }

    Rectangle VelneNo.Common.p.ClientRectangle
    {
        get
        {
            return ClientRectangle;
        }
    }

    Control VelneNo.Common.p.Parent
    {
        get
        {
            return Parent;
        }
        set
        {
            Parent = value;
        }
    }

    bool VelneNo.Common.p.Enabled
    {
        get
        {
            return Enabled;
        }
    }

    bool VelneNo.Common.p.IsHandleCreated
    {
        get
        {
            return IsHandleCreated;
        }
    }

    /// <summary>
    /// Handlers added through the interface attach to the control's own Click event, so removal
    /// must pass the same handler instance.
    /// </summary>
    event EventHandler VelneNo.Common.p.Click
    {
        add
        {
            Click += value;
        }
        remove
        {
            Click -= value;
        }
    }
}

}
