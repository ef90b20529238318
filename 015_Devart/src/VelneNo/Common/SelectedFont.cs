/*
 * Wraps a System.Drawing.Font as a GDI font handle. The constructor creates the handle, selects it
 * into the caller's device context and reads text metrics once, and the properties return those
 * cached values. The finalizer deletes the handle; the device context is only stored.
 */
using System;
using System.Drawing;

namespace VelneNo.Common
{
    internal class SelectedFont
    {
        private IntPtr handle;

        private GdiNative.TextMetric metrics;

        private bool isFixedPitch;

        protected IntPtr deviceContext;

        private Font font;

        public SelectedFont(Font font, IntPtr deviceContext)
        {
            this.font = font;
            this.handle = GdiNative.CreateFontHandle(font);
            this.deviceContext = deviceContext;
            GdiNative.SelectObject(deviceContext, this.handle);
            // Metrics are read after selection, so they describe this font in that context.
            GdiNative.GetTextMetrics(deviceContext, ref this.metrics);
            // The low bit of the pitch flags is tested; a clear bit means fixed pitch.
            isFixedPitch = (this.metrics.s & 1) == 0;
        }

        /// <summary>
        /// Runs on the finalizer thread at an unspecified time, so the handle lives until then.
        /// </summary>
        ~SelectedFont()
        {
            if (this.handle != IntPtr.Zero)
            {
                GdiNative.DeleteObject(this.handle);
            }
        }

        public Font Font
        {
            get
            {
                return font;
            }
        }

        public IntPtr Handle
        {
            get
            {
                return handle;
            }
        }

        /// <summary>
        /// Returns metrics field f as read at construction; Height likewise returns field a.
        /// </summary>
        public int AverageCharWidth
        {
            get
            {
                return this.metrics.f;
            }
        }

        public int Height
        {
            get
            {
                return this.metrics.a;
            }
        }

        public bool IsFixedPitch
        {
            get
            {
                return isFixedPitch;
            }
        }
    }
}
