using System;
using System.Data;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The rest of OraclePipe: its command, and the DBMS_PIPE calls that send the session's packed
  /// buffer to the pipe and receive the next message of the pipe into it.
  /// </summary>
  public partial class OraclePipe
  {
    private OracleCommand command;

    /// <summary>Sends the items packed so far as one message; SendTimeout and MaxMessageSize go to the server as given.</summary>
    private void SendPipe()
    {
      int status = CallPipe("BEGIN :result := DBMS_PIPE.SEND_MESSAGE(:pipename, :timeout, :maxpipesize); END;", sendTimeout, true);
      if (status != 0)
        throw new InvalidOperationException("DBMS_PIPE.SEND_MESSAGE to pipe '" + pipeName + "' returned status " + status + (status == 1 ? " (timed out)." : "."));
    }

    /// <summary>Waits up to ReceiveTimeout for a message; false when none came (status 1, time-out).</summary>
    private bool ReceivePipe()
    {
      int status = CallPipe("BEGIN :result := DBMS_PIPE.RECEIVE_MESSAGE(:pipename, :timeout); END;", receiveTimeout, false);
      if (status == 1)
        return false;
      if (status != 0)
        throw new InvalidOperationException("DBMS_PIPE.RECEIVE_MESSAGE from pipe '" + pipeName + "' returned status " + status + ".");
      return true;
    }

    private int CallPipe(string block, int timeout, bool withSize)
    {
      Command.CommandType = CommandType.Text;
      command.CommandText = block;
      command.Parameters.Clear();
      command.Parameters.AddParameter("result", OracleDbType.Integer).Direction = ParameterDirection.Output;
      command.Parameters.AddParameter("pipename", pipeName);
      command.Parameters.AddParameter("timeout", timeout);
      if (withSize)
        command.Parameters.AddParameter("maxpipesize", maxMessageSize);
      command.ExecuteNonQuery();
      return Convert.ToInt32(command.Parameters["result"].Value);
    }
  }
}
