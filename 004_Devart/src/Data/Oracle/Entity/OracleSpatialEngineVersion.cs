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
    Oracle21cSpatial = 12,
    // The names the spatial function translator switches on.
    Locator9i = Oracle9iLocator,
    Locator10g = Oracle10gRelease1Locator,
    Locator10gR2 = Oracle10gRelease2Locator,
    Locator11g = Oracle11gLocator,
    Locator11gR2 = OracleSpatialLocator,
    Spatial10g = Oracle10gRelease1Spatial,
    Spatial10gR2 = Oracle10gRelease2Spatial,
    Spatial11g = Oracle11gSpatial,
    Spatial11gR2 = 13,
    Spatial12c = Oracle12cSpatial,
    Spatial18c = Oracle18cSpatial,
    Spatial19c = Oracle19cSpatial,
    Spatial21c = Oracle21cSpatial,
    // The names the command tree rewriter switches on (no 8i engine is configurable).
    Spatial8i = 14,
    Locator8i = 15,
    Spatial9i = Oracle9iSpatial,
    Spatial10gR1 = Oracle10gRelease1Spatial,
    Spatial = Oracle19cSpatial,
    Locator = OracleSpatialLocator
  }
}
