/*
 * Block transforms implementing ICryptoTransform on top of a SymmetricCipher. Each sealed subclass
 * overrides a, checks its arguments through ValidateBuffers and hands the whole range to a single
 * cipher method, reporting inputCount bytes written. TransformBlock and TransformFinalBlock both
 * route through a, so the final block obeys the same rules: it must be a nonzero whole number of
 * cipher blocks, because nothing is padded or unpadded here. The only state is the cipher
 * reference, which Dispose clears.
 */
using System;
using System.Security.Cryptography;

namespace Devart.Cryptography
{
    internal sealed class EcbEncryptTransform : CryptoTransformBase
    {
        public EcbEncryptTransform(SymmetricCipher cipher) : base(cipher)
        {
        }

        public override int a(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            ValidateBuffers(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            cipher.e(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            // Output length equals input length, which is why inputCount is returned unchanged.
            return inputCount;
        }
    }

    internal sealed class CbcDecryptTransform : CryptoTransformBase
    {
        public CbcDecryptTransform(SymmetricCipher cipher) : base(cipher)
        {
        }

        public override int a(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            ValidateBuffers(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            // Differs from the other subclasses only in which cipher method it calls; the
            // transform keeps no state of its own beyond the cipher.
            cipher.g(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            return inputCount;
        }
    }

    internal sealed class CfbEncryptTransform : CryptoTransformBase
    {
        public CfbEncryptTransform(SymmetricCipher cipher) : base(cipher)
        {
        }

        public override int a(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            ValidateBuffers(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            cipher.c(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            return inputCount;
        }
    }

    internal sealed class OfbEncryptTransform : CryptoTransformBase
    {
        public OfbEncryptTransform(SymmetricCipher cipher) : base(cipher)
        {
        }

        public override int a(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            ValidateBuffers(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            cipher.f(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            return inputCount;
        }
    }

    internal sealed class CtrEncryptTransform : CryptoTransformBase
    {
        public CtrEncryptTransform(SymmetricCipher cipher) : base(cipher)
        {
        }

        public override int a(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            ValidateBuffers(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            cipher.h(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            return inputCount;
        }
    }

    internal sealed class EcbDecryptTransform : CryptoTransformBase
    {
        public EcbDecryptTransform(SymmetricCipher cipher) : base(cipher)
        {
        }

        public override int a(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            ValidateBuffers(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            cipher.d(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            return inputCount;
        }
    }

    internal abstract partial class CryptoTransformBase : ICryptoTransform
    {
        /// <summary>
        /// Set by the constructor and cleared by Dispose; every operation reads BlockSize or calls
        /// through this field, so the transform cannot be used after disposal.
        /// </summary>
        protected SymmetricCipher cipher;

        public abstract int a(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

        /// <summary>The cipher's block size in bytes.</summary>
        protected int c()
        {
            // BlockSize is in bits: a 128-bit cipher gives 16.
            return cipher.BlockSize / 8;
        }

        public CryptoTransformBase(SymmetricCipher cipher)
        {
            this.cipher = cipher;
        }

        public virtual int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            return a(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
        }

        public virtual byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            // The output array is exactly inputCount long, so an empty or partial final block is
            // rejected by ValidateBuffers instead of being padded.
            byte[] ps = new byte[inputCount];
            TransformBlock(inputBuffer, inputOffset, inputCount, ps, 0);
            return ps;
        }

        protected void ValidateBuffers(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            if (inputBuffer == null)
            {
                throw new ArgumentNullException("inputBuffer");
            }
            if (outputBuffer == null)
            {
                throw new ArgumentNullException("outputBuffer");
            }
            if (inputOffset < 0)
            {
                throw new ArgumentOutOfRangeException("Negative offset is invalid");
            }
            // With a 16-byte block, inputCount 32 passes, while 0 or 20 throws.
            if (inputCount <= 0 || inputCount % this.c() != 0 || inputCount > inputBuffer.Length)
            {
                throw new ArgumentException("Invalid input arguments");
            }
            // Written as a subtraction so offset plus count cannot overflow: a 48-byte buffer with
            // count 32 allows offsets up to 16, so offset 20 throws.
            if (inputBuffer.Length - inputCount < inputOffset)
            {
                throw new ArgumentException("Input buffer doesn't contain enough data");
            }
        }

        public void Dispose()
        {
            cipher = null;
        }

        /// <summary>
        /// Reuse is allowed because no data is buffered between calls.
        /// </summary>
        bool ICryptoTransform.CanReuseTransform => true;

        bool ICryptoTransform.CanTransformMultipleBlocks => true;

        /// <summary>
        /// Input and output block sizes are equal, both the cipher block size in bytes, the same
        /// value c() returns.
        /// </summary>
        int ICryptoTransform.InputBlockSize => cipher.BlockSize / 8;

        int ICryptoTransform.OutputBlockSize => cipher.BlockSize / 8;
    }
}
