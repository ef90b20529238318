namespace Devart.Data.Oracle.Entity.Migrations
{
  using System.ComponentModel;
  using System.Data.Entity.Migrations.Model;

  using Devart.Common.Entity.Migrations;

  /// <summary>
  /// <c>DropTableConfiguration</c> represents migration configuration of DROP TABLE operations for Oracle Entity Framework Provider.
  /// </summary>
  public class OracleDropTableConfiguration : OperationConfiguration
  {
    /// <summary>
    /// The flag is nullable so that "not specified" (null) can be told apart from an explicit true
    /// or false.
    /// </summary>
    private bool? identitySequenceDroppingEnabled;
    private string identitySequenceName;

    /// <summary>
    /// Initializes a new instance of the <c>DropTableConfiguration</c> class.
    /// </summary>
    public OracleDropTableConfiguration()
    {
    }

    /// <summary>
    /// The dropping identity sequence is enabled.
    /// </summary>
    public bool? IdentitySequenceDroppingEnabled
    {
      get { return identitySequenceDroppingEnabled; }
      set { identitySequenceDroppingEnabled = value; }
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
  /// <c>DropTableConfiguration</c> represents migration configuration of DROP TABLE operations for Oracle Entity Framework Provider.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DropTableConfiguration : OracleDropTableConfiguration
  {
    /// <summary>
    /// Initializes a new instance of the <c>DropTableConfiguration</c> class.
    /// </summary>
    public DropTableConfiguration()
      : base()
    {
    }
  }

  internal static class DropTableConfigurationBuilder
  {
    /// <summary>
    /// This builds a DROP TABLE configuration from the anonymous arguments of a migration
    /// operation.
    /// </summary>
    internal static OracleDropTableConfiguration ReadDropTableConfiguration(this MigrationOperation operation)
    {
      OracleDropTableConfiguration configuration = new OracleDropTableConfiguration();
      if (!MigrationOperationExtensions.HasAnonymousArguments(operation))
        return configuration;

      // The nullable reader keeps null when the argument is absent, so the choice about dropping
      // the sequence is left unset instead of being forced to false.
      configuration.IdentitySequenceDroppingEnabled = MigrationOperationExtensions.GetNullableBoolArgument(operation, "IdentitySequenceDroppingEnabled", configuration.IdentitySequenceDroppingEnabled);
      configuration.IdentitySequenceName = MigrationOperationExtensions.GetStringArgument(operation, "IdentitySequenceName", configuration.IdentitySequenceName);

      return configuration;
    }
  }
}
