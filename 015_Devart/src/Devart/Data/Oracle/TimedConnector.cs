/*
 * Opens a connection to HostName and Port with an optional time limit. Connect runs the subclass's
 * Run directly when the timeout is 0, and otherwise runs it on a worker thread watched by
 * ConnectWithTimeout. Either way, an exception that Run leaves in Failure is rethrown on the
 * caller's thread. Subclasses supply Run, Abort, the stream, the connected state and how a status
 * is applied.
 */
using System;
using Devart.Common;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Devart.Data.Oracle
{
  internal abstract class TimedConnector
  {
    protected string HostName = (string) null;
    protected int Port = 0;
    protected int Status = 0;
    protected Exception Failure = (Exception) null;

    protected abstract void Run();

    public abstract void Abort();

    public abstract Stream GetStream();

    public abstract bool IsConnected { get; }

    protected abstract void ApplyStatus(int status);

    /// <summary>
    /// Polls every 100 ms: a timeout of 350 waits 100, 100, 100 and then a final 50, and a timeout
    /// below 100 is one single sleep. A timeout of -1 pins the counter at 101 so the loop never
    /// ends on time. A finished thread ends the wait at once; a thread still running is aborted and
    /// joined, and then an OracleException is thrown.
    /// </summary>
    protected void ConnectWithTimeout(int timeout)
    {
      bool infinite = timeout == -1;
      this.Failure = (Exception) null;
      Thread thread = new Thread(new ThreadStart(this.Run));
      thread.Start();
      int interval = 100;
      if (infinite)
        timeout = interval + 1;
      while (timeout > interval)
      {
        Thread.Sleep(interval);
        timeout -= interval;
        if (infinite)
          timeout = interval + 1;
        if (!thread.IsAlive)
        {
          timeout = 0;
          break;
        }
      }
      Thread.Sleep(timeout);
      if (!thread.IsAlive)
      {
        if (this.Failure != null)
          throw this.Failure;
      }
      else
      {
        thread.Abort();
        this.Abort();
        thread.Join();
        throw new OracleException(0, "Server did not respond within the specified timeout interval");
      }
    }

    protected static bool IsNumericHost(string host)
    {
      if (host == null)
        return false;
      if (host.Length == 0 || host[0] < '0' || host[0] > '9')
        return false;
      for (int index = 0; index < host.Length; ++index)
      {
        char ch = host[index];
        if (((int) ch < 48 || (int) ch > 57) && (int) ch != 46)
          return false;
      }
      return true;
    }

    protected static bool IsHostCharsValid(string host)
    {
      if (host == null)
        return false;
      bool flag = false;
      for (int index = 0; index < host.Length; ++index)
      {
        char ch = host[index];
        if (ch < '0' || ch > '9')
        {
          if (ch < 'a' || ch > 'z')
          {
            if (ch < 'A' || ch > 'Z')
            {
              switch (ch)
              {
                case '%':
                case '/':
                  continue;
                default:
                  if ((int) ch == 58)
                  {
                    flag = true;
                    continue;
                  }
                  return false;
              }
            }
          }
        }
      }
      return flag;
    }

    public void Connect(int timeout, string host, int port)
    {
      this.HostName = host;
      this.Port = port;
      if (timeout == 0)
      {
        this.Run();
        if (this.Failure != null)
          throw this.Failure;
      }
      else
        this.ConnectWithTimeout(timeout);
    }

    public string Host
    {
      get
      {
        return this.HostName;
      }
    }

    public int Port2
    {
      get
      {
        return this.Port;
      }
    }

    public int Status2
    {
      get
      {
        return this.Status;
      }
    }

    /// <summary>
    /// ApplyStatus receives the value just stored.
    /// </summary>
    public void SetStatus(int status)
    {
      this.Status = status;
      this.ApplyStatus(this.Status);
    }
  }
}
