using System;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Variable names in scope while a query is translated; an inner scope hides an outer name.
  /// </summary>
  internal class SymbolTable
  {
    private readonly List<Dictionary<string, SymbolRef>> scopes = new List<Dictionary<string, SymbolRef>>();

    public void EnterScope()
    {
      scopes.Add(new Dictionary<string, SymbolRef>(StringComparer.OrdinalIgnoreCase));
    }

    public void ExitScope()
    {
      scopes.RemoveAt(scopes.Count - 1);
    }

    public void Add(string name, SymbolRef symbol)
    {
      scopes[scopes.Count - 1][name] = symbol;
    }

    /// <summary>
    /// The symbol of the innermost scope that has the name, or null.
    /// </summary>
    public SymbolRef Lookup(string name)
    {
      SymbolRef symbol;
      for (int i = scopes.Count - 1; i >= 0; i--)
        if (scopes[i].TryGetValue(name, out symbol))
          return symbol;
      return null;
    }
  }
}
