namespace Devart.Data.Oracle.Entity.Migrations
{
  using System.ComponentModel;
  using System.Data.Entity.Migrations.Model;

  using Devart.Common.Entity;
  using Devart.Common.Entity.Migrations;

  /// <summary>
  /// <c>CreateTableConfiguration</c> represents migration configuration of CREATE TABLE operations for Oracle Entity Framework Provider.
  /// </summary>
  public class OracleCreateTableConfiguration : OperationConfiguration
  {
    private string tablespace;
    private bool unlogged;
    private string identityTriggerName;
    private string identitySequenceName;

    /// <summary>
    /// Initializes a new instance of the <c>CreateTableConfiguration</c> class.
    /// </summary>
    public OracleCreateTableConfiguration()
    {
      // The default tablespace comes from the provider table settings when the object is
      // constructed. An explicit Tablespace argument read by the builder overrides it.
      this.Tablespace = ProviderSettings.GetInstance().GetTableSettings().GetTablespace();
    }

    /// <summary>
    /// The tablespace of a table.
    /// </summary>
    public string Tablespace
    {
      get { return tablespace; }
      set { tablespace = value; }
    }

    /// <summary>
    /// The table not be logged.
    /// </summary>
    /// <remarks>
    /// If this property is <c>true</c>, logging is NOT performed on any column of the table
    /// defined in the <c>CREATE TABLE</c> statement.
    /// </remarks>
    public bool Unlogged
    {
      get { return unlogged; }
      set { unlogged = value; }
    }

    /// <summary>
    /// The name of identity trigger.
    /// </summary>
    public string IdentityTriggerName
    {
      get { return identityTriggerName; }
      set { identityTriggerName = value; }
    }

    /// <summary>
    /// The name of identity sequence.
    /// </summary>
    public string IdentitySequenceName
    {
      get { return identitySequenceName; }
      set { identitySequenceName = value; }
    }
  }

  /// <summary>
  /// <c>CreateTableConfiguration</c> represents migration configuration of CREATE TABLE operations for Oracle Entity Framework Provider.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class CreateTableConfiguration : OracleCreateTableConfiguration
  {
    /// <summary>
    /// Initializes a new instance of the <c>CreateTableConfiguration</c> class.
    /// </summary>
    public CreateTableConfiguration()
      : base()
    {
    }
  }

  /// <summary>
  /// This builds a CREATE TABLE configuration from the anonymous arguments of a migration
  /// operation.
  /// </summary>
  internal static class CreateTableConfigurationBuilder
  {
    internal static OracleCreateTableConfiguration ReadCreateTableConfiguration(this MigrationOperation operation)
    {
      OracleCreateTableConfiguration configuration = new OracleCreateTableConfiguration();
      // Without anonymous arguments, the configuration keeps the settings-based tablespace, has
      // Unlogged set to false, and leaves the trigger and sequence names null.
      if (!MigrationOperationExtensions.HasAnonymousArguments(operation))
        return configuration;

      configuration.Tablespace = MigrationOperationExtensions.GetStringArgument(operation, "Tablespace", configuration.Tablespace);
      configuration.Unlogged = MigrationOperationExtensions.GetBoolArgument(operation, "Unlogged", configuration.Unlogged);
      // A null identity trigger or sequence name means none was supplied through the arguments.
      configuration.IdentityTriggerName = MigrationOperationExtensions.GetStringArgument(operation, "IdentityTriggerName", configuration.IdentityTriggerName);
      configuration.IdentitySequenceName = MigrationOperationExtensions.GetStringArgument(operation, "IdentitySequenceName", configuration.IdentitySequenceName);

      return configuration;
    }
  }
}
