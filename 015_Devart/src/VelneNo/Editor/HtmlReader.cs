using System.Collections;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace VelneNo.Editor
{
	/// <summary>
	/// Reads the simple markup of hints and exported HTML (b, i, u, s, font color, span style, br,
	/// entities) into runs of text, raising one StyleEventArgs per run with its colours and font.
	/// </summary>
	internal class HtmlReader : DocumentReader
	{
		private static Regex colorAttr = new Regex(@"\bcolor\s*=\s*[""']?([#\w]+)", RegexOptions.IgnoreCase);
		private static Regex styleColor = new Regex(@"(?:^|[;""'\s])color\s*:\s*([#\w]+)", RegexOptions.IgnoreCase);
		private static Regex styleBack = new Regex(@"background(?:-color)?\s*:\s*([#\w]+)", RegexOptions.IgnoreCase);
		private ItemHandler handler;
		private FontStyle fontStyle;

		public void a(ItemHandler value)
		{
			handler += value;
		}

		/// <summary>The font style the text starts in.</summary>
		public void a(FontStyle value)
		{
			fontStyle = value;
		}

		/// <summary>
		/// Reads the whole markup; target is handed on in each event. With no listener the text
		/// of the runs is loaded into the editor.
		/// </summary>
		public override void Read(IEditorView editor, TextReader reader, object target)
		{
			loaded = handler == null && editor != null ? new StringBuilder() : null;
			string html = reader.ReadToEnd();
			Stack styles = new Stack();
			Color fore = Color.Empty, back = Color.Empty;
			FontStyle font = fontStyle;
			StringBuilder run = new StringBuilder();
			int pos = 0;
			while (pos < html.Length)
			{
				int lt = html.IndexOf('<', pos);
				int gt = lt < 0 ? -1 : html.IndexOf('>', lt);
				if (gt < 0)
				{
					run.Append(WebUtility.HtmlDecode(html.Substring(pos)));
					break;
				}
				run.Append(WebUtility.HtmlDecode(html.Substring(pos, lt - pos)));
				string tag = html.Substring(lt + 1, gt - lt - 1).Trim();
				pos = gt + 1;
				string name = tag.TrimStart('/').Split(' ', '\t', '/')[0].ToLower();
				if (name == "br")
				{
					run.Append("\r\n");
					continue;
				}
				Emit(run, fore, back, font, target);
				if (tag.StartsWith("/"))
				{
					// Closing a tag restores the style from before it, and closes any left open inside.
					while (styles.Count > 0)
					{
						object[] saved = (object[])styles.Pop();
						fore = (Color)saved[1];
						back = (Color)saved[2];
						font = (FontStyle)saved[3];
						if ((string)saved[0] == name)
							break;
					}
				}
				else if (!tag.EndsWith("/"))
				{
					styles.Push(new object[] { name, fore, back, font });
					if (name == "b" || name == "strong" || Regex.IsMatch(tag, @"font-weight\s*:\s*bold", RegexOptions.IgnoreCase))
						font |= FontStyle.Bold;
					if (name == "i" || name == "em" || Regex.IsMatch(tag, @"font-style\s*:\s*italic", RegexOptions.IgnoreCase))
						font |= FontStyle.Italic;
					if (name == "u" || Regex.IsMatch(tag, @"text-decoration\s*:\s*underline", RegexOptions.IgnoreCase))
						font |= FontStyle.Underline;
					if (name == "s" || name == "strike")
						font |= FontStyle.Strikeout;
					Match m = name == "font" ? colorAttr.Match(tag) : styleColor.Match(tag);
					if (m.Success)
						fore = ColorTranslator.FromHtml(m.Groups[1].Value);
					m = styleBack.Match(tag);
					if (m.Success)
						back = ColorTranslator.FromHtml(m.Groups[1].Value);
				}
			}
			Emit(run, fore, back, font, target);
			if (loaded != null)
			{
				Load(editor, loaded.ToString());
				loaded = null;
			}
		}

		private StringBuilder loaded;

		private void Emit(StringBuilder run, Color fore, Color back, FontStyle font, object target)
		{
			if (run.Length > 0 && handler != null)
				handler(this, new StyleEventArgs(run.ToString(), fore, back, font, target));
			else if (loaded != null)
				loaded.Append(run.ToString());
			run.Length = 0;
		}
	}
}
