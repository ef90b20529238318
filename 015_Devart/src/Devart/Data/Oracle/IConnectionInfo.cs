using Devart.Common.Devart.Data.Oracle197064;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The base of a session with the server, whatever the client: the managed direct client
  /// (OracleConnectionCore) or the OCI client. OracleConnection holds one while open.
  /// </summary>
  internal abstract class IConnectionInfo
  {
    public abstract void Open(ConnectionSettings settings, IConnectionInfo owner);

    public abstract void Close();

    public abstract bool IsClosed();

    /// <summary>Asks the server to stop the call now running on the session.</summary>
    public abstract void Break();

    protected abstract string GetServerVersion();

    public string ServerVersion()
    {
      return GetServerVersion();
    }

    /// <summary>Runs one statement with its parameters and returns its result.</summary>
    public abstract IResultSource Execute(OracleCommand command, System.Data.CommandBehavior behavior);

    /// <summary>
    /// The session for the settings: the direct client for Direct=true, the OCI client otherwise.
    /// Neither client's core is in the build yet (see the csproj's NotYetBuilt list), and the OCI
    /// client library can't be had on this machine.
    /// </summary>
    internal static IConnectionInfo Create(ConnectionSettings settings)
    {
      if (!settings.Direct)
        throw new OracleException(12538, ErrorMessages.GetString("ORA12538"));
      throw new System.NotSupportedException("The direct client (OracleConnectionCore) is not in this build yet.");
    }
  }
}
