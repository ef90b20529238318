/*
 * Builds an OracleAlterColumnConfiguration from the named anonymous arguments on a migration
 * operation. It starts from the class defaults and overrides each of five boolean options only
 * where an argument with exactly that name exists.
 */
namespace Devart.Data.Oracle.Entity.Migrations
{
  using System.Data.Entity.Migrations.Model;

  using Common.Entity.Migrations;

  internal static class AlterColumnConfigurationFactory
  {
    /// <summary>
    /// Creates new configuration
    /// </summary>
    /// <param name="operation">Migration operation with configutarion arguments</param>
    /// <returns>Instance of OracleAlterColumnConfiguration class</returns>
    /// <remarks>Instance will have default value for all properties if configuration arguments not found</remarks>
    internal static OracleAlterColumnConfiguration CreateAlterColumnConfiguration(MigrationOperation operation)
    {
      OracleAlterColumnConfiguration configuration = new OracleAlterColumnConfiguration();
      // With no arguments at all, the defaults come back unchanged: LOB modification off and the
      // other four flags on.
      if (!operation.HasAnonymousArguments())
        return configuration;

      // Each value is unboxed to bool, so an argument under one of these names must hold a
      // boolean. The inherited add-column string properties are not read here.
      configuration.LobModificationAllowed = operation.GetBool("LobModificationAllowed", configuration.LobModificationAllowed);
      configuration.DataTypeAlteringEnabled = operation.GetBool("DataTypeAlteringEnabled", configuration.DataTypeAlteringEnabled);
      configuration.DefaultValueAlteringEnabled = operation.GetBool("DefaultValueAlteringEnabled", configuration.DefaultValueAlteringEnabled);
      configuration.NullableAlteringEnabled = operation.GetBool("NullableAlteringEnabled", configuration.NullableAlteringEnabled);
      configuration.ErrorCatchingForNullableAltering = operation.GetBool("ErrorCatchingForNullableAltering", configuration.ErrorCatchingForNullableAltering);

      return configuration;
    }
  }
}
