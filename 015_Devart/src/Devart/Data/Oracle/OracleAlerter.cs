using System;
using System.ComponentModel;
using System.Data;
using System.Threading;
using System.ComponentModel.Design.Serialization;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Supports Oracle registration for receipt of alerts; waiting or polling for alerts; and signaling alerts.
  /// </summary>
  [ToolboxItem(true)]
  [DesignTimeVisible(true)]
  [ResourceDescription("OracleAlerter_Description")] 
  [System.ComponentModel.Design.Serialization.DesignerSerializer("Devart.Data.Oracle.Design.OracleAlerterSerializer, Devart.Data.Oracle.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [System.ComponentModel.Designer("Devart.Data.Oracle.Design.OracleAlerterDesigner, Devart.Data.Oracle.Design")]
	public partial class OracleAlerter : Component 
  {
		/// <summary>
		/// Maximum value for the wait timeout.
		/// </summary>
		public const int MaxTimeout = 86400000;

    /// <summary>
    /// The user-assigned connection; used for registering, signaling and one-shot waits, and
    /// watched for closing.
    /// </summary>
    private OracleConnection fConnection;
    /// <summary>
    /// A clone of fConnection, created lazily for the background polling loop so that the blocking
    /// WAITANY call does not occupy the main connection.
    /// </summary>
    private OracleConnection fWaitConnection;

    /// <summary>
    /// True while the polling loop in Notify should keep running; cleared by Stop, by a timeout
    /// with no poll interval, or on exit.
    /// </summary>
    private bool fWait;
    /// <summary>
    /// True while a wait is actually in progress, either in WaitForAlert or after Notify has
    /// registered; blocks connection and name changes.
    /// </summary>
    private bool fWaitAlert;

    private string fAlertName;
    private int fTimeout;
    private int fDelay;

    private bool fRegistered;
    private AlertSql fAlertSql;

    /// <summary>
    /// Last message this instance signaled itself; Notify skips one received alert with this exact
    /// text so the alerter does not report its own signal.
    /// </summary>
    private string fWaitedMessage;
    /// <summary>
    /// The message that should be ignored.
    /// </summary>
    private const string cOracleAlerterTerminator = "alert terminate message OracleAlerter";

    /// <summary>
    /// Marker meaning "no own signal pending"; compared by value against received messages.
    /// </summary>
    private const string cBlankString = "__dotConnect_Blank_Message__";

    private bool fWaitRequested;

    private event AlertReceivedEventHandler messageReceived;
    private event WaitEventHandler timeout;
    private event WaitEventHandler stopped;
    private event AlertErrorEventHandler error;

    private OracleAlerter(System.ComponentModel.IContainer container) : this()
    {
      ///
      /// Required for Windows.Forms Class Composition Designer support
      ///
      container.Add(this);
    }
    
    /// <summary>
    /// Initializes a new instance of the <see cref="OracleAlerter"/> class with default properties.
    /// </summary>
    public OracleAlerter()
    {
      // -1 means polling stops after the first timeout instead of sleeping and retrying.
      fDelay = -1;
      fWaitedMessage = cBlankString;
    }

    /// <summary>
    /// Establishes initial values for an instance of the <see cref="OracleAlerter"/> class with the specified parameters.
    /// </summary>
    /// <param name="connection">Oracle connection over which to send the command.</param>
    /// <param name="alertName">Name of the alert.</param>
    public OracleAlerter(OracleConnection connection, string alertName) : this()
    {
      this.SetConnection(connection);
      this.SetAlertName(alertName);
    }

    private bool IsWaiting()
		{
			// Note this reports true whenever a connection is assigned, not only during an active
			// wait.
			return fWaitRequested || (GetConnection() != null);
		}

		#region IDisposable methods

		/// <summary>
		/// Releases the resources used by the Component.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Registrations must be removed and the wait connection disposed before the base
			// component releases the container link.
			WriteDispose(disposing);
			base.Dispose(disposing);
		}

		private void WriteDispose(bool disposing)
		{
			if (disposing)
			{
				Release();
			}
		}
		#endregion

    /// <summary>
    /// Gets the Oracle connection used by the alerter.
    /// </summary>
    public OracleConnection GetConnection()
    {
      return fConnection;
    }

    /// <summary>
    /// Sets the Oracle connection used by the alerter.
    /// </summary>
    public void SetConnection(OracleConnection value)
    {
      // Reassigning the same connection is a no-op, so registrations survive.
      if ((object)value == (object)fConnection)
        return;

      // Swapping connections mid-wait would strand the registration on the old session.
      if (fWait || fWaitAlert)
        throw new System.ArgumentException("Now you can not change connection. You should wait until waiting process is finished.");

      // Release runs while fConnection still holds the old connection, so registrations are
      // removed on the session that made them.
      Release();

      if (fConnection != null)
        fConnection.StateChange -= new StateChangeEventHandler(connection_StateChange);

      fConnection = value;

      // The exec command follows the connection so signals and one-shot waits use it.
      GetSQLExec().Connection = fConnection;
      if (fConnection != null)
        fConnection.StateChange += new StateChangeEventHandler(connection_StateChange);
    }

    private void connection_StateChange(object sender, StateChangeEventArgs e)
    {
      // A closed session loses its registrations anyway; release local state so fRegistered and
      // the wait connection do not outlive it.
      if (e.CurrentState == ConnectionState.Closed)
			{
				Release();
			}
    }

    private OracleConnection WaitConnection
    {
      get 
      {
        if (fWaitConnection == null)
        {
          if (fConnection == null)
            throw new System.InvalidOperationException("Connection is null.");

          if (fConnection.State != ConnectionState.Open)
            throw new System.ArgumentException("Connection is not opened.");

          // The clone is a separate session, so alerts must be registered on it independently of
          // fConnection; it is opened here, since the registration on it drops a not-connected error.
          fWaitConnection = fConnection.Clone() as OracleConnection;
          fWaitConnection.Pooling = fConnection.Pooling;
          fWaitConnection.Open();
        }
        return fWaitConnection;
      }
    }

    /// <summary>
    /// Returns <b>true</b> if the alerter waits for alerts.
    /// </summary>
    public bool IsRunning()
    {
      return fWait || fWaitAlert;
    }

    /// <summary>
    /// Starts or stops waiting for alerts.
    /// </summary>
    public void SetRunning(bool value)
    {
      // Compares only fWait, so a one-shot WaitForAlert in progress does not count here.
      if (fWait == value)
        return;

      if (value == true)
        StartWaitForAlert();
      else
        Stop();
    }

    /// <summary>
    /// Gets the name of the alert.
    /// </summary>
    public string GetAlertName()
    {
      if (fAlertName == null)
        return string.Empty;
      return fAlertName;
    }

    /// <summary>
    /// Sets the name of the alert. Several names can be separated by commas.
    /// </summary>
    public void SetAlertName(string value)
    {
      if (value == null)
        value = string.Empty;

      // Only a real change releases registrations; null and empty are treated as equal.
      if (value != GetAlertName())
      {
        if (fWait || fWaitAlert)
          throw new System.ArgumentException("Now you can not change alert name. You should wait until waiting process is finished.");

        // The check is case-sensitive and only rejects the exact "ORA$" prefix.
        if (value.StartsWith("ORA$"))
          throw new System.ArgumentException("Alert names beginning with 'ORA$' are reserved for use for products provided by Oracle."); 
      
        Release();
        fAlertName = value;
      }
    }

    /// <summary>
    /// Gets the amount of time to wait for arrival of an alert.
    /// </summary>
    public int GetWaitTimeout()
    {
      return fTimeout;
    }

    /// <summary>
    /// Sets the amount of time to wait for arrival of an alert.
    /// </summary>
    public void SetWaitTimeout(int value)
    {
      // -1 is accepted and later mapped to MaxTimeout by WaitForMessage, e.g. 86400000.
      if ((value < -1) || (value > MaxTimeout))
        throw new ArgumentOutOfRangeException("Timeout", value, "Timeout must be between -1 and " + MaxTimeout + ".");
      fTimeout = value;
    }
    
    /// <summary>
    /// Gets time in seconds to wait before polling for an alert again after a polling request times out.
    /// </summary>
    public int GetPollInterval()
    {
      return fDelay;
    }

    /// <summary>
    /// Sets time in seconds to wait before polling for an alert again after a polling request times out.
    /// </summary>
    public void SetPollInterval(int value)
    {
      // Interpreted as seconds: a value of 5 sleeps 5000 ms between polls. No range is checked
      // here.
      fDelay = value;
    }

    private AlertSql GetAlertSql()
    {
			if (fAlertSql == null)
				fAlertSql = new AlertSql();
      return fAlertSql;
    }

    private OracleCommand GetSQLExec()
    {
			if (__cSQLExec == null)
				__cSQLExec = new OracleCommand();
      return __cSQLExec;
    }

    private OracleCommand GetSQLWait()
    {
			if (__cSQLWait == null)
				__cSQLWait = new OracleCommand();
      return __cSQLWait;
    }

    /// <summary>
    /// Terminates waiting for any alert.
    /// </summary>
    public void Stop()
    {
      if (fWait == false)
        return;

      // Clear the flag first so the loop, once woken by the terminator, exits instead of waiting
      // again.
      fWait = false;
      SendTerminateMessage();
    }

    /// <summary>
    /// Signals each alert named in the alert name with the specified message.
    /// </summary>
    /// <param name="value">The message sent with the alert.</param>
    public void SignalAlerts(string value)
    {
      // Reset before validation so a failed call leaves no stale self-message to suppress.
      fWaitedMessage = cBlankString;

      if (fConnection == null)
        throw new System.ArgumentException("Connection is not set.");

      if (this.GetAlertName().Equals(string.Empty))
        throw new System.ArgumentException("Alert name is not set.");

      if (fConnection.State != ConnectionState.Open)
        throw new System.ArgumentException("Connection is not opened.");

      int index = 0;
      int lastIndex = 0;
      do
      {
        // Splits the comma list, e.g. "A, B,,C" signals A, B and C; empty pieces are skipped.
        lastIndex = fAlertName.IndexOf(",", index, fAlertName.Length - index);
        string temp;
        if (lastIndex > -1)
          temp = fAlertName.Substring(index, lastIndex - index);
        else
          temp = fAlertName.Substring(index, fAlertName.Length - index);
        temp = temp.Trim();
        if (!temp.Equals(string.Empty))
        {
          OracleCommand cmd = this.GetSQLExec();
          // The exec command is shared with SendTerminateMessage, so its parameters are rebuilt
          // under a lock.
          System.Threading.Monitor.Enter(cmd);
          try
          {
            // Recorded before signaling so the polling loop can recognise and skip its own
            // message.
            this.fWaitedMessage = value;            
            this.GetAlertSql().SignalAlert(GetSQLExec(), temp, value);
          }
          finally
          {
            System.Threading.Monitor.Exit(cmd);
          }
        }
        index = lastIndex + 1;
      } while (lastIndex > -1);
    }      

    /// <summary>
    /// Registers for the alert and waits for it once.
    /// </summary>
    /// <returns>The received alert, or <b>null</b> if the wait timed out.</returns>
    public AlertMessage WaitForAlert()
    {
      // Only one wait of either kind may run at a time.
      if (fWait || fWaitAlert)
        throw new ArgumentException("Waiting process has been started already.");

      if (fConnection == null)
        throw new System.ArgumentException("Connection is not set.");

      if (fConnection.State != ConnectionState.Open)
        throw new System.ArgumentException("Connection is not opened.");

      try
      {
        fWaitAlert = true;
        this.GetSQLExec().Connection = fConnection;

			  GetAlertSql().RegisterAlerts(GetSQLExec(), GetAlertName());
        // Marks that Release must later remove this registration from the exec session.
        fRegistered = true;
        return GetAlertSql().WaitForMessage(GetSQLExec(), fTimeout);
      }
      catch(Exception)
      {
        throw;
      }
      finally
      {
        // Cleared even on failure so later configuration changes are not blocked.
        fWaitAlert = false;
      }
    }

    #region Protected methods

    /// <summary>
    /// Raises the message received event.
    /// </summary>
    protected virtual void OnMessageReceived(AlertReceivedEventArgs args)
    {
      if (messageReceived != null)
        messageReceived(this, args);
    }

    /// <summary>
    /// Raises the timeout event.
    /// </summary>
    protected virtual void OnTimeout(WaitEventArgs args)
    {
      if (timeout != null)
        timeout(this, args);
    }

    /// <summary>
    /// Raises the stopped event.
    /// </summary>
    protected virtual void OnStopped(WaitEventArgs args)
    {
      if (stopped != null)
        stopped(this, args);
    }

    /// <summary>
    /// Raises the error event.
    /// </summary>
    protected virtual void OnError(AlertErrorEventArgs args)
    {
      if (error != null)
        error(this, args);
    }
    #endregion

    /// <summary>
    /// Removes the alert registration and disposes the wait connection.
    /// </summary>
    private void Release()
    {
      try
      {				
				// Removal is only attempted on an open session; failures are swallowed so disposal
				// and connection changes still proceed.
				if (fRegistered)
        {
					OracleConnection lastConection = GetSQLExec().Connection;
				  if (lastConection != null && lastConection.State == ConnectionState.Open)
				  {
					  GetAlertSql().RemoveAlerts(GetSQLExec(), false, GetAlertName());
					}

					fRegistered = false;
        }
      } 
      catch {}
      
      // The wait connection is disposed even when deregistration failed.
      if (fWaitConnection != null)
      {
        fWaitConnection.Dispose();
        fWaitConnection = null;
      } 
    }

    /// <summary>
    /// Performs registration on the wait connection and polls for alerts until waiting is stopped.
    /// </summary>
    private void Notify()
    {
      try
      {
        // Accessing WaitConnection creates the clone on first use and throws if fConnection is
        // missing or closed.
        this.GetSQLWait().Connection = WaitConnection;
				GetAlertSql().RegisterAlerts(GetSQLWait(), GetAlertName());

        // Set only after registration succeeds; a failed registration still reaches the finally
        // block.
        fWaitAlert = true;
        
        while (fWait == true)
        {
          AlertMessage alertMessage = GetAlertSql().WaitForMessage(GetSQLWait(), fTimeout);

          if (alertMessage != null)
          {
            // The terminator and anything arriving after Stop are dropped silently.
            if (fWait == true && !alertMessage.Message.Equals(cOracleAlerterTerminator))
            {
              // Suppresses one echo of our own signal, then resets so later identical messages are
              // delivered.
              if (fWaitedMessage != alertMessage.Message)
                RaiseMessageReceived(alertMessage.Name, alertMessage.Message); // Fire an event.
              else
                fWaitedMessage = cBlankString;
            }
          }
          else // Timeout
          {
            RaiseTimeout();
            // With no poll interval, a timeout ends the loop after raising the Timeout event.
            if (fDelay == -1)
              fWait = false;
            if (fWait)
              Thread.Sleep(fDelay*1000);
          }
        }
				// Deregisters on the wait session before it is disposed in finally.
				GetAlertSql().RemoveAlerts(GetSQLWait(), false, GetAlertName());
      } 
      catch(OracleException e)
      {
        RaiseError(e);
      }
      catch(Exception e)
      {
        RaiseError(e);
      }
      finally
      {
        // Stopped is always raised, also after an error, before the state flags are cleared.
        RaiseStopped();
        fWait = false;
        fWaitAlert = false;
        if (fWaitConnection != null)
        {
          fWaitConnection.Dispose();
          fWaitConnection = null;
        }
      }
    }	

    /// <summary>
    /// Signals the first alert with the terminating message so that the waiting loop wakes up.
    /// </summary>
    private void SendTerminateMessage()
    {
      // Without an open connection the blocked loop cannot be woken; the caller is told instead of
      // hanging silently.
      if (fConnection == null)
        throw new System.InvalidOperationException("Connection is not set.");

      if (fConnection.State != ConnectionState.Open)
        throw new System.InvalidOperationException("Connection is not opened.");

      if (this.GetAlertName().Equals(string.Empty))
        throw new System.ArgumentException("Alert name is not set.");

      try
      {
        int index = 0;
        int lastIndex = 0;
        do
        {
          lastIndex = fAlertName.IndexOf(",", index, fAlertName.Length - index);
          string temp;
          if (lastIndex > -1)
            temp = fAlertName.Substring(index, lastIndex - index);
          else
            temp = fAlertName.Substring(index, fAlertName.Length - index);
          temp = temp.Trim();
          if (!temp.Equals(string.Empty))
          {
            OracleCommand cmd = this.GetSQLExec();
            System.Threading.Monitor.Enter(cmd);
            try
            {
              this.GetAlertSql().SignalAlert(GetSQLExec(), temp, cOracleAlerterTerminator);
              // One signal to the first non-empty name is enough, because WAITANY returns on any
              // registered alert.
              break;
            }
            finally
            {
              System.Threading.Monitor.Exit(cmd);
            }
          }
          index = lastIndex + 1;
        } while (lastIndex > -1);
      }
      catch
      {
      }
    }

    private void RaiseMessageReceived(string alertName, string message)
    {
      AlertReceivedEventArgs args = new AlertReceivedEventArgs(alertName, message);
      OnMessageReceived(args);
    }

    private void RaiseTimeout()
    {
      WaitEventArgs args = new WaitEventArgs();
      OnTimeout(args);
    }

    private void RaiseStopped()
    {
      WaitEventArgs args = new WaitEventArgs();
      OnStopped(args);
    }

    private void RaiseError(Exception exception)
    {
      // A null exception raises no event.
      if (exception == null)
        return;
      AlertErrorEventArgs args = new AlertErrorEventArgs(exception);
      OnError(args);
    }

    #region Events
    /// <summary>
    /// Adds a handler that is called when an alert is received.
    /// </summary>
    public void AddMessageReceived(AlertReceivedEventHandler value)
    {
      messageReceived += value;
    }

    /// <summary>
    /// Removes a handler that is called when an alert is received.
    /// </summary>
    public void RemoveMessageReceived(AlertReceivedEventHandler value)
    {
      messageReceived -= value;
    }

    /// <summary>
    /// Adds a handler that is called when waiting for an alert times out.
    /// </summary>
    public void AddTimeout(WaitEventHandler value)
    {
      timeout += value;
    }

    /// <summary>
    /// Removes a handler that is called when waiting for an alert times out.
    /// </summary>
    public void RemoveTimeout(WaitEventHandler value)
    {
      timeout -= value;
    }

    /// <summary>
    /// Adds a handler that is called when waiting is finished.
    /// </summary>
    public void AddStopped(WaitEventHandler value)
    {
      stopped += value;
    }

    /// <summary>
    /// Removes a handler that is called when waiting is finished.
    /// </summary>
    public void RemoveStopped(WaitEventHandler value)
    {
      stopped -= value;
    }

    /// <summary>
    /// Adds a handler that is called when an error occurs while waiting.
    /// </summary>
    public void AddError(AlertErrorEventHandler value)
    {
      error += value;
    }

    /// <summary>
    /// Removes a handler that is called when an error occurs while waiting.
    /// </summary>
    public void RemoveError(AlertErrorEventHandler value)
    {
      error -= value;
    }
    #endregion
  }
}
