/*
 * Encodes and decodes the type descriptor of one bind variable or column. WriteBind maps a client
 * type code to the code, flags, buffer length and options sent on the wire, writes them back into
 * the BindParameterInfo where needed, and then serializes the descriptor. Protocol version 5 and
 * later add type-shape, charset and prefetch fields. ReadBind walks the same descriptor layout
 * from the server, turns several wire codes back into client codes and stores the results in the
 * BindParameterInfo. The general Write and Read overrides always throw, so only these two methods
 * carry data.
 */
using System;
using Devart.Data.Oracle;
namespace Devart.Data.Oracle
{
    internal class OracleBindMessage : OracleResponse
    {
        public OracleBindMessage(OracleNetSession session) : base(session)
        {
        }
        /// <summary>
        /// Always throws; descriptors are written through WriteBind instead.
        /// </summary>
        public override void Write()
        {
            throw new Exception("OracleBind.Write() is depricated");
        }
        /// <summary>
        /// Works out typeCode, flags, length, options and prefetch from info, kind and the session,
        /// then writes them. Any type code not listed in the switch goes out unchanged, with length
        /// equal to BufferSize and flags of 1. Some branches also update info.BufferSize,
        /// CharLength or PrefetchSize.
        /// </summary>
        public void WriteBind(ref BindParameterInfo info, BindKind kind, bool limitLength, int prefetchSize)
        {
            int length = info.BufferSize;
            int prefetch = 0;
            byte typeCode = (byte) info.TypeCode;
            byte flags = 1;
            int options = 0;
            switch (typeCode)
            {
                // Code 0 is sent as code 1 with flags set to 128.
                case 0:
                    {
                        typeCode = 1;
                        flags = 128;
                        break;
                    }

                // For character codes, every code except 96 is sent as 1. With limitLength, length
                // is CharLength raised from 0 to 1 and capped at 4000. Without it, length is
                // recomputed from CharLength, so 0 stays 0, and multiplied by the widest character
                // size of the client charset (CharsetForm 2) or the server charset. For example,
                // CharLength 100 with width 4 gives 400. The result is then capped, and the final
                // value is stored in BufferSize.
                case 1:
                case 5:
                case 11:
                case 96:
                case 97:
                case 104:
                case 208:
                    {
                        if (typeCode != 96)
                        {
                            typeCode = 1;
                        }
                        length = info.CharLength;
                        if (length == 0)
                        {
                            length = 1;
                        }
                        int maxLength;
                        if (limitLength)
                        {
                            if (length > 4000)
                            {
                                length = 4000;
                            }
                        }
                        else
                        {
                            length = info.CharLength;
                            if (info.CharsetForm == 2)
                            {
                                length *= OracleHelper.GetMaxCharLength(ProtocolInfo.ClientCharsetId);
                            }
                            else
                            {
                                length *= OracleHelper.GetMaxCharLength(ProtocolInfo.ServerCharsetId);
                            }
                            // Kind8 and Kind7 are capped at 65534 from version 11 and at 32512
                            // below it. Other kinds use ProtocolInfo.SerialNumber as the cap.
                            if (kind == BindKind.Kind8 || kind == BindKind.Kind7)
                            {
                                if (ProtocolInfo.ProtocolVersion >= 11)
                                {
                                    maxLength = 65534;
                                }
                                else
                                {
                                    maxLength = 32512;
                                }
                            }
                            else
                            {
                                maxLength = ProtocolInfo.SerialNumber;
                            }
                            if (length > maxLength)
                            {
                                length = maxLength;
                            }
                        }
                        info.BufferSize = length;
                        break;
                    }

                // These numeric codes are all sent as code 2 with a fixed length of 22.
                case 2:
                case 3:
                case 4:
                case 6:
                case 68:
                    {
                        typeCode = 2;
                        length = 22;
                        break;
                    }

                // Codes 21 and 22 become 100 and 101 and keep BufferSize as their length. ReadBind
                // turns those two wire codes into fixed lengths of 4 and 8.
                case 21:
                    {
                        typeCode = 100;
                        break;
                    }

                case 22:
                    {
                        typeCode = 101;
                        break;
                    }

                // Code 23 keeps its code and adds bit 2 to the flags.
                case 23:
                    {
                        flags |= (byte) 2;
                        break;
                    }

                // CharLength takes the original BufferSize before length is scaled. With a Unicode
                // client national charset, length triples, so 1000 becomes 3000. From 536870912
                // upward it becomes Int32.MaxValue instead, which keeps the product inside int
                // range. Otherwise only Kind8 and Kind7 are scaled, by the server charset width
                // capped at 3; other kinds keep BufferSize.
                case 8:
                    {
                        info.CharLength = info.BufferSize;
                        if (OracleHelper.IsUnicodeCharsetId((int) ProtocolInfo.ClientNCharsetId))
                        {
                            if (length < 536870912)
                            {
                                length *= 3;
                            }
                            else
                            {
                                length = Int32.MaxValue;
                            }
                        }
                        else
                        {
                            if (kind == BindKind.Kind8 || kind == BindKind.Kind7)
                            {
                                if (length < 536870912)
                                {
                                    if (OracleHelper.GetMaxCharLength(ProtocolInfo.ServerCharsetId) > 3)
                                    {
                                        length *= 3;
                                    }
                                    else
                                    {
                                        length *= OracleHelper.GetMaxCharLength(ProtocolInfo.ServerCharsetId);
                                    }
                                }
                                else
                                {
                                    length = Int32.MaxValue;
                                }
                            }
                        }
                        info.BufferSize = length;
                        break;
                    }

                // Code 108 is sent as 109 with the largest int length; code 110 is sent as 111
                // with length 36.
                case 108:
                    {
                        typeCode = 109;
                        length = 2147483647;
                        break;
                    }

                case 110:
                    {
                        typeCode = 111;
                        length = 36;
                        break;
                    }

                // Codes 112 and 113 use length 4. From version 11, a positive prefetchSize sets
                // options to 33554432 and is recorded in info.PrefetchSize and in the prefetch
                // value written at the end.
                case 112:
                case 113:
                    {
                        length = 4;
                        if (ProtocolInfo.ProtocolVersion >= 11 && prefetchSize > 0)
                        {
                            options = 33554432;
                            info.PrefetchSize = prefetchSize;
                            prefetch = prefetchSize;
                        }
                        break;
                    }

                // Each of these pairs maps one client code to a fixed wire code and length.
                // ReadBind maps the same wire codes back, so both switches must change together.
                case 187:
                    {
                        typeCode = 180;
                        length = 11;
                        break;
                    }

                case 188:
                    {
                        typeCode = 181;
                        length = 13;
                        break;
                    }

                case 232:
                    {
                        typeCode = 231;
                        length = 11;
                        break;
                    }

                case 189:
                    {
                        typeCode = 182;
                        length = 5;
                        break;
                    }

                case 190:
                    {
                        typeCode = 183;
                        length = 11;
                        break;
                    }

                // Codes 102 and 116 are both sent as 102 with length 1.
                case 102:
                case 116:
                    {
                        typeCode = 102;
                        length = 1;
                        break;
                    }
            }
            int arrayLength = info.ArrayLength;
            // Any positive ArrayLength adds bit 64 to the flags. The array length itself is
            // written unchanged.
            if (arrayLength > 0)
            {
                flags |= (byte) 64;
            }
            // The fixed part, in order, is type, flags, two zero bytes, length, array length and
            // options.
            OutputWriter.WriteByte(typeCode);
            OutputWriter.WriteByte(flags);
            OutputWriter.WriteByte((byte) 0);
            OutputWriter.WriteByte((byte) 0);
            OutputWriter.WriteInt32(length);
            OutputWriter.WriteInt32(arrayLength);
            OutputWriter.WriteInt32(options);
            // From version 5, the type shape and record length come from an ObjectTypeInfo2 when
            // TypeInfo is set (the cast needs that type), and otherwise a null and 0 are written.
            // A charset form other than 2 writes 0 and byte 1. Form 2 writes ClientCharsetId, or 0
            // for wire code 112 or original code 108, and then the form byte. Prefetch is added
            // from version 7.
            if (ProtocolInfo.ProtocolVersion >= 5)
            {
                if (info.TypeInfo != null)
                {
                    ObjectTypeInfo2 typeInfo = (ObjectTypeInfo2) info.TypeInfo;
                    OutputWriter.WriteSizedBytes(typeInfo.ShapeBytes());
                    OutputWriter.WriteUInt16((ushort) typeInfo.RecordLength2());
                }
                else
                {
                    OutputWriter.WriteSizedBytes(null);
                    OutputWriter.WriteUInt16((ushort) 0);
                }
                if (info.CharsetForm != 2)
                {
                    OutputWriter.WriteInt32(0);
                    OutputWriter.WriteByte((byte) 1);
                }
                else
                {
                    if (typeCode != 112 && info.TypeCode != 108)
                    {
                        OutputWriter.WriteInt32((int) ProtocolInfo.ClientCharsetId);
                    }
                    else
                    {
                        OutputWriter.WriteInt32(0);
                    }
                    OutputWriter.WriteByte((byte) info.CharsetForm);
                }
                if (ProtocolInfo.ProtocolVersion >= 7)
                {
                    OutputWriter.WriteUInt32((uint) prefetch);
                }
            }
        }

        /// <summary>
        /// Always throws; descriptors are read through ReadBind instead.
        /// </summary>
        public override void Read()
        {
            throw new Exception("OracleBind.Read() is depricated");
        }

        /// <summary>
        /// Maps wire codes 109, 111, 180, 181, 231, 182 and 183 back to the client codes that
        /// WriteBind turns into them, and maps 208 to 104. All other codes are stored as read.
        /// </summary>
        public void ReadBind(ref BindParameterInfo info)
        {
            byte typeCode = InputReader.ReadByte();
            switch (typeCode)
            {
                case 109:
                    {
                        typeCode = 108;
                        break;
                    }

                case 111:
                    {
                        typeCode = 110;
                        break;
                    }

                case 180:
                    {
                        typeCode = 187;
                        break;
                    }

                case 181:
                    {
                        typeCode = 188;
                        break;
                    }

                case 231:
                    {
                        typeCode = 232;
                        break;
                    }

                case 182:
                    {
                        typeCode = 189;
                        break;
                    }

                case 183:
                    {
                        typeCode = 190;
                        break;
                    }

                case 208:
                    {
                        typeCode = 104;
                        break;
                    }
            }
            InputReader.ReadByte();
            // The precision byte is stored unchanged. The scale arrives as a UInt16 and is
            // reinterpreted as a signed short.
            byte precisionFlag = InputReader.ReadByte();
            short scale = (short) InputReader.ReadUInt16();
            byte reserved = 0;
            int length = InputReader.ReadInt32();
            // A positive length is replaced by a fixed size for codes 100 (4), 101 (8) and 12 or
            // 156 (7). Zero or negative lengths are kept as received.
            if (length > 0)
            {
                switch (typeCode)
                {
                    case 100:
                        {
                            length = 4;
                            break;
                        }

                    case 101:
                        {
                            length = 8;
                            break;
                        }

                    case 12:
                    case 156:
                        {
                            length = 7;
                            break;
                        }
                }
            }
            InputReader.ReadInt32();
            InputReader.ReadInt32();
            // From version 5, a blob and two UInt16 values are skipped before the charset form,
            // and prefetch size is read from version 7. Below version 5, both are set to 0.
            if (ProtocolInfo.ProtocolVersion >= 5)
            {
                InputReader.ReadBlob();
                InputReader.ReadUInt16();
                InputReader.ReadUInt16();
                info.CharsetForm = InputReader.ReadByte();
                if (ProtocolInfo.ProtocolVersion >= 7)
                {
                    info.PrefetchSize = (int) InputReader.ReadUInt32();
                }
            }
            else
            {
                info.CharsetForm = 0;
                info.PrefetchSize = 0;
            }
            // The read length goes into CharLength, and Reserved is always 0 here.
            info.TypeCode = typeCode;
            info.CharLength = length;
            info.Precision = precisionFlag;
            info.Scale = scale;
            info.Reserved = reserved;
        }
    }
}
