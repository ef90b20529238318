/*
 * Two thin ICryptoTransform wrappers over a TripleDes instance. Each runs ValidateArguments, hands
 * the whole range to Config's EncryptBlocks or DecryptBlocks, and returns inputCount as the number
 * of bytes written. The block work, chaining and key state therefore live outside these classes.
 */
using System.Security.Cryptography;

namespace Devart.Cryptography
{
  internal sealed class TripleDesEncryptor : WrappedTransformBase
  {
    public TripleDesEncryptor(TripleDes algo)
        : base(algo)
    {
    }

    public override int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer,
        int outputOffset)
    {
      ValidateArguments(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      Config.EncryptBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      return inputCount;
    }
  }
    
  internal sealed class TripleDesDecryptor : WrappedTransformBase
  {
    public TripleDesDecryptor(TripleDes algo)
        : base(algo)
    {
    }

    public override int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer,
        int outputOffset)
    {
      ValidateArguments(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      Config.DecryptBlocks(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
      return inputCount;
    }
  }
}
