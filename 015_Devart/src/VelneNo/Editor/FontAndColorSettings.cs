/*
 * Keeps the editor's font, display and syntax-colour settings in private fields and mirrors them
 * onto an EditorSettingsDialog when one is bound. Each property reads from the dialog while one is
 * bound and from its cached field otherwise, and most setters store the value and also forward it
 * to the dialog. Load pulls the dialog's current state back into the fields, and Attach binds a
 * dialog and pushes every cached value into it, so a settings object can be filled while detached
 * and shown later. SyntaxScheme2 groups a named list of SyntaxStyle entries with a base font,
 * finds styles by name and can deep-copy itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using VelneNo.Common;
using VelneNo.Editor.Dialogs;
using VelneNo.Syntax;

//		Note:
//		
//		Field default values must be equal global default values !!!
//

namespace VelneNo.Editor
{
	/// <summary>
	/// Summary description for FontAndColorSettings.
	/// </summary>
	internal partial class FontAndColorSettings
	{
        // type
        private Font				font;
        /// <summary>
        /// The font is kept as three parts so that Attach can build a new Font from them; the
        /// constructor sets them to 10-point regular generic monospace.
        /// </summary>
        private string				fontFamily;
        private float				fontSize;
        private FontStyle			fontStyle;
        /// <summary>
        /// These flag defaults come from EditorDefaults, and the header note requires every
        /// initialiser here to match the global default values.
        /// </summary>
        private DrawOptions			wrapMode = EditorDefaults.ViewModeFlagsValue;
        private RichTextBoxScrollBars scrollBars = RichTextBoxScrollBars.Both;
        private ExportOptions		indentMode = EditorDefaults.CharacterKindFlagsValue;
        private RenderFlags			bracketMode = EditorDefaults.ExpandFlagsValue;
        private EditFlags			highlightMode = EditorDefaults.BracketFlagsValue;
        private bool				showLineNumbers = true;
        private bool				showIndentGuides = true;
        private bool				showSpaces = true;
        private bool				autoIndent;
        private bool				highlightCurrentLine;
        private bool				showWhitespace;
        private int					tabWidth = EditorDefaults.SmallIconSize;
        private int					indentWidth = EditorDefaults.DefaultRulerPosition;
        private int					caretWidth;
        /// <summary>
        /// Unlike the arrays below, the colour codes start with one entry rather than empty.
        /// </summary>
        private int[]				colorCodes = new int[] { EditorDefaults.DefaultTabCount };
        /// <summary>
        /// The arrays start empty rather than null, so that Attach can push them before Load has
        /// run and the SyntaxSchemes setter can read their Length.
        /// </summary>
        private SyntaxStyle[]		syntaxStyles = new SyntaxStyle[0];
        private SyntaxScheme2[]		syntaxSchemes = new SyntaxScheme2[0];
        private string[]			keywords = new string[0];
        private FontOption[]		fontOptions = new FontOption[0];

		/// <summary>
		/// The family name is set in code because the generic monospace name is only known at run
		/// time; while no dialog is bound, the properties return these fields.
		/// </summary>
		public FontAndColorSettings()
		{
            fontFamily = System.Drawing.FontFamily.GenericMonospace.Name;
            fontSize = 10;
            fontStyle = FontStyle.Regular;
		}

		/// <summary>
		/// Only stores the dialog and pushes nothing into it, so the dialog keeps its own values
		/// until Attach is called.
		/// </summary>
		public FontAndColorSettings( EditorSettingsDialog dialog ) : this()
		{
            this.dialog = dialog;
		}

        #region Interface

        /// <summary>
        /// Each property read here goes to the dialog because it is non-null, so every cached field
        /// ends up holding the dialog's current value; the three font parts are taken from the
        /// dialog's font. While detached it returns at once, since the properties would only return
        /// the fields themselves.
        /// </summary>
        public virtual void Load()
        {
            if( dialog == null )
                return;

            fontFamily = Font.Name;
            fontSize = Font.Size;
            fontStyle = Font.Style;
            wrapMode = WrapMode;
            scrollBars = ScrollBars;
            indentMode = IndentMode;
            bracketMode = BracketMode;
            highlightMode = HighlightMode;
            showLineNumbers = ShowLineNumbers;
            showIndentGuides = ShowIndentGuides;
            showSpaces = ShowSpaces;
            autoIndent = AutoIndent;
            highlightCurrentLine = HighlightCurrentLine;
            showWhitespace = ShowWhitespace;
            tabWidth = TabWidth;
            indentWidth = IndentWidth;
            colorCodes = ColorCodes;
            syntaxSchemes = SyntaxSchemes;
            syntaxStyles = SyntaxStyles;
            caretWidth = CaretWidth;
            keywords = Keywords;
            fontOptions = FontOptions;
        }	

        /// <summary>
        /// The dialog is bound first so that each following property set both updates its field and
        /// forwards the value. The font sent to the dialog is built new from fontFamily, fontSize
        /// and fontStyle, so a FontFamily, FontSize or FontStyle set while detached reaches the
        /// dialog only here.
        /// </summary>
        public virtual void Attach( EditorSettingsDialog dialog )
        {
            this.dialog = dialog;

            WrapMode = wrapMode;
            ScrollBars = scrollBars;
            IndentMode = indentMode;
            BracketMode = bracketMode;
            HighlightMode = highlightMode;
            ShowLineNumbers = showLineNumbers;
            ShowIndentGuides = showIndentGuides;
            ShowSpaces = showSpaces;
            AutoIndent = autoIndent;
            HighlightCurrentLine = highlightCurrentLine;
            ShowWhitespace = showWhitespace;
            TabWidth = tabWidth;
            IndentWidth = indentWidth;
            ColorCodes = colorCodes;
            SyntaxStyles = syntaxStyles;
            SyntaxSchemes = syntaxSchemes;
            Font = new Font( fontFamily, fontSize, fontStyle );
            CaretWidth = caretWidth;
            Keywords = keywords;
            FontOptions = fontOptions;
            SyntaxSchemes = syntaxSchemes;
        }

		#endregion 

		#region Properties

		// 1 -----------------------------------------------------------------
		//
		public Font Font
		{
			// While bound, the dialog's font is returned instead of the font field, which only
			// this property's setter assigns.
			get 
			{
				if( dialog == null )
					return font;
				else
					return dialog.Bookmarks();
			}
			// The field is updated even while bound, so the value stays available after the dialog
			// is released.
			set
			{
				font = value;
				if( dialog != null )
					dialog.BaseFont(value);
			}
		}

		// 2 -----------------------------------------------------------------
		//
		public string FontFamily
		{
			// While bound, the family comes from the dialog's font; the setter only changes the
			// cached part, which Attach then uses to build the Font.
			get 
			{
				if( dialog == null )
					return fontFamily;
				else
					return dialog.Bookmarks().Name;
			}
			set { fontFamily = value; }
		}

		// 3 -----------------------------------------------------------------
		//
		public float FontSize
		{
			get 
			{
				if( dialog == null )
					return fontSize;
				else
					return dialog.Bookmarks().Size;
			}
			set { fontSize = value; }
		}

		// 4 -----------------------------------------------------------------
		//
		public FontStyle FontStyle
		{
			get 
			{
				if( dialog == null )
					return fontStyle;
				else
					return dialog.Bookmarks().Style;
			}
			set { fontStyle = value; }
		}

		// 5 -----------------------------------------------------------------
		//
		public DrawOptions WrapMode
		{
			get 
			{
				if( dialog == null )
					return wrapMode;
				else
					return dialog.Breakpoints();
			}
			set
			{
				wrapMode = value;
				if( dialog != null )
					dialog.Style(value);
			}
		}

		// 6 -----------------------------------------------------------------
		//
		public RichTextBoxScrollBars ScrollBars
		{
			get 
			{
				if( dialog == null )
					return scrollBars;
				else
					return dialog.Margins();
			}
			set
			{
				scrollBars = value;
				if( dialog != null )
					dialog.ScrollBars(value);
			}
		}

		// 7 -----------------------------------------------------------------
		//
		public ExportOptions IndentMode
		{
			get 
			{
				if( dialog == null )
					return indentMode;
				else
					return dialog.ExportSettings();
			}
			set
			{
				indentMode = value;
				if( dialog != null )
					dialog.Bookmarks(value);
			}
		}

		// 8 -----------------------------------------------------------------
		//
		public RenderFlags BracketMode
		{
			get 
			{
				if( dialog == null )
					return bracketMode;
				else
					return dialog.ShowLineNumbers();
			}
			set
			{
				bracketMode = value;
				if( dialog != null )
					dialog.Breakpoints(value);
			}
		}

		// 9 -----------------------------------------------------------------
		//
		public EditFlags HighlightMode
		{
			get 
			{
				if( dialog == null )
					return highlightMode;
				else
					return dialog.AutoIndent();
			}
			set
			{
				highlightMode = value;
				if( dialog != null )
					dialog.Ruler(value);
			}
		}

		// 10 ----------------------------------------------------------------
		//
		public bool ShowLineNumbers
		{
			get 
			{
				if( dialog == null )
					return showLineNumbers;
				else
					return dialog.HighlightLine();
			}
			set
			{
				showLineNumbers = value;
				if( dialog != null )
					dialog.ShowLineNumbers(value);
			}
		}

		// 11 ----------------------------------------------------------------
		//
		public bool ShowIndentGuides
		{
			get 
			{
				if( dialog == null )
					return showIndentGuides;
				else
					return dialog.IndentSize();
			}
			set
			{
				showIndentGuides = value;
				if( dialog != null )
					dialog.SetShowTabs(value);
			}
		}

		// 12 ----------------------------------------------------------------
		//
		public bool ShowSpaces
		{
			get 
			{
				if( dialog == null )
					return showSpaces;
				else
					return dialog.Keywords();
			}
			set
			{
				showSpaces = value;
				if( dialog != null )
					dialog.ShowEndOfLine(value);
			}
		}

		// 13 ----------------------------------------------------------------
		//
		public bool AutoIndent
		{
			get 
			{
				if( dialog == null )
					return autoIndent;
				else
					return dialog.ShowTabs();
			}
			set
			{
				autoIndent = value;
				if( dialog != null )
					dialog.AutoIndent(value);
			}
		}

		// 14 ----------------------------------------------------------------
		//
		public bool HighlightCurrentLine
		{
			get 
			{
				if( dialog == null )
					return highlightCurrentLine;
				else
					return dialog.ShowEndOfLine();
			}
			set
			{
				highlightCurrentLine = value;
				if( dialog != null )
					dialog.HighlightLine(value);
			}
		}

		// 15 ----------------------------------------------------------------
		//
		public bool ShowWhitespace
		{
			get 
			{
				if( dialog == null )
					return showWhitespace;
				else
					return dialog.TabSize();
			}
			set
			{
				showWhitespace = value;
				if( dialog != null )
					dialog.ShowWhitespace(value);
			}
		}

		// 16 ----------------------------------------------------------------
		//
		public int TabWidth
		{
			get 
			{
				if( dialog == null )
					return tabWidth;
				else
					return dialog.Comments();
			}
			set
			{
				tabWidth = value;
				if( dialog != null )
					dialog.TabSize(value);
			}
		}

		// 17 ----------------------------------------------------------------
		//
		public int IndentWidth
		{
			get 
			{
				if( dialog == null )
					return indentWidth;
				else
					return dialog.Regions();
			}
			set
			{
				indentWidth = value;
				if( dialog != null )
					dialog.IndentSize(value);
			}
		}

		// 18 ----------------------------------------------------------------
		//
		public int[] ColorCodes
		{
			get 
			{
				if( dialog == null )
					return colorCodes;
				else
					return dialog.Margins2();
			}
			set
			{
				colorCodes = value;
				if( dialog != null )
				{
					dialog.Keywords(value);
				}
			}
		}

		// 19 ----------------------------------------------------------------
		//
		public SyntaxStyle[] SyntaxStyles
		{
			get 
			{
				if( dialog == null )
					return syntaxStyles;
				else
					return dialog.BaseFont();
			}
			set
			{
				syntaxStyles = value;
				if( dialog != null )
				{
					dialog.Fonts(value);
				}
			}
		}

		// 20 ----------------------------------------------------------------
		//
		public SyntaxScheme2[] SyntaxSchemes
		{
			get 
			{
				if( dialog == null )
					return syntaxSchemes;
				else
					return dialog.Schemes();
			}
			set
			{
				// value must not be null while a dialog is bound, because its Length is read.
				syntaxSchemes = value;
				if( dialog != null )
				{
					// The dialog gets its own array, so replacing an element in it leaves the
					// caller's array unchanged; Array.Copy copies references, so both arrays still
					// share the same SyntaxScheme2 objects.
					SyntaxScheme2[] schemes = new SyntaxScheme2[value.Length];
					Array.Copy( value, schemes, value.Length );
					dialog.Schemes(schemes);
				}
			}
		}

		// 21 ----------------------------------------------------------------
		//
		public int CaretWidth
		{
			get 
			{
				if( dialog == null )
					return caretWidth;
				else
					return dialog.CaretWidth();
			}
			set
			{
				caretWidth = value;
				if( dialog != null )
					dialog.CaretWidth(value);
			}
		}

		// 22 ----------------------------------------------------------------
		//
		public string[] Keywords
		{
			get 
			{
				if( dialog == null )
					return keywords;
				else
					return dialog.Names();
			}
			// Only the cached field changes; while bound, the getter still returns the names read
			// from the dialog.
			set { keywords = value; }
		}

		// 23 ----------------------------------------------------------------
		//
		public FontOption[] FontOptions
		{
			get 
			{
				if( dialog == null )
					return fontOptions;
				else
					return dialog.Entries();
			}
			set { fontOptions = value; }
		}

		#endregion

		/// <summary>
		/// Null means detached, and every property tests it to choose between the dialog and the
		/// cached field.
		/// </summary>
		private EditorSettingsDialog dialog;
	}
}

namespace VelneNo.Syntax
{
	/// <summary>
	/// Summary description for SyntaxScheme2.
	/// </summary>
	internal class SyntaxScheme2 : IStyleCollection, ICloneable
	{
        /// <summary>
        /// A scheme made with the parameterless constructor has an empty name, is not built in,
        /// uses a 10-point regular generic monospace font and has no styles.
        /// </summary>
        private string			name = string.Empty;
        private bool			isBuiltIn;
        /// <summary>
        /// The font object and the three public parts are kept in step only by the Font setter;
        /// setting FontFamily, FontSize or FontStyle directly changes that part alone and leaves
        /// this font as it was.
        /// </summary>
        private Font			font = new Font( System.Drawing.FontFamily.GenericMonospace.Name, 10f, FontStyle.Regular );
        public string			fontFamily = System.Drawing.FontFamily.GenericMonospace.Name;
        public float			fontSize = 10f;
        public FontStyle		fontStyle;
        private SyntaxStyle[]	styles = new SyntaxStyle[0];

		public SyntaxScheme2()
		{
		}

		/// <summary>
		/// The styles array is stored as it is passed in, so the caller and the scheme share the
		/// same array and the same style objects.
		/// </summary>
		public SyntaxScheme2( string name, bool isBuiltIn, string fontFamily, float fontSize, FontStyle fontStyle, SyntaxStyle[] styles )
		{
            this.name = name;
            this.isBuiltIn = isBuiltIn;
            // The Font is built with the given style, which is also kept in the fontStyle field.
            this.font = new Font( fontFamily, fontSize, fontStyle );
            this.fontFamily = fontFamily;
            this.fontSize = fontSize;
            this.fontStyle = fontStyle;
            this.styles = styles;
		}

		#region Properties

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public bool IsBuiltIn
		{
			get { return isBuiltIn; }
			set { isBuiltIn = value; }
		}

		public Font Font
		{
			get { return font; }
			// The font is split into its parts so that FontFamily, FontSize and FontStyle read
			// back matching values; a null font throws when its Name is read.
			set 
			{
				font = value;
				fontFamily = font.Name;
				fontSize = font.Size;
				fontStyle = font.Style;
			}
		}

		public string FontFamily
		{
			get { return fontFamily; }
			set { fontFamily = value; }
		}

		public float FontSize
		{
			get { return fontSize; }
			set { fontSize = value; }
		}

		public FontStyle FontStyle
		{
			get { return fontStyle; }
			set { fontStyle = value; }
		}

		public SyntaxStyle[] Styles
		{
			get { return styles; }
			set { styles = value; }
		}

		#endregion

        #region Methods

        /// <summary>
        /// A linear scan that compares names with ==, which is ordinal and case-sensitive, so with
        /// duplicate names the first one wins. When nothing matches, style is null and the result
        /// is false.
        /// </summary>
        private bool FindStyle( string styleName, out IStyle style )
        {
            foreach( SyntaxStyle item in styles )
            {
                if( item.Name == styleName )
                {
                    style = item;
                    return true;
                }
            }

            style = null;
            return false;
        }

        public bool ContainsStyle( string styleName )
        {
            IStyle style;
            return FindStyle( styleName, out style );
        }

        /// <summary>
        /// Returns null when no style has that name.
        /// </summary>
        public IStyle GetStyle( string styleName )
        {
            IStyle style;
            FindStyle( styleName, out style );
            return style;
        }

        /// <summary>
        /// Replaces the first style with a matching name, in place at the index IndexOf finds for
        /// that object; an unknown name is ignored. style has to be a SyntaxStyle or null, because
        /// any other IStyle fails the cast.
        /// </summary>
        public void SetStyle( string styleName, IStyle style )
        {
            IStyle found;
            if( FindStyle( styleName, out found ) )
                styles[Array.IndexOf( styles, (SyntaxStyle)found )] = (SyntaxStyle)style;
        }

        /// <summary>
        /// Each style is copied into a new SyntaxStyle through CopyFrom, so editing the clone's
        /// styles does not touch this scheme; for example, a scheme with three styles yields three
        /// new style objects. The font is cloned and assigned through the Font property, which also
        /// sets the copy's fontFamily, fontSize and fontStyle from it.
        /// </summary>
        public object Clone()
        {
            SyntaxStyle[] copies = new SyntaxStyle[styles.Length];

            for( int i = 0; i < styles.Length; i++ )
            {
                SyntaxStyle copy = new SyntaxStyle();
                copy.CopyFrom( styles[i] );
                copies[i] = copy;
            }

            SyntaxScheme2 scheme = new SyntaxScheme2();
            scheme.name = name;
            scheme.isBuiltIn = isBuiltIn;
            scheme.styles = copies;
            scheme.Font = (Font)Font.Clone();
            return scheme;
        }

		#endregion
	}
}
