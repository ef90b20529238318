/*
 * Six sealed CipherTransform subclasses share one pattern. Each passes its CipherParameters owner
 * to the base constructor. Each overrides a so that it first calls the inherited b and then one
 * static CipherCore method, passing both the same buffers, offsets and count. The classes differ
 * only in which CipherCore method they call: e, c, a, b, d or f. Each override returns inputCount
 * as its result, whatever the two calls do.
 */
using System.Web;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Data.Common;
using System.Resources;

namespace Devart.Cryptography
{
	internal sealed class EncryptTransform : CipherTransform
	{
		public EncryptTransform(CipherParameters owner) : base(owner) {}

		public override int a(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// The inherited b always runs first, with exactly the arguments that are then handed
			// to CipherCore; the six classes keep this same order.
			b(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

			CipherCore.e(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

			// The count returned is the input count unchanged, so a caller sees all inputCount
			// bytes as handled in one call.
			return inputCount;
			
		}
	}

	/// <summary>
	/// Same shape as EncryptTransform, with CipherCore.c in place of CipherCore.e.
	/// </summary>
	internal sealed class BlockTransformC : CipherTransform
	{
		public BlockTransformC(CipherParameters owner) : base(owner) {}

		public override int a(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			b(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

			CipherCore.c(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

			return inputCount;
			
		}
	}

	internal sealed class BlockTransformA : CipherTransform
	{
		public BlockTransformA(CipherParameters owner) : base(owner) {}

		public override int a(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			b(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

			CipherCore.a(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

			return inputCount;
			
		}
	}

	internal sealed class BlockTransformB : CipherTransform
	{
		public BlockTransformB(CipherParameters owner) : base(owner) {}

		public override int a(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			b(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

			CipherCore.b(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

			return inputCount;
			
		}
	}

	internal sealed class BlockTransformD : CipherTransform
	{
		public BlockTransformD(CipherParameters owner) : base(owner) {}

		public override int a(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			b(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

			CipherCore.d(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

			return inputCount;
			
		}
	}

	/// <summary>
	/// CipherCore.f is the only difference between this class and the other five.
	/// </summary>
	internal sealed class BlockTransformF : CipherTransform
	{
		public BlockTransformF(CipherParameters owner) : base(owner) {}

		public override int a(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			b(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

			CipherCore.f(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);

			return inputCount;
			
		}
	}
}
