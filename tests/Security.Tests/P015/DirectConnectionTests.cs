using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>
  /// Connecting over 015's own TNS client (OracleConnectionCore) against the stand-in server.
  /// </summary>
  public class DirectConnectionTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public DirectConnectionTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void OpensAndClosesAndAWrongPasswordGetsTheServersLogonError()
    {
      using (var connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        Assert.Equal(System.Data.ConnectionState.Open, connection.State);
        connection.Close();
        Assert.Equal(System.Data.ConnectionState.Closed, connection.State);
      }
      using (var connection = new OracleConnection(server.ConnectionString("wrong")))
      {
        var error = Assert.Throws<OracleException>(() => connection.Open());
        Assert.Equal(1017, error.ErrorCode);
        Assert.Equal(System.Data.ConnectionState.Closed, connection.State);
      }
      // A server that accepts the transport, then answers the info exchange with a version the
      // client does not take (3): Open fails, and the client closes the network session it opened.
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      try
      {
        Task<bool> peer = Task.Run(() =>
        {
          using (TcpClient client = listener.AcceptTcpClient())
          {
            NetworkStream stream = client.GetStream();
            client.ReceiveTimeout = 10000;
            string connect = Encoding.ASCII.GetString(ReadPacket(stream));
            if (connect.IndexOf("(DESCRIPTION", StringComparison.OrdinalIgnoreCase) < 0)
              ReadPacket(stream);
            stream.Write(new byte[] { 0, 24, 0, 0, 2, 0, 0, 0, 1, 0x3A, 0, 0, 0x20, 0, 0x7f, 0xff, 1, 0, 0, 0, 0, 24, 0, 0 }, 0, 24);
            ReadPacket(stream);
            byte[] info = { 1, 3, 0, (byte)'x', 0, 0, 0, 1, 0, 0 };
            byte[] packet = new byte[10 + info.Length];
            packet[1] = (byte)packet.Length;
            packet[4] = 6;
            Buffer.BlockCopy(info, 0, packet, 10, info.Length);
            stream.Write(packet, 0, packet.Length);
            try
            {
              byte[] rest = new byte[256];
              while (stream.Read(rest, 0, rest.Length) > 0) { }
              return true;
            }
            catch (IOException)
            {
              return false;
            }
          }
        });
        using (var connection = new OracleConnection("Direct=true;Server=127.0.0.1;Port=" + ((IPEndPoint)listener.LocalEndpoint).Port + ";SID=orcl;User Id=scott;Password=tiger;Pooling=false"))
        {
          Assert.EndsWith(" 444", Assert.ThrowsAny<Exception>(() => connection.Open()).Message);
          Assert.True(peer.Result, "the client kept its network session open");
        }
      }
      finally
      {
        listener.Stop();
      }
    }

    private static byte[] ReadPacket(Stream stream)
    {
      byte[] header = ReadFully(stream, 8);
      return ReadFully(stream, ((header[0] << 8) | header[1]) - 8);
    }

    private static byte[] ReadFully(Stream stream, int count)
    {
      byte[] data = new byte[count];
      for (int read = 0; read < count; )
      {
        int n = stream.Read(data, read, count - read);
        if (n == 0)
          throw new EndOfStreamException();
        read += n;
      }
      return data;
    }
  }
}
