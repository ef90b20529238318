/*
 * Reads big-endian integers and raw bytes from a byte array through one cursor. Each read first
 * checks that enough bytes remain and throws EndOfStreamException without moving the cursor if
 * they do not; PeekByte returns the next byte without advancing. The Position setter accepts any
 * value, so a bad seek shows up only at the next read.
 */
using System;
using System.IO;

namespace Devart.Data.Oracle
{
	internal class ByteReader
	{
		private byte[] data;

		private long position;

		public ByteReader(byte[] data)
		{
			this.data = data;
		}

		public byte ReadByte()
		{
			if (position >= data.Length)
			{
				throw new EndOfStreamException();
			}
			byte[] array = data;
			long current = position;
			position = current + 1;
			return array[current];
		}

		public byte PeekByte()
		{
			if (position >= data.Length)
			{
				throw new EndOfStreamException();
			}
			return data[position];
		}

		public short ReadInt16()
		{
			if (position + 1 >= data.Length)
			{
				throw new EndOfStreamException();
			}
			// For bytes FF FE the sum is 65534, which the cast to short turns into -2.
			short result = (short)((data[position] << 8) + data[position + 1]);
			position += 2L;
			return result;
		}

		public int ReadInt32()
		{
			if (position + 3 >= data.Length)
			{
				throw new EndOfStreamException();
			}
			// For bytes 00 00 01 2C this gives 300.
			int result = (data[position] << 24) + (data[position + 1] << 16) + (data[position + 2] << 8) + data[position + 3];
			position += 4L;
			return result;
		}

		public byte[] ReadBytes(int count)
		{
			if (position + count - 1 >= data.Length)
			{
				throw new EndOfStreamException();
			}
			byte[] array = new byte[count];
			Array.Copy(data, position, array, 0, count);
			position += count;
			return array;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public long Position()
		{
			return position;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Position(long value)
		{
			position = value;
		}
	}
}
