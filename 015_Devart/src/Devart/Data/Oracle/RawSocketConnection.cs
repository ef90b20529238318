/*
 * Connects through a Devart.Common.NetSocket configured from SshOptions, as a TimedConnector whose
 * Run opens the socket and whose GetStream hands out the socket's stream. Run stores any exception
 * in Failure instead of throwing, so callers must check Failure after it returns. Status supplies
 * the open timeout, and ApplyStatus passes a new timeout to an existing socket.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace Devart.Data.Oracle
{
  internal class RawSocketConnection : TimedConnector
  {
    private SshOptions sshOptions;
    private Devart.Common.NetSocket cld;

    public RawSocketConnection(SshOptions options)
    {
      this.sshOptions = options;
    }

    /// <summary>
    /// Copies every SSH setting onto the socket, then calls OpenWithTimeout with Status before
    /// returning it; Run calls Open afterwards.
    /// </summary>
    private Devart.Common.NetSocket CreateSocket(System.Net.Sockets.AddressFamily addressFamily)
    {
      Devart.Common.NetSocket socketClient = new Devart.Common.NetSocket(this.HostName, this.Port);
      socketClient.SshHost = this.sshOptions.Host;
      socketClient.SshPort = this.sshOptions.Port;
      socketClient.SshUser = this.sshOptions.User;
      socketClient.SetPassword(this.sshOptions.Password);
      socketClient.SetCipherList(this.sshOptions.CipherList);
      socketClient.KeyFile = this.sshOptions.PrivateKey;
      socketClient.SetKeyPassphrase(this.sshOptions.Passphrase);
      socketClient.Authentications = this.sshOptions.GetAuthMethod();
      socketClient.PublicKeyUrl = this.sshOptions.HostKey;
      socketClient.StrictHostKeyChecking = this.sshOptions.StrictHostKeyChecking;
      socketClient.OpenWithTimeout(this.Status);
      return socketClient;
    }

    protected override void Run()
    {
      try
      {
        this.cld = this.CreateSocket(System.Net.Sockets.AddressFamily.Unknown);
        this.cld.Open();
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
      this.cld.OpenWithTimeout(timeout);
    }

    /// <summary>
    /// The field is cleared in finally, so it ends up null even if Close throws, and IsConnected
    /// then reports false.
    /// </summary>
    public override void Abort()
    {
      try
      {
        if (this.cld != null)
          this.cld.Close();
      }
      finally
      {
        this.cld = (Devart.Common.NetSocket) null;
      }
    }

    /// <summary>
    /// Valid only after a successful Run; before that, or after Abort, cld is null.
    /// </summary>
    public override Stream GetStream()
    {
      return this.cld.GetStream();
    }

    public override bool IsConnected
    {
      get { return this.cld != null && this.cld.IsConnected; }
    }
  }
}
