using System.Collections.Generic;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Translated INSERT tree: the target table binding, the column/value pairs and the optional
  /// row to read back (RETURNING).
  /// </summary>
  internal class DmlCommandState : ExpressionContext
  {
    private readonly List<ExpressionBase> setClauses;
    private readonly ExpressionNode returning;

    public DmlCommandState(VariableReference target, List<ExpressionBase> setClauses, ExpressionNode returning)
      : base(target)
    {
      this.setClauses = setClauses;
      this.returning = returning;
    }

    public List<ExpressionBase> SetClauses()
    {
      return setClauses;
    }

    public ExpressionNode Returning()
    {
      return returning;
    }

    public override DbCommandTreeKind Kind
    {
      get { return DbCommandTreeKind.Insert; }
    }

    public override bool HasBinding
    {
      get { return returning != null; }
    }
  }

  /// <summary>
  /// Translated UPDATE tree: target, the row predicate, the assignments and the optional row to read
  /// back.
  /// </summary>
  internal class UpdateCommandTree : ExpressionContext
  {
    private readonly List<ExpressionBase> setClauses;
    private readonly ExpressionNode returning;

    public UpdateCommandTree(VariableReference target, ExpressionNode predicate, List<ExpressionBase> setClauses, ExpressionNode returning)
      : base(target)
    {
      Predicate = predicate;
      this.setClauses = setClauses;
      this.returning = returning;
    }

    public ExpressionNode Predicate { get; set; }

    public List<ExpressionBase> SetClauses()
    {
      return setClauses;
    }

    public ExpressionNode Returning()
    {
      return returning;
    }

    public override bool HasBinding
    {
      get { return returning != null; }
    }

    public override DbCommandTreeKind Kind
    {
      get { return DbCommandTreeKind.Update; }
    }
  }

  /// <summary>
  /// Translated DELETE tree: target and the row predicate (which a batch may widen into an IN list).
  /// </summary>
  internal class DeleteCommandTree : ExpressionContext
  {
    public DeleteCommandTree(VariableReference target, ExpressionNode predicate)
      : base(target)
    {
      Predicate = predicate;
    }

    public ExpressionNode Predicate { get; set; }

    public override DbCommandTreeKind Kind
    {
      get { return DbCommandTreeKind.Delete; }
    }
  }
}
