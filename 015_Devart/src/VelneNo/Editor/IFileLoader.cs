/*
 * Loading contract where text comes from a path, a TextReader or a Stream under a ReadMode,
 * optionally with an explicit Encoding; each method returns a bool.
 */
using System.IO;
using System.Text;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	internal interface IFileLoader : ITextSource
	{
		bool LoadFromPath(string path, ReadMode mode);

		bool LoadFromPathWithEncoding(string path, ReadMode mode, Encoding encoding);

		bool LoadFromReader(TextReader reader, ReadMode mode);

		bool LoadFromStream(Stream stream, ReadMode mode);

		bool LoadFromStreamWithEncoding(Stream stream, ReadMode mode, Encoding encoding);
	}
}
