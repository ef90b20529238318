/*
 * Converts an object value to and from its pickled byte image. A written image starts with a flag
 * byte, a byte 1 and a 5-byte length patched in after the body, then an optional type header with
 * the type id and record length, then the attributes in field order, each length-prefixed, inline
 * or marked null. Writer and Reader are set by SerializeTo and Deserialize and used by every
 * helper, so one call works on one stream; nested object attributes go to a separate serializer
 * that shares that stream.
 */
using System;

namespace Devart.Data.Oracle
{
	internal class UdtSerializer
	{
		protected ObjectTypeInfo2 TypeInfo;

		protected OracleConnection Context;

		protected ByteWriter Writer;

		protected ByteReader Reader;

		/// <summary>
		/// Length bytes up to 245 are the length itself; 254 is followed by a 4-byte length, and
		/// 255 marks a null value.
		/// </summary>
		public const byte NullMarker = byte.MaxValue;

		public const byte LongLengthMarker = 254;

		/// <summary>
		/// 253 marks a null inline object; 252 is followed by the nesting depth of a null inline
		/// first field.
		/// </summary>
		public const byte NullObjectMarker = 253;

		public const byte NullWithCountMarker = 252;

		public const byte MaxShortLength = 245;

		/// <summary>
		/// WriteFlaggedBool writes 128 alone or 128 | 4, and WriteTypeHeader combines 1, 4 and 16.
		/// </summary>
		public const byte TypedFlag = 128;

		public const byte LengthPrefixedFlag = 64;

		public const byte AttributeFlag = 32;

		public const byte CollectionFlag = 16;

		public const byte HasNullsFlag = 8;

		public const byte IndirectFlag = 4;

		public const byte HasCountFlag = 2;

		public const byte PresentFlag = 1;

		public const byte ReadFixedFlag = 64;

		public const byte ReadNullableFlag = 32;

		public const byte ReadCollectionFlag = 16;

		public const byte ReadNullsFlag = 8;

		public const byte ReadPresentFlag = 1;

		public UdtSerializer(OracleConnection connection, ObjectTypeInfo2 typeInfo)
		{
			Context = connection;
			TypeInfo = typeInfo;
		}

		public byte[] Serialize(object value)
		{
			ByteWriter writer = new ByteWriter();
			SerializeTo(value, writer);
			return writer.ToArray();
		}

		public void SerializeTo(object value, ByteWriter writer)
		{
			Writer = writer;
			WriteObjectBody(value);
		}

		public object Deserialize(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return null;
			}
			ByteReader reader = new ByteReader(data);
			return Deserialize(reader);
		}

		public object Deserialize(ByteReader reader)
		{
			Reader = reader;
			if ((reader.PeekByte() & 0x80) != 0)
			{
				return ReadTyped();
			}
			return ReadUntyped();
		}

		/// <summary>
		/// WriteFlaggedBool leaves a 5-byte placeholder at start + 2, which is overwritten at the
		/// end with 254 and the total byte count from start. For a 60-byte image at position 0,
		/// bytes 2 to 6 become FE 00 00 00 3C.
		/// </summary>
		protected virtual void WriteObjectBody(object value)
		{
			int start = (int)Writer.Position();
			WriteBool(NeedsTypeHeader());
			WriteTypeHeader();
			WriteBody(value);
			WriteLongLength(start + 2, (int)((long)Writer.Position() - (long)start));
		}

		/// <summary>The value after the header: an object's attributes (a collection's elements in CollectionSerializer).</summary>
		protected virtual void WriteBody(object value)
		{
			WriteObject(ToObjectValue(value), 0);
		}

		/// <summary>
		/// length counts the flag byte, the 16-byte id and the record length's encoding. With
		/// record length 3 it is 18, flags 0x15, and one byte 3 follows the id; with 300 it is 22,
		/// and 254 plus four bytes follow.
		/// </summary>
		private void WriteTypeHeader()
		{
			if (NeedsTypeHeader())
			{
				byte flags = 1;
				int length = 1;
				length += TypeInfo.ShapeBytes().Length;
				flags |= 4;
				if (TypeInfo.RecordLength2() > 1)
				{
					flags |= 0x10;
					if (TypeInfo.RecordLength2() > 245)
					{
						length += 5;
					}
					else
					{
						length++;
					}
				}
				WriteLength(length);
				Writer.WriteByte(flags);
				Writer.WriteBytes(TypeInfo.ShapeBytes());
				if (TypeInfo.RecordLength2() > 1)
				{
					WriteLength(TypeInfo.RecordLength2());
				}
			}
		}

		/// <summary>
		/// The header is left out only when flag 64 is clear, flag 32 is set and the record length
		/// is at most 1; the flag byte is then 132, telling ReadTyped to use its own type.
		/// </summary>
		private bool NeedsTypeHeader()
		{
			if ((TypeInfo.TypeFlags2() & 0x40) == 0 && (TypeInfo.TypeFlags2() & 0x20) != 0)
			{
				return TypeInfo.RecordLength2() > 1;
			}
			return true;
		}

		/// <summary>
		/// A non-nullable object field is written inline with no length. A null one is 253, except
		/// that a null first field at depth d &gt; 0 is 252 followed by d, from which
		/// ReadObjectCore rebuilds the enclosing first fields; other null attributes are 255.
		/// </summary>
		private void WriteObject(ObjectValue value, int depth)
		{
			ColumnInfo3 field = value.d().e()[0];
			object fieldValue = value.c(field);
			int index = 0;
			if (field.GetDbType() == OracleDbType.Object && !field.isNullable)
			{
				index = 1;
				if (fieldValue == null || fieldValue == DBNull.Value)
				{
					if (depth > 0)
					{
						Writer.WriteByte(252);
						Writer.WriteByte((byte)depth);
					}
					else
					{
						Writer.WriteByte(253);
					}
				}
				else
				{
					// Recursing into the first field raises the depth; inline fields after it
					// restart at depth 1.
					WriteObject(ToObjectValue(fieldValue), depth + 1);
				}
			}
			while (index < value.d().e().Count)
			{
				field = value.d().e()[index];
				fieldValue = value.c(field);
				if (fieldValue == null || fieldValue == DBNull.Value)
				{
					if (field.GetDbType() == OracleDbType.Object && !field.isNullable)
					{
						Writer.WriteByte(253);
					}
					else
					{
						Writer.WriteByte(255);
					}
				}
				else if (field.GetDbType() == OracleDbType.Object && !field.isNullable)
				{
					WriteObject(ToObjectValue(fieldValue), 1);
				}
				else
				{
					WriteAttribute(fieldValue, field);
				}
				index++;
			}
		}

		protected void WriteAttribute(object value, ColumnInfo3 column)
		{
			// Wrapper objects are swapped for their underlying handle after attaching the
			// connection.
			switch (column.position)
			{
			case 112:
			case 113:
			case 114:
			{
				OracleLob lob = (OracleLob)value;
				lob.a(Context);
				value = lob.ai();
				break;
			}
			case 110:
			{
				OracleRef reference = (OracleRef)value;
				reference.SetConnection(Context);
				value = reference.Handle();
				break;
			}
			case 58:
				if (value is OracleXml)
				{
					OracleXml xml = (OracleXml)value;
					xml.a(Context);
					value = xml.d();
				}
				else if (value is DbValue)
				{
					DbValue dbValue = (DbValue)value;
					dbValue.SetConnection(Context);
					value = dbValue.GetHandle();
				}
				break;
			case 111:
				break;
			}
			switch (column.position)
			{
			case 58:
			case 108:
			case 247:
			case 248:
			{
				UdtSerializer serializer = ((ObjectTypeInfo2)TypeInfo.ConnectionInfo().GetOrCreateObject(column.GetNestedSchema())).CreateSerializer(Context);
				// A 5-byte placeholder precedes the nested image and then receives its length at
				// start - 5. A 40-byte image starting at 100 leaves FE 00 00 00 28 at 95 to 99.
				WriteLength(246);
				int start = (int)Writer.Position();
				serializer.SerializeTo(value, Writer);
				WriteLongLength(start - 5, (int)((long)Writer.Position() - (long)start));
				break;
			}
			default:
			{
				// Scalars are converted by type code and national flag, then written after a 1- or
				// 5-byte length.
				byte[] bytes = DataValueConverter.ConvertToBytes(value, column.position, IsNational(column), TypeInfo.ConnectionInfo());
				WriteLength(bytes.Length);
				Writer.WriteBytes(bytes);
				break;
			}
			}
		}

		/// <summary>
		/// An image whose first byte lacks bit 128 reads as null here.
		/// </summary>
		protected virtual object ReadUntyped()
		{
			return null;
		}

		/// <summary>
		/// The total length is read and not used; flag 4 clear means a type header follows,
		/// otherwise this serializer's own type is used.
		/// </summary>
		protected virtual object ReadTyped()
		{
			byte flags = Reader.ReadByte();
			Reader.ReadByte();
			ReadLength();
			ObjectTypeInfo2 typeInfo;
			if ((flags & 4) == 0)
			{
				typeInfo = ReadTypeDescriptor();
			}
			else
			{
				typeInfo = TypeInfo;
			}
			return ReadBody(typeInfo.Descriptor());
		}

		/// <summary>The value after the header, as WriteBody wrote it.</summary>
		protected virtual object ReadBody(ObjectTypeInfo descriptor)
		{
			ObjectValue result = new ObjectValue(descriptor);
			foreach (ColumnInfo3 field in descriptor.e())
			{
				result.a(field, ReadAttribute(field));
			}
			return result;
		}

		protected ObjectTypeInfo2 ReadTypeDescriptor()
		{
			int length = ReadLength();
			long start = Reader.Position();
			// The type id is read only when the low flag bits equal 4. Any other descriptor is
			// skipped by its length, and the current TypeInfo is used instead. After the id the
			// reader also skips to the descriptor's end, past the record length that may follow.
			if ((Reader.ReadByte() & 0xC) == 4)
			{
				byte[] typeId = Reader.ReadBytes(16);
				Reader.Position(start + length);
				return TypeInfo.ConnectionInfo().GetCachedObject(typeId);
			}
			Reader.Position(start + length);
			return TypeInfo;
		}

		/// <summary>
		/// Inline objects are read with no length. A nested image whose length byte is 255 is null;
		/// otherwise the nested serializer reads its own header from the same reader. Values are
		/// then wrapped: code 96 strings lose trailing white space, and LOB, REF, XML and AnyData
		/// values get their wrapper types.
		/// </summary>
		protected object ReadAttribute(ColumnInfo3 column)
		{
			if (column.GetDbType() == OracleDbType.Object && !column.isNullable)
			{
				return ReadObject(column.GetNestedSchema());
			}
			object value;
			switch (column.position)
			{
			case 58:
			case 108:
			case 247:
			case 248:
				if (ReadLength() == -1)
				{
					return null;
				}
				value = ((ObjectTypeInfo2)TypeInfo.ConnectionInfo().GetOrCreateObject(column.GetNestedSchema())).CreateSerializer(Context).Deserialize(Reader);
				break;
			default:
			{
				byte[] bytes = ReadBytes();
				if (bytes == null)
				{
					return null;
				}
				value = DataValueConverter.ConvertFromBytes(bytes, column.position, IsNational(column), TypeInfo.ConnectionInfo());
				break;
			}
			}
			switch (column.position)
			{
			case 96:
				return ((string)value).TrimEnd(new char[0]);
			case 112:
			case 113:
			case 114:
				return new OracleLob(Context, (LobStream)value, column.dbType);
			case 110:
				return new OracleRef((RefValue)value, column.GetNestedSchema(), Context);
			case 58:
				if (value is IXmlValue)
				{
					return new OracleXml((IXmlValue)value, Context);
				}
				if (value is AnyDataValue)
				{
					return new DbValue((AnyDataValue)value, Context);
				}
				return value;
			default:
				return value;
			}
		}

		protected ObjectValue ReadObject(ObjectTypeInfo type)
		{
			byte marker = Reader.ReadByte();
			if (marker == 253)
			{
				return null;
			}
			byte depth = 0;
			if (marker == 252)
			{
				depth = Reader.ReadByte();
			}
			return ReadObjectCore(type, marker, depth);
		}

		/// <summary>
		/// A marker other than 252 or 255 was the first byte of the first field, so the reader
		/// steps back one byte and reads it normally. 252 with depth 1 gives a null first field, a
		/// larger depth builds that field with depth - 1, and 255 also gives null.
		/// </summary>
		private ObjectValue ReadObjectCore(ObjectTypeInfo type, byte marker, byte depth)
		{
			ObjectValue result = new ObjectValue(type);
			ColumnInfo3 field = type.e()[0];
			object value = null;
			if (marker == 252)
			{
				value = ((depth != 1) ? ReadObjectCore(field.GetNestedSchema(), marker, (byte)(depth - 1)) : null);
			}
			else if (marker != byte.MaxValue)
			{
				Reader.Position(Reader.Position() - 1);
				value = ReadAttribute(field);
			}
			result.a(field, value);
			for (int i = 1; i < type.e().Count; i++)
			{
				field = type.e()[i];
				result.a(field, ReadAttribute(field));
			}
			return result;
		}

		/// <summary>
		/// Anything other than ObjectValue, OracleObject or ObjectHandleSource makes the cast throw
		/// InvalidCastException.
		/// </summary>
		private ObjectValue ToObjectValue(object value)
		{
			if (value is ObjectValue result)
			{
				return result;
			}
			OracleObject accessor = ((value is OracleObject) ? ((OracleObject)value) : (OracleObject)((ObjectHandleSource)value).a(Context));
			return (ObjectValue)(object)accessor.GetInterfaceView();
		}

		/// <summary>True for an attribute of the national character set (NCHAR, NVARCHAR2, NCLOB).</summary>
		private static bool IsNational(ColumnInfo3 column)
		{
			OracleDbType type = column.typeHandler.f();
			return type == OracleDbType.NChar || type == OracleDbType.NVarChar || type == OracleDbType.NClob;
		}

		/// <summary>
		/// Overwrites five bytes at position with 254 and the length, then returns the writer to
		/// where it was so writing continues at the end.
		/// </summary>
		protected void WriteLongLength(int position, int length)
		{
			long current = Writer.Position();
			Writer.Position(position);
			Writer.WriteByte(254);
			Writer.WriteInt32(length);
			Writer.Position(current);
		}

		protected void WriteBool(bool value)
		{
			WriteFlaggedBool(246, value);
		}

		protected void WriteFlaggedBool(int length, bool value)
		{
			if (value)
			{
				Writer.WriteByte(128);
			}
			else
			{
				Writer.WriteByte(132);
			}
			Writer.WriteByte(1);
			WriteLength(length);
		}

		protected void WriteLength(int length)
		{
			if (length <= 245)
			{
				Writer.WriteByte((byte)length);
				return;
			}
			Writer.WriteByte(254);
			Writer.WriteInt32(length);
		}

		/// <summary>
		/// Returns -1 for 255; any byte from 246 to 254 is followed by a 4-byte length.
		/// </summary>
		protected int ReadLength()
		{
			byte marker = Reader.ReadByte();
			if (marker > 245)
			{
				if (marker == byte.MaxValue)
				{
					return -1;
				}
				return Reader.ReadInt32();
			}
			return marker;
		}

		/// <summary>
		/// Same encoding as ReadLength, returning null for 255 and otherwise that many bytes.
		/// </summary>
		protected byte[] ReadBytes()
		{
			int length = Reader.ReadByte();
			if (length == 255)
			{
				return null;
			}
			if (length > 245)
			{
				length = Reader.ReadInt32();
			}
			return Reader.ReadBytes(length);
		}
	}
}
