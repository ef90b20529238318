/*
 * Custom-painted control that shows one entry of an ISyntaxCollection source at a time through a
 * SignatureHintPopup, which does the binding, measuring and rendering. Selection changes flow
 * through SelectedIndex to ApplySelection. ApplySelection binds the popup to the entry, updates
 * its text, and calls NotifyChanged to refresh CachedSize, raise ContentChanged and repaint.
 * MoveSelection cycles through the entries with wraparound, driven by mouse clicks on or off the
 * arrow area.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Resources;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Syntax;
using PaintEventArgs = System.Windows.Forms.PaintEventArgs;

namespace VelneNo.Editor
{
  [DesignTimeVisible(false), ToolboxItem(false)]
  internal partial class SyntaxListView: Control
  {
    private ISyntaxCollection lexemes;
    private IGraphicsContext canvas;
    private Size maximumSize;
    private EventHandler notification;
    private int selection;
    private SignatureHintPopup textMetrics;

    public SyntaxListView()
    {
      // Assigning a source resets this to 0, so the initial 1 holds only until a source is set.
      selection = 1;

      canvas = new GdiRenderer();
      canvas.Font = Font;

      textMetrics = new SignatureHintPopup(canvas, this);

      maximumSize = Size;

      SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.StandardClick | ControlStyles.StandardDoubleClick | ControlStyles.AllPaintingInWmPaint, true);
    }

    protected internal void NotifyChanged()
    {
      // CachedSize is refreshed before ContentChanged fires so listeners read the new preferred
      // size.
      maximumSize = textMetrics.GetPreferredSize();
      if (ContentChanged != null)
        ContentChanged(this, EventArgs.Empty);
      Invalidate();
    }

    protected override bool IsInputKey(Keys keyData)
    {
      Keys actual = (keyData & Keys.KeyCode);
      // Navigation keys are reported as input keys so they reach the control's key events instead
      // of being used to move focus.
      if (Array.IndexOf(EditorDefaults.NavigationKeys, actual) >= 0)
        return true;

      return base.IsInputKey(keyData);
    }

    protected override void OnFontChanged(EventArgs e)
    {
      base.OnFontChanged(e);

      canvas.Reset();

      canvas.Font = Font;
      NotifyChanged();
    }

    protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
    {
      base.OnMouseDown(e);
      // Left clicks cycle only when more than one hint exists: a click inside the arrow bounds
      // steps back, and a click anywhere else steps forward.
      if (e.Button == MouseButtons.Left && HasItems())
        MoveSelection(!textMetrics.GetArrowBounds().Contains(e.X, e.Y));
    }

    // Renders the visible state
    protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
    {
      canvas.BeginDrawing(e.Graphics);
      try
      {
        // Renders every hint, from index 0 to the last, into the full client area.
        textMetrics.RenderSurface(canvas, 0, textMetrics.GetHints().Count - 1, new Point(0, 0), ClientRectangle, false);
      }
      finally
      {
        canvas.EndDrawing();
      }
    }

    protected void ApplySelection()
    {
      textMetrics.Bind(lexemes, selection);
      SelectCurrent();
      NotifyChanged();
    }

    protected virtual void ResetSelection()
    {
      selection = 0;
      ApplySelection();
    }

    protected internal bool HasItems()
    {
      return textMetrics.HasMultipleHints();
    }

    // Activates the current lexeme
    protected internal bool SelectCurrent()
    {
      // Fails when there is no source or the selection is past the last entry. On success,
      // NotifyChanged runs here and again in ApplySelection.
      if (((lexemes != null) && (selection < ((ICollection)lexemes).Count) && (textMetrics.UpdateText(lexemes, selection))))
      {
        NotifyChanged();
        return true;
      }
      return false;
    }

    public void ResetToFirst()
    {
      ResetSelection();
    }

    public void MoveSelection(bool aForward)
    {
      if (lexemes == null) 
        return;

      // Works on a local copy and commits through SelectedIndex, so the popup is rebound only when
      // the index actually changes. For example, with 3 entries, forward from 2 gives 0 and back
      // from 0 gives 2; with no entries, both directions give 0.
      int selection = this.selection;
      if (aForward)
      {
        selection++;
        if (selection >= ((ICollection)lexemes).Count)
          selection = 0;
      }
      else
      {
        selection--;
        if (selection < 0)
          selection = Math.Max(((ICollection)lexemes).Count - 1, 0);
      }
      SelectedIndex = selection;
    }

    // Properties
    protected internal IRenderHost Selection
    {
      get { return textMetrics; }
    }

    public ISyntaxCollection Source
    {
      get { return lexemes; }
      set
      {
        if (lexemes != value)
        {
          lexemes = value;
          ResetSelection();
        }
      }
    }

    public int SelectedIndex
    {
      get { return selection; }
      set
      {
        // Setting the current value again does nothing.
        if (selection != value)
        {
          selection = value;
          ApplySelection();
        }
      }
    }

    public Size CachedSize
    {
      get { return maximumSize; }
    }

    public EventHandler ContentChanged
    {
      get { return notification; }
      set { notification = value; }
    }
  }
}
