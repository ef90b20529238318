// Stand-in for Visual Studio's web site project automation (VsWebSite.Interop, not served): the web site
// project object and its items, as 017's project helpers name them.
using System.Runtime.InteropServices;

namespace VsWebSite
{
  /// <summary>The automation object of a web site project (Project.Object of such a project).</summary>
  [ComImport, Guid("70758CA4-91F8-46AD-80A7-73BC21BAE68B")]
  public interface VSWebSite
  {
    EnvDTE.Project Project { get; }
    AssemblyReferences References { get; }
  }

  [ComImport, Guid("2C264D34-7B6A-4D3A-9C0B-5C5E6A2B1F10")]
  public interface AssemblyReferences : System.Collections.IEnumerable
  {
    AssemblyReference AddFromGAC(string assemblyName);
  }

  [ComImport, Guid("A5C9D3E1-0C1B-4E38-9A5F-6E2B7D4C8A21")]
  public interface AssemblyReference
  {
    string Name { get; }
  }

  /// <summary>The automation object of an item of a web site project.</summary>
  [ComImport, Guid("8F05EC2B-3D0C-4A4B-8D6E-1E83B2A5B0C1")]
  public interface VSWebProjectItem
  {
  }
}
