/*
 * Builds an OracleCreateTableConfiguration from a migration operation's anonymous arguments. The
 * new configuration's values act as fallbacks. Without anonymous arguments it is returned as is;
 * otherwise four settings are read by name.
 */
namespace Devart.Data.Oracle.Entity.Migrations
{
  using System.Data.Entity.Migrations.Model;

  using Devart.Common.Entity.Migrations;

  internal static class CreateTableConfigurationReader
  {
    internal static OracleCreateTableConfiguration ReadCreateTableConfiguration(this MigrationOperation operation)
    {
      var configuration = new OracleCreateTableConfiguration();
      if (!operation.HasAnonymousArguments())
        return configuration;

      // The fallback here is the tablespace the constructor took from the provider configuration.
      configuration.Tablespace = operation.GetString("Tablespace", configuration.Tablespace);
      configuration.Unlogged = operation.GetBool("Unlogged", configuration.Unlogged);
      configuration.IdentityTriggerName = operation.GetString("IdentityTriggerName", configuration.IdentityTriggerName);
      configuration.IdentitySequenceName = operation.GetString("IdentitySequenceName", configuration.IdentitySequenceName);

      return configuration;
    }
  }
}
