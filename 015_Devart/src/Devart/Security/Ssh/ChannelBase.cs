/*
 * Abstract base for channels. It stores the owning session, the endpoint sink and the channel
 * type, and registers itself with the session during construction to get its local id. Subclasses
 * supply the write, window, EOF and close operations.
 */
namespace Devart.Security.Ssh
{
  internal abstract class ChannelBase
  {
    protected SshChannelType TransportContext;
    protected int LocalChannelId;
    /// <summary>
    /// Not assigned in this class, so it stays 0 until a subclass sets it.
    /// </summary>
    protected int RemoteChannelId;
    protected SessionBase SessionOwner;
    private IChannelSink EndpointSink;

    public abstract void WriteBytes(byte[] data);

    public abstract void WriteData(byte[] buffer, int offset, int count);

    public abstract void AdjustWindow();

    public abstract void Close();

    public abstract void SendEof();

    protected ChannelBase(SessionBase session, IChannelSink endpoint, SshChannelType context)
    {
      this.SessionOwner = session;
      this.EndpointSink = endpoint;
      this.TransportContext = context;
      // Registration comes last, so the entry joins the session's table only after the fields
      // above are set. The id is the session's next counter value, so the first channel gets 1.
      this.LocalChannelId = session.Register(this, endpoint);
    }

    public int LocalId()
    {
      return this.LocalChannelId;
    }

    public int RemoteId()
    {
      return this.RemoteChannelId;
    }

    public SessionBase Session()
    {
      return this.SessionOwner;
    }

    public SshChannelType Transport()
    {
      return this.TransportContext;
    }

    public IChannelSink Endpoint()
    {
      return this.EndpointSink;
    }
  }
}
