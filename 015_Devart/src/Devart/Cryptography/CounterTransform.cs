using System;
using System.Security.Cryptography;

namespace Devart.Cryptography
{
  /// <summary>
  /// Counter mode over a block algorithm: the counter is encrypted in ECB and XORed into the data,
  /// then raised by one as a big-endian number. Unused key stream carries over between calls, so
  /// any length may be passed.
  /// </summary>
  internal sealed class CounterTransform : ICryptoTransform
  {
    private ICryptoTransform encryptor;
    private byte[] counter;
    private byte[] keyStream;
    private int used;

    public CounterTransform(SymmetricAlgorithm algorithm, byte[] key, byte[] counter)
    {
      this.encryptor = algorithm.CreateEncryptor(key, new byte[algorithm.BlockSize / 8]);
      this.counter = (byte[])counter.Clone();
      this.keyStream = new byte[this.counter.Length];
      this.used = this.keyStream.Length;
    }

    public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
      for (int i = 0; i < inputCount; i++)
      {
        if (used == keyStream.Length)
        {
          encryptor.TransformBlock(counter, 0, counter.Length, keyStream, 0);
          for (int j = counter.Length - 1; j >= 0 && ++counter[j] == 0; j--) { }
          used = 0;
        }
        outputBuffer[outputOffset + i] = (byte)(inputBuffer[inputOffset + i] ^ keyStream[used++]);
      }
      return inputCount;
    }

    public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
    {
      byte[] output = new byte[inputCount];
      TransformBlock(inputBuffer, inputOffset, inputCount, output, 0);
      return output;
    }

    public int InputBlockSize { get { return counter.Length; } }
    public int OutputBlockSize { get { return counter.Length; } }
    public bool CanTransformMultipleBlocks { get { return true; } }
    public bool CanReuseTransform { get { return false; } }

    public void Dispose()
    {
      encryptor.Dispose();
    }
  }
}
