/*
 * Binds four boolean workaround attributes to the SchemaOptions in ComponentRegistry.Workarounds.
 * The constructor copies the options into the element before any file is read, and PostDeserialize
 * writes the element's values back once loading finishes. The provider workaround section derives
 * from this one and adds ProviderManifestToken after calling this PostDeserialize.
 */
using System.ComponentModel;
using System.Configuration;

namespace Devart.Common.Entity
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class EntityProviderWorkaroundConfigurationSection : ConfigurationElement
  {
    public EntityProviderWorkaroundConfigurationSection()
    {
      Assign(ComponentRegistry.Workarounds, this);
    }

    protected override void PostDeserialize()
    {
      Assign(this, ComponentRegistry.Workarounds);
    }

    private static void Assign(EntityProviderWorkaroundConfigurationSection source, SchemaOptions target)
    {
      // Each attribute uses the SchemaOptions setter and getter of the same name, in the same
      // order in both directions. A new attribute needs a line in each Assign plus its own
      // ConfigurationProperty.
      target.SetIgnoreSchemaName(source.IgnoreSchemaName);
      target.SetIgnoreDboSchemaName(source.IgnoreDboSchemaName);
      target.SetDisableQuoting(source.DisableQuoting);
      target.SetUseInvariantProviderManifestToken(source.UseInvariantProviderManifestToken);
    }

    private static void Assign(SchemaOptions source, EntityProviderWorkaroundConfigurationSection target)
    {
      target.IgnoreSchemaName = source.GetIgnoreSchemaName();
      target.IgnoreDboSchemaName = source.GetIgnoreDboSchemaName();
      target.DisableQuoting = source.GetDisableQuoting();
      target.UseInvariantProviderManifestToken = source.GetUseInvariantProviderManifestToken();
    }

    [ConfigurationProperty("IgnoreSchemaName")]
    public bool IgnoreSchemaName
    {
      get { return (bool)base["IgnoreSchemaName"]; }
      set { base["IgnoreSchemaName"] = value; }
    }

    [ConfigurationProperty("IgnoreDboSchemaName")]
    public bool IgnoreDboSchemaName
    {
      get { return (bool)base["IgnoreDboSchemaName"]; }
      set { base["IgnoreDboSchemaName"] = value; }
    }

    [ConfigurationProperty("DisableQuoting")]
    public bool DisableQuoting
    {
      get { return (bool)base["DisableQuoting"]; }
      set { base["DisableQuoting"] = value; }
    }

    [ConfigurationProperty("UseInvariantProviderManifestToken")]
    public bool UseInvariantProviderManifestToken
    {
      get { return (bool)base["UseInvariantProviderManifestToken"]; }
      set { base["UseInvariantProviderManifestToken"] = value; }
    }
  }
}
