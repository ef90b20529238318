/*
 * Spatial services whose provider value is a byte array holding WKB. The bytes carry no SRID here,
 * so SRIDs come from the ProviderSettings defaults. Every SRID lookup reports the configured
 * default, and creating a provider value from a well-known value fails unless its SRID equals that
 * default. Rows are read through WkbSpatialDataReader, and values are bound as DbType.Binary.
 * AsBinary and GeometryFromBinary are named for the SQL transformation this service requests.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Data.Entity.Spatial;
using System.Globalization;

using Devart.Common.Entity;

#endregion

namespace Devart.Common.Entity
{
  /// <summary>
  /// Provides spatial services support for storing Well-Known Binary (WKB) spatial values in a database.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class EntityWkbSpatialServices : EntityNoWktSpatialServices
  {
    #region Constructors

    protected EntityWkbSpatialServices()
    {
    }

    #endregion

    #region Overrides

    protected override DbSpatialDataReader CreateSpatialDataReader(System.Data.Common.DbDataReader fromReader, string manifestToken)
    {
      return new WkbSpatialDataReader(fromReader, this, manifestToken);
    }

    internal override string SpatialServiceName
    {
      get { return "Well-Known Binary (WKB) spatial service"; }
    }

    /// <summary>
    /// SQL transformation is requested, comparisons use WKB, and SRID handling is ExplicitParameter
    /// because no SRID is kept inside the bytes.
    /// </summary>
    internal override bool SqlTransformationNeeded
    {
      get { return true; }
    }

    internal override string FromProviderValueAsSimpleValueEdmFunction
    {
      get { return "AsBinary"; }
    }

    internal override string SimpleValueToProviderValueEdmFunction
    {
      get { return "GeometryFromBinary"; }
    }

    internal override System.Data.DbType DbType
    {
      get { return System.Data.DbType.Binary; }
    }

    internal override bool UseWkbComparison
    {
      get { return true; }
    }

    internal override SpatialHandling SridValueHandling
    {
      get { return SpatialHandling.ExplicitParameter; }
    }
    #endregion

    #region Const protected methods

    /// <summary>
    /// Only byte[] is a supported provider value; a string or any other type returns false.
    /// </summary>
    protected override bool ProviderValueTypeSupported(object providerValue)
    {
      return providerValue is Byte[];
    }

    #endregion

    #region Public methods

    /// <summary>
    /// The provider value already is the WKB, so it is cast and returned without conversion.
    /// </summary>
    public override Byte[] AsBinary(DbGeography geographyValue)
    {
      return (Byte[])geographyValue.ProviderValue;
    }

    public override Byte[] AsBinary(DbGeometry geometryValue)
    {
      return (Byte[])geometryValue.ProviderValue;
    }

    /// <summary>
    /// The bytes become the provider value directly, with no parsing and no SRID.
    /// </summary>
    public override DbGeometry GeometryFromBinary(Byte[] wellKnownBinary)
    {
      return GeometryFromProviderValue((byte[])(wellKnownBinary));
    }

    public override DbGeography GeographyFromBinary(Byte[] wellKnownBinary)
    {
      return GeographyFromProviderValue((byte[])(wellKnownBinary));
    }

    /// <summary>
    /// Always returns the configured geography default, whatever the bytes hold.
    /// </summary>
    public override int GetCoordinateSystemId(DbGeography geographyValue)
    {
      return ProviderSettings.GetInstance().GetGeographyDefaultSrid();
    }

    public override int GetCoordinateSystemId(DbGeometry geometryValue)
    {
      return ProviderSettings.GetInstance().GetGeometryDefaultSrid();
    }

    /// <summary>
    /// The stored bytes are paired with the configured default SRID; WellKnownText is left unset.
    /// </summary>
    public override DbGeometryWellKnownValue CreateWellKnownValue(DbGeometry geometryValue)
    {
      var wellKnownValue = new DbGeometryWellKnownValue
      {
        CoordinateSystemId = ProviderSettings.GetInstance().GetGeometryDefaultSrid(),
        WellKnownBinary = (Byte[])geometryValue.ProviderValue
      };
      return wellKnownValue;
    }

    public override DbGeographyWellKnownValue CreateWellKnownValue(DbGeography geographyValue)
    {
      var wellKnownValue = new DbGeographyWellKnownValue
      {
        CoordinateSystemId = ProviderSettings.GetInstance().GetGeographyDefaultSrid(),
        WellKnownBinary = (Byte[])geographyValue.ProviderValue
      };
      return wellKnownValue;
    }

    /// <summary>
    /// The incoming SRID must equal the configured geometry default. For example, a default of 0
    /// and CoordinateSystemId 5 throws "CoordinateSystemId 0 waiting, but 5 found." Only the WKB is
    /// kept.
    /// </summary>
    public override object CreateProviderValue(DbGeometryWellKnownValue wellKnownValue)
    {
      CheckCoordinateSystemId(wellKnownValue.CoordinateSystemId, ProviderSettings.GetInstance().GetGeometryDefaultSrid());
      return wellKnownValue.WellKnownBinary;
    }
    public override object CreateProviderValue(DbGeographyWellKnownValue wellKnownValue)
    {
      CheckCoordinateSystemId(wellKnownValue.CoordinateSystemId, ProviderSettings.GetInstance().GetGeographyDefaultSrid());
      return wellKnownValue.WellKnownBinary;
    }

    /// <summary>
    /// The message places the expected SRID first and the found one second.
    /// </summary>
    private static void CheckCoordinateSystemId(int srid, int expectedSrid)
    {
      if (srid != expectedSrid)
        throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "CoordinateSystemId {0} waiting, but {1} found.", expectedSrid, srid));
    }
    #endregion
  }
}
