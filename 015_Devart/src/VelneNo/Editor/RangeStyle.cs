/*
 * A TokenPosition extended with an end index and one extent value. ViewportWidth and Style read
 * and write that value as an Extent, while ViewportHeight and Bounds treat it as a Segment.
 * ViewportHeight therefore throws InvalidCastException when the stored extent is not a Segment.
 */
using System.Windows.Forms;

namespace VelneNo.Editor
{
	internal partial class RangeStyle : TokenPosition
	{
		public RangeStyle()
		{
		}

		public RangeStyle(int row, int column, int offset) : base(row, column, offset)
		{
		}

		public RangeStyle(int row, int column, int offset, int endIndex, VelneNo.Common.Extent style) : this(row, column, offset)
		{
			this.endIndex = endIndex;
			this.style = style;
		}

		/// <summary>
		/// Copies row, column and offset through CopyViewport first, then the end index and the
		/// extent. ViewportScroll and ViewportWidth here are RangeStyle's own members, which return
		/// endIndex and the extent.
		/// </summary>
		public virtual void CopyFrom(RangeStyle source)
		{
			((IViewportInfo)this).CopyViewport(source);
			this.endIndex = source.ViewportScroll();
			this.style = source.ViewportWidth();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public VelneNo.Common.Extent ViewportWidth()
		{
			return this.style;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Style(VelneNo.Common.Extent value)
		{
			this.style = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public VelneNo.Common.Segment ViewportHeight()
		{
			return (VelneNo.Common.Segment)this.style;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Bounds(VelneNo.Common.Segment value)
		{
			this.style = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int ViewportScroll()
		{
			return this.endIndex;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void End(int value)
		{
			this.endIndex = value;
		}

		private int endIndex;
		private VelneNo.Common.Extent style;
	}
}
