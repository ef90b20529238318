using System;
using System.Runtime.InteropServices;

namespace Devart.Cryptography
{
  /// <summary>
  /// CryptoAPI entry points used by CryptoProviderContext (advapi32, Windows only).
  /// </summary>
  internal static class AdvApi32
  {
    [DllImport(NativeConstants.AdvApi32Library, CharSet = NativeConstants.CryptCharSet, SetLastError = true)]
    internal static extern int CryptAcquireContext(ref IntPtr phProv, string pszContainer, string pszProvider, int dwProvType, uint dwFlags);

    [DllImport(NativeConstants.AdvApi32Library, SetLastError = true)]
    internal static extern int CryptReleaseContext(IntPtr hProv, int dwFlags);
  }

  /// <summary>
  /// The CERT_INFO structure of crypt32, flattened as CertPublicKeyInfo reads it.
  /// </summary>
  internal struct CertificateInfo
  {
    public int Version;
    public int SerialNumbercbData;
    public IntPtr SerialNumberpbData;
    public IntPtr SignatureAlgorithmpszObjId;
    public int SignatureAlgorithmParameterscbData;
    public IntPtr SignatureAlgorithmParameterspbData;
    public int IssuercbData;
    public IntPtr IssuerpbData;
    public long NotBefore;
    public long NotAfter;
    public int SubjectcbData;
    public IntPtr SubjectpbData;
    public IntPtr SubjectPublicKeyInfoAlgorithmpszObjId;
    public int SubjectPublicKeyInfoAlgorithmParameterscbData;
    public IntPtr SubjectPublicKeyInfoAlgorithmParameterspbData;
    public int SubjectPublicKeyInfoPublicKeycbData;
    public IntPtr SubjectPublicKeyInfoPublicKeypbData;
    public int SubjectPublicKeyInfoPublicKeycUnusedBits;
  }
}
