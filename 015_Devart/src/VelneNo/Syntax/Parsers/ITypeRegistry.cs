namespace VelneNo.Syntax.Parsers
{
  using System;
  using System.Collections;
  using System.Reflection;

  /// <summary>
  /// Adds name-keyed registration, assembly loading and cache control to ISyntaxEditor. RegisteredTypes
  /// and NameIndex are non-generic Hashtables, so lookups return object and need casts.
  /// </summary>
  internal interface ITypeRegistry : ISyntaxEditor
  {
    void RemoveValue(string name);

    bool ContainsValue(string name);

    void SetValue(string name, object value);

    bool ContainsKey(string name);

    void RegisterType(string name, Type type);

    void RegisterTypeWithImport(string name, Type type, bool usens);

    bool UnregisterType(string name);

    void RegisterAssembly(Assembly assembly);

    bool LoadAssembly(string name);

    bool UnregisterAssembly(Assembly assembly, bool disposeTypes);

    bool UnregisterAssemblyByName(string name, bool disposeTypes);

    void RegisterLoadedAssemblies();

    void LoadDefaultAssemblies();

    void ExcludeType(Type type);

    void IncludeType(Type type);

    void ClearAssemblies();

    void ClearTypes();

    void Refresh();

    void Flush();

    Hashtable RegisteredTypes { get; }

    Hashtable NameIndex { get; }

    IList TypeList { get; }

    IList Assemblies { get; }
  }
}
