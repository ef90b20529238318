using System;

namespace Devart.Common.Design
{
  /// <summary>
  /// The IDE as the design-time tools see it: a source of the IDE's services.
  /// </summary>
  public interface IIde : IServiceProvider
  {
  }

  /// <summary>
  /// A project open in the IDE, as the wizards and tool windows use it.
  /// </summary>
  public interface IIdeProject
  {
    string Name { get; }

    /// <summary>Full paths of the files the project holds, folders included recursively.</summary>
    string[] GetFiles();

    void AddReference(string assemblyName);
  }
}
