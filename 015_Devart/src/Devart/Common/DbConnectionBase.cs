using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Transactions;

namespace Devart.Common
{
  /// <summary>
  /// The provider-neutral part of a connection: connection string, state with its StateChange
  /// event, and the enlistment in an ambient System.Transactions transaction.
  /// </summary>
  public abstract class DbConnectionBase : DbConnection
  {
    private string connectionString = string.Empty;
    private ConnectionState state = ConnectionState.Closed;
    private Transaction distributedTransaction;
    private object owner;
    private string name = string.Empty;

    /// <summary>Opens the session described by the connection string.</summary>
    protected abstract void InternalOpen();

    /// <summary>Closes the session; called only when the connection is open.</summary>
    protected abstract void InternalClose();

    /// <summary>Checks and stores a new connection string; called only when closed.</summary>
    protected virtual void SetConnectionString(string value)
    {
      connectionString = value ?? string.Empty;
    }

    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public override string ConnectionString
    {
      get { return connectionString; }
      set
      {
        if (state != ConnectionState.Closed)
          throw new InvalidOperationException("The connection string cannot be changed while the connection is open.");
        SetConnectionString(value);
      }
    }

    [Browsable(false)]
    public override ConnectionState State
    {
      get { return state; }
    }

    /// <summary>The component's name: its site name when sited, else the name given here.</summary>
    [Browsable(false)]
    [DefaultValue("")]
    public string Name
    {
      get { return Site != null ? Site.Name : name; }
      set { name = value ?? string.Empty; }
    }

    /// <summary>
    /// The form or control the connection belongs to. Outside the designer a connection with an
    /// owner is listed in GlobalComponentsCache under "OwnerName.ConnectionName".
    /// </summary>
    [Browsable(false)]
    [DefaultValue(null)]
    public object Owner
    {
      get { return owner; }
      set
      {
        if (owner != null && !DesignMode)
          GlobalComponentsCache.Remove(this);
        owner = value;
        if (owner != null && !DesignMode)
          GlobalComponentsCache.Add(this);
      }
    }

    [Browsable(false)]
    public bool InDistributedTransaction
    {
      get { return distributedTransaction != null; }
    }

    public override void Open()
    {
      if (state != ConnectionState.Closed)
        throw new InvalidOperationException("The connection is already open.");
      SetState(ConnectionState.Connecting);
      try
      {
        InternalOpen();
      }
      catch
      {
        SetState(ConnectionState.Closed);
        throw;
      }
      SetState(ConnectionState.Open);
      if (Transaction.Current != null && AutoEnlist)
        EnlistTransaction(Transaction.Current);
    }

    public override void Close()
    {
      if (state == ConnectionState.Closed)
        return;
      try
      {
        InternalClose();
      }
      finally
      {
        distributedTransaction = null;
        SetState(ConnectionState.Closed);
      }
    }

    /// <summary>Whether Open enlists in the ambient transaction.</summary>
    protected virtual bool AutoEnlist
    {
      get { return true; }
    }

    public override void EnlistTransaction(Transaction transaction)
    {
      if (transaction == null || transaction == distributedTransaction)
        return;
      if (distributedTransaction != null)
        throw new InvalidOperationException("The connection is already enlisted in another transaction.");
      transaction.EnlistVolatile(new Enlistment(this), EnlistmentOptions.None);
      distributedTransaction = transaction;
    }

    /// <summary>Commits or rolls back the local work done in an enlisted transaction.</summary>
    protected abstract void CompleteDistributed(bool commit);

    protected void SetState(ConnectionState value)
    {
      ConnectionState old = state;
      state = value;
      if (old != value)
        OnStateChange(new StateChangeEventArgs(old, value));
    }

    protected void CheckOpen()
    {
      if (state != ConnectionState.Open)
        throw new InvalidOperationException("Connection must be opened.");
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        Close();
      base.Dispose(disposing);
    }

    private sealed class Enlistment : IEnlistmentNotification
    {
      private readonly DbConnectionBase connection;

      public Enlistment(DbConnectionBase connection)
      {
        this.connection = connection;
      }

      public void Prepare(PreparingEnlistment enlistment)
      {
        enlistment.Prepared();
      }

      public void Commit(System.Transactions.Enlistment enlistment)
      {
        Complete(true);
        enlistment.Done();
      }

      public void Rollback(System.Transactions.Enlistment enlistment)
      {
        Complete(false);
        enlistment.Done();
      }

      public void InDoubt(System.Transactions.Enlistment enlistment)
      {
        enlistment.Done();
      }

      private void Complete(bool commit)
      {
        if (connection.state == ConnectionState.Open)
          connection.CompleteDistributed(commit);
        connection.distributedTransaction = null;
      }
    }
  }
}
