/*
 * Implements the RC4 stream cipher behind ICryptoTransform. The constructor copies the key and
 * calls Reset, which builds the 256-byte permutation. TransformBlock advances rc4VarI, rc4VarJ and
 * rc4State once per byte and XORs each input byte with the resulting keystream byte, so one
 * instance both encrypts and decrypts. TransformFinalBlock writes into a new array and then calls
 * Reset, so the next message starts from the same keystream. Dispose zeroes the key and state,
 * after which both transform methods throw.
 */
using System;
using System.Security.Cryptography;

namespace Devart.Cryptography
{
  internal sealed class Rc4Transform : ICryptoTransform
  {
    private byte[] rc4Key;
    private int keyLen;
    private byte[] rc4State;
    private byte rc4VarI;
    private byte rc4VarJ;
    private bool disposed;

    public Rc4Transform(byte[] key)
    {
      rc4Key = (byte[])key.Clone();
      // An empty key leaves keyLen at 0, so the i % keyLen in Reset throws DivideByZeroException
      // from this constructor.
      keyLen = key.Length;
      rc4State = new byte[256];
      disposed = false;
      Reset();
    }

    bool ICryptoTransform.CanReuseTransform
    {
      get { return true; }
    }

    bool ICryptoTransform.CanTransformMultipleBlocks
    {
      get { return true; }
    }

    int ICryptoTransform.InputBlockSize
    {
      get { return 1; }
    }

    int ICryptoTransform.OutputBlockSize
    {
      get { return 1; }
    }

    public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount,
        byte[] outputBuffer, int outputOffset)
    {
      if (disposed)
      {
        throw new ObjectDisposedException(GetType().FullName);
      }

      if (inputBuffer == null || outputBuffer == null)
      {
        throw new ArgumentNullException();
      }

      if (inputOffset < 0 || outputOffset < 0 || inputOffset + inputCount > inputBuffer.Length
          || outputOffset + inputCount > outputBuffer.Length)
      {
        throw new ArgumentOutOfRangeException();
      }

      int end = inputOffset + inputCount;

      while (inputOffset < end)
      {
        // The byte casts keep both indices in 0..255; for example, rc4VarI 255 becomes 256 % 256 =
        // 0.
        rc4VarI = (byte)((rc4VarI + 1) % 256);
        rc4VarJ = (byte)((rc4VarJ + rc4State[rc4VarI]) % 256);
        // Swap "S[rc4VarI]" and "S[rc4VarJ]"
        byte t2 = rc4State[rc4VarI];
        rc4State[rc4VarI] = rc4State[rc4VarJ];
        rc4State[rc4VarJ] = t2;

        byte t = (byte)((rc4State[rc4VarI] + rc4State[rc4VarJ]) % 256);
        outputBuffer[outputOffset] = (byte)(inputBuffer[inputOffset] ^ rc4State[t]);

        inputOffset += 1;
        outputOffset += 1;
      }

      return inputCount;
    }

    public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
    {
      if (disposed)
      {
        throw new ObjectDisposedException(GetType().FullName);
      }

      byte[] outputBuffer = new byte[inputCount];
      TransformBlock(inputBuffer, inputOffset, inputCount, outputBuffer, 0);
      // Restarting the key schedule here is what lets CanReuseTransform return true.
      Reset();

      return outputBuffer;
    }

    private void Reset()
    {
      for (int i = 0; i < 256; i++)
      {
        rc4State[i] = (byte)i;
      }

      rc4VarI = 0;
      rc4VarJ = 0;
      int t = 0;

      for (int i = 0; i < 256; i++)
      {
        // The key repeats across the 256 steps; with a 5-byte key, i = 7 uses rc4Key[2].
        t = (t + rc4State[i] + rc4Key[i % keyLen]) % 256;

        byte tmp = rc4State[i];
        rc4State[i] = rc4State[t];
        rc4State[t] = tmp;
      }
    }

    // IDisposable methods.

    public void Dispose()
    {
      Array.Clear(rc4Key, 0, rc4Key.Length);
      Array.Clear(rc4State, 0, rc4State.Length);
      rc4VarI = 0;
      rc4VarJ = 0;
      disposed = true;
      try
      {
        GC.SuppressFinalize(this);
      }
      catch
      {
      }
    }

    ~Rc4Transform()
    {
      Dispose();
    }
  }
}
