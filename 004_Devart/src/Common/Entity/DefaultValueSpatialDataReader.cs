#region Using Directives

using Devart.Common.Entity;
using System.Data.Common;
using System.Data.Entity.Spatial;
using System.Diagnostics.CodeAnalysis;

#endregion

namespace Devart.Common.Entity
{
  internal class DefaultValueSpatialDataReader : EntitySpatialDataReader
  {
    public DefaultValueSpatialDataReader(DbDataReader fromReader, EntitySpatialServices spatialService, string manifestToken)
      : base(fromReader, spatialService, manifestToken)
    {
    }

    /// <summary>
    /// Gets the value of the specified column as a geometry instance.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column as a geometry instance.</returns>
    public override DbGeometry GetGeometry(int ordinal)
    {
      // The raw column value goes straight to the service; its type is checked by the service, not
      // by this reader.
      object value = GetColumnValue(ordinal);
      return spatialServices.GeometryFromProviderValue(value);
    }

    /// <summary>
    /// Gets the value of the specified column as a geography instance.
    /// </summary>
    /// <param name="ordinal">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column as a geography instance.</returns>
    public override DbGeography GetGeography(int ordinal)
    {
      object value = GetColumnValue(ordinal);
      return spatialServices.GeographyFromProviderValue(value);
    }
  }
}
