using System;

namespace Devart.Cryptography.PKI
{
  /// <summary>PKCS#1 v1.5 block padding: 00 | type | pad bytes | 00 | data.</summary>
  internal static class Pkcs1Padding
  {
    /// <summary>Strips the padding of the given block type from a block whose leading zero is already gone.</summary>
    public static BigNumber Unpad(BigNumber block, int type)
    {
      byte[] data = block.k();
      if (data.Length < 11 || data[0] != type)
        throw new PkiException("Invalid padding.");
      int i = 1;
      while (i < data.Length && data[i] != 0)
      {
        if (type == 1 && data[i] != 0xFF)
          throw new PkiException("Invalid padding.");
        i++;
      }
      if (i >= data.Length - 1 || i < 9)
        throw new PkiException("Invalid padding.");
      byte[] result = new byte[data.Length - i - 1];
      Buffer.BlockCopy(data, i + 1, result, 0, result.Length);
      return new BigNumber(result);
    }

    /// <summary>Pads a message with block type 1 to length bytes.</summary>
    public static BigNumber Pad(BigNumber message, int length)
    {
      byte[] data = message.k();
      if (data.Length > length - 11)
        throw new PkiException("Message is too long.");
      byte[] block = new byte[length];
      block[1] = 1;
      for (int i = 2; i < length - data.Length - 1; i++)
        block[i] = 0xFF;
      Buffer.BlockCopy(data, 0, block, length - data.Length, data.Length);
      return new BigNumber(block);
    }
  }

  /// <summary>The DER DigestInfo prefix of a SHA-1 hash.</summary>
  internal static class Sha1DigestInfo
  {
    public static readonly byte[] Prefix = { 0x30, 0x21, 0x30, 0x09, 0x06, 0x05, 0x2B, 0x0E, 0x03, 0x02, 0x1A, 0x05, 0x00, 0x04, 0x14 };
  }
}
