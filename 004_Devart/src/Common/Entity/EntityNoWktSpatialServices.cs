/*
 * Spatial services for storage formats with no text support. The only text accepted is the EMPTY
 * literal of one of seven shape kinds. Each such literal becomes a fixed nine-byte array, which is
 * wrapped through DbSpatialServices. Any other text, including null, ends in the exception from
 * CreateNotSupportedException.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Data.Entity.Spatial;

#pragma warning disable 612

#endregion

namespace Devart.Common.Entity
{
  /// <summary>
  /// Provides spatial services support for storing spatial values without WKT support in a database.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class EntityNoWktSpatialServices : EntitySpatialServices
  {
    #region Constructors

    protected EntityNoWktSpatialServices()
    {
    }

    #endregion

    #region Public methods

    public override DbGeometry GeometryFromText(string wellKnownText)
    {
      return DbSpatialServices.CreateGeometry(this, CreateEmptyValue(wellKnownText));
    }

    public override DbGeography GeographyFromText(string wellKnownText)
    {
      return DbSpatialServices.CreateGeography(this, CreateEmptyValue(wellKnownText));
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Matching ignores surrounding whitespace and case, so " point empty " is treated as "POINT
    /// EMPTY".
    /// </summary>
    private byte[] CreateEmptyValue(string wellKnownText)
    {
      if (wellKnownText == null)
        throw CreateNotSupportedException();

      wellKnownText = wellKnownText.Trim().ToUpperInvariant();

      switch (wellKnownText)
      {
        case "POINT EMPTY":
          return CreateEmptyValue(1);
        case "LINESTRING EMPTY":
          return CreateEmptyValue(2);
        case "POLYGON EMPTY":
          return CreateEmptyValue(3);
        case "MULTIPOINT EMPTY":
          return CreateEmptyValue(4);
        case "MULTILINESTRING EMPTY":
          return CreateEmptyValue(5);
        case "MULTIPOLYGON EMPTY":
          return CreateEmptyValue(6);
        case "GEOMETRYCOLLECTION EMPTY":
          return CreateEmptyValue(7);
        default:
          throw CreateNotSupportedException();
      }
    }

    /// <summary>
    /// Only the second byte varies. For example, "MULTIPOINT EMPTY" gives { 1, 4, 0, 0, 0, 0, 0, 0,
    /// 0 }.
    /// </summary>
    private byte[] CreateEmptyValue(byte typeCode)
    {
      return new byte[] { 1, typeCode, 0, 0, 0, 0, 0, 0, 0 };
    }
    #endregion
  }
}
