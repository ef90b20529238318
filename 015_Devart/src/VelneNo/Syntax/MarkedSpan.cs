/*
 * Stores a Segment's start and end together with an opening tag, a closing tag and an active flag,
 * all of them changeable after construction.
 */
using VelneNo.Common;
using System.Drawing;

namespace VelneNo.Syntax
{
	internal class MarkedSpan : Segment
	{
		private string openTag;
		private string closeTag;
		private bool isActive;
		public MarkedSpan(Point start, Point end, string openTag, string closeTag, bool isActive)
			: base(start, end)
		{
			this.openTag = openTag;
			this.closeTag = closeTag;
			this.isActive = isActive;
		}
		public string OpenTag
		{
			get
			{
				return openTag;
			}
			set
			{
				openTag = value;
			}
		}
		public string CloseTag
		{
			get
			{
				return closeTag;
			}
			set
			{
				closeTag = value;
			}
		}
		/// <summary>
		/// SpanCollection navigates to a span only when this is true and OpenTag is not empty.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return isActive;
			}
			set
			{
				isActive = value;
			}
		}
	}
}
