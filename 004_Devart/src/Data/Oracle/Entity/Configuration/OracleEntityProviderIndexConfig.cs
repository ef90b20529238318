using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Configuration
{
  /// <summary>
  /// The OracleEntityProviderIndexConfig class stores the settings of index creation through the migration mechanism.
  /// </summary>
  public class OracleEntityProviderIndexConfig : DbEntityProviderConfig
  {
    string tablespace;

    internal OracleEntityProviderIndexConfig()
    {
      // Turns off EF-provider compatibility on the shared ProviderSettings object, as a side
      // effect of creating this config.
      ProviderSettings.MigrationHandler.CodeFirstCompatibility.IsUsingEFProvider = false;
    }

    /// <summary>
    /// The value, indicates specific tablespace.
    /// </summary>
    public string Tablespace
    {
      get { return tablespace; }
      set { tablespace = value; }
    }
  }
}
