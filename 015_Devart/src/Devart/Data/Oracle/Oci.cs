namespace Devart.Data.Oracle
{
  /// <summary>What the client makes of the server's error codes.</summary>
  internal static class Oci
  {
    // The session is gone: not logged on, killed, end of channel, not connected, lost contact,
    // instance shut down, packet writer failure (the codes this client raises among them).
    private static readonly int[] fatalErrors = { 28, 1012, 1092, 3113, 3114, 3135, 12571 };

    /// <summary>Whether the error ends the session, so the connection can't be used any more.</summary>
    internal static bool IsFatalError(OracleException ex)
    {
      return System.Array.IndexOf(fatalErrors, ex.Code) >= 0;
    }
  }
}
