/*
 * Holds text-drawing state over a private memory device context: the current font, style, colors
 * and StringFormat, plus caches of font variants and brushes. Setting Font goes through SetFont,
 * which finds or creates a FontVariantCache keyed by name and size and selects the variant for the
 * font's style. Style then switches variants inside that cache. Colors, format and the metrics
 * flag only store the value and raise an overridable hook, and brush creation is left to
 * subclasses. Reset clears every cache and applies the defaults again.
 */
using System;
using System.Collections;
using System.Drawing;

namespace VelneNo.Common
{
	internal class GdiTextRenderer
	{
		private Hashtable fontCaches;

		private Hashtable foregroundCache;

		private Hashtable backgroundCache;

		private FontVariantCache fontCache;

		private IntPtr oldFont;

		private IntPtr fontHandle;

		private Font font;

		private FontStyle style;

		private Color textColor;

		private Color backColor;

		private Color borderColor;

		private StringFormat textFormat;

		private bool useCachedMetrics = true;

		protected IntPtr DeviceContext;

		public GdiTextRenderer()
		{
			this.fontCaches = new System.Collections.Hashtable();
			this.foregroundCache = new System.Collections.Hashtable();
			this.backgroundCache = new System.Collections.Hashtable();
			// The screen DC is needed only as the template for the compatible memory DC, and it is
			// released in finally even if creation fails.
			IntPtr screenDc = VelneNo.Common.GdiNative.GetDC(IntPtr.Zero);
			Font defaultFont = new Font(FontFamily.GenericMonospace, (float)10);
			try
			{
				this.DeviceContext = VelneNo.Common.GdiNative.CreateCompatibleDC(screenDc);
				this.fontHandle = VelneNo.Common.GdiNative.CreateFontHandle(defaultFont);
				// The font that was in the DC before is kept so the finalizer can put it back
				// before the handle and the DC are deleted.
				this.oldFont = VelneNo.Common.GdiNative.SelectObject(this.DeviceContext, this.fontHandle);
			}
			finally
			{
				VelneNo.Common.GdiNative.ReleaseDC(IntPtr.Zero, screenDc);
			}
			this.InitializeDefaults();
		}

		~GdiTextRenderer()
		{
			this.ClearForegroundCache();
			this.ClearBackgroundCache();
			this.ClearFontCache();
			// The original font goes back in first so the font handle is no longer selected into
			// the DC when it is deleted.
			VelneNo.Common.GdiNative.SelectObject(this.DeviceContext, this.oldFont);
			if (this.fontHandle != IntPtr.Zero)
			{
				VelneNo.Common.GdiNative.DeleteObject(this.fontHandle);
			}
			VelneNo.Common.GdiNative.DeleteDC(this.DeviceContext);
		}

		protected void InitializeDefaults()
		{
			// Assigning through the property rather than the field is what builds the first font
			// cache, which Style and IsFontFixedPitch rely on.
			this.Font = new Font(FontFamily.GenericMonospace, (float)10);
			this.TextColor = Palette.WindowTextColor;
			this.BackColor = Palette.WindowBackground;
			this.BorderColor = Palette.WindowTextColor;
			this.UseCachedMetrics = true;
			this.textFormat = StringFormat.GenericTypographic;
			this.textFormat.Trimming = StringTrimming.None;
			// NoWrap keeps a string on one line, and MeasureTrailingSpaces counts trailing blanks
			// in measured widths.
			this.textFormat.FormatFlags = this.textFormat.FormatFlags | StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
			this.OnFormatChanged(this.textFormat);
		}

		public virtual void Reset()
		{
			this.ClearBackgroundCache();
			this.ClearForegroundCache();
			// Emptying the colors before InitializeDefaults makes each color setter see a change,
			// so the color hooks fire again.
			this.ResetColors();
			this.ClearFontCache();
			// With the font set to null, the Font setter in InitializeDefaults passes its change
			// check and builds a cache again.
			this.font = null;
			this.fontCache = null;
			this.InitializeDefaults();
		}

		protected virtual object GetFontKey(Font font)
		{
			// Style is left out of the key because the style variants live inside one
			// FontVariantCache; for example, 10pt Consolas gives "Consolas|10" for both regular
			// and bold.
			return string.Concat(font.Name, "|", font.Size.ToString());
		}

		protected virtual void ClearBackgroundCache()
		{
			this.backgroundCache.Clear();
		}

		protected virtual void ClearForegroundCache()
		{
			this.foregroundCache.Clear();
		}

		protected virtual void ResetColors()
		{
			this.backColor = Color.Empty;
			this.textColor = Color.Empty;
			this.borderColor = Color.Empty;
		}

		protected virtual void ClearFontCache()
		{
			this.fontCaches.Clear();
		}

		protected virtual object CreateBackgroundBrush(Color color)
		{
			return null;
		}

		protected virtual object CreateForegroundBrush(Color color)
		{
			return null;
		}

		protected virtual void OnTextColorChanged(Color color)
		{
		}

		protected virtual void OnFormatChanged(StringFormat format)
		{
		}

		protected virtual void OnBorderColorChanged(Color color, bool force)
		{
		}

		protected virtual void OnBackColorChanged(Color color, bool force)
		{
		}

		protected virtual void OnUseCachedMetricsChanged(bool value)
		{
		}

		protected virtual FontVariantCache CreateFontVariantCache(Font font)
		{
			return new FontVariantCache(font, this.DeviceContext);
		}

		protected virtual void SetFont(Font font, FontStyle style)
		{
			if (font == null)
			{
				return;
			}
			this.font = font;
			// The style field takes the parameter, while the entry chosen below uses font.Style;
			// the Font setter passes the same value for both.
			this.style = style;
			object key = this.GetFontKey(font);
			this.fontCache = (FontVariantCache)this.fontCaches[key];
			if (this.fontCache == null)
			{
				this.fontCache = this.CreateFontVariantCache(font);
				this.fontCaches.Add(key, this.fontCache);
			}
			this.fontCache.GetEntry(font.Style);
		}

		protected virtual void SetFontStyle(FontStyle style)
		{
			this.style = style;
			// fontCache must already exist, so a Font has to be set first. The font field then
			// becomes the variant's Font, or null if the cache has no base font.
			this.fontCache.GetEntry(style);
			this.font = (this.CurrentFontEntry == null ? null : this.CurrentFontEntry.Font);
		}

		protected virtual object GetForegroundBrush(Color color)
		{
			// Brushes are cached per Color and created once through the overridable factory.
			object brush = this.foregroundCache[color];
			if (brush == null)
			{
				brush = this.CreateForegroundBrush(color);
				this.foregroundCache.Add(color, brush);
			}
			return brush;
		}

		protected virtual object GetBackgroundBrush(Color color)
		{
			object brush = this.backgroundCache[color];
			if (brush == null)
			{
				brush = this.CreateBackgroundBrush(color);
				this.backgroundCache.Add(color, brush);
			}
			return brush;
		}

		protected SelectedFont CurrentFontEntry
		{
			get
			{
				if (this.fontCache == null)
				{
					return null;
				}
				return this.fontCache.CurrentEntry;
			}
		}

		protected Hashtable FontEntriesTable
		{
			get
			{
				return this.fontCaches;
			}
		}

		protected Hashtable ForegroundCacheTable
		{
			get
			{
				return this.foregroundCache;
			}
		}

		protected Hashtable BackgroundCacheTable
		{
			get
			{
				return this.backgroundCache;
			}
		}

		public Font Font
		{
			get
			{
				return this.font;
			}
			set
			{
				// Setting null stores null but keeps the previous font cache, so metric properties
				// still report the old font.
				if (this.font != value)
				{
					this.font = value;
					if (value != null)
					{
						this.SetFont(this.font, this.font.Style);
					}
				}
			}
		}

		public FontStyle Style
		{
			get
			{
				return this.style;
			}
			set
			{
				if (this.style != value)
				{
					this.SetFontStyle(value);
				}
			}
		}

		public Color TextColor
		{
			get
			{
				return this.textColor;
			}
			set
			{
				if (this.textColor != value)
				{
					this.textColor = value;
					this.OnTextColorChanged(value);
				}
			}
		}

		public Color BorderColor
		{
			get
			{
				return this.borderColor;
			}
			set
			{
				if (this.borderColor != value)
				{
					this.borderColor = value;
					this.OnBorderColorChanged(this.borderColor, true);
				}
			}
		}

		public Color BackColor
		{
			get
			{
				return this.backColor;
			}
			set
			{
				if (this.backColor != value)
				{
					this.backColor = value;
					this.OnBackColorChanged(this.backColor, true);
				}
			}
		}

		public bool UseCachedMetrics
		{
			get
			{
				return this.useCachedMetrics;
			}
			set
			{
				if (this.useCachedMetrics != value)
				{
					this.useCachedMetrics = value;
					this.OnUseCachedMetricsChanged(value);
				}
			}
		}

		public StringFormat TextFormat
		{
			get
			{
				return this.textFormat;
			}
			set
			{
				if (this.textFormat != value)
				{
					this.textFormat = value;
					this.OnFormatChanged(value);
				}
			}
		}

		/// <summary>
		/// True only while the current entry reports fixed pitch and every style variant loaded so
		/// far has the current entry's average width.
		/// </summary>
		public bool IsFontFixedPitch
		{
			get
			{
				return this.fontCache.IsFixedPitch;
			}
		}

		public int LineHeight
		{
			get
			{
				if (this.CurrentFontEntry == null)
				{
					return 0;
				}
				// 0 is returned when no font entry exists yet.
				return this.CurrentFontEntry.Height;
			}
		}

		/// <summary>
		/// The average character width of the current font (the entry's AverageCharWidth); 0
		/// when no font entry exists yet.
		/// </summary>
		public int CharWidth
		{
			get
			{
				return this.CurrentFontEntry == null ? 0 : this.CurrentFontEntry.AverageCharWidth;
			}
		}

		public int VariantMaxGlyphHeight
		{
			get
			{
				// Like IsFontFixedPitch, this needs a font cache to exist and has no null guard.
				return this.fontCache.MaxGlyphHeight;
			}
		}
	}
}
