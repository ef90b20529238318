/*
 * Helpers for the SSH wire format. They pick the version banner from the mode and convert
 * big-endian 32-bit integers between buffers and streams. They also read an exact byte count from
 * a stream and search a string array.
 */
using System.IO;

namespace Devart.Security.Ssh
{
  internal class SshWire
  {
    public static string GetVersionString(SshEncryptionMode version) {
      // Any mode other than the default value selects the 2.0 banner.
      if (version != default(SshEncryptionMode)) {
        return "SSH-2.0-Devart-1.0";
      }
      return "SSH-1.5-Devart-1.0";
    }

    public static int ReadInt32(Stream stream) {
      byte[] buffer = new byte[4];
      SshWire.ReadFully(stream, buffer, 0, buffer.Length);
      return SshWire.DecodeInt32(buffer, 0);
    }

    public static int DecodeInt32(byte[] buffer, int offset) {
      // Big-endian, so the bytes 00 00 01 02 decode to 258.
      return (((0 | (int) buffer[offset]) << 8 | (int) buffer[offset + 1]) << 8 | (int) buffer[offset + 2]) << 8 | (int) buffer[offset + 3];
    }

    public static void EncodeInt32(byte[] buffer, int offset, int value) {
      int num = value;
      // Each mask picks out one byte, highest first, so 258 is written as 00 00 01 02.
      uint part = (uint) (num & -16777216);
      part >>= 24;
      buffer[offset] = (byte) part;
      part = (uint) (num & 16711680);
      part >>= 16;
      buffer[offset + 1] = (byte) part;
      part = (uint) (num & 65280);
      part >>= 8;
      buffer[offset + 2] = (byte) part;
      part = (uint) (num & 255);
      buffer[offset + 3] = (byte) part;
    }

    public static void WriteInt32(Stream stream, int value) {
      byte[] buffer = new byte[4];
      SshWire.EncodeInt32(buffer, 0, value);
      stream.Write(buffer, 0, buffer.Length);
    }

    public static void ReadFully(Stream stream, byte[] buffer, int offset, int count) {
      // Stream.Read may return fewer bytes than asked, so the read repeats. A zero return while
      // bytes remain throws EndOfStreamException. With count 0, one zero-length read is made and
      // the method returns.
      do {
        int read = stream.Read(buffer, offset, count);
        if (read == 0 && count > 0) {
          throw new EndOfStreamException();
        }
        count -= read;
        offset += read;
      }
      while (count > 0);
    }

    public static bool Contains(string[] values, string value) {
      for (int i = 0; i < values.Length; i++) {
        // String == compares ordinally and is case-sensitive.
        if (values[i] == value) {
          return true;
        }
      }
      return false;
    }
  }
}
