/*
 * Declares the visitor contract for schema actions: one abstract Visit method per action type, 28
 * in all, each called from that action's Execute so that a concrete visitor gets the exact type. A
 * concrete visitor has to implement every method. Adding an action type therefore means adding a
 * method here and an override in each subclass, SchemaValidator among them.
 */
namespace Devart.Common.Entity
{
  internal abstract class SchemaVisitor
  {
    public abstract void VisitTable(DbTableAction action);
    public abstract void VisitTableColumn(DbEmptyAction action);
    public abstract void VisitViewColumn(DbActionNode action);
    public abstract void VisitPrimaryKey(DbVariableAction action);
    public abstract void VisitForeignKey(DbForeignKeyAction action);
    public abstract void VisitIndex(IndexDefinition action);
    public abstract void VisitProcedure(ProcedureDefinition action);
    public abstract void VisitFunction(FunctionDefinition action);
    public abstract void VisitPackage(PackageDefinition action);
    public abstract void VisitTrigger(TriggerDefinition action);
    public abstract void VisitSynonym(SynonymDefinition action);
    public abstract void VisitComment(CommentDefinition action);
    public abstract void VisitKey(KeyDefinition action);
    public abstract void VisitPartitionedIndex(PartitionedIndexDefinition action);
    public abstract void VisitUniqueKey(UniqueKeyDefinition action);
    /// <summary>
    /// The parameter types from here down are used as they stand. SchemaValidator handles each of
    /// these actions either with nothing or with a single name check.
    /// </summary>
    public abstract void VisitIdentifier(LockHint action);
    public abstract void VisitColumnName(Wildcard action);
    public abstract void VisitDropTable(ColumnReference action);
    public abstract void VisitRenameTable(EmptyStatement action);
    public abstract void VisitMoveTable(LabelNode action);
    public abstract void VisitRenameColumn(UniqueConstraintInfo action);
    public abstract void VisitDropColumn(CheckConstraintInfo action);
    public abstract void VisitDropConstraint(ViewReference action);
    public abstract void VisitDropIndex(IndexDescriptor action);
    public abstract void VisitResetTable(AliasNode action);
    public abstract void VisitDropNamedConstraint(SelectList action);
    public abstract void VisitDropSequence(NegatedPredicate action);
    public abstract void VisitDropTrigger(LimitClause action);

    protected SchemaVisitor()
    {
    }
  }
}
