/*
 * Copies a document to or from a text stream in the format chosen at construction. Save and Load
 * each switch on that mode. Auto moves lines directly through the document object. The other three
 * modes create a writer or reader and hand it the editor, the document or stream, and the
 * TextWriter or TextReader.
 */
using System.IO;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	internal class DocumentIO
	{
		#region Instance variables
		private IEditorView _IEditor; // editor object
		private IDocumentNodes _ItsDocument; // document object
		private ReadMode _Itype;       // format type
		#endregion

		public DocumentIO
			(
			IEditorView editor
			, IDocumentNodes doc
			, ReadMode type
			)
		{
			_IEditor = editor;
			_ItsDocument = doc;
			_Itype = type;
		}
		/// <summary>
		/// Auto writes each buffer line followed by a line break and returns false, since no writer
		/// is created. The other modes return true once a writer is chosen, even when a null editor
		/// means nothing was written.
		/// </summary>
		public bool Save
			(
			TextWriter offsiteWriter
			)
		{
			DocumentWriter publisher = null;
			switch(_Itype)
			{
				case ReadMode.Auto: 
				{
					foreach(EditorBuffer line in _ItsDocument)
					{
						offsiteWriter.WriteLine(line.GetText());
					}
					break;
				}

				case ReadMode.Text: 
					publisher = new PlainTextWriter();
					break;

				case ReadMode.Binary: 
					publisher = new HtmlWriter();
					break;

				case ReadMode.Detect: 
					publisher = new RtfWriter();
					break;

			}
			if(publisher != null && _IEditor != null)
			{
				publisher.Write(
					_IEditor
					, _ItsDocument
					, offsiteWriter);
			}
			return (publisher != null);
		}

		public bool Load(
			TextReader myReader)
		{
			DocumentReader publisher = null;
			switch(_Itype)
			{
				// Auto requires the document to also implement ITextSource; the cast throws
				// otherwise.
				case ReadMode.Auto: 
				{
					((ITextSource)_ItsDocument).LoadFromReader(myReader);
					break;
				}

				case ReadMode.Text: 
					publisher = new PlainTextReader();
					break;

				case ReadMode.Binary: 
					publisher = new HtmlReader();
					break;

				case ReadMode.Detect: 
					publisher = new RtfReader();
					break;

			}
			if(publisher != null && _IEditor != null)
			{
				// The third argument is always null here. As in Save, the result reports only
				// whether a reader was chosen, not whether anything was read.
				publisher.Read(
					_IEditor
					, myReader
					, null);
			}
			return (publisher != null);
		}
	}
}
