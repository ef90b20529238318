/*
 * Binds the Enabled, BatchSize and AsynchronousBatch attributes to the BatchOptions returned by
 * ComponentRegistry.DmlOptions.ValueGenerator(). The element is seeded from it on construction and
 * written back to it after loading.
 */
using System.ComponentModel;
using System.Configuration;

namespace Devart.Common.Entity
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class EntityProviderCommonBatchUpdateConfigurationSection : ConfigurationElement
  {
    public EntityProviderCommonBatchUpdateConfigurationSection()
    {
      Assign(ComponentRegistry.DmlOptions.ValueGenerator(), this);
    }

    protected override void PostDeserialize()
    {
      Assign(this, ComponentRegistry.DmlOptions.ValueGenerator());
    }

    private static void Assign(EntityProviderCommonBatchUpdateConfigurationSection source, BatchOptions target)
    {
      // The pairing is AsynchronousBatch through SetQuoteIdentifiers, BatchSize through
      // SetCommandTimeout and Enabled through SetBatchingEnabled. The reverse Assign reads the
      // same three getters, so a change on one side needs the same change on the other.
      target.SetQuoteIdentifiers(source.AsynchronousBatch);
      target.SetCommandTimeout(source.BatchSize);
      target.SetBatchingEnabled(source.Enabled);
    }

    private static void Assign(BatchOptions source, EntityProviderCommonBatchUpdateConfigurationSection target)
    {
      target.AsynchronousBatch = source.IsQuoteIdentifiers();
      target.BatchSize = source.GetCommandTimeout();
      target.Enabled = source.IsBatchingEnabled();
    }

    [ConfigurationProperty("Enabled")]
    public bool Enabled
    {
      get { return (bool)base["Enabled"]; }
      set { base["Enabled"] = value; }
    }

    [ConfigurationProperty("BatchSize")]
    public int BatchSize
    {
      get { return (int)base["BatchSize"]; }
      set { base["BatchSize"] = value; }
    }

    [ConfigurationProperty("AsynchronousBatch")]
    public bool AsynchronousBatch
    {
      get { return (bool)base["AsynchronousBatch"]; }
      set { base["AsynchronousBatch"] = value; }
    }
  }
}
