/*
 * Encodes the header of a query execution request, with function code 94, on top of
 * ExecuteRequestBase. WriteHeader builds the header from the options bit mask, the fields cvk,
 * cvn, cvo and cvr, and the session protocol version. Higher protocol versions append more fields.
 * Prepare derives ab from aa once the base preparation has run, and SupportsBatch marks this
 * request as usable in batches.
 */
using System;
using System.Collections;
using Devart.Data.Oracle;
namespace Devart.Data.Oracle
{
    internal class ExecuteQueryRequest : ExecuteRequestBase
    {
        public ExecuteQueryRequest(short cursorId, BindKind kind, bool flag, uint options, byte[] statement, BindParameterInfo[] bindInfos, int[] bindLengths, byte[] bindData, Hashtable bindTable, BindParameterInfo[] defineInfos, byte[] defineData, Hashtable defineTable, bool fetchFlag, int prefetch, OracleNetSession session) : base(cursorId,
 kind, flag, options, statement, bindInfos, bindLengths, bindData, bindTable, defineInfos, defineData, defineTable, fetchFlag, prefetch, session)
        {
            SetFunctionCode(94);
        }

        /// <summary>
        /// The writes below are the wire layout, in order. Adding, removing or reordering any write
        /// shifts every later field, and the version checks must match what the peer expects for
        /// that version.
        /// </summary>
        protected override void WriteHeader(uint options, ushort secondaryCount, ushort primaryCount)
        {
            OutputWriter.WriteUInt32(options);
            OutputWriter.WriteInt32((int) this.cvk);
            // A null or empty cvn is sent as a false flag with length 0; otherwise a true flag is
            // sent with its length. The bytes themselves go out later, after the version-dependent
            // block.
            if (this.cvn == null || this.cvn.Length == 0)
            {
                OutputWriter.WriteFalse();
                OutputWriter.WriteInt32(0);
            }
            else
            {
                OutputWriter.WriteTrue();
                OutputWriter.WriteInt32(this.cvn.Length);
            }
            OutputWriter.WriteTrue();
            OutputWriter.WriteUInt32((uint) 13);
            OutputWriter.WriteFalse();
            OutputWriter.WriteFalse();
            OutputWriter.WriteUInt32((uint) 0);
            // Bit 0x8000 of options picks the value pair. When it is set, cvr is sent (only for
            // Kind1, 0 for other kinds) followed by Int32.MaxValue. When it is clear, 0 and 0x7FF8
            // are sent.
            if ((options & 0x8000U) != 0)
            {
                if (this.cvo == BindKind.Kind1)
                {
                    OutputWriter.WriteUInt32(this.cvr);
                }
                else
                {
                    OutputWriter.WriteUInt32((uint) 0);
                }
                OutputWriter.WriteUInt32((uint) Int32.MaxValue);
            }
            else
            {
                OutputWriter.WriteUInt32((uint) 0);
                OutputWriter.WriteUInt32((uint) 0x7FF8);
            }
            // A presence flag for primaryCount comes first, then the count itself, even when the
            // count is zero.
            if (primaryCount > 0)
            {
                OutputWriter.WriteTrue();
            }
            else
            {
                OutputWriter.WriteFalse();
            }
            OutputWriter.WriteInt32((int) primaryCount);
            OutputWriter.WritePadding(5);

            // Each nested version check appends fields only once the protocol version reaches its
            // threshold. For example, version 10 writes the secondary flag and count, a zero,
            // false and true, but neither the five-byte padding nor the version 13 bytes.
            if (this.ProtocolInfo.ProtocolVersion >= 7)
            {
                if (secondaryCount > 0)
                {
                    OutputWriter.WriteTrue();
                }
                else
                {
                    OutputWriter.WriteFalse();
                }
                OutputWriter.WriteInt32((int) secondaryCount);
                if (this.ProtocolInfo.ProtocolVersion >= 10)
                {
                    OutputWriter.WriteUInt32((uint) 0);
                    OutputWriter.WriteFalse();
                    OutputWriter.WriteTrue();
                    if (this.ProtocolInfo.ProtocolVersion >= 11)
                    {
                        OutputWriter.WritePadding(5);
                        if (this.ProtocolInfo.ProtocolVersion >= 13)
                        {
                            // From version 13, with bit 0x4000 set, the code writes byte 1
                            // followed by either cvr as a UInt32 (when cvr exceeds 1) or a single
                            // zero byte. Without the bit it writes two zero bytes. A final zero
                            // byte follows in both cases.
                            if ((options & 0x4000U) != 0)
                            {
                                OutputWriter.WriteByte((byte) 1);
                                if (this.cvr > 1)
                                {
                                    OutputWriter.WriteUInt32(this.cvr);
                                }
                                else
                                {
                                    OutputWriter.WriteByte((byte) 0);
                                }
                            }
                            else
                            {
                                OutputWriter.WriteByte((byte) 0);
                                OutputWriter.WriteByte((byte) 0);
                            }
                            OutputWriter.WriteByte((byte) 0);
                        }
                    }
                }
            }
            OutputWriter.WriteBytes(this.cvn);
            // Bit 0 of options is reduced to an integer 0 or 1.
            OutputWriter.WriteInt32((options & 1) == 0 ? 0 : 1);
            // Kind8 and Kind9 always send 1 here; every other kind sends cvr.
            if (this.cvo != BindKind.Kind8 && this.cvo != BindKind.Kind9)
            {
                OutputWriter.WriteInt32((int) this.cvr);
            }
            else
            {
                OutputWriter.WriteInt32(1);
            }
            OutputWriter.WritePadding(5);
            // Kind1 sends 1, 0 and 0x8000. Other kinds send 0, 0 and then a flags word: from
            // version 13 it is 0x8000, plus 0x4000 when that options bit is set (so options
            // containing 0x4000 give 0xC000); below version 13 it is 0.
            if (this.cvo == BindKind.Kind1)
            {
                OutputWriter.WriteUInt32((uint) 1);
                OutputWriter.WriteUInt32((uint) 0);
                OutputWriter.WriteUInt32((uint) 0x8000);
            }
            else
            {
                OutputWriter.WriteUInt32((uint) 0);
                OutputWriter.WriteUInt32((uint) 0);
                if (this.ProtocolInfo.ProtocolVersion >= 13)
                {
                    int flags = 0x8000;
                    if ((options & 0x4000U) != 0)
                    {
                        flags |= 0x4000;
                    }
                    this.OutputWriter.WriteUInt32((uint) flags);
                }
                else
                {
                    OutputWriter.WriteUInt32((uint) 0);
                }
            }
            OutputWriter.WriteUInt32((uint) 0);
            OutputWriter.WriteUInt32((uint) 0);
            OutputWriter.WriteUInt32((uint) 0);
        }

        /// <summary>
        /// ab depends on aa only when cvw has elements. For example, aa of 3 gives ab of 2, while a
        /// null or empty cvw gives -1.
        /// </summary>
        public override void Prepare()
        {
            base.Prepare();
            if (this.cvw != null && this.cvw.Length != 0)
            {
                this.ab = this.aa - 1;
                return;
            }
            this.ab = -1;
        }

        /// <summary>
        /// Always true for this request type.
        /// </summary>
        public override bool SupportsBatch
        {
            get
            {
                return true;
            }
        }
    }
}
