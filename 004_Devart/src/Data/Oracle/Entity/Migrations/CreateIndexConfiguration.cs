namespace Devart.Data.Oracle.Entity.Migrations
{
  using System.ComponentModel;
  using System.Data.Entity.Migrations.Model;

  using Devart.Common.Entity.Migrations;
  using Devart.Data.Oracle.Entity.Configuration;

  /// <summary>
  /// <c>CreateIndexConfiguration</c> represents migration configuration of CREATE INDEX operations for Oracle Entity Framework Provider.
  /// </summary>
  public class OracleCreateIndexConfiguration : OperationConfiguration
  {
    private bool isBitmap;
    private bool reversed;
    private bool unsorted;
    private bool unlogged;
    private string expression;
    private string tablespace;
    private CtxIndexType ctxIndexType;
    private string ctxIndexSet;
    private string ctxIndexSetColumns;
    private string ctxParameters;

    /// <summary>
    /// Initializes a new instance of the <c>CreateIndexConfiguration</c> class.
    /// </summary>
    public OracleCreateIndexConfiguration()
    {
      // The default tablespace comes from the provider-wide index settings, so it is read when the
      // object is constructed, not when the script is generated.
      this.Tablespace = OracleEntityProviderConfig.Instance.DatabaseScript.Index.Tablespace;
    }

    /// <summary>
    /// The index will be bitmap.
    /// </summary>
    /// <remarks>
    /// If this property is <c>true</c>, a bitmap index will be created.
    /// </remarks>
    public bool IsBitmap
    {
      get { return isBitmap; }
      set { isBitmap = value; }
    }

    /// <summary>
    /// The index will be reversed.
    /// </summary>
    /// <remarks>
    /// Reversed indexes reverse each byte in indexed columns, making the new
    /// pseudo-value more suitable for use as a sequence primary key. All inserts
    /// spread evenly over the whole index range.
    /// </remarks>
    public bool Reversed
    {
      get { return reversed; }
      set { reversed = value; }
    }

    /// <summary>
    /// The order of rows is not respected.
    /// </summary>
    /// <remarks>
    /// If sorting is not important, or the order of retrieved rows is
    /// different from the order of rows in a table, the <c>UNSORTED</c> clause
    /// can be used for performance gain.
    /// </remarks>
    public bool Unsorted
    {
      get { return unsorted; }
      set { unsorted = value; }
    }

    /// <summary>
    /// The index not be logged.
    /// </summary>
    public bool Unlogged
    {
      get { return unlogged; }
      set { unlogged = value; }
    }

    /// <summary>
    /// The function-based index expression.
    /// </summary>
    public string Expression
    {
      get { return expression; }
      set { expression = value; }
    }

    /// <summary>
    /// The tablespace of an index.
    /// </summary>
    public string Tablespace
    {
      get { return tablespace; }
      set { tablespace = value; }
    }

    /// <summary>
    /// The CTX index type.
    /// </summary>
    public CtxIndexType CtxIndexType
    {
      get { return ctxIndexType; }
      set { ctxIndexType = value; }
    }

    /// <summary>
    /// The CTX secondary index class.
    /// </summary>
    public string CtxIndexSet
    {
      get { return ctxIndexSet; }
      set { ctxIndexSet = value; }
    }

    /// <summary>
    /// The auxiliary column.
    /// </summary>
    public string CtxIndexSetColumns
    {
      get { return ctxIndexSetColumns; }
      set { ctxIndexSetColumns = value; }
    }

    /// <summary>
    /// The parameters for the domain index creation.
    /// </summary>
    public string CtxParameters
    {
      get { return ctxParameters; }
      set { ctxParameters = value; }
    }
  }

  /// <summary>
  /// <c>CreateIndexConfiguration</c> represents migration configuration of CREATE INDEX operations for Oracle Entity Framework Provider.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class CreateIndexConfiguration : OracleCreateIndexConfiguration
  {
    /// <summary>
    /// Initializes a new instance of the <c>CreateIndexConfiguration</c> class.
    /// </summary>
    public CreateIndexConfiguration()
      : base()
    {
    }
  }

  /// <summary>
  /// This builds a CREATE INDEX configuration from the anonymous arguments of a migration
  /// operation.
  /// </summary>
  internal static class CreateIndexConfigurationBuilder
  {
    internal static OracleCreateIndexConfiguration ReadCreateIndexConfiguration(this MigrationOperation operation)
    {
      OracleCreateIndexConfiguration configuration = new OracleCreateIndexConfiguration();
      if (!MigrationOperationExtensions.HasAnonymousArguments(operation))
        return configuration;

      // operationName is always null here, so the prefixed lookups in GetPrefixedBool,
      // GetPrefixedString and GetConfigurationValue fall back to the unprefixed argument names.
      string operationName = null;

      configuration.IsBitmap = MigrationOperationExtensions.GetPrefixedBool(operation, operationName, "IsBitmap", configuration.IsBitmap);
      configuration.Reversed = MigrationOperationExtensions.GetPrefixedBool(operation, operationName, "Reversed", configuration.Reversed);
      configuration.Unsorted = MigrationOperationExtensions.GetPrefixedBool(operation, operationName, "Unsorted", configuration.Unsorted);
      configuration.Unlogged = MigrationOperationExtensions.GetPrefixedBool(operation, operationName, "Unlogged", configuration.Unlogged);
      configuration.Expression = MigrationOperationExtensions.GetPrefixedString(operation, operationName, "Expression", configuration.Expression);
      // If no Tablespace argument is supplied, the tablespace from the provider index settings,
      // set in the constructor, is kept.
      configuration.Tablespace = MigrationOperationExtensions.GetPrefixedString(operation, operationName, "Tablespace", configuration.Tablespace);
      // CtxIndexType is an enum, so it goes through GetConfigurationValue, which casts the raw
      // argument, rather than through the bool or string helpers.
      configuration.CtxIndexType = GetConfigurationValue(operation, operationName, configuration.CtxIndexType);
      configuration.CtxIndexSet = MigrationOperationExtensions.GetPrefixedString(operation, operationName, "CtxIndexSet", configuration.CtxIndexSet);
      configuration.CtxIndexSetColumns = MigrationOperationExtensions.GetPrefixedString(operation, operationName, "CtxIndexSetColumns", configuration.CtxIndexSetColumns);
      configuration.CtxParameters = MigrationOperationExtensions.GetPrefixedString(operation, operationName, "CtxParameters", configuration.CtxParameters);

      return configuration;
    }

    /// <summary>
    /// A prefixed argument, named operationName followed by "CtxIndexType", takes precedence over
    /// the plain "CtxIndexType" argument. If neither is present, the value passed in is returned.
    /// </summary>
    private static CtxIndexType GetConfigurationValue(MigrationOperation operation, string operationName, CtxIndexType value)
    {
      if (!string.IsNullOrEmpty(operationName))
      {
        string name = operationName + "CtxIndexType";
        if (MigrationOperationExtensions.HasAnonymousArgument(operation, name))
          return (CtxIndexType)MigrationOperationExtensions.GetArgument(operation, name);
      }
      if (!MigrationOperationExtensions.HasAnonymousArgument(operation, "CtxIndexType"))
        return value;
      return (CtxIndexType)MigrationOperationExtensions.GetArgument(operation, "CtxIndexType");
    }
  }
}
