/*
 * Answers capability questions about the configured Oracle spatial engine. GetSpatialEngine reads
 * ProviderSettings.OracleSpatialEngine on every call and casts it to OracleSpatialEngineVersion,
 * so a changed setting affects the next check. Each predicate sorts the thirteen engine values it
 * names into true and false. IsRelease2OrLater returns true for any other value, while the other
 * four throw through SpatialErrorFactory.
 */
#nullable disable
using Devart.Data.Oracle.Entity.Configuration;

namespace Devart.Data.Oracle.Entity
{
  internal static class OracleSpatialEngineChecks
  {
    internal static OracleSpatialEngineVersion GetSpatialEngine() => (OracleSpatialEngineVersion) Devart.Common.Entity.ProviderSettings.GetInstance().OracleSpatialEngine;

    /// <summary>
    /// True for the Spatial/Locator engine, 11g Locator and each Spatial release from 10g Release 1
    /// on. False for the 9i, 10g Release 1 and 10g Release 2 Locators and for 9i Spatial.
    /// </summary>
    internal static bool IsModernSpatialEngine()
    {
      switch (OracleSpatialEngineChecks.GetSpatialEngine())
      {
        case OracleSpatialEngineVersion.OracleSpatialLocator:
        case OracleSpatialEngineVersion.Oracle11gLocator:
        case OracleSpatialEngineVersion.Oracle10gRelease1Spatial:
        case OracleSpatialEngineVersion.Oracle10gRelease2Spatial:
        case OracleSpatialEngineVersion.Oracle11gSpatial:
        case OracleSpatialEngineVersion.Oracle12cSpatial:
        case OracleSpatialEngineVersion.Oracle18cSpatial:
        case OracleSpatialEngineVersion.Oracle19cSpatial:
        case OracleSpatialEngineVersion.Oracle21cSpatial:
          return true;
        case OracleSpatialEngineVersion.Oracle9iLocator:
        case OracleSpatialEngineVersion.Oracle10gRelease1Locator:
        case OracleSpatialEngineVersion.Oracle10gRelease2Locator:
        case OracleSpatialEngineVersion.Oracle9iSpatial:
          return false;
        default:
          // Building this exception calls GetEngineName, which throws its own
          // InvalidOperationException, with no message, for a value it does not list.
          throw SpatialErrorFactory.CreateUnexpectedEngineException();
      }
    }

    /// <summary>
    /// The same split as IsModernSpatialEngine, except that 10g Release 1 Spatial also returns
    /// false.
    /// </summary>
    internal static bool IsSpatialAfter10gR1()
    {
      switch (OracleSpatialEngineChecks.GetSpatialEngine())
      {
        case OracleSpatialEngineVersion.OracleSpatialLocator:
        case OracleSpatialEngineVersion.Oracle11gLocator:
        case OracleSpatialEngineVersion.Oracle10gRelease2Spatial:
        case OracleSpatialEngineVersion.Oracle11gSpatial:
        case OracleSpatialEngineVersion.Oracle12cSpatial:
        case OracleSpatialEngineVersion.Oracle18cSpatial:
        case OracleSpatialEngineVersion.Oracle19cSpatial:
        case OracleSpatialEngineVersion.Oracle21cSpatial:
          return true;
        case OracleSpatialEngineVersion.Oracle9iLocator:
        case OracleSpatialEngineVersion.Oracle10gRelease1Locator:
        case OracleSpatialEngineVersion.Oracle10gRelease2Locator:
        case OracleSpatialEngineVersion.Oracle9iSpatial:
        case OracleSpatialEngineVersion.Oracle10gRelease1Spatial:
          return false;
        default:
          throw SpatialErrorFactory.CreateUnexpectedEngineException();
      }
    }

    /// <summary>
    /// Only the 9i and 10g Release 1 engines, Locator and Spatial, return false. Every other value
    /// returns true without throwing, including 10g Release 2 Locator and values the other checks
    /// reject.
    /// </summary>
    internal static bool IsRelease2OrLater()
    {
      switch (OracleSpatialEngineChecks.GetSpatialEngine())
      {
        case OracleSpatialEngineVersion.Oracle9iLocator:
        case OracleSpatialEngineVersion.Oracle10gRelease1Locator:
        case OracleSpatialEngineVersion.Oracle9iSpatial:
        case OracleSpatialEngineVersion.Oracle10gRelease1Spatial:
          return false;
        default:
          return true;
      }
    }

    /// <summary>
    /// Only the three Locator releases before 11g return false. Unlike IsModernSpatialEngine, 9i
    /// Spatial counts as true here.
    /// </summary>
    internal static bool SupportsLocator11gOrSpatial()
    {
      switch (OracleSpatialEngineChecks.GetSpatialEngine())
      {
        case OracleSpatialEngineVersion.OracleSpatialLocator:
        case OracleSpatialEngineVersion.Oracle11gLocator:
        case OracleSpatialEngineVersion.Oracle9iSpatial:
        case OracleSpatialEngineVersion.Oracle10gRelease1Spatial:
        case OracleSpatialEngineVersion.Oracle10gRelease2Spatial:
        case OracleSpatialEngineVersion.Oracle11gSpatial:
        case OracleSpatialEngineVersion.Oracle12cSpatial:
        case OracleSpatialEngineVersion.Oracle18cSpatial:
        case OracleSpatialEngineVersion.Oracle19cSpatial:
        case OracleSpatialEngineVersion.Oracle21cSpatial:
          return true;
        case OracleSpatialEngineVersion.Oracle9iLocator:
        case OracleSpatialEngineVersion.Oracle10gRelease1Locator:
        case OracleSpatialEngineVersion.Oracle10gRelease2Locator:
          return false;
        default:
          throw SpatialErrorFactory.CreateUnexpectedEngineException();
      }
    }

    /// <summary>
    /// Every Locator release, 11g included, returns false; the Spatial/Locator engine and each
    /// Spatial release return true.
    /// </summary>
    internal static bool HasSpatialSupport()
    {
      switch (OracleSpatialEngineChecks.GetSpatialEngine())
      {
        case OracleSpatialEngineVersion.OracleSpatialLocator:
        case OracleSpatialEngineVersion.Oracle9iSpatial:
        case OracleSpatialEngineVersion.Oracle10gRelease1Spatial:
        case OracleSpatialEngineVersion.Oracle10gRelease2Spatial:
        case OracleSpatialEngineVersion.Oracle11gSpatial:
        case OracleSpatialEngineVersion.Oracle12cSpatial:
        case OracleSpatialEngineVersion.Oracle18cSpatial:
        case OracleSpatialEngineVersion.Oracle19cSpatial:
        case OracleSpatialEngineVersion.Oracle21cSpatial:
          return true;
        case OracleSpatialEngineVersion.Oracle9iLocator:
        case OracleSpatialEngineVersion.Oracle10gRelease1Locator:
        case OracleSpatialEngineVersion.Oracle10gRelease2Locator:
        case OracleSpatialEngineVersion.Oracle11gLocator:
          return false;
        default:
          throw SpatialErrorFactory.CreateUnexpectedEngineException();
      }
    }
  }
}
