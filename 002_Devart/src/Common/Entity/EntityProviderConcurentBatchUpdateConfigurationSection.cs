/*
 * Adds a ConcurrencyCheck attribute to the batch section. It is mapped through the
 * SetUseTransactions setter and the UseTransactions getter of the BatchOptions from
 * ComponentRegistry.DmlOptions.ValueGenerator(), as the base uses.
 */
using System.ComponentModel;
using System.Configuration;

namespace Devart.Common.Entity
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class EntityProviderConcurentBatchUpdateConfigurationSection : EntityProviderCommonBatchUpdateConfigurationSection
  {
    /// <summary>
    /// The base constructor has already seeded Enabled, BatchSize and AsynchronousBatch; this one
    /// seeds ConcurrencyCheck, so every attribute starts from BatchOptions.
    /// </summary>
    public EntityProviderConcurentBatchUpdateConfigurationSection()
    {
      Assign(ComponentRegistry.DmlOptions.ValueGenerator(), this);
    }

    protected override void PostDeserialize()
    {
      base.PostDeserialize();
      Assign(this, ComponentRegistry.DmlOptions.ValueGenerator());
    }

    private static void Assign(EntityProviderConcurentBatchUpdateConfigurationSection source, BatchOptions target)
    {
      target.SetUseTransactions(source.ConcurrencyCheck);
    }

    private static void Assign(BatchOptions source, EntityProviderConcurentBatchUpdateConfigurationSection target)
    {
      target.ConcurrencyCheck = source.UseTransactions();
    }

    [ConfigurationProperty("ConcurrencyCheck")]
    public bool ConcurrencyCheck
    {
      get { return (bool)base["ConcurrencyCheck"]; }
      set { base["ConcurrencyCheck"] = value; }
    }
  }
}
