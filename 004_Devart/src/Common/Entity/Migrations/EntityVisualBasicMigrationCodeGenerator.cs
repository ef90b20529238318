/*
 * Base Visual Basic migration code generator that passes every migration through a
 * DboSchemaRewriter before the standard generator writes it. The whole operation list is rewritten
 * first. Each column then gets SetDefaultPrecision just before its code is emitted. One rewriter
 * is created per generator and reused for all calls.
 */
#region Using Directives

using System.Collections.Generic;
using System.Data.Entity.Migrations.Design;
using System.Data.Entity.Migrations.Model;

#endregion

#pragma warning disable 612

namespace Devart.Common.Entity.Migrations
{
  public abstract class EntityVisualBasicMigrationCodeGenerator : VisualBasicMigrationCodeGenerator
  {
    private DboSchemaRewriter migrationHelper;

    /// <summary>
    /// Initializes a new instance of the <see cref="EntityVisualBasicMigrationCodeGenerator"/> class.
    /// </summary>
    public EntityVisualBasicMigrationCodeGenerator()
    {
      migrationHelper = new DboSchemaRewriter();
    }

    protected override string Generate(IEnumerable<MigrationOperation> operations, string @namespace, string className)
    {
      // The rewritten sequence replaces the input, so the base generator works only on the
      // rewritten operations.
      operations = migrationHelper.RewriteOperations(operations);
      return base.Generate(operations, @namespace, className);
    }

    protected override void Generate(ColumnModel column, System.Data.Entity.Migrations.Utilities.IndentedTextWriter writer, bool emitName = false)
    {
      migrationHelper.SetDefaultPrecision(column);
      base.Generate(column, writer, emitName);
    }
  }
}
