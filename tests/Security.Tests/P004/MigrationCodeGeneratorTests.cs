using PrimitiveTypeKind = System.Data.Entity.Core.Metadata.Edm.PrimitiveTypeKind;
using System.Data.Entity.Migrations.Model;
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity.Migrations;
using Xunit;

namespace Security.Tests.P004
{
  [Collection("ProviderSettings")] // shares the static ProviderSettings with MigrationSqlGeneratorTests
  public class MigrationCodeGeneratorTests
  {
    static MigrationOperation[] Operations()
    {
      var create = new CreateTableOperation("dbo.Orders");
      create.Columns.Add(new ColumnModel(PrimitiveTypeKind.Int32) { Name = "Id", IsNullable = false, IsIdentity = true });
      create.Columns.Add(new ColumnModel(PrimitiveTypeKind.String) { Name = "Customer", MaxLength = 50 });
      create.PrimaryKey = new AddPrimaryKeyOperation { Columns = { "Id" } };
      return new MigrationOperation[] { create, new CreateIndexOperation { Table = "dbo.Orders", Columns = { "Customer" } } };
    }

    [Fact]
    public void CSharpGeneratorWritesMigrationClass()
    {
      var code = new OracleCSharpMigrationCodeGenerator().Generate("201601010000000_Init", Operations(), null, "M", "Shop.Migrations", "Init").UserCode;
      Assert.Contains("public partial class Init : DbMigration", code);
      Assert.Contains("CreateTable(", code);
      Assert.Contains("\"dbo.Orders\"", code);
      Assert.Contains(".Index(t => t.Customer)", code);
    }

    [Fact]
    public void VisualBasicGeneratorWritesVisualBasic()
    {
      var code = new OracleVisualBasicMigrationCodeGenerator().Generate("201601010000000_Init", Operations(), null, "M", "Shop.Migrations", "Init").UserCode;
      Assert.Contains("Public Partial Class Init", code);
      Assert.Contains("Inherits DbMigration", code);
      Assert.DoesNotContain("public partial class", code);
    }

    [Fact]
    public void IgnoreDboSchemaNameStripsPrefixFromGeneratedCode()
    {
      ProviderSettings.Workarounds().IgnoreDboSchemaName(true);
      try
      {
        var code = new OracleCSharpMigrationCodeGenerator().Generate("201601010000000_Init", Operations(), null, "M", "Shop.Migrations", "Init").UserCode;
        Assert.Contains("\"Orders\"", code);
        Assert.DoesNotContain("dbo.", code);
      }
      finally
      {
        ProviderSettings.Workarounds().IgnoreDboSchemaName(false);
      }
    }
  }
}
