/*
 * Adds a CaseInsensitiveLike attribute to the query section, bound to
 * ComponentRegistry.GenerationOptions as the base is. The base constructor fills the base
 * attributes first, then this constructor fills CaseInsensitiveLike. After loading, the base
 * pushes its values out before this class pushes its own.
 */
using System.ComponentModel;
using System.Configuration;

namespace Devart.Common.Entity
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class EntityProviderCaseInsensitiveQueryConfigurationSection : EntityProviderQueryConfigurationSection
  {
    public EntityProviderCaseInsensitiveQueryConfigurationSection()
    {
      Assign(ComponentRegistry.GenerationOptions, this);
    }

    protected override void PostDeserialize()
    {
      base.PostDeserialize();
      Assign(this, ComponentRegistry.GenerationOptions);
    }

    private static void Assign(EntityProviderCaseInsensitiveQueryConfigurationSection source, GenerationOptions target)
    {
      // CaseInsensitiveLike is carried by the QuoteNames setter and read back through the
      // QuoteNames getter in the reverse Assign.
      target.QuoteNames(source.CaseInsensitiveLike);
    }

    private static void Assign(GenerationOptions source, EntityProviderCaseInsensitiveQueryConfigurationSection target)
    {
      target.CaseInsensitiveLike = source.QuoteNames();
    }

    [ConfigurationProperty("CaseInsensitiveLike")]
    public bool CaseInsensitiveLike
    {
      get { return (bool)base["CaseInsensitiveLike"]; }
      set { base["CaseInsensitiveLike"] = value; }
    }
  }
}
