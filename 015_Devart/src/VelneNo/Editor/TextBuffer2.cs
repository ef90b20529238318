/*
 * Holds an editor's text as a list of line objects and provides the operations built on that list:
 * editing lines, converting between (column, line) points and flat offsets, plain and regex
 * search, tab-stop arithmetic, delimiter-based word lookup, and loading and saving through files,
 * streams and readers. Each line mutation records the affected line range through Slice, which
 * merges it into changeStart and changeEnd. The changed event fires only when no update batch is
 * open. SetText, LoadFromReader and SetLines open a batch with get_TokenCount and close it with
 * EndUpdate in a finally block, so listeners get one event covering the whole rebuild. Tab-stop
 * results are cached in tabPositions, and the delimiter set is mirrored into a Hashtable for
 * lookups.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	[DefaultMember("Item")]
	internal partial class TextBuffer2 : IDocumentNodes, IFileCollection, ICollection, IEnumerable, IRegexMatcher, ITextSource, IFileSaver, ITextSink, ITextBuffer, IIndexState, ITextScanner, IRowMetrics, IParseEvents
	{
		/// <summary>
		/// Attaches the buffer to an editor. With an owner set, new line objects come from the
		/// owner, and text replacement, loading and saving also update the owner's state.
		/// </summary>
		public TextBuffer2(TextEditor editor)
			: this()
		{
			this.owner = editor;
		}

		/// <summary>
		/// Starts with no lines and a delimiter set made of characters 0 to 32 plus the default
		/// punctuation. The owner stays null, so lines are plain EditorBuffer objects.
		/// </summary>
		public TextBuffer2()
		{
			this.lines = new ArrayList();
			this.tabPositions = new ArrayList();
			this.tabBuilder = new StringBuilder();
			this.delimiterTable = new Hashtable();
			this.InitDelimiters(EditorDefaults.PunctuationChars.ToCharArray());
		}

		~TextBuffer2()
		{
			this.delimiterTable.Clear();
		}

		/// <summary>
		/// The owner supplies the line object when present, otherwise a new EditorBuffer is made.
		/// Other methods cast stored lines to EditorBuffer, so whatever the owner returns has to be
		/// one.
		/// </summary>
		public virtual IEditorSource Extract(string text)
		{
			if (this.owner != null)
			{
				return this.owner.FindDocumentText(text);
			}
			return new EditorBuffer(text);
		}

		/// <summary>
		/// Takes one short per character of a slice of the attribute string, and takes the rest of
		/// the string when start + length reaches past its end. For example, length 10, start 8 and
		/// length 5 give 2 entries. Returns null when start is at or beyond the end.
		/// </summary>
		private short[] GetCharMap(string text, int start, int length)
		{
			if (start < text.Length)
			{
				if (start + length < text.Length)
				{
					text = text.Substring(start, length);
				}
				else
				{
					text = text.Substring(start);
				}
				short[] map = new short[text.Length];
				for (int i = 0; i < text.Length; i++)
				{
					map[i] = (short)text[i];
				}
				return map;
			}
			return null;
		}

		protected virtual int AddLineWithMap(string text, short[] map)
		{
			IEditorSource line = this.Extract(text);
			// The map is passed on only with exactly one entry per character, so a short or null
			// map leaves the line without one.
			if (map != null && map.Length == text.Length)
			{
				line.a(map);
			}
			int index = this.lines.Add(line);
			this.PointAt(index);
			return index;
		}

		/// <summary>
		/// Appends a line, marks only its own index as changed and returns that index.
		/// </summary>
		public int HasName(string text)
		{
			int index = this.lines.Add(this.Extract(text));
			this.PointAt(index);
			return index;
		}

		int IDocumentNodes.Extract(string text)
		{
			return this.HasName(text);
		}

		/// <summary>
		/// Marks 0 to int.MaxValue as changed, so listeners treat the whole document as affected.
		/// </summary>
		public void NameList()
		{
			this.lines.Clear();
			this.Slice(0, int.MaxValue);
		}

		void IDocumentNodes.Normalize()
		{
			this.NameList();
		}

		public bool CountName(string text)
		{
			foreach (EditorBuffer line in this.lines)
			{
				if (line.GetText().Equals(text))
				{
					return true;
				}
			}
			return false;
		}

		bool IDocumentNodes.HasName(string text)
		{
			return this.CountName(text);
		}

		/// <summary>
		/// Exact, case-sensitive comparison; returns the first matching index, or -1 when no line
		/// matches.
		/// </summary>
		public int WriteLine(string text)
		{
			for (int i = 0; i < this.Count; i++)
			{
				if (((EditorBuffer)this.lines[i]).GetText().Equals(text))
				{
					return i;
				}
			}
			return -1;
		}

		int IDocumentNodes.CountName(string text)
		{
			return this.WriteLine(text);
		}

		public void SetName(int index, string text)
		{
			this.lines.Insert(index, this.Extract(text));
			// Inserting shifts every following line, so the change range runs from index to the
			// end.
			this.Slice(index, int.MaxValue);
		}

		/// <summary>
		/// Removes only the first line with that exact text; nothing happens when no line matches.
		/// </summary>
		public void ReadLine(string text)
		{
			int index = this.WriteLine(text);
			if (index >= 0)
			{
				this.LastIndexOfChar(index);
			}
		}

		void IDocumentNodes.WriteLine(string text)
		{
			this.ReadLine(text);
		}

		/// <summary>
		/// Ignores indexes out of range. After removal, it clears bit 0 of the style of the line
		/// that moved up into the slot (mask 254). The range from index to the end is marked,
		/// because later lines shift.
		/// </summary>
		public void LastIndexOfChar(int index)
		{
			if (index >= 0 && index < this.Count)
			{
				this.lines.RemoveAt(index);
				if (index < this.Count)
				{
					EditorBuffer line = (EditorBuffer)this.lines[index];
					line.SetStyle((FileFlags)(byte)((byte)line.GetStyle() & 254));
				}
				this.Slice(index, int.MaxValue);
			}
		}

		void IDocumentNodes.IndexOfChar(int index)
		{
			this.LastIndexOfChar(index);
		}

		/// <summary>
		/// An index out of range gets a fresh empty line object that is not stored, so callers
		/// never receive null.
		/// </summary>
		public IEditorSource CountAt(int index)
		{
			if (index < 0 || index >= this.Count)
			{
				return this.Extract(string.Empty);
			}
			return (EditorBuffer)this.lines[index];
		}

		IEditorSource IDocumentNodes.LastIndexOfChar(int index)
		{
			return this.CountAt(index);
		}

		/// <summary>
		/// Returns the line's text length, or 0 for an index out of range.
		/// </summary>
		public int RemoveNode(int index)
		{
			if (index < 0 || index >= this.Count)
			{
				return 0;
			}
			return ((EditorBuffer)this.lines[index]).GetText().Length;
		}

		int IDocumentNodes.CountAt(int index)
		{
			return this.RemoveNode(index);
		}

		/// <summary>
		/// Merges the range into the pending change: changeStart keeps the smallest first and
		/// changeEnd the largest last, with -1 meaning nothing is pending. For example, PointAt(3)
		/// then PointAt(1) inside a batch leaves 1..3. Outside a batch, RaiseChanged3 fires at once
		/// and resets both values.
		/// </summary>
		public void Slice(int first, int last)
		{
			if (this.changeStart == -1)
			{
				this.changeStart = first;
			}
			else
			{
				this.changeStart = System.Math.Min(this.changeStart, first);
			}
			this.changeEnd = System.Math.Max(this.changeEnd, last);
			this.RaiseChanged3();
		}

		public void PointAt(int index)
		{
			this.Slice(index, index);
		}

		void IDocumentNodes.RemoveNode(int index)
		{
			this.PointAt(index);
		}

		public IList Compact()
		{
			ArrayList list = new ArrayList(this.Count);
			foreach (object item in this.lines)
			{
				EditorBuffer line = (EditorBuffer)item;
				list.Add(line.GetText());
			}
			return list;
		}

		IList IDocumentNodes.Names()
		{
			return this.Compact();
		}

		public string[] Document()
		{
			string[] result = new string[this.Count];
			for (int i = 0; i < this.Count; i++)
			{
				result[i] = this.GetLineText(i);
			}
			return result;
		}

		string[] IDocumentNodes.NameList()
		{
			return this.Document();
		}

		public char CharAtPoint(Point position)
		{
			return this.CharAt(position.X, position.Y);
		}

		/// <summary>
		/// Arguments are in X, Y order. A line or column out of range yields '\0' instead of
		/// throwing.
		/// </summary>
		public char CharAt(int column, int lineIndex)
		{
			IEditorSource line = this.CountAt(lineIndex);
			if (line != null && column >= 0 && column < line.a().Length)
			{
				return line.a()[column];
			}
			return '\0';
		}

		/// <summary>
		/// Returns the cell-map entry at X minus one, or -1 when the line has no map or X is
		/// outside it. Y must be a valid line index.
		/// </summary>
		public int IndexAtPoint(Point position)
		{
			short[] map = ((EditorBuffer)this.lines[position.Y]).GetCells();
			if (map == null || position.X < 0 || position.X >= map.Length)
			{
				return -1;
			}
			return (int)map[position.X] - 1;
		}

		/// <summary>
		/// With trimLines set, trailing white space is removed, because TrimEnd with an empty array
		/// trims white space.
		/// </summary>
		public string TrimLine(string text)
		{
			if (!this.trimLines)
			{
				return text;
			}
			return text.TrimEnd(new char[0]);
		}

		/// <summary>
		/// Flat offset within the lines joined by the current lineSeparator.
		/// </summary>
		public int ReadAt(Point position)
		{
			return TextBuffer2.PointToOffset(this, position, this.lineSeparator);
		}

		public Point ToPoint(int offset)
		{
			return TextBuffer2.OffsetToPoint(this, offset, this.lineSeparator);
		}

		Point IDocumentNodes.PointAt(int offset)
		{
			return this.ToPoint(offset);
		}

		/// <summary>
		/// Replaces all lines with the text split at CR, LF or CRLF. When attributes is given, it
		/// is read in parallel with text: each line takes the attribute characters at the same
		/// offsets, so both strings must line up character for character, terminators included.
		/// </summary>
		public void SetText(string text, string attributes)
		{
			if (this.owner != null)
			{
				((IBufferView)this.owner).FindBufferIndex(TokenKind.Update);
			}
			this.get_TokenCount();
			try
			{
				this.NameList();
				if (text != null && text != string.Empty)
				{
					StringReader reader = new StringReader(text);
					// Offset into the original text, terminators included, used to pick each
					// line's attribute slice.
					int position = 0;
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						if (attributes != null)
						{
							// The map is sized to the trimmed line, but position advances by the
							// untrimmed length so that later slices stay aligned.
							string trimmed = this.TrimLine(line);
							this.AddLineWithMap(trimmed, this.GetCharMap(attributes, position, trimmed.Length));
							position += line.Length;
							// Skips the terminator that ended this line: two characters for CRLF,
							// one for a lone CR or LF. For ab, CRLF, cd, position moves from 2 to
							// 4, so the second line uses attribute characters 4 and 5.
							if (position < text.Length - 1 && text[position] == '\r' && text[position + 1] == '\n')
							{
								position += 2;
							}
							else if (position < text.Length && (text[position] == '\r' || text[position] == '\n'))
							{
								position++;
							}
						}
						else
						{
							this.HasName(this.TrimLine(line));
						}
					}
					// StringReader yields no empty line after a final terminator, so one is
					// appended here. Text a followed by LF becomes two lines, a and an empty line.
					char last = text[text.Length - 1];
					if (last == '\r' || last == '\n')
					{
						this.HasName(string.Empty);
					}
				}
				if (this.owner != null)
				{
					((IBufferView)this.owner).SetBufferSource(this.owner.BufferSource() | PaintFlags.Flag2);
					// Lines with their colours given are highlighted; new plain text is lexed again
					// from the first line.
					((TextEditor)this.owner).SetDirtyFrom(attributes != null ? this.Count : 0);
				}
				// Recorded inside the batch, so it is reported when EndUpdate brings the depth
				// back to zero.
				this.Slice(0, int.MaxValue);
			}
			finally
			{
				// Runs even when the rebuild throws, keeping the batch depth balanced.
				// owner.EndUpdate pairs with the owner call made before the try.
				this.EndUpdate();
				if (this.owner != null)
				{
					this.owner.EndUpdate();
				}
			}
		}

		[SpecialName]
		public string IsLoaded()
		{
			StringBuilder builder = new StringBuilder();
			foreach (EditorBuffer line in this.lines)
			{
				builder.Append(line.GetText() + this.lineSeparator);
			}
			if (this.lines.Count > 0)
			{
				builder.Remove(builder.Length - this.lineSeparator.Length, this.lineSeparator.Length);
			}
			return builder.ToString();
		}

		string IFileCollection.g()
		{
			return this.IsLoaded();
		}

		[SpecialName]
		public void Text2(string value)
		{
			this.SetText(value, null);
		}

		void IFileCollection.ReadLine(string value)
		{
			this.Text2(value);
		}

		[SpecialName]
		protected internal IEditorView Formatter()
		{
			return this.formatter;
		}

		[SpecialName]
		protected internal void Formatter(IEditorView value)
		{
			this.formatter = value;
		}

		[SpecialName]
		public bool get_FileName()
		{
			return this.trimLines;
		}

		bool IDocumentNodes.IsLoaded()
		{
			return this.get_FileName();
		}

		[SpecialName]
		public void IsLoaded(bool value)
		{
			this.trimLines = value;
		}

		[SpecialName]
		public ITextDocument Owner()
		{
			return this.owner;
		}

		ITextDocument IDocumentNodes.Document()
		{
			return this.Owner();
		}

		[SpecialName]
		public string GetLineText(int index)
		{
			if (index < 0 || index >= this.Count)
			{
				return string.Empty;
			}
			return ((EditorBuffer)this.lines[index]).GetText();
		}

		string IDocumentNodes.NameAt(int index)
		{
			return this.GetLineText(index);
		}

		string IFileCollection.NameAt(int index)
		{
			return this.GetLineText(index);
		}

		[SpecialName]
		public void SetNameAt(int index, string text)
		{
			if (index >= 0 && index < this.lines.Count)
			{
				EditorBuffer line = (EditorBuffer)this.lines[index];
				line.SetText2(text);
				line.SetStyle((FileFlags)(byte)((byte)line.GetStyle() & 254));
				this.PointAt(index);
			}
		}

		/// <summary>
		/// Enumerates the stored line objects, not their texts.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return this.lines.GetEnumerator();
		}

		[SpecialName]
		public bool IsReadOnly()
		{
			return false;
		}

		[SpecialName]
		public bool IsFixedSize()
		{
			return false;
		}

		[SpecialName]
		public object Begin()
		{
			if (this.enumIndex >= 0 && this.enumIndex < this.Count)
			{
				return ((EditorBuffer)this.lines[this.enumIndex]).GetText();
			}
			return null;
		}

		public bool End()
		{
			this.enumIndex++;
			return this.enumIndex < this.Count;
		}

		public void Indexes()
		{
			this.enumIndex = 0;
		}

		public int Count
		{
			get
			{
				return this.lines.Count;
			}
		}

		int ICollection.Count
		{
			get
			{
				return this.Count;
			}
		}

		bool ICollection.IsSynchronized
		{
			get
			{
				return this.lines.IsSynchronized;
			}
		}

		object ICollection.SyncRoot
		{
			get
			{
				return this.lines.SyncRoot;
			}
		}

		public void CopyTo(Array array, int index)
		{
			this.lines.CopyTo(array, index);
		}

		/// <summary>
		/// Checks whether the hit at index with the given length is a whole word. start walks left
		/// and end walks right over characters not in the delimiter table, and the result is true
		/// only if neither moved. For foo bar, index 4, length 3, start stays 4 after the space and
		/// end stays 7 at the text end, so the result is true. For foobar, index 3, start walks to
		/// 0, so it is false.
		/// </summary>
		private static bool IsWholeWord(Hashtable delimiters, string text, int index, int length, ref int start, ref int end)
		{
			start = index;
			end = index + length;
			int textLength = text.Length;
			// The left walk is skipped when the hit itself starts on a delimiter.
			bool atDelimiter = start > 0 && TextBuffer2.ContainsCharAt(delimiters, text, start);
			if (!atDelimiter)
			{
				while (start > 0 && !TextBuffer2.ContainsCharAt(delimiters, text, start - 1))
				{
					start--;
				}
			}
			// The right walk is skipped when the last hit character is a delimiter and end is
			// below textLength - 1.
			atDelimiter = (end < textLength - 1 && end > 0 && TextBuffer2.ContainsCharAt(delimiters, text, end - 1));
			if (!atDelimiter)
			{
				while (end < textLength && !TextBuffer2.ContainsCharAt(delimiters, text, end))
				{
					end++;
				}
			}
			return start == index && length == end - start;
		}

		/// <summary>
		/// Sums each earlier line's length plus the separator length, then adds X clamped to the
		/// target line's length. Lines past the end count as empty but still add a separator. With
		/// lines ab and cde and CRLF, point (1,1) gives 2 + 2 + 1 = 5.
		/// </summary>
		public static int PointToOffset(IFileCollection source, Point position, string separator)
		{
			int offset = 0;
			int separatorLength = separator.Length;
			int count = source.Count;
			for (int i = 0; i < position.Y; i++)
			{
				offset += ((i < count) ? source.NameAt(i).Length : 0) + separatorLength;
			}
			if (position.Y < count)
			{
				offset += System.Math.Min(position.X, source.NameAt(position.Y).Length);
			}
			return offset;
		}

		/// <summary>
		/// Subtracts each line's length plus the separator until the remaining offset fits within a
		/// line. Offset 5 over ab and cde with CRLF: 5 &gt; 2, so Y becomes 1 and the offset
		/// becomes 1, giving (1,1). An offset at a line's end stays on that line. One inside a
		/// separator goes to column 0 of the next line, for example offset 3 gives (0,1).
		/// </summary>
		public static Point OffsetToPoint(IFileCollection source, int offset, string separator)
		{
			Point result = new Point(0, 0);
			int separatorLength = separator.Length;
			int count = source.Count;
			while (offset > 0)
			{
				int lineLength = (result.Y < count) ? source.NameAt(result.Y).Length : 0;
				if (offset > lineLength)
				{
					result.Y++;
				}
				else
				{
					result.X = offset;
					break;
				}
				offset -= lineLength + separatorLength;
			}
			return result;
		}

		/// <summary>
		/// On success, position holds the hit start and length its size; match is set for regex
		/// searches. With Wrap set, line-by-line searching moves upward from position using
		/// LastIndexOf or the regex. Otherwise it moves downward with IndexOf. A regex with
		/// RegexOptions.Multiline instead runs over source.g() from the flat offset of position,
		/// and its index is turned back into a point. A null or empty text returns false at once,
		/// even with a regex.
		/// </summary>
		public static bool FindText(IFileCollection source, Hashtable delimiters, string text, SearchOptions2 options, Regex regex, ref Point position, out int length, out Match match)
		{
			match = null;
			length = ((text != null) ? text.Length : 0);
			if (text == null || text == string.Empty)
			{
				return false;
			}
			// Case-insensitive plain search upper-cases both the text and each line. Regex
			// searches keep the case and rely on their own options.
			bool ignoreCase = (options & SearchOptions2.MatchCase) == 0 && regex == null;
			if (ignoreCase)
			{
				text = text.ToUpper();
			}
			string line = null;
			int wordStart = 0;
			int wordEnd = 0;
			if ((options & SearchOptions2.Wrap) != 0)
			{
				if (regex == null || (regex.Options & RegexOptions.Multiline) == RegexOptions.None)
				{
					// A start below the last line is clamped to the last line.
					position.Y = System.Math.Min(position.Y, source.Count - 1);
					while (position.Y >= 0)
					{
						line = source.NameAt(position.Y);
						// A line is searched only if something lies left of the column. An empty
						// line at column 0 is still tried with a regex, so patterns that match
						// empty text can succeed.
						if (position.X > 0 || (line == string.Empty && position.X == 0 && regex != null))
						{
							if (ignoreCase)
							{
								line = line.ToUpper();
							}
							if (regex != null)
							{
								match = ((line == string.Empty) ? regex.Match(line) : regex.Match(line, System.Math.Min(position.X, line.Length)));
								if (match.Success)
								{
									length = match.Length;
									position.X = match.Index;
								}
								else
								{
									position.X = -1;
								}
							}
							else if (line != string.Empty)
							{
								// Searches backward starting one character before position.X.
								position.X = line.LastIndexOf(text, System.Math.Min(position.X - 1, line.Length - 1));
							}
							else
							{
								position.X = -1;
							}
							if (position.X >= 0 && (options & SearchOptions2.WholeWord) != 0 && !TextBuffer2.IsWholeWord(delimiters, line, position.X, length, ref wordStart, ref wordEnd))
							{
								// On a part-word hit, searching resumes on the same line just left
								// of the enclosing word. When wordStart is 0 this gives -1, and
								// the loop moves to the line above at its end.
								position.X = wordStart - 1;
								continue;
							}
							if (position.X >= 0)
							{
								return true;
							}
						}
						position.Y--;
						if (position.Y >= 0)
						{
							position.X = source.NameAt(position.Y).Length;
						}
					}
				}
				else
				{
					// source.get_FileName() supplies the separator string used for both offset
					// conversions.
					int offset = TextBuffer2.PointToOffset(source, position, source.get_FileName());
					string allText = source.g();
					match = regex.Match(allText, System.Math.Min(offset, allText.Length));
					// A zero-length regex match counts as not found.
					if (match.Success && match.Length > 0)
					{
						length = match.Length;
						position = TextBuffer2.OffsetToPoint(source, match.Index, source.get_FileName());
						return true;
					}
					return false;
				}
			}
			else
			{
				if (regex == null || (regex.Options & RegexOptions.Multiline) == RegexOptions.None)
				{
					while (position.Y < source.Count)
					{
						line = source.NameAt(position.Y);
						if (position.X < line.Length || (line == string.Empty && position.X == 0 && regex != null))
						{
							if (ignoreCase)
							{
								line = line.ToUpper();
							}
							// Clamps the start to the last character. For an empty line this gives
							// -1, which is why empty lines take the regex.Match(line) form.
							position.X = System.Math.Min(position.X, line.Length - 1);
							if (regex != null)
							{
								match = ((line == string.Empty) ? regex.Match(line) : regex.Match(line, position.X));
								if (match.Success)
								{
									length = match.Length;
									position.X = match.Index;
								}
								else
								{
									position.X = -1;
								}
							}
							else if (line != string.Empty)
							{
								position.X = line.IndexOf(text, position.X);
							}
							else
							{
								position.X = -1;
							}
							if (position.X >= 0 && (options & SearchOptions2.WholeWord) != 0 && !TextBuffer2.IsWholeWord(delimiters, line, position.X, length, ref wordStart, ref wordEnd))
							{
								// On a part-word hit, searching resumes at the end of the
								// enclosing word, or one past it if the hit already sat there, so
								// the loop always moves forward.
								position.X = ((position.X == wordEnd) ? (position.X + 1) : wordEnd);
								continue;
							}
							if (position.X >= 0)
							{
								return true;
							}
						}
						position.Y++;
						position.X = 0;
					}
				}
				else
				{
					int offset = TextBuffer2.PointToOffset(source, position, source.get_FileName());
					string allText = source.g();
					// A start at or past the end of the joined text returns false without running
					// the regex.
					if (offset < allText.Length)
					{
						match = regex.Match(allText, offset);
						if (match.Success && match.Length > 0)
						{
							length = match.Length;
							position = TextBuffer2.OffsetToPoint(source, match.Index, source.get_FileName());
							return true;
						}
					}
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Uses this buffer as the source and its own delimiter table for whole-word checks.
		/// </summary>
		public bool MatchAt(string text, SearchOptions2 options, Regex regex, ref Point position, out int length, out Match match)
		{
			return TextBuffer2.FindText(this, this.delimiterTable, text, options, regex, ref position, out length, out match);
		}

		public bool Text(string path)
		{
			return this.SaveAs(path, null);
		}

		bool ITextSink.WriteLine(string path)
		{
			return this.Text(path);
		}

		public bool SaveToPath(string path, ReadMode mode)
		{
			return this.SaveToPathWithEncoding(path, mode, null);
		}

		public bool SaveAs(string path, Encoding encoding)
		{
			return this.SaveToPathWithEncoding(path, ReadMode.Auto, encoding);
		}

		/// <summary>
		/// Creates or truncates the file and writes through SaveToWriter. NotifySaved is called
		/// only after writer and stream are disposed. Any exception, from opening or from writing,
		/// is logged and returned as false.
		/// </summary>
		public bool SaveToPathWithEncoding(string path, ReadMode mode, Encoding encoding)
		{
			bool result;
			try
			{
				Stream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
				try
				{
					StreamWriter writer = (encoding != null) ? new StreamWriter(stream, encoding) : new StreamWriter(stream);
					try
					{
						this.SaveToWriter(writer, mode);
					}
					finally
					{
						((IDisposable)writer).Dispose();
					}
				}
				finally
				{
					((IDisposable)stream).Dispose();
				}
				this.NotifySaved();
				result = true;
			}
			catch (Exception ex)
			{
				ErrorLog.Write(ex);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Clears the owner's history and marks it saved unless its edit flags include
		/// ChangeFlags.Moved. Modified is cleared either way. Without an owner, nothing happens.
		/// </summary>
		public void NotifySaved()
		{
			if (this.owner != null)
			{
				if ((this.owner.EditFlags() & ChangeFlags.Moved) == 0)
				{
					this.owner.ClearHistory();
					this.owner.MarkSaved();
				}
				((IEditorModes)this.owner).Modified = false;
			}
		}

		void IDocumentNodes.Compact()
		{
			this.NotifySaved();
		}

		public bool SaveToWriter(TextWriter writer)
		{
			return this.SaveToWriter(writer, ReadMode.Auto);
		}

		public bool SaveToWriter(TextWriter writer, ReadMode mode)
		{
			// DocumentIO gets the formatter if one is set, otherwise the owner's document
			// language, otherwise null.
			DocumentIO io = new DocumentIO((this.formatter != null) ? this.formatter : ((this.owner != null) ? this.owner.DocumentLanguage() : null), this, mode);
			return io.Save(writer);
		}

		public bool Save(Stream stream)
		{
			return this.Save(stream, null);
		}

		public bool Save(Stream stream, Encoding encoding)
		{
			return this.SaveToStreamWithEncoding(stream, ReadMode.Auto, encoding);
		}

		public bool SaveToStream(Stream stream, ReadMode mode)
		{
			return this.SaveToStreamWithEncoding(stream, mode, null);
		}

		public bool SaveToStreamWithEncoding(Stream stream, ReadMode mode, Encoding encoding)
		{
			// Disposing the StreamWriter afterwards also closes the caller's stream.
			TextWriter textWriter = (encoding != null) ? new StreamWriter(stream, encoding) : new StreamWriter(stream);
			bool result;
			try
			{
				result = this.SaveToWriter(textWriter, mode);
			}
			finally
			{
				((IDisposable)textWriter).Dispose();
			}
			return result;
		}

		/// <summary>
		/// True for any separator other than the default CRLF.
		/// </summary>
		public bool HasCustomLineSeparator()
		{
			return this.lineSeparator != "\r\n";
		}

		[SpecialName]
		public string LineSeparator()
		{
			return this.lineSeparator;
		}

		string IFileCollection.get_FileName()
		{
			return this.LineSeparator();
		}

		[SpecialName]
		public void LineSeparator(string value)
		{
			this.lineSeparator = value;
		}

		void IFileCollection.set_FileName(string value)
		{
			this.LineSeparator(value);
		}

		public bool LoadFile(string path)
		{
			return this.LoadFile(path, null);
		}

		bool ITextSource.ReadLine(string path)
		{
			return this.LoadFile(path);
		}

		bool ITextSource.Load(string path, Encoding encoding)
		{
			return LoadFile(path, encoding);
		}

		/// <summary>
		/// Opens the file for reading while letting others read and write it. Exceptions are logged
		/// and returned as false. A failure after NameList leaves whatever lines were already read.
		/// </summary>
		public bool LoadFile(string path, Encoding encoding)
		{
			bool result;
			try
			{
				Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				try
				{
					StreamReader reader = (encoding != null) ? new StreamReader(stream, encoding) : new StreamReader(stream);
					try
					{
						this.LoadFromReader(reader);
					}
					finally
					{
						((IDisposable)reader).Dispose();
					}
				}
				finally
				{
					((IDisposable)stream).Dispose();
				}
				result = true;
			}
			catch (Exception ex)
			{
				ErrorLog.Write(ex);
				result = false;
			}
			return result;
		}

		public bool LoadFromReader(TextReader reader)
		{
			if (this.owner != null)
			{
				((IBufferView)this.owner).FindBufferIndex(TokenKind.Update);
			}
			this.get_TokenCount();
			try
			{
				this.NameList();
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					this.HasName(this.TrimLine(line));
				}
				if (this.owner != null)
				{
					IBufferView view = (IBufferView)this.owner;
					view.SetBufferSource(view.BufferSource() | PaintFlags.Flag2);
					((TextEditor)this.owner).SetDirtyFrom(0);
				}
				this.Slice(0, int.MaxValue);
			}
			finally
			{
				this.EndUpdate();
				if (this.owner != null)
				{
					this.owner.EndUpdate();
				}
			}
			return true;
		}

		public bool Load(Stream stream)
		{
			return this.Load(stream, null);
		}

		public bool Load(Stream stream, Encoding encoding)
		{
			TextReader textReader = (encoding != null) ? new StreamReader(stream, encoding) : new StreamReader(stream);
			bool result;
			try
			{
				result = this.LoadFromReader(textReader);
			}
			finally
			{
				((IDisposable)textReader).Dispose();
			}
			return result;
		}

		/// <summary>
		/// Computes the first stop strictly after position. Past the last configured stop, the last
		/// interval repeats, or the single stop's value when only one is set. Before it, the first
		/// greater stop is taken. With stops {4}: position 5 gives 4 + (1/4 + 1) * 4 = 8, and
		/// position 2 gives 4. With stops {4,10}: position 11 gives 10 + 6 = 16.
		/// </summary>
		private int CalculateTabStop(int position)
		{
			int count = this.tabStops.Length;
			if (count == 0)
			{
				return (position / EditorDefaults.DefaultTabCount + 1) * EditorDefaults.DefaultTabCount;
			}
			int distance = position - this.tabStops[count - 1];
			int step = 0;
			if (distance >= 0)
			{
				if (count == 1)
				{
					step = this.tabStops[0];
				}
				else
				{
					step = this.tabStops[count - 1] - this.tabStops[count - 2];
				}
				return this.tabStops[count - 1] + (distance / step + 1) * step;
			}
			step = 0;
			// Ends because the last stop is greater than position on this path.
			while (position >= this.tabStops[step])
			{
				step++;
			}
			return this.tabStops[step];
		}

		/// <summary>
		/// Maps a display column, where each tab spans up to the next stop, back to a character
		/// index. shift collects the extra columns that tabs add before the column. With stops {4}
		/// and the text a, TAB, b, the tab spans columns 1 to 3. Column 4 gives 4 - 2 = 2 (the b),
		/// column 2 gives 1 (the tab), and column 0 gives 0.
		/// </summary>
		protected internal int IndexFromColumn(string text, int column, bool roundDown)
		{
			int position = 0;
			int tabWidth = 0;
			int shift = 0;
			string[] parts = text.Split(this.tabSeparators);
			for (int i = 0; i < parts.Length - 1; i++)
			{
				int length = parts[i].Length;
				// Width of the tab that ends this segment, from the segment's end to the next
				// stop.
				tabWidth = this.NextTabStop(position + length) - position - length;
				position += length + tabWidth;
				if (column < position)
				{
					// A column inside a tab maps to the tab character itself.
					if (position - column >= tabWidth)
					{
						break;
					}
					shift += tabWidth - (position - column);
					break;
				}
				else
				{
					// A tab wholly before the column is one character but tabWidth columns wide.
					shift += tabWidth - 1;
				}
			}
			return column - shift;
		}

		/// <summary>
		/// Covers width columns starting at column, with spaces only when useSpaces is set.
		/// Otherwise it uses as many whole tabs as fit, then spaces. With stops {4}, column 2 and
		/// width 7, tabs of 2 and 4 columns fit (6) and a third would reach 10, giving two tabs and
		/// one space.
		/// </summary>
		protected internal string CreateIndent(int width, int column, bool useSpaces)
		{
			if (useSpaces)
			{
				return new string(' ', width);
			}
			int filled = 0;
			int tabCount = 0;
			while (filled < width)
			{
				int tabWidth = this.NextTabStop(column) - column;
				if (filled + tabWidth > width)
				{
					break;
				}
				filled += tabWidth;
				column += tabWidth;
				tabCount++;
			}
			return new string('\t', tabCount) + new string(' ', width - filled);
		}

		/// <summary>
		/// Replaces each tab with spaces up to the next stop, counted from the text start. With
		/// updateMap, map must have one entry per original character. It is rebuilt so that each
		/// expanded tab's columns copy the tab's entry and other characters keep theirs at their
		/// new columns. Text without tabs leaves both unchanged.
		/// </summary>
		protected internal void ExpandTabsInText(ref string text, ref short[] map, bool updateMap)
		{
			if (text == null || text == string.Empty || text.IndexOf('\t') < 0)
			{
				return;
			}
			// Shared scratch builder, emptied at the start of each call.
			this.tabBuilder.Length = 0;
			int position = 0;
			int tabWidth = 0;
			bool first = true;
			string[] parts = text.Split(this.tabSeparators);
			foreach (string part in parts)
			{
				if (first)
				{
					this.tabBuilder.Append(part);
					first = false;
					position = part.Length;
				}
				else
				{
					tabWidth = this.NextTabStop(position) - position;
					this.tabBuilder.Append(new string(' ', tabWidth));
					this.tabBuilder.Append(part);
					position += part.Length + tabWidth;
				}
			}
			text = this.tabBuilder.ToString();
			if (updateMap)
			{
				short[] newMap = new short[text.Length];
				position = 0;
				int sourcePosition = 0;
				tabWidth = 0;
				first = true;
				foreach (string part in parts)
				{
					if (first)
					{
						first = false;
						position = part.Length;
						sourcePosition = position;
						if (position != 0)
						{
							Array.Copy(map, 0, newMap, 0, position);
						}
					}
					else
					{
						tabWidth = this.NextTabStop(position) - position;
						for (int k = position; k < position + tabWidth; k++)
						{
							// sourcePosition is the tab's index in the original text, so all of
							// its columns take its attributes.
							newMap[k] = map[sourcePosition];
						}
						// Flags the middle column of the expanded tab, for example offset 2 of a
						// four-column tab.
						EditorBuffer.SetAttributes(ref newMap, position + tabWidth / 2, 1, LayoutFlags.Flag2, true);
						int partLength = part.Length;
						Array.Copy(map, sourcePosition + 1, newMap, position + tabWidth, partLength);
						position += partLength + tabWidth;
						// Steps past the segment and the tab that preceded it in the original
						// text.
						sourcePosition += partLength + 1;
					}
				}
				map = newMap;
			}
		}

		public string IsInRange(int width, int column)
		{
			return this.CreateIndent(width, column, this.useSpaces);
		}

		string ITextBuffer.Slice(int width, int column)
		{
			return this.IsInRange(width, column);
		}

		/// <summary>
		/// Extends the cache up to position on demand, then reads it. int.MaxValue is returned
		/// unchanged, so no cache of that size is built. Position must be non-negative.
		/// </summary>
		public int NextTabStop(int position)
		{
			if (position == int.MaxValue)
			{
				return position;
			}
			for (int i = this.tabPositions.Count; i <= position; i++)
			{
				this.tabPositions.Add(this.CalculateTabStop(i));
			}
			return (int)this.tabPositions[position];
		}

		int ITextBuffer.IndexOfChar(int position)
		{
			return this.NextTabStop(position);
		}

		/// <summary>
		/// Returns the stop at or before position. It walks back over positions that share the same
		/// next stop and returns the next stop of the first position before that run. With stops
		/// {4}, position 6 has next stop 8, positions 4 to 6 share it, and position 3 has 4, so the
		/// result is 4. Positions up to 3 give 0.
		/// </summary>
		public int PreviousTabStop(int position)
		{
			this.NextTabStop(position);
			int stop = (int)this.tabPositions[position];
			while (position > 0 && (int)this.tabPositions[position] == stop)
			{
				position--;
			}
			if (stop < 0 || position <= 0)
			{
				return 0;
			}
			return (int)this.tabPositions[position];
		}

		int ITextBuffer.LastIndexOfChar(int position)
		{
			return this.PreviousTabStop(position);
		}

		public string ExpandTabString(string text)
		{
			short[] map = null;
			this.ExpandTabsInText(ref text, ref map, false);
			return text;
		}

		string ITextBuffer.Extract(string text)
		{
			return this.ExpandTabString(text);
		}

		/// <summary>
		/// Converts a character index into a display column by expanding tabs in the text before
		/// it. Indexes past the end add one column each, and negative values pass through. With
		/// stops {4} and the text a, TAB, b: index 2 gives 4, and index 5 gives 5 + 2 = 7.
		/// </summary>
		public int StartsWithAt(string text, int column)
		{
			if (column < 0)
			{
				return column;
			}
			int extra = column - text.Length;
			column = this.ExpandTabString(text.Substring(0, System.Math.Min(column, text.Length))).Length;
			if (extra <= 0)
			{
				return column;
			}
			return column + extra;
		}

		/// <summary>
		/// Inverse of StartsWithAt for columns inside the text.
		/// </summary>
		public int LastIndexOfText(string text, int column)
		{
			return this.IndexFromColumn(text, column, false);
		}

		/// <summary>
		/// A single stop makes stops repeat every DefaultTabCount columns.
		/// </summary>
		public virtual void ResetTabStops()
		{
			this.Indexes(new int[]
			{
				EditorDefaults.DefaultTabCount
			});
		}

		void IIndexState.Begin()
		{
			this.ResetTabStops();
		}

		public virtual void DisableExpandTabs()
		{
			this.IsDirty(false);
		}

		void IIndexState.End()
		{
			this.DisableExpandTabs();
		}

		[SpecialName]
		public int[] TabStops()
		{
			return this.tabStops;
		}

		int[] IIndexState.Indexes()
		{
			return this.TabStops();
		}

		[SpecialName]
		public void Indexes(int[] stops)
		{
			this.tabStops = new int[stops.Length];
			Array.Copy(stops, this.tabStops, stops.Length);
			this.tabPositions.Clear();
			int previous = 0;
			foreach (int stop in this.tabStops)
			{
				if (stop <= previous)
				{
					ErrorLog.Write(new Exception(string.Format(LocalizedStrings.InvalidTabStopsMessage, stops.ToString())));
				}
				previous = stop;
			}
		}

		[SpecialName]
		public bool ExpandTabs()
		{
			return this.useSpaces;
		}

		bool IIndexState.IsDirty()
		{
			return this.ExpandTabs();
		}

		[SpecialName]
		public void IsDirty(bool value)
		{
			this.useSpaces = value;
		}

		[SpecialName]
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void AddChangedHandler(EventHandler handler)
		{
			this.changed = (EventHandler)Delegate.Combine(this.changed, handler);
		}

		[SpecialName]
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void RemoveChangedHandler(EventHandler handler)
		{
			this.changed = (EventHandler)Delegate.Remove(this.changed, handler);
		}

		/// <summary>
		/// Rebuilds the lines from the strings in source in one batch; unlike SetText, it does not
		/// notify the owner.
		/// </summary>
		public void SetLines(IDocumentNodes source)
		{
			this.get_TokenCount();
			try
			{
				this.NameList();
				foreach (string text in source)
				{
					this.HasName(text);
				}
			}
			finally
			{
				this.EndUpdate();
			}
		}

		/// <summary>
		/// Fires changed only at depth 0 and then resets the pending range to -1.
		/// </summary>
		protected void RaiseChanged3()
		{
			if (this.updateCount == 0)
			{
				if (this.changed != null)
				{
					this.changed(this, EventArgs.Empty);
				}
				this.changeStart = -1;
				this.changeEnd = -1;
			}
		}

		/// <summary>
		/// Opens an update batch and returns the new depth. The pending range is reset only when
		/// going from depth 0 to 1. Each call needs a matching EndUpdate.
		/// </summary>
		public int get_TokenCount()
		{
			if (this.updateCount == 0)
			{
				this.changeStart = -1;
				this.changeEnd = -1;
			}
			this.updateCount++;
			return this.updateCount;
		}

		/// <summary>
		/// Closes one level. When the depth returns to 0, the changed event reports the accumulated
		/// range.
		/// </summary>
		public int EndUpdate()
		{
			this.updateCount--;
			this.RaiseChanged3();
			return this.updateCount;
		}

		public void AddChanged(IParseListener listener)
		{
			this.changed = (EventHandler)Delegate.Combine(this.changed, new EventHandler(listener.OnEvent));
		}

		/// <summary>
		/// Removing with a new delegate works because delegates compare equal by target and method.
		/// </summary>
		public void RemoveChanged(IParseListener listener)
		{
			this.changed = (EventHandler)Delegate.Remove(this.changed, new EventHandler(listener.OnEvent));
		}

		public void RaiseChanged()
		{
			this.RaiseChanged3();
		}

		[SpecialName]
		public int UpdateDepth()
		{
			return this.updateCount;
		}

		[SpecialName]
		public int ChangeStart()
		{
			return this.changeStart;
		}

		int IRowMetrics.RowHeight()
		{
			return this.ChangeStart();
		}

		[SpecialName]
		public void ChangeStart(int value)
		{
			this.changeStart = value;
		}

		[SpecialName]
		public int RowSpacing()
		{
			return this.changeEnd;
		}

		[SpecialName]
		public void ChangeEnd(int value)
		{
			this.changeEnd = value;
		}

		/// <summary>
		/// Builds the set from characters 0 to 32 followed by the given ones, for example 35
		/// entries for two characters, then refills the lookup table.
		/// </summary>
		private void InitDelimiters(char[] chars)
		{
			this.delimiters = new char[((chars != null) ? chars.Length : 0) + 32 + 1];
			for (int i = 0; i <= 32; i++)
			{
				this.delimiters[i] = (char)i;
			}
			if (chars != null)
			{
				for (int k = 0; k < chars.Length; k++)
				{
					this.delimiters[32 + k + 1] = chars[k];
				}
			}
			this.RebuildDelimiterTable();
		}

		private void RebuildDelimiterTable()
		{
			this.delimiterTable.Clear();
			foreach (char c in this.delimiters)
			{
				this.delimiterTable[c] = c;
			}
		}

		/// <summary>
		/// Finds the inclusive run around index of same-kind characters: delimiters if the
		/// character there is in a table, otherwise non-delimiters. An index equal to the length
		/// uses the last character. An empty text or a larger index returns false with both bounds
		/// at 0.
		/// </summary>
		protected internal bool FindWordBounds(string text, int index, out int start, out int end, Hashtable extraDelimiters)
		{
			int length = text.Length;
			start = 0;
			end = 0;
			if (text != string.Empty && index <= length)
			{
				if (index == length)
				{
					index--;
				}
				if (this.IsWordChar(text, index, extraDelimiters))
				{
					start = index;
					while (start > 0 && this.IsWordChar(text, start - 1, extraDelimiters))
					{
						start--;
					}
					end = index;
					while (end < length - 1 && this.IsWordChar(text, end + 1, extraDelimiters))
					{
						end++;
					}
				}
				else
				{
					start = index;
					while (start > 0 && !this.IsWordChar(text, start - 1, extraDelimiters))
					{
						start--;
					}
					end = index;
					while (end < length - 1 && !this.IsWordChar(text, end + 1, extraDelimiters))
					{
						end++;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// True when the character at index is in this buffer's delimiter table or in
		/// extraDelimiters.
		/// </summary>
		protected internal bool IsWordChar(string text, int index, Hashtable extraDelimiters)
		{
			char key = text[index];
			return this.delimiterTable.ContainsKey(key) || (extraDelimiters != null && extraDelimiters.ContainsKey(key));
		}

		public static bool ContainsCharAt(Hashtable table, string text, int index)
		{
			return table.ContainsKey(text[index]);
		}

		public bool IsDelimiterAt(string text, int index)
		{
			return this.delimiterTable.ContainsKey(text[index]);
		}

		bool ITextScanner.StartsWithAt(string text, int index)
		{
			return this.IsDelimiterAt(text, index);
		}

		public bool ReadRange(int lineIndex, int column)
		{
			return this.IsDelimiterAt(this.GetLineText(lineIndex), column);
		}

		bool ITextScanner.IsInRange(int lineIndex, int column)
		{
			return this.ReadRange(lineIndex, column);
		}

		public bool IsDelimiter(char c)
		{
			return this.delimiterTable.ContainsKey(c);
		}

		public bool FindSpan(string text, int index, out int start, out int end)
		{
			return this.FindWordBounds(text, index, out start, out end, null);
		}

		public bool FindSpanAt(int lineIndex, int column, out int start, out int end)
		{
			return this.FindSpan(this.GetLineText(lineIndex), column, out start, out end);
		}

		/// <summary>
		/// The run can be one of delimiters. An empty line gives the empty string.
		/// </summary>
		public string GetWord(int column, int lineIndex)
		{
			string text = this.GetLineText(lineIndex);
			int start;
			int end;
			if (this.FindSpan(text, column, out start, out end))
			{
				return text.Substring(start, end - start + 1);
			}
			return string.Empty;
		}

		string ITextScanner.ReadRange(int column, int lineIndex)
		{
			return this.GetWord(column, lineIndex);
		}

		public string GetWordAt(Point position)
		{
			return this.GetWord(position.X, position.Y);
		}

		string ITextScanner.ReadAt(Point position)
		{
			return this.GetWordAt(position);
		}

		/// <summary>
		/// Sets only the default punctuation, without the characters 0 to 32 that InitDelimiters
		/// adds.
		/// </summary>
		public void Rewind()
		{
			this.DelimiterChars(EditorDefaults.PunctuationChars.ToCharArray());
		}

		[SpecialName]
		public char[] Buffer()
		{
			return this.delimiters;
		}

		[SpecialName]
		public void DelimiterChars(char[] chars)
		{
			// Uses exactly the given characters, with no control characters added.
			this.delimiters = new char[chars.Length];
			Array.Copy(chars, this.delimiters, chars.Length);
			this.RebuildDelimiterTable();
		}

		void ITextScanner.Buffer(char[] chars)
		{
			this.DelimiterChars(chars);
		}

		[SpecialName]
		public string Text()
		{
			string result = string.Empty;
			char[] chars = this.Buffer();
			for (int i = 0; i < chars.Length; i++)
			{
				char c = chars[i];
				if (c > ' ')
				{
					result += c;
				}
			}
			return result;
		}

		[SpecialName]
		public void DelimiterString(string value)
		{
			this.InitDelimiters(value.ToCharArray());
		}

		void ITextScanner.Text(string value)
		{
			this.DelimiterString(value);
		}

		[SpecialName]
		public Hashtable CharTable()
		{
			return this.delimiterTable;
		}

		[SpecialName]
		public object RowHeight()
		{
			return new EditorOptions(this);
		}

		[SpecialName]
		public void RestoreMemento(object state)
		{
			((EditorOptions)state).Attach(this);
		}

		/// <summary>
		/// Line objects in document order, each cast to EditorBuffer when read.
		/// </summary>
		private ArrayList lines;

		/// <summary>
		/// Null for a standalone buffer; each owner call checks for it.
		/// </summary>
		private ITextDocument owner;

		private string lineSeparator = "\r\n";

		private IEditorView formatter;

		private int[] tabStops = new int[]
		{
			EditorDefaults.DefaultTabCount
		};

		private char[] tabSeparators = new char[]
		{
			'\t'
		};

		/// <summary>
		/// Nesting depth of update batches; change events fire only at 0.
		/// </summary>
		private int updateCount;

		private bool trimLines;

		private int enumIndex;

		private StringBuilder tabBuilder;

		/// <summary>
		/// Next-stop cache indexed by position, filled by NextTabStop and emptied when the stops
		/// change.
		/// </summary>
		private ArrayList tabPositions;

		private bool useSpaces;

		private EventHandler changed;

		/// <summary>
		/// Pending changed line range; -1 means nothing has been recorded since the last event.
		/// </summary>
		private int changeStart = -1;

		private int changeEnd = -1;

		private char[] delimiters;

		/// <summary>
		/// Holds the same characters as delimiters, as keys, for lookups.
		/// </summary>
		private Hashtable delimiterTable;
	}
}
