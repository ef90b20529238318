using System.Collections.Generic;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Arithmetic over its operands (Plus, Minus, Multiply, Divide, Modulo: two; UnaryMinus: one),
  /// the kind telling which, with the primitive type and size of its result.
  /// </summary>
  internal class ArithmeticExpression : TypedValueExpression
  {
    private readonly List<ExpressionNode> arguments;

    public ArithmeticExpression(DbExpressionKind kind, IEnumerable<ExpressionNode> arguments, PrimitiveTypeKind typeKind, int size)
      : base(kind, typeKind, size)
    {
      this.arguments = new List<ExpressionNode>(arguments);
    }

    /// <summary>
    /// The live operand list: a rewriter replaces operands in place.
    /// </summary>
    public List<ExpressionNode> Arguments
    {
      get { return arguments; }
    }

    public List<ExpressionNode> Operands
    {
      get { return arguments; }
    }

    public List<ExpressionNode> GetArguments()
    {
      return arguments;
    }

    public override void Accept(VoidExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }

    public override T Accept<T>(ExpressionVisitor<T> visitor)
    {
      return visitor.Visit(this);
    }

    public override ExpressionNode Accept(DbExpressionVisitor2 visitor)
    {
      return visitor.Visit(this);
    }
  }
}
