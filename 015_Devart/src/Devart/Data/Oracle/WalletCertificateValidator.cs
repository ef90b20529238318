/*
 * Collects client certificates for a TLS connection and checks whether the server certificate's
 * subject matches an expected name. Create picks where the certificates come from; the validator
 * then serves those certificates and performs the subject check.
 */
using System;
using Devart.Common;
using System.Diagnostics;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace Devart.Data.Oracle
{
  internal class WalletCertificateValidator
  {
    private ClientCertificateList wallet = null;
    private string serverCertDn;

    public WalletCertificateValidator(ClientCertificateList walletStore, string expectedSubject)
    {
      this.wallet = walletStore;
      this.serverCertDn = expectedSubject;
    }

    /// <summary>
    /// Certificates named in the options take priority; otherwise a nonempty WalletPath is loaded
    /// and used even if it yields none. Without either, OracleHelper.TraceOptions chooses a wallet
    /// or a store for ConnectionTag, or the personal store, and any other value throws. If that
    /// source is empty, Certificates returns null.
    /// </summary>
    public static WalletCertificateValidator Create(SslOptions options, string expectedSubject)
    {
      ClientCertificateList walletStore = new ClientCertificateList();
      if (options != null)
      {
        walletStore.AddFromOptions(options);
        if (walletStore.HasCertificates())
          return new WalletCertificateValidator(walletStore, expectedSubject);
        if (options.WalletPath != "")
        {
          walletStore.AddFromWallet(options.WalletPath);
          return new WalletCertificateValidator(walletStore, expectedSubject);
        }
      }
      switch (OracleHelper.TraceOptions)
      {
        case LogLevelOptions.Level1:
          walletStore.AddFromWallet(OracleHelper.ConnectionTag);
          break;
        case LogLevelOptions.Level2:
          walletStore.AddFromStore(OracleHelper.ConnectionTag);
          break;
        case LogLevelOptions.Level3:
          walletStore.AddFromMyStore();
          break;
        default:
          throw new Exception("Not supported wallet method");
      }
      if (walletStore.HasCertificates())
        return new WalletCertificateValidator(walletStore, expectedSubject);
      else
        return new WalletCertificateValidator(null, expectedSubject);
    }

    /// <summary>
    /// Removes every space from both names, rewrites "ST=" as "S=" in the expected name only, and
    /// then compares exactly, case included: expected "CN=db, ST=CA" matches actual "CN=db,S=CA".
    /// </summary>
    private bool SubjectsMatch(string actual, string expected)
    {
      actual = string.Join("", actual.Split(new string[1]{" "}, StringSplitOptions.RemoveEmptyEntries));
      expected = string.Join("", expected.Split(new string[1]{" "}, StringSplitOptions.RemoveEmptyEntries));
      expected = expected.Replace("ST=", "S=");
      return expected.Equals(actual);
    }

    /// <summary>
    /// Any certificate is accepted when no expected subject is set. Otherwise, a null certificate
    /// or an empty subject fails, and the result rests on the subject comparison alone.
    /// </summary>
    public bool ValidateServerCertificate(X509Certificate certificate, SslPolicyErrors errors)
    {
      if (string.IsNullOrEmpty(this.serverCertDn))
        return true;
      bool flag = false;
      if (this.serverCertDn != null && certificate != null)
      {
        string subjectName = certificate.Subject;
        if (string.IsNullOrEmpty(subjectName))
          return false;
        flag = this.SubjectsMatch(subjectName, this.serverCertDn);
      }
      return flag;
    }

    public X509CertificateCollection Certificates
    {
      get
      {
        if (this.wallet != null)
          return this.wallet.Certificates();
        else
          return null;
      }
    }
  }
}
