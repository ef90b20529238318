using System;
using Devart.Shell;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using EntityDeveloper;

namespace Devart.EntityDeveloper.Vs
{
  internal static class EdUtils
  {
    public static void CheckArgumentNull(object argument, string argumentName)
    {
      if (argument == null)
        throw new ArgumentNullException(argumentName);
    }

    public static void CreateVsDocument(string fileName, IServiceProvider serviceProvider)
    {
      ((ILaysenseInfo)EdProductInfo.Instance).ValidateLaysense(10);
      IVsUIShellOpenDocument solutionExplorerOpenDocumentShell = serviceProvider.GetService(typeof(IVsUIShellOpenDocument)) as IVsUIShellOpenDocument;
      CheckArgumentNull(solutionExplorerOpenDocumentShell, "shellOpenDocument");

      string filePath = fileName;
      string documentTitle = "New";
      // Opens the file in the specific editor with this GUID instead of the default one for the
      // file type.
      Guid documentTypeEditor = new Guid("D1C89D2C-11E3-450e-89A0-52F033B04DAC");
      Guid logicalView = VSConstants.LOGVIEWID_Primary;
      IVsUIHierarchy uiHierarchy;
      uint itemID;
      IVsWindowFrame documentFrame;
      Microsoft.VisualStudio.OLE.Interop.IServiceProvider provider;
      solutionExplorerOpenDocumentShell.OpenDocumentViaProjectWithSpecific(
        filePath,
        (uint)__VSSPECIFICEDITORFLAGS.VSSPECIFICEDITOR_DoOpen,
        ref documentTypeEditor,
        documentTitle,
        ref logicalView,
        out provider,
        out uiHierarchy,
        out itemID,
        out documentFrame);

      // The frame may be null when opening fails; it is shown only when one exists.
      if (documentFrame != null)
        documentFrame.Show();
    }

    internal static void CleanReadOnlyAttribute(string fileName)
    {
      ModelUtils.CleanReadOnlyAttribute(fileName);
    }
  }

}
