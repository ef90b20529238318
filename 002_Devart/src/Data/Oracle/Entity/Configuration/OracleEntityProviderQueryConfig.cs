namespace Devart.Data.Oracle.Entity.Configuration
{
  using System.ComponentModel;
  using System.Data.Common;
  using Devart.Common.Entity;
  using Devart.Data.Oracle;
  using Devart.Common;

  /// <summary>
  /// This class is reserved for internal use and can be changed or removed without notice.
  /// </summary>
  public class OracleEntityProviderQueryConfig : DbEntityProviderConfig
  {
    /// <summary>
    /// Unlike most options in this class, this value and TrueValueNumber are kept on this object
    /// instead of the shared generation options.
    /// </summary>
    private bool advancedMetadataQuery;
    private TrueValueNumber trueValueNumber;

    internal OracleEntityProviderQueryConfig()
    {
    }

    /// <summary>
    /// This property is reserved for internal use and can be changed or removed without notice.
    /// </summary>
    public bool NoEscapeLike
    {
      // The LIKE and comparison options read and write the shared generation options each time, so
      // a change takes effect for every query generated afterwards.
      get { return ComponentRegistry.GenerationOptions.UseAliases(); }
      set { ComponentRegistry.GenerationOptions.UseAliases(value); }
    }

    /// <summary>
    /// This property is reserved for internal use and can be changed or removed without notice.
    /// </summary>
    public bool CaseInsensitiveLike
    {
      get { return ComponentRegistry.GenerationOptions.QuoteNames(); }
      set { ComponentRegistry.GenerationOptions.QuoteNames(value); }
    }

    /// <summary>
    /// This property is reserved for internal use and can be changed or removed without notice.
    /// </summary>
    public bool CaseInsensitiveComparison
    {
      get { return ComponentRegistry.GenerationOptions.Parameterized(); }
      set { ComponentRegistry.GenerationOptions.Parameterized(value); }
    }

    /// <summary>
    /// This property is reserved for internal use and can be changed or removed without notice.
    /// </summary>
    public bool UseCSharpNullComparisonBehavior
    {
      get { return ComponentRegistry.GenerationOptions.FullyQualified(); }
      set { ComponentRegistry.GenerationOptions.FullyQualified(value); }
    }

    /// <summary>
    /// This property is reserved for internal use and can be changed or removed without notice.
    /// </summary>
    public bool AdvancedMetadataQuery
    {
      get { return this.advancedMetadataQuery; }
      set { this.advancedMetadataQuery = value; }
    }

    /// <summary>
    /// This property is reserved for internal use and can be changed or removed without notice.
    /// </summary>
    public TrueValueNumber TrueValueNumber
    {
      get { return this.trueValueNumber; }
      set { this.trueValueNumber = value; }
    }

    /// <summary>
    /// This property is reserved for internal use and can be changed or removed without notice.
    /// </summary>
    public OrderByNullBehavior OrderByNullBehavior
    {
      // The stored value is a nullable flag: null maps to Default, true maps to NullsFirst and
      // false maps to NullsLast.
      get 
      { 
        // The option is read twice, so a change made between the two reads can make the result mix
        // the old and new values.
        if (ComponentRegistry.GenerationOptions.ReturnsNullable() == null)
          return OrderByNullBehavior.Default;
        if (ComponentRegistry.GenerationOptions.ReturnsNullable().Value)
          return OrderByNullBehavior.NullsFirst;
        return OrderByNullBehavior.NullsLast;
      }
      set 
      { 
        switch (value)
        {
          case OrderByNullBehavior.NullsFirst:
            ComponentRegistry.GenerationOptions.ReturnsNullable(true);
            break;
          case OrderByNullBehavior.NullsLast:
            ComponentRegistry.GenerationOptions.ReturnsNullable(false);
            break;
          // Any value other than NullsFirst or NullsLast, including Default and undefined enum
          // values, clears the flag to null.
          default:
            ComponentRegistry.GenerationOptions.ReturnsNullable(null);
            break;
        }
      }
    }

    /// <summary>
    /// This property is reserved for internal use and can be changed or removed without notice.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public QueryOptimizations Optimizations
    {
      // The cast in each direction assumes QueryOptimizations and OptionFlags share the same
      // numeric values.
      get { return (QueryOptimizations) ComponentRegistry.GenerationOptions.Flags(); }
      set { ComponentRegistry.GenerationOptions.Flags((OptionFlags)value); }
    }
  }
}
