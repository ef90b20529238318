namespace Devart.Data.Oracle.Entity.Migrations
{
  using System.ComponentModel;
  using System.Data.Entity.Migrations.Model;

  using Devart.Common.Entity.Migrations;

  /// <summary>
  /// <c>AlterColumnConfiguration</c> represents migration configuration of column operations for Oracle Entity Framework Provider.
  /// </summary>
  public class OracleAlterColumnConfiguration : OracleAddColumnConfiguration
  {
    private bool lobModificationAllowed;
    private bool dataTypeAlteringEnabled;
    private bool defaultValueAlteringEnabled;
    private bool nullableAlteringEnabled;
    private bool errorCatchingForNullableAltering;

    /// <summary>
    /// Initializes a new instance of the <c>AlterColumnConfiguration</c> class.
    /// </summary>
    public OracleAlterColumnConfiguration()
    {
      // The defaults are: LOB changes are refused, while data type, default value and nullability
      // changes are all generated. Failures from adding NOT NULL are caught by default.
      this.LobModificationAllowed = false;
      this.DataTypeAlteringEnabled = true;
      this.DefaultValueAlteringEnabled = true;
      this.NullableAlteringEnabled = true;
      this.ErrorCatchingForNullableAltering = true;
    }

    /// <summary>
    /// LOB modifications are allowed.
    /// </summary>
    public bool LobModificationAllowed
    {
      get { return lobModificationAllowed; }
      set { lobModificationAllowed = value; }
    }

    /// <summary>
    /// Altering the Data Type of a column is enabled.
    /// </summary>
    public bool DataTypeAlteringEnabled
    {
      get { return dataTypeAlteringEnabled; }
      set { dataTypeAlteringEnabled = value; }
    }

    /// <summary>
    /// Altering the default value of a column is enabled.
    /// </summary>
    public bool DefaultValueAlteringEnabled
    {
      get { return defaultValueAlteringEnabled; }
      set { defaultValueAlteringEnabled = value; }
    }

    /// <summary>
    /// Altering the nullability of a column is enabled.
    /// </summary>
    public bool NullableAlteringEnabled
    {
      get { return nullableAlteringEnabled; }
      set { nullableAlteringEnabled = value; }
    }

    /// <summary>
    /// Exceptions while adding NOT NULL constraints to a table with data should be catched.
    /// </summary>
    public bool ErrorCatchingForNullableAltering
    {
      get { return errorCatchingForNullableAltering; }
      set { errorCatchingForNullableAltering = value; }
    }
  }

  /// <summary>
  /// <c>AlterColumnConfiguration</c> represents migration configuration of column operations for Oracle Entity Framework Provider.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class AlterColumnConfiguration : OracleAlterColumnConfiguration
  {
    /// <summary>
    /// Initializes a new instance of the <c>AlterColumnConfiguration</c> class.
    /// </summary>
    public AlterColumnConfiguration()
      : base()
    {
    }
  }

  /// <summary>
  /// This builds an alter-column configuration from the anonymous arguments attached to a migration
  /// operation.
  /// </summary>
  internal static class AlterColumnConfigurationBuilder
  {
    internal static OracleAlterColumnConfiguration ReadAlterColumnConfiguration(this MigrationOperation operation)
    {
      OracleAlterColumnConfiguration configuration = new OracleAlterColumnConfiguration();
      // An operation without anonymous arguments gets the constructor defaults unchanged.
      if (!MigrationOperationExtensions.HasAnonymousArguments(operation))
        return configuration;

      // Each setting passes its current value in as the fallback, so a flag that is absent from
      // the arguments keeps its constructor default.
      configuration.LobModificationAllowed = MigrationOperationExtensions.GetBoolArgument(operation, "LobModificationAllowed", configuration.LobModificationAllowed);
      configuration.DataTypeAlteringEnabled = MigrationOperationExtensions.GetBoolArgument(operation, "DataTypeAlteringEnabled", configuration.DataTypeAlteringEnabled);
      configuration.DefaultValueAlteringEnabled = MigrationOperationExtensions.GetBoolArgument(operation, "DefaultValueAlteringEnabled", configuration.DefaultValueAlteringEnabled);
      configuration.NullableAlteringEnabled = MigrationOperationExtensions.GetBoolArgument(operation, "NullableAlteringEnabled", configuration.NullableAlteringEnabled);
      configuration.ErrorCatchingForNullableAltering = MigrationOperationExtensions.GetBoolArgument(operation, "ErrorCatchingForNullableAltering", configuration.ErrorCatchingForNullableAltering);

      return configuration;
    }
  }
}
