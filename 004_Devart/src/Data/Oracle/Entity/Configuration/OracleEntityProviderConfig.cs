using System;
using System.ComponentModel;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Configuration
{
  /// <summary>
  /// The provider configuration root: one shared instance whose option groups the provider reads.
  /// </summary>
  public class OracleEntityProviderConfig : DbEntityProviderConfig
  {
    private static readonly OracleEntityProviderConfig instance = new OracleEntityProviderConfig();

    private OracleEntityProviderConfig()
    {
      CodeFirstOptions = new OracleEntityProviderCodeFirstConfig();
      DatabaseScript = new OracleEntityProviderDatabaseScriptConfig();
      Workarounds = new OracleEntityProviderWorkaroundConfig();
      QueryOptions = new OracleEntityProviderQueryConfig();
      SqlFormatting = new OracleEntityProviderSqlFormattingConfig();
      DmlOptions = new OracleEntityProviderDmlConfig();
      SpatialOptions = new OracleEntityProviderSpatialConfig();
    }

    public static OracleEntityProviderConfig Instance
    {
      get { return instance; }
    }

    public OracleEntityProviderCodeFirstConfig CodeFirstOptions { get; private set; }

    public OracleEntityProviderDatabaseScriptConfig DatabaseScript { get; private set; }

    public OracleEntityProviderWorkaroundConfig Workarounds { get; private set; }

    public OracleEntityProviderQueryConfig QueryOptions { get; private set; }

    public OracleEntityProviderSqlFormattingConfig SqlFormatting { get; private set; }

    public OracleEntityProviderDmlConfig DmlOptions { get; private set; }

    public OracleEntityProviderSpatialConfig SpatialOptions { get; private set; }
  }

  /// <summary>
  /// Settings of the tables that scripts and migrations create.
  /// </summary>
  public class OracleEntityProviderTableConfig : DbEntityProviderConfig
  {
    internal OracleEntityProviderTableConfig()
    {
    }

    /// <summary>
    /// The tablespace of new tables; null leaves it to the server.
    /// </summary>
    public string Tablespace
    {
      get { return ProviderSettings.GetInstance().GetTableSettings().GetTablespace(); }
      set { ProviderSettings.GetInstance().GetTableSettings().SetTablespace(value); }
    }
  }

  /// <summary>
  /// Settings of foreign key constraints in scripts and migrations.
  /// </summary>
  public class OracleEntityProviderForeignKeyConfig : DbEntityProviderConfig
  {
    internal OracleEntityProviderForeignKeyConfig()
    {
    }

    /// <summary>
    /// Whether foreign key constraints are written at all.
    /// </summary>
    public bool Enabled
    {
      get { return ProviderSettings.ScriptOptions().ForeignKeyOptions().CreateForeignKeys(); }
      set { ProviderSettings.ScriptOptions().ForeignKeyOptions().CreateForeignKeys(value); }
    }

    /// <summary>
    /// Whether database scripts index the columns of each foreign key.
    /// </summary>
    public bool IndexCreation
    {
      get { return ProviderSettings.ScriptOptions().ForeignKeyOptions().CreateForeignKeyIndexes(); }
      set { ProviderSettings.ScriptOptions().ForeignKeyOptions().CreateForeignKeyIndexes(value); }
    }

    /// <summary>
    /// The tablespace of the indexes on foreign key columns.
    /// </summary>
    public string IndexTablespace { get; set; }
  }

  /// <summary>
  /// The layout of generated SQL: spaces around operators, clauses on their own lines, indenting,
  /// one select-list column a line.
  /// </summary>
  public class OracleEntityProviderSqlFormattingConfig : DbEntityProviderConfig
  {
    internal OracleEntityProviderSqlFormattingConfig()
    {
    }

    public bool ExtraSpaces
    {
      get { return ProviderSettings.Formatting().ExtraSpaces(); }
      set { ProviderSettings.Formatting().ExtraSpaces(value); }
    }

    public bool MultilineStatements
    {
      get { return ProviderSettings.Formatting().MultiLine(); }
      set { ProviderSettings.Formatting().MultiLine(value); }
    }

    public bool Indenting
    {
      get { return ProviderSettings.Formatting().Indent(); }
      set { ProviderSettings.Formatting().Indent(value); }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Use 'Indenting' option.", false)]
    public bool Identation
    {
      get { return Indenting; }
      set { Indenting = value; }
    }

    public bool ColumnListStacking
    {
      get { return ProviderSettings.Formatting().ColumnsOnNewLines; }
      set { ProviderSettings.Formatting().ColumnsOnNewLines = value; }
    }

    public void Enable()
    {
      ProviderSettings.Formatting().Enable(true);
    }

    public void Disable()
    {
      ProviderSettings.Formatting().Enable(false);
    }
  }
}
