/*
 * Turns Entity Framework command trees into CommandDefinition objects. Translate checks the tree's
 * runtime type and routes query, insert, update, delete and function trees to matching methods.
 * Each of these obtains a fresh CommandTreeTranslator from the subclass through CreateContext and
 * sets its TargetDialect to a ReturnMode before translating anything. It then builds the statement
 * from the translated target, predicate, set clauses or returning expression. Subclasses can
 * change query output by overriding TranslateQuery or CreateQueryExpression.
 */
namespace System.Data.Common.CommandTrees
{
	using System;
	using System.Collections.Generic;
	using System.Data.Common;
	using System.Globalization;
	using Devart.Common.Entity;

	internal abstract class CommandTreeTranslator2
	{
		private ProviderInfo providerManifest;

		public CommandTreeTranslator2(ProviderInfo providerManifest)
		{
			this.SetManifest(providerManifest);
		}

		internal ProviderInfo GetManifest()
		{
			return this.providerManifest;
		}

		private void SetManifest(ProviderInfo value)
		{
			this.providerManifest = value;
		}

		public CommandDefinition Translate(DbCommandTree tree)
		{
			return this.TranslateInternal(tree);
		}

		private CommandDefinition TranslateInternal(DbCommandTree tree)
		{
			if (tree == null)
			{
				throw new ArgumentNullException("tree");
			}
			
			CommandDefinition sqlCommandTree;
			// The checks run in order and the first match wins; a tree of any other type throws
			// NotSupportedException naming its full type name.
			if (tree is DbQueryCommandTree)
			{
				sqlCommandTree = this.TranslateQuery((DbQueryCommandTree) tree);
			}
			else if (tree is DbInsertCommandTree)
			{
				// The casts are needed: without them the call would bind to the public
				// Translate(DbCommandTree) and recurse instead of reaching the private overloads.
				sqlCommandTree = this.Translate((DbInsertCommandTree) tree);
			}
			else if (tree is DbUpdateCommandTree)
			{
				sqlCommandTree = this.Translate((DbUpdateCommandTree) tree);
			}
			else if (tree is DbDeleteCommandTree)
			{
				sqlCommandTree = this.Translate((DbDeleteCommandTree) tree);
			}
			else
			{
				if (!(tree is DbFunctionCommandTree))
				{
					throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, "Unexpected command tree type {0}.", new object[] { tree.GetType().FullName }));
				}
				sqlCommandTree = this.Translate((DbFunctionCommandTree) tree);
			}
			return sqlCommandTree;
		}

		protected abstract CommandTreeTranslator CreateContext();
		protected virtual CommandDefinition TranslateQuery(DbQueryCommandTree tree)
		{
			CommandTreeTranslator translatorInternal;
			DbStatement result;
			this.TranslateQueryWithContext(tree, out result, out translatorInternal);
			return result;
		}

		/// <summary>
		/// Hands the translator back to the caller so that TranslateQuery overrides can inspect its
		/// state afterwards. FinishTranslation runs only after the expression and parameters have
		/// become a statement, and VisitDepth is read after that call.
		/// </summary>
		protected void TranslateQueryWithContext(DbQueryCommandTree tree, out DbStatement statement, out CommandTreeTranslator translator)
		{
			translator = this.CreateContext();
			translator.TargetDialect = ReturnMode.Query;
			statement = this.CreateQueryExpression(translator.TranslateExpression(tree.Query), translator.Parameters);
			translator.FinishTranslation();
			statement.Limit = translator.VisitDepth;
		}

		private CommandDefinition Translate(DbInsertCommandTree tree)
		{
			CommandTreeTranslator translator = this.CreateContext();
			translator.TargetDialect = ReturnMode.RowIdentity;
			// A null Returning expression is passed on as null rather than visited; the update
			// translation does the same.
			return new SelectStatement(translator.TranslateBinding(tree.Target), translator.TranslateModificationClauses(tree.SetClauses), (tree.Returning == null) ? null : translator.VisitExpression(tree.Returning));
		}

		private CommandDefinition Translate(DbUpdateCommandTree tree)
		{
			CommandTreeTranslator translator = this.CreateContext();
			translator.TargetDialect = ReturnMode.RowCount;
			return new UpdateStatement(translator.TranslateBinding(tree.Target), translator.TranslateInPredicate(tree.Predicate), translator.TranslateModificationClauses(tree.SetClauses), (tree.Returning == null) ? null : translator.VisitExpression(tree.Returning));
		}

		private CommandDefinition Translate(DbDeleteCommandTree tree)
		{
			CommandTreeTranslator translator = this.CreateContext();
			translator.TargetDialect = ReturnMode.Delete;
			// A delete carries only the target and the predicate, with no set clauses or returning
			// expression.
			return new DeleteStatement(translator.TranslateBinding(tree.Target), translator.TranslateInPredicate(tree.Predicate));
		}

		private CommandDefinition Translate(DbFunctionCommandTree tree)
		{
			CommandTreeTranslator translator = this.CreateContext();
			translator.TargetDialect = ReturnMode.Function;
			// A null ResultType is passed on as null instead of being translated.
			return new StoredProcedureCall(translator.CreateStoreFunction(tree.EdmFunction), (tree.ResultType == null) ? null : translator.TranslateTypeUsage(tree.ResultType));
		}

		/// <summary>
		/// Override this to wrap the translated expression and its parameter list in a DbStatement
		/// subclass.
		/// </summary>
		protected virtual DbStatement CreateQueryExpression(DbExpression2 e, List<DbParameter2> metadataOptions)
		{
			return new DbStatement(e, metadataOptions);
		}
	}
}
