/*
 * Wraps a batch of entity DML statements in one Oracle PL/SQL anonymous block. With validation on,
 * the block declares a counter n, adds SQL%ROWCOUNT to it after each update and delete, and
 * returns it through the output parameter ret. CheckConcurrency compares that value with the row
 * count tallied while appending statements. With validation off, the block is plain BEGIN/END.
 */
using System;
using System.Data;
using Devart.Common.Entity;
using Devart.Common;
using System.Collections.Generic;
using System.Data.Common;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleBlockCommand : DbCommandBatch
  {
    private string batchStart;
    private string batchEnd;
    private string rowCountStatement;
    private int affectedRowCount;

    public OracleBlockCommand(DbConnectionBase connection, List<EntityDbCommand> statements)
      : base(connection, statements)
    {
      // The same setting decides whether CreateCommand2 adds ret, so the block text and the
      // parameter list agree.
      if (ProviderSettings.GetInstance().GetCommandOptions().GetValidate())
      {
        if (ProviderSettings.Formatting().ExtraSpaces())
        {
          batchStart = "DECLARE n NUMBER;\nBEGIN\nn := 0;\n";
          batchEnd = ":ret := n;\nEND;";
          rowCountStatement = "n := n + SQL%ROWCOUNT;\n";
        }
        else
        {
          batchStart = "DECLARE n NUMBER;\nBEGIN\nn:=0;\n";
          batchEnd = ":ret:=n;\nEND;";
          rowCountStatement = "n:=n+SQL%ROWCOUNT;\n";
        }
      }
      else
      {
        // No counter here, so rowCountStatement stays null.
        batchStart = "BEGIN\n";
        batchEnd = "END;";
      }
    }

    protected override string GetBatchStart()
    {
      return batchStart;
    }

    protected override string GetCommandSeparator()
    {
      return ";\n";
    }

    protected override string GetBatchEnd()
    {
      return batchEnd;
    }

    protected override string GetAssignmentOperator()
    {
      return ":=";
    }

    protected override string FormatParameter(string dbParameterName, string paramName)
    {
      // Uses PL/SQL named notation, for example "p_id" and "p1" give p_id=> followed by the
      // builder's prefix and p1.
      string result = dbParameterName + (ProviderSettings.Formatting().ExtraSpaces() ? " => " : "=>") + parameterBuilder.GetParameterPrefix() + paramName;
      return result;
    }

    protected override int GetBatchSize()
    {
      return 1000;
    }

    protected override DbCommandBase CreateCommand2()
    {
      OracleCommand cmd = (OracleCommand)base.CreateCommand2();

      // Binds ret, which receives n through the ":ret := n" line in batchEnd.
      if (ProviderSettings.GetInstance().GetCommandOptions().GetValidate())
        cmd.Parameters.Add("ret", (OracleDbType)19, ParameterDirection.Output);
      
      return cmd;
    }

    protected override void AppendUpdate(EntityDbCommand dml)
    {
      base.AppendUpdate(dml);

      // Each update is expected to affect exactly one row.
      affectedRowCount++;
      sqlBuilder.Append(rowCountStatement);
    }

    protected override void AppendDelete(EntityDbCommand batchDml)
    {
      base.AppendDelete(batchDml);

      // A delete must leave at least one pending delete, and each pending delete counts as one
      // expected row.
      if (pendingDeletes.Count == 0)
        throw new InvalidOperationException();

      affectedRowCount += pendingDeletes.Count;
      sqlBuilder.Append(rowCountStatement);
    }

    protected override void CheckConcurrency(DbCommand cmd, int cnt)
    {
      // Value is unboxed as decimal before narrowing to int, so it must arrive boxed as decimal.
      int affectedRows = (int)(decimal)((OracleParameter)cmd.Parameters["ret"]).Value;
      // For example, two updates and one pending delete expect 3; ret of 2 throws.
      if (affectedRows != affectedRowCount)
      {
        throw CreateConcurrencyException(affectedRows, affectedRowCount);
      }
    }

    protected override ParameterBuilder CreateParameterBuilder()
    {
      return new OracleParameterMapper();
    }

    protected override LiteralFormatter CreateValueRenderer()
    {
      return OracleLiteralFormatter.Instance;
    }
  }
}
