// Stand-in for EF Core 1.x's database model that a provider's IDatabaseModelFactory reads from the
// database (Microsoft.EntityFrameworkCore.Scaffolding.Metadata), the table selection the tools pass
// in, and the enums the model uses.
using System.Collections.Generic;

namespace Microsoft.EntityFrameworkCore.Migrations
{
  public enum ReferentialAction
  {
    NoAction,
    Restrict,
    Cascade,
    SetNull,
    SetDefault
  }
}

namespace Microsoft.EntityFrameworkCore.Metadata
{
  public enum ValueGenerated
  {
    Never,
    OnAdd,
    OnAddOrUpdate
  }
}

namespace Microsoft.EntityFrameworkCore.Scaffolding
{
  using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;

  /// <summary>The schemas and tables the user asked to scaffold; empty lists select everything.</summary>
  public class TableSelectionSet
  {
    public TableSelectionSet() : this(new string[0], new string[0]) { }

    public TableSelectionSet(IEnumerable<string> tables, IEnumerable<string> schemas)
    {
      Tables = new List<Selection>();
      Schemas = new List<Selection>();
      foreach (string table in tables)
        Tables.Add(new Selection(table));
      foreach (string schema in schemas)
        Schemas.Add(new Selection(schema));
    }

    public IList<Selection> Schemas { get; private set; }
    public IList<Selection> Tables { get; private set; }

    public class Selection
    {
      public Selection(string text) { Text = text; }
      public string Text { get; private set; }
      public bool IsMatched { get; set; }
    }
  }

  public interface IDatabaseModelFactory
  {
    DatabaseModel Create(string connectionString, TableSelectionSet tableSelectionSet);
  }
}

namespace Microsoft.EntityFrameworkCore.Scaffolding.Metadata
{
  using Microsoft.EntityFrameworkCore.Metadata;
  using Microsoft.EntityFrameworkCore.Migrations;

  public class DatabaseModel
  {
    public string DatabaseName { get; set; }
    public string DefaultSchemaName { get; set; }
    public IList<TableModel> Tables { get; } = new List<TableModel>();
  }

  public class TableModel
  {
    public string SchemaName { get; set; }
    public string Name { get; set; }
    public IList<ColumnModel> Columns { get; } = new List<ColumnModel>();
    public IList<IndexModel> Indexes { get; } = new List<IndexModel>();
    public IList<ForeignKeyModel> ForeignKeys { get; } = new List<ForeignKeyModel>();
  }

  public class ColumnModel
  {
    public TableModel Table { get; set; }
    public string Name { get; set; }
    public int Ordinal { get; set; }
    public bool IsNullable { get; set; }
    public int? PrimaryKeyOrdinal { get; set; }
    public string DataType { get; set; }
    public string DefaultValue { get; set; }
    public int? MaxLength { get; set; }
    public int? Precision { get; set; }
    public int? Scale { get; set; }
    public ValueGenerated? ValueGenerated { get; set; }
  }

  public class IndexModel
  {
    public TableModel Table { get; set; }
    public string Name { get; set; }
    public bool IsUnique { get; set; }
    public IList<IndexColumnModel> IndexColumns { get; } = new List<IndexColumnModel>();
  }

  public class IndexColumnModel
  {
    public IndexModel Index { get; set; }
    public ColumnModel Column { get; set; }
    public int Ordinal { get; set; }
  }

  public class ForeignKeyModel
  {
    public TableModel Table { get; set; }
    public TableModel PrincipalTable { get; set; }
    public string Name { get; set; }
    public ReferentialAction? OnDelete { get; set; }
    public IList<ForeignKeyColumnModel> Columns { get; } = new List<ForeignKeyColumnModel>();
  }

  public class ForeignKeyColumnModel
  {
    public int Ordinal { get; set; }
    public ColumnModel Column { get; set; }
    public ColumnModel PrincipalColumn { get; set; }
  }
}
