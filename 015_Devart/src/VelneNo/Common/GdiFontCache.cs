/*
 * Makes each style variant a CharWidthEntry, and selects a cached variant's font handle into the
 * device context when it is requested again.
 */
using System;
using System.Drawing;

namespace VelneNo.Common
{
	internal class GdiFontCache : FontVariantCache
	{
		public GdiFontCache(Font font, IntPtr hdc) : base(font, hdc)
		{
		}

		protected override SelectedFont CreateEntry(Font font)
		{
			return new CharWidthEntry(font, this.DeviceContext);
		}

		protected override void OnEntrySelected(SelectedFont entry)
		{
			GdiNative.SelectObject(this.DeviceContext, entry.Handle);
		}
	}
}
