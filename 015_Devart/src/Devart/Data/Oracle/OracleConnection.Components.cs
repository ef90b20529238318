namespace Devart.Data.Oracle
{
  /// <summary>
  /// What the provider's components (OracleTrace, OracleAlerter) read off the connection.
  /// </summary>
  public partial class OracleConnection
  {
    /// <summary>The OracleTrace attached to this connection (OracleTrace.Connection sets it).</summary>
    internal OracleTrace Trace { get; set; }

    public bool Pooling
    {
      get { return settings.Pooling; }
      set { SetSetting("Pooling", value); }
    }
  }
}
