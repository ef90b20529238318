/*
 * Abstract root for provider configuration sections; apart from hiding itself from IntelliSense,
 * it only maps the section's xmlns attribute to a string property.
 */
using System.ComponentModel;
using System.Configuration;

namespace Devart.Common.Entity
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class EntityProviderConfigurationSection : ConfigurationSection
  {
    protected EntityProviderConfigurationSection()
    {
    }

    [ConfigurationProperty("xmlns")]
    public string Xmlns
    {
      get { return ((string)(this["xmlns"])); }
      set { this["xmlns"] = value; }
    }
  }
}
