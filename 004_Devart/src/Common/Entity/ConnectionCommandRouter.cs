/*
 * Queues entity commands into one batch per connection instead of running them at once. AddCommand
 * finds the batch for the command's connection, or makes one through the subclass's CreateHandler,
 * in a static map that every router instance shares. PrepareCommand then returns the shared
 * placeholder command. ReleaseConnection takes the batch out of the map and flushes it, so the
 * queued commands are sent when the connection is released.
 */
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  internal abstract class ConnectionCommandRouter : IConnectionLookup, ICommandBatch
  {
    /// <summary>
    /// Static, so a connection keeps one batch across all router instances and subclasses. Every
    /// access goes through syncRoot.
    /// </summary>
    private static Dictionary<DbConnectionBase, ICommandBatch> handlers = new Dictionary<DbConnectionBase, ICommandBatch>();
    private static object syncRoot = new object();

    protected abstract DbCommandBatch CreateHandler(DbConnectionBase connection);

    public DbCommandBase PrepareCommand(EntityDbCommand command)
    {
      ((ICommandBatch) this).AddCommand(command);
      return StubDbCommand.GetInstance();
    }

    void ICommandBatch.AddCommand(EntityDbCommand command)
    {
      DbConnectionBase connection = command.GetConnection();
      ICommandBatch handler;
      lock (syncRoot)
      {
        if (!handlers.ContainsKey(connection))
        {
          handler = this.CreateHandler(connection);
          handlers.Add(connection, handler);
        }
        else
          handler = handlers[connection];
      }
      // Runs outside the lock, so adding to one connection's batch does not hold up map lookups
      // for other connections.
      handler.AddCommand(command);
    }

    public void ReleaseConnection(DbConnectionBase connection)
    {
      ICommandBatch handler = this.RemoveHandler(connection);
      if (handler == null)
        return;
      handler.Flush();
    }

    void ICommandBatch.Flush()
    {
    }

    public ICommandBatch RemoveHandler(DbConnectionBase connection)
    {
      ICommandBatch handler;
      lock (syncRoot)
      {
        // When the connection has no entry, the out value is null, and that null is what
        // ReleaseConnection checks for.
        if (!handlers.TryGetValue(connection, out handler))
          return handler;
        handlers.Remove(connection);
      }
      return handler;
    }

    ICommandBatch IConnectionLookup.RemoveHandler(DbConnectionBase connection)
    {
      return this.RemoveHandler(connection);
    }
  }
}
