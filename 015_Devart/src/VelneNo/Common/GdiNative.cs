using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace VelneNo.Common
{
	/// <summary>
	/// The GDI and window calls of the editor's drawing and window code. The Win32 entry points are
	/// not there under Mono, so each call does its work through System.Drawing and Windows Forms:
	/// a device context is a handle to the state kept here (its Graphics or bitmap, the selected
	/// font, pen and brush, colours, clip and transform), and pens, brushes, fonts and regions are
	/// handles to the managed objects.
	/// </summary>
	internal static class GdiNative
	{
		[StructLayout(LayoutKind.Sequential)]
		public struct WorldTransform
		{
			public float M11;
			public float M12;
			public float M21;
			public float M22;
			public float Dx;
			public float Dy;

			public WorldTransform(float m11, float m12, float m21, float m22, float dx, float dy)
			{
				M11 = m11;
				M12 = m12;
				M21 = m21;
				M22 = m22;
				Dx = dx;
				Dy = dy;
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct NativeRect
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;

			public NativeRect(Rectangle rect)
			{
				Left = rect.Left;
				Top = rect.Top;
				Right = rect.Right;
				Bottom = rect.Bottom;
			}
		}

		/// <summary>
		/// TEXTMETRIC: a height, b ascent, c descent, d internal leading, e external leading,
		/// f average char width, g max char width, h weight, ..., s pitch and family.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct TextMetric
		{
			public int a;
			public int b;
			public int c;
			public int d;
			public int e;
			public int f;
			public int g;
			public int h;
			public int i;
			public int j;
			public int k;
			public char l;
			public char m;
			public char n;
			public char o;
			public byte p;
			public byte q;
			public byte r;
			public byte s;
			public byte t;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct HitTestData
		{
			public Point Location;
			public IntPtr WindowHandle;
			public int HitTestCode;
			public IntPtr ExtraInfo;
		}

		private class DeviceContext
		{
			public Graphics Target;
			public Bitmap Surface;
			public IntPtr Font;
			public IntPtr Pen;
			public IntPtr Brush;
			public int TextColor;
			public int BackColor = 0xFFFFFF;
			public int BackMode = 2;
			public int GraphicsMode = 1;
			public Point Position;
			public Region Clip;
			public Matrix Transform;
		}

		private class PenObject
		{
			public int Style;
			public int Width;
			public int Color;
		}

		private class BrushObject
		{
			public int Color;
		}

		private static Hashtable objects = new Hashtable();
		private static long nextHandle = 0x10000;
		private static Hashtable scrollStates = new Hashtable();
		private static IntPtr caretWindow;

		private static IntPtr Add(object value)
		{
			lock (objects)
			{
				IntPtr handle = new IntPtr(++nextHandle);
				objects[handle] = value;
				return handle;
			}
		}

		private static object Get(IntPtr handle)
		{
			lock (objects)
			{
				return objects[handle];
			}
		}

		/// <summary>
		/// The state of a device context; an HDC that Graphics.GetHdc gave out is taken on first use.
		/// </summary>
		private static DeviceContext GetContext(IntPtr hdc)
		{
			if (hdc == IntPtr.Zero)
				return null;
			lock (objects)
			{
				DeviceContext dc = objects[hdc] as DeviceContext;
				if (dc == null)
				{
					dc = new DeviceContext();
					dc.Target = Graphics.FromHdc(hdc);
					objects[hdc] = dc;
				}
				return dc;
			}
		}

		/// <summary>
		/// A Graphics on the device context with its clip and transform set; the caller disposes it.
		/// </summary>
		private static Graphics Begin(DeviceContext dc)
		{
			Graphics g = dc.Surface != null ? Graphics.FromImage(dc.Surface) : dc.Target;
			g.ResetTransform();
			g.ResetClip();
			if (dc.Transform != null)
				g.Transform = dc.Transform;
			if (dc.Clip != null)
				g.Clip = dc.Clip;
			return g;
		}

		private static void End(DeviceContext dc, Graphics g)
		{
			if (g != dc.Target)
				g.Dispose();
		}

		public static int ColorToRgb(Color color)
		{
			return color.R | (color.G << 8) | (color.B << 16);
		}

		private static Color RgbToColor(int rgb)
		{
			return Color.FromArgb(rgb & 0xFF, (rgb >> 8) & 0xFF, (rgb >> 16) & 0xFF);
		}

		/// <summary>
		/// A font handle for the font; stands for Font.ToHfont, whose handle Mono can't map back.
		/// </summary>
		public static IntPtr CreateFontHandle(Font font)
		{
			return Add(font);
		}

		private static Font GetFont(DeviceContext dc)
		{
			return (dc.Font != IntPtr.Zero ? Get(dc.Font) as Font : null) ?? Control.DefaultFont;
		}

		public static IntPtr GetDC(IntPtr hwnd)
		{
			DeviceContext dc = new DeviceContext();
			Control control = hwnd == IntPtr.Zero ? null : Control.FromHandle(hwnd);
			if (control != null)
				dc.Target = control.CreateGraphics();
			else
				dc.Surface = new Bitmap(1, 1);
			return Add(dc);
		}

		public static IntPtr GetWindowDC(IntPtr hwnd)
		{
			return GetDC(hwnd);
		}

		public static IntPtr CreateCompatibleDC(IntPtr hdc)
		{
			DeviceContext dc = new DeviceContext();
			dc.Surface = new Bitmap(1, 1);
			return Add(dc);
		}

		public static int ReleaseDC(IntPtr hwnd, IntPtr hdc)
		{
			return DeleteDC(hdc) ? 1 : 0;
		}

		public static bool DeleteDC(IntPtr hdc)
		{
			DeviceContext dc;
			lock (objects)
			{
				dc = objects[hdc] as DeviceContext;
				objects.Remove(hdc);
			}
			if (dc == null)
				return false;
			if (dc.Target != null)
				dc.Target.Dispose();
			if (dc.Surface != null)
				dc.Surface.Dispose();
			return true;
		}

		public static int GetDeviceCaps(IntPtr hdc, int index)
		{
			// 88 and 90 are the logical pixels per inch across and down.
			using (Graphics g = Graphics.FromImage(new Bitmap(1, 1)))
			{
				switch (index)
				{
				case 88:
					return (int)g.DpiX;
				case 90:
					return (int)g.DpiY;
				}
			}
			return 0;
		}

		public static IntPtr SelectObject(IntPtr hdc, IntPtr handle)
		{
			DeviceContext dc = GetContext(hdc);
			if (dc == null)
				return IntPtr.Zero;
			IntPtr old = IntPtr.Zero;
			object value = Get(handle);
			if (value is Font)
			{
				old = dc.Font;
				dc.Font = handle;
			}
			else if (value is PenObject)
			{
				old = dc.Pen;
				dc.Pen = handle;
			}
			else if (value is BrushObject)
			{
				old = dc.Brush;
				dc.Brush = handle;
			}
			return old;
		}

		public static bool DeleteObject(IntPtr handle)
		{
			lock (objects)
			{
				if (!objects.ContainsKey(handle))
					return false;
				Region region = objects[handle] as Region;
				if (region != null)
					region.Dispose();
				objects.Remove(handle);
				return true;
			}
		}

		public static IntPtr CreatePen(int style, int width, int color)
		{
			PenObject pen = new PenObject();
			pen.Style = style;
			pen.Width = width;
			pen.Color = color;
			return Add(pen);
		}

		public static IntPtr CreateSolidBrush(int color)
		{
			BrushObject brush = new BrushObject();
			brush.Color = color;
			return Add(brush);
		}

		private static Pen MakePen(DeviceContext dc)
		{
			PenObject pen = Get(dc.Pen) as PenObject;
			if (pen == null)
				return new Pen(Color.Black);
			Pen result = new Pen(RgbToColor(pen.Color), Math.Max(1, pen.Width));
			// PS_DASH 1, PS_DOT 2, PS_DASHDOT 3, PS_DASHDOTDOT 4, PS_NULL 5.
			switch (pen.Style)
			{
			case 1:
				result.DashStyle = DashStyle.Dash;
				break;
			case 2:
				result.DashStyle = DashStyle.Dot;
				break;
			case 3:
				result.DashStyle = DashStyle.DashDot;
				break;
			case 4:
				result.DashStyle = DashStyle.DashDotDot;
				break;
			case 5:
				result.Color = Color.Transparent;
				break;
			}
			return result;
		}

		private static Brush MakeBrush(IntPtr handle)
		{
			BrushObject brush = Get(handle) as BrushObject;
			return new SolidBrush(brush != null ? RgbToColor(brush.Color) : Color.White);
		}

		public static int SetTextColor(IntPtr hdc, int color)
		{
			DeviceContext dc = GetContext(hdc);
			int old = dc.TextColor;
			dc.TextColor = color;
			return old;
		}

		public static int SetBkColor(IntPtr hdc, int color)
		{
			DeviceContext dc = GetContext(hdc);
			int old = dc.BackColor;
			dc.BackColor = color;
			return old;
		}

		public static int SetBkMode(IntPtr hdc, int mode)
		{
			DeviceContext dc = GetContext(hdc);
			int old = dc.BackMode;
			dc.BackMode = mode;
			return old;
		}

		public static int SetGraphicsMode(IntPtr hdc, int mode)
		{
			DeviceContext dc = GetContext(hdc);
			int old = dc.GraphicsMode;
			dc.GraphicsMode = mode;
			return old;
		}

		public static int GetGraphicsMode(IntPtr hdc)
		{
			return GetContext(hdc).GraphicsMode;
		}

		public static bool SetWorldTransform(IntPtr hdc, ref WorldTransform transform)
		{
			DeviceContext dc = GetContext(hdc);
			bool identity = transform.M11 == 1f && transform.M12 == 0f && transform.M21 == 0f && transform.M22 == 1f && transform.Dx == 0f && transform.Dy == 0f;
			dc.Transform = identity ? null : new Matrix(transform.M11, transform.M12, transform.M21, transform.M22, transform.Dx, transform.Dy);
			return true;
		}

		public static int FillRect(IntPtr hdc, int x, int y, int width, int height, IntPtr brush)
		{
			DeviceContext dc = GetContext(hdc);
			Graphics g = Begin(dc);
			using (Brush b = MakeBrush(brush))
				g.FillRectangle(b, x, y, width, height);
			End(dc, g);
			return 1;
		}

		public static int FrameRect(IntPtr hdc, int x, int y, int width, int height, IntPtr brush)
		{
			DeviceContext dc = GetContext(hdc);
			Graphics g = Begin(dc);
			using (Brush b = MakeBrush(brush))
			{
				g.FillRectangle(b, x, y, width, 1);
				g.FillRectangle(b, x, y + height - 1, width, 1);
				g.FillRectangle(b, x, y, 1, height);
				g.FillRectangle(b, x + width - 1, y, 1, height);
			}
			End(dc, g);
			return 1;
		}

		public static bool RoundRect(IntPtr hdc, int x, int y, int width, int height, int cornerWidth, int cornerHeight)
		{
			DeviceContext dc = GetContext(hdc);
			Graphics g = Begin(dc);
			using (GraphicsPath path = new GraphicsPath())
			{
				int cw = Math.Max(1, Math.Min(cornerWidth, width)), ch = Math.Max(1, Math.Min(cornerHeight, height));
				path.AddArc(x, y, cw, ch, 180, 90);
				path.AddArc(x + width - cw - 1, y, cw, ch, 270, 90);
				path.AddArc(x + width - cw - 1, y + height - ch - 1, cw, ch, 0, 90);
				path.AddArc(x, y + height - ch - 1, cw, ch, 90, 90);
				path.CloseFigure();
				using (Brush b = MakeBrush(dc.Brush))
					g.FillPath(b, path);
				using (Pen p = MakePen(dc))
					g.DrawPath(p, path);
			}
			End(dc, g);
			return true;
		}

		public static bool Polygon(IntPtr hdc, Point[] points, int count)
		{
			if (points == null || count < 2)
				return false;
			DeviceContext dc = GetContext(hdc);
			Point[] used = new Point[count];
			Array.Copy(points, used, count);
			Graphics g = Begin(dc);
			using (Brush b = MakeBrush(dc.Brush))
				g.FillPolygon(b, used);
			using (Pen p = MakePen(dc))
				g.DrawPolygon(p, used);
			End(dc, g);
			return true;
		}

		public static bool Polyline(IntPtr hdc, Point[] points, int count)
		{
			if (points == null || count < 2)
				return false;
			DeviceContext dc = GetContext(hdc);
			Point[] used = new Point[count];
			Array.Copy(points, used, count);
			Graphics g = Begin(dc);
			using (Pen p = MakePen(dc))
				g.DrawLines(p, used);
			End(dc, g);
			return true;
		}

		public static bool MoveToEx(IntPtr hdc, int x, int y, IntPtr oldPoint)
		{
			GetContext(hdc).Position = new Point(x, y);
			return true;
		}

		/// <summary>
		/// Draws from the current position up to, not including, the end point, as GDI does.
		/// </summary>
		public static bool LineTo(IntPtr hdc, int x, int y)
		{
			DeviceContext dc = GetContext(hdc);
			Point from = dc.Position;
			Graphics g = Begin(dc);
			using (Pen p = MakePen(dc))
			{
				int dx = Math.Sign(x - from.X), dy = Math.Sign(y - from.Y);
				if (dx == 0 || dy == 0)
				{
					int length = Math.Max(Math.Abs(x - from.X), Math.Abs(y - from.Y));
					if (length > 0)
					{
						if (dy == 0)
							g.FillRectangle(p.Brush, Math.Min(from.X, x - dx), from.Y, length, p.Width);
						else
							g.FillRectangle(p.Brush, from.X, Math.Min(from.Y, y - dy), p.Width, length);
					}
				}
				else
					g.DrawLine(p, from.X, from.Y, x - dx, y - dy);
			}
			End(dc, g);
			dc.Position = new Point(x, y);
			return true;
		}

		public static int SetPixel(IntPtr hdc, int x, int y, Color color)
		{
			DeviceContext dc = GetContext(hdc);
			Graphics g = Begin(dc);
			using (Brush b = new SolidBrush(color))
				g.FillRectangle(b, x, y, 1, 1);
			End(dc, g);
			return ColorToRgb(color);
		}

		/// <summary>
		/// DrawEdge: edge is the BDR_ bits (raised/sunken outer and inner), flags the BF_ sides.
		/// </summary>
		public static bool DrawEdge(IntPtr hdc, ref Rectangle rect, int edge, int flags)
		{
			DeviceContext dc = GetContext(hdc);
			Border3DStyle style;
			switch (edge & 0xF)
			{
			case 5:
				style = Border3DStyle.Raised;
				break;
			case 10:
				style = Border3DStyle.Sunken;
				break;
			case 6:
				style = Border3DStyle.Etched;
				break;
			case 9:
				style = Border3DStyle.Bump;
				break;
			case 1:
				style = Border3DStyle.RaisedOuter;
				break;
			case 2:
				style = Border3DStyle.SunkenOuter;
				break;
			case 4:
				style = Border3DStyle.RaisedInner;
				break;
			case 8:
				style = Border3DStyle.SunkenInner;
				break;
			default:
				style = Border3DStyle.Flat;
				break;
			}
			Border3DSide sides = 0;
			if ((flags & 1) != 0)
				sides |= Border3DSide.Left;
			if ((flags & 2) != 0)
				sides |= Border3DSide.Top;
			if ((flags & 4) != 0)
				sides |= Border3DSide.Right;
			if ((flags & 8) != 0)
				sides |= Border3DSide.Bottom;
			Graphics g = Begin(dc);
			ControlPaint.DrawBorder3D(g, rect, style, sides);
			End(dc, g);
			// BF_ADJUST (0x2000) shrinks the rectangle by the border drawn.
			if ((flags & 0x2000) != 0)
				rect.Inflate(-2, -2);
			return true;
		}

		public static int DrawThemeBackground(IntPtr theme, IntPtr hdc, int part, int state, ref NativeRect rect, IntPtr clip)
		{
			DeviceContext dc = GetContext(hdc);
			Graphics g = Begin(dc);
			Rectangle r = Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
			ControlPaint.DrawButton(g, r, state > 1 ? ButtonState.Pushed : ButtonState.Normal);
			End(dc, g);
			return 0;
		}

		public static bool ImageList_DrawEx(IntPtr images, int index, IntPtr hdc, int x, int y, int width, int height, int background, int foreground, int style)
		{
			ImageList list = Get(images) as ImageList;
			if (list == null || index < 0 || index >= list.Images.Count)
				return false;
			DeviceContext dc = GetContext(hdc);
			Graphics g = Begin(dc);
			Image image = list.Images[index];
			g.DrawImage(image, x, y, width > 0 ? width : image.Width, height > 0 ? height : image.Height);
			End(dc, g);
			return true;
		}

		/// <summary>
		/// An image-list handle for ImageList_DrawEx; stands for ImageList.Handle.
		/// </summary>
		public static IntPtr ImageListHandle(ImageList images)
		{
			lock (objects)
			{
				foreach (DictionaryEntry entry in objects)
				{
					if (entry.Value == images)
						return (IntPtr)entry.Key;
				}
			}
			return Add(images);
		}

		private static StringFormat TextFormat()
		{
			StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone();
			format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
			return format;
		}

		/// <summary>
		/// ExtTextOut: options 2 fills rect with the back colour first, 4 clips to rect; widths,
		/// when given, place each character at its own advance.
		/// </summary>
		public static bool ExtTextOut(IntPtr hdc, Rectangle rect, int x, int y, int options, string text, int count, int[] widths)
		{
			DeviceContext dc = GetContext(hdc);
			string s = count < 0 || count > text.Length ? text : text.Substring(0, count);
			Graphics g = Begin(dc);
			Font font = GetFont(dc);
			using (StringFormat format = TextFormat())
			using (Brush fore = new SolidBrush(RgbToColor(dc.TextColor)))
			{
				if ((options & 4) != 0)
					g.IntersectClip(rect);
				if ((options & 2) != 0 && !rect.IsEmpty)
				{
					using (Brush back = new SolidBrush(RgbToColor(dc.BackColor)))
						g.FillRectangle(back, rect);
				}
				else if (dc.BackMode == 2 && s.Length > 0)
				{
					int width = 0;
					if (widths != null)
					{
						for (int i = 0; i < s.Length && i < widths.Length; i++)
							width += widths[i];
					}
					else
						width = (int)Math.Ceiling(g.MeasureString(s, font, int.MaxValue, format).Width);
					using (Brush back = new SolidBrush(RgbToColor(dc.BackColor)))
						g.FillRectangle(back, x, y, width, font.Height);
				}
				if (widths == null)
					g.DrawString(s, font, fore, x, y, format);
				else
				{
					int left = x;
					for (int i = 0; i < s.Length; i++)
					{
						g.DrawString(s[i].ToString(), font, fore, left, y, format);
						left += i < widths.Length ? widths[i] : 0;
					}
				}
			}
			End(dc, g);
			return true;
		}

		/// <summary>
		/// DrawText with the DT_ format bits that GdiRenderer.OnFormatChanged sets.
		/// </summary>
		public static int DrawText(IntPtr hdc, string text, int count, ref Rectangle rect, int flags)
		{
			DeviceContext dc = GetContext(hdc);
			Graphics g = Begin(dc);
			Font font = GetFont(dc);
			using (StringFormat format = new StringFormat())
			using (Brush fore = new SolidBrush(RgbToColor(dc.TextColor)))
			{
				format.Alignment = (flags & 1) != 0 ? StringAlignment.Center : (flags & 2) != 0 ? StringAlignment.Far : StringAlignment.Near;
				format.LineAlignment = (flags & 4) != 0 ? StringAlignment.Center : (flags & 8) != 0 ? StringAlignment.Far : StringAlignment.Near;
				format.HotkeyPrefix = (flags & 0x100000) != 0 ? System.Drawing.Text.HotkeyPrefix.Hide : (flags & 0x800) != 0 ? System.Drawing.Text.HotkeyPrefix.None : System.Drawing.Text.HotkeyPrefix.Show;
				if ((flags & 0x8000) != 0)
					format.Trimming = StringTrimming.EllipsisCharacter;
				else if ((flags & 0x4000) != 0)
					format.Trimming = StringTrimming.EllipsisPath;
				else if ((flags & 0x40000) != 0)
					format.Trimming = StringTrimming.EllipsisWord;
				if ((flags & 0x20000) != 0)
					format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
				if ((flags & 0x100) != 0)
					format.FormatFlags |= StringFormatFlags.NoClip;
				if ((flags & 0x20) != 0)
					format.FormatFlags |= StringFormatFlags.NoWrap;
				g.DrawString(count < 0 || count > text.Length ? text : text.Substring(0, count), font, fore, rect, format);
			}
			End(dc, g);
			return font.Height;
		}

		public static int IntersectClipRect(IntPtr hdc, int left, int top, int right, int bottom)
		{
			DeviceContext dc = GetContext(hdc);
			Rectangle rect = Rectangle.FromLTRB(left, top, right, bottom);
			if (dc.Clip == null)
				dc.Clip = new Region(rect);
			else
				dc.Clip.Intersect(rect);
			return 2;
		}

		public static int ExcludeClipRect(IntPtr hdc, int left, int top, int right, int bottom)
		{
			DeviceContext dc = GetContext(hdc);
			if (dc == null)
				return 0;
			if (dc.Clip == null)
				dc.Clip = new Region();
			dc.Clip.Exclude(Rectangle.FromLTRB(left, top, right, bottom));
			return 2;
		}

		public static IntPtr CreateRectRegion(Rectangle rect)
		{
			return Add(new Region(rect));
		}

		/// <summary>
		/// Copies the clip of the context into the region; 0 when the context has no clip.
		/// </summary>
		public static int GetClipRgn(IntPtr hdc, IntPtr region)
		{
			DeviceContext dc = GetContext(hdc);
			Region target = Get(region) as Region;
			if (target == null)
				return -1;
			if (dc.Clip == null)
			{
				target.MakeInfinite();
				return 0;
			}
			target.MakeInfinite();
			target.Intersect(dc.Clip);
			return 1;
		}

		public static int SelectClipRgn(IntPtr hdc, IntPtr region)
		{
			DeviceContext dc = GetContext(hdc);
			Region source = Get(region) as Region;
			if (dc.Clip != null)
				dc.Clip.Dispose();
			dc.Clip = source == null ? null : source.Clone();
			return 2;
		}

		public static bool GetTextMetrics(IntPtr hdc, ref TextMetric metric)
		{
			DeviceContext dc = GetContext(hdc);
			Font font = GetFont(dc);
			FontFamily family = font.FontFamily;
			int em = family.GetEmHeight(font.Style);
			float scale = font.Size * (font.Unit == GraphicsUnit.Point ? 96f / 72f : 1f) / em;
			metric.b = (int)Math.Ceiling(family.GetCellAscent(font.Style) * scale);
			metric.c = (int)Math.Ceiling(family.GetCellDescent(font.Style) * scale);
			metric.a = font.Height;
			metric.d = Math.Max(0, metric.b + metric.c - (int)Math.Round(font.Size * (font.Unit == GraphicsUnit.Point ? 96f / 72f : 1f)));
			metric.e = Math.Max(0, font.Height - metric.b - metric.c);
			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bitmap))
			using (StringFormat format = TextFormat())
			{
				float narrow = g.MeasureString("i", font, int.MaxValue, format).Width;
				float wide = g.MeasureString("W", font, int.MaxValue, format).Width;
				metric.f = (int)Math.Round(g.MeasureString("x", font, int.MaxValue, format).Width);
				metric.g = (int)Math.Ceiling(wide);
				// TMPF_FIXED_PITCH (1) set means a variable-pitch font.
				metric.s = (byte)(Math.Abs(wide - narrow) > 0.5f ? 1 : 0);
			}
			metric.h = font.Bold ? 700 : 400;
			metric.p = (byte)(font.Italic ? 1 : 0);
			metric.q = (byte)(font.Underline ? 1 : 0);
			metric.r = (byte)(font.Strikeout ? 1 : 0);
			metric.l = ' ';
			metric.m = '\uFFFF';
			return true;
		}

		/// <summary>
		/// GetTextExtentPoint32: the size of the first count characters in the selected font.
		/// </summary>
		public static bool a(IntPtr hdc, string text, int count, ref Size size)
		{
			DeviceContext dc = GetContext(hdc);
			Font font = GetFont(dc);
			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bitmap))
			using (StringFormat format = TextFormat())
			{
				SizeF measured = g.MeasureString(text.Substring(0, Math.Min(count, text.Length)), font, int.MaxValue, format);
				size = new Size((int)Math.Round(measured.Width), font.Height);
			}
			return true;
		}

		/// <summary>
		/// GetCharWidth32: the advance width of each character from first to last.
		/// </summary>
		public static bool a(IntPtr hdc, int first, int last, ref int[] widths)
		{
			DeviceContext dc = GetContext(hdc);
			Font font = GetFont(dc);
			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bitmap))
			using (StringFormat format = TextFormat())
			{
				for (int ch = first; ch <= last && ch - first < widths.Length; ch++)
				{
					string s = ch < 32 ? " " : ((char)ch).ToString();
					widths[ch - first] = (int)Math.Round(g.MeasureString(s, font, int.MaxValue, format).Width);
				}
			}
			return true;
		}

		private static Control GetControl(IntPtr handle)
		{
			return handle == IntPtr.Zero ? null : Control.FromHandle(handle);
		}

		public static bool SetWindowPos(IntPtr handle, IntPtr insertAfter, int x, int y, int width, int height, int flags)
		{
			Control control = GetControl(handle);
			if (control == null)
				return false;
			// SWP_NOSIZE 1, SWP_NOMOVE 2; HWND_TOPMOST (-1) brings the window to the front.
			if ((flags & 2) == 0)
				control.Location = new Point(x, y);
			if ((flags & 1) == 0)
				control.Size = new Size(width, height);
			if (insertAfter == new IntPtr(-1))
				control.BringToFront();
			return true;
		}

		private class ScrollState
		{
			public bool[] Shown = new bool[2];
			public bool[] Enabled = { true, true };
		}

		private static ScrollState GetScrollState(IntPtr handle)
		{
			lock (scrollStates)
			{
				ScrollState state = scrollStates[handle] as ScrollState;
				if (state == null)
				{
					state = new ScrollState();
					scrollStates[handle] = state;
				}
				return state;
			}
		}

		/// <summary>
		/// ShowScrollBar: bar 0 horizontal, 1 vertical, 3 both.
		/// </summary>
		public static bool ShowScrollBarNative(IntPtr handle, int bar, int value, int show)
		{
			ScrollState state = GetScrollState(handle);
			if (bar == 0 || bar == 3)
				state.Shown[0] = show != 0;
			if (bar == 1 || bar == 3)
				state.Shown[1] = show != 0;
			return true;
		}

		public static bool FlatSbShowScrollBar(IntPtr handle, int bar, int value, int show)
		{
			return ShowScrollBarNative(handle, bar, value, show);
		}

		public static bool EnableScrollBarNative(IntPtr handle, int bar, int arrows)
		{
			// ESB_DISABLE_BOTH is 3.
			GetScrollState(handle).Enabled[bar != 0 ? 1 : 0] = arrows != 3;
			return true;
		}

		public static bool FlatSbEnableScrollBar(IntPtr handle, int bar, int arrows)
		{
			return EnableScrollBarNative(handle, bar, arrows);
		}

		/// <summary>
		/// The thumb position of the window's scroll bar in the given direction.
		/// </summary>
		public static int GetScrollInfoNative(IntPtr handle, int bar)
		{
			ScrollableControl control = GetControl(handle) as ScrollableControl;
			if (control == null)
				return 0;
			return bar != 0 ? -control.AutoScrollPosition.Y : -control.AutoScrollPosition.X;
		}

		public static int FlatSbGetScrollInfo(IntPtr handle, int bar)
		{
			return GetScrollInfoNative(handle, bar);
		}

		/// <summary>
		/// Non-zero while the scroll bar in the given direction is shown and enabled.
		/// </summary>
		public static int GetScrollFlagsNative(IntPtr handle, int bar)
		{
			ScrollState state = GetScrollState(handle);
			int index = bar != 0 ? 1 : 0;
			return state.Shown[index] && state.Enabled[index] ? 1 : 0;
		}

		public static int FlatSbGetScrollFlags(IntPtr handle, int bar)
		{
			return GetScrollFlagsNative(handle, bar);
		}

		public static bool InitializeFlatSB(IntPtr handle)
		{
			// Flat scroll bars are a comctl32 feature; windows keep their plain scroll bars.
			return false;
		}

		public static bool FlatSB_SetScrollProp(IntPtr handle, int property, IntPtr value, bool redraw)
		{
			return false;
		}

		public static bool UninitializeFlatSB(IntPtr handle)
		{
			return false;
		}

		/// <summary>
		/// SM_CYVSCROLL (20), SM_CXHSCROLL (21).
		/// </summary>
		public static int GetSystemMetrics(int index)
		{
			switch (index)
			{
			case 20:
				return SystemInformation.VerticalScrollBarArrowHeight;
			case 21:
				return SystemInformation.HorizontalScrollBarArrowWidth;
			case 2:
				return SystemInformation.VerticalScrollBarWidth;
			case 3:
				return SystemInformation.HorizontalScrollBarHeight;
			}
			return 0;
		}

		public static int GetDoubleClickTime()
		{
			return SystemInformation.DoubleClickTime;
		}

		private static MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>
		/// Runs the message through the control's window procedure.
		/// </summary>
		public static IntPtr SendMessage(IntPtr handle, int message, IntPtr wParam, IntPtr lParam)
		{
			Control control = GetControl(handle);
			if (control == null)
				return IntPtr.Zero;
			object[] args = { Message.Create(handle, message, wParam, lParam) };
			wndProc.Invoke(control, args);
			return ((Message)args[0]).Result;
		}

		public static bool PostMessage(IntPtr handle, int message, IntPtr wParam, IntPtr lParam)
		{
			Control control = GetControl(handle);
			if (control == null || !control.IsHandleCreated)
				return false;
			control.BeginInvoke(new MethodInvoker(delegate { SendMessage(handle, message, wParam, lParam); }));
			return true;
		}

		private class HookFilter : IMessageFilter
		{
			public HelpHookProc Proc;

			public bool PreFilterMessage(ref Message m)
			{
				// WH_MOUSE: mouse messages reach the hook with a MOUSEHOOKSTRUCT before the window.
				if (m.Msg < 0x200 || m.Msg > 0x20E)
					return false;
				HitTestData data = new HitTestData();
				data.Location = Control.MousePosition;
				data.WindowHandle = m.HWnd;
				IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(HitTestData)));
				try
				{
					Marshal.StructureToPtr(data, buffer, false);
					return Proc(0, new IntPtr(m.Msg), buffer) != IntPtr.Zero;
				}
				finally
				{
					Marshal.FreeHGlobal(buffer);
				}
			}
		}

		/// <summary>
		/// SetWindowsHookEx for the calling thread: a mouse hook (7) is served by a message filter;
		/// other hook kinds are not available and give no hook.
		/// </summary>
		public static IntPtr SetWindowsHookEx(int kind, HelpHookProc proc, IntPtr module, int thread)
		{
			if (kind != 7 || proc == null)
				return IntPtr.Zero;
			HookFilter filter = new HookFilter();
			filter.Proc = proc;
			Application.AddMessageFilter(filter);
			return Add(filter);
		}

		public static bool UnhookWindowsHookEx(IntPtr hook)
		{
			HookFilter filter = Get(hook) as HookFilter;
			if (filter == null)
				return false;
			Application.RemoveMessageFilter(filter);
			return DeleteObject(hook);
		}

		public static IntPtr CallNextHookEx(IntPtr hook, int code, IntPtr wParam, IntPtr lParam)
		{
			// The filters are independent, so there is no next hook to call.
			return IntPtr.Zero;
		}

		public static bool EnumChildWindows(IntPtr parent, ChildWindowCallback callback, IntPtr data)
		{
			Control control = GetControl(parent);
			if (control == null)
				return false;
			return EnumChildren(control, callback, data);
		}

		private static bool EnumChildren(Control control, ChildWindowCallback callback, IntPtr data)
		{
			foreach (Control child in control.Controls)
			{
				if (!callback(child.Handle, data) || !EnumChildren(child, callback, data))
					return false;
			}
			return true;
		}

		public static string GetWindowTextNative(IntPtr handle)
		{
			Control control = GetControl(handle);
			return control == null ? string.Empty : control.Text;
		}

		public static void SetWindowTextNative(IntPtr handle, string text)
		{
			Control control = GetControl(handle);
			if (control != null)
				control.Text = text;
		}

		/// <summary>
		/// The window class: the name of the control's type, "Button" for a ButtonBase.
		/// </summary>
		public static string GetClassNameNative(IntPtr handle)
		{
			Control control = GetControl(handle);
			if (control == null)
				return string.Empty;
			return control is ButtonBase ? "Button" : control.GetType().Name;
		}

		private static Type xplatUI = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");

		private static bool CallXplatUI(string name, params object[] args)
		{
			MethodInfo method = xplatUI == null ? null : xplatUI.GetMethod(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null)
				return false;
			method.Invoke(null, args);
			return true;
		}

		/// <summary>
		/// The caret calls go to the windowing layer of Mono's Windows Forms, which draws the caret.
		/// </summary>
		public static bool CreateCaret(IntPtr handle, IntPtr bitmap, int width, int height)
		{
			caretWindow = handle;
			return CallXplatUI("CreateCaret", handle, width, height);
		}

		public static bool ShowCaret(IntPtr handle)
		{
			return CallXplatUI("CaretVisible", handle == IntPtr.Zero ? caretWindow : handle, true);
		}

		public static bool DestroyCaret()
		{
			if (caretWindow == IntPtr.Zero)
				return false;
			IntPtr handle = caretWindow;
			caretWindow = IntPtr.Zero;
			return CallXplatUI("DestroyCaret", handle);
		}

		public static bool SetCaretPos(int x, int y)
		{
			return caretWindow != IntPtr.Zero && CallXplatUI("SetCaretPos", caretWindow, x, y);
		}

		public static IntPtr SetCursor(IntPtr cursor)
		{
			Cursor old = Cursor.Current;
			Cursor.Current = new Cursor(cursor);
			return old == null ? IntPtr.Zero : old.Handle;
		}

		public static void ScrollWindowNative(IntPtr handle, int dx, int dy, Rectangle rect)
		{
			Control control = GetControl(handle);
			if (control != null)
				control.Invalidate(rect);
		}

		/// <summary>
		/// True while the virtual key is down: mouse buttons 1, 2, 4, 5, 6 and Shift, Ctrl, Alt.
		/// </summary>
		public static bool GetKeyStateNative(int key)
		{
			switch (key)
			{
			case 1:
				return (Control.MouseButtons & MouseButtons.Left) != 0;
			case 2:
				return (Control.MouseButtons & MouseButtons.Right) != 0;
			case 4:
				return (Control.MouseButtons & MouseButtons.Middle) != 0;
			case 5:
				return (Control.MouseButtons & MouseButtons.XButton1) != 0;
			case 6:
				return (Control.MouseButtons & MouseButtons.XButton2) != 0;
			case 16:
				return (Control.ModifierKeys & Keys.Shift) != 0;
			case 17:
				return (Control.ModifierKeys & Keys.Control) != 0;
			case 18:
				return (Control.ModifierKeys & Keys.Alt) != 0;
			}
			return false;
		}

		public static bool MessageBeep(int type)
		{
			System.Media.SystemSounds.Beep.Play();
			return true;
		}

		public static bool Beep(int frequency, int duration)
		{
			try
			{
				Console.Beep(frequency, duration);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
