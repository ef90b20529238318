/*
 * Translates Entity Framework query command trees for Oracle, using OracleCommandTreeRewriter as
 * the expression translator and QueryPlan as the resulting command tree. After translation, the
 * hint text gathered by the rewriter is copied onto the plan. The casts in TranslateQueryTree
 * expect the types that CreateContext and CreateCommand produce.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Common.CommandTrees;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity;

namespace System.Data.Common.CommandTrees
{
  internal class QueryCommandTreeConverter : CommandTreeTranslator
  {
    public QueryCommandTreeConverter(ProviderManifestBase2 providerManifest)
      : base(providerManifest)
    {
    }

    protected override SqlExpressionTranslator CreateContext()
    {
      return new OracleCommandTreeRewriter(this.ProviderManifest);
    }

    protected override CommandTreeBase TranslateQueryTree(DbQueryCommandTree tree)
    {
      SqlExpressionTranslator translator;
      QueryCommandTree commandTree;
      this.TranslateQuery(tree, out commandTree, out translator);
      ((QueryPlan) commandTree).SetHintText(((OracleCommandTreeRewriter) translator).GetHintText());
      return commandTree;
    }

    protected override QueryCommandTree CreateCommand(ExpressionNode expression, List<ParameterReferenceExpression> parameters)
    {
      return new QueryPlan(expression, parameters);
    }
  }
}
