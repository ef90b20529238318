/*
 * Combines the file-saving and text-sink roles with a get and set source path.
 */
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	internal interface IDocumentSource : IFileSaver, ITextSink
	{
		string get_SourcePath();

		void set_SourcePath(string value);
	}
}
