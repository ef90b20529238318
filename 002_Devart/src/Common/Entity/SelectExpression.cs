/*
 * Describes a SELECT as an expression node with an optional join, the projected bindings, the
 * source lists and a filter. The join and the filter can be replaced through setters. The
 * projections and sources are set only at construction and kept by reference.
 */
namespace Devart.Common.Entity
{
    using System.Collections.Generic;

    internal class SelectExpression : DbExpression2
    {
        private JoinDefinition join;
        private List<VariableBinding> projections;
        /// <summary>
        /// Typed as NamedExpressionList, so sources can hold ProjectionList instances or other
        /// subclasses.
        /// </summary>
        private List<NamedExpressionList> sources;
        private DbExpression2 filter;

        /// <summary>
        /// The filter isn't a constructor argument, so it is null until SetFilter is called, and
        /// code reading GetFilter has to allow for that.
        /// </summary>
        public SelectExpression(JoinDefinition join, List<VariableBinding> projections, List<NamedExpressionList> sources)
          : base(ExpressionKind2.Select)
        {
            this.SetJoin(join);
            this.SetProjections(projections);
            this.SetSources(sources);
        }

        public JoinDefinition GetJoin()
        {
            return this.join;
        }

        public void SetJoin(JoinDefinition value)
        {
            this.join = value;
        }

        public List<VariableBinding> GetProjections()
        {
            return this.projections;
        }

        private void SetProjections(List<VariableBinding> value)
        {
            this.projections = value;
        }

        public List<NamedExpressionList> GetSources()
        {
            return this.sources;
        }

        private void SetSources(List<NamedExpressionList> value)
        {
            this.sources = value;
        }

        public DbExpression2 GetFilter()
        {
            return this.filter;
        }

        public void SetFilter(DbExpression2 value)
        {
            this.filter = value;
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
