/*
 * Turns migration operations into MigrationStatements in three stages. A provider-specific
 * preparer converts the operations into actions, a provider-specific batch factory turns those
 * into SQL batches, and each batch becomes one statement. Script mode, detected from the host
 * tool, decides whether the separator is appended to the SQL text or set as the batch terminator.
 * The last run time is carried between calls and decides when a script header is emitted.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Linq;

using Devart.Common.Entity;

namespace Devart.Common.Entity.Migrations
{
	internal abstract class MigrationStatementGeneratorBase
	{
		private DateTime lastRunTime;
		private object connectionContext;
		private object commandContext;
		private object providerContext;

		protected abstract OperationPreparer CreateOperationPreparer(ProviderManifestBase manifest);

		protected abstract ScriptBatchFactory CreateScriptBuilder(ProviderManifestBase manifest);

		internal MigrationStatementGeneratorBase(DateTime databaseNow)
		{
			SetLastRunTime(databaseNow);
		}

		public IEnumerable<MigrationStatement> GenerateStatements(IEnumerable<MigrationOperation> migrationOperations, ProviderManifestBase manifest)
		{
			if (migrationOperations == null)
				throw new ArgumentNullException("migrationOperations");

			OperationPreparer preparer = CreateOperationPreparer(manifest);

			bool scriptMode = false;
			// In Visual Studio, script generation is detected from the call stack. From the EF6
			// command-line tools it requires "database update" as the first two arguments, at
			// least four arguments, and a "--script" flag among them.
			if (HostToolDetector.Current == HostToolKind.VisualStudio)
			{
				scriptMode = Environment.StackTrace.Contains("ScriptUpdateRunner");
			}
			else if (HostToolDetector.Current == HostToolKind.EntityFramework6 || HostToolDetector.Current == HostToolKind.DotNetEntityFramework6)
			{
				string[] args = Environment.GetCommandLineArgs();
				if (args.Length >= 4 &&
					string.Equals(args[1], "database", StringComparison.OrdinalIgnoreCase) &&
					string.Equals(args[2], "update", StringComparison.OrdinalIgnoreCase))
				{
					scriptMode = args.Contains("--script", StringComparer.OrdinalIgnoreCase);
				}
			}

			preparer.SetScriptMode(scriptMode);
			var actions = preparer.Prepare(migrationOperations);

			ScriptBatchFactory factory = CreateScriptBuilder(manifest);
			factory.SetScriptMode(scriptMode);
			ScriptBuilderBase builder = factory.CreateBuilder(actions);

			// The stored time must be read before it is overwritten. A stored 10:00:00 and a
			// preparer time of 10:00:09 give 9 s, which reaches the 8 s threshold, so a header is
			// added; 10:00:05 gives none.
			TimeSpan elapsed = preparer.GetLastRunTime() - GetLastRunTime();
			SetLastRunTime(preparer.GetLastRunTime());
			bool addHeader = elapsed >= new TimeSpan(0, 0, 8);

			List<MigrationStatement> statements = new List<MigrationStatement>(builder.Statements.Count);
			foreach (ScriptBatch batch in builder.Statements)
			{
				MigrationStatement statement = new MigrationStatement();
				statement.Sql = batch.Text;
				if (scriptMode)
				{
					// The header goes on the first statement only, and only in script mode.
					if (addHeader)
					{
						statement.Sql = builder.GetHeader() + statement.Sql;
						addHeader = false;
					}
					statement.Sql += builder.StatementSeparator;
				}
				else
				{
					statement.BatchTerminator = builder.StatementSeparator;
				}
				statement.SuppressTransaction = false;
				statements.Add(statement);
			}

			return statements;
		}

		internal DateTime GetLastRunTime()
		{
			return lastRunTime;
		}

		private void SetLastRunTime(DateTime value)
		{
			lastRunTime = value;
		}

		protected object GetConnectionContext()
		{
			return connectionContext;
		}

		protected object GetCommandContext()
		{
			return commandContext;
		}

		protected object GetProviderContext()
		{
			return providerContext;
		}
	}
}
