namespace Devart.Data.Oracle.Entity.Configuration
{
  using Devart.Common.Entity;

  /// <summary>
  /// DML options. Most properties forward to the shared type mapper, so setting them here changes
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
      get { return ComponentRegistry.TypeMapper.ParametersAsLiterals; }
      set { ComponentRegistry.TypeMapper.ParametersAsLiterals = value; }
    }

    public InsertNullBehaviour InsertNullBehaviour
    {
      get { return (InsertNullBehaviour)ComponentRegistry.TypeMapper.InsertNullBehaviour; }
      set { ComponentRegistry.TypeMapper.InsertNullBehaviour = (Common.Entity.InsertNullBehaviour)value; }
    }

    public bool ReuseParameters
    {
      get { return ComponentRegistry.TypeMapper.ReuseParameters; }
      set { ComponentRegistry.TypeMapper.ReuseParameters = value; }
    }

    public bool EmptyUpdates
    {
      get { return ComponentRegistry.TypeMapper.EmptyUpdates; }
      set { ComponentRegistry.TypeMapper.EmptyUpdates = value; }
    }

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
