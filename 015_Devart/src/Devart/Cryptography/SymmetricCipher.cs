using System;

namespace Devart.Cryptography
{
  /// <summary>
  /// Single DES over DesCore. b(key) sets the key; a/b with an explicit iv run CBC encryption and
  /// decryption, updating iv. The block-mode routines used by the CryptoTransformBase transforms
  /// chain through IV.
  /// </summary>
  internal class SymmetricCipher
  {
    private uint[] schedule;
    private byte[] iv = new byte[8];

    public int BlockSize
    {
      get { return 64; }
    }

    public byte[] IV
    {
      get { return (byte[])iv.Clone(); }
      set { Buffer.BlockCopy(value, 0, iv, 0, 8); }
    }

    public void b(byte[] key)
    {
      byte[] k = new byte[8];
      Buffer.BlockCopy(key, 0, k, 0, Math.Min(8, key.Length));
      schedule = DesCore.DESKeySchedule(k, 0);
    }

    /// <summary>CBC encryption with the given chaining block.</summary>
    public void a(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, byte[] chain)
    {
      for (int i = 0; i < count; i += 8)
      {
        for (int j = 0; j < 8; j++)
          chain[j] ^= input[inputOffset + i + j];
        DesCore.EncryptBlock(chain, 0, output, outputOffset + i, schedule);
        Buffer.BlockCopy(output, outputOffset + i, chain, 0, 8);
      }
    }

    /// <summary>CBC decryption with the given chaining block.</summary>
    public void b(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, byte[] chain)
    {
      byte[] saved = new byte[8];
      for (int i = 0; i < count; i += 8)
      {
        Buffer.BlockCopy(input, inputOffset + i, saved, 0, 8);
        DesCore.DecryptBlock(input, inputOffset + i, output, outputOffset + i, schedule);
        for (int j = 0; j < 8; j++)
          output[outputOffset + i + j] ^= chain[j];
        Buffer.BlockCopy(saved, 0, chain, 0, 8);
      }
    }

    /// <summary>ECB encryption.</summary>
    public void e(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
      for (int i = 0; i < count; i += 8)
        DesCore.EncryptBlock(input, inputOffset + i, output, outputOffset + i, schedule);
    }

    /// <summary>ECB decryption.</summary>
    public void d(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
      for (int i = 0; i < count; i += 8)
        DesCore.DecryptBlock(input, inputOffset + i, output, outputOffset + i, schedule);
    }

    /// <summary>CBC decryption chained through IV.</summary>
    public void g(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
      b(input, inputOffset, count, output, outputOffset, iv);
    }

    /// <summary>CFB encryption with a full-block feedback, chained through IV.</summary>
    public void c(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
      for (int i = 0; i < count; i += 8)
      {
        DesCore.EncryptBlock(iv, 0, iv, 0, schedule);
        for (int j = 0; j < 8; j++)
          iv[j] = output[outputOffset + i + j] = (byte)(iv[j] ^ input[inputOffset + i + j]);
      }
    }

    /// <summary>OFB: IV is encrypted again for each block and XORed in.</summary>
    public void f(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
      for (int i = 0; i < count; i += 8)
      {
        DesCore.EncryptBlock(iv, 0, iv, 0, schedule);
        for (int j = 0; j < 8; j++)
          output[outputOffset + i + j] = (byte)(iv[j] ^ input[inputOffset + i + j]);
      }
    }

    /// <summary>CTR: IV is the big-endian counter, raised by one per block.</summary>
    public void h(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
      byte[] pad = new byte[8];
      for (int i = 0; i < count; i += 8)
      {
        DesCore.EncryptBlock(iv, 0, pad, 0, schedule);
        for (int j = 0; j < 8; j++)
          output[outputOffset + i + j] = (byte)(pad[j] ^ input[inputOffset + i + j]);
        for (int j = 7; j >= 0 && ++iv[j] == 0; j--) { }
      }
    }
  }
}
