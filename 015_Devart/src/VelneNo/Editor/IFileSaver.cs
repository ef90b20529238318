/*
 * Counterpart of the loader: saves to a path, a TextWriter or a Stream under a ReadMode,
 * optionally with an Encoding, and each method returns a bool.
 */
using System.IO;
using System.Text;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	internal interface IFileSaver : ITextSink
	{
		bool SaveToPath(string path, ReadMode mode);

		bool SaveToPathWithEncoding(string path, ReadMode mode, Encoding encoding);

		bool SaveToWriter(TextWriter writer, ReadMode mode);

		bool SaveToStream(Stream stream, ReadMode mode);

		bool SaveToStreamWithEncoding(Stream stream, ReadMode mode, Encoding encoding);
	}
}
