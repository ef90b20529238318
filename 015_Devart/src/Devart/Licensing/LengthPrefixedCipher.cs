using System;
using System.ComponentModel;

namespace Devart.Common
{
  /// <summary>
  /// Reads the licence code's hidden strings and byte blocks. This build holds no decoder for them:
  /// every call is refused with a LicenseException, so each licence check that needs one fails.
  /// </summary>
  internal static class LengthPrefixedCipher
  {
    public static string DecodeString(byte[] data)
    {
      throw Refuse();
    }

    public static byte[] DecodeBytes(byte[] data)
    {
      throw Refuse();
    }

    private static LicenseException Refuse()
    {
      return new LicenseException(typeof(LengthPrefixedCipher), null, "Hidden licence data is not decoded in this build.");
    }
  }
}
