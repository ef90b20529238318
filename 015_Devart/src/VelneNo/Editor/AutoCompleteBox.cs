/*
 * Implements a drop-down completion list for the text editor. The list's items come from an
 * `ISyntaxCollection` via `LoadItems`. `ShowAt` clears the filter, selects the row for
 * `Owner.Capacity()`, places an optional floating edit panel above the list and shows the popup.
 * While it is open, the key preview routes navigation keys to the list and commits on Tab, Space
 * or delimiter characters. `UpdateFromText` either filters or prefix-selects rows using the caret
 * line or the edit panel's caption. Each selection change restarts a one-shot timer whose tick
 * shows a hint popup beside the selected row. The timer, hint popup and edit panel are created
 * lazily and shared through their getters.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using VelneNo.Syntax;
using System.ComponentModel;
using VelneNo.Common;

namespace VelneNo.Editor
{

[ToolboxItem(false)]
[DesignTimeVisible(false)]
internal class AutoCompleteBox : ToolWindowBase, IItemGroup, IEditableItem, EditorPanel
{
  /// <summary>
  /// Maximum number of rows used by `SetListSize` for the height; read and written through `Count`.
  /// </summary>
  private int listSize;
  /// <summary>
  /// Sort preference; `LoadItems` applies it only when the source holds more than one item.
  /// </summary>
  private bool sorted;
  private Timer refreshTimer;
  private HintPopup hintPopup;
  /// <summary>
  /// Cleared by `ReleaseDropDown`, so the next `GetEditPanel` call builds a fresh panel with its
  /// handlers.
  /// </summary>
  private FloatingToolWindow editPanel;

  public AutoCompleteBox(ChartModel editor): base(editor)
  {
    listSize = EditorDefaults.DefaultPadding;
    sorted = true;
    
    Alignment = Alignment & ~DisplayFlags.Flag3;
    ((IEditableItem)this).Visible = true;

    SetListSize();
    GetListBox().ContentChanged += new EventHandler(OnListResized);
    GetListBox().TabStop = false;

    Font = new Font(EditorDefaults.DefaultFontName, EditorDefaults.DefaultFontSize);
  }
  
  ~AutoCompleteBox()
  {
    if (refreshTimer != null)
      refreshTimer.Dispose();
  }
  
  /// <summary>
  /// Case-insensitive prefix test of `text` against the item's text. For example, "pri" against
  /// "Print" truncates the item to "Pri" and matches; "pri" against "Pr" compares "Pr" with "pri"
  /// and fails. An index of -1 or past the end returns false.
  /// </summary>
  private bool IsListItemWithText(string text, int index)
  {
    if (index < 0 || index >= GetListBox().Items.Count)
      return false;
    string s = ((CompletionItem)GetListBox().Items[index]).Text;
    s = s.Substring(0, Math.Min(s.Length, text.Length));
    return String.Compare(text, s, true) == 0;
  }
  
  /// <summary>
  /// Keeps the current selection when it still matches, so typing does not jump to an earlier
  /// match. Otherwise it returns the first matching row in display order, or -1.
  /// </summary>
  private int GetCurrentListItemIndex(string text)
  {
    if (IsListItemWithText(text, GetListBox().SelectedIndex))
      return GetListBox().SelectedIndex;
    for (int i = 0; i < GetListBox().Items.Count; i++)
      if (IsListItemWithText(text, i))
        return i;
    return -1;
  }
  
  private void SetListSize()
  {
    // Height is min(listSize, item count) × `ItemHeight` + `ZoomStep`, but never below
    // `DefaultMinHeight`; the width is left unchanged. For example, a limit of 8 with 20 items of
    // height 16 gives 128 + `ZoomStep`.
    if (((IEditableItem)this).Enabled)
      ClientSize = new Size(ClientRectangle.Width, Math.Max(Math.Min(listSize, GetListBox().Items.Count)*GetListBox().ItemHeight + EditorDefaults.ZoomStep, EditorDefaults.DefaultMinHeight));
  }
  
  /// <summary>
  /// `Selected` is reset only while the box is visible; the edit panel reference is dropped in
  /// every case.
  /// </summary>
  protected internal override void ReleaseDropDown()
  {
    if (Visible)
      Selected = false;
    editPanel = null;
  }

  /// <summary>
  /// Counts the edit panel, its panel, input box and label as children, so focus moving between
  /// them stays inside the drop-down.
  /// </summary>
  protected internal override bool IsMyChild(Control control)
  {
    return base.IsMyChild(control) || editPanel != null && (control == editPanel || control == editPanel.GetPanel() || control == editPanel.GetPanel().InputBox || control == editPanel.GetPanel().UnderlinedLabel);
  }

  /// <summary>
  /// Every message that arrives while the edit panel is visible is discarded. Other messages go to
  /// `base.ProcessMessage`.
  /// </summary>
  protected override void WndProc(ref Message msg)
  {
    if (editPanel != null && editPanel.Visible)// If the attached combo box is shown - quit asap
      return;
    base.ProcessMessage(ref msg);
  }

  protected override bool ProcessKeyPreview(ref Message m)
  {
    IntPtr wParam;
    Keys key;
    // 256 and 260 are the Win32 `WM_KEYDOWN` and `WM_SYSKEYDOWN` messages; the low 16 bits of
    // `wParam` hold the virtual key code.
    if (m.Msg == 256 || m.Msg == 260)
    {
      wParam = m.WParam;
      key = (Keys) (wParam.ToInt32() & 0xFFFF);
      // Tab (when `Flag10` is set) or Space (when `Flag11` is set) commits the selection if no
      // modifier or only Shift is held, and returning true consumes the key.
      if (key == Keys.Tab && (Alignment & DisplayFlags.Flag10) != 0 ||
          key == Keys.Space && (Alignment & DisplayFlags.Flag11) != 0)
      {
        if (ModifierKeys == Keys.None || ModifierKeys == Keys.Shift)
        {
          Selected = true;
          return true;
        }
      }
      // Returning false leaves navigation keys unhandled here, so they reach the list itself.
      if (Array.IndexOf(GetListBox().NavigationKeys, key) >= 0)
        return false;
    }
    
    if (ProcessHotKeysForControls(ref m))
      return true;    
    
    ChartModel te = Editor;
    // 258 is `WM_CHAR`. With `Flag9` set, a printable character that the text scanner treats as a
    // delimiter commits the selection. The character still continues on to
    // `base.ProcessKeyPreview`.
    if (m.Msg == 258 && te != null)
    {
      if (ModifierKeys == Keys.None || ModifierKeys == Keys.Shift)
      {
        wParam = m.WParam;
        char ch = (Char) wParam.ToInt32();
        if ((Alignment & DisplayFlags.Flag9) != 0 && ch >= ' ' && ((ITextScanner)te.Lines()).IsDelimiter(ch))
          Selected = true;
        // Если включен режим поиска по мере ввода, и окно есть на экране, но не имеет фокуса, то отдать сообщение ему, ибо он сам не получает фокус
        if (editPanel != null && editPanel.Visible && !editPanel.GetPanel().InputBox.Focused)
          WindowHelper.SendWindowMessage(editPanel.GetPanel().InputBox.Handle, m.Msg, m.WParam, m.LParam);
      }
    }
    
    return base.ProcessKeyPreview(ref m);
  }
  
  protected override void ResizeToContent()
  {
    if (((IEditableItem)this).Enabled)
    {
      // Shows up to `DefaultSpacing` rows. Width is the widest item plus 4 × `DoubleClickLimit`,
      // plus the icon width and a gap when icons exist, plus the vertical scroll bar. Each
      // dimension is clamped to its minimum.
      int h = GetListBox().ItemHeight * Math.Min(GetListBox().Items.Count, EditorDefaults.DefaultSpacing) + EditorDefaults.ZoomStep;
      int w = GetListBox().TotalWidth + EditorDefaults.DoubleClickLimit * 4;

      if (GetListBox().Icons != null)
        w += GetListBox().Icons.ImageSize.Width + EditorDefaults.DoubleClickLimit;
      
      w += WindowHelper.GetScrollBarSize(false);
      
      ClientSize = new Size(Math.Max(w, EditorDefaults.DefaultMinWidth), Math.Max(h, EditorDefaults.DefaultMinHeight));
    }
  }
  
  protected override void ShowAt(Point location)
  {
    // The filter is cleared first so that every row is present when the owner's index is looked
    // up.
    SetFilterText(string.Empty);
    GetListBox().Icons = Owner != null && Owner.Images() != null ? Owner.Images() : Icons;
    if (Owner != null && Owner.Capacity() >= 0)
    {
      // `Owner.Capacity()` is a source index. If the display row at that position maps to the same
      // source index, it is selected directly. Otherwise the rows are searched for the one that
      // maps to it. If none does, the selection is left as it was.
      if (GetListBox().GetSourceIndex(Owner.Capacity()) == Owner.Capacity())
        GetListBox().SelectedIndex = Owner.Capacity();
      else
        for (int i = 0; i < GetListBox().Items.Count; i++)
          if (GetListBox().GetSourceIndex(i) == Owner.Capacity())
          {
            GetListBox().SelectedIndex = i;
            break;
          }
    }
    else
      GetListBox().SelectedIndex = -1;

    // Held true for the whole show sequence and reset in `finally`, even if showing throws.
    suppressBinding = true;
    try
    {
      // Must run before the popup is shown, because it can move `location.X` to line up with the
      // edit panel's input box.
      PositionEditPanelAbove(ref location);
      
      RestartRefreshTimer();
      
      base.ShowPopupAt(location);

      // Focus goes to the edit panel after showing, so typing lands in its input box.
      if (editPanel != null && editPanel.Visible)
        editPanel.Focus();
    }
    finally
    {
      suppressBinding = false;
    }
  }

  protected override Control CreateListBox()
  {
    ListBox l = new CompletionList();
    l.SelectedIndexChanged += new EventHandler(OnSelectionChanged);
    l.MouseWheel += new MouseEventHandler(OnListMouseWheel);
    l.KeyDown += new KeyEventHandler(OnListKeyDown);
    return l;
  }

  protected override void HidePopups()
  {
    base.HidePopups();
    HideHintPopup();
    HideEditPanel();
  }

  protected virtual void HideHintPopup()
  {
    if (hintPopup != null)
      hintPopup.Visible = false;
  }

  protected virtual void HideEditPanel()
  {
    if (editPanel != null)
      editPanel.Visible = false;
  }

  /// <summary>
  /// Switching the timer off and on restarts its interval. The hint therefore appears only after
  /// the selection has rested for `RefreshDelay` milliseconds, and any old hint is hidden at once.
  /// </summary>
  protected virtual void RestartRefreshTimer()
  {
    HideHintPopup();
    GetRefreshTimer().Enabled = false;
    GetRefreshTimer().Enabled = true;
  }

  // Возвращает false, если элемент невозможно вывести в данный момент. Иначе Location будет изменен согласно положению поля ввода
  protected virtual bool ShowEditPanelAt(ref Point Location)
  {
    // Only an owner with a non-empty `Title` gets the panel. `Caption` is emptied because
    // `UpdateFromText` reads the typed text from it. Only `Location.X` changes, becoming the input
    // box's screen column; `Y` is untouched.
    if (Owner != null && Owner.Title() != null && Owner.Title() != string.Empty)
    {
      FloatingToolWindow panel = GetEditPanel();
      panel.Owner = Owner;
      panel.Text = Owner.Title();
      panel.ToolTip = Owner.Key();
      panel.Caption = string.Empty;
      Location.X = panel.Location.X + panel.GetPanel().InputBox.Left;
      return true;
    }
    else
    {
      HideEditPanel();
      return false;
    }
  }

  // Модифицирует координаты панели ввода в зависимости от расположения окна в актуальное положение
  protected virtual void PositionEditPanelAbove(ref Point Location)
  {
    if (Owner != null && Owner.Title() != null && Owner.Title() != string.Empty)
    {
      FloatingToolWindow panel = GetEditPanel();
      ((ToolWindowBase)panel).PlaceAt(new Point(Location.X, Location.Y - panel.Height));
      ShowEditPanelAt(ref Location);
    }
  }

  protected virtual void OnRefreshTick(object sender, EventArgs e)
  {
    // The timer is one-shot: it is disabled after a single hint attempt until the next restart.
    ShowHintFor(GetListBox().GetSelectedSourceIndex());
    GetRefreshTimer().Enabled = false;
  }

  protected virtual void ShowHintFor(int index)
  {
    // A hint needs a visible box, an index within `Owner.Count` and `Owner.IsReadOnly()` true;
    // every other case hides the popup. An empty label shows nothing.
    if (Visible && index >= 0 && Owner != null && Owner.IsReadOnly() && index < Owner.Count)
    {
      string s = Owner.Labels()[index];
      if (s != string.Empty)
      {
        HintPopup p = GetHintPopup();
        // The single `SingleValueList` is reused for every item: it is detached, given the label
        // as its caption, reattached, and then `EndEdit` is called.
        ISyntaxCollection items = p.Owner;
        items.IsSorted(Owner.IsSorted());
        p.Owner = null;
        ((SingleValueList)items).Caption(s);
        p.Owner = items;
        p.EndEdit();
        
        // Anchors the hint at the list's right edge, level with the selected row relative to the
        // first visible row. For example, selected 7, top 5, row height 16 gives y = 32.
        Point location = PointToScreen(new Point(Width, (GetListBox().SelectedIndex - GetListBox().TopIndex)*GetListBox().ItemHeight));
        p.AdjustLocation(ref location);

        // If the adjusted hint would overlap this box, it is moved to the left side instead: x =
        // `Left` − hint width.
        Rectangle r = new Rectangle(location.X, location.Y, p.Width, p.Height);
        r.Intersect(Bounds);
        if (!r.IsEmpty)
          location.X = Left - p.Width;

        ((ToolWindowBase)p).PlaceAt(location);
      }
    }
    else
      HideHintPopup();
  }

  protected virtual void OnSelectionChanged(object sender, EventArgs e)
  {
    RestartRefreshTimer();
  }

  protected override int GetCurrentIndex()
  {
    // Returns the source index rather than the display row, so sorting or filtering does not
    // change the value callers see.
    return GetListBox().GetSelectedSourceIndex();
  }

  protected virtual void OnListKeyDown(object sender, KeyEventArgs e)
  {
    // With `Flag9` set, Space pressed inside the list is marked handled.
    if (e.KeyCode == Keys.Space && (Alignment & DisplayFlags.Flag9) != 0)
      e.Handled = true;
  }

  protected virtual void OnListMouseWheel(object sender, MouseEventArgs e)
  {
    HideHintPopup();
  }
  
  protected virtual void OnEditKeyPress(object sender, KeyPressEventArgs e)
  {
    // Backspace at the very start of the input box restores the text from `Owner.Clone()` and
    // reselects `Owner.Capacity()` as a display row. The key is swallowed even when `Clone()` is
    // null.
    if (e.KeyChar == '\b' && sender is TextBox && ((TextBox)sender).SelectionStart == 0)
    {
      if (Owner.Clone() != null)
      {
        base.ApplyText(Owner.Clone());
        GetListBox().SelectedIndex = Owner.Capacity();
      }
      e.Handled = true;
    }
  }
  
  /// <summary>The list closes when focus leaves the edit box for neither the list nor the box itself.</summary>
  protected virtual void OnEditLostFocus(object sender, EventArgs e)
  {
    if (!ContainsFocus && !GetListBox().Focused)
      ReleaseDropDown();
  }

  protected virtual void OnEditButtonClick(object sender, EventArgs e)
  {
    // Clicking the underlined label performs the same restore as Backspace at position 0.
    if(Owner.Clone() != null)
    {
      base.ApplyText(Owner.Clone());
      GetListBox().SelectedIndex = Owner.Capacity();
    }
  }

  protected internal override bool UpdateFromText()
  {
    if (Owner == null)
      return false;

    // The text comes from the edit panel's caption when the panel is visible. Otherwise it is
    // taken from the caret line, between this box's anchored column and the caret, and only when
    // the caret is on the same line and to the right. For example, line "foo.Bar" with start 4 and
    // caret 7 yields "Bar"; a caret past the line end takes the rest of the line.
    string s = null;
    if (editPanel != null && editPanel.Visible)
      s = editPanel.Caption;
    else
    {
      ChartModel memo = Editor;
      if (memo != null)
      {
        Point pp = memo.CaretPosition();
        Point start = ((IEditableItem)this).Location;
        if (pp.Y == start.Y && pp.X > start.X)
        {
          s = memo.Lines().NameAt(pp.Y);
          if (start.X < s.Length)
            s = pp.X < s.Length ? s.Substring(start.X, pp.X - start.X) : s.Substring(start.X);
        }
      }
    }

    if (s != null)
    {
      // In filter mode the trimmed text becomes the filter; otherwise a prefix match is selected
      // or the selection is cleared. The return value reports whether any text was found.
      if (IsReadOnly)
        SetFilterText(s.Trim());
      else
      {
        int i = GetCurrentListItemIndex(s);
        if (i >= 0)
          GetListBox().SelectedIndex = i;
        else
          GetListBox().SelectedIndex = -1;
      }
    }
    else if (IsReadOnly)
      SetFilterText(string.Empty);
    else
      GetListBox().SelectedIndex = -1;
    
    return s != null;
  }

  protected override void LoadItems(ISyntaxCollection items)
  {
    // Sorting applies only with the preference on and more than one item.
    GetListBox().Sorted = sorted && items != null && items.Count > 1;
    GetListBox().Source = items;
    GetListBox().Icons = items != null && items.Images() != null ? items.Images() : Icons;
    HideHintPopup();
    // After loading, the edit panel is refreshed, and when it is shown the box moves to the input
    // box's column.
    Point location = Location;
    if (ShowEditPanelAt(ref location))
      Location = location;
  }

  protected void OnListResized(object sender, EventArgs e)
  {
    // `SetListSize` runs second, so its `listSize`-based height replaces the height from
    // `ResizeToContent`, while the width is kept.
    ResizeToContent();
    SetListSize();
  }

  public override void ClearItems()
  {
    GetListBox().ReloadItems();
  }

  public void Clear()
  {
    GetListBox().ClearStyles();
  }

  public IStyleSpec GetDefaultStyle()
  {
    return GetListBox().AddStyle();
  }

  public IStyleSpec GetStyleAt(int index)
  {
    return GetListBox().InsertStyle(index);
  }

  public void RemoveAt(int index)
  {
    GetListBox().RemoveStyleAt(index);
  }

  public override void RefreshItems()
  {
    ((IEditableItem)this).Visible = true;
  }

  public virtual void Sort()
  {
    // Resets the row limit to `DefaultPadding`; through the `Count` setter this resizes the list
    // when the value changes.
    Count = EditorDefaults.DefaultPadding;
  }

  protected internal CompletionList GetListBox()
  {
    return (CompletionList)GetDropDownControl();
  }

  protected internal Timer GetRefreshTimer()
  {
    // Created once, disabled, with interval `RefreshDelay` and a single tick handler;
    // `RestartRefreshTimer` enables it.
    if (refreshTimer == null)
    {
      refreshTimer = new Timer();
      refreshTimer.Enabled = false;
      refreshTimer.Interval = LexerConstants.RefreshDelay;
      refreshTimer.Tick += new EventHandler(OnRefreshTick);
    }
    return refreshTimer;
  }

  protected internal virtual HintPopup GetHintPopup()
  {
    // Created disabled, owning a `SingleValueList` that `ShowHintFor` refills, with `Flag3`
    // cleared as in the constructor.
    if (hintPopup == null)
    {
      hintPopup = new HintPopup(Editor);
      hintPopup.Enabled = false;
      hintPopup.Owner = new SingleValueList();
      HintPopup p = hintPopup;
      ((ToolWindowBase)p).Alignment = p.Alignment & ~DisplayFlags.Flag3;
    }
    return hintPopup;
  }

  protected internal virtual FloatingToolWindow GetEditPanel()
  {
    // Handlers are attached only on creation, so they are wired exactly once per panel instance.
    if (editPanel == null)
    {
      editPanel = new FloatingToolWindow(Editor, this);
      editPanel.GetPanel().InputBox.KeyPress += new KeyPressEventHandler(OnEditKeyPress);
      editPanel.GetPanel().InputBox.LostFocus += new EventHandler(OnEditLostFocus);
      editPanel.GetPanel().UnderlinedLabel.Click += new EventHandler(OnEditButtonClick);
    }
    return editPanel;
  }

  public int Count
  {
    get
    {
      return listSize;
    }
    set
    {
      // The list is resized only when the limit actually changes.
      if (listSize != value)
      {
        listSize = value;
        SetListSize();
      }
    }
  }

  public bool IsReadOnly
  {
    get
    {
      // `true` makes `UpdateFromText` filter the rows instead of selecting a prefix match.
      return GetListBox().FilterEnabled;
    }
    set
    {
      GetListBox().FilterEnabled = value;
    }
  }

  public void SetFilterText(string s)
  {
    GetListBox().FilterText = s;
  }

  string IItemGroup.Name
  {
    get
    {
      return GetListBox().FilterText;
    }
    set
    {
      SetFilterText(value);
    }
  }

  public bool IsSorted
  {
    get
    {
      return sorted;
    }
    set
    {
      sorted = value;
      // Applied immediately whatever the item count, unlike `LoadItems`, which skips sorting for
      // one item or fewer.
      GetListBox().Sorted = value;
    }
  }

  public IStyleSpec[] Styles
  {
    get
    {
      // Builds a new array sized by `StyleCount` on each call.
      IStyleSpec[] items = new IStyleSpec[GetListBox().StyleCount];
      ((StyleCollection)GetListBox().Styles).CopyTo(items);
      return items;
    }
  }

  public void AddChanged(EventHandler handler)
  {
    GetListBox().SelectedIndexChanged += handler;
  }

  public void RemoveSelectedIndexChanged(EventHandler handler)
  {
    GetListBox().SelectedIndexChanged -= handler;
  }

  void IItemGroup.RemoveChanged(EventHandler handler)
  {
    RemoveSelectedIndexChanged(handler);
  }

  // EditorPanel Members -------------------

  bool EditorPanel.CanFocus
  {
    // This and each `EditorPanel` member below forward to the `Control` member of the same name.
    get
    {
      return CanFocus;
    }
  }

  bool EditorPanel.Visible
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

  Point EditorPanel.Location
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

  int EditorPanel.Left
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

  int EditorPanel.Top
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

  int EditorPanel.Width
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

  int EditorPanel.Height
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

  Rectangle EditorPanel.Bounds
  {
    get
    {
      return Bounds;
    }
    set
    {
      Bounds = value;
    }
  }

  Rectangle EditorPanel.ClientRectangle
  {
    get
    {
      return ClientRectangle;
    }
  }

  Control EditorPanel.Parent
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

  bool EditorPanel.Enabled
  {
    get
    {
      return Enabled;
    }
  }

  bool EditorPanel.IsHandleCreated
  {
    get
    {
      return IsHandleCreated;
    }
  }

  event EventHandler EditorPanel.Click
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

} // VelneNo.Editor
