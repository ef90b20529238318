namespace System.Data.Common.CommandTrees
{
    using Devart.Common.Entity;
    using System.Collections.Generic;

    internal class QueryCommandTreeBuilder : CommandTreeBuilder
    {
        public QueryCommandTreeBuilder(ProviderInfo providerInfo) : base(providerInfo)
        {
        }

        protected override CommandTreeTranslator CreatePlan()
        {
            return new QueryPlan(base.GetProviderInfo());
        }

        /// <summary>
        /// Relies on Translate returning the translator made by CreatePlan and the statement made
        /// by CreateProjection; both casts below assume that.
        /// </summary>
        protected override CommandDefinition BuildResult(DbQueryCommandTree commandTree)
        {
            CommandTreeTranslator translator;
            DbStatement statement;
            base.Translate(commandTree, out statement, out translator);
            QueryPlan plan = (QueryPlan) translator;
            ((EntityDescriptor) statement).SetSchemaName(plan.GetSchemaName());
            return statement;
        }

        protected override DbStatement CreateProjection(DbExpression2 expression, List<DbParameter2> parameters)
        {
            return new EntityDescriptor(expression, parameters);
        }
    }

}
