using System;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  /// <summary>
  /// The symbol of a join: one name over several extents, each reached by its own name.
  /// </summary>
  internal class JoinSymbol : SymbolRef
  {
    private readonly Dictionary<string, SymbolRef> nameToExtent = new Dictionary<string, SymbolRef>(StringComparer.CurrentCultureIgnoreCase);

    public JoinSymbol(string name, ExpressionNode expression, List<SymbolRef> extents)
      : base(name, expression)
    {
      ExtentList = new List<SymbolRef>(extents.Count);
      foreach (SymbolRef extent in extents)
      {
        ExtentList.Add(extent);
        nameToExtent[extent.Name] = extent;
      }
      FlattenedExtentList = new List<SymbolRef>();
      ColumnList = new List<SymbolRef>();
    }

    public List<SymbolRef> ExtentList { get; private set; }

    /// <summary>
    /// Every extent of the join and of the joins nested in it.
    /// </summary>
    public List<SymbolRef> FlattenedExtentList { get; set; }

    /// <summary>
    /// The select list of a join wrapped in a subquery.
    /// </summary>
    public List<SymbolRef> ColumnList { get; set; }

    public Dictionary<string, SymbolRef> NameToExtent
    {
      get { return nameToExtent; }
    }

    public bool IsNestedJoin { get; set; }
  }
}
