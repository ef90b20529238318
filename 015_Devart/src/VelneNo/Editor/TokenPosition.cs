/*
 * Stores a row, a column and an offset, all 0 by default, and exposes them both directly and
 * through IViewportInfo. There, ViewportWidth is the row, ViewportHeight the column and
 * ViewportScroll the offset. CopyViewport copies all three from any IViewportInfo using the same
 * mapping.
 */
using System.Drawing;

namespace VelneNo.Editor
{
	internal partial class TokenPosition : IViewportInfo
	{
		private int row;
		private int column;
		private int offset;

		public TokenPosition(int row, int column, int offset)
		{
			this.row = row;
			this.column = column;
			this.offset = offset;
		}

		public TokenPosition() : this(0, 0, 0)
		{
		}

		void IViewportInfo.CopyViewport(IViewportInfo source)
		{
			this.Row(source.ViewportWidth());
			this.Column(source.ViewportHeight());
			this.Offset(source.ViewportScroll());
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Row()
		{
			return this.row;
		}

		int IViewportInfo.ViewportWidth()
		{
			return this.Row();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Row(int value)
		{
			this.row = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Column()
		{
			return this.column;
		}

		int IViewportInfo.ViewportHeight()
		{
			return this.Column();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Column(int value)
		{
			this.column = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Offset()
		{
			return this.offset;
		}

		int IViewportInfo.ViewportScroll()
		{
			return this.Offset();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Offset(int value)
		{
			this.offset = value;
		}

		/// <summary>
		/// X is the column and Y the row, so row 3, column 7 gives Point(7, 3).
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public Point ViewportOrigin()
		{
			return new Point(this.column, this.row);
		}
	}
}
