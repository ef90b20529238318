/*
 * Keeps per-character pixel widths for one selected font. Characters 0–255 come from a table
 * filled once at construction; any other character is measured on first request and then cached in
 * a hashtable.
 */
using System;
using System.Collections;
using System.Drawing;

namespace VelneNo.Common
{
	internal class CharWidthEntry : SelectedFont
	{
		private Hashtable extraWidths;

		private int[] widths = new int[256];

		public CharWidthEntry(Font font, IntPtr hdc) : base(font, hdc)
		{
			// When IsFixedWidth is true, neither the table nor the hashtable is built, which is
			// why GetCharWidth checks it first.
			if (!this.IsFixedWidth())
			{
				this.InitializeWidths();
			}
		}

		protected virtual bool IsFixedWidth()
		{
			return false;
		}

		protected int MeasureCharWidth(char ch)
		{
			Size size = new Size(0, 0);
			GdiNative.SelectObject(base.deviceContext, base.Handle);
			GdiNative.a(base.deviceContext, ch.ToString(), 1, ref size);
			return size.Width;
		}

		protected void InitializeWidths()
		{
			this.extraWidths = new System.Collections.Hashtable();
			GdiNative.a(base.deviceContext, 0, 255, ref this.widths);
		}

		/// <summary>
		/// For example, 'A' (65) reads widths[65], while U+4E2D misses the table, is measured once,
		/// is stored under that char, and later calls return the stored value.
		/// </summary>
		public int GetCharWidth(char ch)
		{
			if (this.IsFixedWidth())
			{
				// For a fixed-width entry every character reports the AverageCharWidth value.
				return this.AverageCharWidth;
			}
			if (ch <= 255)
			{
				return this.widths[ch];
			}
			object width = this.extraWidths[ch];
			if (width == null)
			{
				width = this.MeasureCharWidth(ch);
				this.extraWidths.Add(ch, width);
			}
			return (int)width;
		}
	}
}
