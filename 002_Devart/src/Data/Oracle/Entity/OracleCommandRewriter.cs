using System.Collections.Generic;
using System.Data.Common;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// With batch updates on, a modification command holds a BatchCommand; when it runs, its statement
  /// is written as a PL/SQL block (OraclePlsqlBatchGenerator) on the command's connection and the
  /// batch runs it (checking its row count where asked); the BatchCommand then reports the rows.
  /// </summary>
  internal sealed class OracleCommandRewriter : MappingProvider
  {
    private DbConnectionBase connection;

    public override void SetConnection(DbConnection connection)
    {
      this.connection = (DbConnectionBase)connection;
    }

    public override DbCommandBase Rewrite(EntityCommand command)
    {
      OraclePlsqlBatchGenerator batch = new OraclePlsqlBatchGenerator(connection ?? command.EntityConnection, new List<EntityCommand> { command });
      batch.Execute();
      BatchCommand done = (BatchCommand)command.WrappedCommand;
      done.RowsAffected = batch.RowsAffected;
      return done;
    }
  }
}
