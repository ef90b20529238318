namespace Devart.Common
{
  using global::Devart.Data.Oracle;
  using System;
  using System.IO;
  using System.Net.Sockets;
  using System.Text;
  using System.Text.RegularExpressions;


  /// <summary>
  /// Represents a network stream.
  /// </summary>
  internal class HttpProxyConnection : SecureChannel
  {
    /// <summary>
    /// host and port are the final destination. With HTTP tunneling they go into the CONNECT line,
    /// while TCP connects to GetInner().Host and GetInner().Port.
    /// </summary>
    private string host;
    private int port;
    private int receiveBufferSize;
    private int sendBufferSize;
    private TcpClient tcpClient;
    private Stream stream;
    private bool useIP;
    private int timeout;

    /// <summary>
    /// Initializes a new instance of the HttpProxyConnection class.
    /// </summary>
    /// <param name="host">The host to connect to.</param>
    /// <param name="port">The port to connect to.</param>
    public HttpProxyConnection(string host, int port) : this(host, port, 0, 0) {
    }

    /// <summary>
    /// Initializes a new instance of the HttpProxyConnection class.
    /// </summary>
    /// <param name="host">The host to connect to.</param>
    /// <param name="port">The port to connect to.</param>
    /// <param name="receiveBufferSize">The size of the receive buffer in bytes.</param>
    /// <param name="sendBufferSize">The size of the send buffer in bytes.</param>
    public HttpProxyConnection(string host, int port, int receiveBufferSize, int sendBufferSize) {
      this.host = host;
      this.port = port;
      this.receiveBufferSize = receiveBufferSize;
      this.sendBufferSize = sendBufferSize;
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the connection is made with a client created without a host.
    /// </summary>
    public bool tryWithIp {
      get {
        return this.useIP;
      }
      set {
        this.useIP = value;
      }
    }

    /// <summary>
    /// Establishes a connection to the specified host using the specified port.
    /// </summary>
    /// <param name="alwaysUsedHttpTunneling">True if the connection is established using http proxy.</param>
    protected override void OpenStream(bool alwaysUsedHttpTunneling) {
      // True connects to the proxy and tunnels with CONNECT; false connects straight to host and
      // port.
      if (alwaysUsedHttpTunneling) {
        stream = openHttpConnection();
      } else {
        stream = openCommonConnection(host, port);
      }

      GC.SuppressFinalize(stream);
    }

    private Stream openHttpConnection() {
      try {
        // Any failure to reach the proxy, socket errors included, surfaces as ProviderException.
        stream = openCommonConnection(GetInner().Host, GetInner().Port);
      } catch (Exception ex) {
        throw new ProviderException(ex);
      }

      // Sends a CONNECT request and receives a response from the HTTP proxy.
      Encoding encoding = Encoding.Default;
      byte[] connectRequest;
      // With a user name the request is HTTP/1.1 and carries Basic credentials, the Base64 of
      // "user:password" in Encoding.Default. Without one it is HTTP/1.0 with no authorization
      // header.
      if (!string.IsNullOrEmpty(GetInner().UserName)) {
        byte[] userNamePassword = encoding.GetBytes(GetInner().UserName + ":" + GetInner().Password);
        string credentials = Convert.ToBase64String(userNamePassword, 0, userNamePassword.Length);
        connectRequest = encoding.GetBytes("CONNECT " + host + ":" + port +
          " HTTP/1.1\r\nUser-Agent: " + getAssemblyName() + "\r\nProxy-Authorization: Basic " + credentials + "\r\n\r\n");
      } else {
        connectRequest = encoding.GetBytes("CONNECT " + host + ":" + port +
          " HTTP/1.0\r\nUser-Agent: " + getAssemblyName() + "\r\n\r\n");
      }
      stream.Write(connectRequest, 0, connectRequest.Length);

      // Only a single Read of up to 2000 bytes is examined, so the status line must arrive in that
      // read.
      byte[] readBuffer = new byte[2000];
      int bytesRead = stream.Read(readBuffer, 0, readBuffer.Length);
      try {
        // Zero bytes means the proxy answered nothing. This and any bad status are wrapped in
        // ProviderException.
        if (bytesRead == 0) {
          throw new ApplicationException("Proxy returned no data.");
        }

        receiveResponseFromHttpProxy(readBuffer);
        
        return stream;
      } catch (Exception ex) {
        throw new ProviderException(ex);
      }
    }

    /// <summary>
    /// Receives a response from the HTTP proxy and checks whether the proxy connected to the peer or not.
    /// </summary>
    /// <param name="buffer">The buffer that contains the received response.</param>
    private void receiveResponseFromHttpProxy(byte[] buffer) {
      // The whole buffer is decoded, unused zero bytes included, and the first match counts.
      // "HTTP/1.1 200 Connection established" gives version "1.1" and code "200"; "HTTP/1.0 407
      // ..." throws "HTTP error 407".
      Match m = Regex.Match(System.Text.Encoding.ASCII.GetString(buffer), @"HTTP/([0-9.]+)\s(\d+)");
      if (!m.Success || m.Groups.Count != 3) {
        throw new InvalidOperationException("Invalid response received.");
      }
      string version = m.Groups[1].Value;
      if (version != "1.1" && version != "1.0") {
        throw new InvalidOperationException("Unknown HTTP version: " + version + ". Only HTTP 1.1 and 1.0 are supported.");
      }
      string code = m.Groups[2].Value;
      if (code != "200") {
        throw new InvalidOperationException("HTTP error " + code);
      }
    }

    private Stream openCommonConnection(string hostname, int port) {
      // An IP literal is parsed and connected to directly; a name goes through Connect(host,
      // port). Errors on this path pass through unwrapped.
      if (tryWithIp) {
        tcpClient = new TcpClient();
        if (!StringUtil.isIP(hostname)) {
          tcpClient.Connect(hostname, port);
        } else {
          System.Net.IPAddress ip = System.Net.IPAddress.Parse(hostname);
          tcpClient.Connect(ip, port);
        }
      } else {
        // The constructor both resolves and connects. SocketException passes through as is;
        // anything else becomes ConnectFailedException.
        try {
          tcpClient = new TcpClient(hostname, port);
        } catch (Exception e) {
          if (e is SocketException)
            throw;
          else
            throw new ConnectFailedException(e);
        }
      }

      // NoDelay sends small packets at once instead of coalescing them. A ReceiveTimeout of 0
      // means reads never time out.
      tcpClient.NoDelay = true;
      tcpClient.ReceiveTimeout = timeout;
      // A size of 0 keeps the system default.
      if (receiveBufferSize > 0) {
        tcpClient.ReceiveBufferSize = receiveBufferSize;
      }

      // A positive sendBufferSize is passed to SocketKeepAlive.EnableKeepAlive as its argument.
      if (sendBufferSize > 0) {
        SocketKeepAlive.EnableKeepAlive(tcpClient.Client, sendBufferSize);
      }

      //To do not send a "close the socket" request to underlying tcp protocol stack 
      //after the current stream will be closed. 
      GC.SuppressFinalize(tcpClient.Client);

      return tcpClient.GetStream();
    }

    /// <summary>
    /// Closes the stream.
    /// </summary>
    protected override void CloseSocket() {
      // tcpClient stays assigned, but once stream is null, reads and writes throw "Stream not
      // opened".
      if (tcpClient != null) {
        tcpClient.Close();
      }
      stream = null;
    }

    protected override int ReadStream(byte[] buffer, int offset, int count) {
      if (stream == null)
        throw new System.InvalidOperationException("Stream not opened.");
      try {
        return stream.Read(buffer, offset, count);
      } catch (System.Exception e) {
        if (IsTimeout(e))
          throw new System.TimeoutException(ErrorMessages.GetString("Timeout_Exception"), e);
        else
          throw e;
      }
    }

    /// <summary>
    /// Determines whether the exception is any kind of timeout exception.
    /// </summary>
    /// <param name="e"></param>
    /// <returns>True if there is any kind of timeout exception.</returns>
    protected override bool IsTimeoutException(System.Exception e) {

      // NetworkStream reports socket errors as an IOException with the SocketException inside, so
      // only that wrapped TimedOut counts. A bare SocketException returns false.
      IOException ioException = e as IOException;
      if (ioException != null) {
        SocketException socketException = ioException.InnerException as SocketException;
        if (socketException != null && socketException.SocketErrorCode == SocketError.TimedOut)
          return true;
      }
      return false;
    }

    protected override void WriteStream(byte[] buffer, int offset, int count) {
      if (stream == null)
        throw new System.InvalidOperationException("Stream not opened.");
      stream.Write(buffer, offset, count);
    }

    /// <summary>
    /// Gets or sets the maximum number of milliseconds after which a synchronous Receive call will time out.
    /// </summary>
    public override int ReadTimeout {
      get {
        // The getter refreshes the cached value from the live client.
        if (tcpClient != null)
          this.timeout = tcpClient.ReceiveTimeout;
        return this.timeout;
      }
      set {
        this.timeout = value;
        if (tcpClient != null) {
          tcpClient.ReceiveTimeout = timeout;
        }
      }
    }

    public override bool IsConnected {
      get {
        // Both the base state and TcpClient.Connected must be true. Connected reflects the last
        // socket operation, not a live probe.
        bool value = base.IsConnected;
        if (value && tcpClient != null) {
          return tcpClient.Connected;
        } else {
          return value;
        }
      }
    }

    public System.Net.IPEndPoint RemoteEndPoint {
      get {
        // Null before any client has been created.
        if (tcpClient != null) {
          return (System.Net.IPEndPoint)tcpClient.Client.RemoteEndPoint;
        } else {
          return null;
        }
      }
    }
  }
}
