using System;
using System.ComponentModel;
using System.Threading;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The rest of OracleAlerter: its commands, the background wait that Running = true begins, and
  /// the properties and events over the Get/Set and Add/Remove methods of OracleAlerter.cs.
  /// </summary>
  partial class OracleAlerter
  {
    private OracleCommand __cSQLExec;
    private OracleCommand __cSQLWait;

    private void StartWaitForAlert()
    {
      if (fWaitAlert)
        throw new ArgumentException("Waiting process has been started already.");
      if (GetAlertName().Length == 0)
        throw new ArgumentException("Alert name is not set.");
      // Creates the wait session here, so a missing or closed connection fails in the caller.
      GetSQLWait().Connection = WaitConnection;
      fWait = true;
      Thread waitThread = new Thread(Notify);
      waitThread.IsBackground = true;
      waitThread.Start();
    }

    [Editor("Devart.Data.Oracle.Design.OracleConnectionEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public OracleConnection Connection
    {
      get { return GetConnection(); }
      set { SetConnection(value); }
    }

    [DefaultValue("")]
    public string AlertName
    {
      get { return GetAlertName(); }
      set { SetAlertName(value); }
    }

    /// <summary>Milliseconds one wait lasts; -1 waits as long as allowed.</summary>
    [DefaultValue(0)]
    public int WaitTimeout
    {
      get { return GetWaitTimeout(); }
      set { SetWaitTimeout(value); }
    }

    /// <summary>Seconds to sleep after a timed-out wait before waiting again; -1 stops at the first timeout.</summary>
    [DefaultValue(-1)]
    public int PollInterval
    {
      get { return GetPollInterval(); }
      set { SetPollInterval(value); }
    }

    [Browsable(false)]
    public bool Running
    {
      get { return IsRunning(); }
      set { SetRunning(value); }
    }

    public event AlertReceivedEventHandler MessageReceived
    {
      add { AddMessageReceived(value); }
      remove { RemoveMessageReceived(value); }
    }

    public event WaitEventHandler Timeout
    {
      add { AddTimeout(value); }
      remove { RemoveTimeout(value); }
    }

    public event WaitEventHandler Stopped
    {
      add { AddStopped(value); }
      remove { RemoveStopped(value); }
    }

    public event AlertErrorEventHandler Error
    {
      add { AddError(value); }
      remove { RemoveError(value); }
    }
  }
}
