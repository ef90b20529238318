/*
 * Holds the editor's shared defaults: sizes, flag combinations, colors, font styles, bracket
 * pairs, delimiter strings, URL prefixes, print tokens, layout and timing values. Other classes
 * read them as starting values. EditorOptions seeds its tab stops and delimiters here, and
 * RulerStyle and RulerStyleMemento take their pen colors, ruler position and interval from here.
 * Apart from the five const members, every field is a public static field, so any code can
 * reassign it at run time. Later readers then see the new value.
 */
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;

namespace VelneNo.Editor
{
	internal class EditorDefaults
	{
		#region Static constants
		/// <summary>
		/// DefaultLineSpacing and DefaultGutterWidth copy this value, so with 24 here both start at
		/// 24.
		/// </summary>
		public const int DefaultMargin = 24;
		public const int DefaultTabSize = 8;
		public const int DefaultBorderWidth = 4;
		public const TextAlignment DefaultTextMode = TextAlignment.Center;
		public const int MaxLineWidth = 120;
		#endregion

		#region option flags
		/// <summary>
		/// Each flag set is a bitwise OR of enum members. Testing a single bit needs (value &amp;
		/// member) != 0, not equality.
		/// </summary>
		public static EditFlags BracketFlagsValue =
			EditFlags.Flag2 |
			EditFlags.Flag3 |
			EditFlags.Flag4;
		public static RenderFlags ExpandFlagsValue =
			RenderFlags.Flag4 |
			RenderFlags.Flag5;
		public static DisplayFlags IdentifierTokenFlagsValue =
			DisplayFlags.Flag1 |
			DisplayFlags.Flag2 |
			DisplayFlags.Flag3 |
			DisplayFlags.Flag4 |
			DisplayFlags.Flag6 |
			DisplayFlags.Flag7 |
			DisplayFlags.Flag9 |
			DisplayFlags.Flag10;
		public static ScrollFlags KeywordTokenFlagsValue =
			ScrollFlags.Flag1 |
			ScrollFlags.Flag2 |
			ScrollFlags.Flag3 |
			ScrollFlags.Flag5 |
			ScrollFlags.Flag6 |
			ScrollFlags.Flag7 |
			ScrollFlags.Flag8 |
			ScrollFlags.Flag9;
		public static ExportOptions CharacterKindFlagsValue =
			ExportOptions.Option9 |
			ExportOptions.Option10 |
			ExportOptions.Option18;
		public static DrawOptions ViewModeFlagsValue =
			DrawOptions.Guides |
			DrawOptions.Shadows;
		public static SearchOptions MarkerStyleFlagsValue =
			SearchOptions.MatchCase |
			SearchOptions.WholeWord;
		public static ChangeFlags PrintOptionFlagsValue =
			ChangeFlags.Inserted |
			ChangeFlags.Deleted |
			ChangeFlags.Moved;
		public static SearchOptions2 SymbolKindFlagsValue =
			SearchOptions2.ReplaceAll |
			SearchOptions2.Incremental |
			SearchOptions2.Selection;
		public static MarkFlags SelectionStateValue =
			MarkFlags.Flag2;
		public static TagFlags BorderStyleFlagsValue =
			TagFlags.Flag1 |
			TagFlags.Flag2 |
			TagFlags.Flag3;
		public static ViewMode LineNumberModeFlagsValue =
			ViewMode.Compact |
			ViewMode.Expanded;
		public static SelectionFlags ScrollModeFlagsValue =
			SelectionFlags.Flag1 |
			SelectionFlags.Flag3 |
			SelectionFlags.Flag4;
		#endregion

		#region default colors
		public static Color TextColor =
			Color.Black;
		/// <summary>
		/// Color.Empty has IsEmpty true and compares unequal to every named color, including Black.
		/// </summary>
		public static Color NoColor =
			Color.Empty;

		#region control & system colors
		/// <summary>
		/// Colors taken from SystemColors follow the Windows theme. Fixed Color values do not.
		/// </summary>
		public static Color GutterColor =
			Color.Silver;
		public static Color CaretColor =
			Color.Black;
		public static Color ErrorColor =
			Color.Red;
		public static Color KeywordColor =
			Color.Teal;
		public static Color BackgroundColor =
			SystemColors.Window;
		public static Color WindowTextColor =
			SystemColors.WindowText;
		public static Color EditorBackColor =
			SystemColors.Window;
		public static Color BracketColor =
			Color.Black;
		public static Color MarkerColor =
			Color.Fuchsia;
		public static Color LinkColor =
			Color.Blue;
		#endregion

		#region default color set
		public static Color ControlFaceColor =
			SystemColors.Control;
		public static Color DisabledTextColor =
			Color.Gray;
		public static Color GrayTextColor =
			SystemColors.GrayText;
		public static Color TooltipColor =
			SystemColors.Info;
		public static Color ScrollBarColor =
			SystemColors.ScrollBar;
		public static Color ControlTextColor =
			SystemColors.ControlText;
		#endregion

		#region command defaults
		public static Color LineNumberColor =
			Color.Gray;
		public static Color SelectionTextColor =
			SystemColors.HighlightText;
		public static Color SelectionColor =
			SystemColors.Highlight;
		public static Color InactiveTextColor =
			SystemColors.InactiveCaptionText;
		public static Color InactiveCaptionColor =
			SystemColors.InactiveCaption;
		public static Color InactiveBarColor =
			SystemColors.InactiveCaption;
		public static Color CommentColor =
			Color.Chocolate;
		/// <summary>
		/// RulerStyle builds its solid pen with this color, and RulerStyleMemento defaults to this
		/// color's Name.
		/// </summary>
		public static Color RulerPenColor =
			Color.Gray;
		/// <summary>
		/// RulerStyle builds its dotted pen with this color. IsVisible there compares against it.
		/// </summary>
		public static Color GuideColor =
			Color.LightGray;
		public static Color ControlLightColor =
			SystemColors.ControlLight;
		#endregion

		#region components defaults
		public static Color DarkGutterColor =
			Color.DarkGray;
		public static Color WarningColor =
			Color.Red;
		public static Color LightGuideColor =
			Color.LightGray;
		/// <summary>
		/// FromArgb with three arguments gives a fully opaque color from red, green and blue
		/// components in the range 0 to 255.
		/// </summary>
		public static Color HighlightBlueColor =
			Color.FromArgb(216, 231, 252);
		public static Color HighlightBorderColor =
			Color.FromArgb(158, 190, 245);
		#endregion

		#region document markers defaults
		public static Color WarningHighlightColor =
			Color.Yellow;
		public static Color AddedTextColor =
			Color.Lime;
		public static Color RemovedTextColor =
			Color.Red;
		public static Color CurrentLineColor =
			Color.LightSteelBlue;
		public static Color ControlDarkColor =
			SystemColors.ControlDark;
		#endregion

		#region editor status bar defaults
		public static Color FrameColor =
			SystemColors.WindowFrame;
		public static Color PanelColor =
			SystemColors.Window;
		public static Color PanelTextColor =
			SystemColors.ControlText;
		#endregion

		#region default token colors
		public static Color NumberColor =
			Color.Blue;
		public static Color StringColor =
			Color.Green;
		public static Color PreprocessorColor =
			Color.Maroon;
		public static Color CommentTextColor =
			Color.DarkGreen;
		public static Color OperatorColor =
			Color.Gray;
		public static Color KeywordTextColor =
			Color.Maroon;
		public static Color TypeColor =
			Color.Blue;
		public static Color FunctionColor =
			Color.Teal;
		public static Color PlainTextColor =
			Color.Black;
		public static Color MatchHighlightColor =
			Color.FromArgb(180, 228, 180);
		#endregion
		#endregion

		#region default font styles
		public static FontStyle BoldStyle =
			FontStyle.Bold;
		public static FontStyle RegularStyle =
			FontStyle.Regular;
		public static FontStyle UnderlineStyle =
			FontStyle.Underline;
		public static FontStyle ItalicStyle =
			FontStyle.Italic;
		#endregion

		#region default brackets
		/// <summary>
		/// OpenBrackets and CloseBrackets pair up by index, so '(' at index 0 matches ')' at index
		/// 0. Reordering one array without the other breaks the pairing. The arrays are shared and
		/// mutable, so writing to an element changes it for every reader.
		/// </summary>
		public static char[] OpenBrackets =
			new char[]{'(', '[', '{'};
		public static char[] CloseBrackets =
			new char[]{')', ']', '}'};
		#endregion

		#region default prefix and suffix string values
		public static char PipeSeparator =
			'|';
		public static string EllipsisText =
			"...";
		public static string PipeText =
			"|";
		#endregion

		#region default word delimiters
		/// <summary>
		/// The escapes put a double quote and a backslash into the set. EditorOptions copies this
		/// string as its initial delimiters.
		/// </summary>
		public static string PunctuationChars =
			";.,:'\"{}[]()?!@#$%^&*-+=|\\/<>";
		public static string UrlSafeChars =
			"_.:/@-?=~&;%+";
		/// <summary>
		/// Static initializers run in text order, so PunctuationChars is already assigned here.
		/// Reassigning PunctuationChars later does not change DelimiterChars.
		/// </summary>
		public static string DelimiterChars =
			PunctuationChars;
		/// <summary>
		/// The set holds space, period, comma, semicolon, colon, carriage return and tab. It has no
		/// line feed.
		/// </summary>
		public static string WordBreakChars =
			" .,;:" + '\r' + '\t';
		#endregion

		#region default URL prefix string values
		/// <summary>
		/// Each prefix is stored in upper case together with its trailing separator.
		/// </summary>
		public static string MailtoPrefix =
			"MAILTO:";
		public static string WwwPrefix =
			"WWW.";
		public static string HttpPrefix =
			"HTTP://";
		public static string FtpPrefix =
			"FTP://";
		public static string GopherPrefix =
			"GOPHER://";
		public static string FilePrefix =
			"FILE://";
		#endregion

		#region default print tokens
		/// <summary>
		/// The doubled backslash makes the stored text a literal backslash followed by the
		/// bracketed word.
		/// </summary>
		public static string PageToken =
			"\\[page]";
		public static string PagesToken =
			"\\[pages]";
		public static string DateToken =
			"\\[date]";
		public static string TimeToken =
			"\\[time]";
		public static string UserNameToken =
			"\\[username]";
		#endregion

		#region default font names
		public static string TimesNewFontPrefix =
			"Times New";
		#endregion

		#region default sizes
		public static int DefaultCapacity = 64;
		public static int DefaultLineSpacing = DefaultMargin;
		public static int DefaultZoom = 100;
		public static int DefaultGutterWidth = DefaultMargin;
		#endregion

		#region default printing values
		public static string CharsCountToken =
			"\\[chars] chars";
		public static string LineToken =
			"\\[line]";
		public static string CharsToken =
			"\\[chars]";
		#endregion

		#region special glyphs and words
		public static char ArrowGlyph = '→';
		public static char MiddleDotGlyph = '·';
		public static char ParagraphGlyph = '¶';
		public static char UnderscoreGlyph = '_';
		public static char EllipsisGlyph = '…';
		public static string EllipsisString = "...";
		public static string CallOpenText = ".(";
		public static string IdentifierPattern = "[a-zA-Z_][a-zA-Z0-9_]*";
		public static string SelectedWord = "selected";
		public static string EndWord = "end";
		#endregion

		#region layout values
		public static int DefaultPadding = 8;
		public static int DefaultSpacing = 10;
		public static int DefaultMinWidth = 50;
		public static int DefaultMinHeight = 50;
		/// <summary>
		/// This is computed once, when the class is first used, from the primary screen at that
		/// moment. Multiplying before the integer division keeps precision: a width of 1366 gives
		/// 2732 / 3 = 910.
		/// </summary>
		public static int TwoThirdsScreenWidth = Screen.PrimaryScreen.Bounds.Width * 2 / 3;
		public static int DefaultTabStopWidth = 20;
		public static int DefaultPadHeight = 8;
		public static int InnerBorderWidth = 4;
		public static int OuterBorderWidth = 4;
		public static float DefaultFontSize = 8.5f;
		public static string DefaultFontName = "Tahoma";
		public static int RulerHeight = 28;
		public static int RulerPaddingX = 2;
		public static int CaretHalfWidth = 4;
		public static int ToolbarHeight = 40;
		public static Orientation DefaultFontFamily = Orientation.One;
		public static string FallbackFontName = "Arial";
		public static float SmallFontSize = 7f;
		public static int SmallPadding = 2;
		public static int MaxColorValue = 255;
		public static int SmallIconSize = 16;
		public static int DefaultPanelWidth = 80;
		/// <summary>
		/// RulerStyle starts at this position. StrokePen there reports true once Position differs
		/// from it.
		/// </summary>
		public static int DefaultRulerPosition = 80;
		/// <summary>
		/// RulerStyle uses this as its single initial interval and returns it from Width when the
		/// interval array is empty.
		/// </summary>
		public static int DefaultTabInterval = 16;
		public static int MinIndent = 4;
		/// <summary>
		/// EditorOptions starts with a one-element tab-stop array holding this value.
		/// </summary>
		public static int DefaultTabCount = 4;
		public static int MaxInputLength = 128;
		public static int MaxBufferSize = 1024;
		public static int IndentStep = 4;
		public static int MaxHistory = 6;
		public static int ScrollStep = 5;
		public static int ClickTolerance = 100;
		public static int MaxLineBuffer = 1024;
		public static int SpaceWidth = 32;
		#endregion

		#region timing and limits
		public static int AutoSaveDelay = 500;
		public static int RepaintDelay = 1000;
		public static int IdleDelay = 2000;
		public static int LongDelay = 2500;
		public static int MaxFileSize = 128;
		public static int BlockSize = 8;
		public static int DoubleClickLimit = 2;
		public static int ZoomStep = 2;
		public static int SingleStep = 1;
		public static int TabMultiplier = 2;
		public static int MinVisibleLines = 1;
		public static int HoverDelay = 10;
		public static int EnterKeyCode = 13;
		#endregion

		#region navigation keys
		/// <summary>
		/// In Windows Forms, Keys.Prior and Keys.Next are the Page Up and Page Down keys.
		/// </summary>
		public static Keys[] NavigationKeys =
			new Keys[] {
							 Keys.Left
							 , Keys.Right
							 , Keys.Up
							 , Keys.Down
							 , Keys.Prior
							 , Keys.Next
							 , Keys.End
							 , Keys.Home
							 , Keys.Tab
						 };
		#endregion
	}
}
