using System;
using System.Collections.Generic;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A long value read in pieces (LONG, LONG RAW, LOB data sent inline): the buffers are kept
  /// in the order read, and joined once the value is complete. As the context of a bind's or
  /// column's piece callback (BindParameterInfo.BindCallback/DefineCallback) it hands out its
  /// pieces one by one (g, d) or takes a new empty piece to be filled (ProvidePiece, c(int)),
  /// with the value's indicator beside them (b(int), h: 0 a value, -1 null).
  /// </summary>
  internal class LobBuffer
  {
    private const int PieceSize = 32768;
    private readonly List<byte[]> buffers = new List<byte[]>();
    private readonly bool binary;
    private int current;
    private int indicator;

    /// <summary>The piece callback over a LobBuffer context: adds an empty piece to fill.</summary>
    public static int ProvidePiece(object context, IntPtr index, int row, out LobBuffer buffer)
    {
      buffer = (LobBuffer)context;
      buffer.a(new byte[PieceSize]);
      buffer.current = buffer.buffers.Count - 1;
      return -24200;
    }

    /// <summary>The piece at hand.</summary>
    public byte[] g()
    {
      return this.buffers[this.current];
    }

    /// <summary>Moves to the next piece; false after the last.</summary>
    public bool d()
    {
      if (this.current + 1 >= this.buffers.Count)
        return false;
      this.current++;
      return true;
    }

    /// <summary>True when there is a piece to hand out.</summary>
    public bool c()
    {
      return this.current < this.buffers.Count;
    }

    /// <summary>Cuts the piece at hand to the bytes filled (the value's last piece).</summary>
    public void c(int length)
    {
      byte[] piece = this.buffers[this.current];
      if (length < piece.Length)
      {
        byte[] filled = new byte[length];
        Buffer.BlockCopy(piece, 0, filled, 0, length);
        this.buffers[this.current] = filled;
      }
    }

    /// <summary>Replaces the whole value (after a character set conversion).</summary>
    public void b(byte[] value)
    {
      this.buffers.Clear();
      this.buffers.Add(value);
      this.current = 0;
    }

    public void b(int value)
    {
      this.indicator = value;
    }

    public int h()
    {
      return this.indicator;
    }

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
