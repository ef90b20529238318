/*
 * Oracle spatial services whose provider value is an OracleObject of type MDSYS.SDO_GEOMETRY,
 * exposed as a singleton built in the static constructor. The public factory methods wrap such
 * objects into DbGeometry or DbGeography through that instance. Queries on a value (SRID, type
 * name, dimension) share one path: cast ProviderValue to OracleObject, call EnsureProviderValue
 * and then CheckProviderValueType, then read the SDO_SRID or SDO_GTYPE attribute. Type names and
 * dimensions are derived from SDO_GTYPE through GeometryTypeTable, and OracleEntityProviderConfig
 * chooses the name format.
 */
#region Using Directives

using System;
using System.Data.Entity.Spatial;
using System.Globalization;

using Devart.Common.Entity;
using Devart.Data.Oracle.Entity.Configuration;

#endregion

namespace Devart.Data.Oracle.Entity.Spatials
{
  /// <summary>
  /// Provides spatial services for storing Spatial spatial values in an Oracle database.
  /// </summary>
  /// <remarks>
  /// <para>
  /// You can use the <b>OracleObjectSpatialServices</b> class to create or manipulate spatial values represented as Spatial.
  /// </para>
  /// </remarks>
  public class OracleObjectSpatialServices : EntityDefaultValueSpatialServices
  {
    #region Constructors

    private OracleObjectSpatialServices()
    {
    }

    /// <summary>
    /// The static constructor runs before any static member is used, so CreateGeometry and
    /// CreateGeography always find Instance set.
    /// </summary>
    static OracleObjectSpatialServices()
    {
      Instance = new OracleObjectSpatialServices();
    }
    #endregion

    #region Properties

    private static OracleObjectSpatialServices instance;

    /// <summary>
    /// Gets the singleton instance of the <see cref="OracleObjectSpatialServices"/> type.
    /// </summary>
    public static OracleObjectSpatialServices Instance
    {
      get { return instance; }
      private set { instance = value; }
    }

    #endregion

    #region Methods
    /// <summary>
    /// Creates a DbGeometry instance from Spatial.
    /// </summary>
    /// <param name="providerValue">The provider value representing the geometry instance.</param>
    /// <returns>A DbGeometry instance.</returns>
    public static DbGeometry CreateGeometry(OracleObject providerValue)
    {
      return DbSpatialServices.CreateGeometry(Instance, providerValue);
    }
    /// <summary>
    /// Creates a DbGeography instance from Spatial.
    /// </summary>
    /// <param name="providerValue">The provider value representing the geography instance.</param>
    /// <returns>A DbGeography instance.</returns>
    public static DbGeography CreateGeography(OracleObject providerValue)
    {
      return DbSpatialServices.CreateGeography(Instance, providerValue);
    }
    #endregion

    #region Overrides

    internal override string SpatialServiceName
    {
      get { return "OracleObject spatial service"; }
    }

    /// <summary>
    /// Provider values are bound as DbType.Object, since they are Oracle objects rather than text
    /// or bytes.
    /// </summary>
    internal override System.Data.DbType DbType
    {
      get { return System.Data.DbType.Object; }
    }

    /// <summary>
    /// Overrides the base class, where reading this property throws.
    /// </summary>
    internal override bool UseWkbComparison
    {
      get { return true; }
    }

    /// <summary>
    /// The base check runs before the cast to OracleObject. After it, only the object type name
    /// MDSYS.SDO_GEOMETRY is accepted; any other name throws InvalidOperationException, and the
    /// message includes that name.
    /// </summary>
    protected override void CheckProviderValueType(object providerValue)
    {
      base.CheckProviderValueType(providerValue);

      OracleObject oracleObject = (OracleObject)providerValue;
      if (oracleObject.ObjectType.Name != "MDSYS.SDO_GEOMETRY")
        throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "{0} provider value checking failed. Unexpected Oracle object type '{1}'.", SpatialServiceName, oracleObject.ObjectType.Name));
    }

    protected override bool ProviderValueTypeSupported(object providerValue)
    {
      return providerValue is OracleObject;
    }

    /// <summary>
    /// A null reference, a value that is not an OracleObject, and an OracleObject whose IsNull is
    /// true all count as null.
    /// </summary>
    protected override bool ProviderValueTypeIsNull(object providerValue)
    {
      OracleObject sdoGeometry = providerValue as OracleObject;
      return sdoGeometry == null || sdoGeometry.IsNull;
    }

    /// <summary>
    /// The SRID lives inside the Oracle object itself, in its SDO_SRID attribute, which GetSdoSrid
    /// reads.
    /// </summary>
    internal override SpatialHandling SridValueHandling
    {
      get { return SpatialHandling.ProviderObject; }
    }

    /// <summary>
    /// The 'as' cast gives null for a provider value of any other type, and that null is handed to
    /// GetSdoSrid as is.
    /// </summary>
    public override int GetCoordinateSystemId(DbGeography geographyValue)
    {
      return GetSdoSrid(geographyValue.ProviderValue as OracleObject);
    }

    public override int GetCoordinateSystemId(DbGeometry geometryValue)
    {
      return GetSdoSrid(geometryValue.ProviderValue as OracleObject);
    }

    /// <summary>
    /// A missing or DBNull SDO_SRID attribute yields 0; otherwise the attribute is converted to
    /// int, so a stored 5 gives 5.
    /// </summary>
    private int GetSdoSrid(OracleObject providerValueObject)
    {
      EnsureProviderValue(providerValueObject);
      CheckProviderValueType(providerValueObject);

      object sdoSrid = providerValueObject["SDO_SRID"];
      if (sdoSrid == null || sdoSrid == DBNull.Value)
        return 0;

      return Convert.ToInt32(sdoSrid);
    }

    public override string GetSpatialTypeName(DbGeography geographyValue)
    {
      return GetSpatialTypeName(geographyValue.ProviderValue as OracleObject);
    }

    public override string GetSpatialTypeName(DbGeometry geometryValue)
    {
      return GetSpatialTypeName(geometryValue.ProviderValue as OracleObject);
    }

    private string GetSpatialTypeName(OracleObject providerValueObject)
    {
      EnsureProviderValue(providerValueObject);
      CheckProviderValueType(providerValueObject);

      // The configured representation picks the format. OracleNumeric returns the raw GTYPE as an
      // invariant string, so a GTYPE of 7 gives "7". The other two map the number through
      // GeometryTypeTable.ToGeometryType to an Oracle name or an OpenGIS name. Any other setting
      // throws the not-supported exception.
      switch (OracleEntityProviderConfig.Instance.SpatialOptions.SpatialTypeNameRepresentation)
      {
        case SpatialTypeNameRepresentation.OracleNumeric:
          return GetTypeNumber(providerValueObject).ToString(CultureInfo.InvariantCulture);
        case SpatialTypeNameRepresentation.OracleTypeName:
          return GeometryTypeTable.GetOracleTypeName(GeometryTypeTable.ToGeometryType(GetTypeNumber(providerValueObject)));
        case SpatialTypeNameRepresentation.OpenGisCompatibleName:
          return GeometryTypeTable.GetGisTypeName(GeometryTypeTable.ToGeometryType(GetTypeNumber(providerValueObject)));
        default:
          throw CreateNotSupportedException();
      }
    }

    /// <summary>
    /// A null or DBNull SDO_GTYPE throws InvalidOperationException, so type names and dimensions
    /// never fall back to a default.
    /// </summary>
    private int GetTypeNumber(OracleObject providerValueObject)
    {
      object sdoGType = providerValueObject["SDO_GTYPE"];
      if (sdoGType == null || sdoGType == DBNull.Value)
        throw new InvalidOperationException("Unexpected NULL GTYPE value in Oracle object.");

      return Convert.ToInt32(sdoGType);
    }

    public override int GetDimension(DbGeography geographyValue)
    {
      return GetDimensionality(geographyValue.ProviderValue as OracleObject);
    }

    public override int GetDimension(DbGeometry geometryValue)
    {
      return GetDimensionality(geometryValue.ProviderValue as OracleObject);
    }

    /// <summary>
    /// The result is GeometryTypeTable.GetTypeCode of the geometry type derived from SDO_GTYPE, so
    /// a missing GTYPE fails here just as in GetTypeNumber.
    /// </summary>
    private int GetDimensionality(OracleObject providerValueObject)
    {
      EnsureProviderValue(providerValueObject);
      CheckProviderValueType(providerValueObject);

      return GeometryTypeTable.GetTypeCode(GeometryTypeTable.ToGeometryType(GetTypeNumber(providerValueObject)));
    }
    #endregion
  }
}
