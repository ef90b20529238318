using System;
using System.Collections.Generic;
using Devart.Common.Entity;
using System.ComponentModel;

namespace Devart.Data.Oracle.Entity.Configuration
{
  /// <summary>
  /// Configures primary key of Entity Model.
  /// </summary>
  public class OracleEntityProviderPrimaryKeyConfig : DbEntityProviderConfig
  {
#region Fields
    string tablespace;

#endregion

#region Constructors
    internal OracleEntityProviderPrimaryKeyConfig()
      : base()
    {
    }
#endregion

#region Settings

    /// <summary>
    /// The value, indicates specific tablespace.
    /// </summary>
    public string IndexTablespace
    {
      get { return tablespace; }
      set { tablespace = value; }
    }
#endregion
  }
}

namespace Devart.Data.Oracle.Entity.Configuration
{
  /// <summary>
  /// Section for setting the parameters of codefirst.
  /// </summary>
  public class OracleEntityProviderCodeFirstConfig : DbEntityProviderConfig
  {
    /// <summary>
    /// A per-thread override. Each thread starts with null and copies the instance setting on its
    /// first read.
    /// </summary>
    [ThreadStatic]
    static bool? _threadColumnTypeCasingConventionCompatibility;

    bool useNonUnicodeStrings;
    bool useNonLobStrings;

    bool useDateTimeAsDate;

    bool columnTypeCasingConventionCompatibility;
    bool dropConstraintsByColumns;

    internal OracleEntityProviderCodeFirstConfig()
    {
      // Defaults to false.
      ColumnTypeCasingConventionCompatibility = false;
    }

    /// <summary>
    /// Determines the option to enable or disable the quoting names of created indexes.
    /// </summary>
    /// <value>
    /// <c>true</c> if disable index quoting; otherwise, <c>false</c>.
    /// </value>
    [Obsolete("Use DisableIndexQuoting for backward compatibility with old Code-First Migrations projects (migrations created and applied with 6.xx versions of dotConnect for Oracle). Do not use this configuration option with new projects.")]
    public bool DisableIndexQuoting
    {
      // Stored in the QuotedIdentifiers flag, which defaults to false.
      get { return ProviderSettings.CodeFirstOptions.GetQuotedIdentifiers(); }
      set { ProviderSettings.CodeFirstOptions.SetQuotedIdentifiers(value); }
    }

    /// <summary>
    /// Determines whether to remove the name of the schema from default constraint names.
    /// </summary>
    /// <value>
    ///   <c>true</c> if remove schema from name of default constraint; otherwise, <c>false</c>.
    /// </value>
    public bool RemoveSchemaFromDefaultConstraintName
    {
      // Stored in the GenerateDefaultNames flag, which defaults to true.
      get { return ProviderSettings.CodeFirstOptions.GetGenerateDefaultNames(); }
      set { ProviderSettings.CodeFirstOptions.SetGenerateDefaultNames(value); }
    }

    /// <summary>
    /// Determines whether to add the table name in the default name of the index.
    /// </summary>
    /// <value>
    ///   <c>true</c> to add table name in the default name of the index; otherwise, <c>false</c>.
    /// </value>
    public bool AddTableNameInDefaultIndexName
    {
      // Defaults to true.
      get { return ProviderSettings.CodeFirstOptions.GetAddTableNameInDefaultIndexName(); }
      set { ProviderSettings.CodeFirstOptions.SetAddTableNameInDefaultIndexName(value); }
    }

    /// <summary>
    /// Determines the option whether to enable or disable the use of the non-Unicode string types.
    /// </summary>
    /// <value>
    /// <c>true</c> if to use non-Unicode strings; otherwise, <c>false</c>.
    /// </value>
    public bool UseNonUnicodeStrings
    {
      get { return useNonUnicodeStrings; }
      set { useNonUnicodeStrings = value; }
    }

    /// <summary>
    /// Determines if it is allowed to convert the string columns to NCLOB or CLOB.
    /// </summary>
    /// <value>
    /// <c>true</c> if to convert to LOB; otherwise, <c>false</c>.
    /// </value>
    public bool UseNonLobStrings
    {
      get { return useNonLobStrings; }
      set { useNonLobStrings = value; }
    }

    /// <summary>
    /// Determines the option to enable or disable using DATE instead of TIMESTAMP for the DataTime columns defining.
    /// </summary>
    /// <value>
    ///   <c>true</c> to use DATE type; otherwise, <c>false</c>.
    /// </value>
    public bool UseDateTimeAsDate
    {
      get { return useDateTimeAsDate; }
      set { useDateTimeAsDate = value; }
    }

    /// <summary>
    /// Determines the option to truncate long auto-generated names to fit within the 30-characters limit.
    /// </summary>
    /// <value>
    ///   <c>true</c> if to truncate long default names; otherwise, <c>false</c>.
    /// </value>
    public bool TruncateLongDefaultNames
    {
      // Stored in the SkipSchemaCheck flag, which defaults to false.
      get { return ProviderSettings.CodeFirstOptions.GetSkipSchemaCheck(); }
      set { ProviderSettings.CodeFirstOptions.SetSkipSchemaCheck(value); }
    }

    /// <summary>
    /// Determines the option to cast to varchar2 value in ColumnType configuration.
    /// </summary>
    /// <value>
    ///   <c>true</c> to cast value to varchar2; otherwise, <c>false</c>.
    /// </value>
    public bool ColumnTypeCasingConventionCompatibility
    {
      get { return columnTypeCasingConventionCompatibility; }
      set { columnTypeCasingConventionCompatibility = value; }
    }
    /// <summary>
    /// Determines the option to cast to varchar2 value in ColumnType configuration in current thread.
    /// </summary>
    /// <value>
    ///   <c>true</c> to cast value to varchar2; otherwise, <c>false</c>.
    /// </value>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ThreadColumnTypeCasingConventionCompatibility
    {
      get
      {
        // The thread-static cache is filled from whichever config instance is read first on the
        // thread, and it keeps that value even if the instance setting changes later.
        if(_threadColumnTypeCasingConventionCompatibility == null)
          _threadColumnTypeCasingConventionCompatibility = ColumnTypeCasingConventionCompatibility;
        return _threadColumnTypeCasingConventionCompatibility.Value;
      }
      set { _threadColumnTypeCasingConventionCompatibility = value; }
    }

    /// <summary>
    /// Determines whether constraints will be dropped by specified column.
    /// </summary>
    /// <value>
    ///   <c>true</c> to drop constraints by column; otherwise, <c>false</c>.
    /// </value>
    public bool DropConstraintsByColumns
    {
      get { return dropConstraintsByColumns; }
      set { dropConstraintsByColumns = value; }
    }
  }

  /// <summary>
  /// Section for setting the column parameters of codefirst models.
  /// </summary>
  public class OracleEntityProviderColumnConfig : DbEntityProviderConfig
  {
    NumericIdentityBehavior numericIdentityBehavior;
    OracleMaxStringSize maxStringSize;

    internal OracleEntityProviderColumnConfig()
    {
      // The defaults are the Default identity behavior and Standard max string size.
      NumericIdentityBehavior = NumericIdentityBehavior.Default;
      MaxStringSize = OracleMaxStringSize.Standard;
    }

    /// <summary>
    /// Determines the behavior of numeric columns marked with the DatabseGeneratedOption.Identity attribute.
    /// </summary>
    /// <value>
    /// The value, indicating the column behaviour.
    /// </value>
    /// <seealso cref="Devart.Data.Oracle.Entity.Configuration.NumericIdentityBehavior"/>
    public NumericIdentityBehavior NumericIdentityBehavior
    {
      get { return numericIdentityBehavior; }
      set { numericIdentityBehavior = value; }
    }

    /// <summary>
    /// Determines maximum string size.
    /// </summary>
    /// <value>
    /// The value, indicating maximum string size.
    /// </value>
    /// <seealso cref="Devart.Data.Oracle.Entity.Configuration.OracleMaxStringSize"/>
    public OracleMaxStringSize MaxStringSize
    {
      get { return maxStringSize; }
      set { maxStringSize = value; }
    }
  }

#region OracleEntityProviderSchemaConfig
  /// <summary>
  /// Section for setting the schema parameters of migration.
  /// </summary>
  public class OracleEntityProviderSchemaConfig : DbEntityProviderConfig
  {
    string defaultTablespace;
    string temporaryTablespace;
    string profile;
#region Fields
    List<string> grants;
#endregion

#region Constructors
    internal OracleEntityProviderSchemaConfig()
    {
      // Empty strings rather than null mean that no value has been configured.
      DefaultTablespace = string.Empty;
      TemporaryTablespace = string.Empty;
      Profile = string.Empty;
      // The default privileges granted to a created schema. The list can be changed in place, but
      // it cannot be replaced.
      Grants = new List<string>(new string[] { "CREATE TABLE", "CREATE SEQUENCE", "CREATE TRIGGER", "UNLIMITED TABLESPACE" });
    }
#endregion

#region Settings

    #region DeleteDatabaseBehaviour
    /// <summary>
    /// Determines the delete behaviour option.
    /// </summary>
    /// <value>
    /// The value, indicating the database behaviour when calling the DeleteDatabase method.
    /// </value>
    /// <seealso cref="Devart.Data.Oracle.Entity.Configuration.DeleteDatabaseBehaviour"/>
    public DeleteDatabaseBehaviour DeleteDatabaseBehaviour
    {
      // Stored on the shared migration handler config and converted by cast between the two enums
      // of the same name, so their numeric values must line up.
      get { return (DeleteDatabaseBehaviour)ProviderSettings.MigrationHandler.Config.DeleteDatabaseBehaviour; }
      set { ProviderSettings.MigrationHandler.Config.DeleteDatabaseBehaviour = (Devart.Common.Entity.DeleteDatabaseBehaviour)value; }
    }
    #endregion

    #region DefaultTablespace
    /// <summary>
    /// Default Tablespace
    /// </summary>
    public string DefaultTablespace
    {
      get { return defaultTablespace; }
      set { defaultTablespace = value; }
    }
    #endregion

    #region TemporaryTablespace
    /// <summary>
    /// Temporary Tablespace
    /// </summary>
    public string TemporaryTablespace
    {
      get { return temporaryTablespace; }
      set { temporaryTablespace = value; }
    }
    #endregion

    #region Profile
    /// <summary>
    /// Profile
    /// </summary>
    public string Profile
    {
      get { return profile; }
      set { profile = value; }
    }
    #endregion

    #region Grants
    /// <summary>
    /// Grants
    /// </summary>
    public List<string> Grants
    {
      get { return grants; }
      private set { grants = value; }
    }
    #endregion
#endregion
  }
#endregion
}
