using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	/// <summary>
	/// Writes a document in one format; DocumentIO picks the writer by the save mode.
	/// </summary>
	internal abstract class DocumentWriter
	{
		public abstract void Write(IEditorView editor, IDocumentNodes document, TextWriter writer);

		/// <summary>Has the lexer colour every line, not only the ones painted so far.</summary>
		protected static void ParseAll(IEditorView editor, IDocumentNodes document)
		{
			if (editor.Source() != null && document.Count > 0)
			{
				// ITextDocument.RemoveLine runs the document's parse-to-line.
				editor.Source().RemoveLine(document.Count - 1);
			}
		}

		/// <summary>
		/// The style of one character cell as the painter finds it: the low byte picks style n-1
		/// of the editor's lexer, 0 is plain text.
		/// </summary>
		protected static IStyle StyleOf(IEditorView editor, short cell)
		{
			byte index = (byte)cell;
			IParseContext lexer = editor.Lexer();
			if (index == 0 || lexer == null || index - 1 >= lexer.Settings().Styles.Count)
			{
				return null;
			}
			return lexer.Settings().Styles.GetStyle(index - 1);
		}

		/// <summary>
		/// Splits a line into runs of one style: calls run(start, length, style) for each.
		/// </summary>
		protected static void ForEachRun(IEditorView editor, EditorBuffer line, Action<int, int, IStyle> run)
		{
			string text = line.GetText();
			short[] cells = line.GetCells();
			int start = 0;
			for (int i = 1; i <= text.Length; i++)
			{
				short a = cells != null && start < cells.Length ? (short)(byte)cells[start] : (short)0;
				short b = cells != null && i < cells.Length ? (short)(byte)cells[i] : (short)0;
				if (i == text.Length || a != b)
				{
					run(start, i - start, StyleOf(editor, a));
					start = i;
				}
			}
		}

		protected static Color ForeOf(IEditorView editor, IStyle style)
		{
			return style != null && style.ForeColor != Color.Empty ? style.ForeColor : editor.ForeColor;
		}
	}

	/// <summary>The text as it is, one line after another.</summary>
	internal class PlainTextWriter : DocumentWriter
	{
		public override void Write(IEditorView editor, IDocumentNodes document, TextWriter writer)
		{
			foreach (EditorBuffer line in document)
			{
				writer.WriteLine(line.GetText());
			}
		}
	}

	/// <summary>An HTML page with the text in a pre block, each run coloured as the editor shows it.</summary>
	internal class HtmlWriter : DocumentWriter
	{
		public override void Write(IEditorView editor, IDocumentNodes document, TextWriter writer)
		{
			ParseAll(editor, document);
			writer.WriteLine("<html>");
			writer.WriteLine("<body style=\"background-color:{0}\">", ColorTranslator.ToHtml(editor.BackColor));
			writer.Write("<pre style=\"font-family:'{0}';font-size:{1}pt;color:{2}\">", editor.Font.Name, editor.Font.SizeInPoints, ColorTranslator.ToHtml(editor.ForeColor));
			bool first = true;
			foreach (EditorBuffer line in document)
			{
				if (!first)
				{
					writer.WriteLine();
				}
				first = false;
				string text = line.GetText();
				ForEachRun(editor, line, delegate(int start, int length, IStyle style)
				{
					string part = WebUtility.HtmlEncode(text.Substring(start, length));
					if (style == null)
					{
						writer.Write(part);
						return;
					}
					StringBuilder css = new StringBuilder();
					css.AppendFormat("color:{0}", ColorTranslator.ToHtml(ForeOf(editor, style)));
					if (style.BackColor != Color.Empty)
						css.AppendFormat(";background-color:{0}", ColorTranslator.ToHtml(style.BackColor));
					if ((style.FontStyle & FontStyle.Bold) != 0)
						css.Append(";font-weight:bold");
					if ((style.FontStyle & FontStyle.Italic) != 0)
						css.Append(";font-style:italic");
					if ((style.FontStyle & FontStyle.Underline) != 0)
						css.Append(";text-decoration:underline");
					writer.Write("<span style=\"{0}\">{1}</span>", css, part);
				});
			}
			writer.WriteLine("</pre>");
			writer.WriteLine("</body>");
			writer.WriteLine("</html>");
		}
	}

	/// <summary>An RTF document with a colour table; each run carries its colour and font style.</summary>
	internal class RtfWriter : DocumentWriter
	{
		public override void Write(IEditorView editor, IDocumentNodes document, TextWriter writer)
		{
			ParseAll(editor, document);
			System.Collections.ArrayList colors = new System.Collections.ArrayList();
			colors.Add(editor.ForeColor);
			StringBuilder body = new StringBuilder();
			foreach (EditorBuffer line in document)
			{
				string text = line.GetText();
				ForEachRun(editor, line, delegate(int start, int length, IStyle style)
				{
					Color fore = ForeOf(editor, style);
					int index = colors.IndexOf(fore);
					if (index < 0)
					{
						index = colors.Add(fore);
					}
					FontStyle font = style != null ? style.FontStyle : FontStyle.Regular;
					body.AppendFormat("\\cf{0}{1}{2}{3} ", index + 1,
						(font & FontStyle.Bold) != 0 ? "\\b" : "\\b0",
						(font & FontStyle.Italic) != 0 ? "\\i" : "\\i0",
						(font & FontStyle.Underline) != 0 ? "\\ul" : "\\ulnone");
					body.Append(Escape(text.Substring(start, length)));
				});
				body.Append("\\par\r\n");
			}
			writer.Write("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fmodern " + editor.Font.Name + ";}}");
			writer.Write("{\\colortbl ;");
			foreach (Color c in colors)
			{
				writer.Write("\\red{0}\\green{1}\\blue{2};", c.R, c.G, c.B);
			}
			writer.WriteLine("}");
			writer.Write("\\f0\\fs{0} ", (int)Math.Round(editor.Font.SizeInPoints * 2));
			writer.Write(body.ToString());
			writer.WriteLine("}");
		}

		private static string Escape(string text)
		{
			StringBuilder sb = new StringBuilder(text.Length);
			foreach (char ch in text)
			{
				if (ch == '\\' || ch == '{' || ch == '}')
					sb.Append('\\').Append(ch);
				else if (ch == '\t')
					sb.Append("\\tab ");
				else if (ch > 127)
					sb.AppendFormat("\\u{0}?", (int)(short)ch);
				else
					sb.Append(ch);
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// Reads a document in one format into the editor; DocumentIO picks the reader by the load mode.
	/// </summary>
	internal abstract class DocumentReader
	{
		public abstract void Read(IEditorView editor, TextReader reader, object target);

		/// <summary>Puts plain text into the editor's lines.</summary>
		protected static void Load(IEditorView editor, string text)
		{
			((ITextSource)editor.Lines()).LoadFromReader(new StringReader(text));
		}
	}

	internal class PlainTextReader : DocumentReader
	{
		public override void Read(IEditorView editor, TextReader reader, object target)
		{
			Load(editor, reader.ReadToEnd());
		}
	}

	/// <summary>Takes the text out of an RTF document: groups of tables are skipped, \par ends a line.</summary>
	internal class RtfReader : DocumentReader
	{
		public override void Read(IEditorView editor, TextReader reader, object target)
		{
			string rtf = reader.ReadToEnd();
			StringBuilder text = new StringBuilder();
			int depth = 0, skipDepth = int.MaxValue;
			for (int i = 0; i < rtf.Length; i++)
			{
				char ch = rtf[i];
				if (ch == '{')
				{
					depth++;
				}
				else if (ch == '}')
				{
					if (depth-- <= skipDepth)
						skipDepth = int.MaxValue;
				}
				else if (ch == '\\' && i + 1 < rtf.Length)
				{
					char next = rtf[i + 1];
					if (next == '\\' || next == '{' || next == '}')
					{
						if (depth < skipDepth)
							text.Append(next);
						i++;
						continue;
					}
					int j = i + 1;
					while (j < rtf.Length && char.IsLetter(rtf[j])) j++;
					string word = rtf.Substring(i + 1, j - i - 1);
					int k = j;
					while (k < rtf.Length && (char.IsDigit(rtf[k]) || rtf[k] == '-')) k++;
					string number = rtf.Substring(j, k - j);
					if (k < rtf.Length && rtf[k] == ' ') k++;
					i = k - 1;
					if (word == "fonttbl" || word == "colortbl" || word == "stylesheet" || word == "info")
						skipDepth = Math.Min(skipDepth, depth);
					else if (depth < skipDepth)
					{
						if (word == "par" || word == "line")
							text.Append("\r\n");
						else if (word == "tab")
							text.Append('\t');
						else if (word == "u" && number.Length > 0)
						{
							text.Append((char)(ushort)short.Parse(number));
							if (i + 1 < rtf.Length && rtf[i + 1] == '?') i++;
						}
					}
				}
				else if (ch != '\r' && ch != '\n' && depth < skipDepth)
				{
					text.Append(ch);
				}
			}
			string result = text.ToString();
			if (result.EndsWith("\r\n"))
			{
				result = result.Substring(0, result.Length - 2);
			}
			Load(editor, result);
		}
	}
}
