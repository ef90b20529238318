using System;
using System.Runtime.InteropServices;

namespace Devart.Security
{
  /// <summary>CERT_NAME_INFO of crypt32: the relative distinguished names of a certificate name.</summary>
  [StructLayout(LayoutKind.Sequential)]
  internal struct CertNameInfo
  {
    public int cRDN;
    public IntPtr rdn;
  }

  /// <summary>CERT_RDN: the attributes of one relative distinguished name.</summary>
  [StructLayout(LayoutKind.Sequential)]
  internal struct CertRdn
  {
    public int cRDNAttr;
    public IntPtr rgRDNAttr;
  }

  /// <summary>CERT_RDN_ATTR; decoded as X509_UNICODE_NAME, the value is a UTF-16 string.</summary>
  [StructLayout(LayoutKind.Sequential)]
  internal struct CertRdnAttr
  {
    public IntPtr pszObjId;
    public int dwValueType;
    public int cbData;
    public IntPtr pwszValue;
  }

  /// <summary>crypt32 entry points used to decode certificate names (Windows only).</summary>
  internal static class CryptoApi
  {
    /// <summary>CryptDecodeObject: the callers pass no decode parameters.</summary>
    [DllImport("crypt32.dll", EntryPoint = "CryptDecodeObject", SetLastError = true)]
    internal static extern int CryptDecodeObjectEx(int dwCertEncodingType, IntPtr lpszStructType, IntPtr pbEncoded, int cbEncoded,
      int dwFlags, IntPtr pvStructInfo, ref int pcbStructInfo);
  }

  /// <summary>Unmanaged memory helpers over Marshal.</summary>
  internal static class FcRuntime
  {
    internal static IntPtr AllocHGlobal(int size)
    {
      return Marshal.AllocHGlobal(size);
    }

    internal static void FreeHGlobal(IntPtr ptr)
    {
      Marshal.FreeHGlobal(ptr);
    }

    internal static string PtrToStringAnsi(IntPtr ptr)
    {
      return Marshal.PtrToStringAnsi(ptr);
    }
  }
}
