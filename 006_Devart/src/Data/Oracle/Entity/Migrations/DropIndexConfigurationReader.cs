/*
 * Reads Force and CtxIndexSet from a drop-index operation's anonymous arguments into a new
 * OracleDropIndexConfiguration. Without anonymous arguments, the result keeps false and null.
 */
namespace Devart.Data.Oracle.Entity.Migrations
{
  using System.Data.Entity.Migrations.Model;

  using Devart.Common.Entity.Migrations;

  internal static class DropIndexConfigurationReader
  {
    internal static OracleDropIndexConfiguration ReadDropIndexConfiguration(this MigrationOperation operation)
    {
      var configuration = new OracleDropIndexConfiguration();
      if (!operation.HasAnonymousArguments())
        return configuration;

      configuration.Force = operation.GetBool("Force", configuration.Force);
      configuration.CtxIndexSet = operation.GetString("CtxIndexSet", configuration.CtxIndexSet);

      return configuration;
    }
  }
}
