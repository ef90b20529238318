using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Common.CommandTrees.ExpressionBuilder;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using Devart.Data.Oracle.Entity;
using Xunit;

namespace Security.Tests.P004
{
  // EF6 hands the provider store command trees; they are built here with EF6's metadata and
  // expression builder on a store table SCOTT.DEPT typed from the provider's own manifest, and
  // turned into commands through DbProviderServices.CreateCommandDefinition as EF does.
  [Collection("ProviderSettings")]
  public class QuerySqlTests
  {
    static readonly System.Data.Entity.Core.Common.DbProviderManifest Manifest = OracleEntityProviderServices.Instance.GetProviderManifest("Oracle, 11.2.0.1");

    static EntitySet Dept()
    {
      var types = Manifest.GetStoreTypes();
      EdmProperty deptno = EdmProperty.Create("DEPTNO", TypeUsage.CreateDefaultTypeUsage(types.Single(t => t.Name == "int")));
      EdmProperty dname = EdmProperty.Create("DNAME", TypeUsage.CreateStringTypeUsage(types.Single(t => t.Name == "VARCHAR2"), false, false, 14));
      dname.Nullable = true;
      EntityType type = EntityType.Create("DEPT", "Scott", DataSpace.SSpace, new[] { "DEPTNO" }, new[] { deptno, dname }, null);
      EntitySet set = EntitySet.Create("DEPT", "SCOTT", "DEPT", null, type, null);
      EntityContainer.Create("ScottStore", DataSpace.SSpace, new[] { set }, null, null);
      return set;
    }

    static DbCommand CreateCommand(DbExpression query)
    {
      return CreateCommand(new DbQueryCommandTree(new MetadataWorkspace(), DataSpace.SSpace, query, false));
    }

    static DbCommand CreateCommand(DbCommandTree tree)
    {
      return OracleEntityProviderServices.Instance.CreateCommandDefinition(Manifest, tree).CreateCommand();
    }

    static string Text(DbCommand command)
    {
      return System.Text.RegularExpressions.Regex.Replace(command.CommandText, @"\s+", " ");
    }

    [Fact]
    public void FilteredProjectionBecomesOracleSelectWithParameter()
    {
      DbExpressionBinding scan = Dept().Scan().BindAs("Extent1");
      DbExpressionBinding filter = scan.Filter(scan.Variable.Property("DEPTNO").Equal(
        TypeUsage.CreateDefaultTypeUsage(PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.Int32)).Parameter("p0"))).BindAs("Filter1");
      DbCommand command = CreateCommand(filter.Project(DbExpressionBuilder.NewRow(new[] { new KeyValuePair<string, DbExpression>("DNAME", filter.Variable.Property("DNAME")) })));
      Assert.Equal("SELECT \"Extent1\".\"DNAME\" FROM \"SCOTT\".\"DEPT\" \"Extent1\" WHERE \"Extent1\".\"DEPTNO\" = :p0",
        Text(command));
      DbParameter p0 = command.Parameters.Cast<DbParameter>().Single();
      Assert.Equal("p0", p0.ParameterName);
      Assert.Equal(System.Data.DbType.Int32, p0.DbType);
    }

    // SaveChanges sends one modification tree per row; values become typed parameters.
    [Fact]
    public void ModificationTreesBecomeDmlWithParameters()
    {
      DbExpressionBinding target = Dept().Scan().BindAs("target");
      DbCommand insert = CreateCommand(new DbInsertCommandTree(new MetadataWorkspace(), DataSpace.SSpace, target, new List<DbModificationClause> {
        DbExpressionBuilder.SetClause(target.Variable.Property("DEPTNO"), DbExpression.FromInt32(50)),
        DbExpressionBuilder.SetClause(target.Variable.Property("DNAME"), DbExpression.FromString("SALES")) }.AsReadOnly(), null));
      Assert.Equal("INSERT INTO \"SCOTT\".\"DEPT\"(\"DEPTNO\", \"DNAME\") VALUES (:p0, :p1)", Text(insert));
      Assert.Equal(new object[] { 50, "SALES" }, insert.Parameters.Cast<DbParameter>().Select(p => p.Value).ToArray());
      DbCommand delete = CreateCommand(new DbDeleteCommandTree(new MetadataWorkspace(), DataSpace.SSpace, target, target.Variable.Property("DEPTNO").Equal(DbExpression.FromInt32(50))));
      Assert.Equal("DELETE FROM \"SCOTT\".\"DEPT\" WHERE \"DEPTNO\" = :p0", Text(delete));
    }

    // A NOT in a modification predicate is written around its operand.
    [Fact]
    public void NotInAModificationPredicateWrapsItsOperand()
    {
      DbExpressionBinding target = Dept().Scan().BindAs("target");
      DbCommand delete = CreateCommand(new DbDeleteCommandTree(new MetadataWorkspace(), DataSpace.SSpace, target,
        target.Variable.Property("DEPTNO").Equal(DbExpression.FromInt32(50)).And(target.Variable.Property("DNAME").IsNull().Not())));
      Assert.Equal("DELETE FROM \"SCOTT\".\"DEPT\" WHERE \"DEPTNO\" = :p0 AND (NOT (\"DNAME\" IS NULL))", Text(delete));
    }

    // Provider functions (the manifest's store functions, as OracleFunctions maps them) and EF's
    // canonical functions translate to Oracle's.
    [Fact]
    public void StoreAndCanonicalFunctionsTranslate()
    {
      DbExpressionBinding scan = Dept().Scan().BindAs("Extent1");
      EdmFunction upper = Manifest.GetStoreFunctions().First(f => f.Name == "UPPER" && f.NamespaceName == "Devart.Data.Oracle");
      DbCommand command = CreateCommand(scan.Project(DbExpressionBuilder.NewRow(new[] {
        new KeyValuePair<string, DbExpression>("U", upper.Invoke(scan.Variable.Property("DNAME"))),
        new KeyValuePair<string, DbExpression>("S", EdmFunctions.Substring(scan.Variable.Property("DNAME"), DbExpression.FromInt32(1), DbExpression.FromInt32(3))) })));
      Assert.Equal("SELECT UPPER(\"Extent1\".\"DNAME\") AS \"U\", SUBSTR(\"Extent1\".\"DNAME\", 1, 3) AS \"S\" FROM \"SCOTT\".\"DEPT\" \"Extent1\"", Text(command));
      // An offset of 90 minutes from a column is +1:30, not +1.5:30.
      DbExpression one = DbExpression.FromInt32(1);
      command = CreateCommand(scan.Project(DbExpressionBuilder.NewRow(new[] { new KeyValuePair<string, DbExpression>("T",
        EdmFunctions.CreateDateTimeOffset(DbExpression.FromInt32(2020), one, one, one, one, DbExpression.FromDouble(0), scan.Variable.Property("DEPTNO"))) })));
      Assert.Contains("TRUNC(ABS(\"Extent1\".\"DEPTNO\") / 60)", Text(command));
    }

    // Spatial columns are SDO_GEOMETRY; EF's spatial functions become SDO_GEOM calls with the
    // configured tolerance (0.005 by default).
    [Fact]
    public void SpatialFunctionsTranslateToSdoGeom()
    {
      var types = Manifest.GetStoreTypes();
      EdmProperty id = EdmProperty.Create("ID", TypeUsage.CreateDefaultTypeUsage(types.Single(t => t.Name == "int")));
      EdmProperty shape = EdmProperty.Create("SHAPE", TypeUsage.CreateDefaultTypeUsage(types.Single(t => t.Name == "sdo_geometry")));
      EntitySet places = EntitySet.Create("PLACES", "SCOTT", "PLACES", null, EntityType.Create("PLACES", "Scott", DataSpace.SSpace, new[] { "ID" }, new[] { id, shape }, null), null);
      EntityContainer.Create("PlacesStore", DataSpace.SSpace, new[] { places }, null, null);
      DbExpressionBinding scan = places.Scan().BindAs("Extent1");
      DbCommand command = CreateCommand(scan.Project(DbExpressionBuilder.NewRow(new[] {
        new KeyValuePair<string, DbExpression>("D", System.Data.Entity.Core.Common.CommandTrees.ExpressionBuilder.Spatial.SpatialEdmFunctions.Distance(scan.Variable.Property("SHAPE"), scan.Variable.Property("SHAPE"))) })));
      Assert.Equal("SELECT SDO_GEOM.SDO_DISTANCE(\"Extent1\".\"SHAPE\", \"Extent1\".\"SHAPE\", 0.005) AS \"D\" FROM \"SCOTT\".\"PLACES\" \"Extent1\"", Text(command));
      // With spatial services that keep values on the client (NetTopologySuite), a geometry value
      // is written through the SDO_GEOMETRY constructor.
      var spatial = Devart.Data.Oracle.Entity.Configuration.OracleEntityProviderConfig.Instance.SpatialOptions;
      spatial.SpatialServiceType = Devart.Data.Oracle.Entity.Configuration.SpatialServiceType.NetTopologySuite;
      try
      {
        DbExpressionBinding target = places.Scan().BindAs("target");
        DbCommand insert = CreateCommand(new DbInsertCommandTree(new MetadataWorkspace(), DataSpace.SSpace, target, new List<DbModificationClause> {
          DbExpressionBuilder.SetClause(target.Variable.Property("ID"), DbExpression.FromInt32(1)),
          DbExpressionBuilder.SetClause(target.Variable.Property("SHAPE"), DbExpression.FromGeometry(System.Data.Entity.Spatial.DbGeometry.FromText("POINT (1 2)", 0))) }.AsReadOnly(), null));
        Assert.Equal("INSERT INTO \"SCOTT\".\"PLACES\"(\"ID\", \"SHAPE\") VALUES (:p0, SDO_GEOMETRY(:p1))", Text(insert));
        Assert.Equal("POINT (1 2)", insert.Parameters[1].Value);
      }
      finally
      {
        spatial.SpatialServiceType = Devart.Data.Oracle.Entity.Configuration.SpatialServiceType.Default;
      }
    }

    // EndsWith compares the last occurrence of the suffix (INSTR searching from the end) with the
    // end position; a contains test written as IndexOf(..) > 0 becomes LIKE, where a % or _ of the
    // text matches itself; Within asks whether the first value is inside, or covered by, the second.
    [Fact]
    public void EndsWithAndSpatialWithinTestTheRightRelationship()
    {
      DbExpressionBinding dept = Dept().Scan().BindAs("Extent1");
      DbCommand command = CreateCommand(dept.Project(DbExpressionBuilder.NewRow(new[] {
        new KeyValuePair<string, DbExpression>("E", EdmFunctions.EndsWith(dept.Variable.Property("DNAME"), DbExpression.FromString("ES"))) })));
      Assert.Equal("SELECT CASE WHEN INSTR(\"Extent1\".\"DNAME\", N'ES') > 0 AND INSTR(\"Extent1\".\"DNAME\", N'ES', -1) = LENGTH(\"Extent1\".\"DNAME\") - LENGTH(N'ES') + 1 THEN 1 ELSE 0 END AS \"E\" FROM \"SCOTT\".\"DEPT\" \"Extent1\"",
        Text(command));
      DbExpressionBinding contains = Dept().Scan().BindAs("Extent1");
      command = CreateCommand(contains.Filter(EdmFunctions.IndexOf(contains.Variable.Property("DNAME"), DbExpression.FromString("5%_OFF")).GreaterThan(DbExpression.FromInt32(0))));
      Assert.Equal("SELECT \"Extent1\".\"DEPTNO\", \"Extent1\".\"DNAME\" FROM \"SCOTT\".\"DEPT\" \"Extent1\" WHERE \"Extent1\".\"DNAME\" LIKE N'%5/%/_OFF%' ESCAPE '/'",
        Text(command));
      var types = Manifest.GetStoreTypes();
      EdmProperty id = EdmProperty.Create("ID", TypeUsage.CreateDefaultTypeUsage(types.Single(t => t.Name == "int")));
      EdmProperty shape = EdmProperty.Create("SHAPE", TypeUsage.CreateDefaultTypeUsage(types.Single(t => t.Name == "sdo_geometry")));
      EntitySet places = EntitySet.Create("PLACES", "SCOTT", "PLACES", null, EntityType.Create("PLACES", "Scott", DataSpace.SSpace, new[] { "ID" }, new[] { id, shape }, null), null);
      EntityContainer.Create("PlacesStore", DataSpace.SSpace, new[] { places }, null, null);
      DbExpressionBinding scan = places.Scan().BindAs("Extent1");
      command = CreateCommand(scan.Project(DbExpressionBuilder.NewRow(new[] {
        new KeyValuePair<string, DbExpression>("W", System.Data.Entity.Core.Common.CommandTrees.ExpressionBuilder.Spatial.SpatialEdmFunctions.SpatialWithin(scan.Variable.Property("SHAPE"), scan.Variable.Property("SHAPE"))) })));
      Assert.Equal("SELECT (CASE WHEN SDO_GEOM.RELATE(\"Extent1\".\"SHAPE\", 'INSIDE+COVEREDBY', \"Extent1\".\"SHAPE\", 0.005) <> 'FALSE' THEN 1 ELSE 0 END) AS \"W\" FROM \"SCOTT\".\"PLACES\" \"Extent1\"",
        Text(command));
    }

    // A function import (DbFunctionCommandTree) runs as a stored procedure with its parameters'
    // directions.
    [Fact]
    public void FunctionImportRunsAsStoredProcedure()
    {
      var types = Manifest.GetStoreTypes();
      TypeUsage number = TypeUsage.CreateDefaultTypeUsage(types.Single(t => t.Name == "int"));
      EdmFunction raise = EdmFunction.Create("RAISE_SAL", "Scott", DataSpace.SSpace, new EdmFunctionPayload { Schema = "SCOTT", IsComposable = false,
        Parameters = new[] { FunctionParameter.Create("EMPNO", number.EdmType, ParameterMode.In), FunctionParameter.Create("NEW_SAL", number.EdmType, ParameterMode.Out) } }, null);
      DbCommand command = CreateCommand(new DbFunctionCommandTree(new MetadataWorkspace(), DataSpace.SSpace, raise, null,
        new[] { new KeyValuePair<string, TypeUsage>("EMPNO", number), new KeyValuePair<string, TypeUsage>("NEW_SAL", number) }));
      Assert.Equal(System.Data.CommandType.StoredProcedure, command.CommandType);
      Assert.Equal("SCOTT.RAISE_SAL", command.CommandText);
      Assert.Equal(new[] { "EMPNO Input", "NEW_SAL Output" }, command.Parameters.Cast<DbParameter>().Select(p => p.ParameterName + " " + p.Direction).ToArray());
    }

    // A TIMESTAMP WITH TIME ZONE column's model type (as the model wizard asks for it) is a DateTime.
    [Fact]
    public void ATimeZoneColumnIsADateTime()
    {
      TypeUsage column = TypeUsage.CreateDefaultTypeUsage(Manifest.GetStoreTypes().Single(t => t.Name == "TIMESTAMP WITH TIME ZONE"));
      Assert.Equal(PrimitiveTypeKind.DateTime, ((PrimitiveType)Manifest.GetEdmType(column).EdmType).PrimitiveTypeKind);
    }
  }
}
