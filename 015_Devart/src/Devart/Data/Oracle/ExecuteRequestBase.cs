using System;
using System.Collections;
using System.Collections.Generic;
using Devart.Data.Oracle;
namespace Devart.Data.Oracle
{
    /// <summary>
    /// The execute call: SQL text, bind and define descriptions, the bind rows, and the reply
    /// (describe, rows, out binds, status) read into the define and bind buffers. This base writes
    /// the header of the protocol before 8; ExecuteQueryRequest (code 94) writes the later one.
    /// </summary>
    internal class ExecuteRequestBase : OracleMessage
    {
        /// <summary>An implicit result of a call: its cursor id and its columns.</summary>
        internal class ImplicitResult
        {
            public short a;
            public BindParameterInfo[] b;
        }

        protected short cvk;
        protected byte[] cvn;
        protected BindKind cvo;
        protected uint cvr;
        // Define buffer, define column count and the last define column (-1 with no buffer).
        protected byte[] cvw;
        protected int aa;
        protected int ab;
        private bool returning;
        private uint options;
        private List<CursorHandle> cursorsToClose;
        private BindParameterInfo[] binds;
        private int[] bindMap;
        private byte[] bindData;
        private Hashtable bindTable;
        private BindParameterInfo[] defines;
        private Hashtable defineTable;
        private bool fetch;
        private int prefetch;
        private int rowOffset;
        private int elementOffset;
        private int fetchLimit;
        private int rowsSent;
        private Exception error;
        // Results of the last reply.
        private int rowCount;
        private long[] batchCounts;
        private bool endOfFetch;
        private byte statusFlags;
        private ushort functionCode;
        private IdFormatter.RawGuid rowId;
        private byte[] rowIdBytes;
        private ushort errorCode;
        private bool described;
        private BindParameterInfo[] columns;
        private short cursorId;
        private List<ImplicitResult> implicitResults;

        public ExecuteRequestBase(short cursorId, BindKind kind, bool flag, uint options, byte[] statement, BindParameterInfo[] bindInfos, int[] bindLengths, byte[] bindData, Hashtable bindTable, BindParameterInfo[] defineInfos, byte[] defineData, Hashtable defineTable, bool fetchFlag, int prefetch, OracleNetSession session) : base(session)
        {
            this.SetFunctionCode(71);
            this.cvk = cursorId;
            this.cursorId = cursorId;
            this.cvo = kind;
            this.returning = flag;
            this.options = options;
            this.cvn = statement;
            this.binds = bindInfos;
            this.bindMap = bindLengths;
            this.bindData = bindData;
            this.bindTable = bindTable;
            this.defines = defineInfos;
            this.cvw = defineData;
            this.defineTable = defineTable;
            this.fetch = fetchFlag;
            this.prefetch = prefetch;
        }

        public void a(uint options) { this.options = options; }
        public void a(byte[] statement) { this.cvn = statement; }
        public void a(List<CursorHandle> cursors) { this.cursorsToClose = cursors; }
        public void a(BindParameterInfo[] bindInfos) { this.binds = bindInfos; }
        public void b(BindParameterInfo[] defineInfos) { this.defines = defineInfos; }
        public void b(byte[] data) { this.bindData = data; }
        public void a(Hashtable table) { this.bindTable = table; }
        public void c(byte[] data) { this.cvw = data; }
        public void b(Hashtable table) { this.defineTable = table; }
        public void a(bool fetchFlag) { this.fetch = fetchFlag; }
        public void b(bool describedFlag) { this.described = describedFlag; }
        public void a(int offset) { this.rowOffset = offset; }
        public void b(int offset) { this.elementOffset = offset; }
        public void c(int rows) { this.fetchLimit = rows; }
        public void a(Exception exception) { this.error = exception; }

        /// <summary>Sets the iteration count: rows to send, or rows to fetch for a query.</summary>
        public void b(uint iterations)
        {
            this.cvr = iterations;
            this.rowCount = (int)iterations;
        }

        public int c() { return this.rowOffset; }
        public int d() { return this.elementOffset; }
        public Exception s() { return this.error; }
        public int i() { return this.rowCount; }
        public long[] j() { return this.batchCounts; }
        public bool k() { return this.endOfFetch; }
        public byte l() { return this.statusFlags; }
        public ushort m() { return this.functionCode; }
        public IdFormatter.GuidStruct n()
        {
            IdFormatter.GuidStruct guid = new IdFormatter.GuidStruct(0);
            guid.High = this.rowId.High;
            guid.Mid = this.rowId.Mid;
            guid.Low = this.rowId.Low;
            guid.Sequence = this.rowId.Sequence;
            return guid;
        }
        public byte[] o() { return this.rowIdBytes; }
        public int p() { return this.errorCode; }
        public bool q() { return this.described; }
        public BindParameterInfo[] h() { return this.columns; }
        public short r() { return this.cursorId; }
        public List<ImplicitResult> t() { return this.implicitResults; }

        public virtual bool SupportsBatch
        {
            get { return false; }
        }

        /// <summary>Counts the define columns; ExecuteQueryRequest drops the last index without data.</summary>
        public virtual void Prepare()
        {
            this.aa = this.defines == null ? 0 : this.defines.Length;
            this.ab = this.aa - 1;
        }

        /// <summary>
        /// The header before protocol 8: options, cursor, SQL pointer and length, bind and define
        /// pointers and counts, the SQL and the iteration count.
        /// </summary>
        protected virtual void WriteHeader(uint options, ushort secondaryCount, ushort primaryCount)
        {
            OutputWriter.WriteUInt32(options);
            OutputWriter.WriteInt32((int)this.cvk);
            OutputWriter.WriteBoolean(this.cvn != null && this.cvn.Length != 0);
            OutputWriter.WriteInt32(this.cvn == null ? 0 : this.cvn.Length);
            OutputWriter.WriteBoolean(primaryCount > 0);
            OutputWriter.WriteInt32((int)primaryCount);
            OutputWriter.WriteBoolean(secondaryCount > 0);
            OutputWriter.WriteInt32((int)secondaryCount);
            OutputWriter.WriteBytes(this.cvn);
            OutputWriter.WriteInt32((int)this.cvr);
        }

        /// <summary>
        /// The binds sent: PL/SQL kinds send one per name (first occurrence, bindMap), SQL one per
        /// occurrence.
        /// </summary>
        private int[] SentBinds()
        {
            if (this.binds == null)
                return new int[0];
            if (this.bindMap != null && (this.cvo == BindKind.Kind8 || this.cvo == BindKind.Kind9))
                return this.bindMap;
            int[] all = new int[this.binds.Length];
            for (int index = 0; index < all.Length; index++)
                all[index] = index;
            return all;
        }

        public override void Write()
        {
            if (this.cursorsToClose != null && this.cursorsToClose.Count > 0)
            {
                new ColumnIndexRequest(this.cursorsToClose, this.ProtocolInfo).Write();
                this.cursorsToClose.Clear();
            }
            base.Write();
            int[] sent = this.SentBinds();
            int defineCount = this.defines == null ? 0 : this.defines.Length;
            this.WriteHeader(this.options, (ushort)defineCount, (ushort)sent.Length);
            OracleBindMessage describe = new OracleBindMessage(this.ProtocolInfo);
            BindParameterInfo[] sentBinds = new BindParameterInfo[sent.Length];
            for (int index = 0; index < sent.Length; index++)
            {
                describe.WriteBind(ref this.binds[sent[index]], this.cvo, this.ProtocolInfo.ProtocolVersion < 8, this.prefetch);
                sentBinds[index] = this.binds[sent[index]];
            }
            for (int index = 0; index < defineCount; index++)
                describe.WriteBind(ref this.defines[index], this.cvo, this.ProtocolInfo.ProtocolVersion < 8, this.prefetch);
            this.rowsSent = 0;
            if (sent.Length == 0)
                return;
            // A query and a PL/SQL call send one row of values; DML one per iteration.
            int rows = this.rowsSent = this.cvo == BindKind.Kind1 || this.cvo == BindKind.Kind8 || this.cvo == BindKind.Kind9 ? 1 : Math.Max(1, (int)this.cvr);
            OracleRowCodec codec = new OracleRowCodec(this.ProtocolInfo, sentBinds, null, this.bindData, this.bindTable, this.cvo, this.SupportsBatch, this.returning, null, null, this.rowOffset, 0);
            for (int row = 0; row < rows; row++)
                codec.Write();
        }

        /// <summary>Sends the call (with the piggy-backed cursor closes).</summary>
        public void x()
        {
            this.Prepare();
            this.Write();
        }

        /// <summary>After a failed send, drops what was written but not sent.</summary>
        public void z()
        {
            this.ProtocolInfo.CommandContext.Reset();
        }

        /// <summary>Reads the reply up to its status block (or the end-of-call code).</summary>
        public void v()
        {
            this.Read();
        }

        public override void Read()
        {
            this.endOfFetch = false;
            this.batchCounts = null;
            this.implicitResults = null;
            int startRow = this.rowOffset;
            int rowsRead = 0;
            OracleRowCodec rowReader = null;
            while (true)
            {
                switch (InputReader.ReadRawByte())
                {
                    case 16:
                        {
                            InputReader.ReadByte();
                            ExecuteRequest describe = new ExecuteRequest(this.cvk, null, this.ProtocolInfo);
                            describe.ReadDescribe(false);
                            this.columns = describe.Columns;
                            this.described = true;
                            break;
                        }

                    case 6:
                        {
                            // Row header: flags, count, iteration, rows in this reply, then three
                            // fields not kept.
                            InputReader.ReadByte();
                            InputReader.ReadByte();
                            InputReader.ReadUInt16();
                            InputReader.ReadUInt32();
                            InputReader.ReadUInt32();
                            InputReader.ReadUInt16();
                            InputReader.ReadUInt32();
                            InputReader.ReadUInt32();
                            break;
                        }

                    case 7:
                        {
                            if (this.ab < 0 || (this.fetchLimit > 0 && rowsRead >= this.fetchLimit))
                                OracleHelper.ThrowUnknownError(1);
                            if (rowReader == null)
                            {
                                rowReader = new OracleRowCodec(this.ProtocolInfo, this.defines, null, this.cvw, this.defineTable, this.cvo, this.SupportsBatch, false, null, null, startRow, 0);
                                rowReader.BatchMode = this.SupportsBatch;
                            }
                            rowReader.Read();
                            rowsRead++;
                            break;
                        }

                    case 11:
                        {
                            // Out binds: a header like the row header, a direction per sent bind
                            // (16 out, 32 in), then one row with the out values.
                            InputReader.ReadByte();
                            InputReader.ReadByte();
                            InputReader.ReadUInt16();
                            InputReader.ReadUInt32();
                            InputReader.ReadUInt32();
                            InputReader.ReadUInt16();
                            InputReader.ReadUInt32();
                            InputReader.ReadUInt32();
                            int[] sent = this.SentBinds();
                            uint[] directions = new uint[sent.Length];
                            for (int index = 0; index < sent.Length; index++)
                                directions[index] = InputReader.ReadByte();
                            OracleRowCodec outReader = new OracleRowCodec(this.ProtocolInfo, this.binds, sent, this.bindData, this.bindTable, this.cvo, this.SupportsBatch, this.returning, directions, null, this.rowOffset, 0);
                            outReader.BatchMode = this.SupportsBatch;
                            outReader.Read();
                            break;
                        }

                    case 27:
                        {
                            // Implicit results: a count, then per result its description (as a
                            // REF CURSOR value carries it) and its cursor id.
                            InputReader.ReadByte();
                            int count = (int)InputReader.ReadUInt32();
                            this.implicitResults = new List<ImplicitResult>(count);
                            for (int index = 0; index < count; index++)
                            {
                                ExecuteRequest describe = new ExecuteRequest(0, null, this.ProtocolInfo);
                                InputReader.ReadUInt32();
                                describe.ReadColumns(true);
                                InputReader.ReadBlob();
                                ImplicitResult result = new ImplicitResult();
                                result.b = describe.Columns;
                                result.a = (short)InputReader.ReadUInt16();
                                this.implicitResults.Add(result);
                            }
                            break;
                        }

                    case 4:
                        {
                            ServerResponse response = new ServerResponse(this.ProtocolInfo);
                            try
                            {
                                response.Read();
                            }
                            finally
                            {
                                this.TakeStatus(response, rowsRead);
                            }
                            return;
                        }

                    case 9:
                        {
                            InputReader.ReadByte();
                            return;
                        }

                    default:
                        {
                            OracleHelper.ThrowUnknownError(1);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Keeps the status block's results: the cursor id, the SQL command type, the row id, the
        /// rows touched (DML) or the rows read into the define buffer (query), end of fetch.
        /// </summary>
        private void TakeStatus(ServerResponse response, int rowsRead)
        {
            if (response.Reserved != 0)
                this.cursorId = (short)response.Reserved;
            this.functionCode = response.Position;
            this.statusFlags = response.Flags;
            this.rowId = response.DataType;
            this.rowIdBytes = response.Token;
            this.errorCode = response.ErrorCode;
            this.endOfFetch = response.ErrorCode == 1403;
            this.rowCount = this.defines != null && (this.fetch || rowsRead > 0 || this.cvo == BindKind.Kind1) ? rowsRead : (int)response.Handle;
            this.rowOffset += this.defines != null ? rowsRead : this.rowsSent;
        }
    }
}
