/*
 * Shows a drop-down that lists a "none" entry followed by the names of the Color properties on
 * Color and on SystemColors, and draws each entry as a colour swatch with its name beside it. The
 * list is filled once, at construction, and the control then selects entry 0. GetColorFromIndex
 * turns an item's text back into a Color, which feeds both the drawing and GetSelectedColor.
 * SetSelectedColor goes the other way and finds the first item whose text matches a colour's name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

namespace VelneNo.Common
{
	[ToolboxBitmap(typeof(ColorComboBox), "Common.Images.ColorBox.bmp")]
	internal class ColorComboBox : ComboBox
	{
		/// <summary>
		/// Upper bound on the swatch's width in pixels, before a 2-pixel inset on each side.
		/// </summary>
		private const int DEFAULT_SWATCH_WIDTH = 28;

		private System.ComponentModel.Container components;    
		/// <summary>
		/// Text brush for unselected, enabled items; it is rebuilt from ForeColor whenever that
		/// colour changes.
		/// </summary>
		private Brush textBrush;

		/// <summary>
		/// Adding the control to the container lets that container dispose it along with its other
		/// components.
		/// </summary>
		public ColorComboBox(IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
			InitializeForm();
			InitializeComponent();
		}

		public ColorComboBox()
		{
			InitializeForm();
			InitializeComponent();
		}

		void InitializeForm()
		{
			textBrush = new SolidBrush(ForeColor);
			DropDownStyle = ComboBoxStyle.DropDown;
			DrawMode = DrawMode.OwnerDrawFixed;
			AddColorValues();
			// Selects the "none" entry, which AddColorValues has just placed at index 0.
			SelectedIndex =  0;
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// Index 0 always holds the "none" text, so every colour name sits at index 1 or above.
		/// Reflection picks up every public property whose type is Color, first on Color and then
		/// on SystemColors, in the order GetProperties returns them.
		/// </summary>
		void AddColorValues()
		{
			Items.Add(LocalizedStrings.NoneOptionText);
			Type t = typeof(Color);

			PropertyInfo[] properties = t.GetProperties();
			for(int i = 0; i < properties.Length; i++)
			{
				if(properties[i].PropertyType == typeof(Color))
				{
					Items.Add(properties[i].Name);
				}
			}

			t = typeof(SystemColors);

			properties = t.GetProperties();
			for(int i = 0; i < properties.Length; i++)
			{
				if(properties[i].PropertyType == typeof(Color))
				{
					Items.Add(properties[i].Name);
				}
			}
		}

		/// <summary>
		/// Index 0 (the "none" entry) and any out-of-range index give Color.Empty. Any other index
		/// gives the colour named by that item's text.
		/// </summary>
		Color GetColorFromIndex(int index)
		{
			if(index > 0 && index < Items.Count)
			{
				return Color.FromName(Items[index].ToString());
			}

			return Color.Empty;
		}

		protected override void OnForeColorChanged(EventArgs evtArgs)
		{
			base.OnForeColorChanged(evtArgs);
			this.textBrush = new SolidBrush(ForeColor);
		}

		protected override void OnDrawItem(DrawItemEventArgs diEvent)
		{
			if(diEvent.Index < 0 || diEvent.Index >= Items.Count)
			{
				return;
			}

			diEvent.DrawBackground();

			bool bDisabled = ((diEvent.State & DrawItemState.Disabled) != 0);
			bool bFocused = ((diEvent.State & DrawItemState.Focus) != 0) && ((diEvent.State & DrawItemState.NoFocusRect) == 0);
			bool bSelected = ((diEvent.State & DrawItemState.Selected) != 0);

			if(bFocused)
				diEvent.DrawFocusRectangle();

			Brush brColor = new SolidBrush(GetColorFromIndex(diEvent.Index));
			try
			{
				string strColor = (diEvent.Index != 0) ? GetColorFromIndex(diEvent.Index).Name : LocalizedStrings.NoneOptionText;
				// For 100x16 bounds at (0,0), the swatch starts as (0,0,28,16) and is inset to
				// (2,2,24,12), so its Right is 26. The text then starts at x=27 and is 100-26-1=73
				// wide.
				Rectangle rSwatch = new Rectangle(diEvent.Bounds.Left, diEvent.Bounds.Top, Math.Min(diEvent.Bounds.Width, DEFAULT_SWATCH_WIDTH), diEvent.Bounds.Height);
				rSwatch.Inflate(-2, -2);
				int textOffset = rSwatch.Right + 1;
				Rectangle rText = new Rectangle(textOffset, diEvent.Bounds.Top, diEvent.Bounds.Width - rSwatch.Right - 1, diEvent.Bounds.Height);

				// The whole row is highlighted only when the state is exactly HotLight, with no
				// other flags set.
				if(diEvent.State == DrawItemState.HotLight)
				{
					diEvent.Graphics.FillRectangle(SystemBrushes.Highlight, diEvent.Bounds);
				}

				diEvent.Graphics.FillRectangle(brColor, rSwatch);
				diEvent.Graphics.DrawRectangle(Pens.Black, rSwatch);

				Brush brTextBrush = textBrush;
				// Disabled takes precedence over selected when choosing the text colour.
				if(bDisabled)
					brTextBrush = Brushes.Gray;
				else if(bSelected)
					brTextBrush = SystemBrushes.HighlightText;

				diEvent.Graphics.DrawString(strColor, Font, brTextBrush, (RectangleF)rText);
			}
			finally
			{
				brColor.Dispose();
			}
		}

		public ComboBox.ObjectCollection GetItems()
		{
			return Items;
		}

		public String GetText()
		{
			return base.Text;
		}

		public Color GetSelectedColor()
		{
			// With no selected item (for example, while typed text matches no entry), the result
			// is Color.Empty.
			return SelectedItem == null ? Color.Empty : GetColorFromIndex(SelectedIndex);
		}

		public void SetSelectedColor(Color value)
		{
			// Color.Empty maps back to the "none" entry at index 0.
			if(value == Color.Empty)
			{
				SelectedIndex = 0;
				return;
			}

			// The name comparison ignores case and stops at the first match. A colour whose name
			// matches no item leaves the current selection unchanged.
			for(int i = 0; i < Items.Count; i++)
			{
				if(String.Compare(value.Name, Items[i].ToString(), true) == 0)
				{
					SelectedIndex = i;
					return;
				}
			}
		}
	}
}
