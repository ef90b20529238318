using System.ComponentModel;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Configuration
{
  /// <summary>
  /// Contains runtime configuration settings for the query provider.
  /// </summary>
  public class OracleEntityProviderQueryConfig : DbEntityProviderConfig
  {
    internal OracleEntityProviderQueryConfig()
    {
    }

    /// <summary>
    /// Determines whether location string tailing wildcard symbols should be escaped.
    /// </summary>
    public bool NoEscapeLike
    {
      get { return ProviderSettings.QueryOptions.UseNullEscape(); }
      set { ProviderSettings.QueryOptions.UseNullEscape(value); }
    }
    
    public bool CaseInsensitiveLike
    {
      get { return ProviderSettings.QueryOptions.IsCaseInsensitiveLike(); }
      set { ProviderSettings.QueryOptions.IsCaseInsensitiveLike(value); }
    }
    
    public bool CaseInsensitiveComparison
    {
      get { return ProviderSettings.QueryOptions.IsCaseInsensitiveComparison(); }
      set { ProviderSettings.QueryOptions.IsCaseInsensitiveComparison(value); }
    }
    
    public bool UseCSharpNullComparisonBehavior
    {
      get { return ProviderSettings.QueryOptions.UseNullComparison(); }
      set { ProviderSettings.QueryOptions.UseNullComparison(value); }
    }

    /// <summary>
    /// Stored on this instance only, unlike the flags above that delegate to the shared provider
    /// settings.
    /// </summary>
    private bool advancedMetadataQuery = false;
    /// <summary>
    /// Determines whether metadata querying has advanced behavior.
    /// </summary>
    public bool AdvancedMetadataQuery
    {
      get { return advancedMetadataQuery; }
      set { advancedMetadataQuery = value; }
    }

    private TrueValueNumber trueValueNumber;
    /// <summary>
    /// Determines whether true value is represented as -1, 1 or as any value that is not false.
    /// </summary>
    public TrueValueNumber TrueValueNumber
    {
      get { return trueValueNumber; }
      set { trueValueNumber = value; }
    }
	
	/// <summary>
	/// Settings that define the behavior of OrderBy statement with null values.
	/// </summary>
	public OrderByNullBehavior OrderByNullBehavior
	{
	  // A null setting maps to Default, true to NullsFirst and false to NullsLast; the setter
	  // below writes the same mapping back.
	  get { return ProviderSettings.QueryOptions.NullsFirst.HasValue ? (ProviderSettings.QueryOptions.NullsFirst.Value ? OrderByNullBehavior.NullsFirst : OrderByNullBehavior.NullsLast) : OrderByNullBehavior.Default; }
	  set
	  {
		switch (value)
		{
		  case OrderByNullBehavior.NullsFirst:
			ProviderSettings.QueryOptions.NullsFirst = true;
			break;
		  case OrderByNullBehavior.NullsLast:
			ProviderSettings.QueryOptions.NullsFirst = false;
			break;
		  default:
			// Any value other than NullsFirst or NullsLast clears the setting to null, which reads
			// back as Default.
			ProviderSettings.QueryOptions.NullsFirst = null;
			break;
		}
	  }
	}

    #region Options

    /// <summary>
    /// Gets or sets the optimizations for the query provider.
    /// </summary>
    /// <value>The optimizations that should be applied for the query provider.</value>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public QueryOptimizations Optimizations
    {
      get { return ProviderSettings.QueryOptions.Optimizations(); }
      set { ProviderSettings.QueryOptions.Optimizations(value); }
    }

    #endregion
  }
}
