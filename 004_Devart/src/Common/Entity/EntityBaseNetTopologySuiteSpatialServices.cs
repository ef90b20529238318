/*
 * Base for NetTopologySuite-backed services that reuse the EWKT machinery but choose SRID handling
 * from SupportsNativeExtendedValue each time it is asked. When that flag is true, SRIDs are
 * handled as native extended values and WrapWithSrid builds EWKT. Otherwise SRIDs are embedded in
 * text and WrapWithSrid returns the plain WKT. Default SRIDs and the precision model are read from
 * the ProviderSettings singleton on every access, so settings changes take effect without a new
 * service.
 */
#region Using Directives

using System.ComponentModel;
using System.Data.Entity.Spatial;

using NetTopologySuite.Geometries;

using Devart.Common.Entity;

#endregion

namespace Devart.Common.Entity
{
  /// <summary>
  /// Provides spatial services support for storing NetTopologySuite spatial values in a database.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class EntityBaseNetTopologySuiteSpatialServices : EntityExtendedWktSpatialServices
  {
    #region Constructors

    protected EntityBaseNetTopologySuiteSpatialServices()
    {
    }

    #endregion

    #region Overrides

    internal override string SpatialServiceName
    {
      get { return "NetTopologySuite spatial service"; }
    }

    /// <summary>
    /// The flag is read on each access, so a change in SupportsNativeExtendedValue changes the
    /// handling too.
    /// </summary>
    internal override SpatialHandling SridValueHandling
    {
      get
      {
        if (SupportsNativeExtendedValue)
          return SpatialHandling.NativeExtended;
        else
          return SpatialHandling.EmbeddedInText;
      }
    }
    #endregion

    #region Private & Protected methods

    /// <summary>
    /// Example: SRID 5 and "POINT(1 2)" give "SRID=5;POINT(1 2)" when native extended values are
    /// supported; otherwise "POINT(1 2)" comes back unchanged and the SRID is dropped.
    /// </summary>
    protected object WrapWithSrid(int srid, string wkt)
    {
      if (SupportsNativeExtendedValue)
        return ExtendedWktConverter.BuildEwkt(srid, wkt);
      else
        return wkt;
    }

    protected int GeometryDefaultSrid
    {
      get { return ProviderSettings.GetInstance().GetGeometryDefaultSrid(); }
    }

    protected int GeographyDefaultSrid
    {
      get { return ProviderSettings.GetInstance().GetGeographyDefaultSrid(); }
    }

    protected double PrecisionModel
    {
      get { return ProviderSettings.GetInstance().GetPrecisionModel(); }
    }
    #endregion
  }
}
