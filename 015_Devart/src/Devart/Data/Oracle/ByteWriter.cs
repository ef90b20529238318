/*
 * Builds a big-endian byte image in a growing MemoryStream. Moving Position back lets a caller
 * overwrite bytes already written, such as a length placeholder, and then restore it; ToArray
 * returns everything written.
 */
using System.IO;

namespace Devart.Data.Oracle
{
	internal class ByteWriter
	{
		private MemoryStream stream;

		/// <summary>
		/// Four-byte scratch reused by WriteInt16 and WriteInt32 to put the high byte first.
		/// </summary>
		private byte[] buffer;

		public ByteWriter()
		{
			stream = new MemoryStream();
			buffer = new byte[4];
		}

		public void WriteByte(byte value)
		{
			stream.WriteByte(value);
		}

		public void WriteInt16(short value)
		{
			buffer[0] = (byte)(value >> 8);
			buffer[1] = (byte)value;
			stream.Write(buffer, 0, 2);
		}

		public void WriteInt32(int value)
		{
			buffer[0] = (byte)(value >> 24);
			buffer[1] = (byte)(value >> 16);
			buffer[2] = (byte)(value >> 8);
			buffer[3] = (byte)value;
			stream.Write(buffer, 0, 4);
		}

		public void WriteBytes(byte[] value)
		{
			stream.Write(value, 0, value.Length);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public long Position()
		{
			return stream.Position;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Position(long value)
		{
			stream.Position = value;
		}

		public byte[] ToArray()
		{
			return stream.ToArray();
		}
	}
}
