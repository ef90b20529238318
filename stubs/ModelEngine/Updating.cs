// Stand-in for the model designer engine's database updating services: the model turned into database
// objects, the difference between two sets of database objects, and DDL actions with their script text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EntityDeveloper.Common;
using EntityDeveloper.EntityModel;
using EntityDeveloper.UpdatingServices.Database;
using EntityDeveloper.UpdatingServices.Database.TextProvider;

namespace EntityDeveloper.UpdatingServices
{
  public abstract class ModelToDbObjectConverterBase
  {
    protected ModelToDbObjectConverterBase(ContextModel model) { Model = model; }
    public ContextModel Model { get; }
    public DbDataSource DataSource { get; protected set; }
    public abstract void Convert(ServerInfoBase serverInfo, string targetSchema, IBaseDataTypeGenerator dataTypeGenerator, bool useModelTypes);
  }

  /// <summary>Each entity becomes a table of the entity's schema (or the target schema), each property a
  /// column; a property keeps its database type where it has one (with useModelTypes), else the generator picks it.</summary>
  public class ModelToDbObjectConverter : ModelToDbObjectConverterBase
  {
    public ModelToDbObjectConverter(ContextModel model) : base(model) { }

    public override void Convert(ServerInfoBase serverInfo, string targetSchema, IBaseDataTypeGenerator dataTypeGenerator, bool useModelTypes)
    {
      var source = new DbDataSource();
      foreach (EntityClass e in Model.Entities)
      {
        string schemaName = serverInfo.IsSchemasSupported ? (string.IsNullOrEmpty(e.Schema) ? targetSchema ?? "" : e.Schema) : "";
        DbSchema schema = source.Schemas.FirstOrDefault(s => s.Name == schemaName);
        if (schema == null)
          source.Schemas.Add(schema = new DbSchema { Name = schemaName });
        var table = new DbTable { Name = e.TableName, Schema = schemaName };
        foreach (EntityProperty p in e.Properties)
          table.Columns.Add(new DbColumn
          {
            Name = p.ColumnName, Length = p.Length, Precision = p.Precision, Scale = p.Scale, Nullable = p.Nullable, PrimaryKey = p.PrimaryKey,
            DataType = useModelTypes && !string.IsNullOrEmpty(p.DbType) ? p.DbType : dataTypeGenerator.GetDataType(p.TypeName, p.Length),
          });
        schema.Tables.Add(table);
      }
      DataSource = source;
    }
  }

  /// <summary>Drops no table of a schema the model does not cover: the database side lists every schema the
  /// connection sees, the model only its own.</summary>
  public class ModelDifferenciesRejector
  {
    public void Visit(DbDatabaseDifference difference, ContextModel model, ModelToDbObjectConverterBase converter)
    {
      var modelSchemas = new HashSet<string>(converter.DataSource.Schemas.Select(s => s.Name));
      difference.DroppedTables.RemoveAll(t => !modelSchemas.Contains(t.Schema ?? ""));
    }
  }

  public enum ScriptActionType { NewObject, DropObject, AddColumn, DropColumn, ModifyColumn }

  public class ScriptAction
  {
    public ScriptAction(ScriptActionType type, DbTable table, DbColumn column = null) { Type = type; Table = table; Column = column; }
    public ScriptActionType Type { get; }
    public DbTable Table { get; }
    public DbColumn Column { get; }
  }

  public static class DifferenceConverter
  {
    /// <summary>Drops first, then new tables, then column changes of the changed tables.</summary>
    public static IEnumerable<ScriptAction> Convert(ServerInfoBase serverInfo, Version serverVersion, DbDatabaseDifference difference, object options)
    {
      if (difference == null)
        yield break;
      foreach (DbTable t in difference.DroppedTables)
        yield return new ScriptAction(ScriptActionType.DropObject, t);
      foreach (DbTable t in difference.NewTables)
        yield return new ScriptAction(ScriptActionType.NewObject, t);
      foreach (DbTableDifference d in difference.ChangedTables)
      {
        foreach (DbColumn c in d.DroppedColumns)
          yield return new ScriptAction(ScriptActionType.DropColumn, d.Table, c);
        foreach (DbColumn c in d.NewColumns)
          yield return new ScriptAction(ScriptActionType.AddColumn, d.Table, c);
        foreach (DbColumn c in d.ChangedColumns)
          yield return new ScriptAction(ScriptActionType.ModifyColumn, d.Table, c);
      }
    }
  }

  public class DatabaseUpdateService
  {
    public DatabaseUpdateService(Vendor vendor, ServerInfoBase serverInfo, Version serverVersion, List<ScriptAction> actions)
    {
      Vendor = vendor;
      Actions = actions;
      TextProvider = new ScriptTextProvider(serverInfo);
    }
    public Vendor Vendor { get; }
    public List<ScriptAction> Actions { get; }
    public ScriptTextProvider TextProvider { get; }
  }
}

namespace EntityDeveloper.UpdatingServices.Database
{
  [Flags]
  public enum DbColumnDifferenceElements { None = 0, DataType = 1, Length = 2, IsNullable = 4, Comments = 8 }

  [Flags]
  public enum DbTableDifferenceElements { None = 0, Columns = 1, Comments = 2 }

  public class ComparisonOptions
  {
    public ComparisonOptions(bool caseSensitive) { CaseSensitive = caseSensitive; }
    public bool CaseSensitive { get; }
    public bool CompareFunctions { get; set; } = true;
    public bool CompareProcedures { get; set; } = true;
    public bool ComparePackages { get; set; } = true;
    public DbColumnDifferenceElements IgnoreColumnDifferenceElements { get; set; }
    public DbTableDifferenceElements IgnoreTableDifferenceElements { get; set; }
  }

  public class DbTableDifference
  {
    public DbTable Table { get; set; }
    public DbTable DatabaseTable { get; set; }
    public bool IsView => DatabaseTable is DbView;
    public List<DbColumn> NewColumns { get; } = new List<DbColumn>();
    public List<DbColumn> DroppedColumns { get; } = new List<DbColumn>();
    public List<DbColumn> ChangedColumns { get; } = new List<DbColumn>();
    public bool IsEmpty => NewColumns.Count + DroppedColumns.Count + ChangedColumns.Count == 0;
  }

  /// <summary>What the target (model) side has that the source (database) side lacks, or has otherwise.</summary>
  public class DbDatabaseDifference
  {
    public List<DbTable> NewTables { get; } = new List<DbTable>();
    public List<DbTable> DroppedTables { get; } = new List<DbTable>();
    public List<DbTableDifference> ChangedTables { get; } = new List<DbTableDifference>();
    public bool IsEmpty => NewTables.Count + DroppedTables.Count + ChangedTables.Count == 0;

    /// <summary>Compares tables (and views on the database side) by schema and name, columns by name,
    /// type and length, and nullability unless ignored; null when nothing differs.</summary>
    public static DbDatabaseDifference GetDifference(DbDataSource target, DbDataSource source, ComparisonOptions options)
    {
      StringComparer cmp = options.CaseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase;
      string Key(DbTable t) => (t.Schema ?? "") + "\u0001" + t.Name;
      var existing = source.Schemas.SelectMany(s => s.Tables.Concat(s.Views)).GroupBy(Key, cmp).ToDictionary(g => g.Key, g => g.First(), cmp);
      var wanted = target.Schemas.SelectMany(s => s.Tables).ToList();
      var wantedKeys = new HashSet<string>(wanted.Select(Key), cmp);
      var result = new DbDatabaseDifference();
      foreach (DbTable t in wanted)
      {
        if (!existing.TryGetValue(Key(t), out DbTable db))
        {
          result.NewTables.Add(t);
          continue;
        }
        var d = new DbTableDifference { Table = t, DatabaseTable = db };
        foreach (DbColumn c in t.Columns)
        {
          DbColumn dc = db.Columns.FirstOrDefault(x => cmp.Equals(x.Name, c.Name));
          if (dc == null)
            d.NewColumns.Add(c);
          else if (Differs(c, dc, options.IgnoreColumnDifferenceElements))
            d.ChangedColumns.Add(c);
        }
        d.DroppedColumns.AddRange(db.Columns.Where(dc => !t.Columns.Any(c => cmp.Equals(c.Name, dc.Name))));
        if (!d.IsEmpty)
          result.ChangedTables.Add(d);
      }
      result.DroppedTables.AddRange(source.Schemas.SelectMany(s => s.Tables).Where(t => !wantedKeys.Contains(Key(t))));
      return result.IsEmpty ? null : result;
    }

    static string BaseType(string type) => (type ?? "").Split('(')[0].Trim().ToUpperInvariant();

    static bool Differs(DbColumn model, DbColumn db, DbColumnDifferenceElements ignore)
    {
      if ((ignore & DbColumnDifferenceElements.DataType) == 0 && BaseType(model.DataType) != BaseType(db.DataType))
        return true;
      if ((ignore & DbColumnDifferenceElements.Length) == 0 && (model.Length > 0 && db.Length > 0 && model.Length != db.Length
        || model.Precision > 0 && db.Precision > 0 && (model.Precision != db.Precision || model.Scale != db.Scale)))
        return true;
      return (ignore & DbColumnDifferenceElements.IsNullable) == 0 && model.Nullable != db.Nullable;
    }
  }

  /// <summary>Rejects changes to database views: a view's columns come from its query, which the model
  /// does not hold, so no DDL is written for them.</summary>
  public class DatabaseUpdateDiffereciesRejector
  {
    public void Visit(DbDatabaseDifference difference) => difference.ChangedTables.RemoveAll(d => d.IsView);
  }
}

namespace EntityDeveloper.UpdatingServices.Database.TextProvider
{
  public class ScriptTextProvider
  {
    readonly ServerInfoBase server;
    public ScriptTextProvider(ServerInfoBase server) { this.server = server; }

    public string StatementsSeparator => ";";

    string TableName(ScriptAction a) => server.QuoteFull(a.Table.Schema, a.Table.Name);
    string ColumnText(DbColumn c) => server.Quote(c.Name) + " " + c.FullType + (c.Nullable ? "" : " NOT NULL");

    public string GetActionComment(ScriptAction a)
    {
      string table = (string.IsNullOrEmpty(a.Table.Schema) ? "" : a.Table.Schema + ".") + a.Table.Name;
      switch (a.Type)
      {
        case ScriptActionType.NewObject: return "-- Creating table " + table;
        case ScriptActionType.DropObject: return "-- Dropping table " + table;
        case ScriptActionType.AddColumn: return "-- Adding column " + a.Column.Name + " to table " + table;
        case ScriptActionType.DropColumn: return "-- Dropping column " + a.Column.Name + " of table " + table;
        default: return "-- Changing column " + a.Column.Name + " of table " + table;
      }
    }

    public string GetActionText(ScriptAction a)
    {
      switch (a.Type)
      {
        case ScriptActionType.NewObject:
          var sb = new StringBuilder("CREATE TABLE " + TableName(a) + " (");
          sb.Append(string.Join(",", a.Table.Columns.Select(c => Environment.NewLine + "  " + ColumnText(c))));
          var key = a.Table.Columns.Where(c => c.PrimaryKey).Select(c => server.Quote(c.Name)).ToList();
          if (key.Count > 0)
            sb.Append("," + Environment.NewLine + "  CONSTRAINT " + server.Quote("PK_" + a.Table.Name) + " PRIMARY KEY (" + string.Join(", ", key) + ")");
          return sb.Append(Environment.NewLine + ")").ToString();
        case ScriptActionType.DropObject:
          return "DROP TABLE " + TableName(a);
        case ScriptActionType.AddColumn:
          return "ALTER TABLE " + TableName(a) + (server.SupportsModifyColumn ? " ADD (" + ColumnText(a.Column) + ")" : " ADD COLUMN " + ColumnText(a.Column));
        case ScriptActionType.DropColumn:
          return "ALTER TABLE " + TableName(a) + " DROP COLUMN " + server.Quote(a.Column.Name);
        default:
          if (!server.SupportsModifyColumn)
            throw new EDApplicationException(server.Name + " cannot change column " + a.Table.Name + "." + a.Column.Name + " in place.");
          return "ALTER TABLE " + TableName(a) + " MODIFY (" + ColumnText(a.Column) + ")";
      }
    }
  }
}
