/*
 * Registers Oracle implementations of the database model, scaffolding model and annotation
 * provider services as singletons, and returns the same collection so calls can be chained. The
 * scaffolding factory builds its model through the base relational factory, then records the
 * Oracle provider method name on the result.
 */
namespace Devart.Data.Oracle.Entity.Design
{
  using Microsoft.Extensions.DependencyInjection;
  using Microsoft.EntityFrameworkCore.Metadata;
  using Microsoft.EntityFrameworkCore.Scaffolding;
  using Microsoft.EntityFrameworkCore.Scaffolding.Internal;
  using Microsoft.Extensions.Logging;

  /// <summary>
  /// Configures the tools.
  /// </summary>
  public class OracleDesignTimeServices
  {
    /// <summary>
    /// Configures the <see cref="IServiceCollection"/>.
    /// </summary>
    /// <param name="serviceCollection">The builder.</param>
    public IServiceCollection ConfigureDesignTimeServices(IServiceCollection serviceCollection)
      => serviceCollection
          .AddSingleton<IDatabaseModelFactory, OracleDatabaseModelFactory>()
          .AddSingleton<IScaffoldingModelFactory, OracleScaffoldingModelFactory>()
          .AddSingleton<IRelationalAnnotationProvider, OracleAnnotationProvider>();
  }

  internal class OracleScaffoldingModelFactory : RelationalScaffoldingModelFactory
  {
    /// <summary>
    /// The type mapper is not injected: each factory instance builds its own from the provider the
    /// default catalog returns for "Oracle".
    /// </summary>
    public OracleScaffoldingModelFactory(
            ILoggerFactory loggerFactory,
            IDatabaseModelFactory databaseModelFactory,
            CandidateNamingService candidateNamingService)
        : base(loggerFactory, new OracleTypeMapper(ProviderCatalog.Default.GetProvider("Oracle")), databaseModelFactory, candidateNamingService)
    {
    }

    public override IModel Create(string connectionString, TableSelectionSet tableSelectionSet)
    {
      var result = base.Create(connectionString, tableSelectionSet);
      // The name is written only after the base factory has returned the finished model.
      result.Scaffolding().UseProviderMethodName = "UseOracle";
      return result;
    }
  }
}
