// Stand-in for the model designer engine's database layer: a vendor (a provider factory by invariant name
// and a connection), server descriptions with their data types, and database metadata read from the
// connection's own schema collections (DbConnection.GetSchema).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace EntityDeveloper.Common
{
  public enum ServerType { MsSql, MsSqlCE, OracleDirect, MySQLDirect, PostgreSQLDirect, SQLite20, Firebird, DB2 }

  public class Vendor
  {
    readonly DbProviderFactory factory;
    DbConnection connection;

    public Vendor(string invariantName, string connectionString)
    {
      InvariantName = invariantName;
      ConnectionString = connectionString;
      ServerInfo = ServerInfoBase.ForProvider(invariantName);
      try
      {
        factory = DbProviderFactories.GetFactory(invariantName);
      }
      catch (ArgumentException ex)
      {
        throw new EDApplicationException("Provider '" + invariantName + "' is not registered: " + ex.Message);
      }
    }

    public string InvariantName { get; }
    public string ConnectionString { get; }

    /// <summary>The kind of server the provider talks to.</summary>
    public ServerType ServerType
    {
      get
      {
        string n = InvariantName.ToLowerInvariant();
        if (n.Contains("oracle")) return ServerType.OracleDirect;
        if (n.Contains("mysql")) return ServerType.MySQLDirect;
        if (n.Contains("postgre") || n.Contains("npgsql")) return ServerType.PostgreSQLDirect;
        if (n.Contains("sqlite")) return ServerType.SQLite20;
        if (n.Contains("sqlserverce")) return ServerType.MsSqlCE;
        if (n.Contains("firebird")) return ServerType.Firebird;
        if (n.Contains("db2")) return ServerType.DB2;
        return ServerType.MsSql;
      }
    }
    public ServerInfoBase ServerInfo { get; }
    public DbConnection Connection => connection;

    public void Open()
    {
      if (connection == null)
      {
        connection = factory.CreateConnection();
        connection.ConnectionString = ConnectionString;
      }
      if (connection.State != ConnectionState.Open)
        connection.Open();
    }

    public void Close() => connection?.Close();

    /// <summary>The first dotted number of the server's version string.</summary>
    public Version ServerVersion
    {
      get
      {
        Match m = Regex.Match(connection.ServerVersion ?? "", @"\d+(\.\d+){1,3}");
        return m.Success ? new Version(m.Value) : ServerInfo.GetVersion(ServerInfo.SupportedVersions.First());
      }
    }

    /// <summary>The schema of the connecting user where the server has schemas, else empty.</summary>
    public string CurrentSchema
    {
      get
      {
        if (!ServerInfo.IsSchemasSupported)
          return string.Empty;
        var builder = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
        foreach (string key in new[] { "User Id", "UserId", "User", "Uid" })
          if (builder.TryGetValue(key, out object user))
            return ServerInfo.CaseSensitive ? user.ToString() : user.ToString().ToUpperInvariant();
        throw new EDApplicationException("The connection string names no user, so the current schema is unknown.");
      }
    }

    internal DataTable GetSchema(string collection)
    {
      Open();
      DataTable all = connection.GetSchema("MetaDataCollections");
      bool present = all.Rows.Cast<DataRow>().Any(r => string.Equals(r[0].ToString(), collection, StringComparison.OrdinalIgnoreCase));
      return present ? connection.GetSchema(collection) : null;
    }
  }

  public interface IBaseDataTypeGenerator
  {
    /// <summary>The server's column type for a property's CLR type (length where it applies).</summary>
    string GetDataType(string clrType, int length);
  }

  class DataTypeGenerator : IBaseDataTypeGenerator
  {
    readonly Dictionary<string, string> map;
    readonly string sizedString;
    public DataTypeGenerator(Dictionary<string, string> map, string sizedString) { this.map = map; this.sizedString = sizedString; }

    public string GetDataType(string clrType, int length)
    {
      if (clrType == "string" && length > 0)
        return sizedString;
      string type;
      if (!map.TryGetValue(clrType ?? "", out type))
        throw new EDApplicationException("Type '" + clrType + "' has no database type.");
      return type;
    }
  }

  /// <summary>A database server: its name, versions, naming rules and the data types of new columns.</summary>
  public class ServerInfoBase
  {
    public string Name { get; private set; }
    public bool CaseSensitive { get; private set; }
    public bool IsCommentSupported { get; private set; }
    public bool IsSchemasSupported { get; private set; }
    public IList<string> SupportedVersions { get; private set; }
    public bool SupportsModifyColumn { get; private set; }
    Dictionary<string, string> types;
    string sizedString;

    static readonly ServerInfoBase[] servers =
    {
      new ServerInfoBase
      {
        Name = "Oracle", CaseSensitive = true, IsCommentSupported = true, IsSchemasSupported = true, SupportsModifyColumn = true,
        SupportedVersions = new[] { "19", "18", "12", "11" }, sizedString = "VARCHAR2",
        types = new Dictionary<string, string> { { "bool", "NUMBER(1)" }, { "byte", "NUMBER(3)" }, { "short", "NUMBER(5)" }, { "int", "NUMBER(10)" }, { "long", "NUMBER(19)" },
          { "decimal", "NUMBER" }, { "float", "BINARY_FLOAT" }, { "double", "BINARY_DOUBLE" }, { "string", "CLOB" }, { "DateTime", "TIMESTAMP" },
          { "DateTimeOffset", "TIMESTAMP WITH TIME ZONE" }, { "TimeSpan", "INTERVAL DAY TO SECOND" }, { "Guid", "RAW(16)" }, { "byte[]", "BLOB" } },
      },
      new ServerInfoBase
      {
        Name = "SQLite", SupportedVersions = new[] { "3" }, sizedString = "VARCHAR",
        types = new Dictionary<string, string> { { "bool", "BOOLEAN" }, { "byte", "INTEGER" }, { "short", "INTEGER" }, { "int", "INTEGER" }, { "long", "INTEGER" },
          { "decimal", "NUMERIC" }, { "float", "REAL" }, { "double", "REAL" }, { "string", "TEXT" }, { "DateTime", "DATETIME" },
          { "DateTimeOffset", "DATETIME" }, { "TimeSpan", "TEXT" }, { "Guid", "BLOB" }, { "byte[]", "BLOB" } },
      },
    };

    public static ServerInfoBase Get(string name) =>
      servers.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
      ?? throw new EDApplicationException("Server '" + name + "' is not supported.");

    public static ServerInfoBase ForProvider(string invariantName) =>
      servers.FirstOrDefault(s => (invariantName ?? "").IndexOf(s.Name, StringComparison.OrdinalIgnoreCase) >= 0)
      ?? throw new EDApplicationException("Provider '" + invariantName + "' is not supported.");

    public Version GetVersion(string name) => new Version(int.Parse(name, CultureInfo.InvariantCulture), 0);
    public string GetSupportedVersionName(Version version) => Name + " " + version.Major.ToString(CultureInfo.InvariantCulture);
    public IBaseDataTypeGenerator CreateDataTypeGenerator(Version version) => new DataTypeGenerator(types, sizedString);
    public string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";
    public string QuoteFull(string schema, string name) => (IsSchemasSupported && !string.IsNullOrEmpty(schema) ? Quote(schema) + "." : "") + Quote(name);
  }

  public class DbSchemaObject
  {
    public string Name { get; set; }
    public string Schema { get; set; }
  }

  public class DbColumn
  {
    public string Name { get; set; }
    public string DataType { get; set; }
    public int Length { get; set; }
    public int Precision { get; set; }
    public int Scale { get; set; }
    public bool Nullable { get; set; }
    public bool PrimaryKey { get; set; }

    static readonly Regex Sized = new Regex("CHAR|RAW|BINARY", RegexOptions.IgnoreCase);
    /// <summary>The type as written in DDL: a length is added to character and binary types that name none.</summary>
    public string FullType => Precision > 0 && !DataType.Contains("(") && Regex.IsMatch(DataType, "^(NUMBER|NUMERIC|DECIMAL)$", RegexOptions.IgnoreCase)
      ? DataType + "(" + Precision.ToString(CultureInfo.InvariantCulture) + (Scale > 0 ? "," + Scale.ToString(CultureInfo.InvariantCulture) : "") + ")"
      : Length > 0 && !DataType.Contains("(") && Sized.IsMatch(DataType) && !Regex.IsMatch(DataType, "LOB|LONG", RegexOptions.IgnoreCase)
      ? DataType + "(" + Length.ToString(CultureInfo.InvariantCulture) + ")" : DataType;
  }

  public class DbTable : DbSchemaObject
  {
    public List<DbColumn> Columns { get; } = new List<DbColumn>();
  }

  public class DbView : DbTable { }

  public class DbPackage : DbSchemaObject
  {
    public List<DbProcedure> Procedures { get; } = new List<DbProcedure>();
    public List<DbFunction> Functions { get; } = new List<DbFunction>();
  }

  public class DbProcedure : DbSchemaObject
  {
    public DbPackage Package { get; set; }
  }

  public class DbFunction : DbProcedure { }

  public class DbSchema
  {
    public string Name { get; set; }
    public List<DbTable> Tables { get; } = new List<DbTable>();
    public List<DbView> Views { get; } = new List<DbView>();
    public List<DbProcedure> Procedures { get; } = new List<DbProcedure>();
    public List<DbFunction> Functions { get; } = new List<DbFunction>();
    public List<DbPackage> Packages { get; } = new List<DbPackage>();
  }

  public class DbDataSource
  {
    protected List<DbSchema> schemas = new List<DbSchema>();
    public virtual List<DbSchema> Schemas => schemas;
  }

  /// <summary>A procedure whose result set is read, by running it for its schema only, when it joins a model.</summary>
  public class LazyDbProcedure : DbProcedure
  {
    internal Vendor Vendor;
    public bool LoadedResultSets { get; set; }

    public IEnumerable<string> LoadResultSet()
    {
      Vendor.Open();
      using (DbCommand command = Vendor.Connection.CreateCommand())
      {
        command.CommandType = CommandType.StoredProcedure;
        command.CommandText = (Package != null ? Package.Name + "." : "") + Name;
        using (DbDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly))
          return Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
      }
    }
  }

  public class LazyDbFunction : DbFunction
  {
    internal Vendor Vendor;
    public bool LoadedResultSets { get; set; }
  }

  /// <summary>The database's schemas, tables, views, columns and (when asked) routines, read on first use
  /// from the connection's schema collections: Tables, Views, Columns, PrimaryKeys or PrimaryKeyColumns, Procedures and Functions.</summary>
  public class LazyDbDataSource : DbDataSource
  {
    readonly Vendor vendor;
    readonly bool withMethods;
    bool loaded;

    public LazyDbDataSource(Vendor vendor, bool isMethodSupported)
    {
      this.vendor = vendor;
      withMethods = isMethodSupported;
    }

    public override List<DbSchema> Schemas
    {
      get
      {
        if (!loaded)
        {
          Load();
          loaded = true;
        }
        return schemas;
      }
    }

    static string Get(DataRow row, params string[] names)
    {
      foreach (string n in names)
        if (row.Table.Columns.Contains(n) && row[n] != DBNull.Value)
          return Convert.ToString(row[n], CultureInfo.InvariantCulture);
      return null;
    }

    static int GetInt(DataRow row, params string[] names) =>
      int.TryParse(Get(row, names), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : 0;

    static bool IsSystem(DataRow row, string name) =>
      name.StartsWith("sqlite_", StringComparison.OrdinalIgnoreCase) || (Get(row, "TABLE_TYPE", "TYPE") ?? "").IndexOf("SYSTEM", StringComparison.OrdinalIgnoreCase) >= 0;

    DbSchema Schema(string name)
    {
      name = vendor.ServerInfo.IsSchemasSupported ? name ?? "" : "";
      DbSchema schema = schemas.FirstOrDefault(s => s.Name == name);
      if (schema == null)
        schemas.Add(schema = new DbSchema { Name = name });
      return schema;
    }

    string SchemaOf(DataRow row) => vendor.ServerInfo.IsSchemasSupported ? Get(row, "TABLE_SCHEMA", "OWNER", "SCHEMA", "ROUTINE_SCHEMA") ?? "" : "";

    void Load()
    {
      var tables = new Dictionary<string, DbTable>(StringComparer.Ordinal);
      foreach (var (collection, isView) in new[] { ("Tables", false), ("Views", true) })
      {
        DataTable data = vendor.GetSchema(collection);
        if (data == null)
          continue;
        foreach (DataRow row in data.Rows)
        {
          string name = Get(row, "TABLE_NAME", "VIEW_NAME", "NAME");
          if (name == null || IsSystem(row, name) || (!isView && (Get(row, "TABLE_TYPE") ?? "").IndexOf("VIEW", StringComparison.OrdinalIgnoreCase) >= 0))
            continue;
          DbSchema schema = Schema(SchemaOf(row));
          DbTable table = isView ? new DbView() : new DbTable();
          table.Name = name;
          table.Schema = schema.Name;
          if (isView) schema.Views.Add((DbView)table); else schema.Tables.Add(table);
          tables[schema.Name + "." + name] = table;
        }
      }
      DataTable columns = vendor.GetSchema("Columns");
      if (columns != null)
        foreach (DataRow row in columns.Rows.Cast<DataRow>().OrderBy(r => GetInt(r, "ORDINAL_POSITION", "COLUMN_ID", "ID")))
        {
          if (!tables.TryGetValue(SchemaOf(row) + "." + Get(row, "TABLE_NAME", "VIEW_NAME"), out DbTable table))
            continue;
          string nullable = Get(row, "IS_NULLABLE", "NULLABLE") ?? "true";
          table.Columns.Add(new DbColumn
          {
            Name = Get(row, "COLUMN_NAME", "NAME"),
            DataType = Regex.Replace(Get(row, "DATA_TYPE", "DATATYPE", "TYPE_NAME") ?? "", @"\(.*\)$", ""),
            Length = GetInt(row, "CHARACTER_MAXIMUM_LENGTH", "DATA_LENGTH", "LENGTH", "COLUMN_SIZE"),
            Precision = GetInt(row, "NUMERIC_PRECISION", "DATA_PRECISION", "PRECISION"),
            Scale = GetInt(row, "NUMERIC_SCALE", "DATA_SCALE", "SCALE"),
            Nullable = nullable.Equals("true", StringComparison.OrdinalIgnoreCase) || nullable.StartsWith("Y", StringComparison.OrdinalIgnoreCase),
            PrimaryKey = (Get(row, "PRIMARY_KEY") ?? "").Equals("true", StringComparison.OrdinalIgnoreCase),
          });
        }
      foreach (DataTable keys in new[] { "PrimaryKeys", "PrimaryKeyColumns" }.Select(vendor.GetSchema).Where(k => k != null))
        foreach (DataRow row in keys.Rows)
          if (tables.TryGetValue(SchemaOf(row) + "." + Get(row, "TABLE_NAME"), out DbTable table))
            foreach (DbColumn c in table.Columns.Where(c => c.Name == Get(row, "COLUMN_NAME")))
              c.PrimaryKey = true;
      foreach (var (collection, functions) in withMethods ? new[] { ("Procedures", false), ("Functions", true) } : new (string, bool)[0])
        foreach (DataRow row in vendor.GetSchema(collection)?.Rows.Cast<DataRow>() ?? Enumerable.Empty<DataRow>())
        {
          DbSchema schema = Schema(SchemaOf(row));
          string name = Get(row, "ROUTINE_NAME", "PROCEDURE_NAME", "OBJECT_NAME", "NAME");
          string packageName = Get(row, "PACKAGE_NAME", "PACKAGE");
          DbPackage package = null;
          if (!string.IsNullOrEmpty(packageName))
          {
            package = schema.Packages.FirstOrDefault(p => p.Name == packageName);
            if (package == null)
              schema.Packages.Add(package = new DbPackage { Name = packageName, Schema = schema.Name });
          }
          if (functions || (Get(row, "ROUTINE_TYPE", "TYPE", "OBJECT_TYPE") ?? "").IndexOf("FUNCTION", StringComparison.OrdinalIgnoreCase) >= 0)
          {
            var f = new LazyDbFunction { Name = name, Schema = schema.Name, Package = package, Vendor = vendor };
            if (package != null) package.Functions.Add(f); else schema.Functions.Add(f);
          }
          else
          {
            var p = new LazyDbProcedure { Name = name, Schema = schema.Name, Package = package, Vendor = vendor };
            if (package != null) package.Procedures.Add(p); else schema.Procedures.Add(p);
          }
        }
    }
  }
}
