/*
 * Sets up the base migration wizard for the Oracle provider. It registers three source providers
 * with display names, preselects all three flags, and has CreateMigrator pass the chosen flags to
 * OracleMigrationRules.
 */
using System.Collections;
using System.Windows.Forms;

using EnvDTE;

using Devart.Common.Wizards;

namespace Devart.Data.Oracle.Wizards
{
	internal class OracleMigrationWizard : ProviderWizardBase
	{
		Hashtable providers;

		public OracleMigrationWizard(object dte)
		{
			providerName = "dotConnect for Oracle";
			_applicationObject = (_DTE)dte;
			// The keys are MigrationProvider flags, and the values are the names returned by
			// GetProviderDisplayNames.
			providers = new Hashtable(3);
			providers.Add(MigrationProvider.FromMONC, "Microsoft Oracle Client");
			providers.Add(MigrationProvider.FromONDP, "Oracle ODP.NET");
			providers.Add(MigrationProvider.FromMONDP, "Oracle Managed ODP.NET");
			// All three sources start selected; the combined flags make every Oracle regex pass
			// run.
			dir = MigrationProvider.FromMONC | MigrationProvider.FromONDP | MigrationProvider.FromMONDP;
		}

		public override Hashtable GetProviderDisplayNames()
		{
			return providers;
		}

		public override string GetWizardTitle()
		{
			return "dotConnect for Oracle Migration Wizard";
		}

		public override string GetWelcomeText()
		{
			return "Welcome to dotConnect for Oracle Migration Wizard";
		}

		public override string GetWelcomeDescription()
		{
			return "This wizard will help you to migrate your project to dotConnect for Oracle from Microsoft Oracle client, ODP.NET, and Managed ODP.NET providers.";
		}

		protected override string GetTargetNamespace()
		{
			return "Devart.Data.Oracle";
		}

		protected override CodeMigratorBase CreateMigrator(MigrationProvider direction)
		{
			return new OracleMigrationRules(direction);
		}
	}
}
