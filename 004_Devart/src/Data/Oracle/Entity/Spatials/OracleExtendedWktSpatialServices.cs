using System.Data.Entity.Spatial;

using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Spatials
{
  /// <summary>
  /// Provides spatial services support for storing Extended Well-Known Text (EWKT) spatial values in an Oracle database.
  /// </summary>
  /// <remarks>
  /// <para>
  /// You can use the <b>OracleExtendedWktSpatialServices</b> class to create or manipulate spatial values represented as Extended Well-Known Text (EWKT).
  /// </para>
  /// </remarks>
  public class OracleExtendedWktSpatialServices : EntityExtendedWktSpatialServices
  {
    #region Constructors

    /// <summary>
    /// Private so that Instance is the only instance; the static constructor creates it once per
    /// application domain.
    /// </summary>
    private OracleExtendedWktSpatialServices()
    {
    }

    static OracleExtendedWktSpatialServices()
    {
      Instance = new OracleExtendedWktSpatialServices();
    }
    #endregion

    #region Properties

    private static OracleExtendedWktSpatialServices instance;

    /// <summary>
    /// Gets the singleton instance of the <see cref="OracleExtendedWktSpatialServices"/> type.
    /// </summary>
    public static OracleExtendedWktSpatialServices Instance
    {
      get { return instance; }
      private set { instance = value; }
    }

    #endregion

    #region Methods
    /// <summary>
    /// Creates a DbGeometry instance from Extended Well-Known Text (EWKT).
    /// </summary>
    /// <param name="providerValue">The provider value representing the geometry instance.</param>
    /// <returns>A DbGeometry instance.</returns>
    public static DbGeometry CreateGeometry(string providerValue)
    {
      // The string must already be EWKT, for example "SRID=4326;POINT(1 2)"; parsing happens
      // later, when the SRID or text is requested.
      return DbSpatialServices.CreateGeometry(Instance, providerValue);
    }
    /// <summary>
    /// Creates a DbGeography instance from Extended Well-Known Text (EWKT).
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
