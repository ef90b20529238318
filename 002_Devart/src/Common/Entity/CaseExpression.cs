/*
 * Models a CASE expression as a list of WHEN conditions, a list of THEN results and one ELSE
 * expression, and passes itself to visitors and rewriters as a CaseExpression.
 */
namespace Devart.Common.Entity
{
    using System.Collections.Generic;

    internal class CaseExpression : DbExpression2
    {
        private List<DbExpression2> whens;
        private List<DbExpression2> thens;
        private DbExpression2 elseExpression;

        /// <summary>
        /// Keeps the caller's lists by reference, so items the caller later adds or removes show up
        /// through GetWhens and GetThens.
        /// </summary>
        public CaseExpression(List<DbExpression2> whens, List<DbExpression2> thens, DbExpression2 elseExpression)
          : base(ExpressionKind2.Case)
        {
            this.SetWhens(whens);
            this.SetThens(thens);
            this.SetElse(elseExpression);
        }

        public List<DbExpression2> GetWhens()
        {
            return this.whens;
        }

        /// <summary>
        /// Private: after construction only the ELSE branch can be swapped, while the two list
        /// objects stay the ones passed in.
        /// </summary>
        private void SetWhens(List<DbExpression2> value)
        {
            this.whens = value;
        }

        public List<DbExpression2> GetThens()
        {
            return this.thens;
        }

        private void SetThens(List<DbExpression2> value)
        {
            this.thens = value;
        }

        public DbExpression2 GetElse()
        {
            return this.elseExpression;
        }

        public void SetElse(DbExpression2 value)
        {
            this.elseExpression = value;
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
