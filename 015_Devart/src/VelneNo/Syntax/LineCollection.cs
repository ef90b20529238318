using System;
using System.Collections;
using System.IO;
using System.Text;

namespace VelneNo.Syntax
{
	/// <summary>
	/// Plain list of text lines that a tokenizer reads when no editor buffer is attached. The
	/// IFileCollection "file name" accessors carry the line break used to join the lines.
	/// </summary>
	internal class LineCollection : ArrayList, IFileCollection
	{
		private string newLine = Environment.NewLine;

		public string NameAt(int index)
		{
			return (string)this[index];
		}

		/// <summary>
		/// Replaces the lines with the lines of the text.
		/// </summary>
		public void ReadLine(string text)
		{
			Clear();
			LoadFromReader(new StringReader(text ?? string.Empty));
		}

		public string get_FileName()
		{
			return newLine;
		}

		public void set_FileName(string value)
		{
			newLine = value;
		}

		/// <summary>
		/// All lines joined with the line break.
		/// </summary>
		public string g()
		{
			return string.Join(newLine, (string[])ToArray(typeof(string)));
		}

		bool ITextSource.ReadLine(string path)
		{
			using (StreamReader reader = new StreamReader(path, true))
				return LoadFromReader(reader);
		}

		public bool LoadFromReader(TextReader reader)
		{
			Clear();
			string line;
			while ((line = reader.ReadLine()) != null)
				Add(line);
			return true;
		}

		public bool Load(string file, Encoding encoding)
		{
			using (StreamReader reader = encoding != null ? new StreamReader(file, encoding) : new StreamReader(file, true))
				return LoadFromReader(reader);
		}

		public bool Load(Stream stream)
		{
			return Load(stream, null);
		}

		public bool Load(Stream stream, Encoding encoding)
		{
			return LoadFromReader(encoding != null ? new StreamReader(stream, encoding) : new StreamReader(stream, true));
		}

		public bool WriteLine(string path)
		{
			using (StreamWriter writer = new StreamWriter(path))
				return SaveToWriter(writer);
		}

		public bool SaveToWriter(TextWriter writer)
		{
			writer.Write(g());
			writer.Flush();
			return true;
		}

		public bool Save(Stream stream, Encoding encoding)
		{
			return SaveToWriter(encoding != null ? new StreamWriter(stream, encoding) : new StreamWriter(stream));
		}
	}
}
