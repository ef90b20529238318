/*
 * Static constructors for common expression nodes, each wrapping the given operands in a new node
 * of a fixed kind. CreateTrue and CreateFalse build constant predicates from comparisons of
 * integer constants.
 */
namespace Devart.Common.Entity
{
    using System;

    internal static class ExpressionFactory
    {
        public static NotExpression3 CreateSelector(DbExpression2 expression)
        {
            return new NotExpression3(expression);
        }

        public static NotExpression2 CreateNull(DbExpression2 expression)
        {
            return new NotExpression2(expression);
        }

        public static ComparisonExpression2 CreateEqualityComparison(DbExpression2 left, DbExpression2 right)
        {
            return new ComparisonExpression2(global::Devart.Common.Entity.ExpressionKind2.Equal, left, right);
        }

        public static ComparisonExpression2 CreateOrderComparison(DbExpression2 left, DbExpression2 right)
        {
            // Uses the LessThan kind, so the result means left < right.
            return new ComparisonExpression2(global::Devart.Common.Entity.ExpressionKind2.LessThan, left, right);
        }

        public static EqualityExpression CreateBinary(DbExpression2 left, DbExpression2 right)
        {
            return new EqualityExpression(left, right);
        }

        public static LogicalExpression CreateAnd(DbExpression2 left, DbExpression2 right)
        {
            return new LogicalExpression(left, right);
        }

        public static ConstantExpression CreateConstant(object value, PrimitiveKind kind, int flags, Type type)
        {
            return ConstantExpression.Create(value, kind, flags, type);
        }

        public static DbExpression2 CreateTrue()
        {
            // Builds 1 = 1 from two separate Int32 constants compared with the Equal kind, so it
            // holds for every row.
            return CreateEqualityComparison(CreateConstant(1, PrimitiveKind.Int32, 0, typeof(int)), CreateConstant(1, PrimitiveKind.Int32, 0, typeof(int)));
        }

        public static DbExpression2 CreateFalse()
        {
            // Builds 0 = 1 with the same shape as CreateTrue, so it never holds.
            return CreateEqualityComparison(CreateConstant(0, PrimitiveKind.Int32, 0, typeof(int)), CreateConstant(1, PrimitiveKind.Int32, 0, typeof(int)));
        }
    }

}
