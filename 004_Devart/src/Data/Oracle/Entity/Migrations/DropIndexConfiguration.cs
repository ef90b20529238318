namespace Devart.Data.Oracle.Entity.Migrations
{
  using System.Data.Entity.Migrations.Model;

  using Devart.Common.Entity.Migrations;

  /// <summary>
  /// <c>DropIndexConfiguration</c> represents migration configuration of DROP INDEX operations for Oracle Entity Framework Provider.
  /// </summary>
  public class OracleDropIndexConfiguration : OperationConfiguration
  {
    private bool force;
    private string ctxIndexSet;

    /// <summary>
    /// Initializes a new instance of the <c>DropIndexConfiguration</c> class.
    /// </summary>
    public OracleDropIndexConfiguration()
    {
    }

    /// <summary>
    /// Drop an index even when a token table exists.
    /// </summary>
    public bool Force
    {
      get { return force; }
      set { force = value; }
    }

    /// <summary>
    /// The CTX secondary index class.
    /// </summary>
    public string CtxIndexSet
    {
      get { return ctxIndexSet; }
      set { ctxIndexSet = value; }
    }
  }

  internal static class DropIndexConfigurationBuilder
  {
    /// <summary>
    /// This builds a DROP INDEX configuration from the anonymous arguments of a migration
    /// operation. Force defaults to false and CtxIndexSet to null.
    /// </summary>
    internal static OracleDropIndexConfiguration ReadDropIndexConfiguration(this MigrationOperation operation)
    {
      OracleDropIndexConfiguration configuration = new OracleDropIndexConfiguration();
      // An operation without anonymous arguments gets a configuration with every setting at its
      // default.
      if (!MigrationOperationExtensions.HasAnonymousArguments(operation))
        return configuration;

      configuration.Force = MigrationOperationExtensions.GetBoolArgument(operation, "Force", configuration.Force);
      configuration.CtxIndexSet = MigrationOperationExtensions.GetStringArgument(operation, "CtxIndexSet", configuration.CtxIndexSet);

      return configuration;
    }
  }
}
