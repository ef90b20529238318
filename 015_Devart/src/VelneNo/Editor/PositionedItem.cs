/*
 * A CheckableItem that also stores two indexes given at construction. The host, points, level and
 * text go to the base, which sets the item enabled.
 */
using System.Drawing;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	internal partial class PositionedItem : CheckableItem
	{
		private int firstIndex;
		private int secondIndex;

		public PositionedItem(OutliningMarkers host, Point start, Point end, int firstIndex, int secondIndex, int level, string text) : base(host, start, end, level, text)
		{
			this.firstIndex = firstIndex;
			this.secondIndex = secondIndex;
		}
	}
}
