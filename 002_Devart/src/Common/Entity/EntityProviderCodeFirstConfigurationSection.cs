/*
 * Binds three boolean configuration attributes to the ScriptOptions from
 * ComponentRegistry.CodeFirstOptions. Construction copies the options' current values into the
 * element, so they stand as its starting values before a file is read. PostDeserialize, which runs
 * after the attributes are loaded, copies the element's values back into the options. The derived
 * provider section calls this PostDeserialize before applying its own attributes.
 */
using System.ComponentModel;
using System.Configuration;

namespace Devart.Common.Entity
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class EntityProviderCodeFirstConfigurationSection : ConfigurationElement
  {
    public EntityProviderCodeFirstConfigurationSection()
    {
      // Runs before any attribute is read, so the element starts from whatever the ScriptOptions
      // holds at that moment.
      Assign(ComponentRegistry.CodeFirstOptions, this);
    }

    protected override void PostDeserialize()
    {
      Assign(this, ComponentRegistry.CodeFirstOptions);
    }

    /// <summary>
    /// Keep this method and the reverse Assign in step, or a round trip will move values between
    /// options.
    /// </summary>
    private static void Assign(EntityProviderCodeFirstConfigurationSection source, ScriptOptions target)
    {
      target.SetAddTableNameInDefaultIndexName(source.AddTableNameInDefaultIndexName);
      target.SetDisableIndexQuoting(source.DisableIndexQuoting);
      target.SetRemoveSchemaFromDefaultConstraintName(source.RemoveSchemaFromDefaultConstraintName);
    }

    private static void Assign(ScriptOptions source, EntityProviderCodeFirstConfigurationSection target)
    {
      target.AddTableNameInDefaultIndexName = source.GetAddTableNameInDefaultIndexName();
      target.DisableIndexQuoting = source.GetDisableIndexQuoting();
      target.RemoveSchemaFromDefaultConstraintName = source.GetRemoveSchemaFromDefaultConstraintName();
    }

    [ConfigurationProperty("AddTableNameInDefaultIndexName")]
    public bool AddTableNameInDefaultIndexName
    {
      get { return (bool)base["AddTableNameInDefaultIndexName"]; }
      set { base["AddTableNameInDefaultIndexName"] = value; }
    }

    [ConfigurationProperty("DisableIndexQuoting")]
    public bool DisableIndexQuoting
    {
      get { return (bool)base["DisableIndexQuoting"]; }
      set { base["DisableIndexQuoting"] = value; }
    }

    [ConfigurationProperty("RemoveSchemaFromDefaultConstraintName")]
    public bool RemoveSchemaFromDefaultConstraintName
    {
      get { return (bool)base["RemoveSchemaFromDefaultConstraintName"]; }
      set { base["RemoveSchemaFromDefaultConstraintName"] = value; }
    }
  }
}
