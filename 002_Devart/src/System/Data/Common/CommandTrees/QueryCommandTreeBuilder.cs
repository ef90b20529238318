/*
 * Translates a query command tree into a statement, using a QueryPlan built from the provider
 * manifest as the context. After translation, the plan's schema name is copied onto the resulting
 * EntityDescriptor.
 */
namespace System.Data.Common.CommandTrees
{
    using Devart.Common.Entity;
    using System.Collections.Generic;

    internal class QueryCommandTreeBuilder : CommandTreeTranslator2
    {
        public QueryCommandTreeBuilder(ProviderInfo providerInfo) : base(providerInfo)
        {
        }

        protected override CommandTreeTranslator CreateContext()
        {
            return new QueryPlan(base.GetManifest());
        }

        protected override CommandDefinition TranslateQuery(DbQueryCommandTree commandTree)
        {
            CommandTreeTranslator translator;
            DbStatement statement;
            // Returns both the statement and the context that was used. The casts that follow
            // depend on CreateContext returning a QueryPlan and CreateQueryExpression returning an
            // EntityDescriptor.
            base.TranslateQueryWithContext(commandTree, out statement, out translator);
            QueryPlan plan = (QueryPlan) translator;
            ((EntityDescriptor) statement).SetSchemaName(plan.GetSchemaName());
            return statement;
        }

        protected override DbStatement CreateQueryExpression(DbExpression2 expression, List<DbParameter2> parameters)
        {
            return new EntityDescriptor(expression, parameters);
        }
    }

}
