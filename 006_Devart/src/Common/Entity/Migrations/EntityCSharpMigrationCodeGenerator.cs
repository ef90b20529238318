/*
 * C# migration generator base that hands Entity Framework's CSharpMigrationCodeGenerator
 * operations already rewritten by a DboSchemaRewriter, and lets that rewriter adjust each column
 * before the base class writes it.
 */
namespace Devart.Common.Entity.Migrations
{
  using System.Collections.Generic;

  using System.Data.Entity.Migrations.Design;
  using System.Data.Entity.Migrations.Model;
  using System.Data.Entity.Migrations.Utilities;

  public abstract class EntityCSharpMigrationCodeGenerator : CSharpMigrationCodeGenerator
  {
    private DboSchemaRewriter migrationsCodeGenerator;

    public EntityCSharpMigrationCodeGenerator()
    {
      this.migrationsCodeGenerator = new DboSchemaRewriter();
    }

    protected override string Generate(IEnumerable<MigrationOperation> operations, string @namespace, string className)
    {
      // The rewritten sequence replaces the original, so base.Generate sees the stripped table
      // names.
      operations = this.migrationsCodeGenerator.RewriteOperations(operations);

      return base.Generate(operations, @namespace, className);
    }

    protected override void Generate(ColumnModel column, IndentedTextWriter writer, bool emitName = false)
    {
      this.migrationsCodeGenerator.SetDefaultPrecision(column);

      base.Generate(column, writer, emitName);
    }
  }
}
