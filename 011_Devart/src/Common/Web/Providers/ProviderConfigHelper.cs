/*
 * Static helpers that read provider attributes from a configuration NameValueCollection. They
 * return typed values with defaults and range checks, the connection string resolved from either
 * an inline value or a named entry, and an application name with a hosting-based default.
 * GetConnectionString and GetApplicationName remove the keys they consume.
 * EnsureNoUnrecognizedAttributes rejects anything still left in the collection, so it only catches
 * stray attributes after those reads have run.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Provider;
using System.Diagnostics;
using System.Globalization;
using System.Web.Hosting;

namespace Devart.Common.Web.Providers {
  internal static class ProviderConfigHelper {
    /// <summary>
    /// A missing key gives the default; otherwise the text must parse with bool.TryParse, as "true"
    /// or "False" do, or a ProviderException is thrown.
    /// </summary>
    internal static bool GetBooleanValue(NameValueCollection config, string valueName, bool defaultValue) {
      string stringValue = config[valueName];
      if (stringValue == null) {
        return defaultValue;
      }

      bool value;
      if (bool.TryParse(stringValue, out value)) {
        return value;
      }

      throw new ProviderException("Value must be boolean for " + valueName);
    }

    /// <summary>
    /// A missing key gives the default unchecked. Otherwise the value must parse and be
    /// non-negative when zeroAllowed is set, or positive when it is not, and must not exceed
    /// maxValueAllowed when that is above zero. With zeroAllowed false and a maximum of 10, "0" and
    /// "11" both throw while "7" is returned.
    /// </summary>
    internal static int GetIntegerValue(NameValueCollection config, string valueName, int defaultValue, bool zeroAllowed, int maxValueAllowed) {
      string stringValue = config[valueName];
      if (stringValue == null) {
        return defaultValue;
      }

      int value;
      if (!int.TryParse(stringValue, out value)) {
        if (zeroAllowed) {
          throw new ProviderException("Value must be non negative integer for " + valueName);
        }

        throw new ProviderException("Value must be positive integer for " + valueName);
      }

      if (zeroAllowed && value < 0) {
        throw new ProviderException("Value must be non negative integer for " + valueName);
      }

      if (!zeroAllowed && value <= 0) {
        throw new ProviderException("Value must be positive integer for " + valueName);
      }

      if (maxValueAllowed > 0 && value > maxValueAllowed) {
        throw new ProviderException(valueName + "value is greater than " +
            maxValueAllowed.ToString(CultureInfo.InvariantCulture));
      }

      return value;
    }

    public static string GetConnectionString(NameValueCollection config) {
      string connectionStringName = config["connectionStringName"];
      string connectionString = config["connectionString"];
      // Both keys are removed before any check can throw, so later attribute checks never see
      // them.
      config.Remove("connectionStringName");
      config.Remove("connectionString");

      // A named entry is used instead of an inline string, but supplying both is an error, and the
      // name must resolve to a non-empty entry.
      if (!string.IsNullOrEmpty(connectionStringName)) {
        if (!string.IsNullOrEmpty(connectionString)) {
          throw new ProviderException("Specify either a connectionString or connectionStringName, not both.");
        }

        ConnectionStringSettings connectionStringSettings = ConfigurationManager.ConnectionStrings[connectionStringName];
        if (connectionStringSettings == null || String.IsNullOrEmpty(connectionStringSettings.ConnectionString)) {
          throw new ProviderException(
              String.Format(CultureInfo.InvariantCulture,
                  "The connection name '{0}' was not found in the applications configuration or the connection string is empty.", connectionStringName));
        }

        connectionString = connectionStringSettings.ConnectionString;
      }

      if (string.IsNullOrEmpty(connectionString)) {
        throw new ProviderException("Either a connectionString or connectionStringName must be specified.");
      }

      return connectionString;
    }

    public static string GetApplicationName(NameValueCollection config) {
      string applicationName = config["applicationName"];

      if (string.IsNullOrEmpty(applicationName)) {
        applicationName = GetDefaultApplicationName();
      }

      // The key is removed whether or not it was set, and the 255-character limit also applies to
      // the default name.
      config.Remove("applicationName");

      if (applicationName.Length > 255) {
        throw new ProviderException("The application name is too long (maximum 255 characters).");
      }

      return applicationName;
    }

    /// <summary>
    /// Uses the hosting virtual path; outside a hosted app it takes the process module name up to
    /// its first dot, so "Tool.Host.exe" becomes "Tool". An empty result or any exception gives
    /// "/".
    /// </summary>
    internal static string GetDefaultApplicationName() {
      try {
        string appName = HostingEnvironment.ApplicationVirtualPath;
        if (string.IsNullOrEmpty(appName)) {
          appName = Process.GetCurrentProcess().MainModule.ModuleName;

          // Remove the file extension.
          int indexOfDot = appName.IndexOf('.');
          if (indexOfDot != -1) {
            appName = appName.Remove(indexOfDot);
          }
        }

        if (string.IsNullOrEmpty(appName)) {
          return "/";
        }

        return appName;
      } catch {
        return "/";
      }
    }

    public static void EnsureNoUnrecognizedAttributes(NameValueCollection config) {
      // Make sure we have consumed all our configuration
      // If there is anything else left by now, that means it is an attribute
      // we do not know.
      if (config.Count > 0) {
        // Only the first remaining key is reported, and an entry with a null or empty key does not
        // throw.
        string key = config.GetKey(0);
        if (!string.IsNullOrEmpty(key)) {
          throw new ProviderException("Unrecognized attribute: " + key);
        }
      }
    }
  }
}
