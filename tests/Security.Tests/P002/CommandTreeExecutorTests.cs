extern alias EF4;
using System;
using System.Collections.Generic;
using System.Linq;
using EF4::Devart.Common.Entity;
using EF4::Devart.Data.Oracle.Entity;
using Xunit;

namespace Security.Tests.P002
{
  // The provider's query path from its translated form, as QueryCommandTreeBuilder hands it to the
  // executor (EntityApplicationTests runs EF's own trees).
  public class CommandTreeExecutorTests
  {
    [Fact]
    public void QueryStatementBecomesOracleCommandWithTypedParameter()
    {
      // SELECT DNAME FROM DEPT WHERE DEPTNO = :p0, with the optimizer hint of a HINTS() call
      DbParameter2 p0 = new DbParameter2("p0", PrimitiveKind.Int32);
      SetClause filter = new SetClause(new VariableBinding(new TableDefinition("DEPT"), "Extent1"),
        new ComparisonExpression2(ExpressionKind2.Equals, new PropertyReference("DEPTNO", new VariableReference("Extent1"), PrimitiveKind.Int32), p0));
      AssignmentExpression project = new AssignmentExpression(new VariableBinding(filter, "Filter1"),
        new BindingListExpression(new List<VariableBinding> { new VariableBinding(new PropertyReference("DNAME", new VariableReference("Filter1"), PrimitiveKind.String), "DNAME") }));
      EntityDescriptor statement = new EntityDescriptor(project, new List<DbParameter2> { p0 });
      statement.SetSchemaName("FIRST_ROWS");

      EntityCommand command = new CommandTreeExecutor(statement, new OracleStorageManifest(new Version(11, 2, 0, 1), null, null)).Execute();

      string sql = command.WrappedCommand.CommandText;
      Assert.StartsWith("SELECT /*+ FIRST_ROWS */", sql);
      Assert.Matches(@"FROM\s+""?DEPT""?\s+""?Extent1""?", sql);
      Assert.Matches(@"WHERE\s+""?Extent1""?\.""?DEPTNO""? = :p0", sql);
      Assert.Equal(1, command.WrappedCommand.Parameters.Count);
      Assert.Equal("p0", command.WrappedCommand.Parameters[0].ParameterName);
      Assert.Equal(System.Data.DbType.Int32, command.WrappedCommand.Parameters[0].DbType);
    }

    // A function import runs as a stored procedure named schema.function; each argument becomes a
    // parameter typed from its mapping, with the argument's direction.
    [Fact]
    public void FunctionCallRunsAsStoredProcedure()
    {
      StoredProcedure2 procedure = StoredProcedure2.Create();
      procedure.SetName("RAISE_SAL");
      procedure.Schema = "SCOTT";
      procedure.GetArguments().Add(new DbParameter2("EMPNO", PrimitiveKind.Int32));
      procedure.GetArguments().Add(new DbParameter2("NEW_SAL", PrimitiveKind.Decimal) { Mode = ParameterMode.Out });

      EntityCommand command = new CommandTreeExecutor(new StoredProcedureCall(procedure, null), new OracleStorageManifest(new Version(11, 2, 0, 1), null, null)).Execute();

      Assert.Equal("SCOTT.RAISE_SAL", command.WrappedCommand.CommandText);
      Assert.Equal(System.Data.CommandType.StoredProcedure, command.WrappedCommand.CommandType);
      Assert.Equal(new[] { System.Data.ParameterDirection.Input, System.Data.ParameterDirection.Output },
        command.WrappedCommand.Parameters.Cast<System.Data.Common.DbParameter>().Select(p => p.Direction).ToArray());
      Assert.Equal(System.Data.DbType.Int32, command.WrappedCommand.Parameters[0].DbType);
    }
  }
}
