/*
 * Binds NoEscapeLike and UseCSharpNullComparisonBehavior to ComponentRegistry.GenerationOptions,
 * seeding the element on construction and writing it back in PostDeserialize. The case-insensitive
 * section derives from this class and adds CaseInsensitiveLike.
 */
using System.ComponentModel;
using System.Configuration;

namespace Devart.Common.Entity
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class EntityProviderQueryConfigurationSection : ConfigurationElement
  {
    public EntityProviderQueryConfigurationSection()
    {
      Assign(ComponentRegistry.GenerationOptions, this);
    }

    protected override void PostDeserialize()
    {
      Assign(this, ComponentRegistry.GenerationOptions);
    }

    private static void Assign(EntityProviderQueryConfigurationSection source, GenerationOptions target)
    {
      // NoEscapeLike is carried by UseAliases and UseCSharpNullComparisonBehavior by
      // FullyQualified, in both directions.
      target.UseAliases(source.NoEscapeLike);
      target.FullyQualified(source.UseCSharpNullComparisonBehavior);
    }

    private static void Assign(GenerationOptions source, EntityProviderQueryConfigurationSection target)
    {
      target.NoEscapeLike = source.UseAliases();
      target.UseCSharpNullComparisonBehavior = source.FullyQualified();
    }

    [ConfigurationProperty("NoEscapeLike")]
    public bool NoEscapeLike
    {
      get { return (bool)base["NoEscapeLike"]; }
      set { base["NoEscapeLike"] = value; }
    }

    [ConfigurationProperty("UseCSharpNullComparisonBehavior")]
    public bool UseCSharpNullComparisonBehavior
    {
      get { return (bool)base["UseCSharpNullComparisonBehavior"]; }
      set { base["UseCSharpNullComparisonBehavior"] = value; }
    }
  }
}
