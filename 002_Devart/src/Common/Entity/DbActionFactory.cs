namespace Devart.Common.Entity
{
  using System.Data.Common;

  internal abstract class DbActionFactory
  {
    /// <summary>
    /// Shared message for the Obsolete attributes on the factory methods, so that callers create
    /// nodes through this factory.
    /// </summary>
    internal const string ConstructorWarning = @"Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.";

    protected DbActionFactory()
    {
    }

    /// <summary>
    /// Each method is virtual so that a provider factory can return its own subclass. The Oracle
    /// factory overrides the action node and the index descriptor.
    /// </summary>
    public virtual DbEmptyAction CreateEmptyAction()
    {
      return DbEmptyAction.CreateInstance();
    }

    public virtual DbActionNode CreateActionNode()
    {
      return DbActionNode.CreateInstance();
    }

    public virtual CheckConstraintInfo CreateFmAction()
    {
      return CheckConstraintInfo.Create();
    }

    public virtual UniqueConstraintInfo CreateFoAction()
    {
      return UniqueConstraintInfo.Create();
    }

    public virtual DbTableAction CreateTableAction()
    {
      return DbTableAction.CreateInstance();
    }

    public virtual ColumnReference CreateMAction()
    {
      return ColumnReference.Create();
    }

    public virtual EmptyStatement CreateDvAction()
    {
      return EmptyStatement.Create();
    }

    public virtual LabelNode CreateRAction()
    {
      return LabelNode.Create();
    }

    public virtual DbVariableAction CreateVariableAction()
    {
      return DbVariableAction.CreateInstance();
    }

    public virtual ViewReference CreateC9Action()
    {
      return ViewReference.Create();
    }

    public virtual DbForeignKeyAction CreateForeignKeyAction()
    {
      return DbForeignKeyAction.CreateInstance();
    }

    public virtual SelectList CreateD8Action()
    {
      return SelectList.Create();
    }

    public virtual IndexDefinition CreateWAction()
    {
      return IndexDefinition.Create();
    }

    public virtual IndexDescriptor CreateMutation()
    {
      return IndexDescriptor.Create();
    }

    public virtual AliasNode CreateGbAction()
    {
      return AliasNode.Create();
    }

    public virtual LockHint CreateBeAction()
    {
      return LockHint.Create();
    }

    public virtual Wildcard CreateE4Action()
    {
      return Wildcard.Create();
    }

    public virtual ProcedureDefinition CreateAmAction()
    {
      return ProcedureDefinition.Create();
    }

    public virtual FunctionDefinition CreateC8Action()
    {
      return FunctionDefinition.Create();
    }

    public virtual PackageDefinition CreateBnAction()
    {
      return PackageDefinition.Create();
    }

    public virtual NegatedPredicate CreateC0Action()
    {
      return NegatedPredicate.Create();
    }

    public virtual TriggerDefinition CreateC2Action()
    {
      return TriggerDefinition.Create();
    }

    public virtual LimitClause CreateD3Action()
    {
      return LimitClause.Create();
    }

    /// <summary>
    /// These two types are built with a constructor, while the others use static Create methods.
    /// </summary>
    public virtual SynonymDefinition CreateYAction()
    {
      return new SynonymDefinition();
    }

    public virtual CommentDefinition CreateAbAction()
    {
      return new CommentDefinition();
    }

    public virtual KeyDefinition CreateE3Action()
    {
      return KeyDefinition.Create();
    }

    public virtual PartitionedIndexDefinition CreateD5Action()
    {
      return PartitionedIndexDefinition.Create();
    }

    public virtual UniqueKeyDefinition CreateB8Action()
    {
      return UniqueKeyDefinition.Create();
    }
  }
}
