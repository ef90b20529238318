/*
 * Builds one PL/SQL anonymous block that wraps many entity commands, joined by ";\n"; MaxBatchSize
 * reports 1000. When the value generator uses transactions, the block declares a counter n, adds
 * SQL%ROWCOUNT to it after each update or entry, and returns it through the output parameter ret.
 * CheckRowCount then compares ret with totalRowCount, which is kept on the client side. Otherwise
 * the block is a bare BEGIN … END with no counting code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Devart.Common.Entity;
using Devart.Common;

namespace Devart.Data.Oracle.Entity
{
  internal class OraclePlsqlBatchGenerator : CommandBatch
  {
    private int totalRowCount = 0;

    private string codeSegmentBegin;
    private string codeSegmentEnd;
    private string codeSegmentReturns;

    public OraclePlsqlBatchGenerator(DbConnectionBase connection, List<EntityCommand> commandInfo)
      : base(connection, commandInfo)
    {
      if (ComponentRegistry.DmlOptions.ValueGenerator().UseTransactions())
      {
        // The spacing flag only changes whitespace inside the counter statements; both branches
        // produce the same PL/SQL logic.
        if (ComponentRegistry.ContextSettings.GetSpaceOperators())
        {
          codeSegmentBegin = "DECLARE n NUMBER;\nBEGIN\nn := 0;\n";
          codeSegmentEnd = ":ret := n;\nEND;";
          codeSegmentReturns = "n := n + SQL%ROWCOUNT;\n";
        }
        else
        {
          codeSegmentBegin = "DECLARE n NUMBER;\nBEGIN\nn:=0;\n";
          codeSegmentEnd = ":ret:=n;\nEND;";
          codeSegmentReturns = "n:=n+SQL%ROWCOUNT;\n";
        }
      }
      else
      {
        codeSegmentBegin = "BEGIN\n";
        codeSegmentEnd = "END;";
      }
    }

    protected override string BatchPrefix
    {
      get { return codeSegmentBegin; } 
    }

    protected override string CommandSeparator
    {
      get { return ";\n"; } 
    }

    protected override string BatchSuffix
    {
      get { return codeSegmentEnd; } 
    }

    protected override string AssignmentOperator
    {
      get { return ":=";  }
    }

    /// <summary>
    /// Builds a named-notation argument. For example, with spacing on, name "p1" and value "v1"
    /// give "p1 =&gt; " followed by the builder's parameter prefix and then "v1".
    /// </summary>
    protected override string FormatParameter(string parameterName, string value)
    {
      string separator = ComponentRegistry.ContextSettings.GetSpaceOperators() ? " => " : "=>";
      return parameterName + separator + parameterBuilder.ParameterPrefix + value;
    }

    protected override int MaxBatchSize
    {
      get { return 1000; }
    }

    protected override DbCommandBase CreateCommand2()
    {
      OracleCommand command = (OracleCommand)base.CreateCommand2();      
      if (ComponentRegistry.DmlOptions.ValueGenerator().UseTransactions())
      {
        // Adds the output slot that the block's ":ret := n" writes into; it exists only in the
        // counting mode.
        command.Parameters.Add("ret", OracleDbType.Number, ParameterDirection.Output);
      }
      return command;
    }

    protected override void AppendUpdate(EntityCommand commandInfo)
    {
      base.AppendUpdate(commandInfo);
      // Each update adds exactly one expected row.
      totalRowCount++;
      sql.Append(codeSegmentReturns);
    }

    protected override void AppendEntries(EntityCommand commandInfo)
    {
      base.AppendEntries(commandInfo);
      // An empty pending list is rejected before any count is added.
      if (pendingCommands.Count == 0)
        throw new InvalidOperationException();

      // Each pending command adds one expected row; for example, three pending commands raise
      // totalRowCount by 3.
      totalRowCount += pendingCommands.Count;
      sql.Append(codeSegmentReturns);
    }

    protected override void CheckRowCount(DbCommand command, int expectedRowCount)
    {
      // Ignores expectedRowCount and reads ret instead. The cast needs the value to be a boxed
      // decimal, which is then narrowed to int. A mismatch, such as 4 reported against 5 expected,
      // raises a concurrency exception.
      int actualRowCount = (int)(decimal)((OracleParameter)command.Parameters["ret"]).Value;
      if (actualRowCount != totalRowCount)
        throw CreateConcurrencyException(actualRowCount, totalRowCount);
    }

    protected override ParameterBuilder CreateParameterBuilder()
    {
      return new OracleParameterBuilder();
    }

    protected override LiteralFormatter CreateSqlGenerator()
    {
      return OracleLiteralFormatter.Instance;
    }
  }
}
