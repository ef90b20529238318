/*
 * Configuration element for the table Tablespace setting, mirrored with
 * OracleEntityProviderConfig.Instance.DatabaseScript.Table. The constructor copies the runtime
 * value in as the default, and PostDeserialize writes the element's value back after the XML is
 * read.
 */
using System.ComponentModel;
using System.Configuration;

namespace Devart.Data.Oracle.Entity.Configuration
{
#pragma warning disable 11001
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class OracleEntityProviderTableConfigurationElement : ConfigurationElement
  {
    public OracleEntityProviderTableConfigurationElement() : base()
    {
      Copy(OracleEntityProviderConfig.Instance.DatabaseScript.Table, this);
    }

    protected override void PostDeserialize()
    {
      base.PostDeserialize();
      Copy(this, OracleEntityProviderConfig.Instance.DatabaseScript.Table);
    }

    private static void Copy(OracleEntityProviderTableConfigurationElement source,
      OracleEntityProviderTableConfig target)
    {
      // The target keeps no field; its Tablespace setter forwards to
      // ComponentRegistry.DatabaseScript.SchemaOptions, which is where this value ends up.
      target.Tablespace = source.Tablespace;
    }

    private static void Copy(OracleEntityProviderTableConfig source,
      OracleEntityProviderTableConfigurationElement target)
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
