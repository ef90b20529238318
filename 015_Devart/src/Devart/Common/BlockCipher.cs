/*
 * A SegmentInfo variant that stores a second, inner pair of bounds. Start and End return those
 * bounds, and Remaining measures from the inner start rather than StartOffset.
 */
namespace Devart.Common
{
  internal class BlockCipher : SegmentInfo
  {
    private readonly int innerEnd;
    private readonly int innerStart;

    public BlockCipher(SegmentKind kind, object value, int index, int extent, int capacity, int startOffset, int endOffset, int innerStart, int innerEnd) : base(kind, value, index, extent, capacity, startOffset, endOffset)
    {
      this.innerStart = innerStart;
      this.innerEnd = innerEnd;
    }

    public override int Start()
    {
      return this.innerStart;
    }

    public override int End()
    {
      return this.innerEnd;
    }

    /// <summary>
    /// Width is not virtual, so it still uses StartOffset here, even though Remaining uses
    /// innerStart.
    /// </summary>
    public override int Remaining()
    {
      return this.Capacity - this.innerStart;
    }
  }
}
