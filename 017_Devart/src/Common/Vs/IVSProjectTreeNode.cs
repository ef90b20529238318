namespace Devart.Common.Vs
{
  /// <summary>
  /// A node of a project's tree as a language service gives it (the node of an open document).
  /// </summary>
  internal interface IVSProjectTreeNode
  {
  }
}
