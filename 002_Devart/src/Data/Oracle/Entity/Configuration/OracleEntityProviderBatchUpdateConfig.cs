using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Configuration
{
  /// <summary>
  /// Batch update settings. Every property forwards to ComponentRegistry.DmlOptions.ValueGenerator() and
  /// stores nothing itself.
  /// </summary>
  public class OracleEntityProviderBatchUpdateConfig : DbEntityProviderConfig
  {
    internal OracleEntityProviderBatchUpdateConfig() : base()
    {
    }

    /// <summary>
    /// Specifies whether the Batch updates are allowed.
    /// </summary>
    public bool Enabled
    {
      get { return ComponentRegistry.DmlOptions.ValueGenerator().IsBatchingEnabled(); }
      set { ComponentRegistry.DmlOptions.ValueGenerator().SetBatchingEnabled(value); }
    }

    /// <summary>
    /// Defines the batch size for Batch updates.
    /// </summary>
    public int BatchSize
    {
      get { return ComponentRegistry.DmlOptions.ValueGenerator().GetCommandTimeout(); }
      set { ComponentRegistry.DmlOptions.ValueGenerator().SetCommandTimeout(value); }
    }

    /// <summary>
    /// Specifies whether all batches are executed asynchronously.
    /// </summary>
    public bool AsynchronousBatch
    {
      get { return ComponentRegistry.DmlOptions.ValueGenerator().IsQuoteIdentifiers(); }
      set { ComponentRegistry.DmlOptions.ValueGenerator().SetQuoteIdentifiers(value); }
    }

    /// <summary>
    /// Specifies whether a violation of concurrency control during update or deletion is detected.
    /// </summary>
    public bool ConcurrencyCheck
    {
      get { return ComponentRegistry.DmlOptions.ValueGenerator().UseTransactions(); }
      set { ComponentRegistry.DmlOptions.ValueGenerator().SetUseTransactions(value); }
    }
  }
}
