/*
 * Converts styled markup into plain text with one style cell per character. Colorize passes the
 * string through an HtmlReader, which calls OnStyleToken for each styled run. Each run is appended
 * to a ColoredText buffer under a style index found, or created, by GetStyleIndex. The caller's
 * string and cell array are then replaced by the buffer's text and cells.
 */
using System;
using System.Drawing;
using System.IO;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
    internal class SyntaxColorizer: SyntaxComponent
    {
        private HtmlReader lexer;

        public SyntaxColorizer()
        {
			lexer=new HtmlReader();
			lexer.a(new ItemHandler(OnStyleToken));
        }

		/// <summary>
		/// Returns Index+1 of the first style matching foreground, background and font style. With
		/// no match, a new style is added to Settings.Styles, so later runs with the same colours
		/// reuse it.
		/// </summary>
		protected int GetStyleIndex(Color foreColor0, Color backColor1, FontStyle fontstyle2)
		{
			foreach (IStyle s3 in this.Settings.Styles)
			{					
				if (s3.ForeColor==foreColor0 && s3.BackColor==backColor1 
					&& s3.FontStyle==fontstyle2)
				{
					return s3.Index+1;
				}
			}
			
			IStyle style4=this.Settings.Styles.New();
			style4.ForeColor=foreColor0;
			style4.BackColor=backColor1;
			style4.FontStyle=fontstyle2;
			return style4.Index+1;
		}
		
		protected void OnStyleToken(object object0, StyleEventArgs x1)
		{
			// Runs are appended only when the target is a ColoredText; other targets are ignored.
			if (x1.e is ColoredText)
			{
                ((ColoredText)x1.e).AppendColored(x1.a,
					(short)GetStyleIndex(x1.b, x1.c, x1.d));
			}
		}

		public int Colorize(int number0, FontStyle fontstyle1,
			ref string source2, ref short[] array34)
		{
			StringReader string3=new StringReader(source2);
			ColoredText n4=new ColoredText(string.Empty);
			lexer.a(fontstyle1);
			lexer.Read((IEditorView)null, string3, n4);
			source2=n4.GetText();
			array34=n4.GetCells();
			// The line number passes through unchanged.
			return number0;
		}

		private class ColoredText:EditorBuffer
        {
            public ColoredText(string string0):base(string0)
            {
            }
            
            public void AppendColored(string string0, short number1)
            {
                // Cells grow by the run length and the new slots take number1, e.g. 5 cells plus
                // "abc" in style 2 give 8 cells, the last three being 2.
                int length=GetCells().Length;
                short[] array0=new short[length+string0.Length];
                if (length > 0)
                {
                    GetCells().CopyTo(array0, 0);
                }
                SetText2(GetText()+string0);
                for (int i=0; i < string0.Length; ++i)
                {
                    array0[length+i]=number1;
                }
                SetCells(array0);
            }
        }
	}
}
