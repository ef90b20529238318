using System.Data.Entity.Spatial;

using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Spatials
{
  /// <summary>
  /// Provides spatial services support for storing Well-Known Text (WKT) spatial values in an Oracle database.
  /// </summary>
  /// <remarks>
  /// <para>
  /// You can use the <b>OracleWktSpatialServices</b> class to create or manipulate spatial values represented as Well-Known Text (WKT).
  /// </para>
  /// </remarks>
  public class OracleWktSpatialServices : EntityWktSpatialServices
  {
    #region Constructors

    private OracleWktSpatialServices()
    {
    }

    static OracleWktSpatialServices()
    {
      Instance = new OracleWktSpatialServices();
    }
    #endregion

    #region Properties

    private static OracleWktSpatialServices instance;

    /// <summary>
    /// Gets the singleton instance of the <see cref="OracleWktSpatialServices"/> type.
    /// </summary>
    public static OracleWktSpatialServices Instance
    {
      get { return instance; }
      private set { instance = value; }
    }

    #endregion

    #region Methods
    /// <summary>
    /// Creates a DbGeometry instance from Well-Known Text (WKT).
    /// </summary>
    /// <param name="providerValue">The provider value representing the geometry instance.</param>
    /// <returns>A DbGeometry instance.</returns>
    public static DbGeometry CreateGeometry(string providerValue)
    {
      // The text is stored as given; its SRID is always taken to be the configured default.
      return DbSpatialServices.CreateGeometry(Instance, providerValue);
    }
    /// <summary>
    /// Creates a DbGeography instance from Well-Known Text (WKT).
    /// </summary>
    /// <param name="providerValue">The provider value representing the geography instance.</param>
    /// <returns>A DbGeography instance.</returns>
    public static DbGeography CreateGeography(string providerValue)
    {
      return DbSpatialServices.CreateGeography(Instance, providerValue);
    }
    #endregion
  }
}
