using System;
using System.Data;
using System.IO;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Vs.DDEX;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P009
{
  public class DdexTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public DdexTests(OracleServerFixture server) { this.server = server; }

    // The Add Connection dialog's Test Connection: the factory's connection support opens the
    // connection the properties give; its data source information answers from the provider.
    // The provider factory's connections pass the licence check, which refuses here: the support
    // is given a connection made directly.
    [Fact]
    public void TheConnectionSupportOpensTheConnectionOfTheProperties()
    {
      OracleProviderObjectFactory factory = new OracleProviderObjectFactory();
      OracleConnectionProperties properties = (OracleConnectionProperties)factory.CreateObject(typeof(DataConnectionProperties));
      properties.Parse(server.ConnectionString());
      DataConnectionSupport support = (DataConnectionSupport)factory.CreateObject(typeof(DataConnectionSupport));
      support.Initialize(new OracleConnection());
      DataConnection connection = new DataConnection(support, properties.ToFullString());
      Assert.True(support.Open(false));
      Assert.Equal(ConnectionState.Open, ((OracleConnection)support.ProviderObject).State);
      Assert.Equal(":", connection.SourceInformation["ParameterPrefix"]);
      support.Close();

      properties["Password"] = "wrong";
      DataConnectionSupport refused = (DataConnectionSupport)factory.CreateObject(typeof(DataConnectionSupport));
      refused.Initialize(new OracleConnection());
      new DataConnection(refused, properties.ToFullString());
      Assert.Contains("ORA-01017", Assert.ThrowsAny<Exception>(() => refused.Open(false)).Message);
    }

    // Server Explorer expands a connection: the object support's Enumerate actions list the root
    // node and the user's tables through the provider's enumerator.
    [Fact]
    public void ServerExplorerListsTheRootAndTheTables()
    {
      using (OracleConnection oracle = new OracleConnection(server.ConnectionString()))
      {
        oracle.Open();
        new OracleCommand("CREATE TABLE DDEX_DEPT (DEPTNO NUMBER(2) PRIMARY KEY, DNAME VARCHAR2(14))", oracle).ExecuteNonQuery();
      }
      OracleProviderObjectFactory factory = new OracleProviderObjectFactory();
      DataConnectionSupport support = (DataConnectionSupport)factory.CreateObject(typeof(DataConnectionSupport));
      support.Initialize(new OracleConnection());
      DataConnection connection = new DataConnection(support, server.ConnectionString());
      DataObjectSupport objects = new OracleDataObjectSupport();
      using (DataReader root = connection.EnumerateObjects(objects, "", null))
      {
        Assert.True(root.Read());
        Assert.Equal("SCOTT", root.GetItem("User"));
      }
      using (DataReader tables = connection.EnumerateObjects(objects, "Table", new object[] { "SCOTT" }))
      {
        bool found = false;
        while (tables.Read())
          found |= "DDEX_DEPT".Equals(tables.GetItem(1));
        Assert.True(found);
      }
    }

    // The package members of a schema: PackageObject with only the schema restriction lists the
    // members of every package.
    [Fact]
    public void PackageObjectsOfASchemaListEveryPackageMember()
    {
      using (OracleConnection oracle = new OracleConnection(server.ConnectionString()))
      {
        oracle.Open();
        new OracleCommand("CREATE PACKAGE DDEX_PKG AS PROCEDURE PING(P_NO IN NUMBER); END DDEX_PKG;", oracle).ExecuteNonQuery();
      }
      OracleProviderObjectFactory factory = new OracleProviderObjectFactory();
      DataConnectionSupport support = (DataConnectionSupport)factory.CreateObject(typeof(DataConnectionSupport));
      support.Initialize(new OracleConnection());
      DataConnection connection = new DataConnection(support, server.ConnectionString());
      using (DataReader members = connection.EnumerateObjects(new OracleDataObjectSupport(), "PackageObject", new object[] { "SCOTT" }))
      {
        bool found = false;
        while (members.Read())
          found |= "DDEX_PKG.PING".Equals(members.GetItem("FullName"));
        Assert.True(found);
      }
    }

    // 009's own rule over the properties: only a Server makes them complete.
    [Fact]
    public void ConnectionPropertiesAreCompleteOnlyWithAServer()
    {
      Assert.True(new OracleConnectionProperties("Data Source=ora1;UID=scott;PWD=tiger").IsComplete);
      Assert.False(new OracleConnectionProperties().IsComplete);
      Assert.False(new OracleConnectionProperties("Server=;User Id=scott").IsComplete);
    }

    [Fact]
    public void TypeMapperMapsOracleTypes()
    {
      OracleObjectConceptMapper mapper = new OracleObjectConceptMapper();
      Func<string, string, object> map = (concept, type) => mapper.MapValuesToConcept("Column", concept, new object[] { type });
      Assert.Equal((int)OracleDbType.VarChar, map("ProviderDataType", "varchar2"));
      Assert.Equal((int)OracleDbType.TimeStampLTZ, map("ProviderDataType", "TIMESTAMP(6) WITH LOCAL TIME ZONE"));
      Assert.Equal((int)OracleDbType.TimeStampTZ, map("ProviderDataType", "TIMESTAMP(6) WITH TIME ZONE"));
      Assert.Equal((int)OracleDbType.IntervalDS, map("ProviderDataType", "INTERVAL DAY(2) TO SECOND(6)"));
      Assert.Equal((int)OracleDbType.IntervalYM, map("ProviderDataType", "INTERVAL YEAR(2) TO MONTH"));
      Assert.Equal((int)OracleDbType.Cursor, map("ProviderDataType", "REF CURSOR"));
      Assert.Equal((int)OracleDbType.Object, map("ProviderDataType", "SCOTT.ADDRESS_T"));
      Assert.Equal(DbType.DateTime, map("ProviderDbType", "DATE"));
      Assert.Equal(typeof(decimal), map("FrameworkDataType", "NUMBER"));
      Assert.Equal(typeof(string), map("FrameworkDataType", "NVARCHAR2"));
      Assert.Throws<ArgumentException>(() => mapper.MapValuesToConcept("Column", "ProviderDataType", new object[] { 1 }));
      Assert.Throws<NotImplementedException>(() => map("Precision", "NUMBER"));
    }

    [Fact]
    public void ResolverCompletesIdentifiersByTheObjectSupportTypes()
    {
      Assert.Equal(3, OracleDataObjectIdentifierResolver.GetIdentifierLength("Column"));
      Assert.Equal(2, OracleDataObjectIdentifierResolver.GetIdentifierLength("StoredProcedure"));
      Assert.Equal(-1, OracleDataObjectIdentifierResolver.GetIdentifierLength("Synonym"));

      DataConnection connection = new DataConnection(new AdoDotNetConnectionSupport("Devart.Data.Oracle"), "Server=ora1;User Id=scott;Password=tiger");
      OracleDataObjectIdentifierResolver resolver = new OracleDataObjectIdentifierResolver(connection);
      Assert.Equal(new object[] { "SCOTT", "EMP", "ENAME" }, resolver.ExpandIdentifier("Column", new object[] { null, "EMP", "ENAME" }));
      Assert.Equal(new object[] { "HR", "EMP" }, resolver.ExpandIdentifier("Table", new object[] { "HR", "EMP" }));
      connection = new DataConnection(new AdoDotNetConnectionSupport("Devart.Data.Oracle"), "Server=ora1;User Id=scott;Connect Mode=SysDba");
      Assert.Equal(new object[] { "SYS", "EMP" }, new OracleDataObjectIdentifierResolver(connection).ExpandIdentifier("Table", new object[] { "EMP" }));

      // The Server Explorer tree names the provider through its macro.
      using (StreamReader reader = new StreamReader(new OracleDataViewSupport().GetSupportStream()))
        Assert.Contains("<DisplayName>dotConnect for Oracle</DisplayName>", reader.ReadToEnd());
    }
  }
}
