/*
 * Holds provider name tokens. Ora92 through Ora11g begin with OraPrefix "ORA" only when compared
 * ignoring case.
 */
namespace Devart.Data.Oracle.Entity
{
  internal static class OracleProviderNames
  {
    internal const string Oracle = "Oracle";
    internal const string TimesTen = "TimesTen";
    internal const string OraPrefix = "ORA";
    internal const string Ora92 = "Ora92";
    internal const string Ora10g = "Ora10g";
    internal const string Ora10gR2 = "Ora10gR2";
    internal const string Ora11g = "Ora11g";
  }
}
