using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Devart.Cryptography;
using Devart.Security.Ssh;
using Xunit;

namespace Security.Tests.P015Security
{
  // The SSH binary packet layer: packets written as the session sends them are read back by the
  // decoder into the session's queue, in clear and under AES-CTR with HMAC-SHA1.
  public class SshPacketTests
  {
    class Wire : TransportBase
    {
      public readonly MemoryStream Bytes = new MemoryStream();
      public Wire() : base(null) { }
      internal override bool HasData { get { return false; } }
      internal override void WriteByte(byte value) { Bytes.WriteByte(value); }
      internal override void Write(byte[] buffer, int offset, int count) { Bytes.Write(buffer, offset, count); }
      internal override void Flush() { }
      internal override void Close() { }
    }

    static readonly byte[] Key = new byte[16], Iv = new byte[16], MacKey = Encoding.ASCII.GetBytes("0123456789abcdef0123");

    static ICryptoTransform Ctr() { return new CounterModeAlgorithm(new AesManaged(), (byte[])Iv.Clone()).CreateEncryptor(Key, null); }
    static MacSettings Mac(bool etm) { return new MacSettings(new HashAlgorithmWrapper(new HMACSHA1(MacKey)), etm); }

    static PacketQueue Read(byte[] wire, ICryptoTransform decryptor, MacSettings mac, int chunk)
    {
      var queue = new PacketQueue();
      var decoder = new PacketDecoder(queue);
      if (decryptor != null) decoder.SetCipher(decryptor, mac);
      var buffer = new ReceiveBuffer();
      for (int i = 0; i < wire.Length; i += chunk)
      {
        int n = Math.Min(chunk, wire.Length - i);
        buffer.Ensure(n);
        Buffer.BlockCopy(wire, i, buffer.Buffer, buffer.Length, n);
        buffer.Length += n;
        int missing;
        ((IReceiveHandler)decoder).ProcessReceived(buffer, out missing);
      }
      return queue;
    }

    [Fact]
    public void PacketsRoundTripInClearAndEncrypted()
    {
      var random = new Random(3);
      byte[][] payloads = { Encoding.ASCII.GetBytes("\x05ssh-userauth"), new byte[300], new byte[1] };
      random.NextBytes(payloads[1]);
      foreach (bool encrypted in new[] { false, true })
        foreach (bool etm in new[] { false, true })
        {
          var wire = new Wire();
          ICryptoTransform enc = encrypted ? Ctr() : null;
          MacSettings mac = encrypted ? Mac(etm) : null;
          for (int i = 0; i < payloads.Length; i++)
          {
            SshPacket p = SshPacket.CreateOutbound(payloads[i], 0, payloads[i].Length, encrypted ? 16 : 8, random, mac);
            p.WriteTo(wire, enc, mac, i);
          }
          // fed in small pieces, as the socket hands them over
          PacketQueue queue = Read(wire.Bytes.ToArray(), encrypted ? Ctr() : null, encrypted ? Mac(etm) : null, 7);
          foreach (byte[] payload in payloads)
            Assert.Equal(payload, queue.Dequeue().Payload());
          Assert.Null(queue.Dequeue());
          Assert.Equal(QueueState.Open, queue.State);
        }
    }

    [Fact]
    public void TamperedPacketIsReportedAsMacError()
    {
      var wire = new Wire();
      MacSettings mac = Mac(false);
      SshPacket.CreateOutbound(new byte[40], 0, 40, 16, new Random(1), mac).WriteTo(wire, Ctr(), mac, 0);
      byte[] bytes = wire.Bytes.ToArray();
      bytes[20] ^= 1;
      PacketQueue queue = Read(bytes, Ctr(), Mac(false), bytes.Length);
      Assert.Null(queue.Dequeue());
      Assert.Equal(QueueState.Error, queue.State);
      Assert.Equal("MAC Error", queue.ErrorMessage);
    }
  }
}
