/*
 * Lists migration operation kinds, one for each schema change to tables, columns, keys, indexes
 * and procedures, plus raw SQL and history steps; the 23 members take the values 0 to 22 in order.
 */
namespace Devart.Common.Entity.Migrations
{
  internal enum OperationKind
  {
    UpdateDatabaseOperation,
    CreateTableOperation,
    DropTableOperation,
    MoveTableOperation,
    RenameTableOperation,
    AlterTableOperation,
    AddColumnOperation,
    AlterColumnOperation,
    DropColumnOperation,
    RenameColumnOperation,
    AddPrimaryKeyOperation,
    DropPrimaryKeyOperation,
    AddForeignKeyOperation,
    DropForeignKeyOperation,
    CreateIndexOperation,
    DropIndexOperation,
    RenameIndexOperation,
    CreateProcedureOperation,
    DropProcedureOperation,
    MoveProcedureOperation,
    RenameProcedureOperation,
    SqlOperation,
    HistoryOperation
  }
}
