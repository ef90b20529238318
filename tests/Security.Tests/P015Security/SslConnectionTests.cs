using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015Security
{
  // SslConnection with the SslOptions' server DN check, against an SslStream echo server on loopback.
  public class SslConnectionTests : IDisposable
  {
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    readonly X509Certificate2 serverCertificate;
    readonly string certDir;
    volatile string clientSeen;

    // A 2048-bit key whose private exponent is a byte shorter than the modulus, as a few keys in a
    // hundred are: Mono's RSA export pads it with a zero byte that Mono's TLS layer refuses.
    static string KeyFile([CallerFilePath] string file = null) { return Path.Combine(Path.GetDirectoryName(file), "ShortExponentKey.pem"); }

    public SslConnectionTests()
    {
      // A self-signed certificate made for the test (Mono has no CertificateRequest).
      string dir = Path.Combine(Path.GetTempPath(), "ssl-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      File.Copy(KeyFile(), Path.Combine(dir, "key.pem"));
      Run("req -x509 -key key.pem -days 1 -subj /ST=Somewhere/O=Test/CN=db.test -out cert.pem", dir);
      Run("pkcs12 -export -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -passout pass:t -inkey key.pem -in cert.pem -out server.p12", dir);
      serverCertificate = new X509Certificate2(Path.Combine(dir, "server.p12"), "t", X509KeyStorageFlags.Exportable);
      certDir = dir;
      listener.Start();
      new Thread(Serve) { IsBackground = true }.Start();
    }

    static void Run(string arguments, string dir)
    {
      var start = new ProcessStartInfo("openssl", arguments) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true };
      using (Process p = Process.Start(start)) { p.StandardError.ReadToEnd(); p.WaitForExit(); Assert.Equal(0, p.ExitCode); }
    }

    void Serve()
    {
      try
      {
        while (true)
        {
          TcpClient client = listener.AcceptTcpClient();
          new Thread(() =>
          {
            try
            {
              using (client)
              using (var ssl = new SslStream(client.GetStream(), false, (o, c, ch, e) => { if (c != null) clientSeen = c.Subject; return true; }))
              {
                ssl.AuthenticateAsServer(serverCertificate, true, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false);
                var b = new byte[256];
                int n;
                while ((n = ssl.Read(b, 0, b.Length)) > 0) ssl.Write(b, 0, n);
              }
            }
            catch { }
          }) { IsBackground = true }.Start();
        }
      }
      catch { }
    }

    Stream Open(string serverCertDn, string cert = null, string key = null, string host = "127.0.0.1")
    {
      var options = new SslOptions(cert, key, serverCertDn, null);
      var connection = new SslConnection(WalletCertificateValidator.Create(options, options.ServerCertDN));
      connection.SetStatus(5000);
      connection.Connect(5000, host, ((IPEndPoint)listener.LocalEndpoint).Port);
      return connection.GetStream();
    }

    [Fact]
    public void TalksTlsToAServerWithTheExpectedSubject()
    {
      using (Stream stream = Open("CN=db.test,O=Test,ST=Somewhere"))
      {
        byte[] ping = Encoding.ASCII.GetBytes("ping over TLS");
        stream.Write(ping, 0, ping.Length);
        var back = new byte[ping.Length];
        int read = 0;
        while (read < back.Length) read += stream.Read(back, read, back.Length - read);
        Assert.Equal(ping, back);
        Assert.True(((SslStream)stream).IsEncrypted);
      }
    }

    [Fact]
    public void OffersTheClientCertificateOfTheCertAndKeyFiles()
    {
      // Its own host name, so that no TLS session of the other tests is resumed without a client certificate.
      using (Stream stream = Open("", Path.Combine(certDir, "cert.pem"), Path.Combine(certDir, "key.pem"), "localhost"))
      {
        stream.Write(new byte[] { 1 }, 0, 1);
        Assert.Equal(1, stream.ReadByte());
      }
      // The server thread's callback may still be on its way when the echo is back.
      for (int i = 0; i < 50 && clientSeen == null; i++) Thread.Sleep(20);
      Assert.Equal(serverCertificate.Subject, clientSeen);
    }

    [Fact]
    public void RefusesAServerWithAnotherSubject()
    {
      Assert.Throws<AuthenticationException>(() => Open("CN=other.test, O=Test"));
    }

    public void Dispose()
    {
      listener.Stop();
      Directory.Delete(certDir, true);
    }
  }
}
