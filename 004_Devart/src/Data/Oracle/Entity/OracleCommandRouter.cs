using System.Collections.Generic;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// With batch updates on (command options enabled), modification commands of a connection are
  /// collected into one PL/SQL block (OracleBlockCommand) that runs when the connection's batch is
  /// flushed.
  /// </summary>
  internal sealed class OracleCommandRouter : ConnectionCommandRouter
  {
    internal static readonly OracleCommandRouter Instance = new OracleCommandRouter();

    private OracleCommandRouter()
    {
    }

    protected override DbCommandBatch CreateHandler(DbConnectionBase connection)
    {
      return new OracleBlockCommand(connection, new List<EntityDbCommand>());
    }
  }
}
