/*
 * Computes an MD5 digest over 32-bit words supplied by a block-hash base class. ProcessBlock packs
 * each group of four input bytes into a little-endian word. Once sixteen words (64 bytes) are
 * buffered, FinalizeState folds them into the four state words and clears the buffer.
 * ProcessLength stores the 64-bit length in the last two slots, flushing first if slot 14 is
 * already used. CopyHashTo calls PadAndFinish, writes the state out as 16 bytes and resets, so one
 * instance can hash message after message.
 */
namespace Devart.Cryptography
{
  using System;

  /// <summary>
  /// Implementation of the MD5 hash.
  /// </summary>
  internal sealed class Digest : BlockHashBase
  {
    /// <summary>
    /// Left-rotation counts for the 64 steps. The first digit is the round. The second digit
    /// follows the step's place in each group of four, which updates A, D, C and B in that order.
    /// </summary>
    private static readonly int S11 = 7;
    private static readonly int S12 = 12;
    private static readonly int S13 = 17;
    private static readonly int S14 = 22;
    private static readonly int S21 = 5;
    private static readonly int S22 = 9;
    private static readonly int S23 = 14;
    private static readonly int S24 = 20;
    private static readonly int S31 = 4;
    private static readonly int S32 = 11;
    private static readonly int S33 = 16;
    private static readonly int S34 = 23;
    private static readonly int S41 = 6;
    private static readonly int S42 = 10;
    private static readonly int S43 = 15;
    private static readonly int S44 = 21;

    /// <summary>
    /// The chaining value carried from block to block. Reset loads the starting words, and
    /// CopyHashTo writes these four out as the hash.
    /// </summary>
    private int stateA;
    private int stateB;
    private int stateC;
    private int stateD;
    /// <summary>
    /// Holds the block being filled. wordCount is the next free slot and drops back to 0 after
    /// every FinalizeState.
    /// </summary>
    private int[] words;
    private int wordCount;

    internal Digest() {
      words = new int[16];
      Reset();
    }

    /// <summary>
    /// Clones a running hash. State, buffered words and count go into a fresh array, so the copy
    /// and the source can go on independently.
    /// </summary>
    internal Digest(Digest sha) : base(sha) {
      words = new int[16];
      stateA = sha.stateA;
      stateB = sha.stateB;
      stateC = sha.stateC;
      stateD = sha.stateD;
      Array.Copy(sha.words, 0, words, 0, sha.words.Length);
      wordCount = sha.wordCount;
    }

    /// <summary>
    /// Gets the name of the md5 hash.
    /// </summary>
    internal override string GetAlgorithmName() {
      return "MD5";
    }

    /// <summary>
    /// Returns the size of the hash in bytes.
    /// </summary>
    /// <returns>The size of the hash in bytes.</returns>
    internal override int GetHashSize() {
      return 16;
    }

    /// <summary>
    /// Loads a word of input data.
    /// </summary>
    /// <param name="data">Input data</param>
    /// <param name="offset">Index in input data</param>
    internal override void ProcessBlock(byte[] data, int offset) {
      // Packs four bytes low byte first: bytes 01 02 03 04 become the word 0x04030201. The
      // sixteenth word completes a 64-byte block, which is compressed at once.
      words[wordCount++] = data[offset] & 0xff |
        (data[offset + 1] & 0xff) << 8 |
        (data[offset + 2] & 0xff) << 16 |
        (data[offset + 3] & 0xff) << 24;
      if (wordCount == 16) {
        FinalizeState();
      }
    }

    /// <summary>
    /// Writes the length of input data in bits.
    /// </summary>
    /// <param name="input">length of input data</param>
    internal override void ProcessLength(long input) {
      // Slot 14 is needed for the length. With 15 words buffered it is taken, so that block is
      // compressed first and the length lands in a fresh, zeroed one.
      if (wordCount > 14) {
        FinalizeState();
      }

      // Low half first, then high half. A 3-byte message has 24 bits, giving words[14] = 24 and
      // words[15] = 0.
      words[14] = (int)(input & 0xffffffffL);
      words[15] = (int)(input >> 32);
    }

    /// <summary>
    /// Reverses the packing in ProcessBlock, so 0x04030201 is written as 01 02 03 04.
    /// </summary>
    private void intToFourBytes(int number, byte[] arr, int offset) {      
      arr[offset] = (byte)number;
      arr[offset+1] = (byte)(number >> 8);
      arr[offset+2] = (byte)(number >> 16);
      arr[offset+3] = (byte)(number >> 24);
    }

    /// <summary>
    /// Saves the results of the hash to the specified buffer
    /// </summary>
    /// <param name="data">Result</param>
    /// <param name="offset">Index in input data</param>
    /// <returns>numbers of bytes are written</returns>
    internal override int CopyHashTo(byte[] data, int offset) {
      // The hash is A, B, C, D in that order, each little-endian, filling data[offset] through
      // data[offset+15]. Reset then restores the starting state for the next message.
      PadAndFinish();
      intToFourBytes(stateA, data, offset);
      intToFourBytes(stateB, data, offset + 4);
      intToFourBytes(stateC, data, offset + 8);
      intToFourBytes(stateD, data, offset + 12);
      Reset();
      return 16;
    }

    internal override void Reset() {
      base.Reset();
      // The standard MD5 starting words. The unchecked casts are needed because two of them exceed
      // int.MaxValue.
      stateA = unchecked((int)0x67452301);
      stateB = unchecked((int)0xefcdab89);
      stateC = unchecked((int)0x98badcfe);
      stateD = unchecked((int)0x10325476);

      wordCount = 0;

      for (int i = 0; i != words.Length; ++i) {
        words[i] = 0;
      }
    }

    /// <summary>
    /// Rotates for n in 1..31. The uint cast makes the right shift logical, so sign bits do not
    /// fill in. Example: x = 0x80000001, n = 1 gives 0x00000003.
    /// </summary>
    private int ROTATE_L(int x, int n) {
      return (x << n) | (int)((uint)x >> (32 - n));            
    }

    /// <summary>
    /// Takes each bit from y where x has a 1, and from z where x has a 0.
    /// </summary>
    private int f(int x, int y, int z) {
      return (x & y) | ((~x) & z);
    }

    /// <summary>
    /// Selects on z instead: bits of x where z is 1, bits of y where z is 0.
    /// </summary>
    private int g(int x, int y, int z) {
      return (x & z) | (y & (~z));
    }

    private int h(int x, int y, int z) {
      return x ^ y ^ z;
    }

    private int i(int x, int y, int z) {
      return y ^ (x | (~z));
    }

    /// <summary>
    /// Processes the current block of words and updates the state.
    /// </summary>
    internal override void FinalizeState() {
      int A = stateA;
      int B = stateB;
      int C = stateC;
      int D = stateD;

      // Round one. Each step adds the round function of the other three variables, a message word
      // and a constant, rotates, then adds the neighbouring variable. Int addition wraps in the
      // default unchecked context, giving the sums modulo 2^32. Words are taken in order 0 to 15.
      A = ROTATE_L(A + f(B, C, D) + words[0] + -680876936, S11) + B; D = ROTATE_L(D + f(A, B, C) + words[1] + -389564586, S12) + A; C = ROTATE_L(C + f(D, A, B) + words[2] + 606105819, S13) + D; B = ROTATE_L(B + f(C, D, A) + words[3] + -1044525330, S14) + C;
      A = ROTATE_L(A + f(B, C, D) + words[4] + -176418897, S11) + B; D = ROTATE_L(D + f(A, B, C) + words[5] + 1200080426, S12) + A; C = ROTATE_L(C + f(D, A, B) + words[6] + -1473231341, S13) + D; B = ROTATE_L(B + f(C, D, A) + words[7] + -45705983, S14) + C;
      A = ROTATE_L(A + f(B, C, D) + words[8] + 1770035416, S11) + B; D = ROTATE_L(D + f(A, B, C) + words[9] + -1958414417, S12) + A; C = ROTATE_L(C + f(D, A, B) + words[10] + -42063, S13) + D; B = ROTATE_L(B + f(C, D, A) + words[11] + -1990404162, S14) + C;
      A = ROTATE_L(A + f(B, C, D) + words[12] + 1804603682, S11) + B; D = ROTATE_L(D + f(A, B, C) + words[13] + -40341101, S12) + A; C = ROTATE_L(C + f(D, A, B) + words[14] + -1502002290, S13) + D; B = ROTATE_L(B + f(C, D, A) + words[15] + 1236535329, S14) + C;

      // Round two takes word (1 + 5k) mod 16 at step k: 1, 6, 11, 0 and so on.
      A = ROTATE_L(A + g(B, C, D) + words[1] + -165796510, S21) + B; D = ROTATE_L(D + g(A, B, C) + words[6] + -1069501632, S22) + A; C = ROTATE_L(C + g(D, A, B) + words[11] + 643717713, S23) + D; B = ROTATE_L(B + g(C, D, A) + words[0] + -373897302, S24) + C;
      A = ROTATE_L(A + g(B, C, D) + words[5] + -701558691, S21) + B; D = ROTATE_L(D + g(A, B, C) + words[10] + 38016083, S22) + A; C = ROTATE_L(C + g(D, A, B) + words[15] + -660478335, S23) + D; B = ROTATE_L(B + g(C, D, A) + words[4] + -405537848, S24) + C;
      A = ROTATE_L(A + g(B, C, D) + words[9] + 568446438, S21) + B; D = ROTATE_L(D + g(A, B, C) + words[14] + -1019803690, S22) + A; C = ROTATE_L(C + g(D, A, B) + words[3] + -187363961, S23) + D; B = ROTATE_L(B + g(C, D, A) + words[8] + 1163531501, S24) + C;
      A = ROTATE_L(A + g(B, C, D) + words[13] + -1444681467, S21) + B; D = ROTATE_L(D + g(A, B, C) + words[2] + -51403784, S22) + A; C = ROTATE_L(C + g(D, A, B) + words[7] + 1735328473, S23) + D; B = ROTATE_L(B + g(C, D, A) + words[12] + -1926607734, S24) + C;

      // Round three takes word (5 + 3k) mod 16: 5, 8, 11, 14, 1 and so on.
      A = ROTATE_L(A + h(B, C, D) + words[5] + -378558, S31) + B; D = ROTATE_L(D + h(A, B, C) + words[8] + -2022574463, S32) + A; C = ROTATE_L(C + h(D, A, B) + words[11] + 1839030562, S33) + D; B = ROTATE_L(B + h(C, D, A) + words[14] + -35309556, S34) + C;
      A = ROTATE_L(A + h(B, C, D) + words[1] + -1530992060, S31) + B; D = ROTATE_L(D + h(A, B, C) + words[4] + 1272893353, S32) + A; C = ROTATE_L(C + h(D, A, B) + words[7] + -155497632, S33) + D; B = ROTATE_L(B + h(C, D, A) + words[10] + -1094730640, S34) + C;
      A = ROTATE_L(A + h(B, C, D) + words[13] + 681279174, S31) + B; D = ROTATE_L(D + h(A, B, C) + words[0] + -358537222, S32) + A; C = ROTATE_L(C + h(D, A, B) + words[3] + -722521979, S33) + D; B = ROTATE_L(B + h(C, D, A) + words[6] + 76029189, S34) + C;
      A = ROTATE_L(A + h(B, C, D) + words[9] + -640364487, S31) + B; D = ROTATE_L(D + h(A, B, C) + words[12] + -421815835, S32) + A; C = ROTATE_L(C + h(D, A, B) + words[15] + 530742520, S33) + D; B = ROTATE_L(B + h(C, D, A) + words[2] + -995338651, S34) + C;

      // Round four takes word 7k mod 16: 0, 7, 14, 5, 12 and so on.
      A = ROTATE_L(A + i(B, C, D) + words[0] + -198630844, S41) + B; D = ROTATE_L(D + i(A, B, C) + words[7] + 1126891415, S42) + A; C = ROTATE_L(C + i(D, A, B) + words[14] + -1416354905, S43) + D; B = ROTATE_L(B + i(C, D, A) + words[5] + -57434055, S44) + C;
      A = ROTATE_L(A + i(B, C, D) + words[12] + 1700485571, S41) + B; D = ROTATE_L(D + i(A, B, C) + words[3] + -1894986606, S42) + A; C = ROTATE_L(C + i(D, A, B) + words[10] + -1051523, S43) + D; B = ROTATE_L(B + i(C, D, A) + words[1] + -2054922799, S44) + C;
      A = ROTATE_L(A + i(B, C, D) + words[8] + 1873313359, S41) + B; D = ROTATE_L(D + i(A, B, C) + words[15] + -30611744, S42) + A; C = ROTATE_L(C + i(D, A, B) + words[6] + -1560198380, S43) + D; B = ROTATE_L(B + i(C, D, A) + words[13] + 1309151649, S44) + C;
      A = ROTATE_L(A + i(B, C, D) + words[4] + -145523070, S41) + B; D = ROTATE_L(D + i(A, B, C) + words[11] + -1120210379, S42) + A; C = ROTATE_L(C + i(D, A, B) + words[2] + 718787259, S43) + D; B = ROTATE_L(B + i(C, D, A) + words[9] + -343485551, S44) + C;

      // The block's result is added onto the chaining value, not substituted for it.
      stateA += A;
      stateB += B;
      stateC += C;
      stateD += D;

      wordCount = 0;

      // Clearing the buffer keeps this block's words out of the next one. ProcessLength writes
      // only slots 14 and 15 and leaves the others as found.
      for (int ii = 0; ii != words.Length; ++ii) {
        words[ii] = 0;
      }
    }
  }
}
