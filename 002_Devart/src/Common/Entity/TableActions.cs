/*
 * Defines the concrete schema action nodes. Each one passes its ActionKind to the base constructor
 * and keeps an optional payload object in a plain field. Each implements Execute by calling one
 * SchemaVisitor method on itself, so a visitor is dispatched by node type without type tests.
 * Constructors are protected and the public static CreateInstance methods are marked Obsolete, so
 * new nodes are expected to come from DbActionFactory, whose subclasses may return derived types.
 */
namespace Devart.Common.Entity
{
  using System;
  using System.Data.Common;

  internal class DbActionNode : ColumnContainer
  {
    private ColumnInfo statement;

    /// <summary>
    /// Protected rather than private so that OracleQueryOptionStore can derive from this node.
    /// </summary>
    protected DbActionNode() : base(ActionKind.Query)
    {
    }

    [Obsolete(DbActionFactory.ConstructorWarning)]
    public static DbActionNode CreateInstance()
    {
      return new DbActionNode();
    }

    /// <summary>
    /// Dispatches to VisitViewColumn, not to a method named after this class, so a visitor must
    /// implement that method to handle these nodes.
    /// </summary>
    public override void Execute(SchemaVisitor visitor)
    {
      visitor.VisitViewColumn(this);
    }

    public ColumnInfo GetStatement()
    {
      return statement;
    }

    public void SetStatement(ColumnInfo value)
    {
      statement = value;
    }
  }

  internal class DbEmptyAction : ColumnContainer
  {
    protected DbEmptyAction() : base(ActionKind.Empty)
    {
    }

    [Obsolete(DbActionFactory.ConstructorWarning)]
    public static DbEmptyAction CreateInstance()
    {
      return new DbEmptyAction();
    }

    /// <summary>
    /// Dispatches to VisitTableColumn; the empty action carries no payload.
    /// </summary>
    public override void Execute(SchemaVisitor visitor)
    {
      visitor.VisitTableColumn(this);
    }
  }

  internal class DbTableAction : SchemaAction
  {
    private TableEntity table;

    protected DbTableAction() : base(ActionKind.Table)
    {
    }

    [Obsolete(DbActionFactory.ConstructorWarning)]
    public static DbTableAction CreateInstance()
    {
      return new DbTableAction();
    }

    public TableEntity Table
    {
      get
      {
        return table;
      }
      set
      {
        table = value;
      }
    }

    public override void Execute(SchemaVisitor visitor)
    {
      visitor.VisitTable(this);
    }
  }

  internal class DbVariableAction : SchemaAction
  {
    private IndexEntity variable;

    protected DbVariableAction() : base(ActionKind.Variable)
    {
    }

    [Obsolete(DbActionFactory.ConstructorWarning)]
    public static DbVariableAction CreateInstance()
    {
      return new DbVariableAction();
    }

    public IndexEntity GetVariable()
    {
      return variable;
    }

    public void SetVariable(IndexEntity value)
    {
      variable = value;
    }

    /// <summary>
    /// Dispatches to VisitPrimaryKey with a node that holds an IndexEntity.
    /// </summary>
    public override void Execute(SchemaVisitor visitor)
    {
      visitor.VisitPrimaryKey(this);
    }
  }

  internal class DbForeignKeyAction : SchemaAction
  {
    private ConstraintEntity foreignKey;

    protected DbForeignKeyAction() : base(ActionKind.ForeignKey)
    {
    }

    [Obsolete(DbActionFactory.ConstructorWarning)]
    public static DbForeignKeyAction CreateInstance()
    {
      return new DbForeignKeyAction();
    }

    public ConstraintEntity ForeignKey
    {
      get
      {
        return foreignKey;
      }
      set
      {
        foreignKey = value;
      }
    }

    public override void Execute(SchemaVisitor visitor)
    {
      visitor.VisitForeignKey(this);
    }
  }
}
