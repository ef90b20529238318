using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VelneNo.Common
{
	/// <summary>
	/// Small raised box placed beside a scroll bar (the split box): it shows image TopMargin of
	/// Images, placed by ImageAlign, and is dragged to split the view.
	/// </summary>
	[ToolboxItem(false)]
	internal class SplitterControl : Control
	{
		private ImageList images;
		private int imageIndex = -1;
		private TextAlignment imageAlign = TextAlignment.Center;

		public SplitterControl()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.Selectable, false);
		}

		public ImageList Images
		{
			get { return images; }
			set { images = value; Invalidate(); }
		}

		/// <summary>
		/// Index of the image shown; -1 shows none.
		/// </summary>
		public int TopMargin
		{
			get { return imageIndex; }
			set { imageIndex = value; Invalidate(); }
		}

		public TextAlignment ImageAlign
		{
			get { return imageAlign; }
			set { imageAlign = value; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle r = ClientRectangle;
			ControlPaint.DrawButton(e.Graphics, r, ButtonState.Normal);
			if (images == null || imageIndex < 0 || imageIndex >= images.Images.Count || imageAlign == TextAlignment.None)
				return;
			Size size = images.ImageSize;
			int x, y;
			bool wide = r.Width >= r.Height;
			switch (imageAlign)
			{
				case TextAlignment.Near:
					x = wide ? r.Left + 2 : r.Left + (r.Width - size.Width) / 2;
					y = wide ? r.Top + (r.Height - size.Height) / 2 : r.Top + 2;
					break;
				case TextAlignment.Far:
					x = wide ? r.Right - size.Width - 2 : r.Left + (r.Width - size.Width) / 2;
					y = wide ? r.Top + (r.Height - size.Height) / 2 : r.Bottom - size.Height - 2;
					break;
				default:
					x = r.Left + (r.Width - size.Width) / 2;
					y = r.Top + (r.Height - size.Height) / 2;
					break;
			}
			images.Draw(e.Graphics, x, y, imageIndex);
		}
	}
}
