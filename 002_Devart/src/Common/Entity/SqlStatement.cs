/*
 * Holds the clauses of a SELECT as fragment lists and prints them in SQL order. WriteSelect first
 * gathers the aliases already taken by ColumnFlags keys, using each composite column's
 * OutputColumns in its place. It then renames each column of Columns, or of FromSymbols when
 * Columns is null, whose Name clashes with a taken alias, using the counters in the context. After
 * that it writes SELECT, FROM and any non-empty WHERE, GROUP BY, HAVING and ORDER BY clauses.
 * Subclasses add text through WriteSelectHead and WriteSelectTail. The select list and FROM list
 * are created in the constructor, and the other lists are created on first access.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Devart.Common.Entity
{
  /// <summary>
  /// A SqlStatement represents a Select DML statement.
  /// </summary>
  internal abstract class SqlStatement : ISqlNode
  {
    private List<TableAlias> columns;
    private SqlFragmentList from;
    private List<TableAlias> fromSymbols;
    private List<TableAlias> fallbackColumns;
    private SqlFragmentList groupBy;
    private bool isDistinct;
    private bool requiresOrderBy;
    private SqlFragmentList orderBy;
    private Dictionary<TableAlias, bool> columnFlags;
    private Dictionary<string, TableAlias> columnsByName;
    private bool aliasesResolved;
    private SqlFragmentList selectClause;
    private SqlFragmentList where;
    private SqlFragmentList having;
    protected bool forceOrderBy;
    private IMetadataContext context;
    private List<ColumnMapping> parameters;

    public SqlStatement(IMetadataContext context)
    {
      this.context = context;
      this.selectClause = CreateFragmentList();
      this.from = CreateFragmentList();
      this.Parameters = new List<ColumnMapping>();
    }

    private SqlFragmentList CreateFragmentList()
    {
      return new SqlFragmentList(this.context);
    }

    /// <summary>
    /// Defines how the select statement should be printed
    /// </summary>
    public void WriteSelect(IndentedSqlWriter writer, IMetadataContext context)
    {
      // Stays null until a name is taken, and null means no alias is reserved yet.
      List<string> usedNames = null;
      if (this.columnFlags != null && 0 < this.columnFlags.Count)
      {
        // Only the keys are read here; the bool value in each entry plays no part in naming.
        foreach (TableAlias column in this.columnFlags.Keys)
        {
          CompositeColumn composite = column as CompositeColumn;
          if (composite != null)
          {
            foreach (TableAlias member in composite.OutputColumns)
            {
              if (usedNames == null)
                usedNames = new List<string>();
              usedNames.Add(member.Alias);
            }
            continue;
          }
          if (usedNames == null)
            usedNames = new List<string>();
          usedNames.Add(column.Alias);
        }
      }

      // Columns (the extents of a join) takes priority; otherwise the FROM symbols are checked.
      List<TableAlias> selectedColumns = this.Columns ?? this.fromSymbols;
      if (selectedColumns != null)
      {
        foreach (TableAlias column in selectedColumns)
        {
          // List.Contains compares case-sensitively. For example, if "ID" is taken and
          // ColumnNameCounters["ID"] is 0, the loop tries "ID1", then "ID2" if "ID1" is already a
          // key, and so on.
          if (usedNames != null && usedNames.Contains(column.Name))
          {
            string alias;
            int counter = context.ColumnNameCounters[column.Name];
            do
            {
              counter++;
              alias = column.Name + counter.ToString(CultureInfo.InvariantCulture);
            } while (context.ColumnNameCounters.ContainsKey(alias));
            // Storing the counter makes the next clash start after the last number used.
            // Registering the new alias with 0 keeps later columns from picking the same name.
            context.ColumnNameCounters[column.Name] = counter;
            column.Alias = alias;
            context.ColumnNameCounters[alias] = 0;
          }
          if (usedNames == null)
            usedNames = new List<string>();
          // The alias is added even when it was not renamed, so a later column in this list with
          // the same name is renamed too.
          usedNames.Add(column.Alias);
        }
      }

      // The level is raised for the statement body and lowered at the end, so the writer's level
      // is the same after the call as before it.
      writer.SetIndentLevel(writer.GetIndentLevel() + 1);

      writer.Write("SELECT ");
      if (this.IsDistinct)
      {
        writer.Write("DISTINCT ");
      }
      WriteSelectHead(writer, context);

      // An empty select list prints "*".
      if (this.selectClause == null || this.SelectClause.IsEmpty)
      {
        writer.Write("*");
      }
      else
      {
        this.SelectClause.WriteTo(writer, context);
      }

      writer.WriteLine();

      writer.Write("FROM ");
      this.From.WriteTo(writer, context);

      // The backing fields are tested instead of the properties, so printing never creates empty
      // lists on the side.
      if (this.where != null && !this.Where.IsEmpty)
      {
        writer.WriteLine();
        writer.Write("WHERE ");
        this.Where.WriteTo(writer, context);
      }

      if (this.groupBy != null && !this.GroupBy.IsEmpty)
      {
        writer.WriteLine();
        writer.Write("GROUP BY ");
        this.GroupBy.WriteTo(writer, context);
      }

      if (this.having != null && !this.Having.IsEmpty)
      {
        writer.WriteLine();
        writer.Write("HAVING ");
        this.Having.WriteTo(writer, context);
      }

      if (this.orderBy != null && !this.OrderBy.IsEmpty)
      {
        // A collected ORDER BY is written only when forceOrderBy or RequiresOrderBy is set;
        // otherwise it is left out of the SQL.
        if (this.forceOrderBy || this.RequiresOrderBy)
        {
          writer.WriteLine();
          writer.Write("ORDER BY ");
          this.OrderBy.WriteTo(writer, context);
        }
      }

      // Runs after ORDER BY, which is where a limit clause such as Oracle's OFFSET/FETCH must go.
      WriteSelectTail(writer, context);

      writer.SetIndentLevel(writer.GetIndentLevel() - 1);
    }

    /// <summary>
    /// Lets a statement be written wherever an ISqlNode is expected, such as inside another
    /// fragment list.
    /// </summary>
    void ISqlNode.WriteTo(IndentedSqlWriter writer, IMetadataContext context)
    {
      WriteSelect(writer, context);
    }

    protected virtual void WriteSelectHead(IndentedSqlWriter writer, IMetadataContext context)
    {
    }

    /// <summary>
    /// Defines any sql that should be printed after the entire select 
    /// statement (usually just for limit)
    /// </summary>
    protected virtual void WriteSelectTail(IndentedSqlWriter writer, IMetadataContext context)
    {
    }

    /// <summary>
    /// When null, WriteSelect renames and reserves the FromSymbols entries instead.
    /// </summary>
    internal List<TableAlias> Columns
    {
      get { return this.columns; }
      set { this.columns = value; }
    }

    /// <summary>
    /// Symbols of the FROM items in the order they were added (the generator's AddFromItem).
    /// </summary>
    internal List<TableAlias> FromSymbols
    {
      // Reading this property creates an empty list, and after that WriteSelect's fallback is no
      // longer null.
      get { return this.fromSymbols ?? (this.fromSymbols = new List<TableAlias>()); }
    }

    internal SqlFragmentList From
    {
      get { return this.from; }
    }

    internal List<TableAlias> FallbackColumns
    {
      get
      {
        if (this.fallbackColumns == null)
        {
          this.fallbackColumns = new List<TableAlias>();
        }
        return this.fallbackColumns;
      }
    }

    internal SqlFragmentList GroupBy
    {
      get
      {
        if (this.groupBy == null)
        {
          this.groupBy = CreateFragmentList();
        }
        return this.groupBy;
      }
    }

    internal SqlFragmentList Having
    {
      get
      {
        if (this.having == null)
        {
          this.having = CreateFragmentList();
        }
        return this.having;
      }
    }

    internal bool IsDistinct
    {
      get { return this.isDistinct; }
      set { this.isDistinct = value; }
    }

    internal bool RequiresOrderBy
    {
      get { return this.requiresOrderBy; }
      set { this.requiresOrderBy = value; }
    }

    public SqlFragmentList OrderBy
    {
      get
      {
        if (this.orderBy == null)
        {
          this.orderBy = CreateFragmentList();
        }
        return this.orderBy;
      }
    }

    /// <summary>
    /// Every key's alias, or each composite key's output aliases, is reserved before WriteSelect
    /// renames Columns.
    /// </summary>
    internal Dictionary<TableAlias, bool> ColumnFlags
    {
      get
      {
        if (this.columnFlags == null)
        {
          this.columnFlags = new Dictionary<TableAlias, bool>();
        }
        return this.columnFlags;
      }
    }

    internal Dictionary<string, TableAlias> ColumnsByName
    {
      get { return this.columnsByName; }
      set { this.columnsByName = value; }
    }

    internal bool AliasesResolved
    {
      get { return this.aliasesResolved; }
      set { this.aliasesResolved = value; }
    }

    internal SqlFragmentList SelectClause
    {
      get { return this.selectClause; }
    }

    public List<ColumnMapping> Parameters
    {
      get { return this.parameters; }
      set { this.parameters = value; }
    }

    internal SqlFragmentList Where
    {
      get
      {
        if (this.where == null)
        {
          this.where = CreateFragmentList();
        }
        return this.where;
      }
    }
  }
}
