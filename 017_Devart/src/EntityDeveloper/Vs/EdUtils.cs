/*
 * Static Visual Studio helpers used around generation: a null-argument guard, opening a file in a
 * specific editor, clearing the read-only flag, and checking files out of source control.
 * CheckoutFile and CleanReadOnlyAttribute are combined to make a file writable before it is
 * rewritten.
 */
using System;
using Devart.Shell;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using EntityDeveloper;
using EntityDeveloper.SourceControl;

namespace Devart.EntityDeveloper.Vs
{
  internal static class EdUtils
  {
    /// <summary>
    /// Throws ArgumentNullException carrying the given name; it does nothing for any non-null
    /// value.
    /// </summary>
    public static void CheckArgumentNull(object argument, string argumentName)
    {
      if (argument == null)
        throw new ArgumentNullException(argumentName);
    }

    /// <summary>
    /// Opens the file in the editor identified by the fixed GUID, using the primary logical view
    /// and the caption "New". It throws when the service provider has no IVsUIShellOpenDocument.
    /// </summary>
    public static void CreateVsDocument(string fileName, IServiceProvider serviceProvider)
    {
      ((ILaysenseInfo)EdProductInfo.Instance).ValidateLaysense(10);
      IVsUIShellOpenDocument solutionExplorerOpenDocumentShell = serviceProvider.GetService(typeof(IVsUIShellOpenDocument)) as IVsUIShellOpenDocument;
      // The name reported in the exception is "shellOpenDocument", not the local variable's name.
      CheckArgumentNull(solutionExplorerOpenDocumentShell, "shellOpenDocument");

      string filePath = fileName;
      string documentTitle = "New";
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

      // The window is shown only when the call hands back a frame.
      if (documentFrame != null)
        documentFrame.Show();
    }

    internal static void CleanReadOnlyAttribute(string fileName)
    {
      ModelUtils.CleanReadOnlyAttribute(fileName);
    }

    /// <summary>Checks the file out of the solution's source control when it is under it and not yet checked out.</summary>
    internal static void CheckoutFile(string fileName)
    {
      // Each lookup in this chain may give null, and any missing link skips checkout silently. An
      // exception is thrown only when the file is under source control, is not checked out, and
      // CheckOutItem returns false.
      IServiceProvider sp = EntityDeveloperPackage.DefaultServiceProvider;
      EnvDTE.DTE dte = sp == null ? null : sp.GetService(typeof(EnvDTE.DTE)) as EnvDTE.DTE;
      EnvDTE.SourceControl scc = dte == null ? null : dte.SourceControl;
      if (scc != null && scc.IsItemUnderSCC(fileName) && !scc.IsItemCheckedOut(fileName) && !scc.CheckOutItem(fileName))
        throw new EdSourceControlException("File '" + fileName + "' cannot be checked out.");
    }

    /// <summary>Makes the configuration file writable (checked out, not read-only) so that it is written afresh.</summary>
    internal static void StopCachingSQLAuthenticationSecureInformation(string fileName)
    {
      // Checkout runs first, so a file under source control goes through it. Clearing the
      // attribute then also covers files that are not under source control.
      CheckoutFile(fileName);
      CleanReadOnlyAttribute(fileName);
    }
  }

}
