/*
 * Loads the layout of an Oracle object or collection type from the server into the shared
 * ObjectTypeInfo descriptor. The constructor runs a fixed order: fetch the pickled shape with its
 * 16-byte type id and record length, parse the shape into field descriptors and flag bits, look up
 * the owner and name by that id, then, once per descriptor, load attribute details or the
 * collection's element type. Each step opens its own OracleStatement on the same connection core
 * and lays its binds out in a byte buffer. The id, record length and flags then drive the
 * serializer that CreateSerializer picks.
 */
using System;
using System.Collections;
using Devart.Common;

namespace Devart.Data.Oracle
{
	internal partial class ObjectTypeInfo2 : ITypeDescriptor
	{
		/// <summary>
		/// Shared descriptor this instance fills; the constructor may rename it and stores the
		/// shape bytes on it.
		/// </summary>
		private ObjectTypeInfo descriptor;

		/// <summary>
		/// Record length from the fifth get_type_shape bind; the serializer's type header carries
		/// it only when it is above 1.
		/// </summary>
		private int recordLength;

		/// <summary>
		/// The 16 bytes read from the fourth bind, used as the TYPE_OID in ResolveTypeName and
		/// written as the type id in the serializer's header.
		/// </summary>
		private byte[] shapeBytes;

		/// <summary>
		/// Bit set starting at 1: ParseTypeShape and ReadField only OR in 128, 16, 32 and 64, and
		/// NeedsTypeHeader tests 32 and 64.
		/// </summary>
		private int typeFlags;

		private OracleConnectionCore cnb;

		internal ObjectTypeInfo2(ObjectTypeInfo type, OracleConnectionCore connection)
		{
			cnb = connection;
			// Must be set before LoadTypeShape, because parsing only ORs bits into it.
			typeFlags = 1;
			descriptor = type;
			LoadTypeShape();
			// Needs shapeBytes, so it can only run after LoadTypeShape.
			ResolveTypeName(shapeBytes, connection, out var owner, out var name);
			if (name == null)
			{
				ThrowTypeNotFound(type);
			}
			// Owner and name read back from the server replace the descriptor's when they differ.
			if (owner != type.cgf || name != type.cgg)
			{
				type.cgf = owner;
				type.cgg = name;
				ObjectTypeInfo.a(type);
			}
			// A descriptor that already has shape bytes was completed by an earlier load, so
			// attributes and element types are not fetched again.
			if (type.p != null)
			{
				return;
			}
			type.p = shapeBytes;
			if (type.g() == OracleDbType.Object)
			{
				// ParseTypeShape empties cgd for single-field collections and opaque types, so
				// those skip the attribute query.
				if (type.cgd.Count > 0)
				{
					LoadAttributes();
				}
				// Opaque types (code 58) owned by SYS are told apart only by their names.
				if (type.cgh == 58 && type.cgg == "XMLTYPE" && type.cgf == "SYS")
				{
					type.cgk = OracleDbType.Xml;
				}
				else if (type.cgh == 58 && type.cgg == "ANYDATA" && type.cgf == "SYS")
				{
					type.cgk = OracleDbType.AnyData;
				}
			}
			else if (type.cgj.dbType == OracleDbType.Array || type.cgj.dbType == OracleDbType.Object || type.cgj.dbType == OracleDbType.Table)
			{
				// A collection whose element is itself an object or collection needs that
				// element's own descriptor.
				LoadElementType();
			}
		}

		internal void ThrowTypeNotFound(ObjectTypeInfo type)
		{
			throw new OracleException(22303, "OCI-22303: type \"" + type.c() + "\".\"" + type.b() + "\" not found");
		}

		/// <summary>
		/// Calls get_type_shape with the type's owner and name and reads back a status, the type
		/// id, the record length and the shape image. With the layout below the in-buffer slots
		/// are: status data at 2, owner at 8, name at 74, type id at 140, record length at 158,
		/// ending at 162.
		/// </summary>
		private void LoadTypeShape()
		{
			using (OracleStatement statement = new OracleStatement(cnb))
			{
				statement.SetCommandText("begin :1 := sys.dbms_pickler.get_type_shape(:2,:3,:4,:5,:6,:7); end;");
				BindParameterInfo[] binds = new BindParameterInfo[7];
				// Every in-bind shares this 1024-byte buffer. Each slot is a 2-byte indicator at Indicator
				// followed by data at Offset, and the string values are placed through the strings
				// table keyed by data offset.
				byte[] buffer = new byte[1024];
				Hashtable strings = new Hashtable();
				new LobBuffer(false);
				// The shape arrives piecewise through ProvidePiece into shapeBuffer, whose f()
				// yields the collected bytes after execution; the seventh output goes to
				// extraBuffer the same way.
				LobBuffer shapeBuffer = new LobBuffer(false);
				LobBuffer extraBuffer = new LobBuffer(false);
				int offset = 0;
				binds[0].Name = "1";
				binds[0].TypeCode = 3;
				binds[0].Indicator = offset;
				offset += 2;
				binds[0].Offset = offset;
				binds[0].BufferSize = 4;
				// The out binds' lengths (as the strings' CharLength): the value is read only for a bind with a length.
				binds[0].CharLength = 4;
				offset += binds[0].BufferSize;
				binds[1].Name = "2";
				binds[1].TypeCode = 5;
				binds[1].Indicator = offset;
				offset += 2;
				binds[1].Offset = offset;
				binds[1].BufferSize = 64;
				binds[1].CharLength = 64;
				strings[offset] = descriptor.c();
				offset += binds[1].BufferSize;
				binds[2].Name = "3";
				binds[2].TypeCode = 5;
				binds[2].Indicator = offset;
				offset += 2;
				binds[2].Offset = offset;
				binds[2].BufferSize = 64;
				binds[2].CharLength = 64;
				strings[offset] = descriptor.b();
				offset += binds[2].BufferSize;
				binds[3].Name = "4";
				binds[3].TypeCode = 23;
				binds[3].Indicator = offset;
				// Only this in-bind's indicator is filled with 0xFF bytes (-1 as a 16-bit value);
				// the others stay zero.
				buffer[offset] = (buffer[offset + 1] = byte.MaxValue);
				offset += 2;
				binds[3].Offset = offset;
				binds[3].BufferSize = 16;
				binds[3].CharLength = 16;
				offset += binds[3].BufferSize;
				binds[4].Name = "5";
				binds[4].TypeCode = 3;
				binds[4].Indicator = offset;
				offset += 2;
				binds[4].Offset = offset;
				binds[4].BufferSize = 4;
				binds[4].CharLength = 4;
				offset += binds[4].BufferSize;
				binds[5].Name = "6";
				binds[5].TypeCode = 24;
				// The two piecewise outputs take no indicator slot and no space in buffer, and
				// both report the same Offset.
				binds[5].Indicator = -1;
				binds[5].Offset = offset;
				binds[5].BufferSize = int.MaxValue;
				binds[5].DefineCallback = LobBuffer.ProvidePiece;
				binds[5].DefineContext = shapeBuffer;
				binds[6].Name = "7";
				binds[6].TypeCode = 24;
				binds[6].Indicator = -1;
				binds[6].Offset = offset;
				binds[6].BufferSize = int.MaxValue;
				binds[6].DefineCallback = LobBuffer.ProvidePiece;
				binds[6].DefineContext = extraBuffer;
				statement.BindParameters(binds, buffer, strings);
				statement.ExecuteStatement(1, BindModes.None);
				// A nonzero status means the type was not found, reported as error 4043.
				if (BigEndianConverter.ToInt32(buffer, binds[0].Offset) != 0)
				{
					throw new OracleException(4043, string.Format(ErrorMessages.GetString("ObjectDoesNotExist"), descriptor.d()));
				}
				shapeBytes = new byte[16];
				Array.Copy(buffer, binds[3].Offset, shapeBytes, 0, shapeBytes.Length);
				// Read as a 4-byte big-endian integer from the fifth bind's slot.
				recordLength = BigEndianConverter.ToInt32(buffer, binds[4].Offset);
				byte[] shape = shapeBuffer.f();
				ParseTypeShape(shape);
			}
		}

		/// <summary>
		/// Reads each attribute's name and, for object, REF and opaque attributes, its nested type,
		/// one ALL_TYPE_ATTRS row per field. Rows come ordered by ATTR_NO and are matched to fields
		/// by index, so the shape must list fields in that same order.
		/// </summary>
		private void LoadAttributes()
		{
			using (OracleStatement statement = new OracleStatement(cnb))
			{
				statement.SetCommandText("SELECT ATTR_NAME, ATTR_TYPE_OWNER, ATTR_TYPE_NAME, CHARACTER_SET_NAME FROM SYS.ALL_TYPE_ATTRS WHERE OWNER = :1 AND TYPE_NAME = :2 ORDER BY ATTR_NO");
				BindParameterInfo[] binds = new BindParameterInfo[2];
				byte[] buffer = new byte[1024];
				Hashtable strings = new Hashtable();
				int offset = 0;
				binds[0].Name = "1";
				binds[0].TypeCode = 5;
				binds[0].Indicator = offset;
				offset += 2;
				binds[0].Offset = offset;
				binds[0].BufferSize = 64;
				binds[0].CharLength = 64;
				strings[offset] = descriptor.c();
				offset += binds[0].BufferSize;
				binds[1].Name = "2";
				binds[1].TypeCode = 5;
				binds[1].Indicator = offset;
				offset += 2;
				binds[1].Offset = offset;
				binds[1].BufferSize = 64;
				binds[1].CharLength = 64;
				strings[offset] = descriptor.b();
				offset += binds[1].BufferSize;
				statement.BindParameters(binds, buffer, strings);
				// The query is executed before its result columns are bound; FetchRows then fills
				// up to descriptor.e().Count rows in one call.
				statement.ExecuteStatement(1, BindModes.None);
				BindParameterInfo[] columns = new BindParameterInfo[4];
				offset = 0;
				columns[0].Name = "ATTR_NAME";
				columns[0].TypeCode = 5;
				columns[0].Indicator = offset;
				offset += 2;
				columns[0].Offset = offset;
				columns[0].BufferSize = cnb.LobChunkSize();
				columns[0].CharLength = cnb.LobChunkSize();
				offset += columns[0].BufferSize;
				columns[1].Name = "ATTR_TYPE_OWNER";
				columns[1].TypeCode = 5;
				columns[1].Indicator = offset;
				offset += 2;
				columns[1].Offset = offset;
				columns[1].BufferSize = cnb.LobChunkSize();
				columns[1].CharLength = cnb.LobChunkSize();
				offset += columns[1].BufferSize;
				columns[2].Name = "ATTR_TYPE_NAME";
				columns[2].TypeCode = 5;
				columns[2].Indicator = offset;
				offset += 2;
				columns[2].Offset = offset;
				columns[2].BufferSize = cnb.LobChunkSize();
				columns[2].CharLength = cnb.LobChunkSize();
				offset += columns[2].BufferSize;
				columns[3].Name = "CHARACTER_SET_NAME";
				columns[3].TypeCode = 5;
				columns[3].Indicator = offset;
				offset += 2;
				columns[3].Offset = offset;
				columns[3].BufferSize = 30;
				columns[3].CharLength = 30;
				offset += columns[3].BufferSize;
				// Every column advances by this row stride. With a LOB chunk size of 4000 a row is
				// 3 × (2 + 4000) + 2 + 30 = 12038 bytes, and row i's ATTR_NAME data starts at i ×
				// 12038 + 2.
				int rowSize = offset;
				columns[0].IndicatorStride = rowSize;
				columns[0].ValueStride = rowSize;
				columns[1].IndicatorStride = rowSize;
				columns[1].ValueStride = rowSize;
				columns[2].IndicatorStride = rowSize;
				columns[2].ValueStride = rowSize;
				columns[3].IndicatorStride = rowSize;
				columns[3].ValueStride = rowSize;
				byte[] rows = new byte[rowSize * descriptor.e().Count];
				strings = new Hashtable();
				statement.StoreBindings(columns, rows, strings);
				statement.FetchRows(descriptor.e().Count);
				OracleValueConverter converter = cnb.CreateConverter(5, 0, typeof(string));
				converter.a(strings);
				for (int i = 0; i < descriptor.e().Count; i++)
				{
					ColumnInfo3 field = descriptor.e()[i];
					field.name = converter.a4(rows, i * rowSize + columns[0].Offset, cnb.LobChunkSize());
					// Codes 109, 111 and any code other than 58, 108, 110 and 112 need nothing
					// from the row beyond the name.
					switch (field.position)
					{
					case 109:
					case 111:
						continue;
					case 58:
					case 108:
					case 110:
					{
						string owner = converter.a4(rows, i * rowSize + columns[1].Offset, cnb.LobChunkSize());
						string name = converter.a4(rows, i * rowSize + columns[2].Offset, cnb.LobChunkSize());
						ObjectTypeInfo nested = ObjectTypeInfo.a(owner, name, cnb);
						field.nestedSchema = nested;
						// A REF (110) keeps its own code and db type and only records its target
						// type; other nested attributes take the nested descriptor's db type and
						// code.
						if (field.position != 110)
						{
							field.dbType = nested.cgk;
							field.position = nested.cgh;
						}
						continue;
					}
					case 112:
						break;
					default:
						continue;
					}
					// Only LOB attributes with code 112 in the national character set get a
					// converter with charset form 2, which also changes their db type.
					if (converter.a4(rows, i * rowSize + columns[3].Offset, 30) == "NCHAR_CS")
					{
						field.typeHandler = cnb.CreateConverter(field.position, 2, null);
						field.dbType = field.typeHandler.f();
					}
				}
			}
		}

		/// <summary>
		/// Looks up the collection's element type in ALL_COLL_TYPES and points cgj, the element
		/// field, at that type's descriptor, copying its db type and code. Binds 1 and 2 carry the
		/// collection's owner and name in and the element's owner and name out, so their slots are
		/// read back after execution.
		/// </summary>
		private void LoadElementType()
		{
			using (OracleStatement statement = new OracleStatement(cnb))
			{
				statement.SetCommandText("BEGIN SELECT ELEM_TYPE_OWNER, ELEM_TYPE_NAME INTO :1, :2 FROM SYS.ALL_COLL_TYPES WHERE OWNER = :1 AND TYPE_NAME = :2; END;");
				BindParameterInfo[] binds = new BindParameterInfo[2];
				byte[] buffer = new byte[1024];
				Hashtable strings = new Hashtable();
				int offset = 0;
				binds[0].Name = "1";
				binds[0].TypeCode = 5;
				binds[0].Indicator = offset;
				offset += 2;
				binds[0].Offset = offset;
				binds[0].BufferSize = 64;
				binds[0].CharLength = 64;
				strings[offset] = descriptor.c();
				offset += binds[0].BufferSize;
				binds[1].Name = "2";
				binds[1].TypeCode = 5;
				binds[1].Indicator = offset;
				offset += 2;
				binds[1].Offset = offset;
				binds[1].BufferSize = 64;
				binds[1].CharLength = 64;
				strings[offset] = descriptor.b();
				offset += binds[1].BufferSize;
				statement.BindParameters(binds, buffer, strings);
				try
				{
					statement.ExecuteStatement(1, BindModes.None);
				}
				catch (OracleException ex)
				{
					// 1403 is raised when SELECT INTO finds no row, and it is reported as the type
					// not being found.
					if (ex.ErrorCode == 1403)
					{
						ThrowTypeNotFound(descriptor);
					}
					else
					{
						throw;
					}
				}
				OracleValueConverter converter = cnb.CreateConverter(5, 0, typeof(string));
				converter.a(strings);
				string owner = converter.a4(buffer, binds[0].Offset, cnb.LobChunkSize());
				string name = converter.a4(buffer, binds[1].Offset, cnb.LobChunkSize());
				ObjectTypeInfo elementType = ObjectTypeInfo.a(owner, name, cnb);
				descriptor.cgj.nestedSchema = elementType;
				descriptor.cgj.dbType = elementType.cgk;
				descriptor.cgj.position = elementType.cgh;
			}
		}

		/// <summary>
		/// Finds the owner and name of the type whose TYPE_OID equals typeId; both outputs are null
		/// when no row matches, which the constructor treats as an unknown type.
		/// </summary>
		public static void ResolveTypeName(byte[] typeId, OracleConnectionCore connection, out string owner, out string name)
		{
			using (OracleStatement statement = new OracleStatement(connection))
			{
				statement.SetCommandText("SELECT OWNER, TYPE_NAME FROM SYS.ALL_TYPES WHERE TYPE_OID = :1");
				BindParameterInfo[] binds = new BindParameterInfo[1];
				byte[] buffer = new byte[1024];
				Hashtable strings = new Hashtable();
				int offset = 0;
				binds[0].Name = "1";
				binds[0].TypeCode = 23;
				binds[0].Indicator = offset;
				offset += 2;
				// With a 16-byte id the indicator takes bytes 0 and 1, the length slot bytes 2 and
				// 3 (byte 3 holding 16), and the id bytes 4 to 19.
				binds[0].LengthOffset = offset;
				// The RAW bind carries its actual length in the slot at p (big-endian, as the row
				// writer reads it), so the id is not padded.
				buffer[offset + 1] = (byte)typeId.Length;
				offset += 2;
				binds[0].Offset = offset;
				binds[0].BufferSize = typeId.Length;
				Array.Copy(typeId, 0, buffer, offset, typeId.Length);
				offset += binds[0].BufferSize;
				statement.BindParameters(binds, buffer, strings);
				statement.ExecuteStatement(1, BindModes.None);
				BindParameterInfo[] columns = new BindParameterInfo[2];
				offset = 0;
				columns[0].Name = "OWNER";
				columns[0].TypeCode = 5;
				columns[0].Indicator = 0;
				offset += 2;
				columns[0].Offset = offset;
				columns[0].BufferSize = connection.LobChunkSize();
				columns[0].CharLength = connection.LobChunkSize();
				offset += columns[0].BufferSize;
				columns[1].Name = "TYPE_NAME";
				columns[1].TypeCode = 5;
				columns[1].Indicator = offset;
				offset += 2;
				columns[1].Offset = offset;
				columns[1].BufferSize = connection.LobChunkSize();
				columns[1].CharLength = connection.LobChunkSize();
				offset += columns[1].BufferSize;
				byte[] row = new byte[offset];
				strings = new Hashtable();
				statement.StoreBindings(columns, row, strings);
				statement.FetchRows(1);
				// Zero rows fetched means no type has this id.
				if (statement.GetLastRowId() > 0)
				{
					OracleValueConverter converter = connection.CreateConverter(5, 0, typeof(string));
					converter.a(strings);
					owner = converter.a4(row, columns[0].Offset, connection.LobChunkSize());
					name = converter.a4(row, columns[1].Offset, connection.LobChunkSize());
				}
				else
				{
					owner = null;
					name = null;
				}
			}
		}

		/// <summary>
		/// Reads the shape header, fills the descriptor's fields and type code, and collects flag
		/// bits. The header is a 4-byte total length, a skipped byte, a version byte, a skipped
		/// 16-bit value, a 16-bit count and a byte that sets flag 128 when it is 0xFF, so start is
		/// offset 11.
		/// </summary>
		private void ParseTypeShape(byte[] shape)
		{
			ByteReader reader = new ByteReader(shape);
			int totalLength = reader.ReadInt32();
			reader.ReadByte();
			byte version = reader.ReadByte();
			reader.ReadInt16();
			int count = reader.ReadInt16();
			if (reader.ReadByte() == byte.MaxValue)
			{
				typeFlags |= 128;
			}
			long start = reader.Position();
			reader.ReadByte();
			reader.ReadInt16();
			int fieldsLength = reader.ReadInt32();
			// Fields and option flags are read only while the descriptor has no shape bytes; the
			// constructor stores them only after this returns.
			if (descriptor.p == null)
			{
				ReadFields(reader, descriptor.e());
				// Every type starts as an object with code 108; the single-field cases below may
				// change that.
				descriptor.cgk = OracleDbType.Object;
				descriptor.cgh = 108;
				if (descriptor.e().Count == 1)
				{
					ColumnInfo3 field = descriptor.e()[0];
					// A lone opaque field (58) in a shape whose header byte was 0xFF makes the
					// type itself that opaque type, with no attribute list.
					if (field.position == 58 && (typeFlags & 0x80) != 0)
					{
						descriptor.cgh = field.position;
						descriptor.cgd.Clear();
					}
					// For a collection the shape holds one field for the collection followed by
					// the element field, read here into cgj; the type takes the first field's db
					// type, code and size, and its attribute list is emptied.
					if (field.GetDbType() == OracleDbType.Array || field.GetDbType() == OracleDbType.Table)
					{
						descriptor.cgj = ReadField(reader);
						descriptor.cgk = field.GetDbType();
						descriptor.cgh = field.position;
						descriptor.cgi = field.size;
						descriptor.cgd.Clear();
					}
				}
				if (version >= 3)
				{
					// Version 3 and later keep two option bytes after the field area. With
					// fieldsLength 40 and count 3 the reader moves to 11 + 40 + 2 + 6 = 59.
					reader.Position(start + fieldsLength + 2 + 2 * count);
					byte options = reader.ReadByte();
					if ((options & 2) != 0)
					{
						typeFlags |= 16;
					}
					if ((options & 1) != 0)
					{
						typeFlags |= 32;
					}
					// A second option byte other than 1 sets flag 64, which makes NeedsTypeHeader
					// return true.
					if (reader.ReadByte() != 1)
					{
						typeFlags |= 64;
					}
				}
				else
				{
					// Older shapes are treated as if option bit 1 were set.
					typeFlags |= 32;
				}
				// Leaves the reader at the end of the whole image.
				reader.Position(totalLength);
			}
		}

		/// <summary>
		/// Replaces the collection's contents with fields read until ReadField returns null at an
		/// end tag (40 or 42).
		/// </summary>
		private void ReadFields(ByteReader reader, ObjectFieldCollection fields)
		{
			fields.Clear();
			ColumnInfo3 field;
			do
			{
				field = ReadField(reader);
				if (field != null)
				{
					fields.AddField(field);
				}
			}
			while (field != null);
		}

		/// <summary>
		/// Reads one field descriptor: skips tag-43 bytes and tag-44 pairs (the pair's bit 2
		/// setting flag 16), then maps the tag to an internal type code in position, reading any
		/// size, precision, scale or charset bytes that tag carries. An unknown tag throws error
		/// 3115 and stops the parse.
		/// </summary>
		private ColumnInfo3 ReadField(ByteReader reader)
		{
			ColumnInfo3 field = null;
			byte tag;
			while (true)
			{
				tag = reader.ReadByte();
				if (tag == 43)
				{
					continue;
				}
				if (tag != 44)
				{
					break;
				}
				if ((reader.ReadByte() & 2) != 0)
				{
					typeFlags |= 16;
				}
			}
			int charsetForm = 0;
			switch (tag)
			{
			case 40:
			case 42:
				return null;
			case 2:
				field = new ColumnInfo3();
				field.position = 12;
				break;
			case 7:
				field = new ColumnInfo3();
				field.position = 9;
				field.size = reader.ReadInt16();
				// The low seven bits become the charset form passed to the converter; the high bit
				// is dropped.
				charsetForm += reader.ReadByte() & 0x7F;
				reader.ReadInt16();
				break;
			case 1:
				field = new ColumnInfo3();
				field.position = 96;
				field.size = reader.ReadInt16();
				charsetForm += reader.ReadByte() & 0x7F;
				reader.ReadInt16();
				break;
			case 39:
			{
				field = new ColumnInfo3();
				field.position = 108;
				// The nested fields are read into a discarded collection only to move the reader
				// past them.
				ReadFields(reader, new ObjectFieldCollection());
				break;
			}
			case 3:
			case 4:
			case 6:
			{
				field = new ColumnInfo3();
				field.position = 2;
				field.precision = reader.ReadByte();
				// Scale is signed, so a byte of 0xFE gives -2.
				field.scale = (sbyte)reader.ReadByte();
				break;
			}
			case 5:
				field = new ColumnInfo3();
				field.position = 4;
				field.precision = reader.ReadByte();
				break;
			case 8:
				field = new ColumnInfo3();
				field.position = 3;
				break;
			case 9:
				field = new ColumnInfo3();
				field.position = 110;
				break;
			case 19:
				field = new ColumnInfo3();
				field.position = 95;
				field.size = reader.ReadInt16();
				break;
			case 21:
				field = new ColumnInfo3();
				field.position = 187;
				field.precision = reader.ReadByte();
				break;
			case 33:
				field = new ColumnInfo3();
				field.position = 232;
				field.precision = reader.ReadByte();
				break;
			case 23:
				field = new ColumnInfo3();
				field.position = 188;
				field.precision = reader.ReadByte();
				break;
			case 29:
				field = new ColumnInfo3();
				field.position = 112;
				break;
			case 30:
				field = new ColumnInfo3();
				field.position = 113;
				break;
			case 31:
				field = new ColumnInfo3();
				field.position = 114;
				break;
			case 24:
			{
				field = new ColumnInfo3();
				byte kind = reader.ReadByte();
				reader.ReadByte();
				reader.ReadByte();
				field.position = ((kind == 7) ? 189 : 190);
				break;
			}
			case 28:
				field = new ColumnInfo3();
				reader.ReadInt32();
				field.size = reader.ReadInt32();
				if (reader.ReadByte() == 3)
				{
					field.position = 247;
				}
				else
				{
					field.position = 248;
				}
				break;
			case 27:
				field = new ColumnInfo3();
				// Marked nullable, so the serializer writes this field as a length-prefixed nested
				// image rather than inline.
				field.isNullable = true;
				reader.ReadInt32();
				if (reader.ReadByte() == 58)
				{
					field.position = 58;
				}
				else
				{
					field.position = 108;
				}
				break;
			case 37:
				field = new ColumnInfo3();
				field.position = 100;
				break;
			case 45:
				field = new ColumnInfo3();
				field.position = 101;
				break;
			default:
				throw new OracleException(3115, ErrorMessages.GetString("UnsupportedDataType"));
			}
			if (field != null)
			{
				field.typeHandler = cnb.CreateConverter(field.position, charsetForm, null);
				// Numbers get a db type from precision and scale: precision 0 becomes Number with
				// precision 38, above 15 is Number, below 10 with scale 0 is Integer (NUMBER(9) →
				// Integer), and anything else, such as NUMBER(12,2) or NUMBER(9,2), is Double.
				if (field.position == 2)
				{
					if (field.precision == 0)
					{
						field.dbType = OracleDbType.Number;
						field.precision = 38;
					}
					else if (field.precision > 15)
					{
						field.dbType = OracleDbType.Number;
					}
					else if (field.precision < 10 && field.scale == 0)
					{
						field.dbType = OracleDbType.Integer;
					}
					else
					{
						field.dbType = OracleDbType.Double;
					}
				}
				else
				{
					// Other codes take the db type their converter reports.
					field.dbType = field.typeHandler.f();
				}
			}
			return field;
		}

		/// <summary>
		/// Picks the codec from the descriptor's code: opaque types (58) split into XML, AnyData or
		/// a length-prefixed default, objects (108) use this base serializer, and every other code
		/// uses CollectionSerializer.
		/// </summary>
		public UdtSerializer CreateSerializer(OracleConnection connection)
		{
			switch (descriptor.cgh)
			{
			case 58:
				if (descriptor.cgk == OracleDbType.Xml)
				{
					return new XmlTypeCodec(connection, this);
				}
				if (descriptor.cgk == OracleDbType.AnyData)
				{
					return new OracleValueCodec(connection, this);
				}
				return new LengthPrefixedCodec(connection, this);
			case 108:
				return new UdtSerializer(connection, this);
			default:
				return new CollectionSerializer(connection, this);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public OracleConnectionCore ConnectionInfo()
		{
			return cnb;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public ObjectTypeInfo Descriptor()
		{
			return descriptor;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public byte[] ShapeBytes()
		{
			return shapeBytes;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int RecordLength2()
		{
			return recordLength;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int TypeFlags2()
		{
			return typeFlags;
		}
	}
}
