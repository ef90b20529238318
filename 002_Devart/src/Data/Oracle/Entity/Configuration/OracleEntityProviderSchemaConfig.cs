/*
 * Holds schema-level settings for the Oracle provider. The tablespace names and profile start as
 * empty strings, and Grants starts with four privileges. Outside code cannot replace the list
 * reference but can add or remove entries through it. DeleteDatabaseBehaviour is not stored here;
 * it casts between this namespace's enum and the Devart.Common.Entity one and forwards to
 * ComponentRegistry.DatabaseScript.DeleteOptions.
 */
using System.Collections.Generic;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Configuration
{
  public class OracleEntityProviderSchemaConfig : DbEntityProviderConfig
  {
    private string defaultTablespace;
    private string temporaryTablespace;
    private string profile;
    private List<string> grants;

    internal OracleEntityProviderSchemaConfig()
    {
      this.DefaultTablespace = string.Empty;
      this.TemporaryTablespace = string.Empty;
      this.Profile = string.Empty;
      // Each instance gets its own list, so editing one config's grants leaves another's
      // untouched.
      this.Grants = new List<string>(new string[] { "CREATE TABLE", "CREATE SEQUENCE", "CREATE TRIGGER", "UNLIMITED TABLESPACE" });
    }

    public DeleteDatabaseBehaviour DeleteDatabaseBehaviour
    {
      get { return (DeleteDatabaseBehaviour)ComponentRegistry.DatabaseScript.DeleteOptions.DeleteBehaviour(); }
      set { ComponentRegistry.DatabaseScript.DeleteOptions.SetDeleteBehaviour((global::Devart.Common.Entity.DeleteDatabaseBehaviour)value); }
    }

    public string DefaultTablespace
    {
      get
      {
        return this.defaultTablespace;
      }
      set
      {
        this.defaultTablespace = value;
      }
    }

    public string TemporaryTablespace
    {
      get
      {
        return this.temporaryTablespace;
      }
      set
      {
        this.temporaryTablespace = value;
      }
    }

    public string Profile
    {
      get
      {
        return this.profile;
      }
      set
      {
        this.profile = value;
      }
    }

    public List<string> Grants
    {
      get
      {
        return this.grants;
      }
      private set
      {
        this.grants = value;
      }
    }
  }
}
