namespace Devart.Common.Entity
{
    /// <summary>
    /// Access to a member of a nested instance: Member evaluated over the rows of Instance.
    /// </summary>
    internal class NestedAccess : DbExpression2
    {
        public NestedAccess(DbExpression2 instance, DbExpression2 member)
            : base(ExpressionKind2.NestedAccess)
        {
            Instance = instance;
            Member = member;
        }

        public DbExpression2 Instance { get; set; }

        public DbExpression2 Member { get; set; }

        public DbExpression2 GetTarget()
        {
            return Instance;
        }

        public DbExpression2 GetMember()
        {
            return Member;
        }

        public override void Visit(VoidExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override TResultType Accept<TResultType>(ResultExpressionVisitor<TResultType> visitor)
        {
            return visitor.Visit(this);
        }

        public override DbExpression2 Rewrite(ExpressionRewriter rewriter)
        {
            return rewriter.Rewrite(this);
        }
    }
}
