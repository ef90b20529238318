/*
 * Declares a three-value language enum whose default zero value is Undefined, plus internal
 * interfaces for reading namespaces, namespace filters, project tree nodes and web configuration.
 */
namespace Devart.Common.Vs
{
  public enum ClrLanguage
  {
    Undefined,
    CSharp,
    Vb
  }
  
  internal interface IVSLanguageService
  {
    IVSNamespaceNodeCollection GetNamespaces();
    IVSProjectTreeNode GetExtrinsicActiveDocumentNode(EnvDTE.ProjectItem item);
    System.Configuration.Configuration GetWebConfigurationFile();
    string GetNamespace();
  }

  internal interface IVSNamespaceNodeCollection
  {
    string[] GetNamespaceFilters();
    void SetNamespaceFilters(string namespaceFilters);
    IVSNamespaceNode[] GetNamespaceRootNodes();
  }

  internal interface IVSNamespaceNode
  {
    string Name {get; }
  }
}
