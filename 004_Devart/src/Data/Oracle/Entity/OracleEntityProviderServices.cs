using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Common.CommandTrees;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using Devart.Common;
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity.Configuration;
using DbCommandTreeKind = Devart.Common.Entity.DbCommandTreeKind;

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// Provides an Entity Framework 6 database provider for Oracle.
  /// </summary>
  public sealed class OracleEntityProviderServices : DbEntityProviderServices
  {
    /// <summary>
    /// Gets the shared <see cref="OracleEntityProviderServices"/> instance.
    /// </summary>
    public static readonly OracleEntityProviderServices Instance = new OracleEntityProviderServices();

    private static bool cachedCommands;
    private static bool handleNullStringsAsEmptyStrings;

    static OracleEntityProviderServices()
    {
      // The configuration's static setup runs before any provider call.
      OracleEntityProviderConfig dummy = OracleEntityProviderConfig.Instance;
    }

    /// <summary>
    /// Specifies whether commands created by <see cref="OracleEntityProviderServices"/> should use cached <see cref="OracleCommand"/> instances.
    /// </summary>
    public static bool CachedCommands
    {
      get { return cachedCommands; }
      set { cachedCommands = value; }
    }

    /// <summary>
    /// When set, a database null in a string result column reads as an empty string.
    /// </summary>
    public static bool HandleNullStringsAsEmptyStrings
    {
      get { return handleNullStringsAsEmptyStrings; }
      set { handleNullStringsAsEmptyStrings = value; }
    }

    /// <summary>
    /// The server description (type limits, SQL dialect) that a provider manifest token names.
    /// </summary>
    internal CommandContext GetService(string manifestToken)
    {
      return ProviderManifestTokens.Parse(manifestToken);
    }

    protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
    {
      if (providerManifest == null)
        throw new ArgumentNullException("providerManifest");
      OracleProviderServices manifest = providerManifest as OracleProviderServices;
      if (manifest == null)
        throw new ArgumentException(string.Format("DbProviderManifest argument: Waiting for OracleEntityProviderManifest, but {0} found.", providerManifest.GetType().FullName));
      CommandTreeBase tree = new QueryCommandTreeConverter(manifest).Translate(commandTree);
      return CreateCommandDefinition(CreateCommand(manifest.GetServerInfo, tree));
    }

    /// <summary>
    /// Writes a translated tree into an Oracle command: a query through OracleSqlGenerator (its
    /// parameters typed from the tree), a modification through OracleDmlCommandWriter; the
    /// OracleEntityCommand around it reads the results as the model's types.
    /// </summary>
    private static DbCommand CreateCommand(CommandContext context, CommandTreeBase tree)
    {
      OracleCommand command = new OracleCommand() { Cached = CachedCommands };
      OracleDmlCommandWriter writer = new OracleDmlCommandWriter(context);
      List<TypedExpression> columns = null;
      switch (tree.Kind)
      {
        case DbCommandTreeKind.Query:
          QueryCommandTree query = (QueryCommandTree)tree;
          command.CommandText = new OracleSqlGenerator(context).GenerateSql(query, out columns);
          OracleParameterMapper parameters = new OracleParameterMapper();
          foreach (ParameterReferenceExpression parameter in query.GetBindings())
            command.Parameters.Add(parameters.CreateProcedureParameter(parameter));
          break;
        case DbCommandTreeKind.Insert:
          writer.Build((DmlCommandState)tree, command);
          break;
        case DbCommandTreeKind.Update:
          writer.Build((UpdateCommandTree)tree, command);
          break;
        case DbCommandTreeKind.Delete:
          writer.Build((DeleteCommandTree)tree, command);
          break;
        case DbCommandTreeKind.Function:
          // A function import runs as a stored procedure [schema.]name with its parameters.
          Devart.Common.Entity.DbFunctionExpression function = ((FunctionCommandTree)tree).Definition;
          command.CommandType = System.Data.CommandType.StoredProcedure;
          command.CommandText = (string.IsNullOrEmpty(function.GetSchema()) ? "" : OracleIdentifiers.FormatName(function.GetSchema()) + ".") + OracleIdentifiers.FormatName(function.Name);
          foreach (DbParameterBase parameter in new OracleParameterMapper().CreateProcedureParameters(function))
            command.Parameters.Add(parameter);
          break;
        default:
          throw ErrorFactory.Unexpected(tree.Kind);
      }
      return new OracleEntityCommand(command, tree, columns, context, writer);
    }

    protected override string GetDbProviderManifestToken(DbConnection connection)
    {
      OracleConnection oracleConnection = connection as OracleConnection;
      if (oracleConnection == null)
        throw new ArgumentException("OracleConnection waiting.", "connection");
      bool close = oracleConnection.State != System.Data.ConnectionState.Open;
      if (close)
        oracleConnection.Open();
      try
      {
        string server = oracleConnection.ServerType == OracleServerType.TimesTen ? "TimesTen" : "Oracle";
        // A banner's release has five parts (19.3.0.0.0); a manifest token names up to four.
        string[] version = OracleUtils.NormalizeServerVersion(oracleConnection.ServerVersion).Split('.');
        return GetService(server + ", " + string.Join(".", version, 0, Math.Min(4, version.Length))).Text;
      }
      finally
      {
        if (close)
          oracleConnection.Close();
      }
    }

    /// <summary>
    /// Spatial columns are read and written by the spatial services the configuration chose
    /// (SpatialOptions.SpatialServiceType).
    /// </summary>
    protected override System.Data.Entity.Spatial.DbSpatialDataReader GetDbSpatialDataReader(DbDataReader fromReader, string manifestToken)
    {
      return EntitySpatialServices.Default.ReadSpatialData(fromReader, manifestToken);
    }

    protected override System.Data.Entity.Spatial.DbSpatialServices DbGetSpatialServices(string manifestToken)
    {
      return EntitySpatialServices.Default;
    }

    protected override string DbCreateDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection)
    {
      return new OracleDdlGenerator(storeItemCollection, (OracleProviderServices)GetDbProviderManifest(providerManifestToken)).GetCreateDatabaseScript();
    }

    protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
    {
      CreateDdlGenerator(connection, commandTimeout, storeItemCollection).CreateDatabase();
    }

    protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
    {
      return CreateDdlGenerator(connection, commandTimeout, storeItemCollection).HasSchemaSupport();
    }

    protected override void DbDeleteDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
    {
      CreateDdlGenerator(connection, commandTimeout, storeItemCollection).ExecuteDropDatabase();
    }

    private OracleDdlGenerator CreateDdlGenerator(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
    {
      return new OracleDdlGenerator(storeItemCollection, connection, commandTimeout, (OracleProviderServices)GetManifestByConnection(connection));
    }

    protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
    {
      return new OracleProviderServices(GetService(manifestToken));
    }
  }
}
