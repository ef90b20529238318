using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Devart.Common;
using Xunit;

namespace Security.Tests.P015Security
{
  // HttpProxyConnection through a small CONNECT proxy on loopback to an echo port.
  public class HttpProxyTests : IDisposable
  {
    readonly TcpListener echo = new TcpListener(IPAddress.Loopback, 0), proxy = new TcpListener(IPAddress.Loopback, 0);
    string lastRequest;
    volatile string proxyStatus = "200 Connection established";

    public HttpProxyTests()
    {
      echo.Start();
      proxy.Start();
      new Thread(() => Serve(echo, c => { var s = c.GetStream(); var b = new byte[256]; int n; while ((n = s.Read(b, 0, b.Length)) > 0) s.Write(b, 0, n); })) { IsBackground = true }.Start();
      new Thread(() => Serve(proxy, Tunnel)) { IsBackground = true }.Start();
    }

    static void Serve(TcpListener listener, Action<TcpClient> handle)
    {
      try { while (true) { TcpClient c = listener.AcceptTcpClient(); new Thread(() => { try { using (c) handle(c); } catch { } }) { IsBackground = true }.Start(); } }
      catch { }
    }

    void Tunnel(TcpClient client)
    {
      var s = client.GetStream();
      var request = new StringBuilder();
      while (!request.ToString().EndsWith("\r\n\r\n")) request.Append((char)s.ReadByte());
      lastRequest = request.ToString();
      string[] target = lastRequest.Split(' ')[1].Split(':');
      byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 " + proxyStatus + "\r\n\r\n");
      s.Write(reply, 0, reply.Length);
      if (!proxyStatus.StartsWith("200")) return;
      using (var upstream = new TcpClient(target[0], int.Parse(target[1])))
      {
        var u = upstream.GetStream();
        new Thread(() => { try { u.CopyTo(s); } catch { } }) { IsBackground = true }.Start();
        s.CopyTo(u);
      }
    }

    HttpProxyConnection Connect()
    {
      var connection = new HttpProxyConnection("127.0.0.1", ((IPEndPoint)echo.LocalEndpoint).Port);
      connection.Proxy = new ProxyOptions { Host = "127.0.0.1", Port = ((IPEndPoint)proxy.LocalEndpoint).Port, UserName = "scott", Password = "tiger" };
      connection.ReadTimeout = 5000;
      connection.Open();
      return connection;
    }

    [Fact]
    public void TunnelsThroughConnectWithBasicAuthentication()
    {
      HttpProxyConnection connection = Connect();
      byte[] ping = Encoding.ASCII.GetBytes("ping over the tunnel");
      connection.Write(ping, 0, ping.Length);
      var back = new byte[ping.Length];
      int read = 0;
      while (read < back.Length) read += connection.Read(back, read, back.Length - read);
      Assert.Equal(ping, back);
      Assert.True(connection.IsConnected);
      Assert.StartsWith("CONNECT 127.0.0.1:" + ((IPEndPoint)echo.LocalEndpoint).Port + " HTTP/1.1\r\n", lastRequest);
      Assert.Contains("Proxy-Authorization: Basic " + Convert.ToBase64String(Encoding.Default.GetBytes("scott:tiger")), lastRequest);
      connection.Close();
      Assert.Throws<InvalidOperationException>(() => connection.Read(back, 0, 1));
    }

    [Fact]
    public void ProxyRefusalSurfacesAsProviderException()
    {
      proxyStatus = "407 Proxy Authentication Required";
      var e = Assert.Throws<ProviderException>(() => Connect());
      Assert.Equal("HTTP error 407", e.InnerException.Message);
    }

    public void Dispose()
    {
      echo.Stop();
      proxy.Stop();
    }
  }
}
