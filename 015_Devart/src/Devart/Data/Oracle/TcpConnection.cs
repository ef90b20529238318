/*
 * Opens a plain TCP connection as a TimedConnector: Run resolves the host and connects, and
 * GetStream afterwards returns the client's network stream. Run stores any exception in Failure
 * rather than throwing. Status sets both the send and receive timeouts when the client is created,
 * and ApplyStatus changes them on an existing client. OracleHelper.packetBufferSizeValue, when
 * positive, sets both socket buffer sizes.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace Devart.Data.Oracle
{
  internal class TcpConnection : TimedConnector
  {
    private TcpClient client;

    public override bool IsConnected
    {
      // Requires both the TcpClient and its underlying socket to exist, then relies on the
      // socket's Connected flag.
      get { return this.client != null && this.client.Client != null && this.client.Client.Connected; }
    }

    public override void Abort()
    {
      if (this.client == null)
        return;
      this.client.Close();
    }

    private TcpClient CreateClient(AddressFamily addressFamily)
    {
      // Unknown uses the parameterless constructor, leaving the address family to TcpClient.
      TcpClient tcpClient;
      if (addressFamily == AddressFamily.Unknown)
      {
        tcpClient = new TcpClient();
      }
      else
      {
        tcpClient = new TcpClient(addressFamily);
      }
      tcpClient.ReceiveTimeout = this.Status;
      tcpClient.SendTimeout = this.Status;
      if (OracleHelper.packetBufferSizeValue > 0)
      {
        tcpClient.ReceiveBufferSize = OracleHelper.packetBufferSizeValue;
        tcpClient.SendBufferSize = OracleHelper.packetBufferSizeValue;
      }
      return tcpClient;
    }

    protected override void Run()
    {
      try
      {
        // A host that passes either check is parsed directly. IPAddress.Parse throws on text that
        // is not an address, and that exception ends up in Failure.
        if (TimedConnector.IsNumericHost(this.HostName) || TimedConnector.IsHostCharsValid(this.HostName))
        {
          System.Net.IPAddress address = System.Net.IPAddress.Parse(this.HostName);
          this.client = this.CreateClient(address.AddressFamily);
          this.client.Connect(address, this.Port);
        }
        else
        {
          // Takes the first IPv4 address, otherwise the first IPv6 address. For a list of [v6,
          // v4], the v6 address is kept until the v4 entry replaces it and ends the loop. With
          // neither family present, TcpClient connects by host name.
          System.Net.IPAddress obj = null;
          System.Net.IPHostEntry hostEntry = System.Net.Dns.GetHostEntry(this.HostName);
          for (int i = 0; i < hostEntry.AddressList.Length; i++)
          {
            if (hostEntry.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
            {
              obj = hostEntry.AddressList[i];
              break;
            }
            if (obj == null && hostEntry.AddressList[i].AddressFamily == AddressFamily.InterNetworkV6)
            {
              obj = hostEntry.AddressList[i];
            }
          }
          if (obj != null)
          {
            this.client = this.CreateClient(obj.AddressFamily);
            this.client.Connect(obj, this.Port);
          }
          else
          {
            this.client = this.CreateClient(AddressFamily.Unknown);
            this.client.Connect(this.HostName, this.Port);
          }
        }
      }
      catch (Exception ex)
      {
        this.Failure = ex;
      }
    }

    protected override void ApplyStatus(int timeout)
    {
      if (this.client == null)
        return;
      this.client.ReceiveTimeout = timeout;
      this.client.SendTimeout = timeout;
    }

    /// <summary>
    /// Valid only after Run has succeeded; client is null otherwise.
    /// </summary>
    public override Stream GetStream()
    {
      return this.client.GetStream();
    }
  }
}
