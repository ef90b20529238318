/*
 * Holds a snapshot of an editor's settings: flags, sizes, key bindings and a SyntaxState whose
 * current block carries the font and the named styles. AddProvider reads a ChartModel into the
 * fields and styles. RemoveProvider writes them back, merges the styles into the document's token
 * rules, reparses in a finally block and then invalidates. The constructor sets defaults and ends
 * in InitializeDefaults, which rebuilds a single Default scheme from DefaultEntries. CopyFrom
 * copies another instance, and GetDataObject and SetDataObject hand persistence to
 * FontAndColorSettings. Accessor names often differ from the field they touch, so follow the body.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor.Dialogs
{
	internal partial class EditorSettingsDialog : EditorSettingsBase, IDocumentSettings, ITextPersistence
	{
		/// <summary>
		/// Sets defaults before InitializeDefaults runs. tabSize, indentSize and the one keywords
		/// entry all start at EditorDefaults.DefaultTabCount. comments and regions start as empty
		/// arrays, so CopyFrom can read their Length.
		/// </summary>
		public EditorSettingsDialog()
		{
			this.document = new SyntaxState();
			this.wordWrap = true;
			this.autoIndent = true;
			this.tabSize = EditorDefaults.DefaultTabCount;
			this.indentSize = EditorDefaults.DefaultTabCount;
			this.keywords = new int[]
			{
				EditorDefaults.DefaultTabCount
			};
			this.comments = new string[0];
			this.regions = new FontOption[0];
			this.drawOptions = EditorDefaults.ViewModeFlagsValue;
			this.scrollBars = System.Windows.Forms.RichTextBoxScrollBars.Both;
			this.exportOptions = EditorDefaults.CharacterKindFlagsValue;
			this.renderFlags = EditorDefaults.ExpandFlagsValue;
			this.printFlags = PrintFlags.None;
			this.editFlags = EditorDefaults.BracketFlagsValue;
			// Runs last because it calls Dispose on the SyntaxState created above and ORs extra
			// bits into renderFlags. If it ran earlier, the later assignment to renderFlags would
			// wipe those bits.
			this.InitializeDefaults();
		}

		/// <summary>
		/// Builds one SyntaxStyle per DefaultEntries.Defaults entry, in the same order. Each
		/// style's Name comes from the entry's Description, and its Description from the entry's
		/// Name, so later lookups by name match the Description text.
		/// </summary>
		private void CreateStyles(out SyntaxStyle[] styles)
		{
			styles = new SyntaxStyle[DefaultEntries.Defaults.Length];
			for (int i = 0; i < styles.Length; i++)
			{
				SyntaxStyle style = new SyntaxStyle();
				StyleDefinition definition = DefaultEntries.Defaults[i];
				style.Name = definition.Description;
				style.Description = definition.Name;
				style.ForeColor = definition.ForeColor;
				style.BackColor = definition.BackColor;
				style.FontStyle = definition.FontStyle;
				style.DefinedFlag = definition.IsEnabled;
				// Indexes 0 to 17 always allow italic and bold. From 18 on, italic needs a back
				// color and bold needs a fore color. Example: index 20 with BackColor Empty and a
				// ForeColor set gives AllowItalic false and AllowBold true. ToggleFlag uses the
				// same 18 boundary.
				style.AllowItalic = (i < 18 || definition.BackColor != Color.Empty);
				style.AllowBold = (i < 18 || definition.ForeColor != Color.Empty);
				styles[i] = style;
			}
		}

		/// <summary>
		/// Resets the document to one default scheme. It sets highlightLine, adds RenderFlags
		/// Flag1, Flag2 and Flag5 on top of the current flags, builds the styles, and creates a
		/// Courier New 10 pt regular scheme named Default. The same SyntaxState instance is kept
		/// rather than replaced.
		/// </summary>
		private void InitializeDefaults()
		{
			this.document.Dispose();
			this.highlightLine = true;
			this.renderFlags = (this.renderFlags | (RenderFlags.Flag1 | RenderFlags.Flag2 | RenderFlags.Flag5));
			SyntaxStyle[] styles;
			this.CreateStyles(out styles);
			SyntaxScheme2 scheme = new SyntaxScheme2("Default", true, "Courier New", 10f, FontStyle.Regular, styles);
			SyntaxStyle[] items = styles;
			for (int i = 0; i < items.Length; i++)
			{
				IStyle style = items[i];
				// Each style is copied onto the scheme's style of the same name, found by the Name
				// that CreateStyles took from the entry's Description.
				scheme.GetStyle(style.Name).CopyFrom(style);
			}
			this.document.AddBlock(scheme);
			this.document.SetBlockIndex(0);
		}

		/// <summary>
		/// Copies each source style onto the target with the same name, compared without regard to
		/// case. It copies colors, font style, name, description and the italic, underline and
		/// strikethrough allowances; AllowBold is left as it was. Sources with no match are
		/// skipped, and a null array on either side makes the call do nothing. Example: source
		/// keyword onto target Keyword renames the target to keyword.
		/// </summary>
		private void MergeStyles(IStyle[] sources, IStyle[] targets)
		{
			if (sources != null && targets != null)
			{
				IStyle[] items = sources;
				for (int i = 0; i < items.Length; i++)
				{
					IStyle source = items[i];
					int index = this.FindStyle(targets, source.Name);
					if (index >= 0)
					{
						IStyle target = targets[index];
						target.ForeColor = source.ForeColor;
						target.BackColor = source.BackColor;
						target.FontStyle = source.FontStyle;
						target.Name = source.Name;
						target.Description = source.Description;
						target.AllowItalic = source.AllowItalic;
						target.AllowUnderline = source.AllowUnderline;
						target.AllowStrikethrough = source.AllowStrikethrough;
					}
				}
			}
		}

		/// <summary>
		/// Linear search using case-insensitive string.Compare that returns the first match, so
		/// with duplicate names the later ones are never found. Returns -1 when nothing matches.
		/// </summary>
		private int FindStyle(IStyle[] styles, string name)
		{
			for (int i = 0; i < styles.Length; i++)
			{
				if (string.Compare(styles[i].Name, name, true) == 0)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns null when the source has no document metadata, which MergeStyles treats as
		/// nothing to merge. Otherwise the settings object must be a SyntaxScheme, or the cast
		/// throws.
		/// </summary>
		private IStyle[] GetDocumentStyles(IEditorView view)
		{
			if (view.Source().DocumentMetadata() == null)
			{
				return null;
			}
			return ((SyntaxScheme)view.Source().DocumentMetadata().Settings()).TokenRuleArray;
		}

		/// <summary>
		/// DefaultEntries must be reset before InitializeDefaults, because CreateStyles reads
		/// DefaultEntries.Defaults. In the other order the scheme would be built from the old
		/// entries.
		/// </summary>
		public void Fonts()
		{
			DefaultEntries.ResetDefaults();
			this.InitializeDefaults();
		}

		void IDocumentSettings.ResetDefaults()
		{
			this.Fonts();
		}

		/// <summary>
		/// True when the current block's style at this index has a non-empty Description. A
		/// negative index gives false without touching the styles.
		/// </summary>
		public bool IsFlagSet(int index)
		{
			return index >= 0 && this.document.GetBlock().Styles[index].Description != string.Empty;
		}

		/// <summary>
		/// Reads no state. Returns true only for 0 to 17, the same range in which CreateStyles
		/// always allows italic and bold.
		/// </summary>
		public bool ToggleFlag(int index)
		{
			return index >= 0 && index < 18;
		}

		/// <summary>
		/// Reports the style's AllowItalic. A negative index gives false.
		/// </summary>
		public bool ClearFlag(int index)
		{
			return index >= 0 && this.document.GetBlock().Styles[index].AllowItalic;
		}

		/// <summary>
		/// Copies the editor's state into this object. Each setter here pairs with a getter that
		/// RemoveProvider reads, so the two form a round trip even where the names differ. For
		/// example, IsLayoutValid goes into highlightLine through HighlightLine(bool), and
		/// RemoveProvider returns it to SetLayoutValid via ShowEndOfLine().
		/// </summary>
		public void AddProvider(ChartModel editor)
		{
			this.Breakpoints(editor.Gutter().GetOptions());
			this.Margins(editor.LineSeparator().PrintOptions);
			this.TabSize(editor.Gutter().GetPadding());
			this.AutoIndent(((IStatusBar)editor.HyperText()).IsStatusVisible());
			this.IndentSize(editor.IndentSize());
			this.Style(editor.ViewOptions());
			this.HighlightLine(editor.Outlining().IsLayoutValid());
			this.Ruler(editor.Outlining().LayoutGrid());
			this.ScrollBars(editor.Scrolling().get_ScrollBars());
			this.Bookmarks(editor.Selection().CommandBinding());
			this.WordWrap(editor.Gutter().GetShowLineNumbers());
			this.ShowLineNumbers(editor.ShowLineNumbers());
			// Keywords(int[]) copies the array, while Comments and Regions below keep the editor's
			// arrays by reference.
			this.Keywords(editor.Source().DocumentEncoding().Indexes());
			this.ShowWhitespace(editor.Source().DocumentEncoding().IsDirty());
			this.SetShowTabs(editor.ShowIndentGuides());
			this.ShowEndOfLine(editor.WhiteSpace().IsEnabled());
			this.Theme(editor.Pages().Alignment());
			this.Comments(((KeyBindingMap)editor.KeyBindings()).Commands.GetCommandNames());
			this.Regions(((KeyBindingMap)editor.KeyBindings()).fKeyHandlers);
			this.Tag((KeyBindingMap)editor.KeyBindings());
			this.BaseFont(editor.Font);
			// Each named style is updated only if the current scheme contains it; a missing style
			// is skipped without error.
			if (this.document.GetBlock().GetStyle(LocalizedStrings.WindowColorInternalName) != null)
			{
				this.document.GetBlock().GetStyle(LocalizedStrings.WindowColorInternalName).BackColor = editor.BackColor;
			}
			if (this.document.GetBlock().GetStyle(LocalizedStrings.SpellingInternalName) != null)
			{
				this.document.GetBlock().GetStyle(LocalizedStrings.SpellingInternalName).ForeColor = editor.Spelling().FindHighlight();
			}
			if (this.document.GetBlock().GetStyle(LocalizedStrings.HyperTextInternalName) != null)
			{
				this.document.GetBlock().GetStyle(LocalizedStrings.HyperTextInternalName).ForeColor = editor.HyperText().get_TextColor();
				this.document.GetBlock().GetStyle(LocalizedStrings.HyperTextInternalName).FontStyle = editor.HyperText().get_FontStyle();
			}
			if (this.document.GetBlock().GetStyle(LocalizedStrings.LineNumbersInternalName) != null)
			{
				// Line numbers are read from GetSeparatorColor here, while RemoveProvider writes
				// the same style back through SetNumberColor.
				this.document.GetBlock().GetStyle(LocalizedStrings.LineNumbersInternalName).ForeColor = editor.Gutter().GetSeparatorColor();
			}
			if (this.document.GetBlock().GetStyle(LocalizedStrings.GutterPenColorInternalName) != null)
			{
				this.document.GetBlock().GetStyle(LocalizedStrings.GutterPenColorInternalName).BackColor = editor.Gutter().GetBackColor();
				this.document.GetBlock().GetStyle(LocalizedStrings.GutterPenColorInternalName).ForeColor = editor.Gutter().GetBorderColor();
			}
			if (this.document.GetBlock().GetStyle(LocalizedStrings.WhiteSpaceInternalName) != null)
			{
				this.document.GetBlock().GetStyle(LocalizedStrings.WhiteSpaceInternalName).ForeColor = editor.WhiteSpace().Accent();
			}
			if (this.document.GetBlock().GetStyle(LocalizedStrings.LineModificatorChangedInternalName) != null)
			{
				// The two line-modification styles read the fold line and fold background colors.
				// RemoveProvider writes them to the marker fill and marker border colors.
				this.document.GetBlock().GetStyle(LocalizedStrings.LineModificatorChangedInternalName).ForeColor = editor.Gutter().GetFoldLineColor();
			}
			if (this.document.GetBlock().GetStyle(LocalizedStrings.LineModificatorSavedInternalName) != null)
			{
				this.document.GetBlock().GetStyle(LocalizedStrings.LineModificatorSavedInternalName).ForeColor = editor.Gutter().GetFoldBackgroundColor();
			}
			if (this.document.GetBlock().GetStyle(LocalizedStrings.LineSeparatorInternalName) != null)
			{
				this.document.GetBlock().GetStyle(LocalizedStrings.LineSeparatorInternalName).ForeColor = editor.LineSeparator().Tint;
			}
			if (this.document.GetBlock().GetStyle(LocalizedStrings.BraceMatchingInternalName) != null)
			{
				this.document.GetBlock().GetStyle(LocalizedStrings.BraceMatchingInternalName).ForeColor = editor.Braces().ForeColor();
				// Brace matching takes its fore color from ForeColor and its back color from
				// PaintColor. RemoveProvider sends the fore color to SetPaintColor and the back
				// color to SetPaintOutline.
				this.document.GetBlock().GetStyle(LocalizedStrings.BraceMatchingInternalName).BackColor = editor.Braces().PaintColor();
			}
			if (this.document.GetBlock().GetStyle(LocalizedStrings.CodeOutlinePenColorInternalName) != null)
			{
				this.document.GetBlock().GetStyle(LocalizedStrings.CodeOutlinePenColorInternalName).ForeColor = editor.Outlining().HighlightColor();
			}
			if (this.document.GetBlock().GetStyle(LocalizedStrings.ActiveSelectionColorInternalName) != null)
			{
				this.document.GetBlock().GetStyle(LocalizedStrings.ActiveSelectionColorInternalName).ForeColor = editor.Selection().CommandForeColor();
				this.document.GetBlock().GetStyle(LocalizedStrings.ActiveSelectionColorInternalName).BackColor = editor.Selection().CommandBackColor();
			}
			if (this.document.GetBlock().GetStyle(LocalizedStrings.InactiveSelectionColorInternalName) != null)
			{
				this.document.GetBlock().GetStyle(LocalizedStrings.InactiveSelectionColorInternalName).ForeColor = editor.Selection().CommandBorderColor();
				// The inactive selection back color comes from CommandErrorColor and goes back
				// through SetCommandHighlightColor.
				this.document.GetBlock().GetStyle(LocalizedStrings.InactiveSelectionColorInternalName).BackColor = editor.Selection().CommandErrorColor();
			}
		}

		/// <summary>
		/// Writes this object into the editor, the reverse of AddProvider. The finally block
		/// reparses the source even if an assignment throws part way through, while Invalidate runs
		/// only after all of them succeed.
		/// </summary>
		public void RemoveProvider(ChartModel editor)
		{
			((IBufferView)editor.Source()).FindBufferIndex(TokenKind.Update);
			try
			{
				((ILayoutModel)editor.Outlining()).SetLayoutValid(this.ShowEndOfLine());
				((ILayoutModel)editor.Outlining()).SetLayoutGrid(this.AutoIndent());
				editor.Font = this.Bookmarks();
				editor.Gutter().SetOptions(this.ShowLineNumbers());
				editor.LineSeparator().PrintOptions = this.WordWrap();
				editor.Gutter().SetPadding(this.Comments());
				editor.SetIndentSize(this.Regions());
				editor.SetViewOptions(this.Breakpoints());
				editor.Scrolling().set_ScrollBars(this.Margins());
				editor.Selection().SetCommandBinding(this.ExportSettings());
				editor.Gutter().SetShowLineNumbers(this.ShowWhitespace());
				editor.SetShowLineNumbers(this.HighlightLine());
				((IIndexState)editor.Source().DocumentEncoding()).Indexes(this.Margins2());
				((IIndexState)editor.Source().DocumentEncoding()).IsDirty(this.TabSize());
				editor.SetShowIndentGuides(this.IndentSize());
				editor.WhiteSpace().IsEnabled(this.Keywords());
				editor.Pages().Alignment(this.Theme());
				// Pushes the current block's styles into the document's token rules by name. Does
				// nothing when the source has no metadata.
				this.MergeStyles(this.BaseFont(), this.GetDocumentStyles(editor));
				((IStatusBar)editor.HyperText()).SetStatusVisible(this.ShowTabs());
				if (this.document.GetBlock().GetStyle(LocalizedStrings.SpellingInternalName) != null)
				{
					editor.Spelling().SetFindHighlight(this.document.GetBlock().GetStyle(LocalizedStrings.SpellingInternalName).ForeColor);
				}
				if (this.document.GetBlock().GetStyle(LocalizedStrings.HyperTextInternalName) != null)
				{
					editor.HyperText().set_TextColor(this.document.GetBlock().GetStyle(LocalizedStrings.HyperTextInternalName).ForeColor);
					editor.HyperText().set_FontStyle(this.document.GetBlock().GetStyle(LocalizedStrings.HyperTextInternalName).FontStyle);
				}
				if (this.document.GetBlock().GetStyle(LocalizedStrings.LineNumbersInternalName) != null)
				{
					editor.Gutter().SetNumberColor(this.document.GetBlock().GetStyle(LocalizedStrings.LineNumbersInternalName).ForeColor);
				}
				// The window back color goes to the gutter highlight here even when it is Empty.
				// The editor's own BackColor further down changes only for a non-empty value, so
				// Empty keeps the current background.
				if (this.document.GetBlock().GetStyle(LocalizedStrings.WindowColorInternalName) != null)
				{
					editor.Gutter().SetHighlightColor(this.document.GetBlock().GetStyle(LocalizedStrings.WindowColorInternalName).BackColor);
				}
				if (this.document.GetBlock().GetStyle(LocalizedStrings.GutterPenColorInternalName) != null)
				{
					editor.Gutter().SetBackColor(this.document.GetBlock().GetStyle(LocalizedStrings.GutterPenColorInternalName).BackColor);
					editor.Gutter().SetBorderColor(this.document.GetBlock().GetStyle(LocalizedStrings.GutterPenColorInternalName).ForeColor);
				}
				if (this.document.GetBlock().GetStyle(LocalizedStrings.WhiteSpaceInternalName) != null)
				{
					editor.WhiteSpace().Accent(this.document.GetBlock().GetStyle(LocalizedStrings.WhiteSpaceInternalName).ForeColor);
				}
				if (this.document.GetBlock().GetStyle(LocalizedStrings.LineModificatorChangedInternalName) != null)
				{
					editor.Gutter().SetMarkerFillColor(this.document.GetBlock().GetStyle(LocalizedStrings.LineModificatorChangedInternalName).ForeColor);
				}
				if (this.document.GetBlock().GetStyle(LocalizedStrings.LineModificatorSavedInternalName) != null)
				{
					editor.Gutter().SetMarkerBorderColor(this.document.GetBlock().GetStyle(LocalizedStrings.LineModificatorSavedInternalName).ForeColor);
				}
				if (this.document.GetBlock().GetStyle(LocalizedStrings.LineSeparatorInternalName) != null)
				{
					editor.LineSeparator().Tint = this.document.GetBlock().GetStyle(LocalizedStrings.LineSeparatorInternalName).ForeColor;
				}
				if (this.document.GetBlock().GetStyle(LocalizedStrings.WindowColorInternalName) != null && this.document.GetBlock().GetStyle(LocalizedStrings.WindowColorInternalName).BackColor != Color.Empty)
				{
					editor.BackColor = this.document.GetBlock().GetStyle(LocalizedStrings.WindowColorInternalName).BackColor;
				}
				if (this.document.GetBlock().GetStyle(LocalizedStrings.BraceMatchingInternalName) != null)
				{
					editor.Braces().SetPaintColor(this.document.GetBlock().GetStyle(LocalizedStrings.BraceMatchingInternalName).ForeColor);
					editor.Braces().SetPaintOutline(this.document.GetBlock().GetStyle(LocalizedStrings.BraceMatchingInternalName).BackColor);
				}
				if (this.document.GetBlock().GetStyle(LocalizedStrings.CodeOutlinePenColorInternalName) != null)
				{
					editor.Outlining().SetHighlightColor(this.document.GetBlock().GetStyle(LocalizedStrings.CodeOutlinePenColorInternalName).ForeColor);
				}
				if (this.document.GetBlock().GetStyle(LocalizedStrings.ActiveSelectionColorInternalName) != null)
				{
					editor.Selection().SetCommandForeColor(this.document.GetBlock().GetStyle(LocalizedStrings.ActiveSelectionColorInternalName).ForeColor);
					editor.Selection().SetCommandBackColor(this.document.GetBlock().GetStyle(LocalizedStrings.ActiveSelectionColorInternalName).BackColor);
				}
				if (this.document.GetBlock().GetStyle(LocalizedStrings.InactiveSelectionColorInternalName) != null)
				{
					editor.Selection().SetCommandBorderColor(this.document.GetBlock().GetStyle(LocalizedStrings.InactiveSelectionColorInternalName).ForeColor);
					editor.Selection().SetCommandHighlightColor(this.document.GetBlock().GetStyle(LocalizedStrings.InactiveSelectionColorInternalName).BackColor);
				}
			}
			finally
			{
				editor.Source().ReparseNow();
			}
			editor.Invalidate();
		}

		/// <summary>
		/// Copies only from another EditorSettingsDialog; any other ITextPersistence is ignored.
		/// Value fields are copied, keywords, comments and regions get new arrays, and the document
		/// is cloned. Key bindings are shared by reference, and caretWidth stays unchanged.
		/// </summary>
		public override void CopyFrom(ITextPersistence source)
		{
			if (source is EditorSettingsDialog)
			{
				EditorSettingsDialog settings = (EditorSettingsDialog)source;
				this.drawOptions = settings.drawOptions;
				this.scrollBars = settings.scrollBars;
				this.exportOptions = settings.exportOptions;
				this.renderFlags = settings.renderFlags;
				this.printFlags = settings.printFlags;
				this.editFlags = settings.editFlags;
				this.showLineNumbers = settings.showLineNumbers;
				this.wordWrap = settings.wordWrap;
				this.autoIndent = settings.autoIndent;
				this.highlightLine = settings.highlightLine;
				this.showWhitespace = settings.showWhitespace;
				this.showTabs = settings.showTabs;
				this.showEndOfLine = settings.showEndOfLine;
				this.alignMode = settings.alignMode;
				this.tabSize = settings.tabSize;
				this.indentSize = settings.indentSize;
				// Keywords(int[]) allocates its own array. A null keywords array on the source
				// would throw here.
				this.Keywords(settings.Margins2());
				this.document = (SyntaxState)settings.document.Clone();
				this.comments = new string[settings.Names().Length];
				settings.Names().CopyTo(this.comments, 0);
				this.regions = new FontOption[settings.Entries().Length];
				settings.Entries().CopyTo(this.regions, 0);
				this.Tag(settings.Tag());
			}
		}

		/// <summary>
		/// Matches the type of object that GetDataObject returns.
		/// </summary>
		public override Type GetSerializedType()
		{
			return typeof(FontAndColorSettings);
		}

		/// <summary>
		/// Returns the current block's Styles array itself, so changes to its elements change the
		/// scheme.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public SyntaxStyle[] BaseFont()
		{
			return this.document.GetBlock().Styles;
		}

		SyntaxStyle[] IDocumentSettings.Fonts()
		{
			return this.BaseFont();
		}

		/// <summary>
		/// Replaces the current block's styles with a new array of the same length. A null value
		/// throws when its Length is read.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void Fonts(SyntaxStyle[] value)
		{
			this.document.GetBlock().Styles = new SyntaxStyle[value.Length];
			Array.Copy(value, this.document.GetBlock().Styles, value.Length);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public ICloneableSyntax Style()
		{
			return this.document;
		}

		ICloneableSyntax IDocumentSettings.Colors()
		{
			return this.Style();
		}

		/// <summary>
		/// Only a SyntaxState is accepted; any other ICloneableSyntax throws InvalidCastException.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void Colors(ICloneableSyntax value)
		{
			this.document = (SyntaxState)value;
		}

		/// <summary>
		/// The block array must really be a SyntaxScheme2 array, or the cast throws.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public SyntaxScheme2[] Schemes()
		{
			return (SyntaxScheme2[])this.document.GetBlocks();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Schemes(SyntaxScheme2[] value)
		{
			this.document.SetBlocks(value);
		}

		/// <summary>
		/// Font of the current block. AddProvider stores the editor font through BaseFont(Font),
		/// and RemoveProvider reads it back here.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public Font Bookmarks()
		{
			return this.document.GetBlock().Font;
		}

		Font IDocumentSettings.BaseFont()
		{
			return this.Bookmarks();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void BaseFont(Font value)
		{
			this.document.GetBlock().Font = value;
		}

		/// <summary>
		/// Each setting has a public getter, an explicit IDocumentSettings member that forwards to
		/// it, and a setter. Their three names differ, so the field in the body is the only guide.
		/// Here drawOptions is read as Breakpoints(), exposed as IDocumentSettings.Style() and set
		/// by Style(DrawOptions).
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public DrawOptions Breakpoints()
		{
			return this.drawOptions;
		}

		DrawOptions IDocumentSettings.Style()
		{
			return this.Breakpoints();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Style(DrawOptions value)
		{
			this.drawOptions = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public RichTextBoxScrollBars Margins()
		{
			return this.scrollBars;
		}

		RichTextBoxScrollBars IDocumentSettings.ScrollBars()
		{
			return this.Margins();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void ScrollBars(RichTextBoxScrollBars value)
		{
			this.scrollBars = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public ExportOptions ExportSettings()
		{
			return this.exportOptions;
		}

		ExportOptions IDocumentSettings.Bookmarks()
		{
			return this.ExportSettings();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Bookmarks(ExportOptions value)
		{
			this.exportOptions = value;
		}

		/// <summary>
		/// renderFlags is read by ShowLineNumbers() and set by Breakpoints(RenderFlags).
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public RenderFlags ShowLineNumbers()
		{
			return this.renderFlags;
		}

		RenderFlags IDocumentSettings.Breakpoints()
		{
			return this.ShowLineNumbers();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Breakpoints(RenderFlags value)
		{
			this.renderFlags = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public PrintFlags WordWrap()
		{
			return this.printFlags;
		}

		PrintFlags IDocumentSettings.Margins()
		{
			return this.WordWrap();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Margins(PrintFlags value)
		{
			this.printFlags = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public EditFlags AutoIndent()
		{
			return this.editFlags;
		}

		EditFlags IDocumentSettings.Ruler()
		{
			return this.AutoIndent();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Ruler(EditFlags value)
		{
			this.editFlags = value;
		}

		/// <summary>
		/// Returns showLineNumbers, while the setter named HighlightLine below writes
		/// highlightLine.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool HighlightLine()
		{
			return this.showLineNumbers;
		}

		bool IDocumentSettings.ShowLineNumbers()
		{
			return this.HighlightLine();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void ShowLineNumbers(bool value)
		{
			this.showLineNumbers = value;
		}

		/// <summary>
		/// Returns wordWrap; the ShowWhitespace setter writes showWhitespace.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool ShowWhitespace()
		{
			return this.wordWrap;
		}

		bool IDocumentSettings.WordWrap()
		{
			return this.ShowWhitespace();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void WordWrap(bool value)
		{
			this.wordWrap = value;
		}

		/// <summary>
		/// Returns autoIndent.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool ShowTabs()
		{
			return this.autoIndent;
		}

		bool IDocumentSettings.AutoIndent()
		{
			return this.ShowTabs();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void AutoIndent(bool value)
		{
			this.autoIndent = value;
		}

		/// <summary>
		/// Returns highlightLine, which AddProvider fills from IsLayoutValid.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool ShowEndOfLine()
		{
			return this.highlightLine;
		}

		bool IDocumentSettings.HighlightLine()
		{
			return this.ShowEndOfLine();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void HighlightLine(bool value)
		{
			this.highlightLine = value;
		}

		/// <summary>
		/// Returns showWhitespace as a bool.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool TabSize()
		{
			return this.showWhitespace;
		}

		bool IDocumentSettings.ShowWhitespace()
		{
			return this.TabSize();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void ShowWhitespace(bool value)
		{
			this.showWhitespace = value;
		}

		/// <summary>
		/// Returns showTabs. The matching setter is SetShowTabs, and the explicit
		/// IDocumentSettings.ShowTabs(bool) forwards to it.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool IndentSize()
		{
			return this.showTabs;
		}

		bool IDocumentSettings.ShowTabs()
		{
			return this.IndentSize();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetShowTabs(bool value)
		{
			this.showTabs = value;
		}

		void IDocumentSettings.ShowTabs(bool value)
		{
			this.SetShowTabs(value);
		}

		/// <summary>
		/// Returns showEndOfLine.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool Keywords()
		{
			return this.showEndOfLine;
		}

		bool IDocumentSettings.ShowEndOfLine()
		{
			return this.Keywords();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void ShowEndOfLine(bool value)
		{
			this.showEndOfLine = value;
		}

		/// <summary>
		/// Returns tabSize. AddProvider fills it from the gutter padding, and RemoveProvider sends
		/// it back through SetPadding.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int Comments()
		{
			return this.tabSize;
		}

		int IDocumentSettings.TabSize()
		{
			return this.Comments();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void TabSize(int value)
		{
			this.tabSize = value;
		}

		/// <summary>
		/// Returns indentSize.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int Regions()
		{
			return this.indentSize;
		}

		int IDocumentSettings.IndentSize()
		{
			return this.Regions();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void IndentSize(int value)
		{
			this.indentSize = value;
		}

		/// <summary>
		/// Returns the stored array itself, so callers share it; only the setter makes a copy.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int[] Margins2()
		{
			return this.keywords;
		}

		int[] IDocumentSettings.Keywords()
		{
			return this.Margins2();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Keywords(int[] value)
		{
			this.keywords = new int[value.Length];
			Array.Copy(value, this.keywords, value.Length);
		}

		/// <summary>
		/// alignMode has no explicit IDocumentSettings member here. AddProvider and RemoveProvider
		/// use it for page alignment.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public AlignMode Theme()
		{
			return this.alignMode;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Theme(AlignMode value)
		{
			this.alignMode = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string[] Names()
		{
			return this.comments;
		}

		string[] IDocumentSettings.Comments()
		{
			return this.Names();
		}

		/// <summary>
		/// Keeps the caller's array without copying; CopyFrom makes its own copy instead.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void Comments(string[] value)
		{
			this.comments = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public FontOption[] Entries()
		{
			return this.regions;
		}

		FontOption[] IDocumentSettings.Regions()
		{
			return this.Entries();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Regions(FontOption[] value)
		{
			this.regions = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public KeyBindingMap Tag()
		{
			return this.keyBindings;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Tag(KeyBindingMap value)
		{
			this.keyBindings = value;
		}

		/// <summary>
		/// Wraps this object in a new FontAndColorSettings for persistence.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public override object GetDataObject()
		{
			return new FontAndColorSettings(this);
		}

		/// <summary>
		/// state must be a FontAndColorSettings, which attaches its values to this object. Any
		/// other type throws on the cast.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public override void SetDataObject(object state)
		{
			((FontAndColorSettings)state).Attach(this);
		}

		/// <summary>
		/// caretWidth starts at 0, and none of the constructor, CopyFrom, AddProvider or
		/// RemoveProvider sets it.
		/// </summary>
		public int CaretWidth()
		{
			return this.caretWidth;
		}

		public void CaretWidth(int value)
		{
			this.caretWidth = value;
		}

		internal int caretWidth;
		/// <summary>
		/// Holds the schemes. Its current block, taken from GetBlock, supplies the Styles and Font
		/// read by the style accessors and by AddProvider and RemoveProvider.
		/// </summary>
		internal SyntaxState document;
		internal bool wordWrap;
		internal bool autoIndent;
		internal bool highlightLine;
		internal bool showLineNumbers;
		internal bool showWhitespace;
		internal bool showTabs;
		internal bool showEndOfLine;
		internal int tabSize;
		internal int indentSize;
		/// <summary>
		/// Starts as a one-element array holding EditorDefaults.DefaultTabCount.
		/// </summary>
		internal int[] keywords;
		internal string[] comments;
		internal FontOption[] regions;
		internal DrawOptions drawOptions;
		internal System.Windows.Forms.RichTextBoxScrollBars scrollBars;
		internal ExportOptions exportOptions;
		internal RenderFlags renderFlags;
		internal PrintFlags printFlags;
		internal EditFlags editFlags;
		internal AlignMode alignMode;
		internal KeyBindingMap keyBindings;
	}
}
