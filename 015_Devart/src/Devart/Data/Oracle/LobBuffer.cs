using System;
using System.Collections.Generic;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A long value read in pieces (LONG, LONG RAW, LOB data sent inline): the buffers are kept
  /// in the order read, and joined once the value is complete.
  /// </summary>
  internal class LobBuffer
  {
    private readonly List<byte[]> buffers = new List<byte[]>();
    private readonly bool binary;

    public LobBuffer(bool binary)
    {
      this.binary = binary;
    }

    public LobBuffer(byte[] first, bool binary) : this(binary)
    {
      this.a(first);
    }

    /// <summary>Whether the value is binary (RAW) rather than text.</summary>
    public bool IsBinary
    {
      get { return this.binary; }
    }

    /// <summary>Appends a buffer.</summary>
    public void a(byte[] buffer)
    {
      this.buffers.Add(buffer);
    }

    /// <summary>The number of buffers held.</summary>
    public int l()
    {
      return this.buffers.Count;
    }

    /// <summary>The whole value: the buffers joined.</summary>
    public byte[] f()
    {
      int length = 0;
      foreach (byte[] buffer in this.buffers)
        length += buffer.Length;
      byte[] result = new byte[length];
      int offset = 0;
      foreach (byte[] buffer in this.buffers)
      {
        Buffer.BlockCopy(buffer, 0, result, offset, buffer.Length);
        offset += buffer.Length;
      }
      return result;
    }
  }
}
