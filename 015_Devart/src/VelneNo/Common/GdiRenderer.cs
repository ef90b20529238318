/*
 * Draws text, shapes, images and borders on a Windows Forms Graphics through native GDI calls on
 * its device context, and measures text from per-font character widths. A drawing session runs
 * from BeginDrawing to EndDrawing. BeginDrawing takes the HDC and selects this object's font,
 * colors, pen and brush, saving what each one replaces. EndDrawing puts those back and releases
 * the HDC. While no session is open the hdc field is zero, and the change handlers skip their GDI
 * calls. Pens and brushes come from the base class's color caches and are deleted when those
 * caches are cleared, while GDI+ work such as gradient fills runs between DetachGraphics and
 * AttachGraphics, which carry the scaling world transform across.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;

namespace VelneNo.Common
{
    /// <summary>
    /// Implements IGraphicsContext on top of GdiTextRenderer's font and color state. Every drawing
    /// call goes to the hdc captured by BeginDrawing, so drawing needs an open session, while the
    /// measuring methods only read font entries.
    /// </summary>
    internal class GdiRenderer : GdiTextRenderer, IGraphicsContext
    {
        private Graphics graphics;
        /// <summary>
        /// Zero outside a BeginDrawing/EndDrawing session; the change handlers test it so they can
        /// run at any time, and BeginDrawing applies the recorded state when the next session
        /// opens.
        /// </summary>
        private IntPtr hdc;
        /// <summary>
        /// Current fill brush and border pen, taken from the color caches by OnBackColorChanged and
        /// OnBorderColorChanged; the handles are deleted only when those caches are cleared, and
        /// Reset merely zeroes them.
        /// </summary>
        private IntPtr brush;
        private IntPtr pen;
        /// <summary>
        /// Values returned by the GDI setters in BeginDrawing, written back in EndDrawing so the
        /// Graphics gets its device context back in the state it was handed over.
        /// </summary>
        private int oldTextColor;
        private int oldBackColor;
        private bool oldOpaque;
        private IntPtr oldPen;
        private IntPtr oldBrush;
        private IntPtr oldFont;
        /// <summary>
        /// Flag word built by OnFormatChanged from a StringFormat and passed to DrawText by
        /// DrawTextClipped; the ExtTextOut-based drawing methods do not use it.
        /// </summary>
        private int textFormatFlags;
        /// <summary>
        /// transform mirrors the matrix last set on the HDC, and transformApplied says whether
        /// ApplyScale set it since the last clear; the saved pair keeps both across DetachGraphics,
        /// because EndDrawing clears the live pair.
        /// </summary>
        private bool transformApplied;
        private bool savedTransformApplied;
        private GdiNative.WorldTransform transform;
        private GdiNative.WorldTransform savedTransform;
        /// <summary>
        /// Shared array of per-character advance widths handed to ExtTextOut; widthBufferSize is
        /// its length, zero while no array exists.
        /// </summary>
        private int widthBufferSize;
        private int[] widthBuffer;

        /// <summary>
        /// Holds a graphics mode reported by GDI: the one read in BeginDrawing, or the previous
        /// mode returned when ApplyScale switches it.
        /// </summary>
        private int graphicsMode = 1;

        /// <summary>
        /// A font is only selected while a session is open; otherwise the entry is picked up by
        /// BeginDrawing.
        /// </summary>
        private void SelectFontHandle(IntPtr handle)
        {
            if (hdc != IntPtr.Zero)
                GdiNative.SelectObject(hdc, handle);
        }

        /// <summary>
        /// Width of count copies of ch; int.MaxValue passes through as an unbounded value and a
        /// zero or negative count gives 0. Example: a 7-pixel character with count 3 gives 21.
        /// </summary>
        private int MeasureChar(SelectedFont font, char ch, int count)
        {
            if (count == int.MaxValue)
                return int.MaxValue;
            if (count <= 0)
                return 0;
            // In fixed-pitch mode AverageCharWidth is used as the width of every cell.
            if (this.IsFixedPitch())
                return count * font.AverageCharWidth;
            return count * ((CharWidthEntry) font).GetCharWidth(ch);
        }

        /// <summary>
        /// Fits whole copies of ch into width, with fitCount = width / charWidth and the return
        /// being the pixels they take; width 25 with charWidth 7 gives fitCount 3 and 21. An
        /// unbounded width returns int.MaxValue for both, and a zero or negative width or a zero
        /// character width gives 0.
        /// </summary>
        private int MeasureCharFit(SelectedFont font, char ch, int width, out int fitCount)
        {
            if (width == int.MaxValue)
            {
                fitCount = int.MaxValue;
                return int.MaxValue;
            }
            int charWidth = 0;
            fitCount = 0;
            if (width > 0)
            {
                if (this.IsFixedPitch())
                    charWidth = font.AverageCharWidth;
                else
                    charWidth = ((CharWidthEntry) font).GetCharWidth(ch);
                if (charWidth > 0)
                {
                    fitCount = width / charWidth;
                    return fitCount * charWidth;
                }
            }
            return 0;
        }

        /// <summary>
        /// Drops the array so that the next GetWidthBuffer call allocates afresh; Reset calls it.
        /// </summary>
        private void ClearWidthBuffer()
        {
            this.widthBuffer = null;
            widthBufferSize = 0;
        }

        /// <summary>
        /// Sums per-character widths over text[start .. start + count), where count -1 means up to
        /// the end of the text. In fixed-pitch mode every character costs AverageCharWidth, so 5
        /// characters at 8 give 40 whatever they are. A count of int.MaxValue returns int.MaxValue
        /// before the null checks run.
        /// </summary>
        protected virtual int MeasureString(SelectedFont font, string text, int start, int count)
        {
            if (count == int.MaxValue)
                return int.MaxValue;
            if (text == null || font == null)
                return 0;
            if (count == -1)
                count = text.Length - start;
            if (this.IsFixedPitch())
                return count * font.AverageCharWidth;
            int width = 0;
            for (int index = start; index < start + count; ++index)
                width += ((CharWidthEntry) font).GetCharWidth(text[index]);
            return width;
        }

        /// <summary>
        /// Counts how many characters from start fit into width and returns their measured width.
        /// With exact true, only characters that fit completely count; otherwise a character
        /// overflowing by less than half its width is counted too, so the result can exceed width.
        /// Example: widths 6 and 6 in width 10 leave 4 after the first, then -2, which is above -3
        /// (-6 / 2), so fitCount is 2 and 12 is returned.
        /// </summary>
        protected virtual int FitString(SelectedFont font, string text, int start, int count, int width, out int fitCount, bool exact)
        {
            fitCount = 0;
            if (text == null)
                return 0;
            if (count == -1)
                count = text.Length - start;
            // An unbounded width takes the whole range but reports int.MaxValue rather than its
            // real width.
            if (width == int.MaxValue)
            {
                fitCount = count;
                return int.MaxValue;
            }
            if (this.IsFixedPitch())
            {
                int charWidth = font.AverageCharWidth;
                // A zero cell width would divide by zero; every character is then taken as fitting
                // and the returned width is 0.
                if (charWidth == 0)
                    fitCount = count;
                else
                {
                    // Exact division keeps only whole cells, while Math.Round picks the nearest
                    // count: width 18 with cells of 7 is 2.57, giving 3 characters (21 pixels)
                    // instead of 2. Halfway values round to even.
                    if (exact)
                        fitCount = width / charWidth;
                    else
                        fitCount = (int) Math.Round((double) width / charWidth);
                    // Never reports more characters than the range holds.
                    fitCount = Math.Min(fitCount, count);
                }
                return fitCount * charWidth;
            }
            for (int index = start; index < start + count; ++index)
            {
                int charWidth = ((CharWidthEntry) font).GetCharWidth(text[index]);
                width -= charWidth;
                // width is now negative by the amount this character overflows; the half-width
                // test below decides whether it still counts.
                if (width < 0)
                {
                    if (exact || width <= -charWidth / 2)
                        break;
                    ++fitCount;
                    break;
                }
                ++fitCount;
            }
            // The width is measured again over fitCount characters, so it includes a last, partly
            // overflowing character when that one was counted.
            return this.MeasureString(font, text, start, fitCount);
        }

        /// <summary>
        /// Selects the measuring mode used throughout: when true, every character is
        /// AverageCharWidth wide and GetWidthBuffer accepts a negative width. Here it always
        /// returns false; a subclass can override it.
        /// </summary>
        public virtual bool IsFixedPitch()
        {
            return false;
        }

        protected override FontVariantCache CreateFontVariantCache(Font font)
        {
            return new GdiFontCache(font, DeviceContext);
        }

        /// <summary>
        /// Each cached value is a GDI handle; they are deleted before the base clears the table,
        /// since after that they could no longer be reached.
        /// </summary>
        protected override void ClearBackgroundCache()
        {
            foreach (System.Collections.DictionaryEntry dictionaryEntry in BackgroundCacheTable)
                GdiNative.DeleteObject((IntPtr) dictionaryEntry.Value);
            base.ClearBackgroundCache();
        }

        protected override void ClearForegroundCache()
        {
            foreach (System.Collections.DictionaryEntry dictionaryEntry in ForegroundCacheTable)
                GdiNative.DeleteObject((IntPtr) dictionaryEntry.Value);
            base.ClearForegroundCache();
        }

        /// <summary>
        /// Background cache entries are one-pixel pens of style 0, the value ToPenStyle gives for
        /// solid lines; OnBorderColorChanged uses them as the border pen.
        /// </summary>
        protected override object CreateBackgroundBrush(Color color)
        {
            return GdiNative.CreatePen(0, 1, GdiNative.ColorToRgb(color));
        }

        protected override object CreateForegroundBrush(Color color)
        {
            // Foreground cache entries are solid brushes, which OnBackColorChanged uses as the
            // fill brush.
            return GdiNative.CreateSolidBrush(GdiNative.ColorToRgb(color));
        }

        /// <summary>
        /// After the base picks the font entry, its handle is selected into the HDC when a session
        /// is open; with no entry nothing is selected.
        /// </summary>
        protected override void SetFont(Font font, FontStyle style)
        {
            base.SetFont(font, style);
            if (this.CurrentFontEntry == null)
                return;
            this.SelectFontHandle(this.CurrentFontEntry.Handle);
        }

        protected override void SetFontStyle(FontStyle style)
        {
            base.SetFontStyle(style);
            if (this.CurrentFontEntry == null)
                return;
            this.SelectFontHandle(this.CurrentFontEntry.Handle);
        }

        protected override void OnTextColorChanged(Color color)
        {
            if (hdc == IntPtr.Zero)
                return;
            GdiNative.SetTextColor(hdc, GdiNative.ColorToRgb(color));
        }

        /// <summary>
        /// Rebuilds textFormatFlags from zero, with one group of bits per StringFormat property:
        /// alignment, line alignment, hotkey prefix, trimming, right-to-left and NoClip. Near
        /// alignment, the Show prefix and other trimming values add nothing. Both non-near line
        /// alignments also carry the 32 bit (36 = 32|4, 40 = 32|8).
        /// </summary>
        protected override void OnFormatChanged(StringFormat format)
        {
            this.textFormatFlags = 0;
            switch (format.Alignment)
            {
                case StringAlignment.Center:
                    this.textFormatFlags |= 1;
                    break;
                case StringAlignment.Far:
                    this.textFormatFlags |= 2;
                    break;
            }
            switch (format.LineAlignment)
            {
                case StringAlignment.Center:
                    this.textFormatFlags |= 36;
                    break;
                case StringAlignment.Far:
                    this.textFormatFlags |= 40;
                    break;
            }
            switch (format.HotkeyPrefix)
            {
                case HotkeyPrefix.Hide:
                    this.textFormatFlags |= 1048576;
                    break;
                case HotkeyPrefix.None:
                    this.textFormatFlags |= 2048;
                    break;
            }
            switch (format.Trimming)
            {
                case StringTrimming.EllipsisCharacter:
                    this.textFormatFlags |= 32768;
                    break;
                case StringTrimming.EllipsisPath:
                    this.textFormatFlags |= 16384;
                    break;
                case StringTrimming.EllipsisWord:
                    this.textFormatFlags |= 262144;
                    break;
            }
            if ((format.FormatFlags & StringFormatFlags.DirectionRightToLeft) != 0)
                this.textFormatFlags |= 131072;
            if ((format.FormatFlags & StringFormatFlags.NoClip) == 0)
                return;
            this.textFormatFlags |= 256;
        }

        protected override void OnBorderColorChanged(Color color, bool select)
        {
            // The pen is taken from the background cache and the brush from the foreground cache;
            // CreateBackgroundBrush and CreateForegroundBrush give what each cache holds.
            this.pen = (IntPtr) this.GetBackgroundBrush(color);
            if (!select || this.hdc == IntPtr.Zero)
                return;
            GdiNative.SelectObject(this.hdc, this.pen);
        }

        /// <summary>
        /// brush is refreshed even without a session, so the next fill or BeginDrawing uses the new
        /// color; apply also sets the background color on the HDC.
        /// </summary>
        protected override void OnBackColorChanged(Color color, bool apply)
        {
            this.brush = (IntPtr) this.GetForegroundBrush(color);
            if (!apply || this.hdc == IntPtr.Zero)
                return;
            GdiNative.SetBkColor(this.hdc, GdiNative.ColorToRgb(color));
        }

        /// <summary>
        /// The flag picks the HDC background mode, 2 when opaque and 1 otherwise, the same mapping
        /// BeginDrawing uses.
        /// </summary>
        protected override void OnUseCachedMetricsChanged(bool opaque)
        {
            if (hdc == IntPtr.Zero)
                return;
            GdiNative.SetBkMode(hdc, opaque ? 2 : 1);
        }

        /// <summary>
        /// Drops the width buffer and forgets the pen and brush handles without deleting them,
        /// since they belong to the color caches, then resets the base state.
        /// </summary>
        public override void Reset()
        {
            this.ClearWidthBuffer();
            this.pen = IntPtr.Zero;
            this.brush = IntPtr.Zero;
            base.Reset();
        }

        void IGraphicsContext.Reset()
        {
            this.Reset();
        }

        /// <summary>
        /// Reports the GDI+ Graphics transform, not the world transform set on the HDC by
        /// ApplyScale; it is null outside a session.
        /// </summary>
        public Matrix GetTransform()
        {
            if (graphics == null)
                return null;
            return graphics.Transform;
        }

        Matrix IGraphicsContext.GetTransform()
        {
            return this.GetTransform();
        }

        public Graphics GetGraphics()
        {
            return graphics;
        }

        Graphics IGraphicsContext.GetGraphics()
        {
            return this.GetGraphics();
        }

        /// <summary>
        /// Scales by scaleX and scaleY with the offset scaled too, so a point p maps to (p + x) *
        /// scale: x 10 and scaleX 2 give Dx 20, and logical 5 lands at 30. The previous graphics
        /// mode is kept in graphicsMode. This needs an open session; ClearWorldTransform or
        /// EndDrawing undoes it.
        /// </summary>
        public void ApplyScale(int x, int y, float scaleX, float scaleY)
        {
            transformApplied = true;
            graphicsMode = GdiNative.SetGraphicsMode(hdc, 2);
            transform = new GdiNative.WorldTransform(scaleX, 0.0f, 0.0f, scaleY, (float) x * scaleX, (float) y * scaleY);
            GdiNative.SetWorldTransform(hdc, ref transform);
        }

        /// <summary>
        /// Sets identity only when ApplyScale has run since the last clear; the graphics mode is
        /// left unchanged.
        /// </summary>
        public void ClearWorldTransform()
        {
            if (!transformApplied)
                return;
            transform = new GdiNative.WorldTransform(1f, 0.0f, 0.0f, 1f, 0.0f, 0.0f);
            GdiNative.SetWorldTransform(hdc, ref transform);
            transformApplied = false;
        }

        void IGraphicsContext.ClearWorldTransform()
        {
            this.ClearWorldTransform();
        }

        /// <summary>
        /// Takes the HDC from target and makes it match this object's state, saving what each call
        /// replaces. The background color is applied first so brush is current, and
        /// OnBorderColorChanged runs with select false because the pen is selected two lines later,
        /// where the previous pen is saved for EndDrawing. Each call must be paired with
        /// EndDrawing, which releases the HDC.
        /// </summary>
        public void BeginDrawing(Graphics target)
        {
            this.graphics = target;
            this.hdc = target.GetHdc();
            // With no font entry yet, no font is selected and oldFont stays zero, so EndDrawing
            // skips restoring it.
            this.oldFont = this.CurrentFontEntry != null ? GdiNative.SelectObject(this.hdc, this.CurrentFontEntry.Handle) : IntPtr.Zero;
            this.oldTextColor = GdiNative.SetTextColor(this.hdc, GdiNative.ColorToRgb(this.TextColor));
            this.oldBackColor = GdiNative.SetBkColor(this.hdc, GdiNative.ColorToRgb(this.BackColor));
            this.oldOpaque = GdiNative.SetBkMode(this.hdc, this.UseCachedMetrics ? 2 : 1) == 2;
            this.graphicsMode = GdiNative.GetGraphicsMode(this.hdc);
            this.OnBackColorChanged(this.BackColor, true);
            this.OnBorderColorChanged(this.BorderColor, false);
            this.oldPen = GdiNative.SelectObject(this.hdc, this.pen);
            this.oldBrush = GdiNative.SelectObject(this.hdc, this.brush);
        }

        /// <summary>
        /// Puts back the font, text and background colors, background mode, pen and brush saved by
        /// BeginDrawing, and resets the world transform to identity before the HDC is released.
        /// Called without a session, graphics is null and ReleaseHdc throws.
        /// </summary>
        public void EndDrawing()
        {
            if (this.oldFont != IntPtr.Zero)
                GdiNative.SelectObject(this.hdc, this.oldFont);
            GdiNative.SetTextColor(this.hdc, this.oldTextColor);
            GdiNative.SetBkColor(this.hdc, this.oldBackColor);
            GdiNative.SetBkMode(this.hdc, this.oldOpaque ? 2 : 1);
            GdiNative.SelectObject(this.hdc, this.oldPen);
            GdiNative.SelectObject(this.hdc, this.oldBrush);
            this.ClearWorldTransform();
            // The context kept for this HDC goes with it: a later Graphics can be handed the same
            // HDC value, and must not find this one's state.
            GdiNative.DeleteDC(this.hdc);
            this.graphics.ReleaseHdc(this.hdc);
            this.graphics = null;
            this.hdc = IntPtr.Zero;
        }

        void IGraphicsContext.EndDrawing()
        {
            this.EndDrawing();
        }

        /// <summary>
        /// Ends the GDI session so GDI+ can draw on the same Graphics, and returns that Graphics.
        /// The transform pair is copied first because EndDrawing's ClearWorldTransform resets it.
        /// If a scale was applied, the same matrix goes onto Graphics.Transform so GDI+ output
        /// lines up with the GDI output. AttachGraphics must follow with the returned object.
        /// </summary>
        protected internal Graphics DetachGraphics()
        {
            this.savedTransform = this.transform;
            this.savedTransformApplied = this.transformApplied;
            Graphics detached = graphics;
            this.EndDrawing();
            if (this.savedTransformApplied)
                detached.Transform = new Matrix(this.savedTransform.M11, this.savedTransform.M12, this.savedTransform.M21, this.savedTransform.M22, this.savedTransform.Dx, this.savedTransform.Dy);
            return detached;
        }

        /// <summary>
        /// Reverses DetachGraphics: the Graphics transform is set back to identity before
        /// BeginDrawing takes a new HDC, and then the saved matrix is put onto that HDC as the
        /// world transform and marked applied.
        /// </summary>
        protected internal void AttachGraphics(Graphics target)
        {
            if (this.savedTransformApplied)
                target.Transform = new Matrix(1f, 0.0f, 0.0f, 1f, 0.0f, 0.0f);
            this.BeginDrawing(target);
            if (!this.savedTransformApplied)
                return;
            this.transform = this.savedTransform;
            GdiNative.SetWorldTransform(this.hdc, ref this.transform);
            this.transformApplied = true;
        }

        /// <summary>
        /// The array is shared and only grows; every request fills it with the width asked for.
        /// </summary>
        protected internal int[] GetWidthBuffer(int size, int width)
        {
            // A negative width means "use CharWidth" and is only accepted in fixed-pitch mode;
            // otherwise there is no array.
            if (!this.IsFixedPitch() && width < 0)
                return null;
            // The array grows only when size exceeds its current length; a smaller request reuses
            // the longer array, filled over its full length. A first request for size 0 allocates
            // nothing and returns null.
            if (this.widthBufferSize < size)
            {
                this.ClearWidthBuffer();
                this.widthBufferSize = size;
                this.widthBuffer = new int[this.widthBufferSize];
            }
            for (int index = 0; index < this.widthBufferSize; ++index)
                this.widthBuffer[index] = width >= 0 ? width : this.CharWidth;
            return this.widthBuffer;
        }

        /// <summary>
        /// Fills with CharWidth; outside fixed-pitch mode this returns null.
        /// </summary>
        protected internal int[] GetWidthBufferDefault(int size)
        {
            return this.GetWidthBuffer(size, -1);
        }

        /// <summary>
        /// Maps a dash style to the pen style given to CreatePen; Solid, Custom and any other value
        /// give 0, the style also used for the cached pens.
        /// </summary>
        internal int ToPenStyle(DashStyle style)
        {
            switch (style)
            {
                case DashStyle.Dash:
                    return 1;
                case DashStyle.Dot:
                    return 2;
                case DashStyle.DashDot:
                    return 3;
                case DashStyle.DashDotDot:
                    return 4;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Maps a 3D border style to the edge value passed to DrawEdge; styles not listed give 0.
        /// </summary>
        private int ToEdgeStyle(Border3DStyle style)
        {
            switch (style)
            {
                case Border3DStyle.Bump:
                    return 9;
                case Border3DStyle.Etched:
                    return 6;
                case Border3DStyle.Flat:
                    return 16384;
                case Border3DStyle.Raised:
                    return 5;
                case Border3DStyle.RaisedInner:
                    return 4;
                case Border3DStyle.RaisedOuter:
                    return 1;
                case Border3DStyle.Sunken:
                    return 10;
                case Border3DStyle.SunkenInner:
                    return 8;
                case Border3DStyle.SunkenOuter:
                    return 2;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// All adds 2063, which equals 1|2|4|8|2048, the union of the per-side bits below; other
        /// values combine only the sides they contain.
        /// </summary>
        private int ToEdgeFlags(Border3DSide sides)
        {
            int flags = 0;
            if (sides == Border3DSide.All)
                flags |= 2063;
            if ((sides & Border3DSide.Bottom) != 0)
                flags |= 8;
            if ((sides & Border3DSide.Left) != 0)
                flags |= 1;
            if ((sides & Border3DSide.Middle) != 0)
                flags |= 2048;
            if ((sides & Border3DSide.Right) != 0)
                flags |= 4;
            if ((sides & Border3DSide.Top) != 0)
                flags |= 2;
            return flags;
        }

        public int MeasureText(string text)
        {
            return this.MeasureTextRange(text, 0, -1);
        }

        public int MeasureTextRange(string text, int start, int count)
        {
            return this.MeasureString(this.CurrentFontEntry, text, start, count);
        }

        public int MeasureTextFit(string text, int width, out int fitCount, bool exact)
        {
            return this.MeasureTextFitFull(text, 0, -1, width, out fitCount, exact);
        }

        /// <summary>
        /// Unlike MeasureTextFit, this overload always fits exactly, counting only characters that
        /// fit completely.
        /// </summary>
        public int MeasureTextFitDefault(string text, int start, int count, int width, out int fitCount)
        {
            return this.MeasureTextFitFull(text, start, count, width, out fitCount, true);
        }

        public int MeasureTextFitFull(string text, int start, int count, int width, out int fitCount, bool exact)
        {
            return this.FitString(this.CurrentFontEntry, text, start, count, width, out fitCount, exact);
        }

        public int MeasureChar(char ch, int count)
        {
            return this.MeasureChar(this.CurrentFontEntry, ch, count);
        }

        public int MeasureCharFit(char ch, int width, out int fitCount)
        {
            return this.MeasureCharFit(this.CurrentFontEntry, ch, width, out fitCount);
        }

        public void FillRect(Rectangle rect)
        {
            this.FillRectangle(rect.Left, rect.Top, rect.Width, rect.Height);
        }

        /// <summary>
        /// Fills with the brush field, the one OnBackColorChanged last set.
        /// </summary>
        public virtual void FillRectangle(int x, int y, int width, int height)
        {
            GdiNative.FillRect(this.hdc, x, y, width, height, this.brush);
        }

        /// <summary>
        /// BackColor is put back in finally, so the previous color returns even when the fill
        /// throws.
        /// </summary>
        public void FillRectWithColor(Color color, Rectangle rect)
        {
            Color oldColor = this.BackColor;
            try
            {
                this.BackColor = color;
                this.FillRect(rect);
            }
            finally
            {
                this.BackColor = oldColor;
            }
        }

        public void FillRectWithColorArgs(Color color, int x, int y, int width, int height)
        {
            Color oldColor = this.BackColor;
            try
            {
                this.BackColor = color;
                this.FillRectangle(x, y, width, height);
            }
            finally
            {
                this.BackColor = oldColor;
            }
        }

        /// <summary>
        /// BackColor and BorderColor are both set to color for the Polygon call and restored
        /// afterwards, also when it throws.
        /// </summary>
        public virtual void FillPolygon(Color color, Point[] points)
        {
            Color oldBackColor = this.BackColor;
            Color oldBorderColor = this.BorderColor;
            try
            {
                this.BackColor = color;
                this.BorderColor = color;
                GdiNative.Polygon(this.hdc, points, points.Length);
            }
            finally
            {
                this.BackColor = oldBackColor;
                this.BorderColor = oldBorderColor;
            }
        }

        public void GradientFillRect(Rectangle rect, Color startColor, Color endColor, Point startPoint, Point endPoint)
        {
            this.GradientFillArea(rect.Left, rect.Top, rect.Width, rect.Height, startColor, endColor, startPoint, endPoint);
        }

        /// <summary>
        /// Suspends the GDI session: the Graphics is detached, filled through a GDI+
        /// LinearGradientBrush and reattached in finally, so the HDC state comes back even if the
        /// fill throws. startPoint and endPoint set the gradient axis in the same coordinates as
        /// the rectangle.
        /// </summary>
        public virtual void GradientFillArea(int x, int y, int width, int height, Color startColor, Color endColor, Point startPoint, Point endPoint)
        {
            Graphics detached = this.DetachGraphics();
            try
            {
                Brush gradientBrush = new LinearGradientBrush(startPoint, endPoint, startColor, endColor);
                detached.FillRectangle(gradientBrush, x, y, width, height);
                gradientBrush.Dispose();
            }
            finally
            {
                this.AttachGraphics(detached);
            }
        }

        /// <summary>
        /// Draws the theme part on the current HDC; the final IntPtr.Zero passes no clip rectangle.
        /// </summary>
        public virtual void DrawThemeBackground(IntPtr theme, int part, int state, Rectangle rect)
        {
            GdiNative.NativeRect nativeRect = new GdiNative.NativeRect(rect);
            GdiNative.DrawThemeBackground(theme, hdc, part, state, ref nativeRect, IntPtr.Zero);
        }

        public void FrameRect(Rectangle rect)
        {
            this.FrameRectOutline(rect.Left, rect.Top, rect.Width, rect.Height);
        }

        public virtual void FrameRectOutline(int x, int y, int width, int height)
        {
            GdiNative.FrameRect(this.hdc, x, y, width + 1, height + 1, this.brush);
        }

        public virtual void RoundRectangle(int x, int y, int width, int height, int cornerWidth, int cornerHeight)
        {
            GdiNative.RoundRect(this.hdc, x, y, width + 1, height + 1, cornerWidth + 1, cornerHeight + 1);
        }

        /// <summary>
        /// Each edge is a dotted line setting every second pixel from its start, and both
        /// horizontal edges start at x and both vertical ones at y, so the dots line up on opposite
        /// sides.
        /// </summary>
        public virtual void DrawBox(int x, int y, int width, int height, Color color)
        {
            this.DrawDottedLine(x, y, x + width, y, color);
            this.DrawDottedLine(x, y, x, y + height, color);
            this.DrawDottedLine(x + width, y, x + width, y + height, color);
            this.DrawDottedLine(x, y + height, x + width, y + height, color);
        }

        public void DrawBoxRect(Rectangle rect, Color color)
        {
            this.DrawBox(rect.Left, rect.Top, rect.Width, rect.Height, color);
        }

        public void DrawBitmapSlots(Rectangle first, Rectangle second, Rectangle third, Bitmap bitmap)
        {
        }

        /// <summary>
        /// colorNone, uint.MaxValue reinterpreted as -1, is passed for both the background and
        /// foreground colors; a null list draws nothing.
        /// </summary>
        public virtual void DrawImage(ImageList images, int index, Rectangle rect)
        {
            if (images == null)
                return;
            uint colorNone = uint.MaxValue;
            GdiNative.ImageList_DrawEx(GdiNative.ImageListHandle(images), index, this.hdc, rect.Left, rect.Top, rect.Width, rect.Height, (int) colorNone, (int) colorNone, 1);
        }

        public void DrawImageScaled(ImageList images, int index, Rectangle rect, int srcX, int srcY, int srcWidth, int srcHeight, GraphicsUnit unit, ImageAttributes attributes)
        {
        }

        /// <summary>
        /// LineTo leaves out its end point, so a horizontal or vertical line is lengthened by one
        /// to include it: (2,5) to (2,9) covers y 5 through 9. A single point has both coordinates
        /// bumped and becomes a one-pixel diagonal step. The currently selected pen is used.
        /// </summary>
        public virtual void DrawLine(int x1, int y1, int x2, int y2)
        {
            GdiNative.MoveToEx(this.hdc, x1, y1, IntPtr.Zero);
            if (x1 == x2)
                ++y2;
            if (y1 == y2)
                ++x2;
            GdiNative.LineTo(this.hdc, x2, y2);
        }

        /// <summary>
        /// A pen is made for this one line and selected, then the previous pen is put back before
        /// the new one is deleted, since a pen still selected into the HDC must not be deleted.
        /// </summary>
        public virtual void DrawDashedLine(int x1, int y1, int x2, int y2, Color color, int width, DashStyle style)
        {
            IntPtr linePen = GdiNative.CreatePen(this.ToPenStyle(style), width, GdiNative.ColorToRgb(color));
            IntPtr previousPen = GdiNative.SelectObject(this.hdc, linePen);
            this.DrawLine(x1, y1, x2, y2);
            GdiNative.SelectObject(this.hdc, previousPen);
            GdiNative.DeleteObject(linePen);
        }

        /// <summary>
        /// Sets every second pixel from the start toward, but not including, the end: y1 3 and y2 8
        /// give pixels at 3, 5 and 7. Only vertical and horizontal lines with a larger end
        /// coordinate draw anything; a diagonal line or one running backwards draws nothing.
        /// </summary>
        public virtual void DrawDottedLine(int x1, int y1, int x2, int y2, Color color)
        {
            if (x1 == x2)
            {
                for (int index = 0; index < y2 - y1; index += 2)
                    GdiNative.SetPixel(this.hdc, x1, index + y1, color);
            }
            else
            {
                if (y1 != y2)
                    return;
                for (int index = 0; index < x2 - x1; index += 2)
                    GdiNative.SetPixel(this.hdc, index + x1, y1, color);
            }
        }

        /// <summary>
        /// Extra flags are ORed onto the side bits, so callers can add edge options of their own;
        /// rect goes to the native call by reference.
        /// </summary>
        public virtual void DrawBorder3D(ref Rectangle rect, Border3DStyle style, Border3DSide sides, int flags)
        {
            GdiNative.DrawEdge(this.hdc, ref rect, this.ToEdgeStyle(style), this.ToEdgeFlags(sides) | flags);
        }

        public void DrawBorder3DDefault(ref Rectangle rect, Border3DStyle style, Border3DSide sides)
        {
            this.DrawBorder3D(ref rect, style, sides, 0);
        }

        /// <summary>
        /// Snaps the span outward to multiples of 6 and places points 2 pixels apart along the
        /// bottom edge, cycling Y through Bottom - 3, Bottom - 1 and Bottom + 1. The count is at
        /// least 4, otherwise rounded up to 4 plus a multiple of 3. Example: Left 7 and Right 20
        /// snap to 6 and 24, giving 9 points rounded up to 10, with X from 6 to 24.
        /// </summary>
        public virtual void DrawZigzag(Rectangle rect, Color color)
        {
            int left = rect.Left - rect.Left % 6;
            int remainder = rect.Right % 6;
            int right = remainder != 0 ? rect.Right + (6 - remainder) : rect.Right;
            // Subtraction binds tighter than the shift, so this is half the snapped span.
            int count = right - left >> 1;
            if (count < 4)
                count = 4;
            else
            {
                int steps = (count - 4) / 3;
                if ((count - 4) % 3 != 0)
                    ++steps;
                count = 4 + steps * 3;
            }
            Point[] points = new Point[count];
            for (int index = 0; index < count; ++index)
            {
                points[index].X = left + index * 2;
                points[index].Y = rect.Bottom - 1;
                switch (index % 3)
                {
                    case 0:
                        points[index].Y -= 2;
                        break;
                    case 2:
                        points[index].Y += 2;
                        break;
                }
            }
            IntPtr zigzagPen = GdiNative.CreatePen(0, 1, GdiNative.ColorToRgb(color));
            IntPtr previousPen = GdiNative.SelectObject(this.hdc, zigzagPen);
            GdiNative.Polyline(this.hdc, points, count);
            GdiNative.SelectObject(this.hdc, previousPen);
            GdiNative.DeleteObject(zigzagPen);
        }

        /// <summary>
        /// Draws a closed polygon in color: BackColor is set, brush and a new one-pixel pen are
        /// selected, and both previous objects are put back before the pen is deleted.
        /// </summary>
        public virtual void DrawPolyline(Point[] points, Color color)
        {
            if (points == null)
                return;
            this.BackColor = color;
            IntPtr previousBrush = GdiNative.SelectObject(this.hdc, this.brush);
            IntPtr linePen = GdiNative.CreatePen(0, 1, GdiNative.ColorToRgb(color));
            IntPtr previousPen = GdiNative.SelectObject(this.hdc, linePen);
            GdiNative.Polygon(this.hdc, points, points.Length);
            GdiNative.SelectObject(this.hdc, previousBrush);
            GdiNative.SelectObject(this.hdc, previousPen);
            GdiNative.DeleteObject(linePen);
        }

        /// <summary>
        /// The empty rectangle goes with clipped and opaque both false, so only the position
        /// matters.
        /// </summary>
        public void DrawText(string text, int count, int x, int y)
        {
            this.DrawTextFormatted(text, count, new Rectangle(x, y, 0, 0), x, y, false, false, -1);
        }

        public void DrawTextWrapped(string text, int count, int x, int y, bool clipped, bool opaque)
        {
            this.DrawTextFormatted(text, count, new Rectangle(x, y, 0, 0), x, y, clipped, opaque, -1);
        }

        public void DrawTextInRect(string text, int count, Rectangle rect)
        {
            this.DrawTextFormatted(text, count, rect, rect.Left, rect.Top, false, false, -1);
        }

        public void DrawTextInRectWrapped(string text, int count, Rectangle rect, bool clipped, bool opaque)
        {
            this.DrawTextFormatted(text, count, rect, rect.Left, rect.Top, clipped, opaque, -1);
        }

        public void DrawTextInRectLimited(string text, int count, Rectangle rect, bool clipped, bool opaque, int charWidth)
        {
            this.DrawTextFormatted(text, count, rect, rect.Left, rect.Top, clipped, opaque, charWidth);
        }

        public void DrawTextAt(string text, int count, Rectangle rect, int x, int y, bool clipped, bool opaque)
        {
            this.DrawTextFormatted(text, count, rect, x, y, clipped, opaque, -1);
        }

        /// <summary>
        /// Draws through ExtTextOut at x, y, with rect used for clipping when clipped is set and
        /// for the background fill when opaque is set. A positive charWidth spaces every character
        /// charWidth apart through GetWidthBuffer, sized to count or, for a negative count, to the
        /// whole text; otherwise spacing is left to the font.
        /// </summary>
        public virtual void DrawTextFormatted(string text, int count, Rectangle rect, int x, int y, bool clipped, bool opaque, int charWidth)
        {
            if (text == null)
                return;
            GdiNative.ExtTextOut(this.hdc, rect, x, y, (clipped ? 4 : 0) | (opaque ? 2 : 0), text, count, charWidth > 0 ? this.GetWidthBuffer(count < 0 ? text.Length : count, charWidth) : null);
        }

        /// <summary>
        /// Lays the text out in rect with DrawText and the flags from the last OnFormatChanged;
        /// count -1 means the whole text, otherwise the first count characters.
        /// </summary>
        public virtual void DrawTextClipped(string text, int count, Rectangle rect)
        {
            if (text == null)
                return;
            string str = count == -1 ? text : text.Substring(0, count);
            GdiNative.DrawText(this.hdc, str, str.Length, ref rect, this.textFormatFlags);
        }

        /// <summary>
        /// Width and height become right and bottom edges for the native call: (10, 20, 30, 40)
        /// clips to x 10..40 and y 20..60.
        /// </summary>
        public virtual void IntersectClipRect(int x, int y, int width, int height)
        {
            GdiNative.IntersectClipRect(this.hdc, x, y, x + width, y + height);
        }

        /// <summary>
        /// Explicit interface members forward to the public ones, so overrides of the virtual
        /// methods are reached through IGraphicsContext as well.
        /// </summary>
        void IGraphicsContext.IntersectClipRect(int x, int y, int width, int height)
        {
            this.IntersectClipRect(x, y, width, height);
        }

        public virtual void ExcludeClipRect(int x, int y, int width, int height)
        {
            GdiNative.ExcludeClipRect(this.hdc, x, y, x + width, y + height);
        }

        void IGraphicsContext.ExcludeClipRect(int x, int y, int width, int height)
        {
            this.ExcludeClipRect(x, y, width, height);
        }

        public void IntersectClip(Rectangle rect)
        {
            this.IntersectClipRect(rect.Left, rect.Top, rect.Width, rect.Height);
        }

        public void ExcludeClip(Rectangle rect)
        {
            this.ExcludeClipRect(rect.Left, rect.Top, rect.Width, rect.Height);
        }

        void IGraphicsContext.ExcludeClip(Rectangle rect)
        {
            this.ExcludeClip(rect);
        }

        /// <summary>
        /// Returns a region holding the HDC's current clip; rect only seeds the handle that
        /// GetClipRgn fills. The caller owns the handle and can pass it to ApplyClipRegion to
        /// restore that clip.
        /// </summary>
        public virtual IntPtr CreateClipRegion(Rectangle rect)
        {
            IntPtr region = GdiNative.CreateRectRegion(rect);
            GdiNative.GetClipRgn(this.hdc, region);
            return region;
        }

        IntPtr IGraphicsContext.CreateClipRegion(Rectangle rect)
        {
            return this.CreateClipRegion(rect);
        }

        /// <summary>
        /// SelectClipRgn copies the region, so the handle is deleted straight away and must not be
        /// used by the caller afterwards.
        /// </summary>
        public virtual void ApplyClipRegion(IntPtr region)
        {
            GdiNative.SelectClipRgn(this.hdc, region);
            GdiNative.DeleteObject(region);
        }

        void IGraphicsContext.ApplyClipRegion(IntPtr region)
        {
            this.ApplyClipRegion(region);
        }

        /// <summary>
        /// Zero outside a session.
        /// </summary>
        public IntPtr GetDeviceContext()
        {
            return hdc;
        }
    }
}
