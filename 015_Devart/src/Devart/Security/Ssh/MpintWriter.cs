/*
 * Builds SSH payloads from message type bytes, mpints and key-blob numbers, on top of the base
 * writer's put methods.
 */
using Devart.Cryptography;

namespace Devart.Security.Ssh
{
    internal class MpintWriter : PacketWriterBase, Devart.Cryptography.PKI.KeyWriter
    {
        public MpintWriter()
        {
        }

        public override void WriteMpint(BigNumber value)
        {
            byte[] bytes = value.ToByteArray();
            int length = bytes.Length;
            // A leading byte of 128 or more would read as negative, so a zero byte is added and
            // counted: {0x80, 0x01} is written as length 3, then 00 80 01.
            if (bytes[0] >= 128)
            {
                Put(length + 1);
                PutByte(0);
            }
            else
            {
                Put(length);
            }
            PutRaw(bytes);
        }

        /// <summary>
        /// Writes the bit count, then the raw bytes with no length prefix and no sign byte.
        /// </summary>
        public void WriteKeyBlob(BigNumber value)
        {
            Put(value.BitCount());
            PutRaw(value.ToByteArray());
        }

        public void WriteMessageType(PacketTypeSsh2 packetType)
        {
            PutByte((byte)packetType);
        }
    }
}
