/*
 * Holds the key of one logical transaction and asks the server whether it is still active and
 * whether it committed. The query runs either on the stored connection or on a separate non-pooled
 * connection built from given credentials. Both routes fill the two nullable flags through
 * ReadTransactionState.
 */
using System;

namespace Devart.Data.Oracle
{
  internal class LogicalTransaction : IDisposable
  {
    private OracleConnection connection;
    private byte[] keyData;
    private bool completed;
    /// <summary>
    /// These stay null until a status query succeeds, so null means the state is unknown rather
    /// than false.
    /// </summary>
    private bool? transactionActive;
    private bool? transactionCommitted;
    private string serviceName;
    private string dataSource;

    internal LogicalTransaction(OracleConnection newConnection, byte[] ltxid)
    {
      connection = newConnection;
      keyData = ltxid;
      completed = false;
      // These are copied at construction, so later changes to the connection's settings do not
      // alter them.
      serviceName = newConnection.UserName;
      dataSource = newConnection.DataSource;
    }

    public bool? TransactionActive
    {
      get { return transactionActive; }
    }

    public bool? TransactionCommitted
    {
      get { return transactionCommitted; }
    }

    public string ServiceName
    {
      get { return serviceName; }
    }

    public string DataSource
    {
      get { return dataSource; }
    }

    internal byte[] KeyData
    {
      get { return keyData; }
    }

    public void ValidateTransaction()
    {
      if (completed)
        return;

      // The finally block closes the stored connection again even when the status query throws.
      connection.Open();
      try
      {
        this.ReadTransactionState(connection);
      }
      finally
      {
        connection.Close();
      }
    }

    public void ValidateWithCredentials(string userName, string password, string serverName)
    {
      if (completed)
        return;

      OracleConnectionStringBuilder oracleConnectionBuilder = new OracleConnectionStringBuilder();
      oracleConnectionBuilder.UserId = userName;
      oracleConnectionBuilder.Password = password;
      oracleConnectionBuilder.Server = serverName;
      oracleConnectionBuilder.Pooling = false;

      OracleConnection newConnection = new OracleConnection();
      try
      {
        newConnection.ConnectionString = oracleConnectionBuilder.ToString();
        newConnection.Open();

        // Servers below major version 12 are rejected after connecting. For example, 11.2 throws,
        // while 12.1 goes on to the query.
        if (newConnection.ServerVersionNumber.Major < 12)
          throw new InvalidOperationException(string.Format("OracleLogicalTransaction is not available in Oracle version '{0}'.", newConnection.ServerVersionNumber.ToString()));

        ReadTransactionState(newConnection);
      }
      finally
      {
        try
        {
          newConnection.Dispose();
        }
        catch { }
      }
    }

    internal void ReadTransactionState(OracleConnection newConnection)
    {
      bool active;
      bool committed;
      // When the call returns false, both flags keep their earlier values.
      if (newConnection.ExecuteGetLogicalTransactionStatus(keyData, out active, out committed))
      {
        transactionActive = active;
        transactionCommitted = committed;
      }
    }

    ~LogicalTransaction()
    {
      Dispose();
    }

    public void Dispose()
    {
      // Nulling the field in finally makes a second Dispose, or the finalizer after Dispose, do
      // nothing. Errors from disposing the connection are swallowed.
      if (connection != null)
      {
        try
        {
          GC.SuppressFinalize(this);
          connection.Dispose();
        }
        catch { }
        finally
        {
          connection = null;
        }
      }
    }
  }
}
