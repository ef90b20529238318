/*
 * Holds gutter display settings that work both detached and attached. Without a gutter each
 * property reads and writes its own field; with one, it reads from the GutterControl and writes
 * through to it while still recording the value in the field. Load copies the attached gutter's
 * current values into the fields. Attach stores a gutter and pushes every field into it through
 * the setters, so values set while detached carry over. Colors are kept as text and converted with
 * ColorCodec, and the accessors, not the property names, show which gutter member each setting
 * maps to.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	// -----------------------------------------------------------------------------

	internal class StyleSettings
	{
		/// <summary>
		/// Null while detached; every property accessor tests it before touching the gutter.
		/// </summary>
		private GutterControl gutter;
		private bool wordWrap;
		private int headerSize = EditorDefaults.SmallIconSize;
		/// <summary>
		/// Color fields hold ColorCodec text; their defaults are the Name of a predefined color.
		/// </summary>
		private string foregroundColor = EditorDefaults.ControlFaceColor.Name;
		private string borderColor = EditorDefaults.DisabledTextColor.Name;
		private float borderWidth = 1f;
		private bool visible = true;
		private bool clipText = true;
		private int marginLeft = EditorDefaults.SingleStep;
		private int marginTop = EditorDefaults.TabMultiplier;
		private int marginRight = EditorDefaults.TabMultiplier;
		private string fontName = Palette.WindowTextColor.Name;
		private string titleFont = Palette.WindowBackground.Name;
		private string labelFont = EditorDefaults.WarningHighlightColor.Name;
		private string valueFont = EditorDefaults.AddedTextColor.Name;
		/// <summary>
		/// Defaults to the alignment of the generic typographic string format.
		/// </summary>
		private StringAlignment alignment = StringFormat.GenericTypographic.Alignment;
		private RenderFlags borderStyle = EditorDefaults.ExpandFlagsValue;
		private int paddingX = EditorDefaults.HoverDelay;
		private int paddingY = EditorDefaults.EnterKeyCode;

		public StyleSettings()
			: base()
		{
		}

		public StyleSettings(GutterControl gutter)
			: this()
		{
			this.gutter = gutter;
		}

		/// <summary>
		/// Does nothing without a gutter. Each getter reads from the gutter here, so the fields end
		/// up mirroring it, which matters because an attached getter ignores its field and the
		/// field can lag behind changes made on the gutter directly.
		/// </summary>
		public virtual void Load()
		{
			if (gutter == null)
				return;

			this.headerSize = this.HeaderSize;
			this.foregroundColor = this.ForegroundColor;
			this.borderColor = this.BorderColor;
			this.borderWidth = this.BorderWidth;
			this.visible = this.Visible;
			this.marginLeft = this.MarginLeft;
			this.marginTop = this.MarginTop;
			this.marginRight = this.MarginRight;
			this.fontName = this.FontName;
			this.titleFont = this.TitleFont;
			this.alignment = this.Alignment;
			this.borderStyle = this.BorderStyle;
			this.paddingX = this.PaddingX;
			this.paddingY = this.PaddingY;
			this.wordWrap = this.WordWrap;
			this.clipText = this.ClipText;
			this.labelFont = this.LabelFont;
			this.valueFont = this.ValueFont;
		}

		/// <summary>
		/// The gutter is stored before the setters run, so each setter forwards its field to it.
		/// With null, the setters only store the fields again.
		/// </summary>
		public virtual void Attach(GutterControl gutter)
		{

			this.gutter = gutter;
			this.HeaderSize = this.headerSize;
			this.ForegroundColor = this.foregroundColor;
			this.BorderColor = this.borderColor;
			this.BorderWidth = this.borderWidth;
			this.Visible = this.visible;
			this.MarginLeft = this.marginLeft;
			this.MarginTop = this.marginTop;
			this.MarginRight = this.marginRight;
			this.FontName = this.fontName;
			this.TitleFont = this.titleFont;
			this.Alignment = this.alignment;
			this.BorderStyle = this.borderStyle;
			this.PaddingX = this.paddingX;
			this.PaddingY = this.paddingY;
			this.WordWrap = this.wordWrap;
			this.ClipText = this.clipText;
			this.LabelFont = this.labelFont;
			this.ValueFont = this.valueFont;
		}

		/// <summary>
		/// Maps to the gutter's padding.
		/// </summary>
		public int HeaderSize
		{
			get
			{
				if (this.gutter == null)
					return this.headerSize;
				else
					return this.gutter.GetPadding();
			}
			set
			{
				this.headerSize = value;
				if (this.gutter != null)
					this.gutter.SetPadding(value);
			}
		}

		/// <summary>
		/// Maps to the gutter background brush's color, and only when that brush is a SolidBrush.
		/// Otherwise the getter returns an empty string and the setter only stores the field; the
		/// brush's color changes in place and the brush is not replaced.
		/// </summary>
		public string ForegroundColor
		{
			get
			{
				if (this.gutter == null)
					return this.foregroundColor;
				if (!(this.gutter.GetBackBrush() is System.Drawing.SolidBrush))
					return string.Empty;
				return ColorCodec.ToText(((System.Drawing.SolidBrush)this.gutter.GetBackBrush()).Color);
			}
			set
			{
				this.foregroundColor = value;
				if (this.gutter != null && this.gutter.GetBackBrush() is System.Drawing.SolidBrush)
					((System.Drawing.SolidBrush)this.gutter.GetBackBrush()).Color = ColorCodec.FromText(value);
			}
		}

		/// <summary>
		/// Maps to the border pen's color, changed on the pen object the gutter returns.
		/// </summary>
		public string BorderColor
		{
			get
			{
				if (this.gutter == null)
					return this.borderColor;
				return ColorCodec.ToText(this.gutter.GetBorderPen().Color);
			}
			set
			{
				this.borderColor = value;
				if (this.gutter != null)
					this.gutter.GetBorderPen().Color = ColorCodec.FromText(value);
			}
		}

		/// <summary>
		/// Maps to the width of the same border pen.
		/// </summary>
		public float BorderWidth
		{
			get
			{
				if (this.gutter == null)
					return this.borderWidth;
				return this.gutter.GetBorderPen().Width;
			}
			set
			{
				this.borderWidth = value;
				if (this.gutter != null)
					this.gutter.GetBorderPen().Width = value;
			}
		}

		/// <summary>
		/// Maps to whether the gutter shows line numbers.
		/// </summary>
		public bool Visible
		{
			get
			{
				if (this.gutter == null)
					return this.visible;
				return this.gutter.GetShowLineNumbers();
			}
			set
			{
				this.visible = value;
				if (this.gutter != null)
					this.gutter.SetShowLineNumbers(value);
			}
		}

		/// <summary>
		/// Maps to the gutter's start line.
		/// </summary>
		public int MarginLeft
		{
			get
			{
				if (this.gutter == null)
					return this.marginLeft;
				return this.gutter.GetStartLine();
			}
			set
			{
				this.marginLeft = value;
				if (this.gutter != null)
					this.gutter.SetStartLine(value);
			}
		}

		/// <summary>
		/// Maps to the gutter's left margin width.
		/// </summary>
		public int MarginTop
		{
			get
			{
				if (this.gutter == null)
					return this.marginTop;
				return this.gutter.GetLeftMarginWidth();
			}
			set
			{
				this.marginTop = value;
				if (this.gutter != null)
					this.gutter.SetLeftMarginWidth(value);
			}
		}

		/// <summary>
		/// Maps to the gutter's right margin width.
		/// </summary>
		public int MarginRight
		{
			get
			{
				if (this.gutter == null)
					return this.marginRight;
				return this.gutter.GetRightMarginWidth();
			}
			set
			{
				this.marginRight = value;
				if (this.gutter != null)
					this.gutter.SetRightMarginWidth(value);
			}
		}

		/// <summary>
		/// Maps to the gutter's separator color, stored as ColorCodec text.
		/// </summary>
		public string FontName
		{
			get
			{
				if (this.gutter == null)
					return this.fontName;
				return ColorCodec.ToText(this.gutter.GetSeparatorColor());
			}
			set
			{
				this.fontName = value;
				if (this.gutter != null)
					this.gutter.SetSeparatorColor(ColorCodec.FromText(value));
			}
		}

		/// <summary>
		/// Maps to the gutter's line number color.
		/// </summary>
		public string TitleFont
		{
			get
			{
				if (this.gutter == null)
					return this.titleFont;
				return ColorCodec.ToText(this.gutter.GetNumberColor());
			}
			set
			{
				this.titleFont = value;
				if (this.gutter != null)
					this.gutter.SetNumberColor(ColorCodec.FromText(value));
			}
		}

		/// <summary>
		/// Maps to the gutter's line number alignment.
		/// </summary>
		public StringAlignment Alignment
		{
			get
			{
				if (this.gutter == null)
					return this.alignment;
				return this.gutter.GetLineNumberAlignment();
			}
			set
			{
				this.alignment = value;
				if (this.gutter != null)
					this.gutter.SetLineNumberAlignment(value);
			}
		}

		/// <summary>
		/// Maps to the gutter's option flags.
		/// </summary>
		public RenderFlags BorderStyle
		{
			get
			{
				if (this.gutter == null)
					return this.borderStyle;
				return this.gutter.GetOptions();
			}
			set
			{
				this.borderStyle = value;
				if (this.gutter != null)
					this.gutter.SetOptions(value);
			}
		}

		/// <summary>
		/// Maps to the gutter's default image index.
		/// </summary>
		public int PaddingX
		{
			get
			{
				if (this.gutter == null)
					return this.paddingX;
				return this.gutter.GetDefaultImageIndex();
			}
			set
			{
				this.paddingX = value;
				if (this.gutter != null)
					this.gutter.SetDefaultImageIndex(value);
			}
		}

		/// <summary>
		/// Maps to the gutter's marker image index.
		/// </summary>
		public int PaddingY
		{
			get
			{
				if (this.gutter == null)
					return this.paddingY;
				return this.gutter.GetMarkerImageIndex();
			}
			set
			{
				this.paddingY = value;
				if (this.gutter != null)
					this.gutter.SetMarkerImageIndex(value);
			}
		}

		/// <summary>
		/// Maps to whether the gutter highlights the current line.
		/// </summary>
		public bool WordWrap
		{
			get
			{
				if (this.gutter == null)
					return this.wordWrap;
				return this.gutter.IsHighlightCurrentLine();
			}
			set
			{
				this.wordWrap = value;
				if (this.gutter != null)
					this.gutter.SetHighlightCurrentLine(value);
			}
		}

		/// <summary>
		/// Maps to whether the gutter draws its background.
		/// </summary>
		public bool ClipText
		{
			get
			{
				if (this.gutter == null)
					return this.clipText;
				return this.gutter.GetDrawsBackground();
			}
			set
			{
				this.clipText = value;
				if (this.gutter != null)
					this.gutter.SetDrawsBackground(value);
			}
		}

		/// <summary>
		/// Maps to the gutter's fold line color.
		/// </summary>
		public string LabelFont
		{
			get
			{
				if (this.gutter == null)
					return this.labelFont;
				return ColorCodec.ToText(this.gutter.GetFoldLineColor());
			}
			set
			{
				this.labelFont = value;
				if (this.gutter != null)
					this.gutter.SetFoldLineColor(ColorCodec.FromText(value));
			}
		}

		/// <summary>
		/// Maps to the gutter's fold background color.
		/// </summary>
		public string ValueFont
		{
			get
			{
				if (this.gutter == null)
					return this.valueFont;
				return ColorCodec.ToText(this.gutter.GetFoldBackgroundColor());
			}
			set
			{
				this.valueFont = value;
				if (this.gutter != null)
					this.gutter.SetFoldBackgroundColor(ColorCodec.FromText(value));
			}
		}
	}
}
