/*
 * Acts as a DbCommand that carries command text, a connection, a transaction and parameters but
 * never executes. The static constructor creates one shared instance, which GetInstance returns
 * and ConnectionCommandRouter.PrepareCommand hands back after queuing the real command. Every
 * execute method and Cancel throw InvalidOperationException, CreateDbParameter throws
 * NotSupportedException, and Prepare does nothing.
 */
using System;
using System.Data.Common;

namespace Devart.Common.Entity
{
  internal class StubDbCommand : DbCommandBase, ICloneable
  {
    private CommandParameterCollection parameters;
    /// <summary>
    /// This single instance is shared by every caller of GetInstance, so setting its connection,
    /// transaction or parameters changes it for all of them.
    /// </summary>
    private static StubDbCommand instance;
    private DbConnection connection;
    private DbTransaction transaction;

    public StubDbCommand()
    {
      this.parameters = new CommandParameterCollection();
    }

    static StubDbCommand()
    {
      StubDbCommand.SetInstance(new StubDbCommand());
    }

    internal static StubDbCommand GetInstance()
    {
      return StubDbCommand.instance;
    }

    private static void SetInstance(StubDbCommand value)
    {
      StubDbCommand.instance = value;
    }

    public CommandParameterCollection GetParameters()
    {
      return this.parameters;
    }

    /// <summary>
    /// Base-class parameter access returns the same collection that GetParameters hands out.
    /// </summary>
    protected override DbParameterCollection DbParameterCollection
    {
      get
      {
        return this.parameters;
      }
    }

    public int GetArrayBindCount()
    {
      return 1;
    }

    public override void Prepare()
    {
    }

    public override void Cancel()
    {
      throw NotRunnable();
    }

    public override int ExecuteNonQuery()
    {
      throw NotRunnable();
    }

    public override object ExecuteScalar()
    {
      throw NotRunnable();
    }

    protected override DbDataReader ExecuteDbDataReader(System.Data.CommandBehavior behavior)
    {
      throw NotRunnable();
    }

    protected override DbParameter CreateDbParameter()
    {
      throw new NotSupportedException("A placeholder command takes the provider's parameters.");
    }

    /// <summary>
    /// The placeholder never runs: EntityDbCommand swaps it for a real command (or the batch) first.
    /// </summary>
    private static Exception NotRunnable()
    {
      return new InvalidOperationException("A placeholder command runs through its batch or the command that replaces it.");
    }

    protected override DbConnection DbConnection
    {
      get
      {
        return this.connection;
      }
      set
      {
        this.connection = value;
      }
    }

    protected override DbTransaction DbTransaction
    {
      get
      {
        return this.transaction;
      }
      set
      {
        this.transaction = value;
      }
    }

    /// <summary>
    /// Copies the command text and clones each parameter into a new placeholder. The connection and
    /// transaction are not copied, and the result is a separate object rather than the shared
    /// instance.
    /// </summary>
    public object Clone()
    {
      StubDbCommand clone = new StubDbCommand();
      clone.CommandText = this.CommandText;
      foreach (DbParameter parameter in this.GetParameters())
        clone.GetParameters().Add(((ICloneable) parameter).Clone());
      return clone;
    }
  }
}
