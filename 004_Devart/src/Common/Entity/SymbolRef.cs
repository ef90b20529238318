using System;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  /// <summary>
  /// A name in the generated SQL: a FROM extent (table, subquery or join alias) or a column of one.
  /// Its text is settled when the SQL is written, so a column whose name clashes with another in
  /// the same select list is renamed then (Name1, Name2, ...).
  /// </summary>
  internal class SymbolRef : SqlFragment
  {
    private readonly Dictionary<string, SymbolRef> columns = new Dictionary<string, SymbolRef>(StringComparer.CurrentCultureIgnoreCase);
    private Dictionary<string, SymbolRef> outputColumns;
    private string newName;

    public SymbolRef(string name, ExpressionNode expression)
    {
      Name = name;
      newName = name;
      Expression = expression;
    }

    /// <summary>
    /// A derived table whose select list renamed its columns: references go to those symbols.
    /// </summary>
    public SymbolRef(string name, ExpressionNode expression, Dictionary<string, SymbolRef> outputColumns)
      : this(name, expression)
    {
      this.outputColumns = outputColumns;
      OutputColumnsRenamed = outputColumns != null;
    }

    public string Name { get; private set; }

    /// <summary>
    /// The expression whose rows or value this name stands for.
    /// </summary>
    public ExpressionNode Expression { get; private set; }

    /// <summary>
    /// The columns referenced through this extent, by name; a renamed source hands its own.
    /// </summary>
    public Dictionary<string, SymbolRef> Columns
    {
      get { return outputColumns ?? columns; }
    }

    public bool NeedsRenaming { get; set; }

    public bool OutputColumnsRenamed { get; set; }

    /// <summary>
    /// The symbol is written without an alias of its own (an extent whose FROM text names it).
    /// </summary>
    public bool OmitsAlias { get; set; }

    public virtual void WriteTo(IndentingWriter writer, SqlGenerator generator)
    {
      if (NeedsRenaming)
      {
        newName = UniqueName(generator);
        NeedsRenaming = false;
      }
      writer.Write(generator.GetTypeHelper().QuoteIdentifier(newName));
    }

    /// <summary>
    /// Name followed by the first number that no column or extent of the query uses, shortened to
    /// the server's identifier length.
    /// </summary>
    private string UniqueName(SqlGenerator generator)
    {
      Dictionary<string, int> counts = generator.GetNameCounts();
      Dictionary<string, int> extents = generator.GetSymbolNames();
      int count;
      counts.TryGetValue(Name, out count);
      string candidate;
      do
      {
        count++;
        string suffix = count.ToString(System.Globalization.CultureInfo.InvariantCulture);
        string stem = Name;
        if (generator.MaxIdentifierLength > 0 && stem.Length + suffix.Length > generator.MaxIdentifierLength)
          stem = stem.Substring(0, Math.Max(0, generator.MaxIdentifierLength - suffix.Length));
        candidate = stem + suffix;
      }
      while (counts.ContainsKey(candidate) || extents.ContainsKey(candidate));
      counts[Name] = count;
      counts[candidate] = 0;
      return candidate;
    }
  }
}
