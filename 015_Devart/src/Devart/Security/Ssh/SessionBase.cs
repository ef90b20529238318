/*
 * Abstract SSH session that tracks open channels and runs connection setup. Open (over a socket)
 * and Create (over a ready transport) both reject a null user name or password and then call
 * Establish. Establish waits for the server's version line, refuses SSH1, builds an SshSession,
 * routes incoming data to its Processor, sends the client version and authenticates, closing the
 * transport on failure. Channels live in a HybridDictionary keyed by ids from an atomic counter,
 * and changes to it lock on the dictionary itself. Login nests a second session inside a direct
 * channel of this one.
 */
using System;
using System.Collections.Specialized;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Devart.Security.Ssh
{
  internal abstract class SessionBase
  {
    internal TransportBase Transport;
    internal SshChannelBase ListenerInstance;
    protected byte[] SessionId;
    internal ICryptoTransform Encryptor;
    protected SessionConfig ConfigSnapshot;
    protected bool ClosedFlag;
    protected bool ActiveFlag;
    protected AuthenticationState CurrentAuthState;
    protected HybridDictionary Channels;
    protected int ChannelCounter;
    private static int InitialCapacity = 20;
    protected object SyncRoot = new object();

    protected SessionBase(SessionConfig config, SshChannelBase listener)
    {
      // The config is cloned so that later changes by the caller don't reach this session. The
      // clone still shares its arrays, the Random and the host-key callback with the original.
      this.ConfigSnapshot = (SessionConfig) config.Clone();
      this.ListenerInstance = listener;
      this.Channels = new HybridDictionary(SessionBase.InitialCapacity);
      this.ActiveFlag = true;
    }

    public abstract SshKeyDescriptor ConnectionParams { get; }

    public bool IsConnected()
    {
      if (this.ClosedFlag)
        return false;
      // Once the session is closed the answer is false whatever the transport reports; otherwise
      // it is the transport's HasData.
      return this.Transport.HasData;
    }

    public SessionConfig Config()
    {
      return this.ConfigSnapshot;
    }

    public AuthenticationState AuthState()
    {
      return this.CurrentAuthState;
    }

    internal abstract IReceiveHandler Processor { get; }

    public SshChannelBase Listener()
    {
      return this.ListenerInstance;
    }

    public bool IsClosed()
    {
      return this.ClosedFlag;
    }

    public bool IsActive()
    {
      return this.ActiveFlag;
    }

    public void SetActive(bool active)
    {
      this.ActiveFlag = active;
    }

    public abstract bool IsRekeying { get; }

    public SessionBase Login(SessionConfig config, SshChannelBase listener, string host, int port)
    {
      // Opens a direct channel from this session to host:port, with the origin given as localhost
      // port 0, and runs a full new session over it using the config argument, not this session's
      // snapshot. The channel is linked to dataChannel before Create, which sends the version line
      // and authenticates through dataChannel.
      ServerVersionReader stream = new ServerVersionReader(config);
      DataChannel dataChannel = new DataChannel(stream);
      ChannelBase channel = this.OpenDirectChannel((IChannelSink) dataChannel, host, port, "localhost", 0);
      dataChannel.Channel = channel;
      return SessionBase.Create(config, listener, stream, (TransportBase) dataChannel);
    }

    internal abstract AuthenticationState Authenticate(TransportBase transport);

    public abstract void Disconnect(string description);

    public abstract ChannelBase OpenDirectChannel(IChannelSink sink, string remoteHost, int remotePort, string originHost, int originPort);

    public abstract void RequestPortForward(string host, int port);

    public abstract void CancelPortForward(string host, int port);

    public abstract void CloseTransport();

    public abstract void SendIgnore(string message);

    protected int NextChannelId()
    {
      // The counter starts at 0, so the first id is 1. Ids only go up and are never handed out
      // again after a removal.
      return Interlocked.Increment(ref this.ChannelCounter);
    }

    internal int Register(ChannelBase channel, IChannelSink sink)
    {
      // The id is drawn before the lock is taken, since the increment is atomic on its own. Add
      // throws if the key is already present.
      SessionBase.ChannelEntry entry = new SessionBase.ChannelEntry(this.NextChannelId(), channel);
      HybridDictionary channels = this.Channels;
      System.Threading.Monitor.Enter((object) channels);
      try
      {
        this.Channels.Add((object) entry.Id(), (object) entry);
      }
      finally
      {
        System.Threading.Monitor.Exit((object) channels);
      }
      return entry.Id();
    }

    internal SessionBase.ChannelEntry GetChannel(int id)
    {
      // Reads without the lock; an unknown id yields null rather than an exception.
      return (SessionBase.ChannelEntry) this.Channels[(object) id];
    }

    internal void Remove(int id)
    {
      // An unknown id returns without removing anything. A known id is looked up again under the
      // lock and then removed under a second, separate lock acquisition.
      SessionBase.ChannelEntry entry = (SessionBase.ChannelEntry) this.Channels[(object) id];
      HybridDictionary channels;
      if (entry != null)
      {
        channels = this.Channels;
        System.Threading.Monitor.Enter((object) channels);
        try
        {
          entry = (SessionBase.ChannelEntry) this.Channels[(object) id];
        }
        finally
        {
          System.Threading.Monitor.Exit((object) channels);
        }
      }
      if (entry == null)
        return;
      channels = this.Channels;
      System.Threading.Monitor.Enter((object) channels);
      try
      {
        this.Channels.Remove((object) id);
      }
      finally
      {
        System.Threading.Monitor.Exit((object) channels);
      }
    }

    internal void Fail(System.Exception error, string message)
    {
      // Walks every entry without locking and aborts those whose endpoint is an SshChannelBase,
      // passing on the error and message. Other endpoints are skipped, and no entry is removed
      // from the table.
      System.Collections.IEnumerator enumerator = this.Channels.Values.GetEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          SessionBase.ChannelEntry current = (SessionBase.ChannelEntry) enumerator.Current;
          SshChannelBase listener = current.Channel().Endpoint() as SshChannelBase;
          if (listener != null)
            listener.Abort(error, message);
        }
      }
      finally
      {
        if (enumerator is IDisposable disposable)
        {
          disposable.Dispose();
        }
      }
    }

    public virtual int ChannelCount()
    {
      return this.Channels.Count;
    }

    public static SessionBase Open(SessionConfig config, SshChannelBase listener, Socket socket)
    {
      // Only null fails these checks; an empty password passes. The checks apply whatever
      // authentication method is configured.
      if (config.UserName() == null)
        throw new InvalidOperationException("UserName property is not set");
      if (config.Password() == null)
        throw new InvalidOperationException("Password property is not set");
      ServerVersionReader stream = new ServerVersionReader(config);
      SocketTransport transport = new SocketTransport(socket, stream);
      // Receiving starts before Establish, which calls WaitForVersion to obtain the server's
      // version line from the reader.
      transport.StartReceive();
      return SessionBase.Establish(config, listener, stream, (TransportBase) transport);
    }

    internal static SessionBase Create(SessionConfig config, SshChannelBase listener, ServerVersionReader stream, TransportBase transport)
    {
      if (config.UserName() == null)
        throw new InvalidOperationException("UserName property is not set");
      if (config.Password() == null)
        throw new InvalidOperationException("Password property is not set");
      return SessionBase.Establish(config, listener, stream, transport);
    }

    protected void CloseChannels()
    {
      HybridDictionary channels = this.Channels;
      System.Threading.Monitor.Enter((object) channels);
      try
      {
        // Sends EOF on each registered channel while holding the lock. Entries whose channel is
        // null are skipped, and nothing is removed from the dictionary.
        System.Collections.IEnumerator enumerator = this.Channels.Values.GetEnumerator();
        try
        {
          while (enumerator.MoveNext())
          {
            SessionBase.ChannelEntry entry = (SessionBase.ChannelEntry) enumerator.Current;
            if (entry.Channel() != null)
              entry.Channel().SendEof();
          }
        }
        finally
        {
          if (enumerator is IDisposable disposable)
          {
            disposable.Dispose();
          }
        }
      }
      finally
      {
        System.Threading.Monitor.Exit((object) channels);
      }
    }

    private static SessionBase Establish(SessionConfig config, SshChannelBase listener, ServerVersionReader stream, TransportBase transport)
    {
      stream.WaitForVersion();
      // A nonzero status from the reader ends setup with the reader's own error text.
      if (stream.Status() != (byte) 0)
        throw new SshProtocolException(stream.Error());
      string serverVersion = stream.ServerVersion();
      if (config.EncryptionMode() == SshEncryptionMode.Ssh1)
        throw new NotSupportedException("SHH1 protocol is not supported.");
      SessionBase session = (SessionBase) new SshSession(config, listener, serverVersion, SshWire.GetVersionString(config.EncryptionMode()));
      // The Processor is attached before anything is sent, so replies to the version line and to
      // authentication are routed to the new session.
      transport.SetEventSource(session.Processor);
      SessionBase.SendVersion(transport, config);
      AuthenticationState authState = session.Authenticate(transport);
      // Only Failure aborts; any other state returns the session to the caller.
      if (authState == AuthenticationState.Failure)
      {
        transport.Close();
        throw new SshProtocolException(Devart.Data.Oracle.ErrorMessages.GetString("AuthenticationFailed"));
      }
      return session;
    }

    private static void SendVersion(TransportBase transport, SessionConfig config)
    {
      // The version string plus its terminator is encoded as ASCII and sent in a single Write.
      string str = SshWire.GetVersionString(config.EncryptionMode());
      if (config.EncryptionMode() == SshEncryptionMode.Ssh1)
      {
        str += config.LineTerminator();
      }
      else
      {
        str += "\r\n";
      }
      byte[] bytes = Encoding.ASCII.GetBytes(str);
      transport.Write(bytes, 0, bytes.Length);
    }

    /// <summary>
    /// Pairs a local id with its channel. Changing Id through the setter on a registered entry does
    /// not move it to a new dictionary key.
    /// </summary>
    internal class ChannelEntry
    {
      private int id;
      private ChannelBase channel;

      public ChannelEntry(int id, ChannelBase channel)
      {
        this.id = id;
        this.channel = channel;
      }

      public int Id()
      {
        return this.id;
      }

      public void Id(int value)
      {
        this.id = value;
      }

      public ChannelBase Channel()
      {
        return this.channel;
      }

      public void Channel(ChannelBase value)
      {
        this.channel = value;
      }
    }
  }
}
