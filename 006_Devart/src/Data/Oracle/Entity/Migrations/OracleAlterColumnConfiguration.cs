namespace Devart.Data.Oracle.Entity.Migrations
{
  using Devart.Common.Entity.Migrations;

  /// <summary>
  /// Extends the add column options with flags for altering a column; the constructor sets their
  /// defaults.
  /// </summary>
  public class OracleAlterColumnConfiguration : OracleAddColumnConfiguration
  {
    private bool lobModificationAllowed;
    private bool dataTypeAlteringEnabled;
    private bool defaultValueAlteringEnabled;
    private bool nullableAlteringEnabled;
    private bool errorCatchingForNullableAltering;

    public OracleAlterColumnConfiguration()
    {
      // LOB modification is the only flag off by default; the factory depends on these values as
      // fallbacks.
      this.LobModificationAllowed = false;
      this.DataTypeAlteringEnabled = true;
      this.DefaultValueAlteringEnabled = true;
      this.NullableAlteringEnabled = true;
      this.ErrorCatchingForNullableAltering = true;
    }

    /// <summary>
    /// Gets or sets flag specifying whether lob data type(Blob, Clob, NClob) modification is allowed.
    /// Direct lob data type modification through ALTER without their recreation is not recommended by Oracle.
    /// </summary>
    /// <value>The flag to allow lob data type modification</value>
    /// <remarks>Direct lob data type modification is not recommended by Oracle. Preserve this value as false.</remarks>    
    public bool LobModificationAllowed
    {
      get
      {
        return this.lobModificationAllowed;
      }
      set
      {
        this.lobModificationAllowed = value;
      }
    }

    /// <summary>
    /// Gets or sets flag specifying whether data type modification is enabled. 
    /// Direct data type modification through ALTER is not recommended by Oracle.
    /// </summary>
    /// <value>The flag to enable modification data type through ALTER</value>
    /// <remarks>Direct data type modification of all types is not recommended by Oracle. Preserve this value as false if you don't want to change data type explicitly.</remarks>        
    public bool DataTypeAlteringEnabled
    {
      get
      {
        return this.dataTypeAlteringEnabled;
      }
      set
      {
        this.dataTypeAlteringEnabled = value;
      }
    }

    /// <summary>
    /// Gets or sets flag specifying whether default value modification is enabled
    /// </summary>
    /// <value>The flag to enable modification for default value</value>
    public bool DefaultValueAlteringEnabled
    {
      get
      {
        return this.defaultValueAlteringEnabled;
      }
      set
      {
        this.defaultValueAlteringEnabled = value;
      }
    }

    /// <summary>
    /// Gets or sets flag specifying whether nullable attribute modification is enabled.
    /// Direct nullable attribute modification through ALTER is not recommended by Oracle.
    /// </summary>
    /// <value>The flag to enable modification for column nullable attribute</value>
    /// <remarks>Direct nullable attribute modification overwrite not null constraint in Oracle which is not recommended. Preserve this value as false if you don't want to change not null attribute explicitly.</remarks>
    public bool NullableAlteringEnabled
    {
      get
      {
        return this.nullableAlteringEnabled;
      }
      set
      {
        this.nullableAlteringEnabled = value;
      }
    }

    /// <summary>
    /// Gets or sets flag specifying whether error catching for nullable attribute modification is enabled.
    /// </summary>
    /// <value>The flag to catch and ignore errors related with nullable attribute modification</value>    
    public bool ErrorCatchingForNullableAltering
    {
      get
      {
        return this.errorCatchingForNullableAltering;
      }
      set
      {
        this.errorCatchingForNullableAltering = value;
      }
    }
  }
}
