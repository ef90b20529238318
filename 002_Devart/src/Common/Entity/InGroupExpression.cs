namespace Devart.Common.Entity
{
    /// <summary>
    /// A constant group while ConditionNormalizer is still collecting it (kind InGroup); groups of
    /// this kind merge with each other.
    /// </summary>
    internal class InGroupExpression : ConstantGroup
    {
        public InGroupExpression()
            : base(ExpressionKind2.InGroup)
        {
        }
    }
}
