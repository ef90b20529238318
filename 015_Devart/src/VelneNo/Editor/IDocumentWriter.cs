using System.IO;

namespace VelneNo.Editor
{
	/// <summary>
	/// Save, export and stream output for a document.
	/// </summary>
	internal interface IDocumentWriter
	{
		void Save();

		void SaveAs();

		void WriteToStream(Stream stream);

		void WriteToWriter(TextWriter writer);

		void WriteToPath(string path);

		void WriteStreamCopy(Stream stream);

		void ReadFromReader(TextReader reader);

		void ExportToPath(string path);

		void set_AutoSave(bool value);

		void set_Backup(bool value);

		/// <summary>
		/// Returns an array of IPrintLayout; callers should handle an empty result.
		/// </summary>
		IPrintLayout[] GetPages();
	}
}
