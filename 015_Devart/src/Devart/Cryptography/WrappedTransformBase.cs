using System;
using System.Security.Cryptography;

namespace Devart.Cryptography
{
  /// <summary>
  /// A whole-block transform over a TripleDes algorithm, whose key schedules and chaining value it
  /// shares. No padding is added or removed.
  /// </summary>
  internal abstract class WrappedTransformBase : ICryptoTransform
  {
    protected TripleDes Config;

    protected WrappedTransformBase(TripleDes algo)
    {
      Config = algo;
    }

    public abstract int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

    public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
    {
      byte[] output = new byte[inputCount];
      if (inputCount > 0)
        TransformBlock(inputBuffer, inputOffset, inputCount, output, 0);
      return output;
    }

    protected void ValidateArguments(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
      if (inputBuffer == null)
        throw new ArgumentNullException("inputBuffer");
      if (outputBuffer == null)
        throw new ArgumentNullException("outputBuffer");
      if (inputOffset < 0 || outputOffset < 0)
        throw new ArgumentOutOfRangeException("Negative offset is invalid");
      if (inputCount <= 0 || inputCount % InputBlockSize != 0 || inputBuffer.Length - inputCount < inputOffset)
        throw new ArgumentException("Invalid input arguments");
      if (outputBuffer.Length - inputCount < outputOffset)
        throw new ArgumentException("Output buffer is too small");
    }

    public int InputBlockSize { get { return Config.BlockSize / 8; } }
    public int OutputBlockSize { get { return Config.BlockSize / 8; } }
    public bool CanTransformMultipleBlocks { get { return true; } }
    public bool CanReuseTransform { get { return true; } }

    public void Dispose()
    {
      Config = null;
    }
  }
}
