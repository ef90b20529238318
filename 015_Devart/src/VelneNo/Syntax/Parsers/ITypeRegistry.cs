namespace VelneNo.Syntax.Parsers
{
  using System;
  using System.Collections;
  using System.Reflection;

  /// <summary>
  /// Adds name-keyed registration, assembly loading and cache control to ISyntaxEditor. TypeCache and
  /// NameIndex are non-generic Hashtables, so lookups return object and need casts.
  /// </summary>
  internal interface ITypeRegistry : ISyntaxEditor
  {
    void RemoveValue(string name);

    bool ContainsValue(string name);

    void SetValue(string name, object value);

    bool ContainsKey(string name);

    void RegisterType(string name, Type type);

    void RegisterTypeWithFlag(string name, Type type, bool flag);

    bool IsRegistered(string name);

    void LoadAssembly(Assembly assembly);

    bool HasTypeName(string name);

    bool ScanAssembly(Assembly assembly, bool flag);

    bool TryResolve(string name, bool flag);

    void Clear();

    void Reset();

    void AddType(Type type);

    void RemoveType(Type type);

    void ClearCache();

    void ClearTypes();

    void Refresh();

    void Flush();

    Hashtable TypeCache { get; }

    Hashtable NameIndex { get; }

    IList TypeList { get; }

    IList AssemblyList { get; }
  }
}
