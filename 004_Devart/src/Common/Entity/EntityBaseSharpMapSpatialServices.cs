/*
 * Provides a spatial-services base that names itself, declares that SRID values are embedded in
 * the spatial text, and exposes the default geometry and geography SRIDs from provider settings.
 */
using System.ComponentModel;

using Devart;
using Devart.Data;

namespace Devart.Common.Entity
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class EntityBaseSharpMapSpatialServices : EntityExtendedWktSpatialServices
  {
    protected EntityBaseSharpMapSpatialServices()
      :base()
    {
    }

    internal override string SpatialServiceName
    {
      get { return "SharpMap spatial service"; }
    }

    /// <summary>
    /// The SRID travels inside the text itself rather than as a separate value, which matches the
    /// extended WKT base class.
    /// </summary>
    internal override SpatialHandling SridValueHandling
    {
      get { return SpatialHandling.EmbeddedInText; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public int GeometryDefaultSrid
    {
      // This is read from the provider settings instance on every access and is not cached in this
      // class.
      get { return ProviderSettings.GetInstance().GetGeometryDefaultSrid(); }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public int GeographyDefaultSrid
    {
      get { return ProviderSettings.GetInstance().GetGeographyDefaultSrid(); }
    }
  }
}
