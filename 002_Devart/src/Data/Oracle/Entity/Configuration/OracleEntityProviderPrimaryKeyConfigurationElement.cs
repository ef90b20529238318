/*
 * Configuration element for the primary-key IndexTablespace setting, mirrored with
 * OracleEntityProviderConfig.Instance.DatabaseScript.PrimaryKey. Construction seeds the element
 * from the runtime value, and PostDeserialize writes the element's value back after the XML is
 * read.
 */
using System.ComponentModel;
using System.Configuration;

namespace Devart.Data.Oracle.Entity.Configuration
{
#pragma warning disable 11001
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class OracleEntityProviderPrimaryKeyConfigurationElement : ConfigurationElement
  {
    public OracleEntityProviderPrimaryKeyConfigurationElement() : base()
    {
      Copy(OracleEntityProviderConfig.Instance.DatabaseScript.PrimaryKey, this);
    }

    protected override void PostDeserialize()
    {
      base.PostDeserialize();
      // Only IndexTablespace is written back; if the attribute is omitted, the value seeded in the
      // constructor is returned unchanged.
      Copy(this, OracleEntityProviderConfig.Instance.DatabaseScript.PrimaryKey);
    }

    private static void Copy(OracleEntityProviderPrimaryKeyConfigurationElement source,
      OracleEntityProviderPrimaryKeyConfig target)
    {
      target.IndexTablespace = source.IndexTablespace;
    }

    private static void Copy(OracleEntityProviderPrimaryKeyConfig source,
      OracleEntityProviderPrimaryKeyConfigurationElement target)
    {
      target.IndexTablespace = source.IndexTablespace;
    }

    [ConfigurationProperty("IndexTablespace")]
    public string IndexTablespace
    {
      get { return ((string)(this["IndexTablespace"])); }
      set { this["IndexTablespace"] = value; }
    }
  }
#pragma warning restore 11001
}
