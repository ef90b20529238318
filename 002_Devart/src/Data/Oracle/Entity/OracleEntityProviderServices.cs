/*
 * Entity Framework provider services for Oracle. QueryCommandTreeBuilder translates a command
 * tree, and CommandTreeExecutor runs it with the manifest's server version to build the command
 * that is wrapped in a definition. Manifest tokens are the names of server versions resolved by
 * OracleProviderServices. Database create, drop, existence and script operations go to
 * OracleDdlGenerator2, with either a live connection or a token alone. Two static switches tune
 * command caching and null string reads for the whole process.
 */
using System;
using System.Data.Common;
using System.Data.Common.CommandTrees;
using System.Data.Metadata.Edm;
using Devart.Common;
using Devart.Common.Entity;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Entity.Configuration;

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// Provides an Entity Framework database provider for Oracle.
  /// </summary>
  public sealed class OracleEntityProviderServices : DbEntityProviderServices
  {
    /// <summary>
    /// Gets the singleton <see cref="OracleEntityProviderServices"/> instance.
    /// </summary>
    public static readonly OracleEntityProviderServices Instance = new OracleEntityProviderServices();

    /// <summary>
    /// Static field initializers, Instance included, run before this body, and the body runs once
    /// before the type is first used.
    /// </summary>
    static OracleEntityProviderServices()
    {
      // initialize Entity Framework config instance
      OracleEntityProviderConfig dummy = OracleEntityProviderConfig.Instance;
    }

    /// <summary>
    /// Read by CommandTreeExecutor each time it creates an OracleCommand, so a change affects only
    /// commands built afterwards; the default is false.
    /// </summary>
    private static bool cachedCommands = false;
    /// <summary>
    /// Specifies whether commands created by <see cref="OracleEntityProviderServices"/> should use cached <see cref="OracleCommand"/> instances.
    /// </summary>
    public static bool CachedCommands
    {
      get { return OracleEntityProviderServices.cachedCommands; }
      set { OracleEntityProviderServices.cachedCommands = value; }
    }

    /// <summary>
    /// Read by NullAwareDataReader on every null check; when true, NULLs in string-mapped columns
    /// read as empty strings. The default is false.
    /// </summary>
    private static bool handleNullStringsAsEmptyStrings = false;
    public static bool HandleNullStringsAsEmptyStrings
    {
      get { return OracleEntityProviderServices.handleNullStringsAsEmptyStrings; }
      set { OracleEntityProviderServices.handleNullStringsAsEmptyStrings = value; }
    }

    protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest baseProviderManifest, DbCommandTree commandTree)
    {
      if (baseProviderManifest == null)
        throw new ArgumentNullException("baseProviderManifest");

      // Only an OracleProviderManifest carries the CurrentOracleOptions used below; any other
      // manifest type is rejected with ArgumentException.
      OracleProviderManifest manifest = baseProviderManifest as OracleProviderManifest;
      if (manifest == null)
        throw new ArgumentException(string.Format("DbProviderManifest argument: Waiting for OracleEntityProviderManifest, but {0} found.", baseProviderManifest.GetType().FullName));

      DbCommand command = CreateCommand(manifest, commandTree);

      // The base CreateCommandDefinition wraps the built command as the prototype of the returned
      // definition.
      return CreateCommandDefinition(command);
    }

    private DbCommand CreateCommand(OracleProviderManifest manifest, DbCommandTree commandTree)
    {
      QueryCommandTreeBuilder treeBuilder = new QueryCommandTreeBuilder(manifest);
      // The manifest's CurrentOracleOptions serves as the server version that shapes both DML
      // building and SQL generation.
      CommandTreeExecutor executor = new CommandTreeExecutor(treeBuilder.Translate(commandTree), manifest.CurrentOracleOptions);
      return executor.Execute();
    }

    protected override string GetDbProviderManifestToken(DbConnection connection)
    {
      // The token is the Name of the server version resolved from the connection, which
      // GetDbProviderManifest turns back into a manifest.
      return OracleProviderServices.Instance.GetProviderManifest(connection).Name;
    }

    protected override DbProviderManifest GetDbProviderManifest(string versionHint)
    {
      return new OracleProviderManifest(OracleProviderServices.Instance.GetProviderManifest(versionHint));
    }

    /// <summary>
    /// Both overloads go through the base class helpers, which call GetDbProviderManifest above,
    /// and then cast the result.
    /// </summary>
    private OracleProviderManifest GetEntityProviderManifest(string providerManifestToken)
    {
      return (OracleProviderManifest)GetOracleManifest(providerManifestToken);
    }

    private OracleProviderManifest GetEntityProviderManifest(DbConnection connection)
    {
      return (OracleProviderManifest)GetOracleManifestFromConnection(connection);
    }

    /// <summary>
    /// Creates a database.
    /// </summary>
    /// <param name="connection">A <see cref="DbConnection"/> object.</param>
    /// <param name="commandTimeout">A <see cref="Nullable{T}"/>(<see cref="Int32"/>).</param>
    /// <param name="storeItemCollection">Represents the storage model (SSDL).</param>
    protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
    {
      // With a connection and a timeout, the generator runs the DDL; the script variants below
      // take only a token and return text without touching a database.
      OracleDdlGenerator2 scriptExecutor = new OracleDdlGenerator2(storeItemCollection, connection, commandTimeout, GetEntityProviderManifest(connection));
      scriptExecutor.ExecuteCreate();
    }

    protected override string DbCreateDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection)
    {
      OracleDdlGenerator2 scriptExecutor = new OracleDdlGenerator2(storeItemCollection, GetEntityProviderManifest(providerManifestToken));
      return scriptExecutor.GetCreateScript();
    }

    /// <summary>
    /// Deletes the database.
    /// </summary>
    /// <param name="connection">A <see cref="DbConnection"/> object.</param>
    /// <param name="commandTimeout">A <see cref="Nullable{T}"/>(<see cref="Int32"/>).</param>
    /// <param name="storeItemCollection">Represents the storage model (SSDL).</param>
    protected override void DbDeleteDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
    {
      new OracleDdlGenerator2(storeItemCollection, connection, commandTimeout, GetEntityProviderManifest(connection)).ExecuteDrop();
    }

    /// <summary>
    /// Checks whether the database exists.
    /// </summary>
    /// <param name="connection">A <see cref="DbConnection"/> object.</param>
    /// <param name="commandTimeout">A <see cref="Nullable{T}"/>(<see cref="Int32"/>).</param>
    /// <param name="storeItemCollection">Represents the storage model (SSDL).</param>
    protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
    {
      return new OracleDdlGenerator2(storeItemCollection, connection, commandTimeout, GetEntityProviderManifest(connection)).SupportsIdentity();
    }

    public string DeleteDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection)
    {
      return new OracleDdlGenerator2(storeItemCollection, GetEntityProviderManifest(providerManifestToken)).GetDropScript();
    }
  }
}
