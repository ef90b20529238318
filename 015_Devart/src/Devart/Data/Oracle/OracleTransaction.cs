using System;
using System.Data;
using System.Data.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A local transaction of an OracleConnection. Oracle starts a transaction with the first change,
  /// so Commit and Rollback end whatever the session did since BeginTransaction.
  /// </summary>
  public sealed class OracleTransaction : DbTransaction
  {
    private OracleConnection connection;
    private readonly IsolationLevel isolationLevel;

    internal OracleTransaction(OracleConnection connection, IsolationLevel isolationLevel)
    {
      this.connection = connection;
      this.isolationLevel = isolationLevel;
    }

    public new OracleConnection Connection
    {
      get { return connection; }
    }

    protected override DbConnection DbConnection
    {
      get { return connection; }
    }

    public override IsolationLevel IsolationLevel
    {
      get { return isolationLevel; }
    }

    public override void Commit()
    {
      End("COMMIT");
    }

    public override void Rollback()
    {
      End("ROLLBACK");
    }

    public void Rollback(string savepointName)
    {
      CheckActive();
      new OracleCommand("ROLLBACK TO SAVEPOINT " + OracleUtils.QuoteIfNeed(savepointName), connection).ExecuteNonQuery();
    }

    public void Save(string savepointName)
    {
      CheckActive();
      new OracleCommand("SAVEPOINT " + OracleUtils.QuoteIfNeed(savepointName), connection).ExecuteNonQuery();
    }

    private void CheckActive()
    {
      if (connection == null)
        throw new InvalidOperationException("The transaction has already been committed or rolled back.");
    }

    private void End(string sql)
    {
      CheckActive();
      OracleConnection owner = connection;
      new OracleCommand(sql, owner).ExecuteNonQuery();
      connection = null;
      if (owner.Transaction == this)
        owner.Transaction = null;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && connection != null && connection.State == ConnectionState.Open)
        Rollback();
      base.Dispose(disposing);
    }
  }
}
