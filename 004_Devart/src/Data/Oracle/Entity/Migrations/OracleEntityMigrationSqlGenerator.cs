/*
 * Entity Framework migration SQL generator for Oracle. Each Generate call parses the manifest
 * token, builds a fresh statement generator seeded with the last known timestamp, hands the
 * operations to it and keeps its last run time for the next call.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using Devart.Common.Entity;

#pragma warning disable 1591
namespace Devart.Data.Oracle.Entity.Migrations
{
  public class OracleEntityMigrationSqlGenerator : MigrationSqlGenerator
  {
    /// <summary>
    /// Starts at DateTime.MinValue and is carried across Generate calls on the same instance.
    /// </summary>
    private DateTime lastKnownTimestamp;

    public OracleEntityMigrationSqlGenerator()
    {
      lastKnownTimestamp = DateTime.MinValue;
    }

    public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
    {
      // Doesn't use connection here
      object connection = null;

      CommandContext manifest = GetManifest(providerManifestToken);

      OracleMigrationStatementGenerator sqlGenerator = GetSqlGenerator(connection);

      IEnumerable<MigrationStatement> migrationStatements = sqlGenerator.GenerateStatements(migrationOperations, manifest);

      lastKnownTimestamp = sqlGenerator.GetLastRunTime();

      return migrationStatements;
    }

    private CommandContext GetManifest(string providerManifestToken)
    {
      return ProviderManifestTokens.Parse(providerManifestToken);
    }

    /// <summary>
    /// The connection argument is not used; only the timestamp seeds the generator.
    /// </summary>
    private OracleMigrationStatementGenerator GetSqlGenerator(object connection)
    {
      return new OracleMigrationStatementGenerator(lastKnownTimestamp);
    }
  }
}
#pragma warning restore 1591
