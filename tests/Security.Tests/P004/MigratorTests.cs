using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Linq;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Entity;
using Devart.Data.Oracle.Entity.Configuration;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P004
{
  // Update-Database -Script as an EF6 application runs it: DbMigrator reads the stand-in's history
  // (none yet) and scripts the automatic migration to the model: table, key, index, history row
  // (N'...' and HEXTORAW). Update-Database then applies it, and the application saves a book and
  // queries it back with First (ROWNUM), a string constant (N'...') and a year (EXTRACT).
  public class MigratorTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public MigratorTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Table("BOOKS")]
    public class Book
    {
      [DatabaseGenerated(DatabaseGeneratedOption.None)]
      public int Id { get; set; }
      [MaxLength(80), Index]
      public string Title { get; set; }
      public DateTime Published { get; set; }
    }

    public class Library : DbContext
    {
      public Library(System.Data.Common.DbConnection connection) : base(connection, true) { }
      public DbSet<Book> Books { get; set; }
    }

    public class Application : MarshalByRefObject
    {
      public string Run(string connectionString)
      {
        DbConfiguration.SetConfiguration(new OracleEntityProviderServicesConfiguration());
        OracleEntityProviderConfig.Instance.Workarounds.IgnoreDboSchemaName = true;
        var configuration = new DbMigrationsConfiguration
        {
          ContextType = typeof(Library),
          ContextKey = "Library",
          AutomaticMigrationsEnabled = true,
          MigrationsAssembly = typeof(Library).Assembly,
          MigrationsNamespace = typeof(Library).FullName
        };
        var migrator = new DbMigrator(configuration, new Library(new OracleConnection(connectionString)));
        string script = new System.Data.Entity.Migrations.Infrastructure.MigratorScriptingDecorator(migrator).ScriptUpdate(null, null);
        // Update-Database applies it; the application then saves and queries a book.
        new DbMigrator(configuration, new Library(new OracleConnection(connectionString))).Update();
        Database.SetInitializer<Library>(null);
        using (var library = new Library(new OracleConnection(connectionString)))
        {
          library.Books.Add(new Book { Id = 7, Title = "Dune", Published = new DateTime(1965, 8, 1) });
          library.SaveChanges();
          return script + Environment.NewLine + "first " + library.Books.First(b => b.Title.StartsWith("Du") && b.Published.Year == 1965).Id;
        }
      }
    }

    // EF6's default key: an int identity, filled by the sequence and BEFORE INSERT trigger that the
    // migration creates; SaveChanges reads each generated key back.
    public class Note
    {
      public int Id { get; set; }
      [MaxLength(40)]
      public string Title { get; set; }
    }

    public class Notebook : DbContext
    {
      public Notebook(System.Data.Common.DbConnection connection) : base(connection, true) { }
      public DbSet<Note> Notes { get; set; }
    }

    public class IdentityApplication : MarshalByRefObject
    {
      public string[] Run(string connectionString)
      {
        DbConfiguration.SetConfiguration(new OracleEntityProviderServicesConfiguration());
        OracleEntityProviderConfig.Instance.Workarounds.IgnoreDboSchemaName = true;
        var configuration = new DbMigrationsConfiguration { ContextType = typeof(Notebook), ContextKey = "Notebook", AutomaticMigrationsEnabled = true,
          MigrationsAssembly = typeof(Notebook).Assembly, MigrationsNamespace = typeof(Notebook).FullName };
        string[] scripts = new string[2];
        for (int i = 0; i < 2; i++)
        {
          scripts[i] = new System.Data.Entity.Migrations.Infrastructure.MigratorScriptingDecorator(new DbMigrator(configuration, new Notebook(new OracleConnection(connectionString)))).ScriptUpdate(null, null);
          new DbMigrator(configuration, new Notebook(new OracleConnection(connectionString))).Update();
        }
        Database.SetInitializer<Notebook>(null);
        using (var notebook = new Notebook(new OracleConnection(connectionString)))
        {
          var notes = new[] { new Note { Title = "a" }, new Note { Title = "b" }, new Note { Title = "c" } };
          notebook.Notes.AddRange(notes);
          notebook.SaveChanges();
          return new[] { scripts[0], scripts[1], string.Join(",", notes.Select(n => n.Id + n.Title)) };
        }
      }
    }

    [Fact]
    public void IdentityKeysComeFromTheSequenceAndASecondUpdateScriptsNothing()
    {
      AppDomain domain = AppDomain.CreateDomain("ef6-identity", null, AppDomain.CurrentDomain.SetupInformation);
      try
      {
        var application = (IdentityApplication)domain.CreateInstanceAndUnwrap(typeof(IdentityApplication).Assembly.FullName, typeof(IdentityApplication).FullName);
        string[] result = application.Run(server.ConnectionString());
        Assert.Contains("CREATE OR REPLACE TRIGGER \"Notes_INS_TRG\"", result[0]);
        Assert.Equal("", result[1].Trim());
        Assert.Equal("1a,2b,3c", result[2]);
      }
      finally
      {
        AppDomain.Unload(domain);
      }
    }

    [Fact]
    public void UpdateDatabaseScriptCreatesTablesAndHistory()
    {
      AppDomain domain = AppDomain.CreateDomain("ef6-migrator", null, AppDomain.CurrentDomain.SetupInformation);
      try
      {
        var application = (Application)domain.CreateInstanceAndUnwrap(typeof(Application).Assembly.FullName, typeof(Application).FullName);
        string script = application.Run(server.ConnectionString());
        Assert.Contains("CREATE TABLE \"BOOKS\" (" + Environment.NewLine + "  \"Id\" NUMBER(10) NOT NULL," + Environment.NewLine + "  \"Title\" NVARCHAR2(80),", script);
        Assert.Contains("CREATE INDEX \"IX_BOOKS_Title\" ON \"BOOKS\" (\"Title\")", script);
        Assert.Contains("CREATE TABLE \"__MigrationHistory\" (", script);
        Assert.Contains("_AutomaticMigration', N'Library', HEXTORAW('1F8B", script);
        Assert.EndsWith(Environment.NewLine + "first 7", script);
      }
      finally
      {
        AppDomain.Unload(domain);
      }
    }
  }
}
