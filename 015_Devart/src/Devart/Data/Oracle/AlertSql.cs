/*
 * Builds and runs DBMS_ALERT PL/SQL calls on an OracleCommand the caller supplies and reuses, so
 * each public method first resets the command's text and parameters. RegisterAlerts and
 * RemoveAlerts turn a comma-separated name list into one anonymous block. SignalAlert binds a
 * single name and message. WaitForMessage runs WAITANY with a timeout and maps the returned status
 * to an AlertMessage or null. Oracle errors reach the caller, while most other exceptions are
 * swallowed in the register, remove and signal paths.
 */
using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Executes the DBMS_ALERT calls used by the alerter.
  /// </summary>
  internal class AlertSql
  {
    private const string cSQLStatementDBMSAlertWaitAny = "BEGIN DBMS_ALERT.WAITANY(:alertName, :message, :status, :timeout); END;";
    private const string cSQLStatementDBMSAlertRemoveAll = "BEGIN DBMS_ALERT.REMOVEALL; END;";
    private const string cSQLStatementDBMSAlertSignal = "BEGIN DBMS_ALERT.SIGNAL(:alert, :message); END;";

    /// <summary>
    /// Binds three output parameters for the received name, message and status, plus a timeout
    /// input that starts at 0; WaitForMessage overwrites the timeout before executing.
    /// </summary>
    private void PrepareWaitForCommand(OracleCommand command)
    {
      if (command == null)
        return;
      command.CommandType = System.Data.CommandType.Text;
      command.CommandText = cSQLStatementDBMSAlertWaitAny;
      command.Parameters.Clear();
      command.Parameters.Add("alertName", OracleDbType.VarChar).Direction = System.Data.ParameterDirection.Output;
      command.Parameters.Add("message", OracleDbType.VarChar).Direction = System.Data.ParameterDirection.Output;
      command.Parameters.Add("status", OracleDbType.Integer).Direction = System.Data.ParameterDirection.Output;
			OracleParameter p = command.Parameters.Add("timeOut", OracleDbType.Number);
			p.Direction = System.Data.ParameterDirection.Input;
			p.Value = 0;
    }

    private void PrepareSignalCommand(OracleCommand command)
    {
      if (command == null)
        return;
      command.CommandType = System.Data.CommandType.Text;
      command.CommandText = cSQLStatementDBMSAlertSignal;
      command.Parameters.Clear();
      command.Parameters.Add("alert", OracleDbType.VarChar).Direction = System.Data.ParameterDirection.Input;
      command.Parameters.Add("message", OracleDbType.VarChar).Direction = System.Data.ParameterDirection.Input;
    }

    /// <summary>
    /// The WAITANY text set here is replaced by the caller's own block, so the lasting effect is
    /// clearing parameters left by an earlier signal or wait on the same command.
    /// </summary>
    private void PrepareWaitForRecipientsCommand(OracleCommand command)
    {
      if (command == null)
        return;
      command.CommandType = System.Data.CommandType.Text;
      command.CommandText = cSQLStatementDBMSAlertWaitAny;
      command.Parameters.Clear();
    }

    /// <summary>
    /// Executes Oracle DBMS_ALERT.REGISTER for each of the comma-separated alert names.
    /// </summary>
    /// <param name="values">Names of the alerts for which the session wishes to receive notifications.</param>
    internal void RegisterAlerts(OracleCommand command, string values)
    {
      // An empty list returns before the null-command check, so no command is needed when there is
      // nothing to register.
      if (values == string.Empty)
        return;

      if (command == null)
        throw new System.ArgumentNullException("Command is not set.");

      try
      {
        PrepareWaitForRecipientsCommand(command);
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // Register ALL aliases.
        sb.Append("BEGIN ");
        int index = 0;
        int lastIndex = 0;
        do
        {
          // Each pass takes the text up to the next comma, or the tail once none is left, and the
          // loop ends after the tail. For example, "a, b,,c" yields "a", " b", "" and "c"; after
          // trimming, the empty piece is skipped and three REGISTER calls are appended.
          lastIndex = values.IndexOf(",", index, values.Length - index);
          string temp;
          if (lastIndex > -1)
            temp = values.Substring(index, lastIndex - index);
          else
            temp = values.Substring(index, values.Length - index);
          temp = temp.Trim();
          if (!temp.Equals(string.Empty))
            sb.Append("DBMS_ALERT.REGISTER('" + temp.Replace("'", "''") + "');");
          index = lastIndex + 1;
        } while (lastIndex > -1);
        sb.Append("END;");

        command.CommandText = sb.ToString();
        command.ExecuteNonQuery();
      }
      catch (OracleException)
      {
        throw;
      }
      catch // Ignore other exceptions - for example 'Not Connected' exception.
      {}    
    }

    /// <summary>
    /// Executes Oracle DBMS_ALERT.REMOVEALL if all is true, otherwise DBMS_ALERT.REMOVE for each of the comma-separated alert names.
    /// </summary>
    /// <param name="all">Specifies that it should to deregister from all alerts.</param>
    internal void RemoveAlerts(OracleCommand command, bool all, string values)
    {
      // With all set, the name list is ignored, so even an empty list removes every registration.
      if (!all && values == string.Empty)
        return;

      if (command == null)
        throw new System.ArgumentNullException("Command is not set.");

      try
      {
        PrepareWaitForRecipientsCommand(command);
        string sqlRegister = string.Empty;

        if (all)
        {
          sqlRegister = cSQLStatementDBMSAlertRemoveAll;
        }
        else
        {
          System.Text.StringBuilder sb = new System.Text.StringBuilder();
          sb.Append("BEGIN ");
					int index = 0;
					int lastIndex = 0;
					do
					{
						// Splits names the same way as RegisterAlerts, so the names removed match
						// the ones that were registered.
						lastIndex = values.IndexOf(",", index, values.Length - index);
						string temp;
						if (lastIndex > -1)
							temp = values.Substring(index, lastIndex - index);
						else 
							temp = values.Substring(index, values.Length - index);
						temp = temp.Trim();
						if (temp != string.Empty)
							sb.Append("DBMS_ALERT.REMOVE('" + temp.Replace("'", "''") + "');");
						index = lastIndex + 1;
					} while (lastIndex > -1);
          sb.Append("END;");
          sqlRegister = sb.ToString();
        }
        
        command.CommandText = sqlRegister;
        command.ExecuteNonQuery();
      }
      catch (OracleException)
      {
        throw;
      }
      catch // Ignore other exceptions - for example 'Not Connected' exception.
      {}    
    }

    /// <summary>
    /// Executes Oracle DBMS_ALERT.SIGNAL for the alert with the specified message.
    /// </summary>
    internal void SignalAlert(OracleCommand command, string alert, string message)
    {
      // An empty name sends nothing; only the single name given is signalled, with no comma
      // splitting.
      if (alert.Equals(string.Empty))
        return;

      if (command == null)
        throw new System.ArgumentNullException("Command is not set.");

      try 
      {
        PrepareSignalCommand(command);

        // Looks up by name the two parameters that PrepareSignalCommand just created.
        command.Parameters["alert"].Value = alert;
        command.Parameters["message"].Value = message;
        command.ExecuteNonQuery();

        if (command.Connection.State != System.Data.ConnectionState.Open)
          command.Connection.Open();
      }
      catch (OracleException)
      {
        throw;
      }
      catch(System.InvalidOperationException)
      {
        throw;
      }
      catch(Exception)
      {
      }
    }

    /// <summary>
    /// Waits for any registered alert.
    /// </summary>
    /// <param name="timeout">Specifies maximum time to wait; -1 waits for the maximum time.</param>
    /// <returns>The received alert, or <b>null</b> if the wait timed out.</returns>
    internal AlertMessage WaitForMessage(OracleCommand command, int timeout)
    {
      AlertMessage alertMessage = null;

      if (command == null) 
        throw new System.ArgumentNullException("Command is not set.");

      try
      {
        // Opens the connection on demand, so a closed command connection is usable without an
        // explicit open.
        if (command.Connection.State != System.Data.ConnectionState.Open)
          command.Connection.Open();

        PrepareWaitForCommand(command);
        // -1 means the longest allowed wait and becomes OracleAlerter.MaxTimeout (86400000).
        if (timeout == -1)
          timeout = OracleAlerter.MaxTimeout;
        command.Parameters["timeOut"].Value = timeout;
        command.ExecuteNonQuery();
        // Status 0 means an alert arrived. Any other status, not only the timeout value 1, leaves
        // alertMessage null.
        int status = (int)command.Parameters["status"].Value;
        if (status == 0)
        {
          string alertName = string.Empty;
          string message = string.Empty;
          OracleParameter outputParameter = command.Parameters["alertName"];
          // A value that isn't a string, such as a database null, leaves the empty-string default
          // in place.
          if (outputParameter.Value is string)
            alertName = outputParameter.Value.ToString();

          outputParameter = command.Parameters["message"];
          if (outputParameter.Value is string)
            message = outputParameter.Value.ToString();
          alertMessage = new AlertMessage(alertName, message);
        }
        else if (status == 1) // Timeout
        {
          alertMessage = null;
        }
      }
      catch (OracleException)
      {
        throw;
      }
      catch(Exception)
      {
        throw;
      }
      return alertMessage;
    }
  }
}
