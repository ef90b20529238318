/*
 * Provides a base for spatial readers that pull column values from a DbDataReader and split
 * extended WKT text into an SRID and plain WKT. When the reader is a CommandReader, its per-column
 * attributes decide whether a column is geometry or geography, and its provider values are read.
 * Otherwise the type checks answer false and values come from the reader's GetValue. Subclasses
 * call the two text helpers to get WKT along with its SRID.
 */
using System.Data.Common;
using System.ComponentModel;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Spatial;
using Devart.Data;

namespace Devart.Common.Entity
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class EntitySpatialDataReader : DbSpatialDataReader
  {
    DbDataReader m_reader = null;
    CommandReader m_record = null;

    protected EntitySpatialServices spatialServices;
    protected string columnName;

    protected EntitySpatialDataReader(DbDataReader reader, EntitySpatialServices spatialServices, string columnName)
    {
      m_reader = reader;
      // This is null when the reader is not a CommandReader, and each member below then falls back
      // to m_reader or returns false.
      m_record = reader as CommandReader;

      this.spatialServices = spatialServices;
      this.columnName = columnName;
    }

    public override bool IsGeometryColumn(int ordinal)
    {
      // Without per-column attributes the column type cannot be known, so this answers false
      // instead of throwing.
      if (m_record == null || m_record.Attributes() == null)
        return false;

      return m_record.Attributes()[ordinal].PrimitiveTypeKind == PrimitiveTypeKind.Geometry;
    }

    public override bool IsGeographyColumn(int ordinal)
    {
      if (m_record == null || m_record.Attributes() == null)
        return false;

      return m_record.Attributes()[ordinal].PrimitiveTypeKind == PrimitiveTypeKind.Geography;
    }

    protected object GetColumnValue(int ordinal)
    {
      // The value is cast to string by the parse helpers below, so a non-string column value
      // raises InvalidCastException there.
      if (m_record != null)
        return m_record.GetProviderValue(ordinal);

      return m_reader.GetValue(ordinal);
    }

    protected string GetWellKnownText(int ordinal, out int srid)
    {
      string wkt;
      // The geometry parser fills srid from the stored text and puts the remaining WKT in wkt,
      // which is returned.
      ExtendedWktConverter.ParseGeometryEwkt((string)GetColumnValue(ordinal), out srid, out wkt);
      return wkt;
    }

    protected string GetWellKnownTextWithSrid(int ordinal, out int srid)
    {
      string wkt;
      // This mirrors the method above but goes through the geography parser.
      ExtendedWktConverter.ParseGeographyEwkt((string)GetColumnValue(ordinal), out srid, out wkt);
      return wkt;
    }

    protected DbDataReader DataReader
    {
      get
      {
        // Both branches return the same object, which is typed as CommandReader when the cast
        // succeeded.
        if (m_record == null)
          return m_reader;
        return m_record;
      }
    }
  }
}
