/*
 * Builds the exceptions the spatial code throws, each message naming the configured engine.
 * Unexpected-engine errors are InvalidOperationException. Unsupported function or feature errors
 * are NotSupportedException, worded as "<engine> does not support <kind> '<name>'." The engine
 * name is read from ProviderSettings when the exception is built.
 */
#nullable disable
using System;
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity.Configuration;

namespace Devart.Data.Oracle.Entity
{
  internal static class SpatialErrorFactory
  {
    internal static Exception CreateUnexpectedEngineException() => new InvalidOperationException(string.Format("Unexpected SpatialEngine '{0}'.", SpatialErrorFactory.GetEngineName()));

    /// <summary>
    /// Reads function.Name, so a null function fails before any exception is returned.
    /// </summary>
    internal static Exception CreateUnexpectedEngineFunctionException(FunctionExpression function) => new InvalidOperationException(string.Format("Unexpected SpatialEngine '{0}' (function '{1}').", SpatialErrorFactory.GetEngineName(), function.Name));

    internal static NotSupportedException CreateEdmFunctionNotSupportedException(FunctionExpression function) => SpatialErrorFactory.CreateNotSupportedException(SpatialErrorFactory.GetEngineName(), "Edm function", function.Name);

    /// <summary>
    /// Uses the fixed name "Oracle Spatial" instead of the configured engine, so it never calls
    /// GetEngineName.
    /// </summary>
    internal static NotSupportedException CreateOracleSpatialFunctionNotSupportedException(FunctionExpression function) => SpatialErrorFactory.CreateNotSupportedException("Oracle Spatial", "Edm function", function.Name);

    internal static NotSupportedException CreateOracleFunctionNotSupportedException(string functionName) => SpatialErrorFactory.CreateNotSupportedException(SpatialErrorFactory.GetEngineName(), "Oracle function", functionName);

    /// <summary>
    /// For example, engine "Oracle 11g Locator", kind "Edm function" and name "Distance" give
    /// "Oracle 11g Locator does not support Edm function 'Distance'."
    /// </summary>
    private static NotSupportedException CreateNotSupportedException(string engineName, string kind, string name) => new NotSupportedException(string.Format("{0} does not support {1} '{2}'.", engineName, kind, name));

    internal static NotSupportedException CreateDoesNotSupportFeatureException(string feature) => new NotSupportedException(string.Format("{0} does not support {1}.", SpatialErrorFactory.GetEngineName(), feature));

    /// <summary>
    /// Turns each of the thirteen listed engine values into display text. Any other value throws,
    /// and that exception replaces the one a Create method was building.
    /// </summary>
    private static string GetEngineName()
    {
      switch (OracleSpatialEngineChecks.GetSpatialEngine())
      {
        case OracleSpatialEngineVersion.OracleSpatialLocator:
          return "Oracle Spatial/Locator";
        case OracleSpatialEngineVersion.Oracle9iLocator:
          return "Oracle 9i Locator";
        case OracleSpatialEngineVersion.Oracle10gRelease1Locator:
          return "Oracle 10g Release 1 Locator";
        case OracleSpatialEngineVersion.Oracle10gRelease2Locator:
          return "Oracle 10g Release 2 Locator";
        case OracleSpatialEngineVersion.Oracle11gLocator:
          return "Oracle 11g Locator";
        case OracleSpatialEngineVersion.Oracle9iSpatial:
          return "Oracle 9i Spatial";
        case OracleSpatialEngineVersion.Oracle10gRelease1Spatial:
          return "Oracle 10g Release 1 Spatial";
        case OracleSpatialEngineVersion.Oracle10gRelease2Spatial:
          return "Oracle 10g Release 2 Spatial";
        case OracleSpatialEngineVersion.Oracle11gSpatial:
          return "Oracle 11g Spatial";
        case OracleSpatialEngineVersion.Oracle12cSpatial:
          return "Oracle 12с Spatial";
        case OracleSpatialEngineVersion.Oracle18cSpatial:
          return "Oracle 18с Spatial";
        case OracleSpatialEngineVersion.Oracle19cSpatial:
          return "Oracle 19с Spatial";
        case OracleSpatialEngineVersion.Oracle21cSpatial:
          return "Oracle 21с Spatial";
        default:
          throw new InvalidOperationException();
      }
    }
  }
}
