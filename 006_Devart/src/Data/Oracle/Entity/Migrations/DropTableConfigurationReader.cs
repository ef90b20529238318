/*
 * Reads the identity sequence settings of a drop-table operation from its anonymous arguments into
 * a new OracleDropTableConfiguration. Its fresh values, both null, serve as fallbacks.
 */
namespace Devart.Data.Oracle.Entity.Migrations
{
  using System.Data.Entity.Migrations.Model;

  using Devart.Common.Entity.Migrations;

  internal static class DropTableConfigurationReader
  {
    internal static OracleDropTableConfiguration ReadDropTableConfiguration(this MigrationOperation operation)
    {
      var configuration = new OracleDropTableConfiguration();
      if (!operation.HasAnonymousArguments())
        return configuration;

      // Uses the nullable reader so that a null fallback can pass through, distinct from false.
      configuration.IdentitySequenceDroppingEnabled = operation.GetNullableBool("IdentitySequenceDroppingEnabled", configuration.IdentitySequenceDroppingEnabled);
      configuration.IdentitySequenceName = operation.GetString("IdentitySequenceName", configuration.IdentitySequenceName);

      return configuration;
    }
  }
}
