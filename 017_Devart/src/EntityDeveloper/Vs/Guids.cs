/*
 * Defines fixed GUID constants shared across the integration; EditorFactory picks EdDocumentUI or
 * OtherDocUI as a document's command UI.
 */
namespace Devart.EntityDeveloper.Vs
{
  using System;
  using System.Runtime.InteropServices;
  using Microsoft.VisualStudio;
  using Microsoft.VisualStudio.Shell;
  using Microsoft.Win32;
  using EnvDTE;
  using EnvDTE80;

  internal static class Guids
  {
    /// <summary>
    /// The string forms are const so they can be used where a compile-time constant is required;
    /// the Guid fields below are parsed from the same strings.
    /// </summary>
    public const string ModelExplorerGuidStr = "1AE700D5-5141-45fa-9782-A37E7A653D06";
    public const string DatabaseExplorerGuidStr = "4E5CF7E6-7F4B-49e2-8289-1A93380F6B36";
    public const string DiagramOverviewGuidStr = "D435D75B-53D4-43e3-8935-611CC217D606";

    public static readonly Guid guidEd_VsPkg = new Guid("F768FF79-B6CD-4d64-9D7D-0A44615D6DB3");
    public static readonly Guid guidEd_VsCmdSet = new Guid("B1FE80EE-5CFB-4cff-835A-404FFA2B97DE");

    /// <summary>
    /// EditorFactory returns this for EdDocumentUI documents and OtherDocUI for other
    /// IModelContainer documents.
    /// </summary>
    public static readonly Guid EdDocumentUI = new Guid("AF4D2A61-27DD-4539-9ABE-B7B118DA7969");
    public static readonly Guid OtherDocUI = new Guid("123431CA-9453-4664-A54C-BBFCBD39575F");

    public static readonly Guid ModelExplorer = new Guid(ModelExplorerGuidStr);
    public static readonly Guid DatabaseExplorer = new Guid(DatabaseExplorerGuidStr);
    public static readonly Guid DiagramOverview = new Guid(DiagramOverviewGuidStr);
  };
}
