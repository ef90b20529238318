/*
 * Owner-drawn list box that shows the entries of an ISyntaxCollection source as rows of
 * side-by-side text columns, each column optionally styled by the IStyleSpec at the same position.
 * RebuildItems fills the list with the entries that pass a case-insensitive prefix filter,
 * measures each column over those entries, and stores the widths in sizes and their sum in
 * fullWidth. UpdateLayout turns these into item height and horizontal extent. OnDrawItem draws an
 * optional icon and then each visible column at its measured width, so ReloadItems must run after
 * styles change for widths to match what is drawn. Because the list is sorted, each CompletionItem
 * keeps the source index it came from.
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
  internal partial class CompletionList: ListBox
  {
    /// <summary>
    /// When true, only entries whose name starts with pattern are listed; MatchesFilter applies the
    /// test.
    /// </summary>
    private bool hideNotCompatibleItems;
    private string pattern;
    private ISyntaxCollection lexemes;
    private IStyleList styles;
    /// <summary>
    /// Measured width per column, indexed like the source's columns; RebuildItems fills it and
    /// OnDrawItem reads it to place text.
    /// </summary>
    private ArrayList sizes;
    /// <summary>
    /// Sum of all column widths, used as the horizontal scroll extent.
    /// </summary>
    private int fullWidth;
    /// <summary>
    /// Shared renderer for both measuring and drawing; its Style and TextColor are overwritten by
    /// each call, so every caller sets them first.
    /// </summary>
    private IGraphicsContext canvas;
    private TextEditorBase textMetrics;
    private EventHandler notification;
    private ImageList prependWith;
    /// <summary>
    /// Keys the list box keeps handling itself; OnKeyDown swallows the other navigation keys.
    /// </summary>
    private Keys[] keys;

    // Constructors
    public CompletionList()
    {
      pattern = string.Empty;
      keys = new Keys[] {Keys.Up, Keys.Down, Keys.PageUp, Keys.PageDown };

      styles = new StyleCollection();
      sizes = new ArrayList();
      canvas = new GdiRenderer();
      // The renderer's font starts as the control font; OnFontChanged keeps the two in step.
      canvas.Font = Font;
      textMetrics = new TextEditorBase(canvas, null);

      // Variable owner-draw makes the list box call OnMeasureItem and OnDrawItem for every item.
      this.DrawMode = DrawMode.OwnerDrawVariable;
      this.BorderStyle = BorderStyle.None;
      this.HorizontalScrollbar = true;
      // Sorting reorders items by their text, which is why GetSourceIndex maps list positions back
      // through CompletionItem.Index.
      this.Sorted = true;
    }


    // Routines

    private int MeasureString(string text, FontStyle fontStyle)
    {
      if (text == null)
        return 0;
      canvas.Style = fontStyle;
      short[] lexems = null;
      // GetStructure fills lexems with style data for the text, and MeasureString takes that data
      // along with the full text range.
      textMetrics.GetStructure(0, fontStyle, ref text, ref lexems);
      return textMetrics.MeasureString(text, lexems, 0, text.Length);
    }

    // Draws a string
    private void RenderString(Rectangle bounds, string text, Color color, FontStyle style)
    {
      if (text == null)
        return;
      canvas.TextColor = color;
      canvas.UseCachedMetrics = false;
      canvas.Style = style;
      short[] lexems = null;
      textMetrics.GetStructure(0, style, ref text, ref lexems);
      textMetrics.RenderText(0, text, lexems, bounds.Location, bounds);
    }


    // Return an actual position corresponding to their item's list position
    protected internal int GetSelectedSourceIndex()
    {
      return GetSourceIndex(SelectedIndex);
    }

    protected internal int GetSourceIndex(int index)
    {
      // Positions pass straight through only when both the filter and sorting are off.
      // Out-of-range positions, such as -1 for no selection, are returned unchanged. Operator
      // precedence groups this as (filter off and unsorted) or out of range.
      if (!hideNotCompatibleItems && !Sorted || (index < 0 || index >= Items.Count))
        return index;

      // For example, after filtering, list row 0 may hold the entry at source index 5.
      return ((CompletionItem)Items[index]).Index;
    }
       

    protected virtual void RebuildItems()
    {
      BeginUpdate();
      try
      {
        // Items and sizes are rebuilt from scratch, and BeginUpdate/EndUpdate keep the list from
        // redrawing between steps.
        Items.Clear();
        sizes.Clear();

        fullWidth = 0;

        // The metrics helper receives the same source before any measuring happens.
        textMetrics.CopySource(lexemes);

        if (lexemes != null)
        {
          // The ICollection count serves here as the number of entries (rows); each matching name
          // becomes an item tagged with its source index.
          for (int i = 0; i < ((ICollection)lexemes).Count; i++) 
          {
            string s = lexemes.GetName(i);
            if (MatchesFilter(s))
              Items.Add(new CompletionItem(s, i));
          }

          // The collection's own Count serves as the number of columns. A width is stored for
          // every column, 0 for columns the source marks invalid, so sizes stays aligned with
          // column indexes.
          for (int i = 0; i < lexemes.Count; i++)
          {
            int size = 0;

            if (lexemes.IsValidIndex(i))
            {
              // Styles are optional per column, and a column without one is measured in the
              // regular font.
              IStyleSpec lexemeStyle = (i < styles.Count) ? GetStyle(i) : null;

              for (int j = 0; j < ((ICollection)lexemes).Count; j++)
              {
                // A column's width is the widest text in that column among entries passing the
                // filter, plus EditorDefaults.DoubleClickLimit. For example, texts 40 and 55 wide
                // with a limit of 4 give a column 59 wide.
                if (MatchesFilter(lexemes.Names()[j]))
                  size = Math.Max(size, MeasureString(lexemes.SubstringAt(j, i), (lexemeStyle != null) ? lexemeStyle.FontStyle : FontStyle.Regular));
              }

              size += EditorDefaults.DoubleClickLimit;
            }

            fullWidth += size;
            sizes.Add(size);
          }
        }

        // Runs inside the try so that the layout and the ContentChanged event see the new widths
        // before EndUpdate redraws.
        UpdateLayout();
      }
      finally
      {
        EndUpdate();
      }
    }

    protected override void OnFontChanged(EventArgs e)
    {
      base.OnFontChanged(e);

      canvas.Reset();

      canvas.Font = Font;
      UpdateLayout();
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      // Navigation keys other than Up, Down, PageUp and PageDown are marked handled so the list
      // box does not act on them. Tab is left unhandled so it still passes on.
      if (Array.IndexOf(EditorDefaults.NavigationKeys, e.KeyCode) >= 0)
      {
        if (Array.IndexOf(keys, e.KeyCode) < 0)
          e.Handled = e.KeyCode != Keys.Tab;
      }

      base.OnKeyDown(e);
    }

    protected virtual bool MatchesFilter(string text)
    {
      // Case-insensitive prefix test; with the filter off or a null or empty pattern, everything
      // passes. For example, pattern "Se" matches "select" but not "insert".
      return !hideNotCompatibleItems || pattern == null || pattern == string.Empty || text.ToLower().StartsWith(pattern.ToLower());
    }

    // Refreshes an internal state
    protected internal void UpdateLayout()
    {
      // Row height is the renderer's tallest glyph plus EditorDefaults.ZoomStep, raised to the
      // icon height when icons are shown.
      int height = canvas.VariantMaxGlyphHeight + EditorDefaults.ZoomStep;

      if (prependWith != null)
        height = Math.Max(height, prependWith.ImageSize.Height);

      this.ItemHeight = height;
      // When columns exist, the extent is the summed column width; otherwise only the icon column,
      // if any, needs room.
      this.HorizontalExtent = ((lexemes != null) && (lexemes.Count != 0)) ? fullWidth : prependWith != null ? prependWith.ImageSize.Width + EditorDefaults.DoubleClickLimit : 0;

      // Notifies ContentChanged subscribers after every layout change, including rebuilds and font
      // or icon changes.
      if (ContentChanged != null)
        ContentChanged(this, EventArgs.Empty);
    }
    
    protected override void OnMeasureItem(MeasureItemEventArgs e)
    {
      base.OnMeasureItem(e);
      if (prependWith != null)
        e.ItemHeight = Math.Max(e.ItemHeight, prependWith.ImageSize.Height);
    }

    protected override void OnDrawItem(DrawItemEventArgs args)
    {
      // Drawing goes through the source index because sorting and filtering separate list rows
      // from source entries; anything outside the source falls back to default drawing.
      int n = GetSourceIndex(args.Index);
      if ((lexemes == null) || (n < 0) || (n >= ((ICollection)lexemes).Count))
      {
        base.OnDrawItem(args);
        return;
      }

      bool isDisabled = (args.State & DrawItemState.Disabled) != 0;
      bool isFocused = ((args.State & DrawItemState.Focus) != 0) && ((args.State & DrawItemState.NoFocusRect) == 0);
      bool isSelected = (args.State & DrawItemState.Selected) != 0;

      Size imageBounds = (prependWith != null) ? new Size(prependWith.ImageSize.Width + EditorDefaults.DoubleClickLimit, prependWith.ImageSize.Height) : new Size(0, 0);

      if (prependWith != null)
      {
        // The icon index comes from the entry's level, so setting Icons requires the source to be
        // a SerialItemList or this cast throws. Levels outside the image list draw no icon.
        int imageIndex = ((SerialItemList)lexemes).GetLevelAt(n);
        if ((imageIndex >= 0) && (imageIndex < prependWith.Images.Count))
          prependWith.Draw(args.Graphics, args.Bounds.Left, args.Bounds.Top + (args.Bounds.Height - imageBounds.Height) / 2, imageIndex);
        // Shifting the graphics right by the icon column keeps the background and focus rectangle
        // off the icon.
        args.Graphics.TranslateTransform(imageBounds.Width, 0);
      }
      args.DrawBackground();

      if (isFocused)
        args.DrawFocusRectangle();

      Rectangle r = args.Bounds;
      int rOffset = r.Left + imageBounds.Width;

      canvas.BeginDrawing(args.Graphics);
      try
      {
        // Columns are drawn left to right at their measured widths. A column is shown only when it
        // has no style or its style's IsBold is true, and skipped columns take no space.
        for (int i = 0; i < lexemes.Count; i++)
        {
          IStyleSpec lexemeStyle = (i < styles.Count) ? GetStyle(i) : null;
          if ((lexemeStyle == null) || lexemeStyle.IsBold)
          {
            if (lexemes.IsValidIndex(i))
            {
              Color foreColor = lexemeStyle != null ? lexemeStyle.ForeColor : this.ForeColor;

              // Compute text bounds
              int iOffset = (int)sizes[i];
              Rectangle bounds = new Rectangle(rOffset, args.Bounds.Top, iOffset, args.Bounds.Height);

              // Disabled and selected states override the column colour.
              if (isDisabled)
                foreColor = EditorDefaults.GrayTextColor;
              else if (isSelected)
                foreColor = EditorDefaults.SelectionTextColor;

              // Render text
              RenderString(bounds, lexemes.SubstringAt(n, i), foreColor, lexemeStyle != null ? lexemeStyle.FontStyle : FontStyle.Regular);
              rOffset += iOffset;
            }
          }
        }
      }
      finally
      {
        canvas.EndDrawing();
      }
    }

    /// <summary>Rebuilds the items and selects the supplied index</summary>
    public void SelectAndRebuild(int index)
    {
      // The outer BeginUpdate spans both the rebuild and the selection. An out-of-range index,
      // including 0 on an empty list, leaves the list with no selection after the rebuild cleared
      // it.
      BeginUpdate();
      try
      {
        this.ReloadItems();

        if (index >= 0 && index < Items.Count)
          this.SelectedIndex = index;
      }
      finally
      {
        EndUpdate();
      }
    }

    public void ReloadItems()
    {
      this.RebuildItems();
    }

    /// <summary>Returns an item style</summary>
    public IStyleSpec GetStyle(int index)
    {
      return styles.GetStyle(index);
    }

    public void ClearStyles()
    {
      styles.Clear();
    }

    /// <summary>Appends an item style</summary>
    public IStyleSpec AddStyle()
    {
      IStyleSpec style = new ItemStyle();
      styles.Add(style);

      return style;
    }

    /// <summary>Inserts an item style</summary>
    public IStyleSpec InsertStyle(int index)
    {
      IStyleSpec style = new ItemStyle();
      styles.Insert(index, style);

      return style;
    }

    public void RemoveStyleAt(int index)
    {
      styles.RemoveAt(index);
    }


    // Properties
    protected internal IStyleList Styles
    {
      get { return styles; }
    }

    public bool FilterEnabled
    {
      get { return hideNotCompatibleItems; }
      set
      {
        // Changing the filter rebuilds the list and selects its first row.
        if (hideNotCompatibleItems != value)
        {
          hideNotCompatibleItems = value;
          SelectAndRebuild(0);
        }
      }
    }

    public string FilterText
    {
      get { return pattern; }
      set
      {
        if (pattern != value)
        {
          pattern = value;
          // A new pattern triggers a rebuild only while filtering is on; otherwise it is just
          // stored for later.
          if (hideNotCompatibleItems)
            SelectAndRebuild(0);
        }
      }
    }

    public int StyleCount
    {
      get { return styles.Count; }
    }

    public ISyntaxCollection Source
    {
      get { return lexemes; }
      set
      {
        // Assigning a different source rebuilds at once; assigning the same instance again does
        // not, so ReloadItems is the way to pick up changed contents.
        if (lexemes != value)
        {
          lexemes = value;
          RebuildItems();
        }
      }
    }

    public int TotalWidth
    {
      get { return fullWidth; }
    }

    public ImageList Icons
    {
      get { return prependWith; }
      set
      {
        if (prependWith != value)
        {
          prependWith = value;
          UpdateLayout();
        }
      }
    }

    public Keys[] NavigationKeys
    {
      get { return keys; }
    }

    public EventHandler ContentChanged
    {
      get { return notification; }
      set { notification = value; }
    }    
  }



  internal class StyleCollection: ArrayList, IStyleList
  {
    public IStyleSpec GetStyle(int index)
    {
      // The as cast yields null for entries that are not IStyleSpec, and an index past the end
      // throws, which is why callers check against Count first.
      return base[index] as IStyleSpec;
    }

    public void SetStyle(int index, IStyleSpec value)
    {
      base[index] = value;
    }
  }  

  /// <summary>
  /// List entry pairing display text with the entry's position in the source; ToString supplies the
  /// text the list box shows and sorts by.
  /// </summary>
  internal class CompletionItem
  {
    public string Text;
    public int Index;

    public CompletionItem(string text, int index)
    {
      this.Text = text;
      this.Index = index;
    }

    public override string ToString()
    {
      return this.Text;
    }
  }

  internal class ItemStyle: IStyleSpec
  {
    private string fontName;
    private FontStyle fontStyle;
    /// <summary>
    /// New styles start visible (IsBold true) in the window text colour.
    /// </summary>
    private Color foreColor = Palette.WindowTextColor;
    private bool isBold = true;

    // Routines

    public virtual void Apply()
    {
      fontStyle = FontStyle.Regular;
    }

    public virtual void Reset()
    {
      ForeColorValue = Palette.WindowTextColor;
    }

    public virtual void Validate()
    {
      IsBold = true;
    }


    // Properties
    public string FontName
    {
      get { return fontName; }
      set { fontName = value; }
    }

    /// <summary>
    /// FontStyle is read-only here; it is written through the separate FontStyleValue setter, and
    /// ForeColor likewise through ForeColorValue.
    /// </summary>
    public FontStyle FontStyle
    {
      get { return fontStyle; }
    }

    public FontStyle FontStyleValue
    {
      set { fontStyle = value; }
    }

    public Color ForeColor
    {
      get { return foreColor; }
    }

    public Color ForeColorValue
    {
      set { foreColor = value; }
    }

    public bool IsBold
    {
      get { return isBold; }
      set { isBold = value; }
    }
  }


}
