/*
 * Entity Framework configuration base for one ADO.NET provider: its constructor registers the
 * factory and provider services under InvariantName, plus the migration SQL generator when
 * IsMigrationSupported. These calls reach the overrides before derived constructor bodies run, so
 * overrides must not use state those bodies set.
 */
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Migrations.Sql;

#pragma warning disable 1591

namespace Devart.Common.Entity
{
  public abstract class DbEntityProviderServicesConfiguration : DbConfiguration
  {
    public abstract string InvariantName {get;}

    public abstract System.Data.Entity.Core.Common.DbProviderServices CreateProviderServices();
    public abstract MigrationSqlGenerator CreateMigrationSqlGenerator();
    public abstract DbProviderFactory CreateProviderFactory();

    protected DbEntityProviderServicesConfiguration()
    {
      SetProviderFactory(InvariantName, CreateProviderFactory());
      SetProviderServices(InvariantName, CreateProviderServices());

      if (IsMigrationSupported)
      {
        // Passed as a factory delegate, so no generator is built here.
        SetMigrationSqlGenerator(InvariantName, CreateMigrationSqlGenerator);
      }
    }

    public virtual bool IsMigrationSupported
    {
      get { return true; }
    }
  }
}
#pragma warning restore 1591
