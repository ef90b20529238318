/*
 * Frames object attribute values as byte images. LengthPrefixedCodec writes a payload behind two
 * fixed prefix bytes and a length that counts the whole header, and reads it back by subtracting
 * the header bytes it consumed. OracleValueCodec builds its payload from an OracleParameterValue:
 * a marker byte, a type descriptor from WriteBdt, then a null marker or an Int32 length with the
 * encoded bytes. It hands that buffer to the base framing, and its reader walks the same layout
 * straight from Reader.
 */
using System;
using System.Text;
using System.Data.Common;

using Devart.Common;

namespace Devart.Data.Oracle
{
  internal class LengthPrefixedCodec : UdtSerializer
  {
    public LengthPrefixedCodec(OracleConnection aConnection, ObjectTypeInfo2 aType) : base(aConnection, aType)
    {
    }

    protected override void WriteObjectBody(Object Value)
    {
      byte[] Bytes = (byte[])Value;
      WriteLengthHeader(Bytes.Length);
      Writer.WriteBytes(Bytes);
    }

    protected override Object ReadTyped()
    {
      // Position is sampled around the header so the header's own width is taken off the stored
      // length; a 10-byte payload stored as 13, with ReadLength consuming one byte, gives 13 - 3 =
      // 10.
      int BeginPosition = (int)Reader.Position();
      int Size = ReadLength2();
      int ReadSize = (int)Reader.Position() - BeginPosition;
      Size -= ReadSize;
      return Reader.ReadBytes(Size);
    }

    protected void WriteLengthHeader(int byteCount)
    {
      Writer.WriteByte((byte)0x85);
      Writer.WriteByte((byte)0x01);

      // The stored length counts the two prefix bytes and the length field: 1 more when the total
      // fits in 245, else 5, so 10 payload bytes store 13 and 300 store 307.
      byteCount = byteCount + 2;
      if ((byteCount + 1) <= 245)
      {
        WriteLength(byteCount + 1);
      }
      else
      {
        WriteLength(byteCount + 5);
      }

    }

    protected int ReadLength2()
    {
      //skip prefix 
      Reader.ReadByte();
      Reader.ReadByte();
      return ReadLength();
    }
  }

  internal class OracleValueCodec : LengthPrefixedCodec
  {
    public OracleValueCodec(OracleConnection connection, ObjectTypeInfo2 objectType) : base(connection, objectType)
    { }

    override protected void WriteObjectBody(Object Value)
    {
      ByteWriter inStream = new ByteWriter();

      inStream.WriteByte((byte)1);
      OracleParameterValue bdt = (OracleParameterValue)Value;
      WriteBdt(inStream, bdt.TypeCode, bdt.ValueType);

      // Null and empty values both get the 255 marker, and ReadTyped turns that marker into a null
      // array, so an empty value comes back as null.
      if (bdt.IsNull || bdt.EncodedValue.Length == 0)
      {
        inStream.WriteByte((byte)255);
      }
      else
      {
        inStream.WriteByte((byte)0);
        inStream.WriteInt32(bdt.EncodedValue.Length);
        inStream.WriteBytes(bdt.EncodedValue);
      }
      base.WriteObjectBody(inStream.ToArray());
    }

    override protected Object ReadTyped()
    {
      // The stored length is discarded. The next byte matches the leading 1 written above, and a
      // value of 2 means four extra bytes precede the descriptor and are skipped.
      ReadLength2();
      if (Reader.ReadByte() == 2)
      {
        Reader.ReadByte();
        Reader.ReadByte();
        Reader.ReadByte();
        Reader.ReadByte();
      }
      int type;
      ObjectTypeInfo2 objectType;
      ReadBdt(out type, out objectType);
      byte[] Value = null;
      if (Reader.ReadByte() == 0)
      {
        int Length = Reader.ReadInt32();
        Value = Reader.ReadBytes(Length);
      }
      return new OracleParameterValue(TypeInfo.ConnectionInfo(), type, objectType, Value);
    }

    /// <summary>
    /// Reads the layout WriteBdt produces: a byte, an Int16 flag and an Int16 type code. With bit 1
    /// clear, a 16-byte type id and an Int16 follow only when bit 2 is clear or the type is 110,
    /// and that id must already be in the connection's cache; flag bit 32 or bit 1 set ends in an
    /// exception.
    /// </summary>
    void ReadBdt(out int type, out ObjectTypeInfo2 objectType)
    {
      objectType = null;
      Reader.ReadByte();
      short flag = Reader.ReadInt16();
      type = Reader.ReadInt16();

      if ((flag & 32) != 0)
        throw new OracleException(3115, (string)ErrorMessages.GetString("NetUnsupportedDataType"));

      if ((flag & 1) == 0)
      {
        if ((flag & 2) == 0 || type == 110)
        {
          byte[] typeId = Reader.ReadBytes(16);

          Reader.ReadInt16();

          objectType = TypeInfo.ConnectionInfo().GetCachedObject(typeId);

          if (objectType == null)
            throw new OracleException(3115, (string)ErrorMessages.GetString("NetUnsupportedDataType"));
        }
        return;
      }

      int length = Reader.ReadInt32();

      if (type == 108)
        throw new OracleException(3115, (string)ErrorMessages.GetString("NetUnsupportedDataType"));

      if (length == 1)
      {
        Reader.ReadByte();
        throw new OracleException(3115, (string)ErrorMessages.GetString("NetUnsupportedDataType"));
      }

      throw new OracleException(3115, (string)ErrorMessages.GetString("NetUnsupportedDataType"));
    }

    void WriteBdt(ByteWriter outStream, int type, ObjectTypeInfo2 objectType)
    {
      outStream.WriteByte((byte)1);

      // Code 2 with no object type gets flag 514 (512 plus bit 2) and nothing after the type code,
      // and ReadBdt then reads no type id.
      int flag = 512;

      switch (type)
      {
        case 108:
        case 122:
          break;
        default:
          flag |= 2;
          break;
      }

      if (objectType != null && type != 110)
        flag |= 4;

      outStream.WriteInt16((short)flag);
      outStream.WriteInt16((short)type);

      if (objectType != null)
      {
        outStream.WriteBytes(objectType.ShapeBytes());
        outStream.WriteInt16((short)1);
      }
    }
  }
}
