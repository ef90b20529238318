using System;
using System.ComponentModel;
using System.Reflection;

namespace Devart.Common
{
  /// <summary>
  /// Checks the licence of a licensed component type before it is handed out: the key saved in
  /// the licence context at run time, else the one in the registry, is given to the current
  /// LicenseValidator. A failed check throws LicenseException when asked to, else gives null.
  /// </summary>
  internal sealed class LicenseRegistry
  {
    private static LicenseRegistry instance;

    private LicenseRegistry()
    {
    }

    public static LicenseRegistry GetInstance()
    {
      lock (typeof(LicenseRegistry))
      {
        if (instance == null)
          instance = new LicenseRegistry();
        return instance;
      }
    }

    public ProductLicense Validate(LicenseContext context, Type type, bool throwOnFailure)
    {
      LicenseValidator validator = LicenseValidator.GetInstance();
      string key = context != null && context.UsageMode == LicenseUsageMode.Runtime ? context.GetSavedLicenseKey(type, null) : null;
      string appName = null;
      string licenseId;
      int result;
      if (key != null)
      {
        result = validator.ValidateLicenseForAssembly(key, Assembly.GetEntryAssembly(), true, out appName, out licenseId);
      }
      else
      {
        result = validator.ReadRegistryLicense(out key, out licenseId);
      }
      if (result != 0)
      {
        if (throwOnFailure)
          throw new LicenseException(type, null, validator.BuildLicenseKey(result, licenseId));
        return null;
      }
      return new ProductLicense(key, appName, false, result, type.FullName);
    }
  }
}
