/*
 * Abstract Entity Framework provider services base that adds two internal helpers, resolving a
 * provider manifest as ProviderInfo either from a token or from a connection's token.
 */
using System.Data.Common;

namespace Devart.Common.Entity
{
  public abstract class DbEntityProviderServices : DbProviderServices
  {
    protected DbEntityProviderServices()
    {
    }

    internal ProviderInfo GetOracleManifest(string providerManifestToken)
    {
      return (ProviderInfo)GetDbProviderManifest(providerManifestToken);
    }

    internal ProviderInfo GetOracleManifestFromConnection(DbConnection connection)
    {
      return GetOracleManifest(GetDbProviderManifestToken(connection));
    }
  }
}
