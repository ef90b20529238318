/*
 * Holds the options for an Oracle create-table migration operation: tablespace, unlogged flag, and
 * names for an identity trigger and sequence. Tablespace is seeded from the provider-wide table
 * script settings. The other options start at null or false.
 */
namespace Devart.Data.Oracle.Entity.Migrations
{
  using System.ComponentModel;

  using Devart.Common.Entity.Migrations;
  using Devart.Data.Oracle.Entity.Configuration;

  public class OracleCreateTableConfiguration : OperationConfiguration
  {
    private string tablespace;
    private bool unlogged;

    private string identityTriggerName;
    private string identitySequenceName;

    public OracleCreateTableConfiguration()
    {
      // Read at construction time, so each new configuration reflects the global table tablespace
      // setting as it is at that moment.
      this.Tablespace = OracleEntityProviderConfig.Instance.DatabaseScript.Table.Tablespace;
    }

    public string Tablespace
    {
      get { return this.tablespace; }
      set { this.tablespace = value; }
    }

    public bool Unlogged
    {
      get { return this.unlogged; }
      set { this.unlogged = value; }
    }

    public string IdentityTriggerName
    {
      get { return this.identityTriggerName; }
      set { this.identityTriggerName = value; }
    }

    public string IdentitySequenceName
    {
      get { return this.identitySequenceName; }
      set { this.identitySequenceName = value; }
    }
  }

  /// <summary>
  /// Empty subclass that keeps the inherited defaults and is hidden from editor completion lists.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class CreateTableConfiguration : OracleCreateTableConfiguration
  {
    public CreateTableConfiguration()
    {
    }
  }
}
