/*
 * Root configuration section for the Oracle provider, grouping six nested elements: SqlFormatting,
 * QueryOptions, DmlOptions, CodeFirstOptions, Workarounds and DatabaseScript. Each property maps
 * an XML child to its typed element through the base indexer, so the configuration system creates
 * and deserializes the children; the section keeps no other state.
 */
using System.ComponentModel;
using System.Configuration;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Configuration
{
#pragma warning disable 11001
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class OracleEntityProviderConfigurationSection : EntityProviderConfigurationSection
  {
    /// <summary>
    /// Because the only constructor is private, the section can be created only through reflection,
    /// which is how the configuration system builds it on load.
    /// </summary>
    private OracleEntityProviderConfigurationSection()
    {
    }

    [ConfigurationProperty("SqlFormatting")]
    public EntityProviderSqlFormattingConfigurationSection SqlFormatting
    {
      get { return ((EntityProviderSqlFormattingConfigurationSection)(this["SqlFormatting"])); }
      set { this["SqlFormatting"] = value; }
    }

    [ConfigurationProperty("QueryOptions")]
    public OracleEntityProviderQueryConfigurationSection QueryOptions
    {
      get { return ((OracleEntityProviderQueryConfigurationSection)(this["QueryOptions"])); }
      set { this["QueryOptions"] = value; }
    }

    [ConfigurationProperty("DmlOptions")]
    public OracleEntityProviderDmlConfigurationSection DmlOptions
    {
      get { return ((OracleEntityProviderDmlConfigurationSection)(this["DmlOptions"])); }
      set { this["DmlOptions"] = value; }
    }

    [ConfigurationProperty("CodeFirstOptions")]
    public OracleEntityProviderCodeFirstConfigurationSection CodeFirstOptions
    {
      get { return ((OracleEntityProviderCodeFirstConfigurationSection)(this["CodeFirstOptions"])); }
      set { this["CodeFirstOptions"] = value; }
    }

    [ConfigurationProperty("Workarounds")]
    public OracleEntityProviderWorkaroundConfigurationSection Workarounds
    {
      get { return ((OracleEntityProviderWorkaroundConfigurationSection)(this["Workarounds"])); }
      set { this["Workarounds"] = value; }
    }

    /// <summary>
    /// The DatabaseScript child holds the Schema, PrimaryKey, ForeignKey, Column, Table and Index
    /// elements, and each of these copies its values into OracleEntityProviderConfig.Instance after
    /// it is deserialized.
    /// </summary>
    [ConfigurationProperty("DatabaseScript")]
    public OracleEntityProviderDatabaseScriptConfigurationSection DatabaseScript
    {
      get { return ((OracleEntityProviderDatabaseScriptConfigurationSection)(this["DatabaseScript"])); }
      set { this["DatabaseScript"] = value; }
    }
  }
#pragma warning restore 11001
}
