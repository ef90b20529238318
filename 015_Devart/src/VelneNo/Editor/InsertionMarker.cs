/*
 * Clears a rectangle and paints a marker strip along one of its edges, and keeps a thickness value
 * that is saved when the marker is activated and put back when it is hidden.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using VelneNo.Syntax;
using VelneNo.Common;
using VelneNo.Editor;
namespace VelneNo.Editor
{
    internal class InsertionMarker
    {
		private int thickness;
		/// <summary>
		/// Copy of thickness taken when IsActive changes to true; Hide writes it back.
		/// </summary>
		private int savedThickness;
		private bool active;
		private SortOrder edge;
		public InsertionMarker()
		{
		}
		public InsertionMarker(SortOrder edge, int thickness)
			: this()
		{
			this.edge = edge;
			this.thickness = thickness;
		}
		/// <summary>
		/// Restores thickness through the Thickness setter, so a negative saved value becomes 0,
		/// and clears active directly instead of going through IsActive.
		/// </summary>
		public void Hide()
		{
			this.Thickness = this.savedThickness;
			this.active = false;
		}
		/// <summary>
		/// The strip is EditorDefaults.RulerPaddingX wide. Horizontal puts it at the bottom for
		/// Ascending and at the top otherwise; vertical puts it at the right for Ascending and at
		/// the left otherwise. Each brush is disposed right after it fills.
		/// </summary>
		public void Draw(Graphics graphics, Rectangle bounds, bool horizontal, Color backColor, Color markerColor)
		{
			Brush brush = new SolidBrush(backColor);
			graphics.FillRectangle(brush, bounds);
			brush.Dispose();
			Rectangle marker;
			if (horizontal)
			{
				if (this.edge == SortOrder.Ascending)
					marker = new Rectangle(bounds.Left, bounds.Bottom - EditorDefaults.RulerPaddingX, bounds.Width, EditorDefaults.RulerPaddingX);
				else
					marker = new Rectangle(bounds.Left, bounds.Top, bounds.Width, EditorDefaults.RulerPaddingX);
			}
			else if (this.edge == SortOrder.Ascending)
				marker = new Rectangle(bounds.Right - EditorDefaults.RulerPaddingX, bounds.Top, EditorDefaults.RulerPaddingX, bounds.Height);
			else
				marker = new Rectangle(bounds.Left, bounds.Top, EditorDefaults.RulerPaddingX, bounds.Height);
			brush = new SolidBrush(markerColor);
			graphics.FillRectangle(brush, marker);
			brush.Dispose();
		}
		/// <summary>
		/// Negative values are clamped, so setting -3 stores 0.
		/// </summary>
		public int Thickness
		{
			get
			{
				return this.thickness;
			}
			set
			{
				this.thickness = Math.Max(value, 0);
			}
		}
		/// <summary>
		/// Only a change from false to true saves the thickness. Setting the current value again
		/// does nothing, so repeated activation keeps the first saved value.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return this.active;
			}
			set
			{
				if (this.active != value)
				{
					this.active = value;
					if (value)
						this.savedThickness = this.thickness;
				}
			}
		}
		public SortOrder Edge
		{
			get
			{
				return this.edge;
			}
			set
			{
				this.edge = value;
			}
		}
	}
}
