using System;
using System.Security.Cryptography;

namespace Devart.Licensing
{
  /// <summary>
  /// AES in CBC mode with a zero IV and no padding, for MachineBoundCipher: encrypts data from an
  /// offset, zero-filled to whole 16-byte blocks, and decrypts back to a given length.
  /// </summary>
  internal static class c
  {
    private static SymmetricAlgorithm Create(byte[] key)
    {
      Rijndael aes = Rijndael.Create();
      aes.Mode = CipherMode.CBC;
      aes.Padding = PaddingMode.None;
      aes.Key = key;
      aes.IV = new byte[16];
      return aes;
    }

    public static byte[] a(byte[] key, byte[] data, int offset)
    {
      byte[] padded = new byte[(data.Length - offset + 15) / 16 * 16];
      Buffer.BlockCopy(data, offset, padded, 0, data.Length - offset);
      using (SymmetricAlgorithm aes = Create(key))
        return aes.CreateEncryptor().TransformFinalBlock(padded, 0, padded.Length);
    }

    public static byte[] a(byte[] key, byte[] data, int offset, int length)
    {
      byte[] plain;
      using (SymmetricAlgorithm aes = Create(key))
        plain = aes.CreateDecryptor().TransformFinalBlock(data, offset, data.Length - offset);
      byte[] result = new byte[length];
      Buffer.BlockCopy(plain, 0, result, 0, length);
      return result;
    }
  }
}
