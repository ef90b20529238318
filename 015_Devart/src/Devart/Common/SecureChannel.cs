using System;
using System.Reflection;

namespace Devart.Common
{
  /// <summary>
  /// A byte channel to a host that may go through an HTTP proxy. Open connects, through the proxy
  /// when one is set (Proxy with a host), and Read and Write pass through the subclass's stream.
  /// </summary>
  internal abstract class SecureChannel
  {
    private ProxyOptions proxy;
    private bool connected;

    /// <summary>The HTTP proxy to tunnel through; null or no host connects directly.</summary>
    public ProxyOptions Proxy
    {
      get { return proxy; }
      set { proxy = value; }
    }

    protected ProxyOptions GetInner()
    {
      return proxy;
    }

    /// <summary>The name and version of the calling program, sent as the User-Agent.</summary>
    protected string getAssemblyName()
    {
      AssemblyName name = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName();
      return name.Name + "/" + name.Version;
    }

    public void Open()
    {
      OpenStream(proxy != null && !string.IsNullOrEmpty(proxy.Host));
      connected = true;
    }

    public void Close()
    {
      connected = false;
      CloseSocket();
    }

    public int Read(byte[] buffer, int offset, int count)
    {
      return ReadStream(buffer, offset, count);
    }

    public void Write(byte[] buffer, int offset, int count)
    {
      WriteStream(buffer, offset, count);
    }

    protected bool IsTimeout(Exception e)
    {
      return e is TimeoutException || IsTimeoutException(e);
    }

    public virtual bool IsConnected
    {
      get { return connected; }
    }

    public abstract int ReadTimeout { get; set; }

    protected abstract void OpenStream(bool alwaysUsedHttpTunneling);
    protected abstract void CloseSocket();
    protected abstract int ReadStream(byte[] buffer, int offset, int count);
    protected abstract void WriteStream(byte[] buffer, int offset, int count);
    protected abstract bool IsTimeoutException(Exception e);
  }

  /// <summary>Where the HTTP proxy is and whom to sign in as (Basic authentication).</summary>
  internal class ProxyOptions
  {
    public string Host;
    public int Port;
    public string UserName;
    public string Password;
  }

  /// <summary>A failure to reach the server or the proxy.</summary>
  internal class ProviderException : Exception
  {
    public ProviderException(Exception innerException)
      : base(innerException.Message, innerException)
    {
    }
  }

  /// <summary>The connection could not be made for a reason other than a socket error.</summary>
  internal class ConnectFailedException : Exception
  {
    public ConnectFailedException(Exception innerException)
      : base(innerException.Message, innerException)
    {
    }
  }
}
