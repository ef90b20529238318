/*
 * A stateless IEditorController shared through the single Instance. It chooses the command-UI GUID
 * and the editor-type GUID by checking whether the window's document is an EdDocument. It never
 * handles a keyboard accelerator.
 */
using System;
using Devart.Shell;
using Devart.Shell.Vs;
using Microsoft.VisualStudio.OLE.Interop;

namespace Devart.EntityDeveloper.Vs
{
	internal class EmptyEditorController : IEditorController
	{
		internal static Guid EdDocumentEditor = new Guid("c99aea30-8e36-4515-b76f-496f5a48a6aa");
		internal static Guid OtherDocEditor = new Guid("907B68AE-8CA0-458C-9572-6E9C1572B3B9");

		private EmptyEditorController() { }

		public static readonly EmptyEditorController Instance = new EmptyEditorController();

		#region IEditorController Members

		public Guid GetCmdUIGuid(IDocumentWindow documentWindow)
		{
			if (documentWindow.Document is global::EntityDeveloper.NetShell.EdDocument)
				return Guids.EdDocumentUI;
			else
				return Guids.OtherDocUI;
		}

		public Guid GetEditorTypeGuid(IDocumentWindow documentWindow)
		{
			if (documentWindow.Document is global::EntityDeveloper.NetShell.EdDocument)
				return EdDocumentEditor;
			else
				return OtherDocEditor;
		}

		public bool TranslateAccelerator(IDocumentWindow documentWindow, MSG m, out Guid cmdSetId, out uint cmdId)
		{
			// Every message is reported as unhandled. The out values are still assigned, because
			// C# requires every out parameter to be set before the method returns.
			cmdSetId = Guid.Empty;
			cmdId = 0;
			return false;
		}

		#endregion

	}

}
