using System;
using System.Net;
using System.Threading;

namespace Devart.Common
{
  /// <summary>
  /// String tests the transport classes share.
  /// </summary>
  internal static class StringUtil
  {
    /// <summary>A Hashtable whose string keys match in any case (invariant culture's rules, or the current culture's).</summary>
    public static System.Collections.Hashtable CreateCaseInsensitiveHashtable(bool invariant)
    {
      return new System.Collections.Hashtable(invariant ? StringComparer.InvariantCultureIgnoreCase : StringComparer.CurrentCultureIgnoreCase);
    }

    /// <summary>
    /// True for null and for the empty string, which the option getters hand out for unset values.
    /// </summary>
    public static bool isNull(string value)
    {
      return string.IsNullOrEmpty(value);
    }

    /// <summary>
    /// True when the text is an IPv4 or IPv6 address literal rather than a host name.
    /// </summary>
    public static bool isIP(string host)
    {
      IPAddress address;
      return !string.IsNullOrEmpty(host) && IPAddress.TryParse(host, out address);
    }

    /// <summary>
    /// Waits for the handle; a negative timeout waits without limit. True when it was signalled.
    /// </summary>
    public static bool a(WaitHandle handle, TimeSpan timeout, bool exitContext)
    {
      return handle.WaitOne(timeout, exitContext);
    }

    /// <summary>True when both arrays hold the same bytes (or both are null).</summary>
    public static bool a(byte[] x, byte[] y)
    {
      if (x == null || y == null)
        return x == y;
      if (x.Length != y.Length)
        return false;
      for (int i = 0; i < x.Length; i++)
        if (x[i] != y[i])
          return false;
      return true;
    }
  }
}
