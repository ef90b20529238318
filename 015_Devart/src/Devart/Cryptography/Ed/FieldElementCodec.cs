/*
 * Converts field elements between ten signed limbs and 32-byte little-endian strings. The limbs
 * alternate between 26 and 25 bits, with weights 2^0, 2^26, 2^51 … 2^230. A carry out of the top
 * limb is therefore worth 2^255, and it is folded back into limb 0 times 19, which is reduction
 * modulo 2^255 − 19. Encode reduces fully first, so each value has exactly one byte form. Decode
 * accepts any 255-bit string and returns limbs balanced around zero. IsNegative reads the parity
 * of the encoded form.
 */
namespace Devart.Cryptography.Ed
{
    internal class FieldElementCodec : CodecBase
    {
        /// <summary>
        /// Reads three bytes little-endian from offset, giving 0..2^24−1.
        /// </summary>
        public static int ReadUInt24(byte[] data, int offset)
        {
            return data[offset++] & 255 | (data[offset++] & 255) << 8 | (data[offset] & 255) << 16;
        }

        /// <summary>
        /// The top byte shifted by 24 can make the int negative, so the long mask restores the
        /// unsigned value 0..2^32−1.
        /// </summary>
        public static long ReadUInt32(byte[] data, int offset)
        {
            return (data[offset++] & 255 | (data[offset++] & 255) << 8 | (data[offset++] & 255) << 16 | data[offset] << 24) & 4294967295L;
        }

        public override byte[] Encode(FieldElement element)
        {
            // Throws InvalidCastException when element is not a LimbFieldElement.
            int[] limbs = ((LimbFieldElement)element).dws;
            int h0 = limbs[0];
            int h1 = limbs[1];
            int h2 = limbs[2];
            int h3 = limbs[3];
            int h4 = limbs[4];
            int h5 = limbs[5];
            int h6 = limbs[6];
            int h7 = limbs[7];
            int h8 = limbs[8];
            int h9 = limbs[9];
            // For limbs within their usual widths, q ends as 1 when the value is at least p =
            // 2^255 − 19 and 0 otherwise, found by rippling the carry of value + 19 up through
            // every limb. Example: for limbs holding exactly p, q is 1, adding 19 below yields
            // 2^255, and dropping carry9 leaves all-zero bytes.
            int q = 19 * h9 + 16777216 >> 25;
            q = h0 + q >> 26;
            q = h1 + q >> 25;
            q = h2 + q >> 26;
            q = h3 + q >> 25;
            q = h4 + q >> 26;
            q = h5 + q >> 25;
            q = h6 + q >> 26;
            q = h7 + q >> 25;
            q = h8 + q >> 26;
            q = h9 + q >> 25;
            // Adding 19·q and then discarding the final carry out of h9 subtracts q·p, leaving the
            // value in 0..p−1.
            h0 += 19 * q;
            // Each carry moves the bits above a limb's width into the next limb, so every limb
            // ends non-negative and within its 26 or 25 bits.
            int carry0 = h0 >> 26;
            h1 += carry0;
            h0 -= carry0 << 26;
            int carry1 = h1 >> 25;
            h2 += carry1;
            h1 -= carry1 << 25;
            int carry2 = h2 >> 26;
            h3 += carry2;
            h2 -= carry2 << 26;
            int carry3 = h3 >> 25;
            h4 += carry3;
            h3 -= carry3 << 25;
            int carry4 = h4 >> 26;
            h5 += carry4;
            h4 -= carry4 << 26;
            int carry5 = h5 >> 25;
            h6 += carry5;
            h5 -= carry5 << 25;
            int carry6 = h6 >> 26;
            h7 += carry6;
            h6 -= carry6 << 26;
            int carry7 = h7 >> 25;
            h8 += carry7;
            h7 -= carry7 << 25;
            int carry8 = h8 >> 26;
            h9 += carry8;
            h8 -= carry8 << 26;
            // carry9 is dropped rather than folded back; that drop is the subtraction of 2^255
            // when q is 1.
            int carry9 = h9 >> 25;
            h9 -= carry9 << 25;
            // Packs the limbs at bits 0, 26, 51, 77, 102, 128, 153, 179, 204 and 230; h9 is under
            // 2^25 here, so the last byte's top bit is always zero.
            return new byte[]{
                (byte) h0, (byte) (h0 >> 8), (byte) (h0 >> 16), (byte) (h0 >> 24 | h1 << 2), (byte) (h1 >> 6), (byte) (h1 >> 14), (byte) (h1 >> 22 | h2 << 3), (byte) (h2 >> 5), (byte) (h2 >> 13), (byte) (h2 >> 21 | h3 << 5), (byte) (h3 >> 3),
                (byte) (h3 >> 11), (byte) (h3 >> 19 | h4 << 6), (byte) (h4 >> 2), (byte) (h4 >> 10), (byte) (h4 >> 18), (byte) h5, (byte) (h5 >> 8), (byte) (h5 >> 16), (byte) (h5 >> 24 | h6 << 1), (byte) (h6 >> 7), (byte) (h6 >> 15), (byte) (h6 >> 23 | h7 << 3), (byte) (h7 >> 5), (byte) (h7 >> 13), (byte) (h7 >> 21 | h8 << 4),
                (byte) (h8 >> 4), (byte) (h8 >> 12), (byte) (h8 >> 20 | h9 << 6), (byte) (h9 >> 2), (byte) (h9 >> 10), (byte) (h9 >> 18)
            };
        }

        public override FieldElement Decode(byte[] data)
        {
            // Needs at least 32 bytes. Reads overlap: h0 takes 32 bits for a 26-bit limb, and h1
            // starts at byte 4 shifted left 6 so bit 32 lands at its weight; the surplus bits are
            // moved up by the carries below.
            long h0 = ReadUInt32(data, 0);
            long h1 = ReadUInt24(data, 4) << 6;
            long h2 = ReadUInt24(data, 7) << 5;
            long h3 = ReadUInt24(data, 10) << 3;
            long h4 = ReadUInt24(data, 13) << 2;
            long h5 = ReadUInt32(data, 16);
            long h6 = ReadUInt24(data, 20) << 7;
            long h7 = ReadUInt24(data, 23) << 5;
            long h8 = ReadUInt24(data, 26) << 4;
            // The mask keeps 23 of the 24 bits, so input bit 255 is ignored.
            long h9 = (ReadUInt24(data, 29) & 8388607) << 2;
            // Carries round to nearest by adding half a limb's range before shifting, leaving
            // 25-bit limbs in about ±2^24 and 26-bit limbs in about ±2^25; odd limbs go first,
            // then even ones, and the carry out of h9 wraps to h0 times 19.
            long carry9 = h9 + 16777216L >> 25;
            h0 += carry9 * 19L;
            h9 -= carry9 << 25;
            long carry1 = h1 + 16777216L >> 25;
            h2 += carry1;
            h1 -= carry1 << 25;
            long carry3 = h3 + 16777216L >> 25;
            h4 += carry3;
            h3 -= carry3 << 25;
            long carry5 = h5 + 16777216L >> 25;
            h6 += carry5;
            h5 -= carry5 << 25;
            long carry7 = h7 + 16777216L >> 25;
            h8 += carry7;
            h7 -= carry7 << 25;
            long carry0 = h0 + 33554432L >> 26;
            h1 += carry0;
            h0 -= carry0 << 26;
            long carry2 = h2 + 33554432L >> 26;
            h3 += carry2;
            h2 -= carry2 << 26;
            long carry4 = h4 + 33554432L >> 26;
            h5 += carry4;
            h4 -= carry4 << 26;
            long carry6 = h6 + 33554432L >> 26;
            h7 += carry6;
            h6 -= carry6 << 26;
            long carry8 = h8 + 33554432L >> 26;
            h9 += carry8;
            h8 -= carry8 << 26;
            int[] limbs = new int[10];
            limbs[0] = (int) h0;
            limbs[1] = (int) h1;
            limbs[2] = (int) h2;
            limbs[3] = (int) h3;
            limbs[4] = (int) h4;
            limbs[5] = (int) h5;
            limbs[6] = (int) h6;
            limbs[7] = (int) h7;
            limbs[8] = (int) h8;
            limbs[9] = (int) h9;
            return new LimbFieldElement(dwi, limbs);
        }

        /// <summary>
        /// Encodes to canonical form and tests the lowest bit, so odd values count as negative.
        /// </summary>
        public override bool IsNegative(FieldElement element)
        {
            return (this.Encode(element)[0] & 1) != 0;
        }
    }
}
