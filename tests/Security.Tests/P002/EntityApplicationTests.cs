extern alias F003;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.EntityClient;
using System.Data.Metadata.Edm;
using System.Data.Objects;
using System.IO;
using System.Linq;
using System.Reflection;
using Devart.Data.Oracle;
using F003::Devart.Data.Oracle.Entity;
using OracleServer;
using Xunit;

namespace Security.Tests.P002
{
  // The model's CLR class: Entity Framework 4 maps classes by name, and only top-level ones.
  public class Dept
  {
    public int Deptno { get; set; }
    public string Dname { get; set; }
    public string Loc { get; set; }
  }

  // EF1-5 applications on System.Data.Entity: an ObjectContext over a model's csdl/ssdl/msl files, its
  // EntityConnection over an OracleConnection (the factory's connection runs the licence check), the
  // provider registered under system.data in the application's own app.config, against the stand-in.
  // Mono's System.Data.Entity is built without Entity Framework's schema resources (no .xsd): its
  // SomSchemaSetHelper.AddXmlSchemaToSet gets null from GetManifestResourceStream and XmlSchema.Read
  // throws NullReferenceException, so no model loads. Mono raises AppDomain.ResourceResolve for them;
  // the application answers with EntityFramework.dll of the EntityFramework package, which carries the
  // same schemas under the same names (loaded reflection-only, so nothing takes it for EF 4.3+).
  public class EntityApplicationTests : IDisposable
  {
    const string Csdl = @"<Schema Namespace=""ScottModel"" Alias=""Self"" xmlns=""http://schemas.microsoft.com/ado/2008/09/edm"">
  <EntityContainer Name=""ScottEntities""><EntitySet Name=""Depts"" EntityType=""ScottModel.Dept"" /></EntityContainer>
  <EntityType Name=""Dept""><Key><PropertyRef Name=""Deptno"" /></Key>
    <Property Name=""Deptno"" Type=""Int32"" Nullable=""false"" /><Property Name=""Dname"" Type=""String"" MaxLength=""14"" /><Property Name=""Loc"" Type=""String"" MaxLength=""13"" />
  </EntityType>
</Schema>";
    const string Ssdl = @"<Schema Namespace=""ScottModel.Store"" Alias=""Self"" Provider=""Devart.Data.Oracle"" ProviderManifestToken=""Oracle, 11.2.0"" xmlns=""http://schemas.microsoft.com/ado/2009/02/edm/ssdl"">
  <EntityContainer Name=""ScottStore""><EntitySet Name=""DEPT"" EntityType=""ScottModel.Store.DEPT"" Schema=""SCOTT"" /></EntityContainer>
  <EntityType Name=""DEPT""><Key><PropertyRef Name=""DEPTNO"" /></Key>
    <Property Name=""DEPTNO"" Type=""int"" Nullable=""false"" /><Property Name=""DNAME"" Type=""VARCHAR2"" MaxLength=""14"" /><Property Name=""LOC"" Type=""VARCHAR2"" MaxLength=""13"" />
  </EntityType>
</Schema>";
    // The store model with EMP referencing DEPT, for the foreign key of the script.
    static readonly string SsdlWithEmp = Ssdl.Replace("</EntityContainer>", @"<EntitySet Name=""EMP"" EntityType=""ScottModel.Store.EMP"" Schema=""SCOTT"" />
    <AssociationSet Name=""FK_EMP"" Association=""ScottModel.Store.FK_EMP""><End Role=""DEPT"" EntitySet=""DEPT"" /><End Role=""EMP"" EntitySet=""EMP"" /></AssociationSet></EntityContainer>").Replace("</Schema>", @"<EntityType Name=""EMP""><Key><PropertyRef Name=""EMPNO"" /></Key>
    <Property Name=""EMPNO"" Type=""int"" Nullable=""false"" /><Property Name=""DEPTNO"" Type=""int"" /></EntityType>
  <Association Name=""FK_EMP""><End Role=""DEPT"" Type=""ScottModel.Store.DEPT"" Multiplicity=""0..1"" /><End Role=""EMP"" Type=""ScottModel.Store.EMP"" Multiplicity=""*"" />
    <ReferentialConstraint><Principal Role=""DEPT""><PropertyRef Name=""DEPTNO"" /></Principal><Dependent Role=""EMP""><PropertyRef Name=""DEPTNO"" /></Dependent></ReferentialConstraint></Association>
</Schema>");
    const string Msl = @"<Mapping Space=""C-S"" xmlns=""http://schemas.microsoft.com/ado/2008/09/mapping/cs"">
  <EntityContainerMapping StorageEntityContainer=""ScottStore"" CdmEntityContainer=""ScottEntities"">
    <EntitySetMapping Name=""Depts""><EntityTypeMapping TypeName=""ScottModel.Dept""><MappingFragment StoreEntitySet=""DEPT"">
      <ScalarProperty Name=""Deptno"" ColumnName=""DEPTNO"" /><ScalarProperty Name=""Dname"" ColumnName=""DNAME"" /><ScalarProperty Name=""Loc"" ColumnName=""LOC"" />
    </MappingFragment></EntityTypeMapping></EntitySetMapping>
  </EntityContainerMapping>
</Mapping>";
    const string Factories = @"<system.data><DbProviderFactories><remove invariant=""Devart.Data.Oracle"" />
  <add name=""Oracle"" invariant=""Devart.Data.Oracle"" description=""Oracle"" type=""Devart.Data.Oracle.OracleProviderFactory, Devart.Data.Oracle"" />
</DbProviderFactories></system.data>";

    private readonly string folder = Path.Combine(Path.GetTempPath(), "ef4-" + Guid.NewGuid().ToString("N"));
    private readonly OracleListener server;
    private readonly Statements statements = new Statements();

    public EntityApplicationTests()
    {
      Directory.CreateDirectory(folder);
      File.WriteAllText(Path.Combine(folder, "Scott.csdl"), Csdl);
      File.WriteAllText(Path.Combine(folder, "Scott.ssdl"), Ssdl);
      File.WriteAllText(Path.Combine(folder, "Scott.msl"), Msl);
      server = new OracleListener(0, Path.Combine(folder, "scott.db"), "scott/tiger") { StatementLog = statements };
      server.Start();
      Execute("CREATE TABLE DEPT (DEPTNO NUMBER(10) PRIMARY KEY, DNAME VARCHAR2(14), LOC VARCHAR2(13))",
        "INSERT INTO DEPT VALUES (10, 'ACCOUNTING', 'NEW YORK')", "INSERT INTO DEPT VALUES (30, 'SALES', 'CHICAGO')");
    }

    public void Dispose()
    {
      server.Dispose();
      try { Directory.Delete(folder, true); } catch (IOException) { }
    }

    private string ConnectionString
    {
      get { return "Direct=true;Server=127.0.0.1;Port=" + server.Port + ";SID=orcl;User Id=scott;Password=tiger;Pooling=false"; }
    }

    private List<string> Execute(params string[] sql)
    {
      var rows = new List<string>();
      using (var connection = new OracleConnection(ConnectionString))
      {
        connection.Open();
        foreach (string text in sql)
          using (DbDataReader reader = new OracleCommand(text, connection).ExecuteReader())
            while (reader.Read())
              rows.Add(string.Join(" ", Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetValue(i))));
      }
      return rows;
    }

    /// <summary>The statements the stand-in received, one item each.</summary>
    private class Statements : StringWriter
    {
      public readonly List<string> Items = new List<string>();
      public override void WriteLine(string value) { lock (Items) Items.Add(value); }
    }

    private string[] Sent(string start)
    {
      lock (statements.Items)
        return statements.Items.Where(s => s.StartsWith(start)).ToArray();
    }

    /// <summary>Runs the job in a domain of its own whose app.config holds the factory and the given section.</summary>
    private string[] Run(string job, string section = "")
    {
      string config = Path.Combine(folder, job + ".config");
      File.WriteAllText(config, "<?xml version=\"1.0\"?><configuration><configSections><section name=\"Devart.Data.Oracle.Entity\" " +
        "type=\"Devart.Data.Oracle.Entity.Configuration.OracleEntityProviderConfigurationSection, Devart.Data.Oracle.Entity.EF4\" />" +
        "</configSections>" + section + Factories + "</configuration>");
      AppDomainSetup setup = AppDomain.CurrentDomain.SetupInformation;
      setup.ConfigurationFile = config;
      AppDomain domain = AppDomain.CreateDomain("ef4-" + job, null, setup);
      try
      {
        var application = (Application)domain.CreateInstanceAndUnwrap(typeof(Application).Assembly.FullName, typeof(Application).FullName);
        return application.Run(job, ConnectionString, folder);
      }
      finally
      {
        AppDomain.Unload(domain);
      }
    }

    public class Application : MarshalByRefObject
    {
      public string[] Run(string job, string connectionString, string folder)
      {
        string schemas = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EntityFramework.dll");
        AppDomain.CurrentDomain.ResourceResolve += (sender, e) => e.Name.StartsWith("System.Data.Resources.") ? Assembly.ReflectionOnlyLoadFrom(schemas) : null;
        var workspace = new MetadataWorkspace(new[] { "Scott.csdl", "Scott.ssdl", "Scott.msl" }.Select(f => Path.Combine(folder, f)), new[] { typeof(Dept).Assembly });
        using (var context = new ObjectContext(new EntityConnection(workspace, new OracleConnection(connectionString))) { DefaultContainerName = "ScottEntities" })
          return ((IEnumerable<string>)GetType().GetMethod(job).Invoke(this, new object[] { context })).ToArray();
      }

      public IEnumerable<string> Query(ObjectContext context)
      {
        var linq = context.CreateObjectSet<Dept>("Depts").Where(d => d.Dname.StartsWith("ACC") || d.Deptno > 20).OrderBy(d => d.Loc);
        foreach (Dept d in linq)
          yield return d.Deptno + " " + d.Dname + " " + d.Loc;
        ObjectSet<Dept> depts = context.CreateObjectSet<Dept>("Depts");
        foreach (string pair in depts.Join(depts, a => a.Deptno, b => b.Deptno - 20, (a, b) => a.Dname + "<" + b.Dname))
          yield return pair;
        yield return "matched " + depts.Count(d => d.Dname == "accounting") + ", with % " + depts.Count(d => d.Loc.Contains("%")) + ", ending YORK " + depts.Count(d => d.Loc.EndsWith("YORK"));
        var esql = context.CreateQuery<DbDataRecord>("SELECT d.Dname FROM ScottEntities.Depts AS d WHERE d.Deptno < @max", new ObjectParameter("max", 20));
        foreach (DbDataRecord record in esql)
          yield return record.GetString(0);
      }

      public IEnumerable<string> Save(ObjectContext context)
      {
        ObjectSet<Dept> depts = context.CreateObjectSet<Dept>("Depts");
        depts.AddObject(new Dept { Deptno = 20, Dname = "RESEARCH", Loc = "DALLAS" });
        yield return "inserted " + context.SaveChanges();
        depts.Single(d => d.Deptno == 20).Loc = "BOSTON";
        yield return "updated " + context.SaveChanges();
        depts.DeleteObject(depts.Single(d => d.Deptno == 10));
        yield return "deleted " + context.SaveChanges();
      }

      public IEnumerable<string> SaveBatched(ObjectContext context)
      {
        ObjectSet<Dept> depts = context.CreateObjectSet<Dept>("Depts");
        depts.AddObject(new Dept { Deptno = 40, Dname = "OPERATIONS", Loc = "BOSTON" });
        depts.Single(d => d.Deptno == 30).Loc = "DALLAS";
        depts.DeleteObject(depts.Single(d => d.Deptno == 20));
        yield return "saved " + context.SaveChanges();
      }

      public IEnumerable<string> SaveStale(ObjectContext context)
      {
        context.CreateObjectSet<Dept>("Depts").Single(d => d.Deptno == 30).Loc = "AUSTIN";
        context.ExecuteStoreCommand("DELETE FROM DEPT WHERE DEPTNO = 30");
        try { context.SaveChanges(); }
        catch (System.Data.OptimisticConcurrencyException) { return new[] { "conflict" }; }
        return new[] { "saved" };
      }

      public IEnumerable<string> Database(ObjectContext context)
      {
        yield return context.CreateDatabaseScript();
        yield return "exists " + context.DatabaseExists();
        context.DeleteDatabase();
        yield return "after delete " + context.DatabaseExists();
        context.CreateDatabase();
        yield return "after create " + context.DatabaseExists() + ", rows " + context.CreateObjectSet<Dept>("Depts").Count();
        var withEmp = new StoreItemCollection(new[] { System.Xml.XmlReader.Create(new StringReader(SsdlWithEmp)) });
        DbConnection connection = ((EntityConnection)context.Connection).StoreConnection;
        DbProviderServices services = DbProviderServices.GetProviderServices(connection);
        yield return services.CreateDatabaseScript("Oracle, 11.2.0", withEmp);
        context.DeleteDatabase();
        services.CreateDatabase(connection, null, withEmp);
        DbCommand foreignKeys = connection.CreateCommand();
        foreignKeys.CommandText = "SELECT COUNT(*) FROM ALL_CONSTRAINTS WHERE CONSTRAINT_TYPE = 'R' AND TABLE_NAME = 'EMP'";
        connection.Open();
        yield return "with EMP " + services.DatabaseExists(connection, null, withEmp) + ", foreign keys " + foreignKeys.ExecuteScalar();
        connection.Close();
        services.DeleteDatabase(connection, null, withEmp);
        yield return "without EMP " + services.DatabaseExists(connection, null, withEmp);
      }

      // The store-schema queries of the model wizard: Entity Framework's SchemaInformation model
      // over the provider's store schema (.ssdl) and its mapping (.msl).
      public IEnumerable<string> StoreSchema(ObjectContext context)
      {
        return StoreSchema(context,
            "SELECT c.Parent.Name, c.Name, c.ColumnType.TypeName, c.ColumnType.MaxLength, c.IsNullable FROM SchemaInformation.TableColumns AS c ORDER BY c.Parent.Name, c.Ordinal",
            "SELECT k.Parent.Name, k.Name FROM OFTYPE(SchemaInformation.TableConstraints, Store.PrimaryKeyConstraint) AS k",
            "SELECT f.Constraint.Name, f.FromColumn.Name, f.ToColumn.Parent.Name FROM SchemaInformation.TableForeignKeys AS f");
      }

      private IEnumerable<string> StoreSchema(ObjectContext context, params string[] queries)
      {
        DbConnection connection = ((EntityConnection)context.Connection).StoreConnection;
        DbProviderServices services = DbProviderServices.GetProviderServices(connection);
        DbProviderManifest manifest = services.GetProviderManifest(services.GetProviderManifestToken(connection));
        var conceptual = new EdmItemCollection(new[] { manifest.GetInformation(DbProviderManifest.ConceptualSchemaDefinition) });
        var store = new StoreItemCollection(new[] { manifest.GetInformation(DbProviderManifest.StoreSchemaDefinition) });
        var workspace = new MetadataWorkspace();
        workspace.RegisterItemCollection(conceptual);
        workspace.RegisterItemCollection(store);
        workspace.RegisterItemCollection(new System.Data.Mapping.StorageMappingItemCollection(conceptual, store, new[] { manifest.GetInformation(DbProviderManifest.StoreSchemaMapping) }));
        using (var schema = new EntityConnection(workspace, connection))
        {
          schema.Open();
          foreach (string query in queries)
          {
            EntityCommand command = schema.CreateCommand();
            command.CommandText = query;
            using (DbDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SequentialAccess))
              while (reader.Read())
                yield return string.Join(" ", Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetValue(i)));
          }
        }
      }

      // The model wizard's own queries (table list, view list, the column details of EF's store
      // schema loader, routine list, view column details), which the advanced metadata path (QueryOptions AdvancedMetadataQuery)
      // rewrites with OracleMetadataQueryBuilder's templates.
      public IEnumerable<string> Wizard(ObjectContext context)
      {
        return StoreSchema(context, "SELECT t.CatalogName, t.SchemaName, t.Name FROM SchemaInformation.Tables AS t",
          "SELECT v.CatalogName, v.SchemaName, v.Name FROM SchemaInformation.Views AS v",
          @"SELECT t.CatalogName, t.SchemaName, t.Name, t.ColumnName, t.Ordinal, t.IsNullable, t.TypeName, t.MaxLength, t.Precision,
  t.DateTimePrecision, t.Scale, t.IsIdentity, t.IsStoreGenerated, CASE WHEN pk.IsPrimaryKey IS NULL THEN false ELSE pk.IsPrimaryKey END AS IsPrimaryKey
FROM (SELECT t.CatalogName, t.SchemaName, t.Name, c.Id AS ColumnId, c.Name AS ColumnName, c.Ordinal, c.IsNullable, c.ColumnType.TypeName AS TypeName,
    c.ColumnType.MaxLength AS MaxLength, c.ColumnType.Precision AS Precision, c.ColumnType.DateTimePrecision AS DateTimePrecision,
    c.ColumnType.Scale AS Scale, c.IsIdentity, c.IsStoreGenerated
  FROM SchemaInformation.Tables AS t CROSS APPLY t.Columns AS c) AS t
LEFT OUTER JOIN (SELECT true AS IsPrimaryKey, pkc.Id FROM OFTYPE(SchemaInformation.TableConstraints, Store.PrimaryKeyConstraint) AS pk CROSS APPLY pk.Columns AS pkc) AS pk
ON t.ColumnId = pk.Id ORDER BY t.SchemaName, t.Name, t.Ordinal",
          "(SELECT f.CatalogName, f.SchemaName, f.Name FROM SchemaInformation.Functions AS f) UNION ALL (SELECT p.CatalogName, p.SchemaName, p.Name FROM SchemaInformation.Procedures AS p)",
          @"SELECT v.CatalogName, v.SchemaName, v.Name, v.ColumnName, v.Ordinal, v.IsNullable, v.TypeName, v.MaxLength, v.Precision, v.DateTimePrecision, v.Scale,
  v.IsIdentity, v.IsStoreGenerated, false AS IsPrimaryKey
FROM (SELECT v.CatalogName, v.SchemaName, v.Name, c.Name AS ColumnName, c.Ordinal, c.IsNullable, c.ColumnType.TypeName AS TypeName, c.ColumnType.MaxLength AS MaxLength,
    c.ColumnType.Precision AS Precision, c.ColumnType.DateTimePrecision AS DateTimePrecision, c.ColumnType.Scale AS Scale, c.IsIdentity, c.IsStoreGenerated
  FROM SchemaInformation.Views AS v CROSS APPLY v.Columns AS c) AS v WHERE v.SchemaName LIKE '%' ORDER BY v.SchemaName, v.Name, v.Ordinal");
      }

      public IEnumerable<string> Functions(ObjectContext context)
      {
        ObjectSet<Dept> depts = context.CreateObjectSet<Dept>("Depts");
        foreach (decimal? length in depts.Where(d => OracleFunctions.Lower(d.Dname) == "sales").Select(d => OracleFunctions.Length(d.Loc)))
          yield return "length " + length;
        foreach (string name in depts.Where(d => OracleFunctions.Like(d.Dname, "AC%")).Select(d => d.Dname))
          yield return "like " + name;
        yield return "max " + depts.GroupBy(d => 1).Select(g => OracleAggregateFunctions.Max(g.Select(d => (decimal)d.Deptno))).Single();
        yield return "offset " + ((ObjectQuery)depts.Select(d => OracleFunctions.ToTimestampTz(d.Dname, "YYYY-MM-DD TZH:TZM"))).GetResultType().EdmType.Name;
        foreach (decimal? atan in depts.OrderBy(d => d.Deptno).Select(d => OracleFunctions.Atan2((decimal?)d.Deptno)))
          yield return "atan " + Math.Round(atan.Value, 4).ToString(System.Globalization.CultureInfo.InvariantCulture);
      }

      public IEnumerable<string> EndsWithParameter(ObjectContext context)
      {
        var esql = context.CreateQuery<DbDataRecord>("SELECT d.Dname FROM ScottEntities.Depts AS d WHERE Right(d.Loc, Length(@suffix)) = @suffix", new ObjectParameter("suffix", "YORK"));
        foreach (DbDataRecord record in esql)
          yield return record.GetString(0);
      }

      public IEnumerable<string> Distinct(ObjectContext context)
      {
        return context.CreateObjectSet<Dept>("Depts").Select(d => d.Loc).Distinct().ToList();
      }

      // The SQL of an offset taken from a column (the stand-in has no TO_TIMESTAMP_TZ to run it).
      public IEnumerable<string> DateTimeOffsetSql(ObjectContext context)
      {
        yield return context.CreateQuery<DbDataRecord>("SELECT CreateDateTimeOffset(2020, 1, 1, 0, 0, 0, d.Deptno) FROM ScottEntities.Depts AS d").ToTraceString();
      }

      // Model first: the store type of a DateTimeOffset property without precision, then its column.
      public IEnumerable<string> DateTimeOffsetColumn(ObjectContext context)
      {
        DbProviderServices services = DbProviderServices.GetProviderServices(((EntityConnection)context.Connection).StoreConnection);
        TypeUsage store = services.GetProviderManifest("Oracle, 11.2.0").GetStoreType(TypeUsage.CreateDefaultTypeUsage(PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.DateTimeOffset)));
        object precision = store.Facets["Precision"].Value;
        string ssdl = Ssdl.Replace("<Property Name=\"LOC\"", "<Property Name=\"AT\" Type=\"" + store.EdmType.Name + "\"" + (precision == null ? "" : " Precision=\"" + precision + "\"") + " /><Property Name=\"LOC\"");
        yield return services.CreateDatabaseScript("Oracle, 11.2.0", new StoreItemCollection(new[] { System.Xml.XmlReader.Create(new StringReader(ssdl)) }));
      }

      // A national (N'') literal of Entity SQL is a unicode, varying string: NVARCHAR2.
      public IEnumerable<string> NationalLiteral(ObjectContext context)
      {
        foreach (DbDataRecord record in context.CreateQuery<DbDataRecord>("SELECT d.Loc FROM ScottEntities.Depts AS d WHERE d.Dname = N'SALES'"))
          yield return record.GetString(0);
      }

      // A TIMESTAMP WITH TIME ZONE column, mapped to the DateTime that the manifest's GetEdmType gives it.
      public IEnumerable<string> TimeZoneColumn(ObjectContext context)
      {
        using (EntityConnection connection = WithHired(context, "TIMESTAMP WITH TIME ZONE"))
        {
          connection.Open();
          EntityCommand command = connection.CreateCommand();
          command.CommandText = "SELECT d.Dname, d.Hired FROM ScottEntities.Depts AS d WHERE d.Hired IS NOT NULL";
          using (DbDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SequentialAccess))
            while (reader.Read())
              yield return reader.GetString(0) + " " + reader.GetDateTime(1).ToString("yyyy-MM-dd HH:mm");
        }
      }

      // The SQL of the hour, minute and second of a DATE column (the stand-in has no TO_TIMESTAMP to run it).
      public IEnumerable<string> DatePartsSql(ObjectContext context)
      {
        using (EntityConnection connection = WithHired(context, "DATE"))
        {
          EntityCommand command = connection.CreateCommand();
          command.CommandText = "SELECT Hour(d.Hired), Minute(d.Hired), Second(d.Hired) FROM ScottEntities.Depts AS d";
          yield return command.ToTraceString();
        }
      }

      /// <summary>The model with a DateTime property Hired over a HIRED column of the given store type.</summary>
      private static EntityConnection WithHired(ObjectContext context, string storeType)
      {
        string csdl = Csdl.Replace("<Property Name=\"Loc\"", "<Property Name=\"Hired\" Type=\"DateTime\" /><Property Name=\"Loc\"");
        string ssdl = Ssdl.Replace("<Property Name=\"LOC\"", "<Property Name=\"HIRED\" Type=\"" + storeType + "\" /><Property Name=\"LOC\"");
        string msl = Msl.Replace("<ScalarProperty Name=\"Loc\"", "<ScalarProperty Name=\"Hired\" ColumnName=\"HIRED\" /><ScalarProperty Name=\"Loc\"");
        var conceptual = new EdmItemCollection(new[] { System.Xml.XmlReader.Create(new StringReader(csdl)) });
        var store = new StoreItemCollection(new[] { System.Xml.XmlReader.Create(new StringReader(ssdl)) });
        var workspace = new MetadataWorkspace();
        workspace.RegisterItemCollection(conceptual);
        workspace.RegisterItemCollection(store);
        workspace.RegisterItemCollection(new System.Data.Mapping.StorageMappingItemCollection(conceptual, store, new[] { System.Xml.XmlReader.Create(new StringReader(msl)) }));
        return new EntityConnection(workspace, ((EntityConnection)context.Connection).StoreConnection);
      }

      public IEnumerable<string> DirectAggregates(ObjectContext context)
      {
        ObjectSet<Dept> depts = context.CreateObjectSet<Dept>("Depts");
        yield return "count " + OracleAggregateFunctions.Count(depts.Select(d => d.Dname)) + ", avg " + OracleAggregateFunctions.Avg(depts.Select(d => (decimal)d.Deptno));
      }
    }

    [Fact]
    public void LinqAndEntitySqlQueriesReturnRows()
    {
      Assert.Equal(new[] { "30 SALES CHICAGO", "10 ACCOUNTING NEW YORK", "ACCOUNTING<SALES", "matched 0, with % 0, ending YORK 1", "ACCOUNTING" }, Run("Query"));
      string[] queries = Sent("SELECT");
      Assert.Contains(queries, q => q.Contains("FROM SCOTT.DEPT \"Extent1\"") && q.Contains("ORDER BY \"Extent1\".LOC ASC"));
      Assert.Contains(queries, q => q.Contains("\"Extent1\".DEPTNO < :max"));
      Assert.Contains(queries, q => q.Contains("\"Extent1\".DNAME LIKE 'ACC%'"));
      Assert.Contains(queries, q => q.Contains("\"Extent1\".LOC LIKE '%~%%' ESCAPE '~'"));
    }

    [Fact]
    public void SaveChangesInsertsUpdatesAndDeletesWithParameters()
    {
      Assert.Equal(new[] { "inserted 1", "updated 1", "deleted 1" }, Run("Save"));
      Assert.Equal(new[] { "20 RESEARCH BOSTON", "30 SALES CHICAGO" }, Execute("SELECT DEPTNO, DNAME, LOC FROM DEPT ORDER BY DEPTNO"));
      // With batch updates on, each modification goes as a PL/SQL block (no plain statement more).
      string section = "<Devart.Data.Oracle.Entity><DmlOptions><BatchUpdates Enabled=\"true\" ConcurrencyCheck=\"true\" /></DmlOptions></Devart.Data.Oracle.Entity>";
      Assert.Equal(new[] { "saved 3" }, Run("SaveBatched", section));
      Assert.Equal(new[] { "30 SALES DALLAS", "40 OPERATIONS BOSTON" }, Execute("SELECT DEPTNO, DNAME, LOC FROM DEPT ORDER BY DEPTNO"));
      Assert.Matches(@"^INSERT INTO SCOTT\.DEPT\s*\(DEPTNO, DNAME, LOC\)\s*VALUES \(:p0, :p1, :p2\)", Sent("INSERT INTO SCOTT").Single());
      Assert.Matches(@"^UPDATE SCOTT\.DEPT\s*SET LOC = :p0\s*WHERE DEPTNO = :p1", Sent("UPDATE").Single());
      Assert.Matches(@"^DELETE FROM SCOTT\.DEPT\s*WHERE DEPTNO = :p0", Sent("DELETE").Single());
      Assert.All(new[] { "INSERT INTO SCOTT.DEPT", "UPDATE SCOTT.DEPT", "DELETE FROM SCOTT.DEPT" }, s => Assert.EndsWith(";\n:ret := n;\nEND;", Sent("DECLARE n NUMBER;\nBEGIN\nn := 0;\n" + s).Single()));
      // The block's row count (SQL%ROWCOUNT) is checked: an update of a row gone meanwhile is a conflict.
      Assert.Equal(new[] { "conflict" }, Run("SaveStale", section));
    }

    [Fact]
    public void DatabaseIsScriptedCreatedFoundAndDeleted()
    {
      string[] lines = Run("Database");
      Assert.Contains("CREATE TABLE SCOTT.DEPT", lines[0]);
      Assert.Contains("DNAME VARCHAR2(14 CHAR) NULL", lines[0]);
      Assert.Contains("CONSTRAINT PK_DEPT PRIMARY KEY (DEPTNO)", lines[0]);
      Assert.Equal(new[] { "exists True", "after delete False", "after create True, rows 0" }, lines.Skip(1).Take(3));
      Assert.Contains("ADD CONSTRAINT FK_EMP FOREIGN KEY (DEPTNO) REFERENCES SCOTT.DEPT (DEPTNO)", lines[4]);
      Assert.Contains("CREATE INDEX SCOTT.IX_FK_EMP ON SCOTT.EMP (DEPTNO)", lines[4]);
      Assert.Equal(new[] { "with EMP True, foreign keys 1", "without EMP False" }, lines.Skip(5));
    }

    [Fact]
    public void StoreSchemaQueriesReturnTheServersTablesAndColumns()
    {
      Execute("CREATE TABLE EMP (EMPNO NUMBER(4) PRIMARY KEY, ENAME VARCHAR2(10), SAL NUMBER(7,2), DEPTNO NUMBER(10) REFERENCES DEPT (DEPTNO))");
      Assert.Equal(new[] { "DEPT DEPTNO int  False", "DEPT DNAME VARCHAR2 14 True", "DEPT LOC VARCHAR2 13 True",
        "EMP EMPNO int16  False", "EMP ENAME VARCHAR2 10 True", "EMP SAL decimal  True", "EMP DEPTNO int  True",
        "DEPT PK_DEPT", "EMP PK_EMP", "FK_EMP_DEPTNO DEPTNO DEPT" }, Run("StoreSchema"));
    }

    [Fact]
    public void WizardQueriesRunThroughTheAdvancedMetadataTemplates()
    {
      Execute("CREATE VIEW SALES_DEPT AS SELECT * FROM DEPT WHERE DNAME = 'SALES'");
      Execute("CREATE OR REPLACE PACKAGE PKG AS FUNCTION TWICE(N NUMBER) RETURN NUMBER; END PKG;");
      string[] rows = Run("Wizard", "<Devart.Data.Oracle.Entity><QueryOptions AdvancedMetadataQuery=\"true\" /></Devart.Data.Oracle.Entity>");
      // NUMBER(10) is int64 by the builder's number mappings (10 to 18 digits), int in the plain store schema.
      Assert.Equal(new[] { " SCOTT DEPT", " SCOTT SALES_DEPT", " SCOTT DEPT DEPTNO 1 False int64  10  0 False False True",
        " SCOTT DEPT DNAME 2 True VARCHAR2 14    False False False", " SCOTT DEPT LOC 3 True VARCHAR2 13    False False False", " SCOTT PKG.TWICE",
        " SCOTT SALES_DEPT DEPTNO 1 True int64  10  0 False False False", " SCOTT SALES_DEPT DNAME 2 True VARCHAR2 14    False False False",
        " SCOTT SALES_DEPT LOC 3 True VARCHAR2 13    False False False" }, rows);
      Assert.Contains(Sent("SELECT"), q => q.Contains("FROM ALL_TABLES\n") && q.Contains("WHERE OWNER = USER") && q.Contains("AND DROPPED != 'YES'"));
      Assert.Contains(Sent("SELECT"), q => q.Contains("FROM ALL_VIEWS\n") && q.Contains("WHERE OWNER = USER"));
      Assert.Contains(Sent("SELECT"), q => q.Contains("FROM ALL_TABLES TAB") && q.Contains("AND DATA_PRECISION BETWEEN 10 AND 18 THEN 'int64'"));
      Assert.Contains(Sent("SELECT"), q => q.Contains("FROM ALL_VIEWS TAB"));
    }

    [Fact]
    public void ConfigSectionOptionsChangeTheSql()
    {
      string section = "<Devart.Data.Oracle.Entity><Workarounds IgnoreSchemaName=\"true\" /><QueryOptions CaseInsensitiveComparison=\"true\" NoEscapeLike=\"true\" /></Devart.Data.Oracle.Entity>";
      Assert.Equal(new[] { "30 SALES CHICAGO", "10 ACCOUNTING NEW YORK", "ACCOUNTING<SALES", "matched 1, with % 2, ending YORK 1", "ACCOUNTING" }, Run("Query", section));
      // NoEscapeLike: the text's % stays a wildcard (every row matches), with no escape.
      Assert.Contains(Sent("SELECT"), q => q.Contains("\"Extent1\".LOC LIKE '%%%'") && !q.Contains("ESCAPE"));
      string[] queries = Sent("SELECT \"Extent1\"");
      Assert.Equal(3, queries.Length);
      Assert.All(queries, q => Assert.Contains("FROM DEPT \"Extent1\"", q));
      Assert.Contains(Sent("SELECT"), q => q.Contains("(UPPER(\"Extent1\".DNAME)) = (UPPER('accounting'))"));
      // Indenting set by its older attribute spelling indents the nested queries.
      lock (statements.Items) statements.Items.Clear();
      Run("Query", "<Devart.Data.Oracle.Entity><SqlFormatting MultilineStatements=\"true\" Identation=\"true\" /></Devart.Data.Oracle.Entity>");
      Assert.Contains(Sent("SELECT"), q => q.Contains("\n\t"));
    }

    [Fact]
    public void FunctionsOf003BecomeOracleFunctions()
    {
      Assert.Equal(new[] { "length 7", "like ACCOUNTING", "max 30", "offset DateTimeOffset", "atan 1.4711", "atan 1.5375" }, Run("Functions"));
      Assert.Contains(Sent("SELECT"), q => q.Contains("LENGTH(\"Extent1\".LOC)") && q.Contains("LOWER(\"Extent1\".DNAME)"));
      Assert.Contains(Sent("SELECT"), q => q.Contains("WHERE \"Extent1\".DNAME LIKE 'AC%'"));
      Assert.Contains(Sent("SELECT"), q => q.Contains("MAX("));
    }

    [Fact]
    public void DistinctOfAProjectionReturnsEachValueOnce()
    {
      Execute("INSERT INTO DEPT VALUES (40, 'OPERATIONS', 'CHICAGO')");
      Assert.Equal(new[] { "CHICAGO", "NEW YORK" }, Run("Distinct").OrderBy(l => l));
    }

    [Fact]
    public void DateTimeOffsetIsBuiltAndTypedWithWholeHoursAndDefaultPrecision()
    {
      // An offset of 90 minutes is +1:30, not +1.5:30.
      Assert.Contains("TRUNC(ABS(\"Extent1\".DEPTNO) / 60)", Run("DateTimeOffsetSql").Single());
      Assert.Contains("AT TIMESTAMP(7) WITH TIME ZONE", Run("DateTimeOffsetColumn").Single());
    }

    [Fact]
    public void ANationalLiteralIsWrittenAsNationalText()
    {
      Assert.Equal(new[] { "CHICAGO" }, Run("NationalLiteral"));
      Assert.Contains(Sent("SELECT"), q => q.Contains("\"Extent1\".DNAME = N'SALES'"));
    }

    [Fact]
    public void ATimeZoneColumnReadsAsDateTime()
    {
      Execute("DROP TABLE DEPT", "CREATE TABLE DEPT (DEPTNO NUMBER(10) PRIMARY KEY, DNAME VARCHAR2(14), HIRED TIMESTAMP WITH TIME ZONE, LOC VARCHAR2(13))",
        "INSERT INTO DEPT VALUES (30, 'SALES', TO_DATE('2020-01-02 03:04', 'YYYY-MM-DD HH24:MI'), 'CHICAGO')");
      Assert.Equal(new[] { "SALES 2020-01-02 03:04" }, Run("TimeZoneColumn"));
    }

    // Oracle takes HOUR, MINUTE and SECOND only from a timestamp: a DATE value goes through TO_TIMESTAMP.
    [Fact]
    public void HourMinuteAndSecondOfADateColumnAreTakenFromATimestamp()
    {
      string sql = Run("DatePartsSql").Single();
      Assert.All(new[] { "HOUR", "MINUTE", "SECOND" }, part =>
        Assert.Contains("EXTRACT(" + part + " FROM (TO_TIMESTAMP(TO_CHAR(\"Extent1\".HIRED, 'yyyy-mm-dd hh24:mi:ss'), 'yyyy-mm-dd hh24:mi:ss')))", sql));
    }

    [Fact]
    public void EndsWithOnAParameterKeepsTheParameter()
    {
      Assert.Equal(new[] { "ACCOUNTING" }, Run("EndsWithParameter"));
    }

    [Fact]
    public void AggregateFunctionsOf003RunOnAnEntityQueryDirectly()
    {
      Assert.Equal(new[] { "count 2, avg 20" }, Run("DirectAggregates"));
    }
  }
}
