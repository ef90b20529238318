using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Linq;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Entity;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P004
{
  // An EF6 application against the stand-in server: OracleEntityProviderServicesConfiguration
  // registers the provider, a LINQ query runs and SaveChanges inserts. EF's configuration is set
  // once per application domain, so the application runs in a domain of its own.
  public class RoundTripTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public RoundTripTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Table("DEPT", Schema = "SCOTT")]
    public class Dept
    {
      [Key, Column("DEPTNO"), DatabaseGenerated(DatabaseGeneratedOption.None)]
      public int Deptno { get; set; }
      [Column("DNAME", TypeName = "VARCHAR2"), MaxLength(14)]
      public string Dname { get; set; }
    }

    public class Scott : DbContext
    {
      public Scott(System.Data.Common.DbConnection connection, DbCompiledModel model) : base(connection, model, true) { }
      public DbSet<Dept> Depts { get; set; }
    }

    public class Application : MarshalByRefObject
    {
      /// <summary>The Scott context over the stand-in, with the provider registered in code unless codeBased is false.</summary>
      private static Scott Open(string connectionString, bool codeBased = true)
      {
        if (codeBased)
          DbConfiguration.SetConfiguration(new OracleEntityProviderServicesConfiguration());
        Database.SetInitializer<Scott>(null);
        var builder = new DbModelBuilder();
        builder.Entity<Dept>();
        DbCompiledModel model = builder.Build(new DbProviderInfo("Devart.Data.Oracle", "Oracle, 11.2.0.1")).Compile();
        return new Scott(new OracleConnection(connectionString), model);
      }

      public string[] Run(string connectionString, bool codeBased = true)
      {
        var lines = new List<string>();
        using (var context = Open(connectionString, codeBased))
        {
          int deptno = 20;
          lines.AddRange(context.Depts.Where(d => d.Deptno > deptno).OrderBy(d => d.Dname).ToList().Select(d => d.Deptno + " " + d.Dname));
          lines.Add("first " + context.Depts.OrderBy(d => d.Deptno).First(d => d.Dname.StartsWith("SAL")).Deptno);
          context.Depts.Add(new Dept { Deptno = 50, Dname = "RESEARCH" });
          lines.Add("saved " + context.SaveChanges());
        }
        return lines.ToArray();
      }

      public string[] RegexpResultTypes(string connectionString)
      {
        using (var context = Open(connectionString))
        {
          var depts = ((IObjectContextAdapter)context).ObjectContext.CreateObjectSet<Dept>();
          return new[] { ((ObjectQuery)depts.Select(d => OracleFunctions.RegexpSubstr(d.Dname, "S."))).GetResultType().EdmType.Name,
            ((ObjectQuery)depts.Select(d => OracleFunctions.RegexpReplace(d.Dname, "S", "s"))).GetResultType().EdmType.Name,
            ((ObjectQuery)depts.Select(d => OracleFunctions.ToTimestampTz(d.Dname))).GetResultType().EdmType.Name,
            ((ObjectQuery)depts.Select(d => OracleFunctions.ToTimestampTz(d.Dname, "YYYY-MM-DD HH24:MI TZH:TZM"))).GetResultType().EdmType.Name,
            ((ObjectQuery)depts.Select(d => OracleFunctions.ToTimestampTz(d.Dname, "YYYY-MM-DD HH24:MI TZH:TZM", "NLS_DATE_LANGUAGE = AMERICAN"))).GetResultType().EdmType.Name,
            ((ObjectQuery)depts.Select(d => OracleFunctions.FromTz(OracleFunctions.Sysdate(), "+05:00"))).GetResultType().EdmType.Name };
        }
      }

      public string[] Atan2OfOneOperand(string connectionString)
      {
        using (var context = Open(connectionString))
          return context.Depts.Select(d => OracleFunctions.Atan2((decimal?)d.Deptno)).ToList()
            .Concat(context.Depts.Select(d => OracleFunctions.Atan2((double?)d.Deptno)).ToList()).Select(v => Math.Round(v.Value, 4).ToString(System.Globalization.CultureInfo.InvariantCulture)).ToArray();
      }
    }

    [Fact]
    public void LinqQueryReturnsRowsAndSaveChangesInserts()
    {
      using (var connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        foreach (string sql in new[] { "CREATE TABLE DEPT (DEPTNO NUMBER(2) PRIMARY KEY, DNAME VARCHAR2(14))",
          "INSERT INTO DEPT VALUES (10, 'ACCOUNTING')", "INSERT INTO DEPT VALUES (30, 'SALES')", "INSERT INTO DEPT VALUES (40, 'OPERATIONS')" })
          new OracleCommand(sql, connection).ExecuteNonQuery();
      }
      AppDomain domain = AppDomain.CreateDomain("ef6-application", null, AppDomain.CurrentDomain.SetupInformation);
      try
      {
        var application = (Application)domain.CreateInstanceAndUnwrap(typeof(Application).Assembly.FullName, typeof(Application).FullName);
        Assert.Equal(new[] { "40 OPERATIONS", "30 SALES", "first 30", "saved 1" }, application.Run(server.ConnectionString()));
      }
      finally
      {
        AppDomain.Unload(domain);
      }
      using (var connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        Assert.Equal("RESEARCH", new OracleCommand("SELECT DNAME FROM DEPT WHERE DEPTNO = 50", connection).ExecuteScalar());
      }
    }

    // REGEXP_SUBSTR and REGEXP_REPLACE give text, TO_TIMESTAMP_TZ and FROM_TZ a value with its
    // offset: EF joins each stub to the manifest's function and reads the column as that function's
    // type. Atan2 of one operand is ATAN2(y, 1), the arctangent of y.
    [Fact]
    public void RegexpSubstrAndReplaceResultsAreText()
    {
      AppDomain domain = AppDomain.CreateDomain("ef6-regexp", null, AppDomain.CurrentDomain.SetupInformation);
      try
      {
        var application = (Application)domain.CreateInstanceAndUnwrap(typeof(Application).Assembly.FullName, typeof(Application).FullName);
        Assert.Equal(new[] { "String", "String", "DateTimeOffset", "DateTimeOffset", "DateTimeOffset", "DateTimeOffset" }, application.RegexpResultTypes(server.ConnectionString()));
        using (var server = new OracleServerFixture())
        using (var connection = new OracleConnection(server.ConnectionString()))
        {
          connection.Open();
          foreach (string sql in new[] { "CREATE TABLE DEPT (DEPTNO NUMBER(2) PRIMARY KEY, DNAME VARCHAR2(14))", "INSERT INTO DEPT VALUES (1, 'ONE')" })
            new OracleCommand(sql, connection).ExecuteNonQuery();
          Assert.Equal(new[] { "0.7854", "0.7854" }, application.Atan2OfOneOperand(server.ConnectionString()));
        }
      }
      finally
      {
        AppDomain.Unload(domain);
      }
    }

    // The other registration: the application's config file names the provider services and the
    // ADO.NET factory by the invariant name Devart.Data.Oracle.
    [Fact]
    public void AppConfigProviderEntryLoadsTheProvider()
    {
      using (var server = new OracleServerFixture())
      using (var connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        foreach (string sql in new[] { "CREATE TABLE DEPT (DEPTNO NUMBER(2) PRIMARY KEY, DNAME VARCHAR2(14))", "INSERT INTO DEPT VALUES (30, 'SALES')" })
          new OracleCommand(sql, connection).ExecuteNonQuery();
        Assert.Equal(new[] { "30 SALES", "first 30", "saved 1" }, RunWithConfigFile(server.ConnectionString()));
      }
    }

    private static string[] RunWithConfigFile(string connectionString)
    {
      string config = System.IO.Path.GetTempFileName();
      System.IO.File.WriteAllText(config, @"<?xml version=""1.0""?>
<configuration>
  <configSections>
    <section name=""entityFramework"" type=""System.Data.Entity.Internal.ConfigFile.EntityFrameworkSection, EntityFramework"" />
  </configSections>
  <entityFramework>
    <providers>
      <provider invariantName=""Devart.Data.Oracle"" type=""Devart.Data.Oracle.Entity.OracleEntityProviderServices, Devart.Data.Oracle.Entity.EF6"" />
    </providers>
  </entityFramework>
  <system.data>
    <DbProviderFactories>
      <remove invariant=""Devart.Data.Oracle"" />
      <add name=""dotConnect for Oracle"" invariant=""Devart.Data.Oracle"" description=""Oracle"" type=""Devart.Data.Oracle.OracleProviderFactory, Devart.Data.Oracle"" />
    </DbProviderFactories>
  </system.data>
</configuration>");
      AppDomainSetup setup = AppDomain.CurrentDomain.SetupInformation;
      setup.ConfigurationFile = config;
      AppDomain domain = AppDomain.CreateDomain("ef6-appconfig", null, setup);
      try
      {
        var application = (Application)domain.CreateInstanceAndUnwrap(typeof(Application).Assembly.FullName, typeof(Application).FullName);
        return application.Run(connectionString, false);
      }
      finally
      {
        AppDomain.Unload(domain);
        System.IO.File.Delete(config);
      }
    }
  }
}
