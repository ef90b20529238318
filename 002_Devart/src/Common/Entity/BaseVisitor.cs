/*
 * Supplies a SchemaVisitor whose overrides all have empty bodies, so a derived visitor overrides
 * only the node types it handles and the rest pass silently. None of these methods calls a base
 * method or walks into the argument's child nodes.
 */
namespace Devart.Common.Entity
{
    /// <summary>
    /// Abstract, so it serves only as a base. A derived visitor that must descend into a node's
    /// children has to do so in its own override. Pick the method to override by its parameter
    /// type: a LockHint arrives in VisitIdentifier, for example, and an IndexDescriptor in
    /// VisitDropIndex.
    /// </summary>
    internal abstract class BaseVisitor : SchemaVisitor
    {
        public override void VisitIdentifier(LockHint lockHint) { }

        public override void VisitColumnName(Wildcard wildcard) { }

        public override void VisitTable(DbTableAction table) { }

        public override void VisitDropTable(ColumnReference column) { }

        public override void VisitRenameTable(EmptyStatement statement) { }

        public override void VisitMoveTable(LabelNode label) { }

        public override void VisitTableColumn(DbEmptyAction column) { }

        public override void VisitViewColumn(DbActionNode column) { }

        public override void VisitDropColumn(CheckConstraintInfo constraint) { }

        public override void VisitRenameColumn(UniqueConstraintInfo constraint) { }

        public override void VisitPrimaryKey(DbVariableAction key) { }

        public override void VisitDropConstraint(ViewReference view) { }

        public override void VisitForeignKey(DbForeignKeyAction key) { }

        public override void VisitDropNamedConstraint(SelectList selectList) { }

        public override void VisitIndex(IndexDefinition index) { }

        public override void VisitDropIndex(IndexDescriptor index) { }

        public override void VisitProcedure(ProcedureDefinition procedure) { }

        public override void VisitFunction(FunctionDefinition function) { }

        public override void VisitPackage(PackageDefinition package) { }

        public override void VisitDropSequence(NegatedPredicate predicate) { }

        public override void VisitTrigger(TriggerDefinition trigger) { }

        public override void VisitDropTrigger(LimitClause limit) { }

        public override void VisitSynonym(SynonymDefinition synonym) { }

        public override void VisitComment(CommentDefinition comment) { }

        public override void VisitKey(KeyDefinition key) { }

        public override void VisitPartitionedIndex(PartitionedIndexDefinition index) { }

        public override void VisitUniqueKey(UniqueKeyDefinition key) { }
    }

}
