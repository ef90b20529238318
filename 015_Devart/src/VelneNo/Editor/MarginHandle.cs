using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;

namespace VelneNo.Editor
{
	/// <summary>
	/// Header or footer band of a printed page: a left (Name), centre (Title) and right (Label)
	/// text in one font and colour, drawn in the margin above or below the page body at an offset
	/// (Position). "{0}" in a text stands for the page number and "{1}" for the page count. Nodes
	/// added with AddChild are drawn in the same band after this one.
	/// </summary>
	internal class MarginHandle : ILayoutNode
	{
		private IPrintLayout owner;
		private ArrayList children = new ArrayList();
		private string name = string.Empty;
		private string title = string.Empty;
		private string label = string.Empty;
		private Font font = new Font(FontFamily.GenericSansSerif, 8f);
		private Color color = Color.Black;
		private Point position = new Point(0, 4);
		private bool visible = true;
		private bool enabled = true;
		private Size size;
		private bool measured;

		public MarginHandle(IPrintLayout owner)
		{
			this.owner = owner;
		}

		public Point GetOffset()
		{
			return position;
		}

		/// <summary>
		/// Height of one line of the font; width of the three texts side by side.
		/// </summary>
		public Size GetSize()
		{
			if (!measured)
				Measure();
			return size;
		}

		public void AddChild(ILayoutNode child)
		{
			if (child != null && child != this)
			{
				children.Add(child);
				Invalidate();
			}
		}

		public int get_ChildCount()
		{
			return children.Count;
		}

		public int get_Depth()
		{
			int depth = 0;
			foreach (ILayoutNode child in children)
				depth = Math.Max(depth, child.get_Depth());
			return depth + 1;
		}

		public void Measure()
		{
			int width = 0;
			foreach (string text in new string[] { name, title, label })
				if (text.Length > 0)
					width += TextRenderer.MeasureText(text, font).Width;
			size = new Size(width, font.Height);
			measured = true;
		}

		public void Arrange()
		{
			foreach (ILayoutNode child in children)
				child.Arrange();
			Measure();
		}

		public void Invalidate()
		{
			measured = false;
		}

		public void Update()
		{
			if (!measured)
				Measure();
		}

		public void Layout()
		{
			Invalidate();
			Arrange();
		}

		private static string Expand(string text, int page, int pageCount)
		{
			return text.Replace("{0}", (page + 1).ToString()).Replace("{1}", pageCount.ToString());
		}

		/// <summary>
		/// Draws the band into bounds for the given page; selected frames it, as on the page
		/// setup preview. Nothing is drawn while the band is hidden or disabled.
		/// </summary>
		public void DrawBox(IGraphicsContext context, Rectangle bounds, int page, int pageCount, bool selected)
		{
			if (!visible || !enabled)
				return;
			// The texts are drawn with System.Drawing: the renderer gives up the device context for it
			// (with its scale on the Graphics) and takes it back after.
			GdiRenderer renderer = (GdiRenderer)context;
			Graphics g = renderer.DetachGraphics();
			try
			{
				using (Brush brush = new SolidBrush(color))
				{
					StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
					format.LineAlignment = StringAlignment.Center;
					format.Alignment = StringAlignment.Near;
					g.DrawString(Expand(name, page, pageCount), font, brush, bounds, format);
					format.Alignment = StringAlignment.Center;
					g.DrawString(Expand(title, page, pageCount), font, brush, bounds, format);
					format.Alignment = StringAlignment.Far;
					g.DrawString(Expand(label, page, pageCount), font, brush, bounds, format);
				}
				if (selected)
					using (Pen pen = new Pen(color) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot })
						g.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
			}
			finally
			{
				renderer.AttachGraphics(g);
			}
			foreach (ILayoutNode child in children)
				child.DrawBox(context, bounds, page, pageCount, false);
		}

		public string get_Name() { return name; }
		public void set_Name(string value) { name = value ?? string.Empty; Invalidate(); }
		public string get_Title() { return title; }
		public void set_Title(string value) { title = value ?? string.Empty; Invalidate(); }
		public string get_Label() { return label; }
		public void set_Label(string value) { label = value ?? string.Empty; Invalidate(); }
		public Font get_Font() { return font; }
		public void set_Font(Font value) { font = value; Invalidate(); }
		public Color get_Color() { return color; }
		public void set_Color(Color value) { color = value; }
		public Point get_Position() { return position; }
		public void set_Position(Point value) { position = value; }
		public bool get_IsVisible() { return visible; }
		public void set_IsVisible(bool value) { visible = value; }
		public bool get_IsEnabled() { return enabled; }
		public void set_IsEnabled(bool value) { enabled = value; }
	}
}
