/*
 * Holds an editor's text together with a parallel array of 16-bit cells, one per character, whose
 * high byte stores LayoutFlags bits. It also holds a style value and a caret line and column. The
 * interface members forward to the public getters and setters. Replacing the text with a different
 * string reallocates the cells, so attributes set earlier are lost.
 */
using VelneNo.Common;

namespace VelneNo.Editor
{
	internal class EditorBuffer : IEditorSource
	{
		private string text;

		private int caretLine;

		private int caretColumn;

		private FileFlags style;

		private short[] cells;

		public EditorBuffer(string text)
		{
			this.SetText2(text);
		}

		public static void SetAttributes(ref short[] cells, int start, int count, LayoutFlags flags, bool set)
		{
			// Indices start to start+count-1 must lie inside the array. Each cell keeps its low
			// byte, and only its high byte is changed. For example, cell 0x0341 with flags 0x04
			// set becomes 0x0741, and with 0x02 cleared it becomes 0x0141.
			for (int i = start; i < start + count; i++)
			{
				int num = cells[i];
				byte b = (byte)flags;
				byte hi = (byte)(set ? ((byte)(num >> 8) | b) : ((byte)(num >> 8) & ~b));
				cells[i] = (short)((byte)num | (hi << 8));
			}
		}

		public void SetAttributeRange(int start, int count, LayoutFlags flags, bool set)
		{
			EditorBuffer.SetAttributes(ref cells, start, count, flags, set);
		}

		public void GetAttribute(int index, out LayoutFlags flags)
		{
			int num = cells[index];
			flags = (LayoutFlags)(num >> 8);
		}

		public static string[] SetText(string value)
		{
			// Null or empty input gives an empty array.
			if (value == null || !(value != string.Empty))
			{
				return new string[0];
			}
			// Each CRLF pair becomes a single carriage return before the split. The int.MaxValue
			// count puts no limit on the number of pieces.
			return value.Replace("\r\n", '\r'.ToString()).Split(Palette.LineBreakChars, int.MaxValue);
		}

		public virtual string GetText()
		{
			return this.text;
		}

		public virtual void SetText2(string value)
		{
			// Assigning an equal string keeps the existing cells. Constructing with null leaves
			// cells null because the comparison finds no change.
			if (this.text != value)
			{
				this.text = value;
				// The new array is all zero, so every character starts with no flags.
				this.cells = new short[this.text.Length];
			}
		}

		void IEditorSource.SetText(string value)
		{
			this.SetText2(value);
		}

		string IEditorSource.a()
		{
			return this.GetText();
		}

		void IEditorSource.a(short[] value)
		{
			this.SetCells(value);
		}

		short[] IEditorSource.b()
		{
			return this.GetCells();
		}

		public short[] GetCells()
		{
			return this.cells;
		}

		public void SetCells(short[] value)
		{
			// Stores the given array itself, with no check that its length matches the text.
			this.cells = value;
		}

		public FileFlags GetStyle()
		{
			return this.style;
		}

		public void SetStyle(FileFlags value)
		{
			this.style = value;
		}

		public int GetCaretLine()
		{
			return this.caretLine;
		}

		public void SetCaretLine(int value)
		{
			this.caretLine = value;
		}

		public int GetCaretColumn()
		{
			return this.caretColumn;
		}

		public void SetCaretColumn(int value)
		{
			this.caretColumn = value;
		}
	}
}
