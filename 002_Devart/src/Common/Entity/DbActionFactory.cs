/*
 * Abstract factory for schema action and statement-definition nodes. Every Create method is
 * virtual and by default returns the object from the type's own static Create or CreateInstance
 * method, or from a plain constructor for SynonymDefinition and CommentDefinition. A provider
 * subclass overrides only the methods whose node type it extends, as OracleActionFactory does for
 * CreateActionNode and CreateMutation. Callers that build nodes through a factory instance then
 * receive the provider type without naming it.
 */
namespace Devart.Common.Entity
{
  using System.Data.Common;

  internal abstract class DbActionFactory
  {
    /// <summary>
    /// Message for the Obsolete attribute on the static CreateInstance methods of the action
    /// classes, so that calling them directly draws a compiler warning that points to this factory.
    /// </summary>
    internal const string ConstructorWarning = @"Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.";

    /// <summary>
    /// Protected because only provider subclasses are instantiated; the abstract class has no
    /// instance of its own to hand out.
    /// </summary>
    protected DbActionFactory()
    {
    }

    public virtual DbEmptyAction CreateEmptyAction()
    {
      return DbEmptyAction.CreateInstance();
    }

    public virtual DbActionNode CreateActionNode()
    {
      return DbActionNode.CreateInstance();
    }

    public virtual CheckConstraintInfo CreateCheckConstraintInfo()
    {
      return CheckConstraintInfo.Create();
    }

    public virtual UniqueConstraintInfo CreateUniqueConstraintInfo()
    {
      return UniqueConstraintInfo.Create();
    }

    public virtual DbTableAction CreateTableAction()
    {
      return DbTableAction.CreateInstance();
    }

    public virtual ColumnReference CreateColumnReference()
    {
      return ColumnReference.Create();
    }

    public virtual EmptyStatement CreateEmptyStatement()
    {
      return EmptyStatement.Create();
    }

    public virtual LabelNode CreateLabelNode()
    {
      return LabelNode.Create();
    }

    public virtual DbVariableAction CreateVariableAction()
    {
      return DbVariableAction.CreateInstance();
    }

    public virtual ViewReference CreateViewReference()
    {
      return ViewReference.Create();
    }

    public virtual DbForeignKeyAction CreateForeignKeyAction()
    {
      return DbForeignKeyAction.CreateInstance();
    }

    public virtual SelectList CreateSelectList()
    {
      return SelectList.Create();
    }

    public virtual IndexDefinition CreateIndexDefinition()
    {
      return IndexDefinition.Create();
    }

    /// <summary>
    /// Returns an IndexDescriptor. The Oracle factory overrides this method to substitute
    /// OracleIndexDescriptor, so changing the return type here also affects that override.
    /// </summary>
    public virtual IndexDescriptor CreateMutation()
    {
      return IndexDescriptor.Create();
    }

    public virtual AliasNode CreateAliasNode()
    {
      return AliasNode.Create();
    }

    public virtual LockHint CreateLockHint()
    {
      return LockHint.Create();
    }

    public virtual Wildcard CreateWildcard()
    {
      return Wildcard.Create();
    }

    public virtual ProcedureDefinition CreateProcedureDefinition()
    {
      return ProcedureDefinition.Create();
    }

    public virtual FunctionDefinition CreateFunctionDefinition()
    {
      return FunctionDefinition.Create();
    }

    public virtual PackageDefinition CreatePackageDefinition()
    {
      return PackageDefinition.Create();
    }

    public virtual NegatedPredicate CreateNegatedPredicate()
    {
      return NegatedPredicate.Create();
    }

    public virtual TriggerDefinition CreateTriggerDefinition()
    {
      return TriggerDefinition.Create();
    }

    public virtual LimitClause CreateLimitClause()
    {
      return LimitClause.Create();
    }

    /// <summary>
    /// This method and CreateCommentDefinition call the constructor directly instead of a static
    /// Create method, so that constructor must stay reachable from this class.
    /// </summary>
    public virtual SynonymDefinition CreateSynonymDefinition()
    {
      return new SynonymDefinition();
    }

    public virtual CommentDefinition CreateCommentDefinition()
    {
      return new CommentDefinition();
    }

    public virtual KeyDefinition CreateKeyDefinition()
    {
      return KeyDefinition.Create();
    }

    public virtual PartitionedIndexDefinition CreatePartitionedIndexDefinition()
    {
      return PartitionedIndexDefinition.Create();
    }

    public virtual UniqueKeyDefinition CreateUniqueKeyDefinition()
    {
      return UniqueKeyDefinition.Create();
    }
  }
}
