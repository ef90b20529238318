using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	/// <summary>
	/// A SyntaxTextRenderer over its own lines instead of a document, for popups and lists: lines
	/// are added with one style per character, then measured and painted; the item list shown
	/// (hints, completions) is kept with the index of the current item.
	/// </summary>
	internal class TextEditorBase : SyntaxTextRenderer
	{
		private ArrayList lines = new ArrayList();
		private ISyntaxCollection source;
		protected IGraphicsContext PopupDrawing;
		protected Control egd;
		protected int index;
		protected string j;

		public TextEditorBase(IGraphicsContext graphics, Control control) : base(graphics, control)
		{
			PopupDrawing = graphics;
			egd = control;
		}

		public ISyntaxCollection i()
		{
			return source;
		}

		public void CopySource(ISyntaxCollection value)
		{
			source = value;
		}

		/// <summary>Adds the text, split at line breaks when asked, every character in one style.</summary>
		protected void a(string text, int style, bool split)
		{
			foreach (string line in split ? text.Replace("\r\n", "\n").Split('\n') : new string[] { text })
			{
				short[] cells = new short[line.Length];
				for (int k = 0; k < cells.Length; k++)
					cells[k] = (short)style;
				this.a(line, cells);
			}
		}

		protected virtual void a(string text, short[] cells)
		{
			EditorBuffer line = new EditorBuffer(text);
			line.SetCells(cells);
			lines.Add(line);
		}

		protected virtual void a(int line, ref string text, ref short[] cells)
		{
			EditorBuffer stored = (EditorBuffer)lines[line];
			text = stored.GetText();
			cells = stored.GetCells();
		}

		protected override void LoadLineText(int line, ref string text, ref short[] cells)
		{
			this.a(line, ref text, ref cells);
		}

		/// <summary>A line may be broken after this character.</summary>
		protected bool a(string text, int position)
		{
			return char.IsWhiteSpace(text[position]) || char.IsPunctuation(text[position]);
		}

		/// <summary>The cells for a text drawn in one font style: the first style with that font, else none.</summary>
		public void GetStructure(int line, FontStyle style, ref string text, ref short[] cells)
		{
			int found = 0;
			if (this.RenderMode() != null)
				for (int k = 0; k < this.RenderMode().Settings().Styles.Count && found == 0; k++)
					if (this.RenderMode().Settings().Styles.GetStyle(k).FontStyle == style)
						found = k + 1;
			cells = new short[text.Length];
			for (int k = 0; k < cells.Length; k++)
				cells[k] = (short)found;
		}
	}
}
