namespace Devart.Cryptography.PKI
{
  /// <summary>A private key that signs as SSH needs.</summary>
  internal interface IPrivateKey
  {
    byte[] Sign(byte[] data);
  }

  internal partial class RsaPrivateKey
  {
    private RsaPublicKey dvd;
  }

  internal partial class DsaPrivateKey
  {
    private DsaPublicKey dvi;
  }

  internal partial class Ed25519PrivateKey
  {
    private Ed25519PublicKey dup;
  }
}
