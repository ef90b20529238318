using System.Data.Entity.Spatial;

using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Spatials
{
  /// <summary>
  /// Provides spatial services support for storing Well-Known Binary (WKB) spatial values in an Oracle database.
  /// </summary>
  /// <remarks>
  /// <para>
  /// You can use the <b>OracleWkbSpatialServices</b> class to create or manipulate spatial values represented as Well-Known Binary (WKB).
  /// </para>
  /// </remarks>
  public class OracleWkbSpatialServices : EntityWkbSpatialServices
  {
    #region Constructors

    private OracleWkbSpatialServices()
    {
    }

    static OracleWkbSpatialServices()
    {
      Instance = new OracleWkbSpatialServices();
    }
    #endregion

    #region Properties

    private static OracleWkbSpatialServices instance;

    /// <summary>
    /// Gets the singleton instance of the <see cref="OracleWkbSpatialServices"/> type.
    /// </summary>
    public static OracleWkbSpatialServices Instance
    {
      get { return instance; }
      private set { instance = value; }
    }

    #endregion

    #region Methods
    /// <summary>
    /// Creates a DbGeometry instance from Well-Known Binary (WKB).
    /// </summary>
    /// <param name="providerValue">The provider value representing the geometry instance.</param>
    /// <returns>A DbGeometry instance.</returns>
    public static DbGeometry CreateGeometry(byte[] providerValue)
    {
      // The bytes are wrapped as they are; the WKB is not validated when the value is created.
      return DbSpatialServices.CreateGeometry(Instance, providerValue);
    }
    /// <summary>
    /// Creates a DbGeography instance from Well-Known Binary (WKB).
    /// </summary>
    /// <param name="providerValue">The provider value representing the geography instance.</param>
    /// <returns>A DbGeography instance.</returns>
    public static DbGeography CreateGeography(byte[] providerValue)
    {
      return DbSpatialServices.CreateGeography(Instance, providerValue);
    }
    #endregion
  }
}
