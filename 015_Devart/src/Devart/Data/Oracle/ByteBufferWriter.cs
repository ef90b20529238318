using System;
using System.Text;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The LOB data a server sends ahead of a locator when LOB prefetch is on: the LOB's length,
  /// its chunk size and its first bytes.
  /// </summary>
  internal class OracleBufferEntry
  {
    public long Length;
    public int ChunkSize;
    public byte[] Data;
  }

  /// <summary>
  /// A LOB locator of the direct path (CLOB 112, BLOB 113, BFILE 114). Each operation is one LOB
  /// call (function 96, ExecuteRequest2) on the session: the locator goes out and comes back
  /// updated, data travels as the call's buffer. Writes are gathered and sent on Flush or when
  /// the next operation needs the server. Offsets here are 0-based; the server counts from 1.
  /// </summary>
  internal class ByteBufferWriter : LobStream
  {
    private const int OpGetLength = 0x0001;
    private const int OpRead = 0x0002;
    private const int OpTrim = 0x0020;
    private const int OpWrite = 0x0040;
    private const int OpFileOpen = 0x0100;
    private const int OpCreateTemp = 0x0110;
    private const int OpFreeTemp = 0x0111;
    private const int OpFileClose = 0x0200;
    private const int OpOpen = 0x8000;
    private const int OpClose = 0x10000;
    private const int DurationSession = 10;
    private const int FixedLocatorSize = 16;

    private readonly OracleConnectionCore connection;
    private readonly short typeCode;
    private byte[] locator;
    private OracleBufferEntry prefetched;
    private readonly int charsetForm;
    private readonly bool temporary;
    private bool opened;
    private bool released;
    private int position;
    private OracleLob owner;
    private readonly System.IO.MemoryStream pending = new System.IO.MemoryStream();
    private int pendingOffset = -1;

    /// <summary>A new temporary LOB in the session.</summary>
    public ByteBufferWriter(IConnectionInfo connection, BindFlags kind, bool cache) : base(connection)
    {
      this.connection = (OracleConnectionCore)connection;
      typeCode = (short)(kind == BindFlags.Blob ? 113 : 112);
      charsetForm = kind == BindFlags.NClob ? 2 : 1;
      temporary = true;
      locator = new byte[40];
      ExecuteRequest2 request = Request(OpCreateTemp, null, 0);
      request.SetFlags((short)charsetForm);
      request.SetSequence(typeCode);
      request.SetHasLongOffset(true);
      request.SetRowCursor(DurationSession);
      Run(request, null);
    }

    /// <summary>An empty locator of the given type (a BFILE named later through Rename).</summary>
    public ByteBufferWriter(OracleConnectionCore connection, int typeCode) : base(connection)
    {
      this.connection = connection;
      this.typeCode = (short)typeCode;
      charsetForm = 1;
      locator = new byte[FixedLocatorSize + 4];
    }

    /// <summary>A locator read from a row, with the data prefetched beside it, if any.</summary>
    public ByteBufferWriter(OracleConnectionCore connection, short typeCode, byte[] locator, OracleBufferEntry prefetched, int charsetForm) : base(connection)
    {
      this.connection = connection;
      this.typeCode = typeCode;
      this.locator = locator;
      this.prefetched = prefetched;
      this.charsetForm = charsetForm == 0 ? 1 : charsetForm;
    }

    /// <summary>
    /// Reads the prefetched part the server sends before a LOB column's locator (protocol 11 and
    /// up, prefetch size set): the length, the chunk size, for character LOBs the charset form,
    /// then the data.
    /// </summary>
    public static OracleBufferEntry a(PacketReader reader, int lobPrefetch, int typeCode)
    {
      OracleBufferEntry entry = new OracleBufferEntry();
      entry.Length = reader.ReadLong();
      entry.ChunkSize = (int)reader.ReadUInt32();
      if (typeCode == 112)
        reader.ReadByte();
      entry.Data = reader.ReadChunkedBytes() ?? new byte[0];
      return entry;
    }

    /// <summary>The LOB's type code.</summary>
    public short v()
    {
      return typeCode;
    }

    /// <summary>The locator bytes.</summary>
    public byte[] t()
    {
      return locator;
    }

    private ExecuteRequest2 Request(int operation, byte[] target, int length)
    {
      byte[] source = locator;
      ExecuteRequest2 request = new ExecuteRequest2(operation, source, 0, source.Length, connection.NetSession);
      if (target != null)
        request.SetBuffer(target, 0, length);
      return request;
    }

    private void Run(ExecuteRequest2 request, Action writeData)
    {
      OracleNetSession session = connection.NetSession;
      lock (session)
      {
        request.Write();
        if (writeData != null)
          writeData();
        request.Read();
      }
    }

    private long Call(int operation, long sourceOffset, long amount)
    {
      ExecuteRequest2 request = Request(operation, null, 0);
      request.SetTimestamp(sourceOffset);
      request.SetHasLongOffset(true);
      request.SetRowCursor(amount);
      Run(request, null);
      return request.GetRowCursor();
    }

    public override void Flush()
    {
      if (pendingOffset < 0)
        return;
      byte[] data = pending.ToArray();
      int offset = pendingOffset;
      pendingOffset = -1;
      pending.SetLength(0);
      ExecuteRequest2 request = Request(OpWrite, null, 0);
      request.SetBuffer(data, 0, data.Length);
      request.SetTimestamp(offset + 1);
      request.SetHasLongOffset(true);
      request.SetRowCursor(data.Length);
      Run(request, request.WriteBuffer);
      prefetched = null;
    }

    public override int Read(int offset, byte[] buffer, int bufferOffset, int count)
    {
      Flush();
      if (count <= 0)
        return 0;
      if (prefetched != null && offset + count <= prefetched.Data.Length && prefetched.Data.Length == prefetched.Length)
      {
        Buffer.BlockCopy(prefetched.Data, offset, buffer, bufferOffset, count);
        return count;
      }
      ExecuteRequest2 request = Request(OpRead, null, 0);
      request.SetBuffer(buffer, bufferOffset, count);
      request.SetTimestamp(offset + 1);
      request.SetHasLongOffset(true);
      request.SetRowCursor(count);
      Run(request, null);
      if (request.GetBuffer() != buffer)
      {
        int got = Math.Min(count, request.GetBufferCount());
        Buffer.BlockCopy(request.GetBuffer(), 0, buffer, bufferOffset, got);
        return got;
      }
      return request.GetBufferCount();
    }

    /// <summary>Gathers contiguous writes; a write elsewhere sends the gathered bytes first.</summary>
    public override int Write(int offset, byte[] buffer, int bufferOffset, int count)
    {
      if (pendingOffset >= 0 && offset != pendingOffset + (int)pending.Length)
        Flush();
      if (pendingOffset < 0)
        pendingOffset = offset;
      pending.Write(buffer, bufferOffset, count);
      position = offset + count;
      return count;
    }

    public override void Assign(LobStream source)
    {
      ByteBufferWriter other = (ByteBufferWriter)source;
      other.Flush();
      locator = (byte[])other.locator.Clone();
      prefetched = other.prefetched;
    }

    public override long CopyTo(LobStream target, int sourceOffset, int targetOffset, int count)
    {
      return Copy(this, target, sourceOffset, targetOffset, count);
    }

    public override long CopyFrom(LobStream source, int sourceOffset, int targetOffset, int count)
    {
      return Copy(source, this, sourceOffset, targetOffset, count);
    }

    private static long Copy(LobStream source, LobStream target, int sourceOffset, int targetOffset, int count)
    {
      byte[] chunk = new byte[Math.Min(count, 32768)];
      long copied = 0;
      while (copied < count)
      {
        int read = source.Read(sourceOffset + (int)copied, chunk, 0, (int)Math.Min(chunk.Length, count - copied));
        if (read <= 0)
          break;
        target.Write(targetOffset + (int)copied, chunk, 0, read);
        copied += read;
      }
      target.Flush();
      return copied;
    }

    public override void Bind(OracleLob target)
    {
      owner = target;
    }

    /// <summary>Cuts the LOB at the current position.</summary>
    public override void Trim()
    {
      SetLength(position);
    }

    public override int Seek(int offset, int origin)
    {
      position = origin == 0 ? offset : origin == 1 ? position + offset : Size() + offset;
      return position;
    }

    public override void SetLength(int length)
    {
      Flush();
      Call(OpTrim, 0, length);
      if (position > length)
        position = length;
    }

    public override bool SameAs(LobStream other)
    {
      ByteBufferWriter lob = other as ByteBufferWriter;
      if (lob == null || lob.locator.Length != locator.Length)
        return false;
      for (int i = 0; i < locator.Length; i++)
        if (lob.locator[i] != locator[i])
          return false;
      return true;
    }

    /// <summary>Sends what is gathered and closes the LOB if this locator opened it.</summary>
    public override void Finish()
    {
      Flush();
      if (opened)
      {
        Call(typeCode == 114 ? OpFileClose : OpClose, 0, 0);
        opened = false;
      }
    }

    /// <summary>Points a BFILE locator at another directory and file.</summary>
    public override void Rename(string directory, string file)
    {
      Encoding encoding = Encoding.ASCII;
      byte[] dir = encoding.GetBytes(directory ?? "");
      byte[] name = encoding.GetBytes(file ?? "");
      byte[] updated = new byte[FixedLocatorSize + 4 + dir.Length + name.Length];
      Buffer.BlockCopy(locator, 0, updated, 0, Math.Min(FixedLocatorSize, locator.Length));
      Buffer.BlockCopy(BigEndianConverter.a((short)dir.Length), 0, updated, FixedLocatorSize, 2);
      Buffer.BlockCopy(dir, 0, updated, FixedLocatorSize + 2, dir.Length);
      Buffer.BlockCopy(BigEndianConverter.a((short)name.Length), 0, updated, FixedLocatorSize + 2 + dir.Length, 2);
      Buffer.BlockCopy(name, 0, updated, FixedLocatorSize + 4 + dir.Length, name.Length);
      locator = updated;
    }

    public override void GetNames(out string directory, out string file)
    {
      directory = file = null;
      if (locator.Length < FixedLocatorSize + 4)
        return;
      int dirLength = BigEndianConverter.ToInt16(locator, FixedLocatorSize);
      directory = Encoding.ASCII.GetString(locator, FixedLocatorSize + 2, dirLength);
      int fileLength = BigEndianConverter.ToInt16(locator, FixedLocatorSize + 2 + dirLength);
      file = Encoding.ASCII.GetString(locator, FixedLocatorSize + 4 + dirLength, fileLength);
    }

    /// <summary>Frees a temporary LOB on the server; other locators have nothing to free.</summary>
    public override void Release()
    {
      if (!temporary || released)
        return;
      released = true;
      Run(Request(OpFreeTemp, null, 0), null);
    }

    /// <summary>The whole value as text: UTF-16 on a Unicode session, the default code page otherwise.</summary>
    public override string ReadString()
    {
      byte[] data = ToBytes();
      Encoding encoding = connection.GetConverter().UseUnicode() || charsetForm == 2 ? Encoding.BigEndianUnicode : Encoding.Default;
      return encoding.GetString(data);
    }

    public override bool IsReadable()
    {
      return !released;
    }

    public override bool IsWritable()
    {
      return !released && typeCode != 114;
    }

    public override bool IsSeekable()
    {
      return true;
    }

    public override bool IsOpen()
    {
      return opened;
    }

    public override bool IsTemporary()
    {
      return temporary;
    }

    public override bool IsBlob()
    {
      return typeCode != 112;
    }

    public override bool IsClosed()
    {
      return released;
    }

    public override int Position()
    {
      return position;
    }

    public override short Flags()
    {
      return (short)charsetForm;
    }

    public override byte Mode()
    {
      return (byte)(typeCode == 114 ? 0 : 1);
    }

    /// <summary>The length; gathered writes are sent first so the server counts them.</summary>
    public override int Size()
    {
      if (pendingOffset < 0 && prefetched != null)
        return (int)prefetched.Length;
      Flush();
      return (int)Call(OpGetLength, 0, 0);
    }

    /// <summary>Opens the LOB (a BFILE must be opened before it is read).</summary>
    public void Open()
    {
      if (opened)
        return;
      Call(typeCode == 114 ? OpFileOpen : OpOpen, 0, typeCode == 114 ? 11 : 2);
      opened = true;
    }

    /// <summary>A locator at data[offset] as a value converter stores it: type code, length (two bytes each, big-endian), bytes.</summary>
    public static ByteBufferWriter ReadFrom(OracleConnectionCore connection, byte[] data, int offset)
    {
      short code = BigEndianConverter.ToInt16(data, offset);
      int length = (ushort)BigEndianConverter.ToInt16(data, offset + 2);
      if (length == 0)
        return null;
      byte[] bytes = new byte[length];
      Buffer.BlockCopy(data, offset + 4, bytes, 0, length);
      return new ByteBufferWriter(connection, code, bytes, null, 1);
    }

    /// <summary>Stores the locator at data[offset] in the form ReadFrom takes back.</summary>
    public void WriteTo(byte[] data, int offset)
    {
      Flush();
      Buffer.BlockCopy(BigEndianConverter.a(typeCode), 0, data, offset, 2);
      Buffer.BlockCopy(BigEndianConverter.a((short)locator.Length), 0, data, offset + 2, 2);
      Buffer.BlockCopy(locator, 0, data, offset + 4, locator.Length);
    }
  }
}
