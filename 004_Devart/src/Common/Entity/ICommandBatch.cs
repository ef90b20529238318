namespace Devart.Common.Entity
{
  /// <summary>
  /// Takes entity commands and runs what it holds when flushed: the per-connection batch, and the
  /// router that hands each command to the batch of its connection.
  /// </summary>
  internal interface ICommandBatch
  {
    void AddCommand(EntityDbCommand command);

    void Flush();
  }

  /// <summary>
  /// Gives up the batch kept for a connection (null if there is none).
  /// </summary>
  internal interface IConnectionLookup
  {
    ICommandBatch RemoveHandler(DbConnectionBase connection);
  }
}
