/*
 * Gathers static helpers that build expression nodes for IsNull, Not, equality, And, Or and typed
 * constants, each by handing its operands straight to the matching constructor or to
 * ConstantExpression.Create. AlwaysTrue and AlwaysFalse compose these helpers into fixed
 * comparisons of Int32 constants, giving predicates whose truth value is known in advance.
 */
using System;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;

namespace Devart.Common.Entity
{
  internal static class ExpressionFactory
  {
    public static IsNullExpression IsNull(ExpressionNode operand)
    {
      return new IsNullExpression(operand);
    }

    public static NotExpression Not(ExpressionNode operand)
    {
      return new NotExpression(operand);
    }

    /// <summary>
    /// Equal and NotEqual both return an EqualityExpression; they differ only in the
    /// DbExpressionKind passed, Equals here and NotEquals below.
    /// </summary>
    public static EqualityExpression Equal(ExpressionNode left, ExpressionNode right)
    {
      return new EqualityExpression(DbExpressionKind.Equals, left, right);
    }

    public static EqualityExpression NotEqual(ExpressionNode left, ExpressionNode right)
    {
      return new EqualityExpression(DbExpressionKind.NotEquals, left, right);
    }

    public static AndExpression And(ExpressionNode left, ExpressionNode right)
    {
      return new AndExpression(left, right);
    }

    public static OrExpression Or(ExpressionNode left, ExpressionNode right)
    {
      return new OrExpression(left, right);
    }

    public static ConstantExpression Constant(object value, PrimitiveTypeKind typeKind, int size, Type clrType)
    {
      return ConstantExpression.Create(value, typeKind, size, clrType);
    }

    public static ExpressionNode AlwaysTrue()
    {
      // Compares constant 1 with constant 1, so the predicate is true; fresh nodes are built on
      // every call.
      return ExpressionFactory.Equal(ExpressionFactory.Constant(1, PrimitiveTypeKind.Int32, 0, typeof (int)), ExpressionFactory.Constant(1, PrimitiveTypeKind.Int32, 0, typeof (int)));
    }

    public static ExpressionNode AlwaysFalse()
    {
      // Compares constant 0 with constant 1, so the predicate is false.
      return ExpressionFactory.Equal(ExpressionFactory.Constant(0, PrimitiveTypeKind.Int32, 0, typeof (int)), ExpressionFactory.Constant(1, PrimitiveTypeKind.Int32, 0, typeof (int)));
    }
  }
}
