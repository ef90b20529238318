using System;
using System.Threading;
using Devart.Cryptography;

namespace Devart.Security.Ssh
{
  /// <summary>
  /// The MAC of one direction: the keyed hash and whether it is computed over the ciphertext
  /// (encrypt-then-MAC) or over the plaintext.
  /// </summary>
  internal class MacSettings
  {
    private readonly MessageAuthenticator authenticator;
    private readonly bool encryptThenMac;

    public MacSettings(MessageAuthenticator authenticator, bool encryptThenMac)
    {
      this.authenticator = authenticator;
      this.encryptThenMac = encryptThenMac;
    }

    public MessageAuthenticator Authenticator
    {
      get { return authenticator; }
    }

    public bool EncryptThenMac
    {
      get { return encryptThenMac; }
    }
  }

  internal enum QueueState
  {
    Open,
    Error,
    Closed,
  }

  /// <summary>
  /// A buffer a reader waits on: signalled while data is waiting, and for good once an error or the
  /// end of the input is reported.
  /// </summary>
  internal class WaitableBuffer
  {
    protected ManualResetEvent dataAvailable = new ManualResetEvent(false);
    private QueueState state = QueueState.Open;
    private string errorMessage;

    public QueueState State
    {
      get { return state; }
    }

    public string ErrorMessage
    {
      get { return errorMessage; }
    }

    protected void Signal()
    {
      dataAvailable.Set();
    }

    protected void SetError(string message)
    {
      errorMessage = message;
      state = QueueState.Error;
      dataAvailable.Set();
    }

    protected void Terminate()
    {
      if (state == QueueState.Open)
        state = QueueState.Closed;
      dataAvailable.Set();
    }

    public void WaitForPacket()
    {
      dataAvailable.WaitOne();
    }
  }

  /// <summary>
  /// Received bytes not yet read into packets: the receiver appends at Length after Ensure, the
  /// decoder reads from Position up to End and compacts what it consumed.
  /// </summary>
  internal class ReceiveBuffer
  {
    private byte[] buffer = new byte[4096];
    private int position;
    private int length;

    public byte[] Buffer
    {
      get { return buffer; }
    }

    public int Length
    {
      get { return length; }
      set { length = value; }
    }

    /// <summary>Makes room for count more bytes after Length.</summary>
    public void Ensure(int count)
    {
      if (length + count > buffer.Length)
      {
        byte[] larger = new byte[Math.Max(buffer.Length * 2, length + count)];
        System.Buffer.BlockCopy(buffer, 0, larger, 0, length);
        buffer = larger;
      }
    }

    public byte[] Data()
    {
      return buffer;
    }

    public int Position()
    {
      return position;
    }

    public void SetPosition(int value)
    {
      position = value;
    }

    public int End()
    {
      return length;
    }

    /// <summary>Moves the unread bytes to the front.</summary>
    public void Compact()
    {
      System.Buffer.BlockCopy(buffer, position, buffer, 0, length - position);
      length -= position;
      position = 0;
    }
  }
}
