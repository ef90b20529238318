using System;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  /// <summary>
  /// A scope stack to look for aliases.
  /// Implemented as a list so that we can push/pop
  /// when opening/closing scopes.
  /// </summary>
  internal class ScopeStack
  {
    /// <summary>
    /// Adds a new mapping to the current scope
    /// </summary>
    internal void Add(string inputVar, TableAlias s)
    {
      // Requires at least one pushed scope, or the index is -1. Defining an existing name in the
      // same scope replaces it.
      this.scopes[this.scopes.Count - 1][inputVar] = s;
    }

    /// <summary>
    /// Opens a new scope by adding a new dictionary datastructure
    /// </summary>
    internal void BeginScope()
    {
      // Names match ignoring case under the current culture.
      this.scopes.Add(new Dictionary<string, TableAlias>(StringComparer.CurrentCultureIgnoreCase));
    }

    /// <summary>
    /// Closes the current scope by deleting the last dictionary..
    /// </summary>
    internal void EndScope()
    {
      // Popping with no scope left throws.
      this.scopes.RemoveAt(this.scopes.Count - 1);
    }

    /// <summary>
    /// Gets the alias given a var name. we iterate through each dictionary starting from the inner most
    /// scope
    /// </summary>
    internal TableAlias Lookup(string inputVar)
    {
      // The innermost scope is searched first, so inner definitions shadow outer ones. An unknown
      // name returns null.
      for (int i = this.scopes.Count - 1; i >= 0; i--)
      {
        if (this.scopes[i].ContainsKey(inputVar))
        {
          return this.scopes[i][inputVar];
        }
      }
      return null;
    }

    private List<Dictionary<string, TableAlias>> scopes = new List<Dictionary<string, TableAlias>>();
  }
}
