/*
 * Turns an Entity Framework command tree into the provider's own command tree. Translate checks
 * the tree's runtime type and hands it to one method per kind: query, insert, update, delete or
 * function. Each method gets a translator from the subclass's CreateContext and sets the command
 * kind on it before translating anything. The result is built from that translator's output. The
 * manifest is fixed at construction, and subclasses can change query handling through
 * TranslateQueryTree or CreateCommand.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using Devart.Common.Entity;

namespace System.Data.Common.CommandTrees
{
  internal abstract class CommandTreeTranslator
  {
    private ProviderManifestBase2 _providerManifest;

    protected abstract SqlExpressionTranslator CreateContext();

    internal ProviderManifestBase2 ProviderManifest
    {
      get { return _providerManifest; }
      private set { _providerManifest = value; }
    }

    public CommandTreeTranslator(ProviderManifestBase2 providerManifest)
    {
      this.ProviderManifest = providerManifest;
    }

    /// <summary>
    /// Translates <paramref name="tree"/> to a command tree.
    /// </summary>
    public CommandTreeBase Translate(DbCommandTree tree)
    {
      return TranslateCommandTree(tree);
    }

    private CommandTreeBase TranslateCommandTree(DbCommandTree tree)
    {
      // A null tree throws before any type test. A tree that matches none of the five kinds throws
      // NotSupportedException naming its full type name.
      if (tree == null)
        throw new ArgumentNullException("tree");

      CommandTreeBase command;

      if (tree is DbQueryCommandTree)
        command = TranslateQueryTree((DbQueryCommandTree)tree);
      else if (tree is DbInsertCommandTree)
        command = TranslateInsert((DbInsertCommandTree)tree);
      else if (tree is DbUpdateCommandTree)
        command = TranslateUpdate((DbUpdateCommandTree)tree);
      else if (tree is DbDeleteCommandTree)
        command = TranslateDelete((DbDeleteCommandTree)tree);
      else if (tree is DbFunctionCommandTree)
        command = TranslateFunction((DbFunctionCommandTree)tree);
      else
        throw new NotSupportedException(String.Format("Unexpected command tree type {0}.", tree.GetType().FullName));

      return command;
    }

    /// <summary>
    /// Discards the translator that TranslateQuery returns. An override can call TranslateQuery
    /// itself to keep the translator.
    /// </summary>
    protected virtual CommandTreeBase TranslateQueryTree(DbQueryCommandTree tree)
    {
      SqlExpressionTranslator translator;
      QueryCommandTree command;
      TranslateQuery(tree, out command, out translator);
      return command;
    }

    protected void TranslateQuery(DbQueryCommandTree tree, out QueryCommandTree command, out SqlExpressionTranslator translator)
    {
      // Create a new translator so we can track the parameters
      translator = CreateContext();

      translator.SetCommandKind(Devart.Common.Entity.DbCommandTreeKind.Query);
      // Arguments are evaluated left to right, so Translate has already walked the query when
      // Parameters is read.
      command = CreateCommand(translator.Translate(tree.Query), translator.Parameters);
      translator.Finish();
      // The depth used as the result limit is read only after Finish has run.
      command.SetResultLimit(translator.GetDepth());
    }

    private CommandTreeBase TranslateInsert(DbInsertCommandTree tree)
    {
      SqlExpressionTranslator translator = CreateContext();

      translator.SetCommandKind(Devart.Common.Entity.DbCommandTreeKind.Insert);

      // When the tree has no returning expression, the command gets null instead of a translated
      // one.
      return new DmlCommandState
        (
          translator.CreateBinding(tree.Target),
          translator.CreateModificationClauses(tree.SetClauses),
          tree.Returning == null ? null : translator.TranslateExpression(tree.Returning)
        );
    }

    private CommandTreeBase TranslateUpdate(DbUpdateCommandTree tree)
    {
      SqlExpressionTranslator translator = CreateContext();

      translator.SetCommandKind(Devart.Common.Entity.DbCommandTreeKind.Update);

      // Following argument order, the target binding is created first, then the predicate is
      // translated in the marking pass, then the set clauses, then the optional returning
      // expression.
      return new UpdateCommandTree
        (
          translator.CreateBinding(tree.Target),
          translator.TranslateInMarkingPass(tree.Predicate),
          translator.CreateModificationClauses(tree.SetClauses),
          tree.Returning == null ? null : translator.TranslateExpression(tree.Returning)
        );
    }

    private CommandTreeBase TranslateDelete(DbDeleteCommandTree tree)
    {
      SqlExpressionTranslator translator = CreateContext();

      translator.SetCommandKind(Devart.Common.Entity.DbCommandTreeKind.Delete);

      // A delete needs only the target binding and the predicate, with no set clauses or returning
      // expression.
      return new DeleteCommandTree(translator.CreateBinding(tree.Target), translator.TranslateInMarkingPass(tree.Predicate));
    }

    private CommandTreeBase TranslateFunction(DbFunctionCommandTree tree)
    {
      SqlExpressionTranslator translator = CreateContext();

      translator.SetCommandKind(Devart.Common.Entity.DbCommandTreeKind.Function);

      // A function tree without a result type yields a null row set.
      return new FunctionCommandTree
        (
          translator.TranslateFunctionValue(tree.EdmFunction),
          tree.ResultType == null ? null : translator.CreateRowSetFromType(tree.ResultType)
        );
    }

    /// <summary>
    /// Subclasses override this to build their own QueryCommandTree from the translated query and
    /// its parameters.
    /// </summary>
    protected virtual QueryCommandTree CreateCommand(ExpressionNode query, List<ParameterReferenceExpression> parameters)
    {
      return new QueryCommandTree(query, parameters);
    }
  }
}
