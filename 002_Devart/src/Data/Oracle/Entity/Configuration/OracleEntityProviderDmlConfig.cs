/*
 * Exposes DML settings for the Oracle entity provider. The constructor also creates the
 * batch-update settings object, which callers can read but only this class can replace.
 */
namespace Devart.Data.Oracle.Entity.Configuration
{
  using Devart.Common.Entity;

  /// <summary>
  /// DML options. Most properties forward to the shared DML options, so setting them here changes
  /// global state; UseReturningClause is kept per instance and starts as true.
  /// </summary>
  public class OracleEntityProviderDmlConfig : DbEntityProviderConfig
  {
    private bool _UseReturningClause;
    private OracleEntityProviderBatchUpdateConfig _batchUpdates;

    internal OracleEntityProviderDmlConfig() 
    {
      UseReturningClause = true;
      BatchUpdates = new OracleEntityProviderBatchUpdateConfig();
    }

    #region public properties

    public bool ParametersAsLiterals
    {
      get { return ComponentRegistry.DmlOptions.ParametersAsLiterals; }
      set { ComponentRegistry.DmlOptions.ParametersAsLiterals = value; }
    }

    public InsertNullBehaviour InsertNullBehaviour
    {
      // Converts between the public InsertNullBehaviour enum and the Common.Entity one by casting,
      // so both enums must keep the same underlying values.
      get { return (InsertNullBehaviour)ComponentRegistry.DmlOptions.InsertNullBehaviour; }
      set { ComponentRegistry.DmlOptions.InsertNullBehaviour = (Common.Entity.InsertNullBehaviour)value; }
    }

    public bool ReuseParameters
    {
      get { return ComponentRegistry.DmlOptions.ReuseParameters; }
      set { ComponentRegistry.DmlOptions.ReuseParameters = value; }
    }

    public bool EmptyUpdates
    {
      get { return ComponentRegistry.DmlOptions.EmptyUpdates; }
      set { ComponentRegistry.DmlOptions.EmptyUpdates = value; }
    }

    /// <summary>
    /// OracleDmlBuilder reads this through OracleEntityProviderConfig.Instance.DmlOptions. When it
    /// is true, the generated returning block finds the affected row by ROWID instead of by key
    /// parameters.
    /// </summary>
    public bool UseReturningClause
    {
      get { return _UseReturningClause;}
      set{ _UseReturningClause = value;}
    }

    public OracleEntityProviderBatchUpdateConfig BatchUpdates
    {
      get { return _batchUpdates; }
      private set { _batchUpdates = value; }
    }

    #endregion
  }
}
