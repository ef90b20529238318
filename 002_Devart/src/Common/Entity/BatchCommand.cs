namespace Devart.Common.Entity
{
  using System;
  using System.Collections.Generic;
  using System.Data.Common;
  using System.Linq;
  using global::Devart.Common;

  /// <summary>
  /// The command a modification gets while batching is on (CommandTreeExecutorBase): it only holds
  /// the statement's text and parameters until CommandBatch merges them into one block, or until
  /// EntityCommand replaces it with a provider command on the same connection. It never runs itself.
  /// </summary>
  internal sealed class BatchCommand : DbEntityCommand, ICloneable
  {
    private readonly ParameterCollection parameters = new ParameterCollection();

    public override IEnumerable<DbParameter> SourceParameters
    {
      get { return parameters.Cast<DbParameter>(); }
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get { return parameters; }
    }

    protected override DbParameter CreateDbParameter()
    {
      throw new NotSupportedException("A batched command takes the provider's parameters.");
    }

    public override void Prepare()
    {
      // The batch prepares the combined text; a single batched statement has nothing to prepare.
    }

    public override void Cancel()
    {
      throw NotRunnable();
    }

    /// <summary>
    /// The rows its command batch reported once it ran (OracleCommandRewriter); before that it
    /// cannot run.
    /// </summary>
    internal int? RowsAffected;

    public override int ExecuteNonQuery()
    {
      if (RowsAffected == null)
        throw NotRunnable();
      return RowsAffected.Value;
    }

    public override object ExecuteScalar()
    {
      throw NotRunnable();
    }

    protected override DbDataReader ExecuteDbDataReader(System.Data.CommandBehavior behavior)
    {
      throw NotRunnable();
    }

    /// <summary>
    /// Entity Framework clones the command prototype for each use: the copy keeps the text and
    /// clones of the parameters, not the connection or transaction.
    /// </summary>
    public object Clone()
    {
      BatchCommand clone = new BatchCommand();
      clone.CommandText = CommandText;
      foreach (DbParameter parameter in parameters)
        clone.parameters.Add(((ICloneable)parameter).Clone());
      return clone;
    }

    private static Exception NotRunnable()
    {
      return new InvalidOperationException("A batched command runs through its command batch.");
    }
  }
}
