/*
 * Base ICryptoTransform whose block sizes come from the CipherParameters it holds. The base
 * TransformBlock writes nothing and returns 0, so output comes from overrides, and
 * TransformFinalBlock runs all remaining input through TransformBlock into a new array of the same
 * length.
 */
using System;
using System.Security.Cryptography;

namespace Devart.Cryptography
{
  internal abstract partial class CipherTransform : ICryptoTransform
  {
    protected CipherParameters Cipher;

    public CipherTransform(CipherParameters parameters)
    {
      this.Cipher = parameters;
    }

    #region ICryptoTransform Members

    public virtual int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
      return 0;
    }

    public virtual byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
    {
      // The output has exactly inputCount bytes, so final blocks are neither padded nor trimmed
      // here.
      byte[] output = new byte[inputCount];
      this.TransformBlock(inputBuffer, inputOffset, inputCount, output, 0);
      return output;
    }
    #endregion

    protected void ValidateBuffers(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
      if (inputBuffer == null)
        throw new ArgumentNullException("inputBuffer");
      if (outputBuffer == null)
        throw new ArgumentNullException("outputBuffer");
      if (inputOffset < 0)
        throw new ArgumentOutOfRangeException("Negative offset is invalid");
      // inputCount must be positive, an exact multiple of the value from a(), and no longer than
      // inputBuffer.
      if ((inputCount <= 0) || ((inputCount % this.a()) != 0) || (inputCount > inputBuffer.Length))
        throw new ArgumentException("Invalid input arguments");
      // Together with the check above, this keeps inputOffset + inputCount within inputBuffer.
      if ((inputBuffer.Length - inputCount) < inputOffset)
        throw new ArgumentException("Input buffer doesn't contain enough data");
    }

    #region IDisposable Members

    public void Dispose()
    { 
      // After Dispose, the block-size properties dereference a null Cipher, so the transform must
      // not be used again.
      this.Cipher = null;
    }
    #endregion

    #region ICryptoTransform Members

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
      // BlockSize is in bits, so 128 gives 16 bytes per input and output block.
      get { return this.Cipher.BlockSize / 8; }
    }

    int ICryptoTransform.OutputBlockSize
    {
      get { return this.Cipher.BlockSize / 8; }
    }
    #endregion
  }
}
