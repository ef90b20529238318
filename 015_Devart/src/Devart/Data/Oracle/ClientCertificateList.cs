using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Devart.Security;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The client certificates an SSL connection offers: from the SslOptions' certificate and key
  /// files, from a wallet (a PKCS#12 file, or a directory holding ewallet.p12), or from a
  /// certificate store of the current user. Only certificates with a private key are kept.
  /// </summary>
  internal class ClientCertificateList
  {
    private X509CertificateCollection certificates = new X509CertificateCollection();

    /// <summary>
    /// Cert names a certificate file (DER, PEM or PKCS#12); Key, when given, the PEM private key
    /// that goes with it.
    /// </summary>
    public void AddFromOptions(SslOptions options)
    {
      if (options.Cert == "")
        return;
      X509Certificate2 certificate = new X509Certificate2(options.Cert);
      if (!certificate.HasPrivateKey && options.Key != "")
        certificate = certificate.CopyWithPrivateKey(new KeyFileValues(PemKeyParser.ReadPrivateKeyFile(options.Key)));
      this.Add(certificate);
    }

    /// <summary>
    /// The key file's values as it holds them, which is all CopyWithPrivateKey reads. RSA.Create()'s
    /// key pads a value shorter than its full length with a zero byte on export, and Mono's TLS layer
    /// refuses such a value (not DER), leaving the certificate silently without its key.
    /// </summary>
    private sealed class KeyFileValues : RSA
    {
      private RSAParameters values;

      public KeyFileValues(RSAParameters values)
      {
        this.ImportParameters(values);
      }

      public override RSAParameters ExportParameters(bool includePrivateParameters)
      {
        if (includePrivateParameters)
          return this.values;
        return new RSAParameters { Modulus = this.values.Modulus, Exponent = this.values.Exponent };
      }

      public override void ImportParameters(RSAParameters parameters)
      {
        this.values = parameters;
        this.KeySizeValue = parameters.Modulus.Length * 8;
      }
    }

    public bool HasCertificates()
    {
      return this.certificates.Count > 0;
    }

    /// <summary>
    /// Reads a wallet without a password; an unset or absent location adds nothing.
    /// </summary>
    public void AddFromWallet(string walletPath)
    {
      if (string.IsNullOrEmpty(walletPath))
        return;
      if (Directory.Exists(walletPath))
        walletPath = Path.Combine(walletPath, "ewallet.p12");
      if (!File.Exists(walletPath))
        return;
      X509Certificate2Collection wallet = new X509Certificate2Collection();
      wallet.Import(walletPath, "", X509KeyStorageFlags.DefaultKeySet);
      foreach (X509Certificate2 certificate in wallet)
        this.Add(certificate);
    }

    /// <summary>
    /// The current user's certificate store of that name (My when unset).
    /// </summary>
    public void AddFromStore(string storeName)
    {
      X509Store store = new X509Store(string.IsNullOrEmpty(storeName) ? "My" : storeName, StoreLocation.CurrentUser);
      store.Open(OpenFlags.ReadOnly);
      try
      {
        foreach (X509Certificate2 certificate in store.Certificates)
          this.Add(certificate);
      }
      finally
      {
        store.Close();
      }
    }

    public void AddFromMyStore()
    {
      this.AddFromStore("My");
    }

    public X509CertificateCollection Certificates()
    {
      return this.certificates;
    }

    private void Add(X509Certificate2 certificate)
    {
      if (certificate.HasPrivateKey)
        this.certificates.Add(certificate);
    }
  }
}
