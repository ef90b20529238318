using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Configuration
{
  /// <summary>
  /// Batch update settings. Every property forwards to ComponentRegistry.TypeMapper.d() and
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
      // The getter and setter call different members. Keep each pair matched when editing, as in
      // the properties below.
      get { return ComponentRegistry.TypeMapper.d().a(); }
      set { ComponentRegistry.TypeMapper.d().b(value); }
    }

    /// <summary>
    /// Defines the batch size for Batch updates.
    /// </summary>
    public int BatchSize
    {
      get { return ComponentRegistry.TypeMapper.d().c(); }
      set { ComponentRegistry.TypeMapper.d().a(value); }
    }

    /// <summary>
    /// Specifies whether all batches are executed asynchronously.
    /// </summary>
    public bool AsynchronousBatch
    {
      get { return ComponentRegistry.TypeMapper.d().d(); }
      set { ComponentRegistry.TypeMapper.d().d(value); }
    }

    /// <summary>
    /// Specifies whether a violation of concurrency control during update or deletion is detected.
    /// </summary>
    public bool ConcurrencyCheck
    {
      get { return ComponentRegistry.TypeMapper.d().b(); }
      set { ComponentRegistry.TypeMapper.d().c(value); }
    }
  }
}
