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
      get { return ProviderSettings.f().a(); }
      set { ProviderSettings.f().a(value); }
    }
    
    public bool CaseInsensitiveLike
    {
      get { return ProviderSettings.f().b(); }
      set { ProviderSettings.f().b(value); }
    }
    
    public bool CaseInsensitiveComparison
    {
      get { return ProviderSettings.f().c(); }
      set { ProviderSettings.f().c(value); }
    }
    
    public bool UseCSharpNullComparisonBehavior
    {
      get { return ProviderSettings.f().d(); }
      set { ProviderSettings.f().d(value); }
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
	  get { return ProviderSettings.f().f().HasValue ? (ProviderSettings.f().f().Value ? OrderByNullBehavior.NullsFirst : OrderByNullBehavior.NullsLast) : OrderByNullBehavior.Default; }
	  set
	  {
		switch (value)
		{
		  case OrderByNullBehavior.NullsFirst:
			ProviderSettings.f().a((bool?)true);
			break;
		  case OrderByNullBehavior.NullsLast:
			ProviderSettings.f().a((bool?)false);
			break;
		  default:
			// Any value other than NullsFirst or NullsLast clears the setting to null, which reads
			// back as Default.
			ProviderSettings.f().a((bool?)null);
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
      // The getter and setter cast between QueryOptimizations and ConfigurationFlags, so both
      // enums must keep matching numeric values.
      get { return (QueryOptimizations)ProviderSettings.f().g(); }
      set { ProviderSettings.f().a((ConfigurationFlags)value); }
    }

    #endregion
  }
}
