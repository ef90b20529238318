/*
 * Configuration element for two foreign-key flags, Enabled and IndexCreation, mirrored with the
 * ScriptFlags object at ComponentRegistry.DatabaseScript.ForeignKeyOptions. The constructor copies
 * the runtime flags in as defaults, and PostDeserialize copies the element back after the XML is
 * read, so an omitted attribute leaves its runtime flag unchanged.
 */
using System.ComponentModel;
using System.Configuration;

namespace Devart.Common.Entity
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class EntityProviderForeignKeyConfigurationElement : ConfigurationElement
  {
    public EntityProviderForeignKeyConfigurationElement() : base()
    {
      Copy(ComponentRegistry.DatabaseScript.ForeignKeyOptions, this);
    }

    protected override void PostDeserialize()
    {
      Copy(this, ComponentRegistry.DatabaseScript.ForeignKeyOptions);
    }

    private static void Copy(EntityProviderForeignKeyConfigurationElement source,
      ScriptFlags target)
    {
      // Both flags are always written back; a flag the file did not set carries the value seeded
      // at construction.
      target.SetEnabled(source.Enabled);
      target.SetIndexCreation(source.IndexCreation);
    }

    private static void Copy(ScriptFlags source,
      EntityProviderForeignKeyConfigurationElement target)
    {
      target.Enabled = source.GetEnabled();
      target.IndexCreation = source.GetIndexCreation();
    }

    [ConfigurationProperty("Enabled")]
    public bool Enabled
    {
      get { return ((bool)(this["Enabled"])); }
      set { this["Enabled"] = value; }
    }

    [ConfigurationProperty("IndexCreation")]
    public bool IndexCreation
    {
      get { return ((bool)(this["IndexCreation"])); }
      set { this["IndexCreation"] = value; }
    }
  }
}
