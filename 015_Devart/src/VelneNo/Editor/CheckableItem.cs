/*
 * A LabeledRegion that reports changes of its enabled flag to its OutliningMarkers host, and shows
 * its label only while the host buffer's layout grid has EditFlags.Flag3 set. A null host turns
 * both off: nothing is reported, and Prefix always returns the label.
 */
using System.Drawing;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	internal partial class CheckableItem : LabeledRegion
	{
		private OutliningMarkers host;

		public CheckableItem(OutliningMarkers host, Point start, Point end, int level, string text) : base(start, end, level, text)
		{
			this.host = host;
		}

		public CheckableItem(OutliningMarkers host, Point start, Point end, int level, string text, bool enabled) : base(start, end, level, text, enabled)
		{
			this.host = host;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override bool Start()
		{
			return base.Start();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override void Start(bool value)
		{
			// Only a real change is written and reported, so setting the current value again
			// raises no OnMarkerToggled call.
			if (base.Start() != value)
			{
				base.Start(value);
				if (this.host != null)
				{
					this.host.OnMarkerToggled(this, true);
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override string Prefix()
		{
			if (this.host != null && (this.host.Buffer().LayoutGrid() & EditFlags.Flag3) == 0)
			{
				return string.Empty;
			}
			return this.Label();
		}
	}
}
