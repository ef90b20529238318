/*
 * Supplies Oracle-specific pieces to the shared script generator: a slash on its own line as
 * terminator and separator, a product name chosen from the server type, and a fixed version
 * string. An error is ignored only when it is an OracleException whose code appears in the failing
 * statement's ErrorCodes. RequiresTerminator is false only for a script of exactly one statement
 * that disallows a command delimiter.
 */
using System;
using System.Data.Common;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleScriptGenerator : ScriptGenerator
  {
    public OracleScriptGenerator(OracleServerVersionBase factory)
      : base(factory)
    {
    }

    internal override string GetTerminator()
    {
      return "\r\n/\r\n";
    }

    internal override string GetStatementSeparator()
    {
      return "\r\n/\r\n\r\n";
    }

    protected override bool IsIgnorableError(ScriptStatement commandText, Exception e)
    {
      OracleException oracleException = e as OracleException;
      if (oracleException == null)
        return false;

      return commandText.ErrorCodes.Contains(oracleException.Code);
    }

    protected override string GetProductName()
    {
      if (Factory.ServerType == OracleServerType.Oracle)
        return "Oracle";
      else if (Factory.ServerType == OracleServerType.TimesTen)
        return "TimesTen";
      else
        throw ExceptionFactory.CreateUnexpectedServerTypeException(Factory.ServerType);
    }

    protected override string GetVersion()
    {
      return "10.0.0";
    }

    private OracleServerVersionBase Factory
    {
      get
      {
        return (OracleServerVersionBase)context;
      }
    }
     
    protected override bool RequiresTerminator
    {
      get
      {
        if (GetStatements().Count != 1)
          return true;

        return GetStatements()[0].AllowCommandDelimiter;
      }
    }
  }
}
