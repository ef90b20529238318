// Stand-in for Visual Studio's web site project interfaces as 016's type wrapper generator names them
// (namespace VsInterfaces): the web site project object, its item list and an item.
using System.Runtime.InteropServices;

namespace VsInterfaces
{
  /// <summary>Project.Object of a web site project.</summary>
  [ComImport, Guid("6C4C1F5A-2E53-4B5E-9D0B-34B2F1C8A0E1")]
  public interface IWebSiteObject
  {
    IWebSiteProjectItems ProjectItems { get; }
  }

  /// <summary>The top-level items of a web site project (indexed from 1).</summary>
  [ComImport, Guid("0B7B3A7E-5C1F-4C55-9E63-7F0F1A2D4B92")]
  public interface IWebSiteProjectItems
  {
    int Count { get; }
    IProjectItem Item(int index);
    EnvDTE.ProjectItem AddFolder(string name);
  }

  [ComImport, Guid("E4A3F7C2-8D19-4E0B-A6C5-2B9D0F3E7A14")]
  public interface IProjectItem
  {
    EnvDTE.ProjectItem ProjectItem { get; }
  }
}
