/*
 * A table or column alias that keeps its original Name and a changeable Alias, which WriteTo
 * prints as a quoted identifier. When NeedsRename is set, the first WriteTo picks a free alias
 * using the context's AliasCounters and then clears the flag, so later writes print the same
 * alias.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Represents a column or table alias in a generated statement
  /// </summary>
  internal class TableAlias : ISqlNode
  {
    private Dictionary<string, TableAlias> childColumns;
    private string name;
    private bool needsRename;
    private string alias;
    private bool isVisible;
    private bool isExcluded;
    private DbExpression2 source;

    /// <summary>
    /// This form has no child columns and starts invisible.
    /// </summary>
    public TableAlias(string name, DbExpression2 source) : this(name, source, null, false)
    {
    }

    /// <summary>
    /// This form takes the given child dictionary as is, with its own comparer, and starts visible.
    /// </summary>
    public TableAlias(string name, DbExpression2 source, Dictionary<string, TableAlias> childColumns) : this(name, source, childColumns, true)
    {
    }

    private TableAlias(string name, DbExpression2 source, Dictionary<string, TableAlias> childColumns, bool isVisible)
    {
      this.name = name;
      this.alias = name;
      this.Source = source;
      this.childColumns = childColumns;
      this.IsVisible = isVisible;
    }

    public bool IsExcluded
    {
      get { return this.isExcluded; }
      set { this.isExcluded = value; }
    }

    public void WriteTo(IndentedSqlWriter writer, IMetadataContext context)
    {
      if (this.NeedsRename)
      {
        int counter;
        // An alias not yet in the counters is kept as is and only registered.
        if (context.AliasCounters.TryGetValue(this.Alias, out counter))
        {
          string newAlias;
          do
          {
            // Example: Alias "T" with counter 0 tries "T1", then "T2" if "T1" is taken; the last
            // number is stored back under "T".
            counter++;
            newAlias = this.Alias + counter.ToString(CultureInfo.InvariantCulture);
          } while (context.AliasCounters.ContainsKey(newAlias));
          context.AliasCounters[this.Alias] = counter;
          // If the numbered alias exceeds a positive MaxIdentifierLength, the first free name of
          // the form "R1", "R2" and so on is used instead.
          if (context.MaxIdentifierLength > 0 && newAlias.Length > context.MaxIdentifierLength)
          {
            counter = 0;
            do
            {
              counter++;
              newAlias = "R" + counter.ToString(CultureInfo.InvariantCulture);
            } while (context.AliasCounters.ContainsKey(newAlias));
          }
          this.Alias = newAlias;
        }
        // Registers the chosen alias so that no other alias renamed later takes it.
        context.AliasCounters[this.Alias] = 0;
        this.NeedsRename = false;
      }
      writer.Write(context.Quoter.QuoteIdentifier(this.Alias));
    }

    internal Dictionary<string, TableAlias> ChildColumns
    {
      get
      {
        if (this.childColumns == null)
        {
          // A dictionary created here ignores case with ordinal comparison.
          this.childColumns = new Dictionary<string, TableAlias>(StringComparer.OrdinalIgnoreCase);
        }
        return this.childColumns;
      }
    }

    /// <summary>
    /// Denotes the original name
    /// </summary>
    public string Name
    {
      get { return this.name; }
    }

    internal bool NeedsRename
    {
      get { return this.needsRename; }
      set { this.needsRename = value; }
    }

    public string Alias
    {
      get { return this.alias; }
      set { this.alias = value; }
    }

    internal bool IsVisible
    {
      get { return this.isVisible; }
      set { this.isVisible = value; }
    }

    internal DbExpression2 Source
    {
      get { return this.source; }
      set { this.source = value; }
    }
  }
}
