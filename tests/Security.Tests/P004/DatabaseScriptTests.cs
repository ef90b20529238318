using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Entity;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P004
{
  // Code-first database creation as an EF6 application does it: the script of a small model, then
  // Database.Exists/Create/Delete against the stand-in server.
  public class DatabaseScriptTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public DatabaseScriptTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Table("CUSTOMERS", Schema = "SCOTT")]
    public class Customer
    {
      [DatabaseGenerated(DatabaseGeneratedOption.None)]
      public int Id { get; set; }
      [MaxLength(40), Required]
      public string Name { get; set; }
      public virtual ICollection<Order> Orders { get; set; }
    }

    [Table("ORDERS", Schema = "SCOTT")]
    public class Order
    {
      [DatabaseGenerated(DatabaseGeneratedOption.None)]
      public int Id { get; set; }
      public int CustomerId { get; set; }
      public virtual Customer Customer { get; set; }
      public decimal Total { get; set; }
    }

    [Table("NOTES", Schema = "SCOTT")]
    public class Note
    {
      public int Id { get; set; }
      public string Text { get; set; }
    }

    [Table("EVENTS", Schema = "SCOTT")]
    public class Event
    {
      [DatabaseGenerated(DatabaseGeneratedOption.None)]
      public int Id { get; set; }
      public DateTime At { get; set; }
      public DateTimeOffset Zoned { get; set; }
    }

    public class Shop : DbContext
    {
      public Shop(System.Data.Common.DbConnection connection, DbCompiledModel model) : base(connection, model, true) { }
      public DbSet<Customer> Customers { get; set; }
      public DbSet<Order> Orders { get; set; }
    }

    public class Application : MarshalByRefObject
    {
      public string[] Run(string connectionString)
      {
        DbConfiguration.SetConfiguration(new OracleEntityProviderServicesConfiguration());
        Database.SetInitializer<Shop>(null);
        var builder = new DbModelBuilder();
        builder.Entity<Customer>();
        builder.Entity<Order>();
        DbCompiledModel model = builder.Build(new DbProviderInfo("Devart.Data.Oracle", "Oracle, 11.2.0.1")).Compile();
        var lines = new List<string>();
        using (var context = new Shop(new OracleConnection(connectionString), model))
        {
          lines.Add(((IObjectContextAdapter)context).ObjectContext.CreateDatabaseScript());
          lines.Add("exists " + context.Database.Exists());
          // The stand-in (SQLite) has no ALTER TABLE ... ADD CONSTRAINT: keys stay out, their indexes in;
          // nor a "dbo" schema, which the history table's drop would name otherwise.
          Devart.Data.Oracle.Entity.Configuration.OracleEntityProviderConfig.Instance.DatabaseScript.ForeignKey.Enabled = false;
          Devart.Data.Oracle.Entity.Configuration.OracleEntityProviderConfig.Instance.Workarounds.IgnoreDboSchemaName = true;
          ((IObjectContextAdapter)context).ObjectContext.CreateDatabase();
          lines.Add("exists " + context.Database.Exists());
          context.Customers.Add(new Customer { Id = 1, Name = "Smith", Orders = new List<Order> { new Order { Id = 7, Total = 12.5m } } });
          lines.Add("saved " + context.SaveChanges());
          lines.Add(string.Join(",", context.Orders.Select(o => o.Customer.Name + " " + o.Total).ToList()));
          context.Database.Delete();
          lines.Add("exists " + context.Database.Exists());
        }
        return lines.ToArray();
      }

      public string Script(string connectionString, string manifestToken)
      {
        DbConfiguration.SetConfiguration(new OracleEntityProviderServicesConfiguration());
        var builder = new DbModelBuilder();
        Database.SetInitializer<DbContext>(null);
        builder.Entity<Note>();
        DbCompiledModel model = builder.Build(new DbProviderInfo("Devart.Data.Oracle", manifestToken)).Compile();
        using (var context = new DbContext(new OracleConnection(connectionString), model, true))
          return ((IObjectContextAdapter)context).ObjectContext.CreateDatabaseScript();
      }

      public string EventScript(string connectionString)
      {
        DbConfiguration.SetConfiguration(new OracleEntityProviderServicesConfiguration());
        var builder = new DbModelBuilder();
        Database.SetInitializer<DbContext>(null);
        builder.Entity<Event>();
        DbCompiledModel model = builder.Build(new DbProviderInfo("Devart.Data.Oracle", "Oracle, 11.2.0.1")).Compile();
        using (var context = new DbContext(new OracleConnection(connectionString), model, true))
          return ((IObjectContextAdapter)context).ObjectContext.CreateDatabaseScript();
      }
    }

    [Fact]
    public void ScriptCreateExistsDelete()
    {
      AppDomain domain = AppDomain.CreateDomain("ef6-ddl", null, AppDomain.CurrentDomain.SetupInformation);
      try
      {
        var application = (Application)domain.CreateInstanceAndUnwrap(typeof(Application).Assembly.FullName, typeof(Application).FullName);
        string[] lines = application.Run(server.ConnectionString());
        string script = lines[0];
        Assert.Contains("CREATE TABLE \"SCOTT\".\"CUSTOMERS\" (" + Environment.NewLine + "  \"Id\" NUMBER(10) NOT NULL," + Environment.NewLine +
          "  \"Name\" NVARCHAR2(40) NOT NULL," + Environment.NewLine + "  CONSTRAINT \"PK_CUSTOMERS\" PRIMARY KEY (\"Id\")" + Environment.NewLine + ")", script);
        // A required customer is deleted with its orders (the convention's cascade delete).
        Assert.Contains("ALTER TABLE \"SCOTT\".\"ORDERS\" ADD CONSTRAINT \"FK_Order_Customer\" FOREIGN KEY (\"CustomerId\") REFERENCES \"SCOTT\".\"CUSTOMERS\" (\"Id\") ON DELETE CASCADE", script);
        Assert.Contains("CREATE INDEX \"SCOTT\".\"IX_FK_Order_Customer\" ON \"SCOTT\".\"ORDERS\" (\"CustomerId\")", script);
        Assert.Equal(new[] { "exists False", "exists True", "saved 2", "Smith 12.5", "exists False" }, lines.Skip(1));
      }
      finally
      {
        AppDomain.Unload(domain);
      }
    }

    [Fact]
    public void IdentityKeyIsFilledByTriggerBefore12AndIsAnIdentityColumnFrom12()
    {
      AppDomain domain = AppDomain.CreateDomain("ef6-ddl", null, AppDomain.CurrentDomain.SetupInformation);
      try
      {
        var application = (Application)domain.CreateInstanceAndUnwrap(typeof(Application).Assembly.FullName, typeof(Application).FullName);
        string script = application.Script(server.ConnectionString(), "Oracle, 11.2.0.1");
        Assert.Contains("\"Id\" NUMBER(10) NOT NULL,", script);
        Assert.Contains("CREATE SEQUENCE \"SCOTT\".\"NOTES_SEQ\"", script);
        Assert.Contains("CREATE OR REPLACE TRIGGER \"SCOTT\".\"NOTES_INS_TRG\"" + Environment.NewLine + "  BEFORE INSERT ON \"SCOTT\".\"NOTES\"" + Environment.NewLine +
          "  FOR EACH ROW" + Environment.NewLine + "BEGIN" + Environment.NewLine + "  SELECT \"NOTES_SEQ\".NEXTVAL INTO :NEW.\"Id\" FROM DUAL;" + Environment.NewLine + "END;", script);
        script = application.Script(server.ConnectionString(), "Oracle, 12.1.0.1");
        Assert.Contains("\"Id\" NUMBER(10) GENERATED BY DEFAULT ON NULL AS IDENTITY NOT NULL,", script);
        Assert.DoesNotContain("SEQUENCE", script);
      }
      finally
      {
        AppDomain.Unload(domain);
      }
    }

    // A DateTime or DateTimeOffset mapped without a precision facet keeps the default precision, so
    // its column keeps the fractional seconds.
    [Fact]
    public void DateTimesWithoutPrecisionKeepFractionalSeconds()
    {
      AppDomain domain = AppDomain.CreateDomain("ef6-ddl", null, AppDomain.CurrentDomain.SetupInformation);
      try
      {
        var application = (Application)domain.CreateInstanceAndUnwrap(typeof(Application).Assembly.FullName, typeof(Application).FullName);
        string script = application.EventScript(server.ConnectionString());
        Assert.Contains("\"At\" TIMESTAMP(7) NOT NULL,", script);
        Assert.Contains("\"Zoned\" TIMESTAMP(7) WITH TIME ZONE NOT NULL,", script);
      }
      finally
      {
        AppDomain.Unload(domain);
      }
    }
  }
}
