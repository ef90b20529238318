using Devart.Data.Oracle.Entity.Configuration;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Process-wide provider settings. The configuration classes (OracleEntityProviderWorkaroundConfig
  /// and the like) read and write these values; the script, migration and metadata code reads them.
  /// </summary>
  internal static class ProviderSettings
  {
    private static readonly WorkaroundSettings workarounds = new WorkaroundSettings();
    private static readonly ScriptSettings scriptOptions = new ScriptSettings();
    private static readonly InstanceSettings instance = new InstanceSettings();
    private static readonly CodeFirstSettings codeFirstOptions = new CodeFirstSettings();
    private static readonly MigrationHandlerSettings migrationHandler = new MigrationHandlerSettings();
    private static readonly QuerySettings queryOptions = new QuerySettings();
    private static readonly FormattingSettings formatting = new FormattingSettings();

    /// <summary>
    /// How generated SQL is laid out (OracleEntityProviderSqlFormattingConfig reads and writes it).
    /// </summary>
    public static FormattingSettings Formatting()
    {
      return formatting;
    }

    public static FormattingSettings SqlFormatting
    {
      get { return formatting; }
    }

    /// <summary>
    /// The operator and separator tokens of generated SQL, spaced as the formatting says.
    /// </summary>
    public static FormattingSettings Syntax
    {
      get { return formatting; }
    }

    public static FormattingSettings Current
    {
      get { return formatting; }
    }

    public static FormattingSettings GetSyntax()
    {
      return formatting;
    }

    /// <summary>
    /// How queries are written (OracleEntityProviderQueryConfig reads and writes them).
    /// </summary>
    public static QuerySettings QueryOptions
    {
      get { return queryOptions; }
    }

    public static QuerySettings GetQueryOptions()
    {
      return queryOptions;
    }

    /// <summary>
    /// The Code-First naming switches (OracleEntityProviderCodeFirstConfig reads and writes them).
    /// </summary>
    public static CodeFirstSettings CodeFirstOptions
    {
      get { return codeFirstOptions; }
    }

    /// <summary>
    /// What database deletion drops, and whether Code-First runs through the EF provider.
    /// </summary>
    public static MigrationHandlerSettings MigrationHandler
    {
      get { return migrationHandler; }
    }

    public static WorkaroundSettings Workarounds()
    {
      return workarounds;
    }

    public static ScriptSettings ScriptOptions()
    {
      return scriptOptions;
    }

    /// <summary>
    /// The spatial and table settings (OracleEntityProviderSpatialConfig keeps its SRID and
    /// precision values here).
    /// </summary>
    public static InstanceSettings GetInstance()
    {
      return instance;
    }

    internal sealed class InstanceSettings
    {
      private readonly TableSettings tableSettings = new TableSettings();
      private int geometryDefaultSrid = SpatialConstants.Unspecified;
      private int geographyDefaultSrid = SpatialConstants.Wgs84Srid;
      private bool useGeometryDefaultSrid;
      private bool useGeographyDefaultSrid;
      private double precisionModel;

      /// <summary>
      /// The SRID a geometry value without one gets; 0 (unspecified) unless configured.
      /// </summary>
      public int GetGeometryDefaultSrid() { return geometryDefaultSrid; }
      public void SetGeometryDefaultSrid(int value) { geometryDefaultSrid = value; }

      /// <summary>
      /// The SRID a geography value without one gets; WGS 84 (4326) unless configured.
      /// </summary>
      public int GetGeographyDefaultSrid() { return geographyDefaultSrid; }
      public void SetGeographyDefaultSrid(int value) { geographyDefaultSrid = value; }

      /// <summary>
      /// When set, every geometry value is given the default SRID, whatever SRID it carries.
      /// </summary>
      public bool UseGeometryDefaultSrid() { return useGeometryDefaultSrid; }
      public void SetUseGeometryDefaultSrid(bool value) { useGeometryDefaultSrid = value; }

      public bool UseGeographyDefaultSrid() { return useGeographyDefaultSrid; }
      public void SetUseGeographyDefaultSrid(bool value) { useGeographyDefaultSrid = value; }

      /// <summary>
      /// The NetTopologySuite precision model scale; 0 means floating precision.
      /// </summary>
      public double GetPrecisionModel() { return precisionModel; }
      public void SetPrecisionModel(double value) { precisionModel = value; }

      public TableSettings GetTableSettings() { return tableSettings; }

      // Spatial SQL options (OracleEntityProviderSpatialConfig reads and writes them; the spatial
      // function translator reads them here).
      private double geometryTolerance = 0.005;
      private double geographyTolerance = 0.005;
      private SpatialTypeNameRepresentation spatialTypeNameRepresentation = SpatialTypeNameRepresentation.OpenGisCompatibleName;

      public double GeometryTolerance { get { return geometryTolerance; } set { geometryTolerance = value; } }
      public double GeographyTolerance { get { return geographyTolerance; } set { geographyTolerance = value; } }
      public bool PreferSpatialOperators { get; set; }
      public SpatialComparisonMethod ComparisonMethod { get; set; } = SpatialComparisonMethod.Default;
      public SpatialTypeNameRepresentation SpatialTypeNameRepresentation { get { return spatialTypeNameRepresentation; } set { spatialTypeNameRepresentation = value; } }
      public OracleSpatialEngine OracleSpatialEngine { get; set; }
      public DistanceMeasurementUnit GeometryDistanceUnit { get; set; }
      public DistanceMeasurementUnit GeographyDistanceUnit { get; set; }
      public AreaMeasurementUnit GeometryAreaUnit { get; set; }
      public AreaMeasurementUnit GeographyAreaUnit { get; set; }
      public bool ReadAs2D { get; set; }

      // Batch updates and command options (OracleEntityProviderBatchUpdateConfig).
      private readonly CommandOptions commandOptions = new CommandOptions();

      public CommandOptions GetCommandOptions() { return commandOptions; }
    }

    private static readonly DmlSettings dmlOptions = new DmlSettings();

    /// <summary>
    /// How INSERT/UPDATE/DELETE commands are written (OracleEntityProviderDmlConfig).
    /// </summary>
    public static DmlSettings DmlOptions()
    {
      return dmlOptions;
    }

    internal sealed class DmlSettings
    {
      private bool parametersAsLiterals;
      private InsertNullBehaviour insertNullBehaviour;
      private bool reuseParameters;
      private bool emptyUpdates;
      private bool keepGuidConstants;

      /// <summary>
      /// When set, values are written into the SQL as literals instead of bind parameters.
      /// </summary>
      public bool ParametersAsLiterals() { return parametersAsLiterals; }
      public void SetParametersAsLiterals(bool value) { parametersAsLiterals = value; }

      public InsertNullBehaviour InsertNullBehaviour() { return insertNullBehaviour; }
      public void SetInsertNullBehaviour(InsertNullBehaviour value) { insertNullBehaviour = value; }

      /// <summary>
      /// When set, parameters of equal type and value in one command share one name.
      /// </summary>
      public bool ReuseParameters() { return reuseParameters; }
      public void SetReuseParameters(bool value) { reuseParameters = value; }

      public bool EmptyUpdates() { return emptyUpdates; }
      public void SetEmptyUpdates(bool value) { emptyUpdates = value; }

      /// <summary>
      /// When set, Guid constants stay literals instead of becoming parameters.
      /// </summary>
      public bool KeepGuidConstants() { return keepGuidConstants; }

      /// <summary>
      /// When set (the default), a row read back after INSERT/UPDATE is found by the ROWID that
      /// RETURNING gives, otherwise by its key columns.
      /// </summary>
      public bool UseReturningClause() { return useReturningClause; }
      public void SetUseReturningClause(bool value) { useReturningClause = value; }
      private bool useReturningClause = true;
    }

    internal sealed class TableSettings
    {
      private string tablespace;

      /// <summary>
      /// The tablespace new tables go to; null leaves it to the server.
      /// </summary>
      public string GetTablespace() { return tablespace; }
      public void SetTablespace(string value) { tablespace = value; }
    }

    internal sealed class WorkaroundSettings
    {
      private bool ignoreSchemaName;
      private bool ignoreDboSchemaName;
      private bool disableQuoting;
      private bool useInvariantProviderManifestToken;

      public bool IgnoreSchemaName() { return ignoreSchemaName; }
      public void IgnoreSchemaName(bool value) { ignoreSchemaName = value; }

      /// <summary>
      /// When set, a "dbo." prefix (the SQL Server default schema that Code First writes) is
      /// removed from table names.
      /// </summary>
      public bool IgnoreDboSchemaName() { return ignoreDboSchemaName; }
      public void IgnoreDboSchemaName(bool value) { ignoreDboSchemaName = value; }

      public bool DisableQuoting() { return disableQuoting; }
      public void DisableQuoting(bool value) { disableQuoting = value; }

      public bool UseInvariantProviderManifestToken() { return useInvariantProviderManifestToken; }
      public void UseInvariantProviderManifestToken(bool value) { useInvariantProviderManifestToken = value; }
    }

    internal sealed class FormattingSettings
    {
      private bool enabled = true;
      private bool extraSpaces = true;
      private bool multiLine = true;
      private bool indent = true;
      private bool columnsOnNewLines;

      /// <summary>
      /// Formatting as a whole; when off, every option below reads false.
      /// </summary>
      public void Enable(bool value) { enabled = value; }

      public bool ExtraSpaces() { return enabled && extraSpaces; }
      public void ExtraSpaces(bool value) { extraSpaces = value; }

      /// <summary>
      /// Clauses and statements on lines of their own; otherwise one line.
      /// </summary>
      public bool MultiLine() { return enabled && multiLine; }
      public void MultiLine(bool value) { multiLine = value; }

      public bool Indent() { return enabled && indent; }
      public void Indent(bool value) { indent = value; }

      /// <summary>
      /// Each select-list column on its own line.
      /// </summary>
      public bool ColumnsOnNewLines
      {
        get { return enabled && columnsOnNewLines; }
        set { columnsOnNewLines = value; }
      }

      private string Op(string token)
      {
        return ExtraSpaces() ? " " + token + " " : token;
      }

      public string ListSeparator { get { return ExtraSpaces() ? ", " : ","; } }
      public string Comma { get { return ListSeparator; } }
      public bool SpaceAfterNot { get { return ExtraSpaces(); } }
      public string AssignmentOperator { get { return Op(":="); } }
      public string EqualsOperator { get { return Op("="); } }
      public string Equal { get { return EqualsOperator; } }
      public string NotEqualsOperator { get { return Op("<>"); } }
      public string LessThanOperator { get { return Op("<"); } }
      public string LessThanOrEqualsOperator { get { return Op("<="); } }
      public string LessOrEqual { get { return LessThanOrEqualsOperator; } }
      public string GreaterThanOperator { get { return Op(">"); } }
      public string GreaterThan { get { return GreaterThanOperator; } }
      public string Greater { get { return GreaterThanOperator; } }
      public string GreaterThanOrEqualsOperator { get { return Op(">="); } }
      public string GreaterOrEqual { get { return GreaterThanOrEqualsOperator; } }
      public string AddOperator { get { return Op("+"); } }
      public string Plus { get { return AddOperator; } }
      /// <summary>
      /// Always spaced: "a--1" would start a comment.
      /// </summary>
      public string SubtractOperator { get { return " - "; } }
      public string Minus { get { return SubtractOperator; } }
      public string Multiply { get { return Op("*"); } }
      public string Divide { get { return Op("/"); } }
      public string ConcatOperator { get { return Op("||"); } }
      public string Concat { get { return ConcatOperator; } }
    }

    internal sealed class QuerySettings
    {
      private bool nullEscape;
      private bool caseInsensitiveLike;
      private bool caseInsensitiveComparison;
      private bool nullComparison;
      private bool columnAliases = true;
      private bool compareLobAsString;
      private QueryOptimizations optimizations = QueryOptimizations.Default;

      /// <summary>
      /// NULLS FIRST (true), NULLS LAST (false) or the server's order (null) in ORDER BY.
      /// </summary>
      public bool? NullsFirst;

      /// <summary>
      /// LIKE gets a NULL escape instead of the generated one.
      /// </summary>
      public bool UseNullEscape() { return nullEscape; }
      public void UseNullEscape(bool value) { nullEscape = value; }

      public bool IsCaseInsensitiveLike() { return caseInsensitiveLike; }
      public void IsCaseInsensitiveLike(bool value) { caseInsensitiveLike = value; }

      public bool IsCaseInsensitiveComparison() { return caseInsensitiveComparison; }
      public void IsCaseInsensitiveComparison(bool value) { caseInsensitiveComparison = value; }

      /// <summary>
      /// Equality with a nullable parameter follows C# (null == null is true).
      /// </summary>
      public bool UseNullComparison() { return nullComparison; }
      public void UseNullComparison(bool value) { nullComparison = value; }

      public bool UseColumnAliases() { return columnAliases; }

      /// <summary>
      /// When set, LOB operands of a comparison are compared as strings.
      /// </summary>
      public bool CompareLobAsString() { return compareLobAsString; }
      public void CompareLobAsString(bool value) { compareLobAsString = value; }

      public QueryOptimizations Optimizations() { return optimizations; }
      public void Optimizations(QueryOptimizations value) { optimizations = value; }
    }

    internal sealed class CodeFirstSettings
    {
      private bool quotedIdentifiers;
      private bool generateDefaultNames = true;
      private bool addTableNameInDefaultIndexName = true;
      private bool skipSchemaCheck;

      public bool GetQuotedIdentifiers() { return quotedIdentifiers; }
      public void SetQuotedIdentifiers(bool value) { quotedIdentifiers = value; }

      public bool GetGenerateDefaultNames() { return generateDefaultNames; }
      public void SetGenerateDefaultNames(bool value) { generateDefaultNames = value; }

      /// <summary>
      /// When set (the default), an index name EF made up gets the table name after its prefix.
      /// </summary>
      public bool GetAddTableNameInDefaultIndexName() { return addTableNameInDefaultIndexName; }
      public void SetAddTableNameInDefaultIndexName(bool value) { addTableNameInDefaultIndexName = value; }

      public bool GetSkipSchemaCheck() { return skipSchemaCheck; }
      public void SetSkipSchemaCheck(bool value) { skipSchemaCheck = value; }

      /// <summary>
      /// When set, queries on the migration history table go to the MigrationHistoryPrefix table.
      /// </summary>
      public bool UseCustomHistoryTable() { return useCustomHistoryTable; }
      private bool useCustomHistoryTable;
    }

    internal sealed class MigrationHandlerSettings
    {
      public readonly HandlerConfig Config = new HandlerConfig();
      public readonly CompatibilitySettings CodeFirstCompatibility = new CompatibilitySettings();

      internal sealed class HandlerConfig
      {
        public DeleteDatabaseBehaviour DeleteDatabaseBehaviour;
      }

      internal sealed class CompatibilitySettings
      {
        public bool IsUsingEFProvider = true;
      }
    }

    internal sealed class ScriptSettings
    {
      private readonly ForeignKeySettings foreignKeyOptions = new ForeignKeySettings();

      public ForeignKeySettings ForeignKeyOptions() { return foreignKeyOptions; }
    }

    internal sealed class ForeignKeySettings
    {
      private bool createForeignKeys = true;

      /// <summary>
      /// Foreign keys are written to scripts and migrations unless this is turned off.
      /// </summary>
      public bool CreateForeignKeys() { return createForeignKeys; }
      public void CreateForeignKeys(bool value) { createForeignKeys = value; }

      /// <summary>
      /// Scripts index the columns of each foreign key unless this is turned off.
      /// </summary>
      public bool CreateForeignKeyIndexes() { return createForeignKeyIndexes; }
      public void CreateForeignKeyIndexes(bool value) { createForeignKeyIndexes = value; }
      private bool createForeignKeyIndexes = true;
    }
  }
}
