/*
 * Supplies Oracle's options from two shared static instances, one with 30-character limits and one
 * with 128, picked by the server version's IsOracle12R2OrLater flag. Because the setters are
 * public, changing one of these shared instances affects every caller.
 */
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleOptions : ValidationOptions
  {
    private OracleOptions(int identifierMaximumLength)
    {
      SetCaseSensitive(true);
      SetQuotedIdentifiers(true);
      SetSchemaPrefix(false);
      SetSupportsForeignKeys(true);
      SetSupportsPartitions(true);
      SetSupportsComments(false);

      SetAllNameLengths(identifierMaximumLength);
    }

    public static OracleOptions ForConnection(OracleServerVersionBase version)
    {
      if (version.IsOracle12R2OrLater)
        return _bigStrategy;
      else
        return _defaultStrategy;
    }

    private static OracleOptions _defaultStrategy = new OracleOptions(30);
    private static OracleOptions _bigStrategy = new OracleOptions(128);
  }
}
