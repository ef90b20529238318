/*
 * Supplies the Oracle pieces of migration statement generation and the settings read for Oracle
 * columns. The generator's factory methods cast the manifest to CommandContext. They hand the
 * preparer the base's contexts and last run time, which the base later compares with the
 * preparer's own time. Column settings come from Oracle column annotations and, for add-column
 * operations, are overridden by anonymous arguments of the same name.
 */
using System;
using System.Data.Entity.Migrations.Model;

using Devart.Common.Entity.Migrations;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Migrations
{
	internal class OracleMigrationStatementGenerator : MigrationStatementGeneratorBase
	{
		internal OracleMigrationStatementGenerator(DateTime databaseNow)
			: base(databaseNow)
		{
		}

		protected override ScriptBatchFactory CreateScriptBuilder(ProviderManifestBase manifest)
		{
			// The cast throws InvalidCastException when the manifest is not a CommandContext.
			return new OracleMigrationScriptBatchFactory((CommandContext)manifest);
		}

		protected override OperationPreparer CreateOperationPreparer(ProviderManifestBase manifest)
		{
			return new OracleOperationPreparer((CommandContext)manifest, GetConnectionContext(), GetCommandContext(), GetProviderContext(), GetLastRunTime());
		}
	}

	public class OracleAddColumnConfiguration : OperationConfiguration
	{
		public OracleAddColumnConfiguration()
		{
		}

		/// <summary>
		/// Null on a new instance until annotations or anonymous arguments set it.
		/// </summary>
		public string NotNullConstraintName { get; set; }

		public string CheckConstraintName { get; set; }

		public string CheckConstraintColumnRestriction { get; set; }

		public string CheckConstraintExpression { get; set; }

		public string VirtualColumnExpression { get; set; }
	}

	///<exclude/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class AddColumnConfiguration : OracleAddColumnConfiguration
	{
		///<exclude/>
		public AddColumnConfiguration()
			: base()
		{
		}
	}

	internal static class AddColumnConfigurationFactory
	{
		/// <summary>
		/// The settings of a column of a new table, from its Oracle column annotations.
		/// </summary>
		internal static OracleAddColumnConfiguration CreateColumnConfiguration(ColumnModel column)
		{
			OracleAddColumnConfiguration configuration = new OracleAddColumnConfiguration();
			OracleColumnAnnotations.ApplyAnnotations(configuration, column);
			return configuration;
		}

		internal static OracleAddColumnConfiguration CreateAddColumnConfiguration(MigrationOperation op)
		{
			OracleAddColumnConfiguration configuration = new OracleAddColumnConfiguration();
			// Annotations are applied only when op is an AddColumnOperation; other operations
			// start from an empty configuration.
			AddColumnOperation addColumn = op as AddColumnOperation;
			if (addColumn != null)
				OracleColumnAnnotations.ApplyAnnotations(configuration, addColumn.Column);
			// Without anonymous arguments, the annotation values are returned as they are. With
			// them, each property is replaced only when its key is present, because the current
			// value serves as the default.
			if (!op.HasAnonymousArguments())
				return configuration;

			configuration.NotNullConstraintName = op.GetStringArgument("NotNullConstraintName", configuration.NotNullConstraintName);
			configuration.CheckConstraintName = op.GetStringArgument("CheckConstraintName", configuration.CheckConstraintName);
			configuration.CheckConstraintColumnRestriction = op.GetStringArgument("CheckConstraintColumnRestriction", configuration.CheckConstraintColumnRestriction);
			configuration.CheckConstraintExpression = op.GetStringArgument("CheckConstraintExpression", configuration.CheckConstraintExpression);
			configuration.VirtualColumnExpression = op.GetStringArgument("VirtualColumnExpression", configuration.VirtualColumnExpression);
			return configuration;
		}
	}
}
