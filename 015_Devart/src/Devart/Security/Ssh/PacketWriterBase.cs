using System.IO;
using System.Text;
using Devart.Cryptography;

namespace Devart.Security.Ssh
{
  /// <summary>
  /// Builds an SSH message in memory: uint32 and byte fields big-endian, strings as uint32 length
  /// plus bytes (RFC 4251, 5). Put(byte[]) and WriteBlob write a string; Write(byte[]) and PutRaw
  /// write the bytes alone.
  /// </summary>
  internal abstract class PacketWriterBase
  {
    private readonly MemoryStream stream = new MemoryStream();

    public byte[] Buffer
    {
      get { return stream.ToArray(); }
    }

    public byte[] ToArray()
    {
      return stream.ToArray();
    }

    public void PutByte(byte value)
    {
      stream.WriteByte(value);
    }

    public void WriteByte(byte value)
    {
      stream.WriteByte(value);
    }

    public void PutRaw(byte[] data)
    {
      stream.Write(data, 0, data.Length);
    }

    public void Write(byte[] data)
    {
      PutRaw(data);
    }

    public void Put(int value)
    {
      byte[] buffer = new byte[4];
      SshWire.EncodeInt32(buffer, 0, value);
      PutRaw(buffer);
    }

    public void WriteInt32(int value)
    {
      Put(value);
    }

    public void Put(bool value)
    {
      PutByte(value ? (byte)1 : (byte)0);
    }

    public void Put(byte[] data)
    {
      Put(data.Length);
      PutRaw(data);
    }

    /// <summary>A string field holding count bytes of data from offset.</summary>
    public void Put(byte[] data, int offset, int count)
    {
      Put(count);
      stream.Write(data, offset, count);
    }

    /// <summary>Empties the writer for the next message.</summary>
    public void Reset()
    {
      stream.SetLength(0);
    }

    public void WriteBlob(byte[] data)
    {
      Put(data);
    }

    public void Put(string value)
    {
      Put(Encoding.UTF8.GetBytes(value));
    }

    public void Write(string value)
    {
      Put(value);
    }

    public abstract void WriteMpint(BigNumber value);
  }

  /// <summary>
  /// The SSH protocol version of a session: Ssh1 is SSH-1, which is not supported, Ssh2 is SSH-2.
  /// </summary>
  internal enum SshEncryptionMode
  {
    Ssh1 = 0,
    Ssh2 = 1,
  }
}
