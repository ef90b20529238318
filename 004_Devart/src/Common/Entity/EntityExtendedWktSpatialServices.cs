/*
 * Spatial services whose provider value is an EWKT string such as "SRID=5;POINT(1 2)". They keep
 * the WKT string handling of the base class but carry the SRID inside the text. Building, parsing
 * and SRID lookups all go through ExtendedWktConverter. ConvertToDbValue strips the SRID prefix
 * before a value goes to the database, and AsExtendedText and SpatialFromExtendedText are named
 * for the extended-value conversions.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Data.Entity.Spatial;

using Devart.Common.Entity;

#endregion

namespace Devart.Common.Entity
{
  /// <summary>
  /// Provides spatial services support for storing Extended Well-Known Text (EWKT) spatial values in a database.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class EntityExtendedWktSpatialServices : EntityWktSpatialServices
  {
    #region Constructors

    protected EntityExtendedWktSpatialServices()
    {
    }

    #endregion

    #region Overrides

    internal override string SpatialServiceName
    {
      get { return "Extended Well-Known Text (EWKT) spatial service"; }
    }

    internal override string FromProviderValueAsSimpleValueEdmFunction
    {
      get { return "AsText"; }
    }

    internal override string FromProviderValueAsExtendedValueEdmFunction
    {
      get { return "AsExtendedText"; }
    }

    internal override string ExtendedValueToProviderValueEdmFunction
    {
      get { return "SpatialFromExtendedText"; }
    }

    internal override SpatialHandling SridValueHandling
    {
      get { return SpatialHandling.EmbeddedInText; }
    }

    /// <summary>
    /// Null passes through as null. Any other value must pass CheckProviderValueType before the
    /// string cast. The prefix is then dropped, so "SRID=5;POINT(1 2)" becomes "POINT(1 2)", while
    /// text with no prefix is returned whole.
    /// </summary>
    protected internal override object ConvertToDbValue(object spatialValue)
    {
      if (spatialValue == null)
        return null;

      CheckProviderValueType(spatialValue);
      return ExtendedWktConverter.ToWellKnownText((string)spatialValue);
    }

    #endregion

    #region Public methods

    /// <summary>
    /// When the geography default-SRID setting is on, the configured default is returned even if
    /// the text carries its own SRID. When it is off, the prefix is parsed, and text without one
    /// throws.
    /// </summary>
    public override int GetCoordinateSystemId(DbGeography geographyValue)
    {
      return ExtendedWktConverter.GetGeographyCoordinateSystemId((string)geographyValue.ProviderValue);
    }

    public override int GetCoordinateSystemId(DbGeometry geometryValue)
    {
      return ExtendedWktConverter.GetGeometryCoordinateSystemId((string)geometryValue.ProviderValue);
    }

    /// <summary>
    /// Unlike GetCoordinateSystemId, a prefix present in the text wins here. The configured default
    /// is used only when the prefix is missing and the default-SRID setting is on; with the setting
    /// off, a missing prefix throws.
    /// </summary>
    public override DbGeometryWellKnownValue CreateWellKnownValue(DbGeometry geometryValue)
    {
      int srid;
      string wkt;
      ExtendedWktConverter.ParseGeometryEwkt((string)geometryValue.ProviderValue, out srid, out wkt);

      return new DbGeometryWellKnownValue { CoordinateSystemId = srid, WellKnownText = wkt };
    }

    public override DbGeographyWellKnownValue CreateWellKnownValue(DbGeography geographyValue)
    {
      int srid;
      string wkt;
      ExtendedWktConverter.ParseGeographyEwkt((string)geographyValue.ProviderValue, out srid, out wkt);

      return new DbGeographyWellKnownValue { CoordinateSystemId = srid, WellKnownText = wkt };
    }

    /// <summary>
    /// The SRID is written in invariant culture ahead of the text, so SRID 5 and "POINT(1 2)" give
    /// "SRID=5;POINT(1 2)".
    /// </summary>
    public override object CreateProviderValue(DbGeometryWellKnownValue wellKnownValue)
    {
      return ExtendedWktConverter.BuildEwkt((int)wellKnownValue.CoordinateSystemId, wellKnownValue.WellKnownText);
    }

    public override object CreateProviderValue(DbGeographyWellKnownValue wellKnownValue)
    {
      return ExtendedWktConverter.BuildEwkt((int)wellKnownValue.CoordinateSystemId, wellKnownValue.WellKnownText);
    }

    /// <summary>
    /// An empty string is rejected with ArgumentNullException, the same as null.
    /// </summary>
    public override DbGeometry GeometryFromText(String wellKnownText, int coordinateSystemId)
    {
      if (String.IsNullOrEmpty(wellKnownText))
        throw new ArgumentNullException("wellKnownText");

      string extendedWkt = ExtendedWktConverter.BuildEwkt(coordinateSystemId, wellKnownText);
      return DbSpatialServices.CreateGeometry(this, extendedWkt);
    }

    public override DbGeography GeographyFromText(String wellKnownText, int coordinateSystemId)
    {
      if (String.IsNullOrEmpty(wellKnownText))
        throw new ArgumentNullException("wellKnownText");

      string extendedWkt = ExtendedWktConverter.BuildEwkt(coordinateSystemId, wellKnownText);
      return DbSpatialServices.CreateGeography(this, extendedWkt);
    }

    #endregion
  }
}
