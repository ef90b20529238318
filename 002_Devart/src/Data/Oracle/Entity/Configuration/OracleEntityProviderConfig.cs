namespace Devart.Data.Oracle.Entity.Configuration
{
  using System.Configuration;
  using System.Transactions;
  using System.Data.Common;
  using System.ComponentModel;
  using Devart.Common.Entity;
  using Devart.Data.Oracle;

  /// <summary>
  /// This class is reserved for internal use and can be changed or removed without notice.
  /// </summary>
  public class OracleEntityProviderConfig : DbEntityProviderConfig
  {
    /// <summary>
    /// The single shared instance is created by this initializer before the static constructor body
    /// runs, so the static constructor can safely adjust its options.
    /// </summary>
    private static OracleEntityProviderConfig instance = new OracleEntityProviderConfig();

    private OracleEntityProviderSqlFormattingConfig sqlFormatting;
    private OracleEntityProviderQueryConfig queryOptions;
    private OracleEntityProviderDmlConfig dmlOptions;
    private OracleEntityProviderDatabaseScriptConfig databaseScript;
    private OracleEntityProviderWorkaroundConfig workarounds;
    private OracleEntityProviderCodeFirstConfig codeFirstOptions;

    /// <summary>
    /// Private so that Instance is the only way to reach the configuration; every option group is
    /// created here and none is ever null afterwards.
    /// </summary>
    private OracleEntityProviderConfig()
    {
      this.SqlFormatting = new OracleEntityProviderSqlFormattingConfig();
      this.QueryOptions = new OracleEntityProviderQueryConfig();
      this.DmlOptions = new OracleEntityProviderDmlConfig();
      this.DatabaseScript = new OracleEntityProviderDatabaseScriptConfig();
      this.Workarounds = new OracleEntityProviderWorkaroundConfig();
      this.CodeFirstOptions = new OracleEntityProviderCodeFirstConfig();
    }

    static OracleEntityProviderConfig()
    {
      // Outside the designer host, or inside the migrations tooling process, the runtime defaults
      // are applied and the configuration section is read.
      if (HostDetector.Current != EfVersionKind.Designer || EntityFrameworkEnvironment.IsMigrationsToolingProcess())
      {
        // The casing compatibility flag is set only with Entity Framework 4.3 or higher, no
        // EntityClient connection and no user EDM assembly.
        OracleEntityProviderConfig.instance.CodeFirstOptions.ColumnTypeCasingConventionCompatibility = EntityFrameworkEnvironment.IsVersion43OrHigher() && !EntityFrameworkEnvironment.HasEntityClientConnection() && !EntityFrameworkEnvironment.HasUserEdmAssembly();

        // Reading the section applies it: each element's PostDeserialize copies its values into
        // this instance and the shared option stores.
        OracleEntityProviderConfigurationSection section = (OracleEntityProviderConfigurationSection)ConfigurationManager.GetSection("Devart.Data.Oracle.Entity");
      }
    }

    /// <summary>
    /// This property is reserved for internal use and can be changed or removed without notice.
    /// </summary>
    public static OracleEntityProviderConfig Instance
    {
      // The same object is returned on every call, so changes made through it affect every later
      // caller.
      get { return OracleEntityProviderConfig.instance; }
    }

    /// <summary>
    /// This property is reserved for internal use and can be changed or removed without notice.
    /// </summary>
    public OracleEntityProviderSqlFormattingConfig SqlFormatting
    {
      get { return this.sqlFormatting; }
      private set { this.sqlFormatting = value; }
    }

    /// <summary>
    /// This property is reserved for internal use and can be changed or removed without notice.
    /// </summary>
    public OracleEntityProviderQueryConfig QueryOptions
    {
      get { return this.queryOptions; }
      private set { this.queryOptions = value; }
    }

    /// <summary>
    /// This property is reserved for internal use and can be changed or removed without notice.
    /// </summary>
    public OracleEntityProviderDmlConfig DmlOptions
    {
      get { return this.dmlOptions; }
      private set { this.dmlOptions = value; }
    }

    /// <summary>
    /// This property is reserved for internal use and can be changed or removed without notice.
    /// </summary>
    public OracleEntityProviderDatabaseScriptConfig DatabaseScript
    {
      get { return this.databaseScript; }
      private set { this.databaseScript = value; }
    }

    /// <summary>
    /// This property is reserved for internal use and can be changed or removed without notice.
    /// </summary>
    public OracleEntityProviderWorkaroundConfig Workarounds
    {
      get { return this.workarounds; }
      private set { this.workarounds = value; }
    }

    /// <summary>
    /// This property is reserved for internal use and can be changed or removed without notice.
    /// </summary>
    public OracleEntityProviderCodeFirstConfig CodeFirstOptions
    {
      get { return this.codeFirstOptions; }
      private set { this.codeFirstOptions = value; }
    }
  }
}
