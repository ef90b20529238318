namespace Devart.Data.Oracle.Entity.Migrations
{
  using System.Data.Entity.Migrations.Model;

  using Devart.Common.Entity.Migrations;

  /// <summary>
  /// Builds the add column configuration from the operation's anonymous arguments.
  /// </summary>
  internal static class AddColumnConfigurationFactory
  {
    /// <summary>
    /// Creates new configuration
    /// </summary>
    /// <param name="operation">Migration operation with configutarion arguments</param>
    /// <returns>Instance of OracleAddColumnConfiguration class</returns>
    /// <remarks>Instance will have default value for all properties if configuration arguments not found</remarks>
    internal static OracleAddColumnConfiguration CreateAddColumnConfiguration(MigrationOperation operation)
    {
      OracleAddColumnConfiguration configuration = new OracleAddColumnConfiguration();
      // With no arguments, or a null argument dictionary, every property keeps its default, which
      // is null for these strings.
      if (!operation.HasAnonymousArguments())
        return configuration;

      // Each option is read only if present; a value that is not a string throws
      // InvalidCastException.
      configuration.NotNullConstraintName = operation.GetString("NotNullConstraintName", configuration.NotNullConstraintName);
      configuration.CheckConstraintName = operation.GetString("CheckConstraintName", configuration.CheckConstraintName);
      configuration.CheckConstraintColumnRestriction = operation.GetString("CheckConstraintColumnRestriction", configuration.CheckConstraintColumnRestriction);
      configuration.CheckConstraintExpression = operation.GetString("CheckConstraintExpression", configuration.CheckConstraintExpression);
      configuration.VirtualColumnExpression = operation.GetString("VirtualColumnExpression", configuration.VirtualColumnExpression);

      return configuration;
    }
  }
}
