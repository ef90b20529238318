/*
 * Spatial services whose provider value is a WKT string; the EWKT services build on this class.
 * Text passes straight through in both directions: AsText returns the stored string, and
 * GeometryFromText and GeographyFromText store the given string without parsing it. SRIDs are not
 * in the text, so they are the ProviderSettings defaults, and a well-known value with any other
 * SRID is refused. Rows are read by WktSpatialDataReader and bound as DbType.String.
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
  /// Provides spatial services support for storing Well-Known Text (WKT) spatial values in a database.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class EntityWktSpatialServices : EntitySpatialServices
  {
    #region Constructors

    protected EntityWktSpatialServices()
    {
    }

    #endregion

    #region Overrides

    protected override DbSpatialDataReader CreateSpatialDataReader(System.Data.Common.DbDataReader fromReader, string manifestToken)
    {
      return new WktSpatialDataReader(fromReader, this, manifestToken);
    }

    internal override string SpatialServiceName
    {
      get { return "Well-Known Text (WKT) spatial service"; }
    }

    /// <summary>
    /// SQL transformation is requested using AsText and GeometryFromText. WKB comparison is off,
    /// and the SRID is passed as an explicit parameter.
    /// </summary>
    internal override bool SqlTransformationNeeded
    {
      get { return true; }
    }

    internal override string FromProviderValueAsSimpleValueEdmFunction
    {
      get { return "AsText"; }
    }

    internal override string SimpleValueToProviderValueEdmFunction
    {
      get { return "GeometryFromText"; }
    }

    internal override System.Data.DbType DbType
    {
      get { return System.Data.DbType.String; }
    }

    internal override bool UseWkbComparison
    {
      get { return false; }
    }

    internal override SpatialHandling SridValueHandling
    {
      get { return SpatialHandling.ExplicitParameter; }
    }
    #endregion

    #region Const protected methods

    /// <summary>
    /// Only string is a supported provider value.
    /// </summary>
    protected override bool ProviderValueTypeSupported(object providerValue)
    {
      return providerValue is string;
    }

    #endregion

    #region Public methods
    /// <summary>
    /// The provider value is the text itself, so it is returned without any SRID.
    /// </summary>
    public override String AsText(DbGeography geographyValue)
    {
      return (String)geographyValue.ProviderValue;
    }

    public override String AsText(DbGeometry geometryValue)
    {
      return (String)geometryValue.ProviderValue;
    }

    /// <summary>
    /// The text becomes the provider value unchanged, so its SRID comes from GetCoordinateSystemId
    /// and not from this call.
    /// </summary>
    public override DbGeometry GeometryFromText(String wellKnownText)
    {
      return GeometryFromProviderValue(wellKnownText);
    }

    public override DbGeography GeographyFromText(String wellKnownText)
    {
      return GeographyFromProviderValue(wellKnownText);
    }

    /// <summary>
    /// Always returns the configured default; the text is not inspected.
    /// </summary>
    public override int GetCoordinateSystemId(DbGeometry geometryValue)
    {
      return ProviderSettings.GetInstance().GetGeometryDefaultSrid();
    }

    public override int GetCoordinateSystemId(DbGeography geographyValue)
    {
      return ProviderSettings.GetInstance().GetGeographyDefaultSrid();
    }

    /// <summary>
    /// The stored text is paired with the configured default SRID, so the result always reports
    /// that default.
    /// </summary>
    public override DbGeometryWellKnownValue CreateWellKnownValue(DbGeometry geometryValue)
    {
      var wellKnownValue = new DbGeometryWellKnownValue
      {
        CoordinateSystemId = ProviderSettings.GetInstance().GetGeometryDefaultSrid(),
        WellKnownText = (string)geometryValue.ProviderValue
      };
      return wellKnownValue;
    }

    public override DbGeographyWellKnownValue CreateWellKnownValue(DbGeography geographyValue)
    {
      var wellKnownValue = new DbGeographyWellKnownValue
      {
        CoordinateSystemId = ProviderSettings.GetInstance().GetGeographyDefaultSrid(),
        WellKnownText = (string)geographyValue.ProviderValue
      };
      return wellKnownValue;
    }

    /// <summary>
    /// Any SRID other than the configured default is rejected; for example, a default of 0 with
    /// CoordinateSystemId 5 throws. After the check the SRID is dropped and only the text is
    /// stored.
    /// </summary>
    public override object CreateProviderValue(DbGeometryWellKnownValue wellKnownValue)
    {
      CheckCoordinateSystemId(wellKnownValue.CoordinateSystemId, ProviderSettings.GetInstance().GetGeometryDefaultSrid());
      return wellKnownValue.WellKnownText;
    }

    public override object CreateProviderValue(DbGeographyWellKnownValue wellKnownValue)
    {
      CheckCoordinateSystemId(wellKnownValue.CoordinateSystemId, ProviderSettings.GetInstance().GetGeographyDefaultSrid());
      return wellKnownValue.WellKnownText;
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
