namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// The spatial engine the SQL is written for. Values 0 to 8 match the public
  /// Configuration.OracleSpatialEngine setting, which is cast to this type; the later versions have
  /// no setting of their own.
  /// </summary>
  internal enum OracleSpatialEngineVersion
  {
    OracleSpatialLocator = 0,
    Oracle9iLocator = 1,
    Oracle10gRelease1Locator = 2,
    Oracle10gRelease2Locator = 3,
    Oracle11gLocator = 4,
    Oracle9iSpatial = 5,
    Oracle10gRelease1Spatial = 6,
    Oracle10gRelease2Spatial = 7,
    Oracle11gSpatial = 8,
    Oracle12cSpatial = 9,
    Oracle18cSpatial = 10,
    Oracle19cSpatial = 11,
    Oracle21cSpatial = 12
  }
}
