/*
 * Oracle C# migration generator that takes all its behavior from
 * EntityCSharpMigrationCodeGenerator.
 */
namespace Devart.Data.Oracle.Entity.Migrations
{
  using Devart.Common.Entity.Migrations;

  public class OracleCSharpMigrationCodeGenerator : EntityCSharpMigrationCodeGenerator
  {
    public OracleCSharpMigrationCodeGenerator()
    {
    }
  }
}
