/*
 * Oracle Visual Basic migration generator that takes all its behavior from
 * EntityVisualBasicMigrationCodeGenerator.
 */
namespace Devart.Data.Oracle.Entity.Migrations
{
  using Devart.Common.Entity.Migrations;

  public class OracleVisualBasicMigrationCodeGenerator : EntityVisualBasicMigrationCodeGenerator
  {
    public OracleVisualBasicMigrationCodeGenerator()
    {
    }
  }
}
