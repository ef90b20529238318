/*
 * Oracle foreign-key element that adds IndexTablespace to the inherited Enabled and IndexCreation
 * flags. It keeps two runtime targets in step: the base class syncs the flags with
 * ComponentRegistry.DatabaseScript.ForeignKeyOptions, and this class syncs IndexTablespace with
 * OracleEntityProviderConfig.Instance.DatabaseScript.ForeignKey.
 */
using System.ComponentModel;
using System.Configuration;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Configuration
{
#pragma warning disable 11001
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class OracleEntityProviderForeignKeyConfigurationElement : EntityProviderForeignKeyConfigurationElement
  {
    public OracleEntityProviderForeignKeyConfigurationElement() : base()
    {
      Copy(OracleEntityProviderConfig.Instance.DatabaseScript.ForeignKey, this);
    }

    protected override void PostDeserialize()
    {
      // Calling the base first writes the flags out before the tablespace, so both targets are
      // updated from the same deserialized element.
      base.PostDeserialize();
      Copy(this, OracleEntityProviderConfig.Instance.DatabaseScript.ForeignKey);
    }

    private static void Copy(OracleEntityProviderForeignKeyConfigurationElement source,
      OracleEntityProviderForeignKeyConfig target)
    {
      target.IndexTablespace = source.IndexTablespace;
    }

    private static void Copy(OracleEntityProviderForeignKeyConfig source,
      OracleEntityProviderForeignKeyConfigurationElement target)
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
