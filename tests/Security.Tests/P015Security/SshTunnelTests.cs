using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Devart.Data.Oracle;
using Devart.Security.Ssh;
using Xunit;

namespace Security.Tests.P015Security
{
  // The SSH tunnel of a connection (SshOptions -> RawSocketConnection -> NetSocket -> SSH session
  // and direct-tcpip channel) against Debian's OpenSSH server, started here on loopback with its
  // own config and keys, forwarding to a loopback echo port. sshd runs in its own mount namespace
  // where /etc/pam.d/sshd is this test's: PAM accepts the password "secret" for any user.
  public class SshTunnelTests : IDisposable
  {
    readonly string dir = Path.Combine(Path.GetTempPath(), "sshd-" + Guid.NewGuid().ToString("N"));
    readonly TcpListener echo = new TcpListener(IPAddress.Loopback, 0);
    readonly Process sshd;
    readonly int port;

    static string Output(string file, string args)
    {
      using (Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true }))
      {
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        Assert.Equal(0, p.ExitCode);
        return output;
      }
    }

    static void Run(string file, string args) { Output(file, args); }

    public SshTunnelTests()
    {
      Directory.CreateDirectory(dir);
      Directory.CreateDirectory("/run/sshd");
      Run("ssh-keygen", "-q -t rsa -b 2048 -m PEM -N \"\" -f " + dir + "/host_rsa");
      Run("ssh-keygen", "-q -t rsa -b 2048 -m PEM -N \"\" -f " + dir + "/user_rsa");
      Run("ssh-keygen", "-q -t rsa -b 2048 -m PEM -N phrase -f " + dir + "/user_enc.pem");
      File.WriteAllText(dir + "/authorized_keys", File.ReadAllText(dir + "/user_rsa.pub") + "\n" + Output("ssh-keygen", "-y -P phrase -f " + dir + "/user_enc.pem"));
      File.WriteAllText(dir + "/check", "#!/bin/bash\nread -r -d '' pw\n[ \"$pw\" = secret ]\n");
      Run("chmod", "700 " + dir + "/check");
      File.WriteAllText(dir + "/pam", "auth required pam_exec.so expose_authtok quiet " + dir + "/check\nauth optional pam_permit.so\n" +
        "account required pam_permit.so\nsession required pam_permit.so\npassword required pam_deny.so\n");
      var free = new TcpListener(IPAddress.Loopback, 0);
      free.Start();
      port = ((IPEndPoint)free.LocalEndpoint).Port;
      free.Stop();
      File.WriteAllText(dir + "/sshd_config", string.Join("\n",
        "ListenAddress 127.0.0.1", "HostKey " + dir + "/host_rsa", "PidFile " + dir + "/sshd.pid", "UsePAM yes", "StrictModes no",
        "AllowTcpForwarding local", "PermitRootLogin yes", "PasswordAuthentication yes", "KbdInteractiveAuthentication yes",
        "AuthorizedKeysFile " + dir + "/authorized_keys", "KexAlgorithms curve25519-sha256,diffie-hellman-group14-sha1",
        "Ciphers aes128-ctr,aes256-ctr", "MACs hmac-sha1,hmac-sha2-256", "HostKeyAlgorithms +ssh-rsa",
        "PubkeyAcceptedAlgorithms +ssh-rsa", ""));
      sshd = Process.Start(new ProcessStartInfo("unshare", "-m sh -c \"mount --bind " + dir + "/pam /etc/pam.d/sshd && exec /usr/sbin/sshd -D -e -f " + dir + "/sshd_config -p " + port + "\"") { UseShellExecute = false, RedirectStandardError = true });
      sshd.ErrorDataReceived += (s, e) => { };
      sshd.BeginErrorReadLine();
      for (int i = 0; ; i++)
      {
        try { using (new TcpClient("127.0.0.1", port)) break; }
        catch (SocketException) { if (i > 50) throw; Thread.Sleep(100); }
      }
      echo.Start();
      new Thread(() =>
      {
        try
        {
          while (true)
          {
            TcpClient c = echo.AcceptTcpClient();
            new Thread(() => { try { using (c) c.GetStream().CopyTo(c.GetStream()); } catch { } }) { IsBackground = true }.Start();
          }
        }
        catch { }
      }) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
      echo.Stop();
      try { sshd.Kill(); sshd.WaitForExit(); } catch { }
      Directory.Delete(dir, true);
    }

    RawSocketConnection Connect(string password, string privateKey, SshAuthenticationType auth, string hostKey, string passphrase = null, int targetPort = 0, bool? strict = null)
    {
      var options = new SshOptions("127.0.0.1", port, Environment.UserName, password, null, privateKey, passphrase, auth, hostKey, strict ?? hostKey != null);
      var connector = new RawSocketConnection(options);
      connector.SetStatus(10000);
      connector.Connect(20000, "127.0.0.1", targetPort != 0 ? targetPort : ((IPEndPoint)echo.LocalEndpoint).Port);
      return connector;
    }

    static void Echoes(RawSocketConnection connector, string text)
    {
      Stream stream = connector.GetStream();
      byte[] data = System.Text.Encoding.ASCII.GetBytes(text), back = new byte[data.Length];
      stream.Write(data, 0, data.Length);
      for (int read = 0, n; read < back.Length && (n = stream.Read(back, read, back.Length - read)) > 0; read += n) { }
      Assert.Equal(text, System.Text.Encoding.ASCII.GetString(back));
    }

    // The server's PAM asks "Password:" (not echoed); the connection's password answers it. A wrong
    // password is refused even while a session of the same user is open.
    [Fact]
    public void SignsInWithKeyboardInteractiveAndPassword()
    {
      foreach (SshAuthenticationType auth in new[] { SshAuthenticationType.KeyboardInteractive, SshAuthenticationType.Password })
      {
        RawSocketConnection connector = Connect("secret", null, auth, null);
        try
        {
          Echoes(connector, "signed in " + auth);
          Exception denied = Assert.ThrowsAny<Exception>(() => Connect("wrong", null, auth, null));
          Assert.Contains("Authentication failed", denied.Message);
        }
        finally { connector.Abort(); }
      }
    }

    // A key that ssh-keygen protects with a passphrase (PEM, AES-128-CBC) opens with the connection's one.
    [Fact]
    public void SignsInWithAPassphraseProtectedKey()
    {
      RawSocketConnection connector = Connect(null, dir + "/user_enc.pem", SshAuthenticationType.PublicKey, null, "phrase");
      try { Echoes(connector, "encrypted key"); }
      finally { connector.Abort(); }
      Assert.Equal("Invalid passphrase for the private key.", Assert.Throws<Exception>(() => Connect(null, dir + "/user_enc.pem", SshAuthenticationType.PublicKey, null, "not it")).Message);
    }

    // The server refuses a forward to a closed port: the open fails at once with its reason, and the
    // shared session goes on serving the tunnel that is already open.
    [Fact]
    public void ARefusedChannelFailsAtOnceAndLeavesTheSessionUp()
    {
      var closed = new TcpListener(IPAddress.Loopback, 0);
      closed.Start();
      int closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
      closed.Stop();
      RawSocketConnection open = Connect(null, dir + "/user_rsa", SshAuthenticationType.PublicKey, null);
      try
      {
        Exception refused = Assert.ThrowsAny<Exception>(() => Connect(null, dir + "/user_rsa", SshAuthenticationType.PublicKey, null, null, closedPort));
        Assert.Contains("refused", refused.Message);
        Echoes(open, "still up");
      }
      finally { open.Abort(); }

      // A refused session channel reads the server's reason in the same way and sends no CLOSE (this
      // session has no transport to send one on); the reply comes as the session hands it on (its type
      // and recipient channel read), as nothing here opens a session channel.
      var sink = new Devart.Common.SshChannelStream.ChannelBuffer();
      var channel = new SshChannel(new SshSession(new SessionConfig(), sink, "", ""), sink, SshChannelType.Session);
      var reply = new MpintWriter();
      reply.Put(4);
      reply.Put("open failed");
      reply.Put("");
      channel.HandlePacket(sink, PacketTypeSsh2.CHANNEL_OPEN_FAILURE, reply.Buffer.Length, new SshDataReader(reply.Buffer), true);
      Assert.Equal("open failed", sink.openError);
    }

    class BrokenWire : TransportBase
    {
      public BrokenWire() : base(null) { }
      internal override bool HasData { get { return false; } }
      internal override void WriteByte(byte value) { throw new IOException("Broken pipe"); }
      internal override void Write(byte[] buffer, int offset, int count) { throw new IOException("Broken pipe"); }
      internal override void Flush() { }
      internal override void Close() { }
    }

    class Tunnel : Devart.Common.NetSocket
    {
      public Tunnel(Devart.Common.SshChannelStream stream) : base("127.0.0.1", 1) { channel = stream; }
    }

    // The server's open confirmation makes a forwarded or an exec channel ready (the reply comes as
    // the session hands it on). When the connection then breaks, a write through the tunnel fails
    // with the error of its last attempt.
    [Fact]
    public void AConfirmedChannelIsReadyAndAWriteItCannotSendFails()
    {
      foreach (SshChannelType type in new[] { SshChannelType.DirectTcpip, SshChannelType.Exec })
      {
        var sink = new Devart.Common.SshChannelStream.ChannelBuffer();
        var session = new SshSession(new SessionConfig(), sink, "", "");
        var channel = new SshChannel(session, sink, type);
        var reply = new MpintWriter();
        reply.Put(7);
        reply.Put(65536);
        reply.Put(32768);
        channel.HandlePacket(sink, PacketTypeSsh2.CHANNEL_OPEN_CONFIRMATION, reply.Buffer.Length, new SshDataReader(reply.Buffer), true);
        Assert.True(sink.IsOpen(), type + " channel not ready");
        session.Transport = new BrokenWire();
        Stream stream = new Tunnel(new Devart.Common.SshChannelStream(null, channel)).GetStream();
        Assert.Equal("Broken pipe", Assert.Throws<IOException>(() => stream.Write(new byte[] { 1, 2, 3 }, 0, 3)).Message);
      }
    }

    [Fact]
    public void ForwardsAChannelThroughTheTunnelWithAPrivateKey()
    {
      RawSocketConnection connector = Connect(null, dir + "/user_rsa", SshAuthenticationType.PublicKey, dir + "/host_rsa.pub");
      try
      {
        Stream stream = connector.GetStream();
        // More than the channel windows of both sides, so window adjustments must flow.
        var data = new byte[300000];
        new Random(5).NextBytes(data);
        var writer = new Thread(() => stream.Write(data, 0, data.Length));
        writer.Start();
        var back = new byte[data.Length];
        int read = 0, n;
        while (read < back.Length && (n = stream.Read(back, read, back.Length - read)) > 0) read += n;
        writer.Join();
        Assert.Equal(data, back);
        Assert.True(connector.IsConnected);
      }
      finally
      {
        connector.Abort();
      }
    }

    // What the far end sends just before it closes is still read after the channel has closed.
    [Fact]
    public void BytesSentBeforeTheFarEndClosesAreStillRead()
    {
      var farewell = new TcpListener(IPAddress.Loopback, 0);
      farewell.Start();
      new Thread(() =>
      {
        try
        {
          using (TcpClient c = farewell.AcceptTcpClient())
          {
            c.GetStream().ReadByte();
            c.GetStream().Write(System.Text.Encoding.ASCII.GetBytes("bye"), 0, 3);
          }
        }
        catch { }
      }) { IsBackground = true }.Start();
      RawSocketConnection connector = Connect(null, dir + "/user_rsa", SshAuthenticationType.PublicKey, null, null, ((IPEndPoint)farewell.LocalEndpoint).Port);
      try
      {
        Stream stream = connector.GetStream();
        stream.Write(new byte[] { 1 }, 0, 1);
        for (int i = 0; i < 200 && connector.IsConnected; i++) Thread.Sleep(50);
        Assert.False(connector.IsConnected);
        byte[] back = new byte[3];
        int read = 0, n;
        while (read < back.Length && (n = stream.Read(back, read, back.Length - read)) > 0) read += n;
        Assert.Equal("bye", System.Text.Encoding.ASCII.GetString(back, 0, read));
      }
      finally
      {
        connector.Abort();
        farewell.Stop();
      }
    }

    // An application's connection string names the tunnel (the SSH:// protocol of the server and the SSH
    // keys): the session to the stand-in Oracle server runs through sshd's forwarded channel.
    [Fact]
    public void OracleConnectionOpensThroughTheTunnel()
    {
      using (var server = new Security.Tests.P015.OracleServerFixture())
      using (var connection = new Devart.Data.Oracle.OracleConnection(server.ConnectionString().Replace("Server=", "Server=SSH://") + ";SSH Host=127.0.0.1;SSH Port=" + port +
        ";SSH User=" + Environment.UserName + ";SSH Private Key=" + dir + "/user_rsa;SSH Authentication Type=PublicKey;SSH Host Key=" + dir + "/host_rsa.pub;SSH Strict Host Key Checking=true"))
      {
        connection.Open();
        Assert.Equal(2m, Convert.ToDecimal(new Devart.Data.Oracle.OracleCommand("SELECT 1 + 1 FROM DUAL", connection).ExecuteScalar()));
      }
    }

    // Strict host key checking refuses a server whose key is not the one given, or any server when none
    // is given; without it the given key is not checked.
    [Fact]
    public void RefusesAWrongPasswordAndAnUnknownHostKey()
    {
      Exception denied = Assert.ThrowsAny<Exception>(() => Connect("not the password", null, SshAuthenticationType.Password, null));
      Assert.Contains("Authentication failed", denied.Message);
      Exception unknown = Assert.ThrowsAny<Exception>(() => Connect(null, dir + "/user_rsa", SshAuthenticationType.PublicKey, dir + "/user_rsa.pub"));
      Assert.Contains("Host key verification failed", unknown.Message);
      Exception none = Assert.ThrowsAny<Exception>(() => Connect("secret", null, SshAuthenticationType.Password, null, strict: true));
      Assert.Contains("Host key verification failed", none.Message);
      RawSocketConnection loose = Connect(null, dir + "/user_rsa", SshAuthenticationType.PublicKey, dir + "/user_rsa.pub", strict: false);
      try { Echoes(loose, "not strict"); }
      finally { loose.Abort(); }
    }
  }
}
