using System;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Common.CommandTrees.ExpressionBuilder;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity;
using Devart.Data.Oracle.Entity.Configuration;
using Devart.Data.Oracle.Entity.Migrations;
using Xunit;
using PrimitiveTypeKind = System.Data.Entity.Core.Metadata.Edm.PrimitiveTypeKind;

namespace Security.Tests.P004
{
  [Collection("ProviderSettings")]
  public class MigrationSqlGeneratorTests
  {
    static string[] Generate(params MigrationOperation[] operations)
    {
      return new OracleEntityMigrationSqlGenerator().Generate(operations, "Oracle, 11.2.0.2").Select(s => s.Sql).ToArray();
    }

    static CreateTableOperation Orders()
    {
      var create = new CreateTableOperation("dbo.Orders");
      create.Columns.Add(new ColumnModel(PrimitiveTypeKind.Int32) { Name = "Id", IsNullable = false, IsIdentity = true });
      create.Columns.Add(new ColumnModel(PrimitiveTypeKind.String) { Name = "Customer", MaxLength = 50 });
      create.Columns.Add(new ColumnModel(PrimitiveTypeKind.String) { Name = "Notes" });
      create.Columns.Add(new ColumnModel(PrimitiveTypeKind.Decimal) { Name = "Total", Precision = 10, Scale = 2, IsNullable = false });
      create.PrimaryKey = new AddPrimaryKeyOperation { Name = "PK_Orders", Columns = { "Id" } };
      return create;
    }

    [Fact]
    public void CreateTableWritesColumnsKeyAndIdentitySequence()
    {
      string[] sql = Generate(Orders());
      Assert.Equal(3, sql.Length);
      Assert.Equal("CREATE TABLE \"dbo\".\"Orders\" (" + Environment.NewLine +
        "  \"Id\" NUMBER(10) NOT NULL," + Environment.NewLine +
        "  \"Customer\" NVARCHAR2(50)," + Environment.NewLine +
        "  \"Notes\" NCLOB," + Environment.NewLine +
        "  \"Total\" NUMBER(10,2) NOT NULL," + Environment.NewLine +
        "  CONSTRAINT \"PK_Orders\" PRIMARY KEY (\"Id\")" + Environment.NewLine + ")", sql[0]);
      Assert.Equal("CREATE SEQUENCE \"dbo\".\"Orders_SEQ\"", sql[1]);
      Assert.Contains("SELECT \"dbo\".\"Orders_SEQ\".NEXTVAL INTO :NEW.\"Id\" FROM DUAL;", sql[2]);
    }

    [Fact]
    public void ColumnIndexKeyAndDropOperations()
    {
      ProviderSettings.Workarounds().IgnoreDboSchemaName(true);
      try
      {
        string[] sql = Generate(
          new AddColumnOperation("dbo.Orders", new ColumnModel(PrimitiveTypeKind.Boolean) { Name = "Paid", IsNullable = false }),
          new AlterColumnOperation("dbo.Orders", new ColumnModel(PrimitiveTypeKind.String) { Name = "Customer", MaxLength = 100, IsNullable = false }, false),
          new CreateIndexOperation { Table = "dbo.Orders", Columns = { "Customer" }, IsUnique = true },
          new AddForeignKeyOperation { Name = "FK_Lines_Orders", DependentTable = "dbo.Lines", PrincipalTable = "dbo.Orders", DependentColumns = { "OrderId" }, PrincipalColumns = { "Id" }, CascadeDelete = true },
          new DropIndexOperation { Table = "dbo.Orders", Columns = { "Customer" } },
          new DropTableOperation("dbo.Orders", Orders()));
        // A NOT NULL column added to a filled table gets its type's zero.
        Assert.Equal("ALTER TABLE \"Orders\" ADD (\"Paid\" NUMBER(1) DEFAULT 0 NOT NULL)", sql[0]);
        // MODIFY lets the "already (NOT) NULL" errors pass.
        Assert.Contains("EXECUTE IMMEDIATE 'ALTER TABLE \"Orders\" MODIFY (\"Customer\" NVARCHAR2(100) NOT NULL)';", sql[1]);
        Assert.Contains("SQLCODE NOT IN (-1442, -1451)", sql[1]);
        // Index names are per schema in Oracle: the generated name gets the table's.
        Assert.Equal("CREATE UNIQUE INDEX \"IX_Orders_Customer\" ON \"Orders\" (\"Customer\")", sql[2]);
        Assert.Equal("ALTER TABLE \"Lines\" ADD CONSTRAINT \"FK_Lines_Orders\" FOREIGN KEY (\"OrderId\") REFERENCES \"Orders\" (\"Id\") ON DELETE CASCADE", sql[3]);
        Assert.Equal("DROP INDEX \"IX_Orders_Customer\"", sql[4]);
        Assert.Equal(new[] { "DROP TABLE \"Orders\"", "DROP SEQUENCE \"Orders_SEQ\"" }, sql.Skip(5).ToArray());
        // An operation without a kind of its own passes the rewriting and is refused by its name.
        var error = Assert.Throws<NotSupportedException>(() => Generate(new AlterProcedureOperation("dbo.Touch", "BEGIN NULL; END;")));
        Assert.Contains("AlterProcedureOperation", error.Message);
      }
      finally
      {
        ProviderSettings.Workarounds().IgnoreDboSchemaName(false);
      }
    }

    [Fact]
    public void HistoryRowsAreInsertedAndDeleted()
    {
      var text = TypeUsage.CreateStringTypeUsage(PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.String), true, false);
      var blob = TypeUsage.CreateBinaryTypeUsage(PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.Binary), false);
      var columns = new[] { EdmProperty.Create("MigrationId", text), EdmProperty.Create("ContextKey", text), EdmProperty.Create("Model", blob), EdmProperty.Create("ProductVersion", text) };
      var type = EntityType.Create("HistoryRow", "CodeFirstDatabaseSchema", DataSpace.CSpace, new[] { "MigrationId", "ContextKey" }, columns, null);
      var set = EntitySet.Create("HistoryRow", "dbo", "__MigrationHistory", null, type, null);
      EntityContainer.Create("CodeFirstDatabase", DataSpace.CSpace, new[] { set }, null, null);
      var target = set.Scan().BindAs("t");
      byte[] model = Enumerable.Range(0, 2500).Select(i => (byte)i).ToArray();
      var insert = new DbInsertCommandTree(new MetadataWorkspace(), DataSpace.CSpace, target, Array.AsReadOnly(new DbModificationClause[] {
        DbExpressionBuilder.SetClause(target.Variable.Property("MigrationId"), DbExpression.FromString("201601010000000_Init")),
        DbExpressionBuilder.SetClause(target.Variable.Property("ContextKey"), DbExpression.FromString("Shop.Context")),
        DbExpressionBuilder.SetClause(target.Variable.Property("Model"), DbExpression.FromBinary(model)),
        DbExpressionBuilder.SetClause(target.Variable.Property("ProductVersion"), DbExpression.FromString("6.4.4")) }), null);
      var delete = new DbDeleteCommandTree(new MetadataWorkspace(), DataSpace.CSpace, target,
        target.Variable.Property("MigrationId").Equal(DbExpression.FromString("201601010000000_Init")).And(target.Variable.Property("ContextKey").Equal(DbExpression.FromString("O'Brien"))));

      string[] sql = Generate(new HistoryOperation(new DbModificationCommandTree[] { insert, delete }));
      // The model is longer than one RAW literal, so the row is inserted from a PL/SQL block that
      // builds the BLOB in pieces.
      Assert.StartsWith("DECLARE", sql[0]);
      Assert.Equal(2, sql[0].Split(new[] { "DBMS_LOB.APPEND" }, StringSplitOptions.None).Length - 1);
      Assert.Contains("INSERT INTO \"dbo\".\"__MigrationHistory\" (\"MigrationId\", \"ContextKey\", \"Model\", \"ProductVersion\") VALUES (N'201601010000000_Init', N'Shop.Context', model_blob, N'6.4.4');", sql[0]);
      Assert.Equal("DELETE FROM \"dbo\".\"__MigrationHistory\" WHERE \"MigrationId\" = N'201601010000000_Init' AND \"ContextKey\" = N'O''Brien'", sql[1]);
    }

    [Fact]
    public void AnonymousArgumentsConfigureTheStatements()
    {
      var create = new CreateTableOperation("Orders", new { Tablespace = "USERS", Unlogged = true, IdentitySequenceName = "ORDER_IDS" });
      create.Columns.Add(new ColumnModel(PrimitiveTypeKind.Int32) { Name = "Id", IsNullable = false, IsIdentity = true });
      string[] sql = Generate(create,
        new AddColumnOperation("Orders", new ColumnModel(PrimitiveTypeKind.Int32) { Name = "Qty", IsNullable = false },
          new { NotNullConstraintName = "QTY_NN", CheckConstraintName = "QTY_POS", CheckConstraintExpression = "\"Qty\" > 0" }),
        new AddColumnOperation("Orders", new ColumnModel(PrimitiveTypeKind.Int32) { Name = "Twice" }, new { VirtualColumnExpression = "\"Qty\" * 2" }),
        new AlterColumnOperation("Orders", new ColumnModel(PrimitiveTypeKind.String) { Name = "Notes", IsNullable = false }, false,
          new { DataTypeAlteringEnabled = false, ErrorCatchingForNullableAltering = false }),
        new DropTableOperation("Orders", new { IdentitySequenceDroppingEnabled = true, IdentitySequenceName = "ORDER_IDS" }));
      Assert.EndsWith(") NOLOGGING TABLESPACE \"USERS\"", sql[0]);
      Assert.Equal("CREATE SEQUENCE \"ORDER_IDS\"", sql[1]);
      Assert.Contains("SELECT \"ORDER_IDS\".NEXTVAL", sql[2]);
      Assert.Equal("ALTER TABLE \"Orders\" ADD (\"Qty\" NUMBER(10) DEFAULT 0 CONSTRAINT \"QTY_NN\" NOT NULL CONSTRAINT \"QTY_POS\" CHECK (\"Qty\" > 0))", sql[3]);
      Assert.Equal("ALTER TABLE \"Orders\" ADD (\"Twice\" NUMBER(10) GENERATED ALWAYS AS (\"Qty\" * 2) VIRTUAL)", sql[4]);
      Assert.Equal("ALTER TABLE \"Orders\" MODIFY (\"Notes\" NOT NULL)", sql[5]);
      Assert.Equal(new[] { "DROP TABLE \"Orders\"", "DROP SEQUENCE \"ORDER_IDS\"" }, sql.Skip(6).ToArray());
    }

    [Fact]
    public void ColumnAnnotationsConfigureTableColumns()
    {
      var create = new CreateTableOperation("Items");
      create.Columns.Add(new ColumnModel(PrimitiveTypeKind.Int32) { Name = "Qty", IsNullable = false,
        Annotations = OracleColumnAnnotations.Create(notNullConstraintName: "QTY_NN", checkConstraintExpression: "\"Qty\" > 0") });
      create.Columns.Add(new ColumnModel(PrimitiveTypeKind.Int32) { Name = "Twice", Annotations = OracleColumnAnnotations.Create(virtualColumnExpression: "\"Qty\" * 2") });
      Assert.Contains("\"Qty\" NUMBER(10) CONSTRAINT \"QTY_NN\" NOT NULL CHECK (\"Qty\" > 0)," + Environment.NewLine +
        "  \"Twice\" NUMBER(10) GENERATED ALWAYS AS (\"Qty\" * 2) VIRTUAL", Generate(create)[0]);
    }

    [Fact]
    public void ManifestTokenAndMaxStringSizeSetTheStringLimit()
    {
      var column = new AddColumnOperation("T", new ColumnModel(PrimitiveTypeKind.String) { Name = "Notes", MaxLength = 6000, IsUnicode = false });
      Func<string, string> sql = token => new OracleEntityMigrationSqlGenerator().Generate(new[] { column }, token).Single().Sql;
      Assert.Equal("ALTER TABLE \"T\" ADD (\"Notes\" CLOB)", sql("Oracle, 12.1.0.1"));
      Assert.EndsWith("(\"Notes\" VARCHAR2(6000))", sql("TimesTen, 11.2.2"));
      OracleEntityProviderConfig.Instance.DatabaseScript.Column.MaxStringSize = OracleMaxStringSize.Extended;
      try
      {
        Assert.EndsWith("(\"Notes\" VARCHAR2(6000))", sql("Oracle, 12.1.0.1"));
        Assert.EndsWith("(\"Notes\" CLOB)", sql("Oracle, 11.2.0.2"));
      }
      finally
      {
        OracleEntityProviderConfig.Instance.DatabaseScript.Column.MaxStringSize = OracleMaxStringSize.Standard;
      }
      Assert.Throws<ArgumentException>(() => sql("Sybase, 15"));
    }

    [Fact]
    public void TwoIdentityColumnsAreRejected()
    {
      var create = Orders();
      create.Columns.Add(new ColumnModel(PrimitiveTypeKind.Int64) { Name = "Number", IsIdentity = true });
      var error = Assert.Throws<InvalidOperationException>(() => Generate(create));
      Assert.Contains("\"Id\", \"Number\"", error.Message);
    }

    [Fact]
    public void ConfigurationTurnsOffForeignKeysAndTableNamesInIndexNames()
    {
      var config = OracleEntityProviderConfig.Instance;
      config.DatabaseScript.ForeignKey.Enabled = false;
      config.CodeFirstOptions.AddTableNameInDefaultIndexName = false;
      try
      {
        Assert.Equal(new[] { "CREATE INDEX \"IX_Customer\" ON \"Orders\" (\"Customer\")" }, Generate(
          new AddForeignKeyOperation { Name = "FK", DependentTable = "L", PrincipalTable = "O", DependentColumns = { "A" }, PrincipalColumns = { "B" } },
          new CreateIndexOperation { Table = "Orders", Columns = { "Customer" } }));
      }
      finally
      {
        config.DatabaseScript.ForeignKey.Enabled = true;
        config.CodeFirstOptions.AddTableNameInDefaultIndexName = true;
      }
    }
  }
}
