/*
 * Provides hashing and cipher building blocks that share no state. An abstract base gathers input
 * into 4-byte words, hands each full word to a derived ProcessBlock, and appends padding and the
 * bit length before the derived class finalizes. A SymmetricAlgorithm wrapper switches its inner
 * cipher to ECB with no padding and passes it, with a fixed counter, to a counter transform. A
 * static helper computes a 32-bit hash over a byte range. For the base, callers feed data through
 * Update, then call PadAndFinish and read the digest through CopyHashTo.
 */
using Devart.Cryptography;

using System;


using System.Security.Cryptography;



namespace Devart.Cryptography

{
	/// <summary>
	/// Derived classes supply the block, length and finalization steps; the copy constructor and
	/// Reset here cover only the base's partial word, fill offset and byte count.
	/// </summary>
	internal abstract class BlockHashBase

	{

		internal BlockHashBase()

		{

			this.wordBuffer = new byte[4];

		}

		

		/// <summary>
		/// Copies the partial word, its fill offset and the byte count into a new array, so the
		/// copy and the source can keep hashing separately.
		/// </summary>
		internal BlockHashBase(BlockHashBase source)

		{

			this.wordBuffer = new byte[source.wordBuffer.Length];

			Array.Copy(source.wordBuffer, 0, this.wordBuffer, 0, source.wordBuffer.Length);

			this.wordOffset = source.wordOffset;

			this.byteCount = source.byteCount;

		}

		

		/// <summary>
		/// A filled word is processed and the offset wraps to 0 before the count is raised.
		/// </summary>
		internal void Update(byte input)

		{

			this.wordBuffer[this.wordOffset++] = input;

			if (this.wordOffset == this.wordBuffer.Length)

			{

				this.ProcessBlock(this.wordBuffer, 0);

				this.wordOffset = 0;

			}

			this.byteCount += 1L;

		}

		

		/// <summary>
		/// Takes single bytes until the partial word is empty, then passes whole words straight
		/// from input to ProcessBlock, then buffers the rest. The middle loop tests with a strict
		/// greater-than, so for 8 aligned bytes one word goes direct and the last four go through
		/// Update(byte), which still flushes them.
		/// </summary>
		internal void Update(byte[] input, int offset, int length)

		{

			while (this.wordOffset != 0 && length > 0)

			{

				this.Update(input[offset]);

				offset++;

				length--;

			}

			while (length > this.wordBuffer.Length)

			{

				this.ProcessBlock(input, offset);

				offset += this.wordBuffer.Length;

				length -= this.wordBuffer.Length;

				this.byteCount += (long)this.wordBuffer.Length;

			}

			while (length > 0)

			{

				this.Update(input[offset]);

				offset++;

				length--;

			}

		}

		

		internal void PadAndFinish()

		{

			// The bit length is taken before padding, because the padding bytes also raise
			// byteCount.
			long bitLength = this.byteCount << 3;

			// After 5 bytes the offset is 1: 0x80 fills offset 1 and two zeros complete the word
			// before ProcessLength receives 40.
			this.Update((byte)128);

			while (this.wordOffset != 0)

			{

				this.Update((byte)0);

			}

			this.ProcessLength(bitLength);

			this.FinalizeState();

		}

		

		internal virtual void Reset()

		{

			this.byteCount = 0L;

			this.wordOffset = 0;

			Array.Clear(this.wordBuffer, 0, this.wordBuffer.Length);

		}

		

		internal int GetBlockSize()

		{

			return 64;

		}

		

		internal abstract void ProcessBlock(byte[] input, int offset);

		

		internal abstract void ProcessLength(long bitLength);

		

		internal abstract void FinalizeState();

		

		internal abstract string GetAlgorithmName();

		

		internal abstract int GetHashSize();

		

		internal abstract int CopyHashTo(byte[] output, int offset);

		

		private const int BlockLength = 64;

		

		private byte[] wordBuffer;

		

		private int wordOffset;

		

		private long byteCount;

	}

	

	/// <summary>
	/// Every property delegates to the wrapped cipher, so setting Mode or Padding here overwrites
	/// the ECB and no-padding settings made in the constructor.
	/// </summary>
	internal class CounterModeAlgorithm : SymmetricAlgorithm

	{

		public CounterModeAlgorithm(SymmetricAlgorithm algorithm, byte[] counter)

		{

			// The counter must be exactly one block long; a 128-bit block size requires a 16-byte
			// counter.
			if (algorithm.BlockSize / 8 != counter.Length)

			{

				throw new ArgumentException(string.Format("Invalid counter size '{0}'. Must be same as block size '{1}'.", counter.Length, algorithm.BlockSize / 8));

			}

			this.algorithm = algorithm;

			this.algorithm.Mode = CipherMode.ECB;

			this.algorithm.Padding = PaddingMode.None;

			this.counter = counter;

		}

		

		public override byte[] Key

		{

			get

			{

				return this.algorithm.Key;

			}

			set

			{

				this.algorithm.Key = value;

			}

		}

		

		public override byte[] IV

		{

			get

			{

				return this.algorithm.IV;

			}

			set

			{

				this.algorithm.IV = value;

			}

		}

		

		public override CipherMode Mode

		{

			get

			{

				return this.algorithm.Mode;

			}

			set

			{

				this.algorithm.Mode = value;

			}

		}

		

		public override PaddingMode Padding

		{

			get

			{

				return this.algorithm.Padding;

			}

			set

			{

				this.algorithm.Padding = value;

			}

		}

		

		public override int KeySize

		{

			get

			{

				return this.algorithm.KeySize;

			}

			set

			{

				this.algorithm.KeySize = value;

			}

		}

		

		public override int BlockSize

		{

			get

			{

				return this.algorithm.BlockSize;

			}

			set

			{

				this.algorithm.BlockSize = value;

			}

		}

		

		public override KeySizes[] LegalKeySizes

		{

			get

			{

				return this.algorithm.LegalKeySizes;

			}

		}

		

		public override KeySizes[] LegalBlockSizes

		{

			get

			{

				return this.algorithm.LegalBlockSizes;

			}

		}

		

		public override int FeedbackSize

		{

			get

			{

				return this.algorithm.FeedbackSize;

			}

			set

			{

				this.algorithm.FeedbackSize = value;

			}

		}

		

		/// <summary>
		/// The encryptor and the decryptor are built the same way from the constructor's counter;
		/// rgbIV is not passed on.
		/// </summary>
		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)

		{

			return new CounterTransform(this.algorithm, rgbKey, this.counter);

		}

		

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)

		{

			return new CounterTransform(this.algorithm, rgbKey, this.counter);

		}

		

		public override void GenerateKey()

		{

			this.algorithm.GenerateKey();

		}

		

		public override void GenerateIV()

		{

			this.algorithm.GenerateIV();

		}

		

		private readonly byte[] counter;

		

		private readonly SymmetricAlgorithm algorithm;

	}

	

	internal static class KeyHasher

	{

		internal static int ComputeHash(byte[] data)

		{

			if (data == null)

			{

				throw new ArgumentNullException("data");

			}

			return KeyHasher.ComputeHash(data, 0, data.Length);

		}

		

		/// <summary>
		/// Throws on null data, on an offset or length outside the array, and when offset plus
		/// length runs past its end. An empty range hashes to 0.
		/// </summary>
		internal static int ComputeHash(byte[] data, int offset, int len)

		{

			if (data == null)

			{

				throw new ArgumentNullException("data");

			}

			if (offset < 0 || offset > data.Length)

			{

				throw new ArgumentException("Invalid offset.", "offset");

			}

			if (len < 0 || len > data.Length)

			{

				throw new ArgumentException("Invalid length.", "len");

			}

			if (len > data.Length - offset)

			{

				throw new ArgumentException("Invalid offset/length combination.", "offset/len");

			}

			int result;

			if (len <= 0 || data == null)

			{

				result = 0;

			}

			else

			{

				// The hash starts from the length and mixes each 4-byte group as two little-endian
				// 16-bit halves. For len 7 the loop runs once, and remainder 3 selects the
				// three-byte tail.
				uint hash = (uint)len;

				int remainder = len & 3;

				len >>= 2;

				while (len > 0)

				{

					hash += (uint)data[offset++];

					hash += (uint)((int)data[offset++] << 8);

					uint temp = ((uint)((int)data[offset++] + ((int)data[offset++] << 8)) << 11) ^ hash;

					hash = (hash << 16) ^ temp;

					hash += hash >> 11;

					len--;

				}

				switch (remainder)

				{

				case 1:

					hash += (uint)data[offset];

					hash ^= hash << 10;

					hash += hash >> 1;

					break;

				case 2:

					hash += (uint)data[offset++];

					hash += (uint)((int)data[offset++] << 8);

					hash ^= hash << 11;

					hash += hash >> 17;

					break;

				case 3:

					hash += (uint)data[offset++];

					hash += (uint)((int)data[offset++] << 8);

					hash ^= hash << 16;

					hash ^= (uint)data[2] << 18;

					hash += hash >> 11;

					break;

				}

				// These final shifts spread the last bytes' bits over all 32 bits before the value
				// is reinterpreted as a signed int.
				hash ^= hash << 3;

				hash += hash >> 5;

				hash ^= hash << 4;

				hash += hash >> 17;

				hash ^= hash << 25;

				hash += hash >> 6;

				result = (int)hash;

			}

			return result;

		}

	}

}
