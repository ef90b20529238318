/*
 * Configuration element holding a single schema grant string; the parameterless constructor serves
 * CreateNewElement while the XML is read, and the string constructor builds entries from the
 * runtime grant list.
 */
using System.ComponentModel;
using System.Configuration;

namespace Devart.Data.Oracle.Entity.Configuration
{
#pragma warning disable 11001
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class OracleEntityProviderSchemaGrantConfigurationElement : ConfigurationElement
  {
    public OracleEntityProviderSchemaGrantConfigurationElement()
    {
    }

    public OracleEntityProviderSchemaGrantConfigurationElement(string grant)
    {
      Grant = grant;
    }

    [ConfigurationProperty("Grant")]
    public string Grant
    {
      get { return ((string)(this["Grant"])); }
      set { this["Grant"] = value; }
    }
  }
#pragma warning restore 11001
}
