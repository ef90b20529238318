/*
 * Configuration element that groups the database-script settings under six children: Schema,
 * PrimaryKey, ForeignKey, Column, Table and Index. It stores nothing itself; each property returns
 * its typed child through the base indexer. Each child seeds itself from
 * OracleEntityProviderConfig.Instance.DatabaseScript when created and writes back after
 * deserialization. Despite its name it derives from ConfigurationElement, so it can appear only
 * nested inside the provider section, not as a registered section.
 */
using System.ComponentModel;
using System.Configuration;

namespace Devart.Data.Oracle.Entity.Configuration
{
#pragma warning disable 11001
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class OracleEntityProviderDatabaseScriptConfigurationSection : ConfigurationElement
  {
    private OracleEntityProviderDatabaseScriptConfigurationSection()
    {
    }

    /// <summary>
    /// Besides its tablespace and profile strings, Schema carries the Grants collection, which
    /// replaces the runtime grant list when the file modifies it.
    /// </summary>
    [ConfigurationProperty("Schema")]
    public OracleEntityProviderSchemaConfigurationElement Schema
    {
      get { return ((OracleEntityProviderSchemaConfigurationElement)(this["Schema"])); }
      set { this["Schema"] = value; }
    }

    [ConfigurationProperty("PrimaryKey")]
    public OracleEntityProviderPrimaryKeyConfigurationElement PrimaryKey
    {
      get { return ((OracleEntityProviderPrimaryKeyConfigurationElement)(this["PrimaryKey"])); }
      set { this["PrimaryKey"] = value; }
    }

    [ConfigurationProperty("ForeignKey")]
    public OracleEntityProviderForeignKeyConfigurationElement ForeignKey
    {
      get { return ((OracleEntityProviderForeignKeyConfigurationElement)(this["ForeignKey"])); }
      set { this["ForeignKey"] = value; }
    }

    [ConfigurationProperty("Column")]
    public OracleEntityProviderColumnConfigurationElement Column
    {
      get { return ((OracleEntityProviderColumnConfigurationElement)(this["Column"])); }
      set { this["Column"] = value; }
    }

    [ConfigurationProperty("Table")]
    public OracleEntityProviderTableConfigurationElement Table
    {
      get { return ((OracleEntityProviderTableConfigurationElement)(this["Table"])); }
      set { this["Table"] = value; }
    }

    [ConfigurationProperty("Index")]
    public OracleEntityProviderIndexConfigurationElement Index
    {
      get { return ((OracleEntityProviderIndexConfigurationElement)(this["Index"])); }
      set { this["Index"] = value; }
    }
  }
#pragma warning restore 11001
}
