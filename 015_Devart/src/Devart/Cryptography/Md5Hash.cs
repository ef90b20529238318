/*
 * Computes MD5 in managed code for the HashAlgorithm pipeline. HashCore sends whole 64-byte blocks
 * straight to MD5Transform and keeps a partial block in tail, with tailidx as its fill level.
 * MD5Transform mixes one block into the four state words and counts bytes in mdcountlow. HashFinal
 * pads the rest through MD5Final and writes state out as 16 bytes. Initialize resets all of this
 * and must run before each new message.
 */
using System;

namespace Devart.Cryptography
{
	/// <summary>
	/// Implements a 128-bit MD5 hash algorithm as described in RFC 1321.
	/// </summary>
	internal sealed class Md5Hash : ManagedHashAlgorithm 
	{
		/// <summary>
		/// Left-rotation amounts: round r of MD5Transform cycles through Sr1 to Sr4 in turn.
		/// </summary>
		private const int S11 = 7;
		private const int S12 = 12;
		private const int S13 = 17;
		private const int S14 = 22;
		private const int S21 = 5;
		private const int S22 = 9;
		private const int S23 = 14;
		private const int S24 = 20;
		private const int S31 = 4;
		private const int S32 = 11;
		private const int S33 = 16;
		private const int S34 = 23;
		private const int S41 = 6;
		private const int S42 = 10;
		private const int S43 = 15;
		private const int S44 = 21;
		/// <summary>
		/// BufferLen is the block size and DigestLen the output size, both in bytes. HashSizeBits,
		/// 128, also serves as the padding marker byte and matches the byte size of a two-block
		/// final buffer.
		/// </summary>
		private const int BufferLen = 64;
		private const int DigestLen = 16;
		private const int HashSizeBits = 128;

		private enum Md5Constant : uint {
			SineConstant00 = 3614090360u,
			SineConstant01 = 3905402710u,
			SineConstant02 = 606105819u,
			SineConstant03 = 3250441966u,
			SineConstant04 = 4118548399u,
			SineConstant05 = 1200080426u,
			SineConstant06 = 2821735955u,
			SineConstant07 = 4249261313u,
			SineConstant08 = 1770035416u,
			SineConstant09 = 2336552879u,
			SineConstant10 = 4294925233u,
			SineConstant11 = 2304563134u,
			SineConstant12 = 1804603682u,
			SineConstant13 = 4254626195u,
			SineConstant14 = 2792965006u,
			SineConstant15 = 1236535329u,
			SineConstant16 = 4129170786u,
			SineConstant17 = 3225465664u,
			SineConstant18 = 643717713u,
			SineConstant19 = 3921069994u,
			SineConstant20 = 3593408605u,
			SineConstant21 = 38016083u,
			SineConstant22 = 3634488961u,
			SineConstant23 = 3889429448u,
			SineConstant24 = 568446438u,
			SineConstant25 = 3275163606u,
			SineConstant26 = 4107603335u,
			SineConstant27 = 1163531501u,
			SineConstant28 = 2850285829u,
			SineConstant29 = 4243563512u,
			SineConstant30 = 1735328473u,
			SineConstant31 = 2368359562u,
			SineConstant32 = 4294588738u,
			SineConstant33 = 2272392833u,
			SineConstant34 = 1839030562u,
			SineConstant35 = 4259657740u,
			SineConstant36 = 2763975236u,
			SineConstant37 = 1272893353u,
			SineConstant38 = 4139469664u,
			SineConstant39 = 3200236656u,
			SineConstant40 = 681279174u,
			SineConstant41 = 3936430074u,
			SineConstant42 = 3572445317u,
			SineConstant43 = 76029189u,
			SineConstant44 = 3654602809u,
			SineConstant45 = 3873151461u,
			SineConstant46 = 530742520u,
			SineConstant47 = 3299628645u,
			SineConstant48 = 4096336452u,
			SineConstant49 = 1126891415u,
			SineConstant50 = 2878612391u,
			SineConstant51 = 4237533241u,
			SineConstant52 = 1700485571u,
			SineConstant53 = 2399980690u,
			SineConstant54 = 4293915773u,
			SineConstant55 = 2240044497u,
			SineConstant56 = 1873313359u,
			SineConstant57 = 4264355552u,
			SineConstant58 = 2734768916u,
			SineConstant59 = 1309151649u,
			SineConstant60 = 4149444226u,
			SineConstant61 = 3174756917u,
			SineConstant62 = 718787259u,
			SineConstant63 = 3951481745u
		}

		/// <summary>
		/// mdcountlow counts bytes already transformed, so it is always a multiple of 64. tail
		/// keeps up to 63 pending bytes, of which the first tailidx are valid.
		/// </summary>
		private uint mdcountlow;
		private uint[] state;
		private byte[] tail;
		private int tailidx;
		public Md5Hash() {
			state = new uint[4];
			tail = new byte[BufferLen];
			 // always valid hash size
			base.HashSizeValue = HashSizeBits;
			/* Initialize state */
			Initialize();
		}

		~Md5Hash() {
		}
		protected override void HashCore(byte[] rgb, int ofs, int length) {
		// first we need to fill the tail buffer if possible
		// free space in the tail
		int tailfree;
			if(tailidx != 0) {
			// available = BufferLen - tailidx
				if (length < (BufferLen - tailidx)) {
					// Too little input to finish the block: append it and stop. For example,
					// tailidx 10 plus 20 bytes gives tailidx 30.
					Buffer.BlockCopy(rgb, ofs, tail, tailidx, length);
					tailidx += length;
				return;
			}
			// and here we have enough data to make the final block
			tailfree = BufferLen - tailidx;
			// Completes the pending block. For example, with tailidx 10 and 100 bytes, 54 bytes
			// fill it, and 46 bytes then continue from ofs+54.
			Buffer.BlockCopy(rgb, ofs, tail, tailidx, tailfree);
			MD5Transform(tail, 0);
			tailidx = 0;
			ofs += tailfree;
			length -= tailfree;
		}

		// no need to always copy to tail buffer (slower)
		int end = length - (length % BufferLen);
		// Whole blocks are transformed in place from rgb. For example, 130 bytes give blocks at
		// ofs and ofs+64.
		for (int i = 0; i < end; i += BufferLen) {
			MD5Transform(rgb, ofs + i);
		}

		// is there anything left ?
		if ((length % BufferLen) != 0) {
			// The remainder goes to the start of tail; 130 bytes leave 2. With no remainder,
			// tailidx keeps the 0 it already has.
			Buffer.BlockCopy(rgb, (length - (length % BufferLen)) + ofs, tail, 0, (length % BufferLen));
			tailidx = (length % BufferLen);
		}
	}

		protected override byte[] HashFinal() {
			// 16 bytes
			byte[] digest = new byte[DigestLen];

			MD5Final(tail, tailidx);

			// Copy digest
			for (int i=0; i < 4; i++){
				for (int j=0; j < 4; j++){
					// Each word is written low byte first, state[0] through state[3], so
					// 0x11223344 yields 44 33 22 11.
					digest[i*4 + j] = (byte)(state[i] >> (j*8));
				}
			}

			return digest;
		}
		public override void Initialize() {
			// tail is not cleared, since only its first tailidx bytes are ever read.
			mdcountlow = 0;
			tailidx = 0;

			/* Load magic initialization constants.
		*/
			state[0] = 0x67452301;
			state[1] = 0xEFCDAB89;
			state[2] = 0x98BADCFE;
			state[3] = 0x10325476;
		}

		private void MD5Transform(byte[] rgb, int ofs) {
			uint a,b,c,d;
			uint[] x = new uint[16];
			// The count rises before the block is mixed. MD5Final reads it before its own
			// transforms, so padding blocks never enter the encoded length.
			mdcountlow += 64;
			// rgb -> uint[]
			for (int i=0; i<16; i++) {
				// Reads a little-endian word: bytes 01 02 03 04 become 0x04030201. The caller must
				// supply 64 bytes from ofs.
				x[i] = rgb[ofs + (i*4) + 0]
					| ((uint)rgb[ofs + (i*4) + 1] << (1 * 8))
					| ((uint)rgb[ofs + (i*4) + 2] << (2 * 8))
					| ((uint)rgb[ofs + (i*4) + 3] << (3 * 8));
			}

			// Working copies; the mixed results are added back into state at the end rather than
			// assigned.
			a = state[0];
			b = state[1];
			c = state[2];
			d = state[3];

			#region auto-generated code

			/* Round 1 */
			a += (((c ^ d) & b) ^ d) + 3614090360 + x[0]; a = (a << S11) | (a >> 32-S11); a += b;
			// Each step adds a function of the other three words, a constant and one message word,
			// rotates left, then adds the next word. uint sums wrap modulo 2^32, and x >> 32-s
			// shifts by 32-s. Round 1's ((y ^ z) & x) ^ z takes y's bits where x is 1 and z's
			// elsewhere, using words 0 to 15 in order.
			d += (((b ^ c) & a) ^ c) + 3905402710 + x[1]; d = (d << S12) | (d >> 32-S12); d += a;
			c += (((a ^ b) & d) ^ b) + 606105819 + x[2]; c = (c << S13) | (c >> 32-S13); c += d;
			b += (((d ^ a) & c) ^ a) + 3250441966 + x[3]; b = (b << S14) | (b >> 32-S14); b += c;
			a += (((c ^ d) & b) ^ d) + 4118548399 + x[4]; a = (a << S11) | (a >> 32-S11); a += b;
			d += (((b ^ c) & a) ^ c) + 1200080426 + x[5]; d = (d << S12) | (d >> 32-S12); d += a;
			c += (((a ^ b) & d) ^ b) + 2821735955 + x[6]; c = (c << S13) | (c >> 32-S13); c += d;
			b += (((d ^ a) & c) ^ a) + 4249261313 + x[7]; b = (b << S14) | (b >> 32-S14); b += c;
			a += (((c ^ d) & b) ^ d) + 1770035416 + x[8]; a = (a << S11) | (a >> 32-S11); a += b;
			d += (((b ^ c) & a) ^ c) + 2336552879 + x[9]; d = (d << S12) | (d >> 32-S12); d += a;
			c += (((a ^ b) & d) ^ b) + 4294925233 + x[10]; c = (c << S13) | (c >> 32-S13); c += d;
			b += (((d ^ a) & c) ^ a) + 2304563134 + x[11]; b = (b << S14) | (b >> 32-S14); b += c;
			a += (((c ^ d) & b) ^ d) + 1804603682 + x[12]; a = (a << S11) | (a >> 32-S11); a += b;
			d += (((b ^ c) & a) ^ c) + 4254626195 + x[13]; d = (d << S12) | (d >> 32-S12); d += a;
			c += (((a ^ b) & d) ^ b) + 2792965006 + x[14]; c = (c << S13) | (c >> 32-S13); c += d;
			b += (((d ^ a) & c) ^ a) + 1236535329 + x[15]; b = (b << S14) | (b >> 32-S14); b += c;

			/* Round 2 */
			a += (((b ^ c) & d) ^ c) + 4129170786 + x[1]; a = (a << S21) | (a >> 32-S21); a += b;
			// Round 2 selects the same way with a different chooser word, and takes message words
			// stepping by 5 modulo 16: 1, 6, 11, 0, 5 and so on.
			d += (((a ^ b) & c) ^ b) + 3225465664 + x[6]; d = (d << S22) | (d >> 32-S22); d += a;
			c += (((d ^ a) & b) ^ a) + 643717713 + x[11]; c = (c << S23) | (c >> 32-S23); c += d;
			b += (((c ^ d) & a) ^ d) + 3921069994 + x[0]; b = (b << S24) | (b >> 32-S24); b += c;
			a += (((b ^ c) & d) ^ c) + 3593408605 + x[5]; a = (a << S21) | (a >> 32-S21); a += b;
			d += (((a ^ b) & c) ^ b) + 38016083 + x[10]; d = (d << S22) | (d >> 32-S22); d += a;
			c += (((d ^ a) & b) ^ a) + 3634488961 + x[15]; c = (c << S23) | (c >> 32-S23); c += d;
			b += (((c ^ d) & a) ^ d) + 3889429448 + x[4]; b = (b << S24) | (b >> 32-S24); b += c;
			a += (((b ^ c) & d) ^ c) + 568446438 + x[9]; a = (a << S21) | (a >> 32-S21); a += b;
			d += (((a ^ b) & c) ^ b) + 3275163606 + x[14]; d = (d << S22) | (d >> 32-S22); d += a;
			c += (((d ^ a) & b) ^ a) + 4107603335 + x[3]; c = (c << S23) | (c >> 32-S23); c += d;
			b += (((c ^ d) & a) ^ d) + 1163531501 + x[8]; b = (b << S24) | (b >> 32-S24); b += c;
			a += (((b ^ c) & d) ^ c) + 2850285829 + x[13]; a = (a << S21) | (a >> 32-S21); a += b;
			d += (((a ^ b) & c) ^ b) + 4243563512 + x[2]; d = (d << S22) | (d >> 32-S22); d += a;
			c += (((d ^ a) & b) ^ a) + 1735328473 + x[7]; c = (c << S23) | (c >> 32-S23); c += d;
			b += (((c ^ d) & a) ^ d) + 2368359562 + x[12]; b = (b << S24) | (b >> 32-S24); b += c;
 
			/* Round 3 */
			a += (b ^ c ^ d) + 4294588738 + x[5]; a = (a << S31) | (a >> 32-S31); a += b;
			// Round 3 is plain three-way XOR, with words stepping by 3: 5, 8, 11, 14, 1 and so on.
			d += (a ^ b ^ c) + 2272392833 + x[8]; d = (d << S32) | (d >> 32-S32); d += a;
			c += (d ^ a ^ b) + 1839030562 + x[11]; c = (c << S33) | (c >> 32-S33); c += d;
			b += (c ^ d ^ a) + 4259657740 + x[14]; b = (b << S34) | (b >> 32-S34); b += c;
			a += (b ^ c ^ d) + 2763975236 + x[1]; a = (a << S31) | (a >> 32-S31); a += b;
			d += (a ^ b ^ c) + 1272893353 + x[4]; d = (d << S32) | (d >> 32-S32); d += a;
			c += (d ^ a ^ b) + 4139469664 + x[7]; c = (c << S33) | (c >> 32-S33); c += d;
			b += (c ^ d ^ a) + 3200236656 + x[10]; b = (b << S34) | (b >> 32-S34); b += c;
			a += (b ^ c ^ d) + 681279174 + x[13]; a = (a << S31) | (a >> 32-S31); a += b;
			d += (a ^ b ^ c) + 3936430074 + x[0]; d = (d << S32) | (d >> 32-S32); d += a;
			c += (d ^ a ^ b) + 3572445317 + x[3]; c = (c << S33) | (c >> 32-S33); c += d;
			b += (c ^ d ^ a) + 76029189 + x[6]; b = (b << S34) | (b >> 32-S34); b += c;
			a += (b ^ c ^ d) + 3654602809 + x[9]; a = (a << S31) | (a >> 32-S31); a += b;
			d += (a ^ b ^ c) + 3873151461 + x[12]; d = (d << S32) | (d >> 32-S32); d += a;
			c += (d ^ a ^ b) + 530742520 + x[15]; c = (c << S33) | (c >> 32-S33); c += d;
			b += (c ^ d ^ a) + 3299628645 + x[2]; b = (b << S34) | (b >> 32-S34); b += c;
 
			/* Round 4 */
			a += (c ^ (b | ~d)) + 4096336452 + x[0]; a = (a << S41) | (a >> 32-S41); a += b;
			// Round 4 uses y ^ (x | ~z), with words stepping by 7: 0, 7, 14, 5 and so on.
			d += (b ^ (a | ~c)) + 1126891415 + x[7]; d = (d << S42) | (d >> 32-S42); d += a;
			c += (a ^ (d | ~b)) + 2878612391 + x[14]; c = (c << S43) | (c >> 32-S43); c += d;
			b += (d ^ (c | ~a)) + 4237533241 + x[5]; b = (b << S44) | (b >> 32-S44); b += c;
			a += (c ^ (b | ~d)) + 1700485571 + x[12]; a = (a << S41) | (a >> 32-S41); a += b;
			d += (b ^ (a | ~c)) + 2399980690 + x[3]; d = (d << S42) | (d >> 32-S42); d += a;
			c += (a ^ (d | ~b)) + 4293915773 + x[10]; c = (c << S43) | (c >> 32-S43); c += d;
			b += (d ^ (c | ~a)) + 2240044497 + x[1]; b = (b << S44) | (b >> 32-S44); b += c;
			a += (c ^ (b | ~d)) + 1873313359 + x[8]; a = (a << S41) | (a >> 32-S41); a += b;
			d += (b ^ (a | ~c)) + 4264355552 + x[15]; d = (d << S42) | (d >> 32-S42); d += a;
			c += (a ^ (d | ~b)) + 2734768916 + x[6]; c = (c << S43) | (c >> 32-S43); c += d;
			b += (d ^ (c | ~a)) + 1309151649 + x[13]; b = (b << S44) | (b >> 32-S44); b += c;
			a += (c ^ (b | ~d)) + 4149444226 + x[4]; a = (a << S41) | (a >> 32-S41); a += b;
			d += (b ^ (a | ~c)) + 3174756917 + x[11]; d = (d << S42) | (d >> 32-S42); d += a;
			c += (a ^ (d | ~b)) + 718787259 + x[2]; c = (c << S43) | (c >> 32-S43); c += d;
			b += (d ^ (c | ~a)) + 3951481745 + x[9]; b = (b << S44) | (b >> 32-S44); b += c;

			/* Update state */
			state[0] += a;
			state[1] += b;
			state[2] += c;
			state[3] += d;

			#endregion
		}

		private void MD5Final(byte[] rgb, int length) {
			uint BitsLow;
			int TargetLength;

			// Since mdcountlow is a multiple of 64, this is 56 - length, so the data, marker and
			// zeros end 8 bytes short of a block. For example, length 5 gives 51 and a 64-byte
			// buffer.
			TargetLength = BufferLen - 8 - (int)(((long)length + mdcountlow) % (long)BufferLen);
			// Lengths 56 to 63 leave no room for the 8-byte length, so a second block is added.
			// For example, length 60 gives -4 + 64 = 60 and a 128-byte buffer.
			if (TargetLength < 1) {
				TargetLength +=	BufferLen;
			}
			byte[] buffer = new byte[length + TargetLength + 8];
			for (int i = 0; i < length; i++) {
				buffer[i] = rgb[i + 0];
			}

			//add padding here
			buffer[length] = (byte)HashSizeValue;
			for (int i = length + 1; i < (length + TargetLength); i++) {
				buffer[i] = (byte)0x0;
			}

			//Set Data Length
			BitsLow = (uint)(((ulong)mdcountlow + (ulong)length) * 8);
			buffer[length + TargetLength + 0] = (byte)(BitsLow >> 0);
			buffer[length + TargetLength + 1] = (byte)(BitsLow >> 8);
			buffer[length + TargetLength + 2] = (byte)(BitsLow >> 16);
			buffer[length + TargetLength + 3] = (byte)(BitsLow >> 24);
			buffer[length + TargetLength + 4] = (byte)0x0;
			buffer[length + TargetLength + 5] = (byte)0x0;
			buffer[length + TargetLength + 6] = (byte)0x0;
			buffer[length + TargetLength + 7] = (byte)0x0;

			MD5Transform(buffer, 0);
			// A 128-byte buffer means the length field sits in a second block, which must be mixed
			// as well.
			if (length + TargetLength + 8 == HashSizeBits) {
				MD5Transform(buffer, BufferLen);
			}
		}
	}
}
