using System;
using Devart.Common.Entity;
using System.ComponentModel;

namespace Devart.Data.Oracle.Entity.Configuration
{
  public class OracleEntityProviderCodeFirstConfig: DbEntityProviderConfig
  {
    /// <summary>
    /// One value per thread, lazily filled from the instance property on the first read on that
    /// thread.
    /// </summary>
    [ThreadStatic]
    private static bool? threadColumnTypeCasingConventionCompatibility;
    private bool useNonUnicodeStrings = false;
    private bool useNonLobStrings = false;
    private bool useDateTimeAsDate = false;
    private bool columnTypeCasingConventionCompatibility = false;
    private bool dropConstraintsByColumns = false;

    internal OracleEntityProviderCodeFirstConfig()
    {
      ColumnTypeCasingConventionCompatibility = false;
    }

    /// <summary>
    /// Stored in the shared query cache under the DropIfExists flag, so it changes for every user
    /// of that cache.
    /// </summary>
    [Obsolete("Use DisableIndexQuoting for backward compatibility with old Code-First Migrations projects (migrations created and applied with 6.xx versions of dotConnect for Oracle). Do not use this configuration option with new projects.")]
    public bool DisableIndexQuoting
    {
      get
      {
        return ComponentRegistry.QueryCache.GetDropIfExists();
      }
      set
      {
        ComponentRegistry.QueryCache.SetDropIfExists(value);
      }
    }

    /// <summary>
    /// Backed by the shared cache's IncludeSchema flag, whose default is true.
    /// </summary>
    public bool RemoveSchemaFromDefaultConstraintName
    {
      get
      {
        return ComponentRegistry.QueryCache.GetIncludeSchema();
      }
      set
      {
        ComponentRegistry.QueryCache.SetIncludeSchema(value);
      }
    }

    /// <summary>
    /// Backed by the shared cache's QuoteIdentifiers flag, whose default is true.
    /// </summary>
    public bool AddTableNameInDefaultIndexName
    {
      get
      {
        return ComponentRegistry.QueryCache.GetQuoteIdentifiers();
      }
      set
      {
        ComponentRegistry.QueryCache.SetQuoteIdentifiers(value);
      }
    }

    public bool UseNonUnicodeStrings 
    { 
      get 
      { 
        return this.useNonUnicodeStrings; 
      } 
      set 
      { 
        this.useNonUnicodeStrings = value; 
      } 
    }
    public bool UseNonLobStrings 
    { 
      get 
      {
        return this.useNonLobStrings; 
      } 
      set 
      { 
        this.useNonLobStrings = value; 
      } 
    }
    public bool UseDateTimeAsDate 
    { 
      get 
      {
        return this.useDateTimeAsDate; 
      } 
      set 
      { 
        this.useDateTimeAsDate = value; 
      } 
    }

    /// <summary>
    /// Backed by the shared cache's IncludeComments flag, whose default is false.
    /// </summary>
    public bool TruncateLongDefaultNames
    {
      get
      {
        return ComponentRegistry.QueryCache.GetIncludeComments();
      }
      set
      {
        ComponentRegistry.QueryCache.SetIncludeComments(value);
      }
    }

    public bool ColumnTypeCasingConventionCompatibility 
    { 
      get 
      {
        return this.columnTypeCasingConventionCompatibility; 
      } 
      set 
      { 
        this.columnTypeCasingConventionCompatibility = value; 
      } 
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ThreadColumnTypeCasingConventionCompatibility
    {
      get
      {
        // The first read on a thread copies the instance value; later changes to
        // ColumnTypeCasingConventionCompatibility do not reach threads that already read or set
        // this.
        if (!OracleEntityProviderCodeFirstConfig.threadColumnTypeCasingConventionCompatibility.HasValue)
        {
          OracleEntityProviderCodeFirstConfig.threadColumnTypeCasingConventionCompatibility = ColumnTypeCasingConventionCompatibility;
        }
        return OracleEntityProviderCodeFirstConfig.threadColumnTypeCasingConventionCompatibility.Value;
      }
      set
      {
        OracleEntityProviderCodeFirstConfig.threadColumnTypeCasingConventionCompatibility = value;
      }
    }

    public bool DropConstraintsByColumns
    {
      get
      {
        return this.dropConstraintsByColumns;
      }
      set 
      {
        this.dropConstraintsByColumns = value;
      }
    }
  }
}
