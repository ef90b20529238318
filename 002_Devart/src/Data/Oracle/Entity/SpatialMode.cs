namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// How the store-schema queries report SDO_GEOMETRY columns: always as geometry (Oracle),
  /// always as geography (Sdo2008), or as geography when ALL_SDO_GEOM_METADATA gives the column an
  /// SRID (Sdo2008x).
  /// </summary>
  internal enum SpatialMode
  {
    Oracle,
    Sdo2008,
    Sdo2008x
  }
}
