namespace Devart.Common.Entity
{
    /// <summary>
    /// Tells whether two expressions are the same condition: same kind and equivalent operands.
    /// Nodes it cannot compare count as different, so a rewrite relying on it is skipped.
    /// </summary>
    internal static class EquivalenceChecker
    {
        public static bool AreEquivalent(DbExpression2 left, DbExpression2 right)
        {
            if (ReferenceEquals(left, right))
                return true;
            if (left == null || right == null || left.ExpressionKind != right.ExpressionKind || left.GetType() != right.GetType())
                return false;
            if (left is PropertyReference)
            {
                PropertyReference l = (PropertyReference)left, r = (PropertyReference)right;
                return l.PropertyName == r.PropertyName && AreEquivalent(l.Instance, r.Instance);
            }
            if (left is VariableReference)
                return ((VariableReference)left).Name == ((VariableReference)right).Name;
            if (left is ConstantExpression)
                return Equals(((ConstantExpression)left).Value, ((ConstantExpression)right).Value);
            if (left is BinaryExpression2)
                return AreEquivalent(((BinaryExpression2)left).GetLeft(), ((BinaryExpression2)right).GetLeft())
                    && AreEquivalent(((BinaryExpression2)left).GetRight(), ((BinaryExpression2)right).GetRight());
            if (left is UnaryExpressionBase)
                return AreEquivalent(((UnaryExpressionBase)left).GetOperand(), ((UnaryExpressionBase)right).GetOperand());
            return false;
        }
    }
}
