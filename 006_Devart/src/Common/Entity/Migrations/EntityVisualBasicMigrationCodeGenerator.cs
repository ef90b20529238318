/*
 * Visual Basic counterpart of the C# generator base. Before the base class renders a migration,
 * its operations pass through a DboSchemaRewriter.
 */
namespace Devart.Common.Entity.Migrations
{
  using System.Collections.Generic;

  using System.Data.Entity.Migrations.Design;
  using System.Data.Entity.Migrations.Model;
  using System.Data.Entity.Migrations.Utilities;

  /// <summary>
  /// Derives from VisualBasicMigrationCodeGenerator, so the code it produces is whatever that base
  /// emits.
  /// </summary>
  public abstract class EntityVisualBasicMigrationCodeGenerator : VisualBasicMigrationCodeGenerator
  {
    private DboSchemaRewriter migrationsCodeGenerator;

    public EntityVisualBasicMigrationCodeGenerator()
    {
      this.migrationsCodeGenerator = new DboSchemaRewriter();
    }

    protected override string Generate(IEnumerable<MigrationOperation> operations, string @namespace, string className)
    {
      operations = this.migrationsCodeGenerator.RewriteOperations(operations);

      return base.Generate(operations, @namespace, className);
    }

    protected override void Generate(ColumnModel column, IndentedTextWriter writer, bool emitName = false)
    {
      // ApplyDateTimePrecision changes the column in place before base.Generate reads it, so it
      // must run before the base call for the default precision to be written.
      this.migrationsCodeGenerator.ApplyDateTimePrecision(column);

      base.Generate(column, writer, emitName);
    }
  }
}
