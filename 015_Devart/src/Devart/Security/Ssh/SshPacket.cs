/*
 * Represents one SSH binary packet laid out as length, padding length, payload and padding.
 * CreateOutbound builds a packet with random padding aligned to the cipher block size. WriteTo
 * sends it in the clear or encrypted with a MAC appended, in either encrypt-then-MAC or
 * MAC-then-encrypt order. ParsePlain and ParseEncrypted rebuild packets from received bytes,
 * enforce the size and minimum-padding limits, and check the MAC on encrypted packets.
 */
using System;
using System.Security.Cryptography;
using Devart.Common;
using Devart.Cryptography;
namespace Devart.Security.Ssh
{
    internal class SshPacket
    {
        private const int LengthFieldSize = 4;
        private const int PaddingLengthFieldSize = 1;
        private const int MinPaddingSize = 4;
        /// <summary>
        /// Length of everything after the 4-byte length field: the padding-length byte, the payload
        /// and the padding.
        /// </summary>
        private int packetLength;
        private byte[] payload;
        private byte[] padding;
        private const int MaxPacketSize = 524288;
        public const int RecommendedPayloadSize = 32768;
        public byte[] Payload()
        {
            return this.payload;
        }
        /// <summary>
        /// MAC input is the 4-byte sequence number followed by the whole packet as passed. The
        /// packet is 4 + packetLength bytes long, so the array holds 8 + packetLength.
        /// </summary>
        private byte[] ComputeMac(byte[] pPacket, int pSeqNo, MessageAuthenticator authenticator)
        {
            byte[] array = new byte[8 + this.packetLength];
            SshWire.EncodeInt32(array, 0, pSeqNo);
            Buffer.BlockCopy(pPacket, 0, array, 4, pPacket.Length);
            return authenticator.ComputeHash(array);
        }
        public void WriteTo(TransportBase transport, ICryptoTransform encryptor, MacSettings mac, int sequenceNumber)
        {
            byte[] array = new byte[5];
            SshWire.EncodeInt32(array, 0, this.packetLength);
            array[array.Length - 1] = (byte)this.padding.Length;
            if (encryptor == null)
            {
                transport.Write(array, 0, array.Length);
                transport.Write(this.payload, 0, this.payload.Length);
                transport.Write(this.padding, 0, this.padding.Length);
            }
            else
            {
                byte[] array2 = new byte[array.Length + this.payload.Length + this.padding.Length];
                Buffer.BlockCopy(array, 0, array2, 0, array.Length);
                Buffer.BlockCopy(this.payload, 0, array2, array.Length, this.payload.Length);
                Buffer.BlockCopy(this.padding, 0, array2, array.Length + this.payload.Length, this.padding.Length);
                byte[] array3 = null;
                // Encrypt-then-MAC leaves the length field in the clear, encrypts from byte 4 and
                // MACs the ciphertext. Otherwise the plaintext is MACed first and then the whole
                // packet is encrypted.
                if (mac.EncryptThenMac)
                {
                    encryptor.TransformBlock(array2, 4, array2.Length - 4, array2, 4);
                    array3 = this.ComputeMac(array2, sequenceNumber, mac.Authenticator);
                }
                else
                {
                    array3 = this.ComputeMac(array2, sequenceNumber, mac.Authenticator);
                    encryptor.TransformBlock(array2, 0, array2.Length, array2, 0);
                }
                transport.Write(array2, 0, array2.Length);
                transport.Write(array3, 0, array3.Length);
            }
            transport.Flush();
        }
        /// <summary>
        /// Padding makes the encrypted part a multiple of blockSize and is at least 4 bytes; under
        /// encrypt-then-MAC the clear 4-byte length is left out of the sum. Example: blockSize 16
        /// and count 10 without encrypt-then-MAC give 16 - 15 % 16 = 1, raised to 17, for a total
        /// of 32. With encrypt-then-MAC the padding is 5 and 16 bytes are encrypted.
        /// </summary>
        public static SshPacket CreateOutbound(byte[] data, int offset, int count, int blockSize, Random random, MacSettings mac)
        {
            SshPacket packet = new SshPacket();
            int lengthOffset;
            if (mac != null && mac.EncryptThenMac)
            {
                lengthOffset = 4;
            }
            else
            {
                lengthOffset = 0;
            }
            int num = blockSize - (5 + count - lengthOffset) % blockSize;
            while (num < 4)
            {
                num += blockSize;
            }
            packet.padding = new byte[num];
            random.NextBytes(packet.padding);
            // When the whole array is the payload it is used without copying, so the caller must
            // not change it afterwards.
            if (offset == 0 && count == data.Length)
            {
                packet.payload = data;
            }
            else
            {
                packet.payload = new byte[count];
                Buffer.BlockCopy(data, offset, packet.payload, 0, packet.payload.Length);
            }
            packet.packetLength = 1 + count + packet.padding.Length;
            return packet;
        }
        /// <summary>
        /// offset points at the padding-length byte, because the caller has already consumed the
        /// length field. length must be 1 to 524287 and padding at least 4. Example: length 28 with
        /// padding 7 gives a 20-byte payload, and the padding is skipped.
        /// </summary>
        public static SshPacket ParsePlain(byte[] data, int offset, int length)
        {
            SshPacket packet = new SshPacket();
            packet.packetLength = length;
            if (packet.packetLength <= 0 || packet.packetLength >= 524288)
            {
                throw new SshProtocolException(string.Format("packet size {0} is invalid", packet.packetLength));
            }
            byte b = data[offset++];
            if (b < 4)
            {
                throw new SshProtocolException(string.Format("padding length {0} is invalid", b));
            }
            packet.payload = new byte[packet.packetLength - 1 - (int)b];
            Buffer.BlockCopy(data, offset, packet.payload, 0, packet.payload.Length);
            return packet;
        }
        /// <summary>
        /// Joins the sequence number, the header and the decrypted rest into one buffer, so byte 8
        /// is the padding length and the payload starts at byte 9. header is the decrypted first
        /// block, or the clear 4-byte length under encrypt-then-MAC, and offset points just past
        /// it.
        /// </summary>
        public static SshPacket ParseEncrypted(byte[] header, byte[] data, int offset, ICryptoTransform decryptor, int sequenceNumber, MacSettings mac)
        {
            SshPacket packet = new SshPacket();
            packet.packetLength = SshWire.DecodeInt32(header, 0);
            if (packet.packetLength <= 0 || packet.packetLength >= 524288)
            {
                throw new SshProtocolException(string.Format("packet size {0} is invalid", packet.packetLength));
            }
            MpintWriter mREKey = new MpintWriter();
            mREKey.WriteInt32(sequenceNumber);
            mREKey.Write(header);
            byte[] array = null;
            // Under encrypt-then-MAC the MAC covers the sequence number, the length and the
            // ciphertext, which is copied before decryption.
            if (mac.EncryptThenMac)
            {
                array = new byte[8 + packet.packetLength];
                SshWire.EncodeInt32(array, 0, sequenceNumber);
                SshWire.EncodeInt32(array, 4, packet.packetLength);
                Buffer.BlockCopy(data, offset, array, 8, packet.packetLength);
            }
            // Decrypts only what header did not already cover, and nothing more when the whole
            // packet fits in the first block. Example: a 16-byte header and a length of 28 decrypt
            // 16 more bytes; the buffer is then 36 long, and padding 7 leaves a 20-byte payload.
            if (packet.packetLength > header.Length - 4)
            {
                byte[] array2 = new byte[packet.packetLength + (4 - header.Length)];
                decryptor.TransformBlock(data, offset, array2.Length, array2, 0);
                offset += array2.Length;
                mREKey.Write(array2);
            }
            byte[] array3 = mREKey.ToArray();
            int num = (int)array3[8];
            if (num < 4)
            {
                throw new SshProtocolException("padding length is invalid");
            }
            int num2 = 9;
            byte[] array4 = new byte[array3.Length - num2 - num];
            Buffer.BlockCopy(array3, num2, array4, 0, array4.Length);
            packet.payload = array4;
            // The received MAC follows the ciphertext at offset, and the authenticator's BlockSize
            // bytes are compared. The expected MAC is computed over the ciphertext input under
            // encrypt-then-MAC and over the plaintext buffer otherwise.
            if (ByteUtils.CompareBytesAt(mac.EncryptThenMac ? mac.Authenticator.ComputeHash(array) : mac.Authenticator.ComputeHash(array3), 0, data, offset, mac.Authenticator.BlockSize) != 0)
            {
                throw new SshProtocolException("MAC Error");
            }
            return packet;
        }
    }
}
