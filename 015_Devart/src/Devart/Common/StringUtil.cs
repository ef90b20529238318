using System.Net;

namespace Devart.Common
{
  /// <summary>
  /// String tests the transport classes share.
  /// </summary>
  internal static class StringUtil
  {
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
  }
}
