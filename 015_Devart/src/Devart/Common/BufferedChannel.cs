using System;
using System.IO;

namespace Devart.Common
{
  /// <summary>
  /// A byte channel that a subclass opens, reads and writes (NetSocket: the forwarded channel of an
  /// SSH session). Open and Close run the subclass's connection steps; GetStream hands the channel
  /// to the caller as a Stream.
  /// </summary>
  internal abstract class BufferedChannel
  {
    protected SshChannelStream channel;
    /// <summary>The stage a connection is at, for the message of a failure; empty once open.</summary>
    protected string serverInfo = string.Empty;
    private ChannelStream stream;

    public abstract int GetTimeout();

    public abstract void OpenWithTimeout(int value);

    protected abstract void OpenConnection();

    protected abstract void CloseConnection();

    protected abstract int ReadBytes(byte[] buffer, int offset, int count);

    protected abstract void WriteBytes(byte[] buffer, int offset, int count);

    protected abstract bool IsTransientError(Exception e);

    protected bool IsTimeout(Exception e)
    {
      return e is TimeoutException || IsTransientError(e);
    }

    public void Open()
    {
      OpenConnection();
    }

    public void Close()
    {
      CloseConnection();
    }

    public Stream GetStream()
    {
      if (stream == null)
        stream = new ChannelStream(this);
      return stream;
    }

    public bool IsConnected
    {
      get { return channel != null && channel.IsOpen(); }
    }

    public string ServerInfo
    {
      get { return serverInfo; }
    }

    private sealed class ChannelStream : Stream
    {
      private BufferedChannel owner;

      public ChannelStream(BufferedChannel owner)
      {
        this.owner = owner;
      }

      public override bool CanRead { get { return true; } }
      public override bool CanSeek { get { return false; } }
      public override bool CanWrite { get { return true; } }
      public override long Length { get { throw new NotSupportedException(); } }

      public override long Position
      {
        get { throw new NotSupportedException(); }
        set { throw new NotSupportedException(); }
      }

      public override int ReadTimeout
      {
        get { return owner.GetTimeout(); }
        set { owner.OpenWithTimeout(value); }
      }

      public override bool CanTimeout { get { return true; } }

      public override void Flush()
      {
      }

      public override int Read(byte[] buffer, int offset, int count)
      {
        return owner.ReadBytes(buffer, offset, count);
      }

      public override void Write(byte[] buffer, int offset, int count)
      {
        owner.WriteBytes(buffer, offset, count);
      }

      public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
      public override void SetLength(long value) { throw new NotSupportedException(); }

      protected override void Dispose(bool disposing)
      {
        if (disposing)
          owner.Close();
        base.Dispose(disposing);
      }
    }
  }
}
