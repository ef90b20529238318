/*
 * Supplies the Oracle settings for the shared script builder: separators made of a slash on its
 * own line, which script exceptions to ignore, a product name chosen by server type, and whether a
 * final separator is written.
 */
using System;
using Devart.Common.Entity;

using System.Data.Common;

namespace Devart.Data.Oracle.Entity
{
#region OracleScriptDialect
  internal class OracleScriptDialect : ScriptBuilderBase
  {
    public OracleScriptDialect(CommandContext context)
      : base(context)
    {
    }

#region Object Model

    internal override string StatementSeparator
    {
      get { return "\r\n/\r\n"; }
    }

    internal override string BatchSeparator
    {
      // Same as StatementSeparator plus one extra line break, leaving a blank line between
      // batches.
      get { return "\r\n/\r\n\r\n"; }
    }

    /// <summary>
    /// Only an OracleException whose ErrorCode is in the script's ErrorCodes list is ignored; any
    /// other exception type never is.
    /// </summary>
    protected override bool ShouldIgnoreError(ScriptBatch script, Exception scriptException)
    {
      OracleException oracleException = scriptException as OracleException;
      if (oracleException == null)
        return false;
      return (script.ErrorCodes.Contains(oracleException.ErrorCode));
    }

    protected override string ProductName
    {
      get
      {
        // Server types other than Oracle and TimesTen throw rather than yield a name.
        if (Connection.ServerType == OracleServerType.Oracle)
          return "Oracle";
        else if (Connection.ServerType == OracleServerType.TimesTen)
          return "TimesTen";
        else
          throw OracleErrorFactory.NotSupported(Connection.ServerType);
      }
    }

    protected override string ProductVersion
    {
      get { return "10.0.0"; }
    }

    #endregion

    protected override bool AppendFinalSeparator
    {
      // With exactly one statement, its AllowCommandDelimiter decides; with zero or several
      // statements, the final separator is always written.
      get { return (Statements.Count == 1) ? (Statements[0].AllowCommandDelimiter) : true; }
    }

    private CommandContext Connection
    {
      get { return (CommandContext)provider; }
    }
  }
#endregion
}
