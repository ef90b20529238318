/*
 * Holds one SelectedFont per FontStyle for a single base font and tracks which one is current.
 * GetEntry is the only way in. On a miss it builds a Font of that style from the base family and
 * size, wraps it through the overridable CreateEntry, stores it and recomputes the shared metrics.
 * On a hit it only calls the OnEntrySelected hook. Subclasses supply the entry type and decide
 * what selecting an entry does to the device context.
 */
using System;
using System.Collections;
using System.Drawing;

namespace VelneNo.Common
{
	internal class FontVariantCache
	{
		private Hashtable entries;

		private SelectedFont currentEntry;

		private bool isFixedPitch;

		private int maxGlyphHeight;

		private Font baseFont;

		protected IntPtr DeviceContext;

		public FontVariantCache(Font font, IntPtr hdc)
		{
			this.baseFont = font;
			this.DeviceContext = hdc;
			this.entries = new System.Collections.Hashtable();
		}

		~FontVariantCache()
		{
			this.entries.Clear();
		}

		/// <summary>
		/// Recomputes IsFixedPitch and MaxGlyphHeight over all cached variants. It returns true
		/// when either value moved, though GetEntry ignores that result.
		/// </summary>
		private bool UpdateMetrics()
		{
			bool oldIsFixedPitch = this.isFixedPitch;
			int oldMaxGlyphHeight = this.maxGlyphHeight;
			this.isFixedPitch = false;
			this.maxGlyphHeight = 0;
			if (this.currentEntry != null)
			{
				// IsFixedPitch starts from the current entry's IsFixedPitch and is cleared as
				// soon as any cached variant has a different AverageCharWidth.
				this.isFixedPitch = this.currentEntry.IsFixedPitch;
				int averageCharWidth = this.currentEntry.AverageCharWidth;
				IDictionaryEnumerator enumerator = this.entries.GetEnumerator();
				enumerator.Reset();
				while (enumerator.MoveNext())
				{
					if (this.isFixedPitch && ((SelectedFont)enumerator.Value).AverageCharWidth != averageCharWidth)
					{
						this.isFixedPitch = false;
					}
					this.maxGlyphHeight = System.Math.Max(this.maxGlyphHeight, ((SelectedFont)enumerator.Value).Height);
				}
			}
			return (oldIsFixedPitch != this.isFixedPitch ? true : oldMaxGlyphHeight != this.maxGlyphHeight);
		}

		protected virtual SelectedFont CreateEntry(Font font)
		{
			return new SelectedFont(font, this.DeviceContext);
		}

		protected virtual void OnEntrySelected(SelectedFont entry)
		{
		}

		public SelectedFont GetEntry(FontStyle style)
		{
			// Without a base font nothing is cached, and CurrentEntry keeps whatever value it had
			// before.
			if (this.baseFont == null)
			{
				return null;
			}
			// The current entry is replaced on every call that gets here, hit or miss, so
			// CurrentEntry reflects the last requested style.
			this.currentEntry = (SelectedFont)this.entries[style];
			if (this.currentEntry == null)
			{
				Font font = this.baseFont;
				// The base font is reused as is when its style already matches, so asking for
				// Regular on a Regular font creates no new Font.
				if (this.baseFont.Style != style)
				{
					font = new Font(this.baseFont.FontFamily, this.baseFont.Size, style);
				}
				this.currentEntry = this.CreateEntry(font);
				this.entries.Add(style, this.currentEntry);
				// Metrics are recomputed only on a miss, since a hit adds no variant;
				// OnEntrySelected is not called on this path.
				this.UpdateMetrics();
			}
			else
			{
				this.OnEntrySelected(this.currentEntry);
			}
			return this.currentEntry;
		}

		public SelectedFont CurrentEntry
		{
			get
			{
				return this.currentEntry;
			}
		}

		public bool IsFixedPitch
		{
			get
			{
				return this.isFixedPitch;
			}
		}

		public int MaxGlyphHeight
		{
			get
			{
				return this.maxGlyphHeight;
			}
		}
	}
}
