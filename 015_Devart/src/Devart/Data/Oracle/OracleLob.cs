using System;
using System.Data.SqlTypes;
using System.IO;
using System.Text;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A CLOB, NCLOB, BLOB or BFILE value as a stream. The data stays on the server: reads and
  /// writes go through the session's LOB locator (LobStream), at this stream's position.
  /// </summary>
  public class OracleLob : Stream, INullable, ICloneable
  {
    private OracleConnection connection;
    private LobStream lob;
    private readonly OracleDbType lobType;
    private long position;

    /// <summary>A LOB read from the server (a column, attribute or out parameter).</summary>
    internal OracleLob(OracleConnection connection, LobStream lob, OracleDbType lobType)
    {
      this.connection = connection;
      this.lob = lob;
      this.lobType = lobType;
    }

    /// <summary>A new temporary LOB of the connection's session, empty until written.</summary>
    public OracleLob(OracleConnection connection, OracleDbType lobType)
      : this(connection, null, lobType)
    {
      a(connection);
    }

    public OracleDbType LobType
    {
      get { return lobType; }
    }

    public OracleConnection Connection
    {
      get { return connection; }
    }

    public bool IsNull
    {
      get { return lob == null; }
    }

    public bool IsTemporary
    {
      get { return lob != null && lob.IsTemporary(); }
    }

    public override bool CanRead
    {
      get { return lob != null && lob.IsReadable(); }
    }

    public override bool CanSeek
    {
      get { return true; }
    }

    public override bool CanWrite
    {
      get { return lob != null && lob.IsWritable(); }
    }

    /// <summary>The length in bytes (characters for CLOB/NCLOB as the server counts them).</summary>
    public override long Length
    {
      get { return lob == null ? 0 : lob.Size(); }
    }

    public override long Position
    {
      get { return position; }
      set { Seek(value, SeekOrigin.Begin); }
    }

    /// <summary>The whole value: a string for CLOB/NCLOB, bytes for BLOB/BFILE; DBNull when null.</summary>
    public object Value
    {
      get
      {
        if (lob == null)
          return DBNull.Value;
        if (lobType == OracleDbType.Clob || lobType == OracleDbType.NClob)
          return lob.ReadString();
        return lob.ToBytes();
      }
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      CheckLob();
      int read = lob.Read((int)position, buffer, offset, count);
      position += read;
      return read;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      CheckLob();
      int written = lob.Write((int)position, buffer, offset, count);
      position += written;
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      long target = origin == SeekOrigin.Begin ? offset : origin == SeekOrigin.Current ? position + offset : Length + offset;
      if (target < 0)
        throw new ArgumentOutOfRangeException("offset");
      position = target;
      return position;
    }

    public override void SetLength(long value)
    {
      CheckLob();
      lob.SetLength((int)value);
      if (position > value)
        position = value;
    }

    public override void Flush()
    {
      if (lob != null)
        lob.Flush();
    }

    public override void Close()
    {
      if (lob != null)
      {
        lob.Flush();
        if (lob.IsTemporary())
          lob.Release();
      }
      base.Close();
    }

    public object Clone()
    {
      return new OracleLob(connection, lob, lobType);
    }

    /// <summary>Binds the LOB to a connection; a LOB with no locator gets a temporary one in its session.</summary>
    internal void a(OracleConnection connection)
    {
      this.connection = connection;
      if (lob == null && connection != null)
      {
        IConnectionInfo session = connection.GetInternalConnection();
        BindFlags kind = lobType == OracleDbType.Blob ? BindFlags.Blob : lobType == OracleDbType.NClob ? BindFlags.NClob : BindFlags.Clob;
        lob = session.GetConverter().CreateLobAccessor(session, kind, true);
        lob.Bind(this);
      }
    }

    /// <summary>The locator the value is read and written through.</summary>
    internal LobStream ai()
    {
      return lob;
    }

    private void CheckLob()
    {
      if (lob == null)
        throw new InvalidOperationException("The LOB is null.");
    }

    public static readonly OracleLob Null = new OracleLob(null, null, OracleDbType.Blob);
  }
}
