/*
 * Oracle schema element that adds DefaultTablespace, TemporaryTablespace, Profile and a Grants
 * collection to the inherited DeleteDatabaseBehaviour. Construction first runs the base seeding of
 * the delete behaviour from ComponentRegistry, then copies the three strings from
 * OracleEntityProviderConfig.Instance.DatabaseScript.Schema; PostDeserialize writes back in the
 * same order. Grants is in neither Copy overload, because the collection seeds itself from the
 * runtime grant list and writes itself back to it.
 */
using System.ComponentModel;
using System.Configuration;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Configuration
{
#pragma warning disable 11001
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class OracleEntityProviderSchemaConfigurationElement : EntityProviderSchemaConfigurationElement
  {
    public OracleEntityProviderSchemaConfigurationElement() : base()
    {
      Copy(OracleEntityProviderConfig.Instance.DatabaseScript.Schema, this);
    }

    protected override void PostDeserialize()
    {
      // The base call pushes DeleteDatabaseBehaviour to ComponentRegistry before the Oracle
      // strings are copied.
      base.PostDeserialize();
      Copy(this, OracleEntityProviderConfig.Instance.DatabaseScript.Schema);
    }

    private static void Copy(OracleEntityProviderSchemaConfigurationElement source,
      OracleEntityProviderSchemaConfig target)
    {
      // The two Copy overloads list the same three strings; keep them matched, or a new property
      // will flow in only one direction.
      target.DefaultTablespace = source.DefaultTablespace;
      target.TemporaryTablespace = source.TemporaryTablespace;
      target.Profile = source.Profile;
    }

    private static void Copy(OracleEntityProviderSchemaConfig source,
      OracleEntityProviderSchemaConfigurationElement target)
    {
      target.DefaultTablespace = source.DefaultTablespace;
      target.TemporaryTablespace = source.TemporaryTablespace;
      target.Profile = source.Profile;
    }

    [ConfigurationProperty("DefaultTablespace")]
    public string DefaultTablespace
    {
      get { return ((string)(this["DefaultTablespace"])); }
      set { this["DefaultTablespace"] = value; }
    }

    [ConfigurationProperty("TemporaryTablespace")]
    public string TemporaryTablespace
    {
      get { return ((string)(this["TemporaryTablespace"])); }
      set { this["TemporaryTablespace"] = value; }
    }

    [ConfigurationProperty("Profile")]
    public string Profile
    {
      get { return ((string)(this["Profile"])); }
      set { this["Profile"] = value; }
    }

    [ConfigurationProperty("Grants")]
    public OracleEntityProviderSchemaGrantsConfigurationElementCollection Grants
    {
      get { return ((OracleEntityProviderSchemaGrantsConfigurationElementCollection)(this["Grants"])); }
      set { this["Grants"] = value; }
    }
  }
#pragma warning restore 11001
}
