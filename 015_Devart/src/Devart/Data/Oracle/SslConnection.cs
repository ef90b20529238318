/*
 * Adds TLS on top of the TCP connection: GetStream wraps the base stream in an SslStream. The
 * wallet validator judges the server certificate, and its certificates are offered as client
 * certificates. Each call performs a new handshake, so the stream should be requested once per
 * connection.
 */
using System.IO;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace Devart.Data.Oracle
{
  internal class SslConnection : TcpConnection
  {
    private static int Tls11Protocol = 768;
    private static int Tls12Protocol = 3072;
    private WalletCertificateValidator validator;

    public SslConnection(WalletCertificateValidator validator)
    {
      this.validator = validator;
    }

    private bool OnValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
    {
      return this.validator.ValidateServerCertificate(certificate, errors);
    }

    public override Stream GetStream()
    {
      // leaveInnerStreamOpen is false, so disposing the SslStream also closes the underlying
      // network stream.
      SslStream sslStream = new SslStream(base.GetStream(), false, new RemoteCertificateValidationCallback(this.OnValidateCertificate), (LocalCertificateSelectionCallback) null);
      X509CertificateCollection clientCertificates = this.validator.Certificates;
      SslProtocols sslProtocols1 = SslProtocols.Default;
      // The two extra flag values are OR'd onto SslProtocols.Default. The handshake uses this.Host
      // as the target name and skips revocation checking.
      SslProtocols sslProtocols2 = (SslProtocols) ((int) sslProtocols1 | (SslConnection.Tls11Protocol | SslConnection.Tls12Protocol));
      sslStream.AuthenticateAsClient(this.Host, clientCertificates, sslProtocols2, false);
      return (Stream) sslStream;
    }
  }
}
