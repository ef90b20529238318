using System;
using System.ComponentModel;
using System.Reflection;

namespace Devart.Common
{
  /// <summary>
  /// Checks the licence of a licensed component type before it is handed out: the key saved in
  /// the licence context at run time, else the one in the registry, is given to the current
  /// LicenseValidator. A failed check throws LicenseException when asked to, else gives null.
  /// Each check records its failure code and argument, which the designers report.
  /// </summary>
  internal sealed class LicenseRegistry
  {
    private static LicenseRegistry instance;
    private int lastResult;
    private string lastArgument;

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
      Record(0, null);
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
        Record(result, licenseId);
        if (throwOnFailure)
          throw new LicenseException(type, null, validator.BuildLicenseKey(result, licenseId));
        return null;
      }
      return new ProductLicense(key, appName, false, result, type.FullName);
    }

    private void Record(int result, string argument)
    {
      lock (this)
      {
        lastResult = result;
        lastArgument = argument;
      }
    }

    /// <summary>
    /// The failure code of the last check (0 when it passed or ended before it had one) and the
    /// argument its message takes: the failed step, the assembly or application name, or the
    /// registry's refusal.
    /// </summary>
    public int GetLastResult(out string argument)
    {
      lock (this)
      {
        argument = lastArgument;
        return lastResult;
      }
    }
  }
}
