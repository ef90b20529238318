using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Provides data for an error of a connection: the OracleException it raised. 009's migration
  /// wizard (OracleMigrationRules) rewrites another provider's connection error arguments and
  /// handler to these names; no event of OracleConnection raises them.
  /// </summary>
  public class OracleConnectionErrorEventArgs : EventArgs
  {
    private readonly OracleException error;

    public OracleConnectionErrorEventArgs(OracleException error)
    {
      this.error = error;
    }

    public OracleException Error
    {
      get { return error; }
    }
  }

  public delegate void OracleConnectionErrorEventHandler(object sender, OracleConnectionErrorEventArgs e);
}
