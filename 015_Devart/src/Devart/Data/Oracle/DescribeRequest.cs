/*
 * Sends a describe call for one named object and parses the reply into a ColumnInfo2 tree. Write
 * sends the encoded name and its length, the object type byte and fixed fields. Read scans reply
 * packets and calls ReadObject for each non-empty object packet. ReadObject checks a presence
 * marker, and ReadObjectBody dispatches on the type byte to a layout reader that fills name fields
 * and skips the rest. Table, view, procedure, function, package and argument readers can meet a
 * nested group, which ReadGroup and ReadList parse by calling ReadObject again, so nesting
 * recurses.
 */
using System;
using System.Text;

namespace Devart.Data.Oracle
{
	internal class DescribeRequest : OracleMessage
	{
		private string objectName;
		private byte objectType;
		/// <summary>
		/// The last object parsed by Read. It stays null when no object packet arrives or when the
		/// packet's marker is 0.
		/// </summary>
		private ColumnInfo2 result;

		public DescribeRequest(string objectName, byte objectType, OracleNetSession session) : base(session)
		{
			this.SetFunctionCode(119);
			this.objectName = objectName;
			this.objectType = objectType;
		}

		public override void Write()
		{
			base.Write();
			byte[] bytes = ProtocolInfo.ClientNEncoding.GetBytes(objectName);
			// An empty name is sent as a false presence flag and length 0. The name bytes come
			// last, after the fixed fields, so the length in the header must match them.
			if (bytes == null || bytes.Length == 0)
			{
				OutputWriter.WriteFalse();
				OutputWriter.WriteInt32(0);
			}
			else
			{
				OutputWriter.WriteTrue();
				OutputWriter.WriteInt32(bytes.Length);
			}
			OutputWriter.WriteByte(objectType);
			OutputWriter.WriteInt32(0);
			OutputWriter.WriteInt32(0);
			OutputWriter.WriteUInt32(2U);
			OutputWriter.WriteBytes(bytes);
		}

		public override void Read()
		{
			// Packet code 4 ends the reply through ServerResponse and code 8 carries an object
			// description. Any other code raises unknown error 1.
			while (true)
			{
				byte code = InputReader.ReadRawByte();
				if (code == 4)
				{
					new ServerResponse(ProtocolInfo).Read();
					return;
				}
				if (code == 8)
				{
					InputReader.ReadByte();
					// A count of zero or less means the packet holds no object. A later object
					// packet replaces any earlier result.
					if (InputReader.ReadInt16() <= 0)
					{
						continue;
					}
					result = this.ReadObject();
					continue;
				}
				OracleHelper.ThrowUnknownError(1);
			}
		}

		private ColumnInfo2 ReadObject()
		{
			// Presence marker: 0 means no object and is also the end-of-list sign for ReadList. 1
			// means a body follows, and any other value raises a protocol error.
			switch (InputReader.ReadUInt16())
			{
			case 0:
				return null;
			case 1:
				return this.ReadObjectBody();
			default:
				OracleHelper.ThrowUnknownError(1);
				return null;
			}
		}

		private ColumnInfo2 ReadObjectBody()
		{
			ColumnInfo2 info = new ColumnInfo2();
			InputReader.ReadByte();
			info.DataType = InputReader.ReadByte();
			InputReader.ReadBlob();
			// Only the low byte is kept, so a wire value of 0x0102 gives depth 2. The procedure
			// and function readers use depth 0 to tell a top-level object from a nested one.
			info.Depth = (ushort)(InputReader.ReadUInt16() & 255);
			// Type byte values 0 to 10 each have their own fixed layout. Any other value raises
			// unknown error 301.
			switch (info.DataType)
			{
			case 0:
				this.ReadUnknown(ref info);
				break;
			case 1:
				this.ReadTable(ref info);
				break;
			case 2:
				this.ReadView(ref info);
				break;
			case 3:
				this.ReadProcedure(ref info);
				break;
			case 4:
				this.ReadFunction(ref info);
				break;
			case 5:
				this.ReadPackage(ref info);
				break;
			case 6:
				this.ReadType(ref info);
				break;
			case 7:
				this.ReadSynonym(ref info);
				break;
			case 8:
				this.ReadSequence(ref info);
				break;
			case 9:
				this.ReadColumn(ref info);
				break;
			case 10:
				this.ReadArgument(ref info);
				break;
			default:
				OracleHelper.ThrowUnknownError(301);
				break;
			}
			return info;
		}

		private ColumnGroup ReadGroup()
		{
			switch (InputReader.ReadUInt16())
			{
			case 0:
				return null;
			case 1:
				return this.ReadGroupBody();
			default:
				OracleHelper.ThrowUnknownError(1);
				return null;
			}
		}

		/// <summary>
		/// A group body has the same header shape as an object body: a byte, a kind byte, a blob
		/// and a 16-bit value. Only kind 11, a list, is accepted.
		/// </summary>
		private ColumnGroup ReadGroupBody()
		{
			ColumnGroup group = new ColumnGroup();
			InputReader.ReadByte();
			byte kind = InputReader.ReadByte();
			InputReader.ReadBlob();
			InputReader.ReadUInt16();
			if (kind != 11)
			{
				OracleHelper.ThrowUnknownError(301);
			}
			else
			{
				this.ReadList(ref group);
			}
			return group;
		}

		/// <summary>
		/// Consumes 18 bytes, or 24 when ServerNCharsetId is at least 10000, and stores nothing.
		/// </summary>
		private void ReadUnknown(ref ColumnInfo2 info)
		{
			InputReader.ReadRaw(18);
			if (ProtocolInfo.ServerNCharsetId >= 10000)
			{
				InputReader.ReadRaw(6);
			}
		}

		/// <summary>
		/// Every read must stay in order, including those whose value is discarded, because the
		/// stream has no field markers; dropping one shifts every later field. Each name field that
		/// arrives as a null blob becomes an empty string.
		/// </summary>
		private void ReadTable(ref ColumnInfo2 info)
		{
			byte[] nameBytes = InputReader.ReadBlob();
			if (nameBytes != null)
			{
				info.Name = ProtocolInfo.ClientNEncoding.GetString(nameBytes, 0, nameBytes.Length);
			}
			else
			{
				info.Name = "";
			}
			byte[] schemaBytes = InputReader.ReadBlob();
			if (schemaBytes != null)
			{
				info.SchemaName = ProtocolInfo.ClientNEncoding.GetString(schemaBytes, 0, schemaBytes.Length);
			}
			else
			{
				info.SchemaName = "";
			}
			InputReader.ReadUInt32();
			InputReader.ReadRaw(3);
			InputReader.ReadByte();
			InputReader.ReadUInt16();
			InputReader.ReadUInt32();
			info.DefaultValue = InputReader.ReadBlob();
			InputReader.ReadUInt16();
			// A nonzero byte announces a nested column group, which is parsed recursively before
			// the remaining fixed bytes.
			if (InputReader.ReadByte() != 0)
			{
				info.Group = this.ReadGroup();
			}
			InputReader.ReadRaw(11);
			if (ProtocolInfo.ServerNCharsetId >= 10000)
			{
				InputReader.ReadRaw(6);
			}
			InputReader.ReadUInt16();
			InputReader.ReadUInt16();
			InputReader.ReadUInt32();
			InputReader.ReadRaw(4);
			InputReader.ReadUInt16();
			byte[] tableBytes = InputReader.ReadBlob();
			if (tableBytes != null)
			{
				info.TableName = ProtocolInfo.ClientNEncoding.GetString(tableBytes, 0, tableBytes.Length);
			}
			else
			{
				info.TableName = "";
			}
			byte[] columnBytes = InputReader.ReadBlob();
			if (columnBytes != null)
			{
				info.ColumnName = ProtocolInfo.ClientNEncoding.GetString(columnBytes, 0, columnBytes.Length);
			}
			else
			{
				info.ColumnName = "";
			}
			InputReader.ReadByte();
			byte[] ownerBytes = InputReader.ReadBlob();
			if (ownerBytes != null)
			{
				info.TypeOwner = ProtocolInfo.ClientNEncoding.GetString(ownerBytes, 0, ownerBytes.Length);
			}
			else
			{
				info.TypeOwner = "";
			}
			InputReader.ReadBlob();
			InputReader.ReadBlob();
			InputReader.ReadBlob();
			InputReader.ReadByte();
			InputReader.ReadUInt16();
			InputReader.ReadRaw(5);
			// The tail grows with ServerNCharsetId. Below 9000 it is only the 5 bytes above. From
			// 9000 it adds 4, from 10000 another 9 and from 11000 one more byte, so at 11000 it
			// totals 19 bytes.
			if (ProtocolInfo.ServerNCharsetId >= 9000)
			{
				InputReader.ReadRaw(4);
				if (ProtocolInfo.ServerNCharsetId >= 10000)
				{
					InputReader.ReadRaw(9);
					if (ProtocolInfo.ServerNCharsetId >= 11000)
					{
						InputReader.ReadByte();
					}
				}
			}
		}

		/// <summary>
		/// Opens like ReadTable, but a view stores no default value, table, column or type owner.
		/// Its tail is 13 bytes plus 4, 6 and 1 more at the 9000, 10000 and 11000 thresholds.
		/// </summary>
		private void ReadView(ref ColumnInfo2 info)
		{
			byte[] nameBytes = InputReader.ReadBlob();
			if (nameBytes != null)
			{
				info.Name = ProtocolInfo.ClientNEncoding.GetString(nameBytes, 0, nameBytes.Length);
			}
			else
			{
				info.Name = "";
			}
			byte[] schemaBytes = InputReader.ReadBlob();
			if (schemaBytes != null)
			{
				info.SchemaName = ProtocolInfo.ClientNEncoding.GetString(schemaBytes, 0, schemaBytes.Length);
			}
			else
			{
				info.SchemaName = "";
			}
			InputReader.ReadUInt32();
			InputReader.ReadRaw(4);
			InputReader.ReadByte();
			InputReader.ReadUInt16();
			InputReader.ReadUInt32();
			InputReader.ReadByte();
			InputReader.ReadUInt16();
			if (InputReader.ReadByte() != 0)
			{
				info.Group = this.ReadGroup();
			}
			InputReader.ReadRaw(11);
			if (ProtocolInfo.ServerNCharsetId >= 10000)
			{
				InputReader.ReadRaw(6);
			}
			InputReader.ReadUInt16();
			InputReader.ReadRaw(13);
			if (ProtocolInfo.ServerNCharsetId >= 9000)
			{
				InputReader.ReadRaw(4);
				if (ProtocolInfo.ServerNCharsetId >= 10000)
				{
					InputReader.ReadRaw(6);
					if (ProtocolInfo.ServerNCharsetId >= 11000)
					{
						InputReader.ReadByte();
					}
				}
			}
		}

		/// <summary>
		/// A nested procedure (Depth above 0) has 11 raw bytes where a top-level one has its name
		/// blob, so Name stays null. A nested procedure also skips no 5+2+1+2 byte block after the
		/// 32-bit value; only depth 0 has that block.
		/// </summary>
		private void ReadProcedure(ref ColumnInfo2 info)
		{
			if (info.Depth > 0)
			{
				InputReader.ReadRaw(11);
			}
			else
			{
				byte[] nameBytes = InputReader.ReadBlob();
				if (nameBytes != null)
				{
					info.Name = ProtocolInfo.ClientNEncoding.GetString(nameBytes, 0, nameBytes.Length);
				}
				else
				{
					info.Name = "";
				}
			}
			byte[] schemaBytes = InputReader.ReadBlob();
			if (schemaBytes != null)
			{
				info.SchemaName = ProtocolInfo.ClientNEncoding.GetString(schemaBytes, 0, schemaBytes.Length);
			}
			else
			{
				info.SchemaName = "";
			}
			InputReader.ReadUInt32();
			if (info.Depth == 0)
			{
				InputReader.ReadRaw(5);
				InputReader.ReadUInt16();
				InputReader.ReadByte();
				InputReader.ReadRaw(2);
			}
			InputReader.ReadUInt16();
			if (InputReader.ReadByte() != 0)
			{
				info.Group = this.ReadGroup();
			}
			// Fixed trailer of 20 bytes, or 32 when ServerNCharsetId is at least 10000.
			InputReader.ReadRaw(20);
			if (ProtocolInfo.ServerNCharsetId >= 10000)
			{
				InputReader.ReadRaw(12);
			}
		}

		/// <summary>
		/// Mirrors ReadProcedure with different widths. Depth above 0 has 12 raw bytes in place of
		/// the name, depth 0 has a 6-byte block, and the trailer is 19 bytes plus 12.
		/// </summary>
		private void ReadFunction(ref ColumnInfo2 info)
		{
			if (info.Depth > 0)
			{
				InputReader.ReadRaw(12);
			}
			else
			{
				byte[] nameBytes = InputReader.ReadBlob();
				if (nameBytes != null)
				{
					info.Name = ProtocolInfo.ClientNEncoding.GetString(nameBytes, 0, nameBytes.Length);
				}
				else
				{
					info.Name = "";
				}
			}
			byte[] schemaBytes = InputReader.ReadBlob();
			if (schemaBytes != null)
			{
				info.SchemaName = ProtocolInfo.ClientNEncoding.GetString(schemaBytes, 0, schemaBytes.Length);
			}
			else
			{
				info.SchemaName = "";
			}
			InputReader.ReadUInt32();
			if (info.Depth == 0)
			{
				InputReader.ReadRaw(6);
				InputReader.ReadUInt16();
				InputReader.ReadByte();
				InputReader.ReadRaw(2);
			}
			InputReader.ReadUInt16();
			if (InputReader.ReadByte() != 0)
			{
				info.Group = this.ReadGroup();
			}
			InputReader.ReadRaw(19);
			if (ProtocolInfo.ServerNCharsetId >= 10000)
			{
				InputReader.ReadRaw(12);
			}
		}

		private void ReadPackage(ref ColumnInfo2 info)
		{
			byte[] nameBytes = InputReader.ReadBlob();
			if (nameBytes != null)
			{
				info.Name = ProtocolInfo.ClientNEncoding.GetString(nameBytes, 0, nameBytes.Length);
			}
			else
			{
				info.Name = "";
			}
			byte[] schemaBytes = InputReader.ReadBlob();
			if (schemaBytes != null)
			{
				info.SchemaName = ProtocolInfo.ClientNEncoding.GetString(schemaBytes, 0, schemaBytes.Length);
			}
			else
			{
				info.SchemaName = "";
			}
			InputReader.ReadUInt32();
			InputReader.ReadRaw(7);
			InputReader.ReadUInt16();
			InputReader.ReadByte();
			// Two optional sections each start with a 16-bit count. Only the first section's group
			// is stored in info.Group. The second group is parsed just to move the stream past it.
			if (InputReader.ReadUInt16() > 0)
			{
				if (InputReader.ReadByte() != 0)
				{
					info.Group = this.ReadGroup();
				}
				InputReader.ReadRaw(17);
			}
			if (InputReader.ReadUInt16() > 0)
			{
				if (InputReader.ReadByte() != 0)
				{
					this.ReadGroup();
				}
				InputReader.ReadRaw(18);
			}
			if (ProtocolInfo.ServerNCharsetId >= 10000)
			{
				InputReader.ReadRaw(12);
			}
		}

		/// <summary>
		/// Keeps name and schema, and stores the blob after the two 16-bit values as DefaultValue.
		/// The other fields are only skipped.
		/// </summary>
		private void ReadType(ref ColumnInfo2 info)
		{
			byte[] nameBytes = InputReader.ReadBlob();
			if (nameBytes != null)
			{
				info.Name = ProtocolInfo.ClientNEncoding.GetString(nameBytes, 0, nameBytes.Length);
			}
			else
			{
				info.Name = "";
			}
			byte[] schemaBytes = InputReader.ReadBlob();
			if (schemaBytes != null)
			{
				info.SchemaName = ProtocolInfo.ClientNEncoding.GetString(schemaBytes, 0, schemaBytes.Length);
			}
			else
			{
				info.SchemaName = "";
			}
			InputReader.ReadUInt32();
			InputReader.ReadRaw(12);
			InputReader.ReadByte();
			InputReader.ReadUInt16();
			InputReader.ReadUInt16();
			info.DefaultValue = InputReader.ReadBlob();
			InputReader.ReadRaw(8);
			if (ProtocolInfo.ServerNCharsetId >= 10000)
			{
				InputReader.ReadRaw(6);
			}
		}

		/// <summary>
		/// Besides name and schema, a synonym fills TableName and ColumnName from two blobs after
		/// its fixed header.
		/// </summary>
		private void ReadSynonym(ref ColumnInfo2 info)
		{
			byte[] nameBytes = InputReader.ReadBlob();
			if (nameBytes != null)
			{
				info.Name = ProtocolInfo.ClientNEncoding.GetString(nameBytes, 0, nameBytes.Length);
			}
			else
			{
				info.Name = "";
			}
			byte[] schemaBytes = InputReader.ReadBlob();
			if (schemaBytes != null)
			{
				info.SchemaName = ProtocolInfo.ClientNEncoding.GetString(schemaBytes, 0, schemaBytes.Length);
			}
			else
			{
				info.SchemaName = "";
			}
			InputReader.ReadUInt32();
			InputReader.ReadRaw(8);
			InputReader.ReadByte();
			InputReader.ReadUInt16();
			InputReader.ReadUInt32();
			byte[] tableBytes = InputReader.ReadBlob();
			if (tableBytes != null)
			{
				info.TableName = ProtocolInfo.ClientNEncoding.GetString(tableBytes, 0, tableBytes.Length);
			}
			else
			{
				info.TableName = "";
			}
			byte[] columnBytes = InputReader.ReadBlob();
			if (columnBytes != null)
			{
				info.ColumnName = ProtocolInfo.ClientNEncoding.GetString(columnBytes, 0, columnBytes.Length);
			}
			else
			{
				info.ColumnName = "";
			}
			InputReader.ReadRaw(7);
			if (ProtocolInfo.ServerNCharsetId >= 10000)
			{
				InputReader.ReadRaw(6);
			}
		}

		/// <summary>
		/// Keeps name and schema and discards four blobs and the fixed fields. The trailer is 3
		/// bytes, or 9 when ServerNCharsetId is at least 10000.
		/// </summary>
		private void ReadSequence(ref ColumnInfo2 info)
		{
			byte[] nameBytes = InputReader.ReadBlob();
			if (nameBytes != null)
			{
				info.Name = ProtocolInfo.ClientNEncoding.GetString(nameBytes, 0, nameBytes.Length);
			}
			else
			{
				info.Name = "";
			}
			byte[] schemaBytes = InputReader.ReadBlob();
			if (schemaBytes != null)
			{
				info.SchemaName = ProtocolInfo.ClientNEncoding.GetString(schemaBytes, 0, schemaBytes.Length);
			}
			else
			{
				info.SchemaName = "";
			}
			InputReader.ReadUInt32();
			InputReader.ReadRaw(11);
			InputReader.ReadByte();
			InputReader.ReadUInt16();
			InputReader.ReadUInt32();
			InputReader.ReadBlob();
			InputReader.ReadBlob();
			InputReader.ReadBlob();
			InputReader.ReadBlob();
			InputReader.ReadByte();
			InputReader.ReadUInt16();
			InputReader.ReadUInt32();
			InputReader.ReadRaw(3);
			if (ProtocolInfo.ServerNCharsetId >= 10000)
			{
				InputReader.ReadRaw(6);
			}
		}

		/// <summary>
		/// A column has no name blob; SchemaName, TableName and ColumnName identify it. It also
		/// fills MaxSize, Precision, Length, Scale, DefaultValue and the charset fields. Length
		/// comes from a single byte, so it never exceeds 255.
		/// </summary>
		private void ReadColumn(ref ColumnInfo2 info)
		{
			InputReader.ReadRaw(12);
			InputReader.ReadByte();
			InputReader.ReadUInt16();
			info.MaxSize = InputReader.ReadUInt16();
			InputReader.ReadByte();
			info.Precision = InputReader.ReadByte();
			byte[] schemaBytes = InputReader.ReadBlob();
			if (schemaBytes != null)
			{
				info.SchemaName = ProtocolInfo.ClientNEncoding.GetString(schemaBytes, 0, schemaBytes.Length);
			}
			else
			{
				info.SchemaName = "";
			}
			info.Length = InputReader.ReadByte();
			info.Scale = InputReader.ReadInt16();
			InputReader.ReadByte();
			byte[] tableBytes = InputReader.ReadBlob();
			if (tableBytes != null)
			{
				info.TableName = ProtocolInfo.ClientNEncoding.GetString(tableBytes, 0, tableBytes.Length);
			}
			else
			{
				info.TableName = "";
			}
			byte[] columnBytes = InputReader.ReadBlob();
			if (columnBytes != null)
			{
				info.ColumnName = ProtocolInfo.ClientNEncoding.GetString(columnBytes, 0, columnBytes.Length);
			}
			else
			{
				info.ColumnName = "";
			}
			info.DefaultValue = InputReader.ReadBlob();
			info.CharsetId = InputReader.ReadUInt16();
			info.CharsetForm = InputReader.ReadByte();
			byte[] ownerBytes = InputReader.ReadBlob();
			if (ownerBytes != null)
			{
				info.TypeOwner = ProtocolInfo.ClientNEncoding.GetString(ownerBytes, 0, ownerBytes.Length);
			}
			else
			{
				info.TypeOwner = "";
			}
			InputReader.ReadBlob();
			InputReader.ReadBlob();
			InputReader.ReadBlob();
			InputReader.ReadUInt16();
			if (ProtocolInfo.ServerNCharsetId >= 9000)
			{
				InputReader.ReadRaw(4);
				if (ProtocolInfo.ServerNCharsetId >= 10000)
				{
					InputReader.ReadRaw(7);
					if (ProtocolInfo.ServerNCharsetId >= 11000)
					{
						InputReader.ReadByte();
					}
				}
			}
		}

		/// <summary>
		/// Like ReadColumn, but with a wider fixed header and extra IsNullable and Flags bytes. A
		/// nonzero marker near the end brings a group followed by 12 bytes (18 from 10000), ahead
		/// of the common 3-byte trailer.
		/// </summary>
		private void ReadArgument(ref ColumnInfo2 info)
		{
			InputReader.ReadRaw(13);
			InputReader.ReadByte();
			InputReader.ReadUInt16();
			InputReader.ReadUInt16();
			info.MaxSize = InputReader.ReadUInt16();
			InputReader.ReadByte();
			info.Precision = InputReader.ReadByte();
			byte[] schemaBytes = InputReader.ReadBlob();
			if (schemaBytes != null)
			{
				info.SchemaName = ProtocolInfo.ClientNEncoding.GetString(schemaBytes, 0, schemaBytes.Length);
			}
			else
			{
				info.SchemaName = "";
			}
			info.Length = InputReader.ReadByte();
			info.Scale = InputReader.ReadInt16();
			InputReader.ReadUInt16();
			InputReader.ReadByte();
			info.IsNullable = InputReader.ReadByte();
			InputReader.ReadByte();
			info.Flags = InputReader.ReadByte();
			info.CharsetId = InputReader.ReadUInt16();
			info.CharsetForm = InputReader.ReadByte();
			byte[] tableBytes = InputReader.ReadBlob();
			if (tableBytes != null)
			{
				info.TableName = ProtocolInfo.ClientNEncoding.GetString(tableBytes, 0, tableBytes.Length);
			}
			else
			{
				info.TableName = "";
			}
			byte[] columnBytes = InputReader.ReadBlob();
			if (columnBytes != null)
			{
				info.ColumnName = ProtocolInfo.ClientNEncoding.GetString(columnBytes, 0, columnBytes.Length);
			}
			else
			{
				info.ColumnName = "";
			}
			byte[] ownerBytes = InputReader.ReadBlob();
			if (ownerBytes != null)
			{
				info.TypeOwner = ProtocolInfo.ClientNEncoding.GetString(ownerBytes, 0, ownerBytes.Length);
			}
			else
			{
				info.TypeOwner = "";
			}
			InputReader.ReadByte();
			InputReader.ReadBlob();
			InputReader.ReadUInt16();
			if (InputReader.ReadByte() != 0)
			{
				info.Group = this.ReadGroup();
				InputReader.ReadRaw(12);
				if (ProtocolInfo.ServerNCharsetId >= 10000)
				{
					InputReader.ReadRaw(6);
				}
			}
			InputReader.ReadRaw(3);
			if (ProtocolInfo.ServerNCharsetId >= 10000)
			{
				InputReader.ReadRaw(6);
			}
		}

		/// <summary>
		/// Skips 8 bytes and stores the list kind. If the next byte is nonzero, it appends objects
		/// until ReadObject returns null on a 0 marker. Each appended object can contain groups of
		/// its own, so lists nest recursively.
		/// </summary>
		private void ReadList(ref ColumnGroup group)
		{
			InputReader.ReadRaw(8);
			group.Kind = InputReader.ReadByte();
			InputReader.ReadUInt16();
			if (InputReader.ReadByte() != 0)
			{
				while (true)
				{
					ColumnInfo2 item = this.ReadObject();
					if (item == null)
					{
						break;
					}
					group.Columns.Add(item);
				}
			}
		}

		/// <summary>
		/// Null until Read has parsed an object packet.
		/// </summary>
		public ColumnInfo2 GetResult()
		{
			return result;
		}
	}
}
