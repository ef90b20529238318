/*
 * A single shared editor controller, reached through Instance because the constructor is private,
 * that gives the shell the command UI and editor type GUIDs for a document window. Windows whose
 * document is an EdDocument get the EdDocument GUIDs, and every other window gets the
 * other-document GUIDs. It never translates accelerator keys.
 */
using System;
using Devart.Shell;
using Devart.Shell.Vs;
using Microsoft.VisualStudio.OLE.Interop;
using EnvDTE;
using EntityDeveloper.NetShell;
using Microsoft.VisualStudio.Shell;

namespace Devart.EntityDeveloper.Vs
{
  internal class EmptyEditorController : IEditorController
  {
    /// <summary>
    /// These are the GUIDs that GetEditorTypeGuid returns. They are static but not readonly, so any
    /// code in the assembly can reassign them.
    /// </summary>
    internal static Guid LinqContextUIGUID = new Guid("c99aea30-8e36-4515-b76f-496f5a48a6aa");
    internal static Guid OtherDocUIGUID = new Guid("907B68AE-8CA0-458c-9572-6E9C1572B3B9");
    public static readonly EmptyEditorController Instance = new EmptyEditorController();

    private EmptyEditorController()
    {
    }
    #region IEditorController Members

    public Guid GetCmdUIGuid(IDocumentWindow documentWindow)
    {
      if (documentWindow.Document is EdDocument)
        return Guids.EdDocumentUI;
      return Guids.OtherDocUI;
    }

    public Guid GetEditorTypeGuid(IDocumentWindow documentWindow)
    {
      if (documentWindow.Document is EdDocument)
        return LinqContextUIGUID;
      return OtherDocUIGUID;
    }

    /// <summary>
    /// This always reports the message as not translated, with an empty command set and command id
    /// zero.
    /// </summary>
    public bool TranslateAccelerator(IDocumentWindow documentWindow, MSG m, out Guid cmdSetId, out uint cmdId)
    {
      cmdSetId = Guid.Empty;
      cmdId = 0;
      return false;
    }

    #endregion
  }
}
