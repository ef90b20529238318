using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Configuration
{
  /// <summary>
  /// Batch update options: with Enabled, the modification commands of a connection run together as
  /// one PL/SQL block. The values are kept in ProviderSettings' command options, where the batch
  /// classes read them.
  /// </summary>
  public class OracleEntityProviderBatchUpdateConfig : DbEntityProviderConfig
  {
    internal OracleEntityProviderBatchUpdateConfig()
    {
    }

    public bool Enabled
    {
      get { return ProviderSettings.GetInstance().GetCommandOptions().GetEnabled(); }
      set { ProviderSettings.GetInstance().GetCommandOptions().SetEnabled(value); }
    }

    public int BatchSize
    {
      get { return ProviderSettings.GetInstance().GetCommandOptions().GetTimeout(); }
      set { ProviderSettings.GetInstance().GetCommandOptions().SetTimeout(value); }
    }

    public bool AsynchronousBatch
    {
      get { return ProviderSettings.GetInstance().GetCommandOptions().GetBatching(); }
      set { ProviderSettings.GetInstance().GetCommandOptions().SetBatching(value); }
    }

    public bool ConcurrencyCheck
    {
      get { return ProviderSettings.GetInstance().GetCommandOptions().GetValidate(); }
      set { ProviderSettings.GetInstance().GetCommandOptions().SetValidate(value); }
    }
  }
}
