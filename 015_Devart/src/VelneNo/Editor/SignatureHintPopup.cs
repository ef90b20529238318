/*
 * Shows the selected entry of a bound ISyntaxCollection as hint text in a tooltip-coloured popup.
 * The text is wrapped into HintItem lines no wider than two thirds of the screen. Bind copies the
 * source list and sets the index. RefreshHints rebuilds the lines from the hint text and then the
 * entry's name, and GetPreferredSize sizes the popup from the widest line. When the list has more
 * than one entry, the first line starts after an "n of m" counter with two arrow boxes, and its
 * wrap width is reduced by the counter width. UpdateText compares against the cached text in j to
 * report changes.
 */
using System;
using System.Collections;
using System.Drawing;
using VelneNo.Common;
using VelneNo.Syntax;
using VelneNo.Editor;
using System.Windows.Forms;

namespace VelneNo.Editor
{
	internal class SignatureHintPopup : TextEditorBase
	{
		/// <summary>
		/// Wrapped HintItem lines; RefreshHints clears them and a(string, short[]) appends to them.
		/// </summary>
		private ArrayList hints;

		public SignatureHintPopup(IGraphicsContext x0, Control decimal1):base(x0, decimal1)
		{
			// j caches the text last seen by UpdateText; it starts empty, so the first non-empty
			// text counts as a change.
			j=string.Empty;
			hints=new ArrayList();
		}
		
		private int GetCounterWidth()
		{
			// Width is the measured "n of m" text plus 18 for the two arrow boxes and 8 for
			// spacing; it is 0 with one entry or none.
			if (HasMultipleHints())
			{
				string string0=string.Format(LocalizedStrings.NofFormat, index+1, i().Count);
				return PopupDrawing.MeasureText(string0)+18+8;
			}
			return 0;
		}

		private void DrawCounter()
		{
			string string0=string.Format(LocalizedStrings.NofFormat, index+1, i().Count);
			int count0=PopupDrawing.MeasureText(string0);
			PopupDrawing.BackColor = EditorDefaults.GutterColor;
			PopupDrawing.FillRectangle(2, 3, 9, 11);
			// The right box sits past the text, e.g. a 40-pixel counter text puts it at x = 6 + 40
			// + 9 = 55.
			int int0=6+count0+9;
			PopupDrawing.FillRectangle(int0, 3, 9, 11);
			// The left box gets an upward triangle with its apex at (6,6), and the right box gets
			// a downward one.
			Point[] array0=new Point[] {new Point(3, 9), new Point(6, 6), new Point(9, 9)};
			PopupDrawing.FillPolygon(EditorDefaults.CaretColor, array0);
			array0=new Point[] {new Point(int0+1, 7), new Point(int0+4, 10), new Point(int0+9-2, 7)};
			PopupDrawing.FillPolygon(EditorDefaults.CaretColor, array0);
			// The counter text starts at x 13, just right of the left box.
			PopupDrawing.DrawText(string0, string0.Length, 13, 2);
		}
		
		protected internal bool HasMultipleHints()
		{
			return i()!=null && i().Count > 1;
		}

		protected internal Rectangle GetArrowBounds()
		{
			return new Rectangle(2, 3, 9, 11);
		}

		protected internal string GetCurrentHintText()
		{
			string string0=string.Empty;
			// Text is produced only for an index inside the list; any other index yields an empty
			// string.
			if (i()!=null && index >= 0 && index < i().Count)
			{
				if (i().Count==0)
				{
                    string0=((SerialItemList)i()).GetKeyAt(index);
				}
				else
				{
                    string0=string.Empty;
                    // Joins the non-empty substrings of the selected entry with single spaces,
                    // skipping those IsValidIndex rejects, e.g. "int" and "count" give "int
                    // count".
                    for (int i0=0; i0 < i().Count; ++i0)
                    {
						if (!i().IsValidIndex(i0)) continue;

                        string string1=i().SubstringAt(index, i0);
						if (string1==null || string1==string.Empty) continue;
                                
						if (string0==string.Empty)
						{
							string0=string1;
						}
						else 
						{
							string0+=' '+string1;     
						}
                    }			
				}
			}
			return  string0;
        }

        protected override void a(string string0, short[] array0)
        {
            // True until the first line is added; only that line loses the counter width.
            bool first0=hints.Count==0;
            if (string0==string.Empty)
            {
                // Empty text still adds one empty line, so the popup keeps a row.
                hints.Add(new HintItem(string.Empty));
                return;
            }
            int start0=0;
            int length0=string0.Length;
            int width0=EditorDefaults.TwoThirdsScreenWidth;
            if (first0)
            {
                width0-=GetCounterWidth();
            }
            while (start0 < length0)
            {
                int count0;
                // Returns the pixel extent and sets count0 to the number of characters from start0
                // that fit in width0.
                int extent0=MeasureText(string0, array0, start0, length0, width0, out count0, true, false, true);
                // If the line stops before the end of the text, count0 is pulled back to the last
                // position where base.a reports a break.
                if (start0+count0 < length0)
                {
                    for (int pos0=count0; pos0 > 0; --pos0)
                    {
                        if (base.a(string0, start0+pos0-1))
                        {
                            count0=pos0;
                            break;
                        }
                    }
                }
                // At least one character per line, so the loop always advances even when nothing
                // fits or no break is found.
                if (count0 <= 0)
                {
                    count0=1;
                }
                count0=Math.Min(count0, length0-start0);
                HintItem n0=new HintItem(string0.Substring(start0, count0));
                // The measured width is stored for GetPreferredSize.
                n0.a=extent0;
                if (array0!=null)
                {
                    // The style cells for this slice are copied, so colours stay aligned with the
                    // wrapped text.
                    Array.Copy(array0, start0, n0.GetCells(), 0, count0);
                }
                hints.Add(n0);
                start0+=count0;
                // Lines after the first use the full width.
                width0=EditorDefaults.TwoThirdsScreenWidth;
            }
        }

        protected override void a(
            int number0, ref string string0, ref short[] array0)
        {
            // Hands back the text and cells of line number0, which must be an index into hints.
            HintItem n0=hints[number0] as HintItem;
            string0=n0.GetText();
            array0=n0.GetCells();
        }

        protected internal Size GetPreferredSize()
        {
            // Lines are rebuilt first so the size matches the current text.
            RefreshHints();

            int val0=0;
            for (int i0=0; (i0 < hints.Count); ++i0)
            {
                int int0=((HintItem)hints[i0]).a;
                if (i0==0)
                {
                    int0+=GetCounterWidth();
                }
                val0=Math.Max(val0, int0);
            }
            // Width is the widest line plus 6 pixels of margin. Height is LineHeight+4 per line
            // (at least one line) plus 1; e.g. 2 lines at LineHeight 13 give 35.
            return new Size(
                val0+4+2, 
                ((PopupDrawing.LineHeight)+4)*Math.Max(hints.Count, 1)+1);
        }

        protected internal void Bind(ISyntaxCollection x0, int number1)
        {
            CopySource(x0);
            // The index is not range-checked here; the readers above check it.
            index=number1;
        }

        protected internal bool UpdateText(ISyntaxCollection x0, int number1)
        {
            // Returns true only when the freshly built hint text differs from the cached j, which
            // is then updated.
            string string0=GetCurrentHintText();
            if (j!=string0)
            {
                j=string0;
                return true;
            }
            return false;
        }

		/// <summary>
		/// Rebuilds the lines from the current hint text, then the item's name, if one exists, as
		/// further lines.
		/// </summary>
		/// <summary>
		/// The cell value hint text is drawn with: the parser's identifier style (its index + 1),
		/// or 0 (the control's own font and colours) without a parser or such a style.
		/// </summary>
		private int HintStyle()
		{
			if (RenderMode() == null)
				return 0;
			IStyle style = RenderMode().Settings().Styles.FindStyle(LocalizedStrings.IdentsInternalName);
			return style == null ? 0 : style.Index + 1;
		}

		protected virtual void RefreshHints()
		{
            hints.Clear();
            if (i()!=null && (index >= 0 && index < i().Count))
            {                                                    
                // The hint text comes first, then the entry's name if it has one, both drawn in
                // HintStyle.
                a(GetCurrentHintText(), HintStyle(), true);
                string string0=((SerialItemList)i()).GetNameAt(index);
                if (string0!=null && string0!=string.Empty)
                {
                    a(string0, HintStyle(), true);
                }
            }
		}

		public override void RenderText(
			int number0, string string0, 
			short[] array0, Point point1, Rectangle rect2)
		{
            if (number0==0 && HasMultipleHints())
            {
                DrawCounter();
            }
            base.RenderText(number0, string0, array0, point1, rect2);
		}
		
		public override void RenderSurface(IGraphicsContext x0, 
			int number1, int number2, 
			Point point3, Rectangle rect4, bool boolean5)
		{
			// The whole area is filled with the tooltip colour before any line is drawn.
			x0.BackColor = EditorDefaults.TooltipColor;
			x0.Style = FontStyle.Regular;
			x0.FillRectangle(0, 0, rect4.Width, rect4.Height);

            if (i()!=null)
            {
                x0.BorderColor = egd.ForeColor;
                x0.UseCachedMetrics = false;
                int x=0;
                // Each line is stepped down by LineHeight+4, the same pitch GetPreferredSize uses.
                for (int i1=0, y=0; (i1 < hints.Count); ++i1, y+=x0.LineHeight+4)
                {
                    if (i1==0 && i().Count > 1)
                    {
                        DrawCounter();
                        // The first line is shifted right past the counter by its width plus 2.
                        x=GetCounterWidth()+2;
                    }
                    else
                    {
                        x=2;
                    }
                    this.RenderAt(i1, new Point(x, 1+y), rect4);
                }
            }
		}

		public ArrayList GetHints()
		{
			return hints;
		}

		/// <summary>
		/// One wrapped line: its text and style cells from EditorBuffer, plus its measured width.
		/// </summary>
		private class HintItem:EditorBuffer
        {
            public int a;   // width of the line in pixels

            public HintItem(string string0):base(string0)
            {
            }
        }
	}
}
