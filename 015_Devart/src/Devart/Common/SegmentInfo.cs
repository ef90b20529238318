/*
 * Immutable record of one segment: its kind, a value, an index, an extent, a capacity and start
 * and end offsets. It has virtual accessors that a subclass such as BlockCipher can point at other
 * bounds.
 */
using System;

namespace Devart.Common
{
  internal class SegmentInfo
  {
    public readonly SegmentKind Kind;
    public readonly object Value;
    public readonly int Index;
    public readonly int Extent;
    public readonly int Capacity;
    public readonly int StartOffset;
    public readonly int EndOffset;
    /// <summary>
    /// These are shared sentinels whose numeric fields are all zero. Empty holds an empty string
    /// and NullSegment holds null, and ToString returns an empty string for both.
    /// </summary>
    public static SegmentInfo Empty = new SegmentInfo(SegmentKind.Kind8, "", 0, 0, 0, 0, 0);
    public static SegmentInfo NullSegment = new SegmentInfo(SegmentKind.Kind9, null, 0, 0, 0, 0, 0);

    public SegmentInfo(SegmentKind kind, object value, int index, int extent, int capacity, int startOffset, int endOffset)
    {
      this.Kind = kind;
      this.Value = value;
      this.Index = index;
      this.Extent = extent;
      this.Capacity = capacity;
      this.StartOffset = startOffset;
      this.EndOffset = endOffset;
    }

    public override string ToString()
    {
      if (this.Value == null)
        return string.Empty;
      return this.Value.ToString();
    }

    /// <summary>
    /// Width is not virtual, so it always subtracts StartOffset. For example, Extent 10 and
    /// StartOffset 4 give 6.
    /// </summary>
    public int Width()
    {
      return this.Extent - this.StartOffset;
    }

    public virtual int Start()
    {
      return this.StartOffset;
    }

    public virtual int End()
    {
      return this.EndOffset;
    }

    /// <summary>
    /// Capacity minus the start, for example capacity 16 and start 4 leave 12.
    /// </summary>
    public virtual int Remaining()
    {
      return this.Capacity - this.StartOffset;
    }
  }
}
