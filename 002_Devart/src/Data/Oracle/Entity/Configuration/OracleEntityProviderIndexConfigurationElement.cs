/*
 * Configuration element for one index setting, Tablespace, mirrored with
 * OracleEntityProviderConfig.Instance.DatabaseScript.Index. The constructor copies the runtime
 * value in as the default, and PostDeserialize copies the element's value out once the XML has
 * been read, so a file without the attribute writes back the value the runtime already had.
 */
using System.ComponentModel;
using System.Configuration;

namespace Devart.Data.Oracle.Entity.Configuration
{
#pragma warning disable 11001
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class OracleEntityProviderIndexConfigurationElement : ConfigurationElement
  {
    public OracleEntityProviderIndexConfigurationElement() : base()
    {
      Copy(OracleEntityProviderConfig.Instance.DatabaseScript.Index, this);
    }

    protected override void PostDeserialize()
    {
      base.PostDeserialize();
      Copy(this, OracleEntityProviderConfig.Instance.DatabaseScript.Index);
    }

    private static void Copy(OracleEntityProviderIndexConfigurationElement source,
      OracleEntityProviderIndexConfig target)
    {
      target.Tablespace = source.Tablespace;
    }

    private static void Copy(OracleEntityProviderIndexConfig source,
      OracleEntityProviderIndexConfigurationElement target)
    {
      target.Tablespace = source.Tablespace;
    }

    [ConfigurationProperty("Tablespace")]
    public string Tablespace
    {
      get { return ((string)(this["Tablespace"])); }
      set { this["Tablespace"] = value; }
    }
  }
#pragma warning restore 11001
}
