using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Devart.Security;
using Devart.Security.Ssh;

namespace Devart.Common
{
  /// <summary>
  /// Bytes received on a channel, waiting to be read: a list of chunks; the read handle is set
  /// while bytes wait or once the channel is closed.
  /// </summary>
  internal class StreamBuffer
  {
    private readonly Queue chunks;
    private readonly int chunkSize;
    private byte[] current;
    private int currentOffset;
    private int count;
    private readonly ManualResetEvent readReady = new ManualResetEvent(false);

    public StreamBuffer(int initialChunks, int chunkSize)
    {
      this.chunks = new Queue(initialChunks);
      this.chunkSize = chunkSize;
    }

    public void WriteFrom(byte[] buffer, int offset, int length)
    {
      lock (chunks)
      {
        while (length > 0)
        {
          int size = Math.Min(length, chunkSize);
          byte[] chunk = new byte[size];
          Buffer.BlockCopy(buffer, offset, chunk, 0, size);
          chunks.Enqueue(chunk);
          count += size;
          offset += size;
          length -= size;
        }
        readReady.Set();
      }
    }

    public int ReadInto(byte[] buffer, int offset, int length)
    {
      lock (chunks)
      {
        int read = 0;
        while (read < length && count > 0)
        {
          if (current == null || currentOffset == current.Length)
          {
            current = (byte[])chunks.Dequeue();
            currentOffset = 0;
          }
          int size = Math.Min(length - read, current.Length - currentOffset);
          Buffer.BlockCopy(current, currentOffset, buffer, offset + read, size);
          currentOffset += size;
          read += size;
          count -= size;
        }
        if (count == 0)
          readReady.Reset();
        return read;
      }
    }

    public int GetBufferedCount()
    {
      return count;
    }

    public ManualResetEvent ReadReadyHandle()
    {
      return readReady;
    }

    /// <summary>Wakes every waiting reader (the channel has closed).</summary>
    public void SignalAll()
    {
      readReady.Set();
    }
  }

  /// <summary>
  /// One SSH session to a server, shared by the channels opened through it (see SessionCache).
  /// </summary>
  internal class SessionContext
  {
    internal static int DefaultPort = 22;

    private readonly ConnectionOptions options;
    private readonly SshChannelStream.ChannelBuffer listener = new SshChannelStream.ChannelBuffer();
    private Socket socket;
    private SessionBase session;
    internal int References;

    internal SessionContext(ConnectionOptions options)
    {
      this.options = options;
    }

    internal ConnectionOptions Options
    {
      get { return options; }
    }

    internal bool IsAlive
    {
      get { return session != null && !session.IsClosed(); }
    }

    /// <summary>Connects to the SSH server, exchanges keys and signs in.</summary>
    internal void Open()
    {
      SessionConfig config = new SessionConfig();
      config.Host(options.Host());
      config.Port(options.Port());
      config.UserName(options.UserName());
      config.AuthMethod(options.AuthMethod());
      if (options.AuthMethod() == SshAuthenticationMethod.PublicKey)
      {
        // The key file and its passphrase: the session reads the key with the password field.
        config.KeyFile(options.KeyFile());
        config.Storage(options.Storage());
        config.Password(options.Passphrase() ?? string.Empty);
      }
      else
        config.Password(options.Password() ?? string.Empty);
      if (options.Ciphers() != null && options.Ciphers().Length > 0)
        config.Ciphers(options.Ciphers());
      config.KeepAliveInterval(options.Timeout());
      string hostKey = options.TerminalType();
      if (hostKey != null)
        config.HostKeyCallback(delegate(SshKeyDescriptor info) { return IsKnownHostKey(info, hostKey); });
      socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
      socket.NoDelay = true;
      socket.Connect(options.Host(), options.Port());
      try
      {
        session = SessionBase.Open(config, listener, socket);
      }
      catch
      {
        socket.Close();
        throw;
      }
    }

    /// <summary>
    /// The host key given (as in known_hosts or a .pub file: "ssh-rsa AAAA..." or a file holding
    /// that line) must be the one the server showed.
    /// </summary>
    private static bool IsKnownHostKey(SshKeyDescriptor info, string hostKey)
    {
      string expected = hostKey.Trim();
      if (System.IO.File.Exists(expected))
        expected = System.IO.File.ReadAllText(expected).Trim();
      string[] seen = info.Describe().Split(' ');
      foreach (string line in expected.Split('\n'))
      {
        string[] fields = line.Trim().Split(' ');
        for (int i = 0; i + 1 < fields.Length; i++)
          if (fields[i] == seen[0] && fields[i + 1] == seen[1])
            return true;
      }
      return false;
    }

    /// <summary>Opens a direct-tcpip channel to host:port through the server.</summary>
    public SshChannelStream OpenChannel(string host, int port)
    {
      SshChannelStream.ChannelBuffer sink = new SshChannelStream.ChannelBuffer();
      IPEndPoint local = (IPEndPoint)socket.LocalEndPoint;
      ChannelBase channel = session.OpenDirectChannel(sink, host, port, local.Address.ToString(), local.Port);
      return new SshChannelStream(this, channel);
    }

    internal void Close()
    {
      if (session != null && !session.IsClosed())
      {
        try
        {
          session.Disconnect("closed by the client");
        }
        catch (Exception)
        {
          session.CloseTransport();
        }
      }
    }
  }

  /// <summary>
  /// Sessions shared by the channels to the same SSH server and user; a session closes when its
  /// last channel is released.
  /// </summary>
  internal static class SessionCache
  {
    private static readonly ArrayList sessions = new ArrayList();

    private static bool SameServer(ConnectionOptions a, ConnectionOptions b)
    {
      return a.Host() == b.Host() && a.Port() == b.Port() && a.UserName() == b.UserName()
        && a.AuthMethod() == b.AuthMethod() && a.KeyFile() == b.KeyFile() && a.TerminalType() == b.TerminalType()
        && a.Password() == b.Password() && a.Passphrase() == b.Passphrase();
    }

    public static SessionContext AcquireConnection(ConnectionOptions options)
    {
      lock (sessions)
      {
        foreach (SessionContext context in sessions)
        {
          if (context.IsAlive && SameServer(context.Options, options))
          {
            context.References++;
            return context;
          }
        }
        SessionContext created = new SessionContext(options);
        created.Open();
        created.References = 1;
        sessions.Add(created);
        return created;
      }
    }

    public static void ReleaseConnection(SessionContext context)
    {
      lock (sessions)
      {
        if (--context.References > 0)
          return;
        sessions.Remove(context);
      }
      context.Close();
    }
  }
}
