using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Opens the connection through the SSH tunnel socket, passing along every SSH option before
  /// connecting.
  /// </summary>
  internal class RawSocketConnection : TimedConnector
  {
    private SshOptions sshOptions;

    public RawSocketConnection(SshOptions options)
    {
      this.sshOptions = options;
    }

    private Devart.Common.NetSocket CreateSocket(System.Net.Sockets.AddressFamily addressFamily)
    {
      Devart.Common.NetSocket socketClient = new Devart.Common.NetSocket(this.HostName, this.Port);
      socketClient.c(this.sshOptions.a());
      socketClient.b(this.sshOptions.b());
      socketClient.d(this.sshOptions.c());
      socketClient.e(this.sshOptions.bzd());
      socketClient.f(this.sshOptions.e());
      socketClient.g(this.sshOptions.f());
      socketClient.h(this.sshOptions.g());
      socketClient.a(this.sshOptions.GetAuthMethod());
      socketClient.i(this.sshOptions.HostKey);
      socketClient.a(this.sshOptions.StrictHostKeyChecking);
      socketClient.e(this.Status);
      return socketClient;
    }

    /// <summary>
    /// This may run on a separate thread. Errors are stored in Failure instead of being thrown, so
    /// the caller that waits on the timeout can report them.
    /// </summary>
    protected override void Run()
    {
      try
      {
        this.cld = this.CreateSocket(System.Net.Sockets.AddressFamily.Unknown);
        this.cld.s();
      }
      catch (Exception ex)
      {
        this.Failure = ex;
      }
    }

    protected override void ApplyStatus(int timeout)
    {
      if (this.cld == null)
        return;
      this.cld.e(timeout);
    }

    /// <summary>
    /// The socket is cleared even if closing it throws, so IsConnected becomes false after any
    /// abort.
    /// </summary>
    public override void Abort()
    {
      try
      {
        if (this.cld != null)
          this.cld.t();
      }
      finally
      {
        this.cld = (Devart.Common.NetSocket) null;
      }
    }

    public override Stream GetStream()
    {
      return this.cld.u();
    }

    public override bool IsConnected
    {
      get { return this.cld != null && this.cld.z(); }
    }
  }
}
