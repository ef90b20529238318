/*
 * Exposes code-first settings for the Oracle provider as public properties backed by two kinds of
 * storage. DisableIndexQuoting, RemoveSchemaFromDefaultConstraintName,
 * AddTableNameInDefaultIndexName and TruncateLongDefaultNames forward to
 * ComponentRegistry.CodeFirstOptions. The string, date, casing and constraint switches live in
 * fields of this instance. ThreadColumnTypeCasingConventionCompatibility adds a per-thread value
 * that falls back to the instance setting the first time a thread reads it.
 */
using System;
using Devart.Common.Entity;
using System.ComponentModel;

namespace Devart.Data.Oracle.Entity.Configuration
{
  public class OracleEntityProviderCodeFirstConfig: DbEntityProviderConfig
  {
    /// <summary>
    /// Each thread has its own copy, starting as null; null means the thread has no value yet.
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
    /// Stored in the shared code-first options, so it changes for every user of them.
    /// </summary>
    [Obsolete("Use DisableIndexQuoting for backward compatibility with old Code-First Migrations projects (migrations created and applied with 6.xx versions of dotConnect for Oracle). Do not use this configuration option with new projects.")]
    public bool DisableIndexQuoting
    {
      get
      {
        return ComponentRegistry.CodeFirstOptions.GetDisableIndexQuoting();
      }
      set
      {
        ComponentRegistry.CodeFirstOptions.SetDisableIndexQuoting(value);
      }
    }

    /// <summary>
    /// Defaults to true.
    /// </summary>
    public bool RemoveSchemaFromDefaultConstraintName
    {
      get
      {
        return ComponentRegistry.CodeFirstOptions.GetRemoveSchemaFromDefaultConstraintName();
      }
      set
      {
        ComponentRegistry.CodeFirstOptions.SetRemoveSchemaFromDefaultConstraintName(value);
      }
    }

    /// <summary>
    /// Defaults to true.
    /// </summary>
    public bool AddTableNameInDefaultIndexName
    {
      get
      {
        return ComponentRegistry.CodeFirstOptions.GetAddTableNameInDefaultIndexName();
      }
      set
      {
        ComponentRegistry.CodeFirstOptions.SetAddTableNameInDefaultIndexName(value);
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
    /// Has no field of its own, so its value is not reset when a new config object is constructed.
    /// </summary>
    public bool TruncateLongDefaultNames
    {
      get
      {
        return ComponentRegistry.CodeFirstOptions.GetTruncateLongDefaultNames();
      }
      set
      {
        ComponentRegistry.CodeFirstOptions.SetTruncateLongDefaultNames(value);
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
      // On a thread's first read, when nothing is set, copies
      // ColumnTypeCasingConventionCompatibility from the instance being read and keeps it. This
      // thread then does not see later changes to that property until this setter is used. Because
      // the field is static, the cached value is shared by all config instances on the same
      // thread.
      get
      {
        if (!OracleEntityProviderCodeFirstConfig.threadColumnTypeCasingConventionCompatibility.HasValue)
        {
          OracleEntityProviderCodeFirstConfig.threadColumnTypeCasingConventionCompatibility = ColumnTypeCasingConventionCompatibility;
        }
        return OracleEntityProviderCodeFirstConfig.threadColumnTypeCasingConventionCompatibility.Value;
      }
      // Changes the value for the calling thread only; other threads keep their own.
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
