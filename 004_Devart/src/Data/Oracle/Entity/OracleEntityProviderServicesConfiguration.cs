using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Migrations.Sql;
using System.Data.Entity.Infrastructure;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
	/// <summary>
	/// Contains runtime configuration settings for the provider services.
	/// </summary>
	public class OracleEntityProviderServicesConfiguration : DbEntityProviderServicesConfiguration
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="OracleEntityProviderServicesConfiguration"/> class.
		/// </summary>
		public OracleEntityProviderServicesConfiguration()
		{
			// Sets this provider's connection factory as the default, so connections made by
			// convention use it.
			SetDefaultConnectionFactory((IDbConnectionFactory)OracleConnectionFactory.SharedFactory);
		}

		/// <summary>
		/// Provides the InvariantName that should be used to select the current configuration.
		/// </summary>
		public override string InvariantName
		{
			// Must match the provider invariant name used in configuration for this configuration
			// to be chosen.
			get { return "Devart.Data.Oracle"; }
		}

		/// <summary>
		/// Returns an instance of a System.Data.Entity.Core.Common.DbProviderServices to be used in the current application domain.
		/// </summary>
		/// <returns>An instance of DbProviderServices.</returns>
		public override DbProviderServices CreateProviderServices()
		{
			return new OracleEntityProviderServices();
		}

		/// <summary>
		/// Returns an instance of a MigrationSqlGenerator to be used in the current application domain.
		/// </summary>
		/// <returns>An instance of MigrationSqlGenerator.</returns>
		public override MigrationSqlGenerator CreateMigrationSqlGenerator()
		{
			return new Devart.Data.Oracle.Entity.Migrations.OracleEntityMigrationSqlGenerator();
		}

		/// <summary>
		/// Creates an provider factory to be used for ADO.NET data source and provider configuration.
		/// </summary>
		/// <returns>An instance of the provider factory.</returns>
		public override DbProviderFactory CreateProviderFactory()
		{
			return OracleProviderFactory.Instance;
		}
	}
}
