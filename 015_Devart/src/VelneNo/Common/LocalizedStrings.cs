/*
 * Holds every user-visible text of the editor's dialogs, menus, hints and messages as public
 * static string fields that start with English defaults. ApplyCulture replaces a subset of those
 * fields with texts from the "VelneNo.Common.t" resources, picked for the chosen UI culture. The
 * fields that ApplyCulture does not assign stay English for the life of the process: the parser
 * messages, snippet texts, *StyleName values, NoneOptionText and ErrorCaption. All fields are
 * shared by every caller and can be overwritten by any code in the assembly. Code that copied a
 * text before ApplyCulture ran keeps the old string, because fields hold references to immutable
 * strings.
 */
using System;
using System.Text;
using System.Resources;
using System.Reflection;
using System.Threading;
using System.Globalization;

namespace VelneNo.Common
{
	/// <summary>
	/// Localizable string resources
	/// </summary>
	internal class LocalizedStrings
	{
		/// <summary>
		/// The constructor is private, so no instance can be made; all members are static.
		/// </summary>
		private LocalizedStrings()
		{
		}

		/// <summary>
		/// Points the current thread's UI culture at the given culture, then reloads every text
		/// that has a resource key from the "VelneNo.Common.t" resources, overwriting the English
		/// defaults held in the static fields below. The culture is set on the calling thread first
		/// because GetString with no culture argument looks resources up by the current UI culture,
		/// so the order of these two steps matters. Other threads keep their own UI culture.
		/// </summary>
		public static void ApplyCulture(CultureInfo culture)
		{
			Thread.CurrentThread.CurrentUICulture = culture;
			// The base name is resolved against the executing assembly's manifest resources. The
			// ResourceManager falls back from the UI culture to its parent cultures, and then to
			// the neutral resources, when no more specific text exists.
			ResourceManager resources = new ResourceManager("VelneNo.Common.t", Assembly.GetExecutingAssembly());
			// The assignments run in this order, and a throw partway through stops them there.
			// Fields assigned before the throw hold the new culture's texts, while later fields
			// keep whatever they held before the call.
			try
			{
				// Each resource key is matched by exact string. Many keys differ from the field
				// they fill (for example, "NofMstr" fills NofFormat), so renaming a key in the
				// resources requires the same change here.
				LineNumberCaptionFormat = resources.GetString("LineNumberCaption");
				NofFormat = resources.GetString("NofMstr");
				LineNofFormat = resources.GetString("LineNofMstr");
				LineLabel = resources.GetString("LineStr");
				PageNofFormat = resources.GetString("PageNofMstr");
				PageLabel = resources.GetString("PageStr");
				// The localized hint is prefixed with "{0}" and a CRLF, whereas the English
				// default uses "{0}<BR>". After this call, formatting with "file.txt" yields
				// "file.txt", a line break, and then the translated hint.
				DefaultHyperTextHint = "{0}\r\n" + resources.GetString("DefaultHyperTextHint");
				DefaultDragMarginHint = resources.GetString("DefaultDragMarginHint");
				EmptyOptionLabel = resources.GetString("EmptyOption");
				PrintOptionsButtonText = resources.GetString("PrintOptionsButtonText");
				// The message texts below carry "{0}" (or "{0}" and "{1}") placeholders, so a
				// translation needs the same placeholders in order to receive the same arguments.
				InvalidTypeNameMessage = resources.GetString("InvalidTypeName");
				InvalidPropNameMessage = resources.GetString("InvalidPropName");
				InvalidTabStopsMessage = resources.GetString("InvalidTabStop");
				InvalidColumnMarginsMessage = resources.GetString("InvalidMarginColumn");
				InvalidObjectReferenceMessage = resources.GetString("InvalidReference");
				IntersectingOutlineMessage = resources.GetString("InvalidRange");
				TextNotFoundMessage = resources.GetString("StringNotFound");
				StartPositionReachedMessage = resources.GetString("SearchReachedStartPos");
				// These four keys fill the Go To Line dialog's caption, label and buttons.
				GotoLineTitle = resources.GetString("DlgGoto");
				GotoLineLabel = resources.GetString("laEnterNewLine_Goto");
				GotoOkText = resources.GetString("btOK_Goto");
				GotoCancelText = resources.GetString("btCancel_Goto");
				// These keys fill the print settings dialog's caption, group boxes, check boxes
				// and buttons.
				PrintSettingsTitle = resources.GetString("DlgPrintOptions");
				FileToPrintLabel = resources.GetString("gbFileToPrint_PrintOptions");
				PrintOptionsLabel = resources.GetString("gbOptions_PrintOptions");
				FileNameLabel = resources.GetString("laFileName_PrintOptions");
				PrintSelectionCheck = resources.GetString("chbPrintSelection_PrintOptions");
				PrintHeaderCheck = resources.GetString("chbUseHeader_PrintOptions");
				PrintFooterCheck = resources.GetString("chbUseFooter_PrintOptions");
				PrintLineNumbersCheck = resources.GetString("chbLineNumbers_PrintOptions");
				PrintPageNumbersCheck = resources.GetString("chbPageNumbers_PrintOptions");
				PrintWordWrapCheck = resources.GetString("chbWordWrap_PrintOptions");
				PrintSyntaxCheck = resources.GetString("chbUseSyntax_PrintOptions");
				PrintColorCheck = resources.GetString("chbUseColors_PrintOptions");
				PrintProgressCheck = resources.GetString("chbDisplayProgress_PrintOptions");
				PrintOkText = resources.GetString("btOk_PrintOptions");
				PrintCancelText = resources.GetString("btCancel_PrintOptions");
				// These keys fill the find and replace dialog; the same dialog has separate titles
				// for find and for replace.
				FindTitle = resources.GetString("DlgSearch");
				ReplaceTitle = resources.GetString("DlgReplace");
				FindWhatLabel = resources.GetString("laFindWhat_SearchDlg");
				ReplaceWithLabel = resources.GetString("laReplaceWith_SearchDlg");
				MatchCaseCheck = resources.GetString("chbMatchCase_SearchDlg");
				MatchWholeWordCheck = resources.GetString("chbMatchWholeWord_SearchDlg");
				SearchHiddenTextCheck = resources.GetString("chbSearchHiddenText_SearchDlg");
				SearchUpCheck = resources.GetString("chbSearchUp_SearchDlg");
				UseRegexCheck = resources.GetString("chbUseRegularExpressions_SearchDlg");
				PromptOnReplaceCheck = resources.GetString("chbPromptOnReplace_SearchDlg");
				SearchGroupTitle = resources.GetString("gbSearch_SearchDlg");
				FromCursorRadio = resources.GetString("rbFromCursor_SearchDlg");
				EntireScopeRadio = resources.GetString("rbEntireScope_SearchDlg");
				SelectionOnlyCheck = resources.GetString("chbSelectionOnly_SearchDlg");
				FindNextButtonText = resources.GetString("btFindNext_SearchDlg");
				ReplaceButtonText = resources.GetString("btReplace_SearchDlg");
				ReplaceAllButtonText = resources.GetString("btReplaceAll_SearchDlg");
				MarkAllButtonText = resources.GetString("btMarkAll_SearchDlg");
				CloseButtonText = resources.GetString("btClose_SearchDlg");
				HelpButtonText = resources.GetString("btHelp_SearchDlg");
				// These keys fill the regular-expression helper entries of the search dialog, each
				// of which begins with the token it inserts.
				SingleCharHint = resources.GetString("miSingleChar_SearchDlg");
				ZeroOrMoreHint = resources.GetString("miZeroOrMore_SearchDlg");
				OneOrMoreHint = resources.GetString("miOneOrMore_SearchDlg");
				BeginLineHint = resources.GetString("miBeginLine_SearchDlg");
				EndLineHint = resources.GetString("miEndLine_SearchDlg");
				OneCharInSetHint = resources.GetString("miOneCharInSet_SearchDlg");
				OneCharNotInSetHint = resources.GetString("miOneCharNotInSet_SearchDlg");
				OrHint = resources.GetString("miOr_SearchDlg");
				EscapeHint = resources.GetString("miEscape_SearchDlg");
				TagExpressionHint = resources.GetString("miTag_SearchDlg");
				FindWhatTextHint = resources.GetString("miFindWhatText_SearchDlg");
				TaggedExpressionText = resources.GetString("miTagExpression_SearchDlg");
				ConfirmReplaceText = resources.GetString("ConfirmReplaceText");
				// The key "OccurencesReplaced" keeps this exact spelling, which differs from the
				// field name.
				OccurrencesReplacedFormat = resources.GetString("OccurencesReplaced");
				ConfirmCaption = resources.GetString("ConfirmReplace");
				// These display names come from the resources, so they change with the culture;
				// the *StyleName fields further down are never reloaded.
				IdentifiersName = resources.GetString("IdentsName");
				NumbersName = resources.GetString("NumbersName");
				ReswordsName = resources.GetString("ReswordsName");
				CommentsName = resources.GetString("CommentsName");
				StringsName = resources.GetString("StringsName");
				WhiteSpaceName = resources.GetString("WhiteSpaceName");
				DirectivesName = resources.GetString("DirectivesName");
				XmlCommentsName = resources.GetString("XMLCommentsName");
				HtmlTagsName = resources.GetString("HTMLTagsName");
				LineNumbersName = resources.GetString("LineNumbersName");
				HyperTextName = resources.GetString("HyperTextName");
				MisspelledWordsName = resources.GetString("MisspelledWordsName");
				SyntaxErrorsName = resources.GetString("SyntaxErrorsName");
				CodeSnippetsName = resources.GetString("CodeSnippetsName");
				SymbolsName = resources.GetString("SymbolsName");
				BracesName = resources.GetString("BracesName");
				OperatorsName = resources.GetString("OperatorsName");
				FunctionsName = resources.GetString("FunctionsName");
				ObjectsName = resources.GetString("ObjectsName");
				NewObjectsName = resources.GetString("NewObjectsName");
				LineModificatorChangedName = resources.GetString("LineModificatorChangedName");
				LineModificatorSavedName = resources.GetString("LineModificatorSavedName");
				LineSeparatorName = resources.GetString("LineSeparatorName");
				WindowColorName = resources.GetString("WindowColorName");
				BraceMatchingName = resources.GetString("BraceMatchingName");
				GutterPenColorName = resources.GetString("GutterPenColorName");
				CodeOutlinePenColorName = resources.GetString("CodeOutlinePenColorName");
				// The selection colour fields are filled from the keys "ActiveSelectionName" and
				// "InactiveSelectionName", which drop the word "Color".
				ActiveSelectionColorName = resources.GetString("ActiveSelectionName");
				InactiveSelectionColorName = resources.GetString("InactiveSelectionName");
				// The *InternalName fields are also loaded from the resources, so a culture's
				// resources can change them along with the display names.
				IdentsInternalName = resources.GetString("IdentsInternalName");
				NumbersInternalName = resources.GetString("NumbersInternalName");
				ReswordsInternalName = resources.GetString("ReswordsInternalName");
				CommentsInternalName = resources.GetString("CommentsInternalName");
				StringsInternalName = resources.GetString("StringsInternalName");
				WhiteSpaceInternalName = resources.GetString("WhiteSpaceInternalName");
				DirectivesInternalName = resources.GetString("DirectivesInternalName");
				XmlCommentsInternalName = resources.GetString("XMLCommentsInternalName");
				HtmlTagsInternalName = resources.GetString("HTMLTagsInternalName");
				LineNumbersInternalName = resources.GetString("LineNumbersInternalName");
				HyperTextInternalName = resources.GetString("HyperTextInternalName");
				// SpellingInternalName is filled from the key "MisspelledWordsInternalName".
				SpellingInternalName = resources.GetString("MisspelledWordsInternalName");
				SyntaxErrorsInternalName = resources.GetString("SyntaxErrorsInternalName");
				CodeSnippetsInternalName = resources.GetString("CodeSnippetsInternalName");
				SymbolsInternalName = resources.GetString("SymbolsInternalName");
				BracesInternalName = resources.GetString("BracesInternalName");
				OperatorsInternalName = resources.GetString("OperatorsInternalName");
				FunctionsInternalName = resources.GetString("FunctionsInternalName");
				ObjectsInternalName = resources.GetString("ObjectsInternalName");
				NewObjectsInternalName = resources.GetString("NewObjectsInternalName");
				LineModificatorChangedInternalName = resources.GetString("LineModificatorChangedInternalName");
				LineModificatorSavedInternalName = resources.GetString("LineModificatorSavedInternalName");
				LineSeparatorInternalName = resources.GetString("LineSeparatorInternalName");
				WindowColorInternalName = resources.GetString("WindowColorInternalName");
				BraceMatchingInternalName = resources.GetString("BraceMatchingInternalName");
				GutterPenColorInternalName = resources.GetString("GutterPenColorInternalName");
				CodeOutlinePenColorInternalName = resources.GetString("CodeOutlinePenColorInternalName");
				ActiveSelectionColorInternalName = resources.GetString("ActiveSelectionInternalName");
				InactiveSelectionColorInternalName = resources.GetString("InactiveSelectionInternalName");
				// These keys fill the syntax settings dialog: its tree tabs, tab pages, group
				// boxes, check boxes, labels and buttons.
				SyntaxSettingsTitle = resources.GetString("DlgSyntaxSettings");
				OptionsTabText = resources.GetString("tvProperties_Options_SyntaxSettingDlg");
				GeneralTabText = resources.GetString("tvProperties_General_SyntaxSettingDlg");
				FontsAndColorsTabText = resources.GetString("tvProperties_FontsWithColors_SyntaxSettingDlg");
				AdditionalTabText = resources.GetString("tvProperties_Additional_SyntaxSettingDlg");
				KeyboardTabText = resources.GetString("tvProperties_Keyboard_SyntaxSettingDlg");
				GeneralGroupText = resources.GetString("tpGeneral_SyntaxSettingDlg");
				FontsAndColorsGroupText = resources.GetString("tpFontsAndColors_SyntaxSettingDlg");
				AdditionalGroupText = resources.GetString("tpAdditional_SyntaxSettingDlg");
				DocumentGroupText = resources.GetString("gbDocument_SyntaxSettingDlg");
				GutterMarginGroupText = resources.GetString("gbGutterMargin_SyntaxSettingDlg");
				LineNumbersGroupText = resources.GetString("gbLineNumbers_SyntaxSettingDlg");
				WordWrapCheck = resources.GetString("chbWordWrap_SyntaxSettingDlg");
				HighlightUrlsCheck = resources.GetString("chbHighlightUrls_SyntaxSettingDlg");
				DragAndDropCheck = resources.GetString("chbDragAndDrop_SyntaxSettingDlg");
				VerticalScrollBarCheck = resources.GetString("chbVertScrollBar_SyntaxSettingDlg");
				HorizontalScrollBarCheck = resources.GetString("chbHorzScrollBar_SyntaxSettingDlg");
				ForcedCheck = resources.GetString("chbForced_SyntaxSettingDlg");
				ShowGutterCheck = resources.GetString("chbShowGutter_SyntaxSettingDlg");
				ShowMarginCheck = resources.GetString("chbShowMargin_SyntaxSettingDlg");
				GutterWidthLabel = resources.GetString("laGutterWidth_SyntaxSettingDlg");
				MarginPositionLabel = resources.GetString("laMarginPosition_SyntaxSettingDlg");
				ShowLineNumbersCheck = resources.GetString("chbLineNumbers_SyntaxSettingDlg");
				LineNumbersOnGutterCheck = resources.GetString("chbLineNumbersOnGutter_SyntaxSettingDlg");
				FontLabel = resources.GetString("laFont_SyntaxSettingDlg");
				SizeLabel = resources.GetString("laSize_SyntaxSettingDlg");
				DisplayItemsLabel = resources.GetString("laDisplayItems_SyntaxSettingDlg");
				DescriptionLabel = resources.GetString("laDescription_SyntaxSettingDlg");
				ForeColorLabel = resources.GetString("laForeColor_SyntaxSettingDlg");
				BackColorLabel = resources.GetString("laBackColor_SyntaxSettingDlg");
				AttributesLabel = resources.GetString("gbFontAttributes_SyntaxSettingDlg");
				BoldCheck = resources.GetString("chbBold_SyntaxSettingDlg");
				ItalicCheck = resources.GetString("chbItalic_SyntaxSettingDlg");
				UnderlineCheck = resources.GetString("chbUnderline_SyntaxSettingDlg");
				SampleLabel = resources.GetString("laSample_SyntaxSettingDlg");
				SampleText = resources.GetString("laSampleText_SyntaxSettingDlg");
				NavigateOptionsGroupText = resources.GetString("gbNavigateOptions_SyntaxSettingDlg");
				OutlineOptionsGroupText = resources.GetString("gbOutlineOptions_SyntaxSettingDlg");
				TabOptionsGroupText = resources.GetString("gbTabOptions_SyntaxSettingDlg");
				BeyondEolCheck = resources.GetString("chbBeyondEol_SyntaxSettingDlg");
				BeyondEofCheck = resources.GetString("chbBeyondEof_SyntaxSettingDlg");
				MoveOnRightButtonCheck = resources.GetString("chbMoveOnRightButton_SyntaxSettingDlg");
				AllowOutliningCheck = resources.GetString("chbAllowOutlining_SyntaxSettingDlg");
				ShowHintsCheck = resources.GetString("chbShowHints_SyntaxSettingDlg");
				TabSizesLabel = resources.GetString("laTabSizes_SyntaxSettingDlg");
				InsertSpacesRadio = resources.GetString("rbInsertSpaces_SyntaxSettingDlg");
				KeepTabsRadio = resources.GetString("rbKeepTabs_SyntaxSettingDlg");
				SyntaxOkButtonText = resources.GetString("btOK_SyntaxSettingDlg");
				SyntaxCancelButtonText = resources.GetString("btCancel_SyntaxSettingDlg");
				AddColorThemeButtonText = resources.GetString("btAddColorTheme_SyntaxSettingDlg");
				DeleteColorThemeButtonText = resources.GetString("btDeleteColorTheme_SyntaxSettingDlg");
				// These three keys end in "_SyntaxSettingsDlg", unlike the "_SyntaxSettingDlg"
				// suffix of their neighbours, and must be matched exactly.
				WhiteSpaceCaption = resources.GetString("chbWhiteSpaceCaption_SyntaxSettingsDlg");
				LineModificatorCaption = resources.GetString("chbLineModificatorCaption_SyntaxSettingsDlg");
				LineSeparatorCaption = resources.GetString("chbLineSeparatorCaption_SyntaxSettingsDlg");
				KeyboardMappingSchemeLabel = resources.GetString("laKeyboardMappingScheme_SyntaxSettingDlg");
				ShowCommandsLabel = resources.GetString("laShowCommands_SyntaxSettingDlg");
				ShortcutsLabel = resources.GetString("laShortcuts_SyntaxSettingDlg");
				UseShortcutLabel = resources.GetString("laUseShortcut_SyntaxSettingDlg");
				PressShortcutKeysLabel = resources.GetString("laShortcutKeys_SyntaxSettingDlg");
				ShortcutCurrentlyUsedLabel = resources.GetString("laShortcutCurrentlyUsed_SyntaxSettingDlg");
				SaveSchemeAsButtonText = resources.GetString("btSaveSchemeAs_SyntaxSettingDlg");
				DeleteSchemeButtonText = resources.GetString("btDeleteScheme_SyntaxSettingDlg");
				RemoveShortcutButtonText = resources.GetString("btRemoveShortcut_SyntaxSettingDlg");
				AssignShortcutsButtonText = resources.GetString("btAssignShortcuts_SyntaxSettingDlg");
				// These keys fill the editor's default context menu.
				UndoMenuText = resources.GetString("miUndo_DefaultMenu");
				RedoMenuText = resources.GetString("miRedo_DefaultMenu");
				CutMenuText = resources.GetString("miCut_DefaultMenu");
				CopyMenuText = resources.GetString("miCopy_DefaultMenu");
				PasteMenuText = resources.GetString("miPaste_DefaultMenu");
				DeleteMenuText = resources.GetString("miDelete_DefaultMenu");
				SelectAllMenuText = resources.GetString("miSelectAll_DefaultMenu");
			}
			catch
			{
			}
		}

		/// <summary>
		/// ApplyCulture never reassigns this field. ColorComboBox uses it both for its first list
		/// item and for the text drawn beside that item's swatch, so that entry reads "None" in
		/// every culture. EmptyOptionLabel, by contrast, is localized.
		/// </summary>
		public static string NoneOptionText = "None";

		/// <summary>
		/// ApplyCulture does not reload this caption, so it stays English.
		/// </summary>
		public static string ErrorCaption = "Error";

		/// <summary>
		/// The default joins the link text to the hint with a "&lt;BR&gt;" tag, but the text loaded
		/// by ApplyCulture uses CRLF instead.
		/// </summary>
		public static string DefaultHyperTextHint = "{0}<BR>Ctrl + Click to follow link";

		public static string DefaultDragMarginHint = "Ctrl + Click to drag the margin";

		/// <summary>
		/// Takes two arguments; for 3 and 10 it formats as "3 of 10".
		/// </summary>
		public static string NofFormat = "{0} of {1}";

		/// <summary>
		/// The &lt;b&gt; tags wrap the first argument; for 5 and 120 the result is "Line
		/// &lt;b&gt;5&lt;/b&gt; of 120". PageNofFormat follows the same pattern.
		/// </summary>
		public static string LineNofFormat = "Line <b>{0}</b> of {1}";

		public static string LineLabel = "Line";

		public static string PageNofFormat = "Page <b>{0}</b> of {1}";

		public static string PageLabel = "Page";

		/// <summary>
		/// This and the three messages after it take one argument, the rejected value, in place of
		/// "{0}".
		/// </summary>
		public static string InvalidTypeNameMessage = "Invalid Type Name: {0}";

		public static string InvalidPropNameMessage = "Invalid Property Name: {0}";

		public static string InvalidTabStopsMessage = "Invalid Tab Stops: {0}";

		public static string InvalidColumnMarginsMessage = "Invalid Column margins: {0}";

		public static string InvalidObjectReferenceMessage = "Invalid Object Reference: {0}";

		/// <summary>
		/// Takes the two ends of the rejected range as {0} and {1}.
		/// </summary>
		public static string IntersectingOutlineMessage = "Can't create intersecting outline section. Range :{0}, {1}";

		/// <summary>
		/// Takes the searched-for text as {0}; StartPositionReachedMessage does the same.
		/// </summary>
		public static string TextNotFoundMessage = "The specified text was not found. Text : {0}";

		public static string StartPositionReachedMessage = "Find reached the starting point of the search. Text : {0}";

		/// <summary>
		/// None of the parser messages from here through EndOfFileText is touched by ApplyCulture,
		/// so they stay English in every culture.
		/// </summary>
		public static string NamespaceContentsError = "A namespace can only contain types and namespace declarations";

		public static string NamespaceAccessModifierError = "Namespace elements cannot be explicitly declared as private, protected or protected internal";

		public static string NamespaceModifiersError = "A namespace declaration cannot have modifiers or attributes";

		public static string ArglistParameterError = "An arglist parameter must be the last parameter in a formal parameter list";

		public static string ArraySpecifierError = "Array type specifier, [], must appear before parameter name";

		public static string DefaultParameterError = "Default parameter specifiers are not permitted";

		public static string StackallocTypeError = "A stackalloc expression requires [] after type";

		public static string InterfaceMembersError = "interfaces can contain properties, methods and events only";

		public static string InterfaceDefinitionError = "interface members cannot have a definition";

		public static string SyntaxErrorText = "Syntax error";

		/// <summary>
		/// Holds only the word "expected", without the token that precedes it.
		/// </summary>
		public static string ExpectedText = "expected";

		public static string IdentifierExpectedText = "Identifier expected";

		public static string InExpectedText = "in expected";

		public static string CatchOrFinallyExpectedText = "catch or finally expected";

		public static string FixedInitializerError = "You must provide an initializer in a fixed or using statement declaration";

		public static string NewExpressionError = "new expression requires () or [] after type";

		public static string WhileExpectedText = "while expected";

		public static string TypeExpectedText = "Type expected";

		public static string EndOfFileText = "End of file found";

		/// <summary>
		/// Takes a count; 2 formats as "(+ 2 overloads)".
		/// </summary>
		public static string OverloadsCountFormat = "(+ {0} overloads)";

		/// <summary>
		/// The trailing space separates the prefix from whatever text follows it.
		/// </summary>
		public static string InsertSnippetPrefix = "Insert Snippet: ";

		/// <summary>
		/// Takes the shortcut as {0}; it is not reloaded by ApplyCulture.
		/// </summary>
		public static string ShortcutFormat = "Shorcut: {0}";

		/// <summary>
		/// The single argument fills both places; "Point" yields "new Point(Point);".
		/// </summary>
		public static string SnippetTemplate = "new {0}({0});";

		/// <summary>
		/// Has the same shape as SnippetTemplate, wrapped in &lt;b&gt; tags and followed by a hint
		/// to press Tab.
		/// </summary>
		public static string SnippetTemplateHint = "<b>new {0}({0});</b> (Press Tab to insert)";

		/// <summary>
		/// Takes the lowest and highest allowed line numbers; 1 and 250 give "Line number (1 -
		/// 250)".
		/// </summary>
		public static string LineNumberCaptionFormat = "Line number ({0} - {1})";

		public static string GotoLineTitle = "Goto Line";

		public static string GotoLineLabel = "Line number:";

		public static string GotoOkText = "OK";

		public static string GotoCancelText = "Cancel";

		/// <summary>
		/// A single "&amp;" marks the following letter as the Windows Forms access key and is not
		/// shown, so this label shows "Options" with "O" as its key.
		/// </summary>
		public static string PrintOptionsButtonText = "&Options";

		public static string PrintSettingsTitle = "Print Settings";

		public static string FileToPrintLabel = "File to Print:";

		public static string PrintOptionsLabel = "Options:";

		public static string FileNameLabel = "File Name:";

		public static string PrintSelectionCheck = "Print selection";

		public static string PrintHeaderCheck = "Header";

		public static string PrintFooterCheck = "Footer";

		public static string PrintLineNumbersCheck = "Line Numbers";

		public static string PrintPageNumbersCheck = "Page Numbers";

		public static string PrintWordWrapCheck = "Word Wrap";

		public static string PrintSyntaxCheck = "Syntax print";

		public static string PrintColorCheck = "Color print";

		public static string PrintProgressCheck = "Display progress";

		public static string PrintOkText = "OK";

		public static string PrintCancelText = "Cancel";

		public static string FindTitle = "Find";

		public static string ReplaceTitle = "Replace";

		/// <summary>
		/// The access key here is "n"; each "&amp;" in the search dialog texts below marks the key
		/// for its control.
		/// </summary>
		public static string FindWhatLabel = "Fi&nd what:";

		public static string ReplaceWithLabel = "Re&place with:";

		public static string MatchCaseCheck = "Match &case";

		public static string MatchWholeWordCheck = "Match &whole word";

		public static string SearchHiddenTextCheck = "Search &hidden text";

		public static string SearchUpCheck = "Search &up";

		public static string UseRegexCheck = "Use &regular expressions";

		public static string PromptOnReplaceCheck = "Prompt on replace";

		public static string SearchGroupTitle = "Search";

		public static string FromCursorRadio = "From cursor";

		public static string EntireScopeRadio = "&Entire scope";

		public static string SelectionOnlyCheck = "Selection &Only";

		public static string FindNextButtonText = "&Find Next";

		public static string ReplaceButtonText = "&Replace";

		public static string ReplaceAllButtonText = "Replace &All";

		public static string MarkAllButtonText = "&Mark All";

		public static string CloseButtonText = "Close";

		public static string HelpButtonText = "Help";

		/// <summary>
		/// Each regex hint starts with the token it stands for, followed by a space and a
		/// description.
		/// </summary>
		public static string SingleCharHint = ". Any single character";

		public static string ZeroOrMoreHint = "* Zero or more";

		public static string OneOrMoreHint = "+ One or more";

		public static string BeginLineHint = "^ Beginning of line";

		public static string EndLineHint = "$ End of line";

		public static string OneCharInSetHint = "[] Any one character in the set";

		public static string OneCharNotInSetHint = "[^] Any one character not in the set";

		public static string OrHint = "| Or";

		/// <summary>
		/// The C# escape "\\" puts a single backslash at the start of the text.
		/// </summary>
		public static string EscapeHint = "\\ Escape Special Character";

		public static string TagExpressionHint = "{} Tag expression";

		/// <summary>
		/// "$0" is the token shown for the whole found text.
		/// </summary>
		public static string FindWhatTextHint = "$0 Find What Text";

		public static string TaggedExpressionText = "Tagged Expression";

		/// <summary>
		/// Takes the found text as {0}.
		/// </summary>
		public static string ConfirmReplaceText = "Replace this occurrence of {0}";

		/// <summary>
		/// Takes the number of replacements as {0}; 4 gives "4 occurence(s) replaced.".
		/// </summary>
		public static string OccurrencesReplacedFormat = "{0} occurence(s) replaced.";

		public static string ConfirmCaption = "Confirm";

		/// <summary>
		/// These lowercase style names, through SyntaxErrorsStyleName, are never reloaded by
		/// ApplyCulture, so changing the culture leaves them as written here.
		/// </summary>
		public static string IdentsStyleName = "idents";

		public static string NumbersStyleName = "numbers";

		public static string ReswordsStyleName = "reswords";

		public static string CommentsStyleName = "comments";

		public static string XmlCommentsStyleName = "xmlcomments";

		public static string SymbolsStyleName = "symbols";

		public static string WhiteSpaceStyleName = "whitespace";

		public static string StringsStyleName = "strings";

		public static string DirectivesStyleName = "directives";

		public static string SyntaxErrorsStyleName = "syntaxerrors";

		/// <summary>
		/// The human-readable names from here through InactiveSelectionColorName are all replaced
		/// by ApplyCulture.
		/// </summary>
		public static string IdentifiersName = "Identifiers";

		public static string NumbersName = "Numbers";

		public static string ReswordsName = "ResWords";

		public static string CommentsName = "Comments";

		public static string StringsName = "Strings";

		public static string WhiteSpaceName = "WhiteSpace";

		public static string DirectivesName = "Directives";

		public static string XmlCommentsName = "XML Comments";

		public static string HtmlTagsName = "HTML tags";

		public static string LineNumbersName = "Line Numbers";

		public static string HyperTextName = "HyperText";

		public static string MisspelledWordsName = "Misspelled Words";

		public static string SymbolsName = "Symbols";

		public static string BracesName = "Braces";

		public static string OperatorsName = "Operators";

		public static string FunctionsName = "Functions";

		public static string ObjectsName = "Objects";

		public static string NewObjectsName = "New Objects";

		public static string SyntaxErrorsName = "Syntax Errors";

		public static string CodeSnippetsName = "Code Snippets";

		public static string LineModificatorChangedName = "Line Modificator Changed";

		public static string LineModificatorSavedName = "Line Modificator Saved";

		public static string LineSeparatorName = "Line Separator";

		public static string WindowColorName = "Window Color";

		public static string BraceMatchingName = "Brace Matching";

		public static string GutterPenColorName = "Gutter Pen Color";

		public static string CodeOutlinePenColorName = "Code Outline Pen Color";

		public static string ActiveSelectionColorName = "Active Selection Color";

		public static string InactiveSelectionColorName = "Inactive Selection Color";

		/// <summary>
		/// The lowercase internal names from here through InactiveSelectionColorInternalName are
		/// replaced by ApplyCulture. Several start with the same value as the matching *StyleName
		/// field (for example, "idents").
		/// </summary>
		public static string IdentsInternalName = "idents";

		public static string NumbersInternalName = "numbers";

		public static string ReswordsInternalName = "reswords";

		public static string CommentsInternalName = "comments";

		public static string StringsInternalName = "strings";

		public static string WhiteSpaceInternalName = "whitespace";

		public static string DirectivesInternalName = "directives";

		public static string XmlCommentsInternalName = "xmlcomments";

		public static string HtmlTagsInternalName = "htmltags";

		public static string LineNumbersInternalName = "linenumbers";

		public static string HyperTextInternalName = "hypertext";

		public static string SpellingInternalName = "spelling";

		public static string SyntaxErrorsInternalName = "syntax errors";

		public static string CodeSnippetsInternalName = "codes nippets";

		public static string SymbolsInternalName = "symbols";

		public static string BracesInternalName = "braces";

		public static string OperatorsInternalName = "operators";

		public static string FunctionsInternalName = "functions";

		public static string ObjectsInternalName = "objects";

		public static string NewObjectsInternalName = "newobjects";

		public static string LineModificatorChangedInternalName = "linemodificatorchanged";

		public static string LineModificatorSavedInternalName = "linemodificatorsaved";

		public static string LineSeparatorInternalName = "lineseparator";

		public static string WindowColorInternalName = "windowcolor";

		public static string BraceMatchingInternalName = "bracematching";

		public static string GutterPenColorInternalName = "gutterpencolor";

		public static string CodeOutlinePenColorInternalName = "codeoutlinepencolor";

		public static string ActiveSelectionColorInternalName = "activeselectioncolor";

		public static string InactiveSelectionColorInternalName = "inactiveselectioncolor";

		/// <summary>
		/// Starts with the same text as NoneOptionText, but only this field is localized.
		/// </summary>
		public static string EmptyOptionLabel = "None";

		public static string SyntaxSettingsTitle = "Syntax Settings";

		public static string OptionsTabText = "Options";

		public static string GeneralTabText = "General";

		public static string FontsAndColorsTabText = "Fonts and Colors";

		public static string AdditionalTabText = "Additional";

		public static string KeyboardTabText = "Keyboard";

		public static string GeneralGroupText = "General";

		/// <summary>
		/// "&amp;&amp;" shows a literal ampersand in Windows Forms text, so this displays as
		/// "Fonts&amp;Colors"; GutterMarginGroupText works the same way.
		/// </summary>
		public static string FontsAndColorsGroupText = "Fonts&&Colors";

		public static string AdditionalGroupText = "Additional";

		public static string DocumentGroupText = "Document";

		public static string GutterMarginGroupText = "Gutter&&Margin";

		public static string LineNumbersGroupText = "Line Numbers";

		public static string WordWrapCheck = "Word Wrap";

		public static string HighlightUrlsCheck = "Highlight Urls";

		public static string DragAndDropCheck = "&Drag and drop text";

		public static string VerticalScrollBarCheck = "&Vertical scroll bar";

		public static string HorizontalScrollBarCheck = "&Horizontal scroll bar";

		public static string ForcedCheck = "Forced";

		public static string ShowGutterCheck = "Show Gutter";

		public static string ShowMarginCheck = "Show Margin";

		public static string GutterWidthLabel = "Gutter width:";

		public static string MarginPositionLabel = "Margin position:";

		public static string ShowLineNumbersCheck = "Show Line Numbers";

		public static string LineNumbersOnGutterCheck = "Display on Gutter";

		public static string FontLabel = "Font:";

		public static string SizeLabel = "&Size:";

		public static string DisplayItemsLabel = "&Display items:";

		public static string DescriptionLabel = "Description:";

		public static string ForeColorLabel = "Fore Color:";

		public static string BackColorLabel = "Back Color:";

		public static string AttributesLabel = "Attributes:";

		public static string BoldCheck = "Bold";

		public static string ItalicCheck = "Italic";

		public static string UnderlineCheck = "Underline";

		public static string SampleLabel = "Sample:";

		/// <summary>
		/// Text drawn in the font preview, mixing upper- and lower-case letters.
		/// </summary>
		public static string SampleText = "AaBbYyZz";

		public static string NavigateOptionsGroupText = "Navigate Options";

		public static string OutlineOptionsGroupText = "Outline Options";

		public static string TabOptionsGroupText = "Tab Options";

		public static string BeyondEolCheck = "Beyond Eol";

		public static string BeyondEofCheck = "Beyond Eof";

		public static string MoveOnRightButtonCheck = "Move on Right Button";

		public static string AllowOutliningCheck = "Allow outlining";

		public static string ShowHintsCheck = "Show Hints";

		public static string TabSizesLabel = "Tab Sizes:";

		/// <summary>
		/// The "&amp;" makes "p" the access key; in KeepTabsRadio it is "K".
		/// </summary>
		public static string InsertSpacesRadio = "Insert s&paces";

		public static string KeepTabsRadio = "&Keep tabs";

		public static string SyntaxOkButtonText = "OK";

		public static string SyntaxCancelButtonText = "Cancel";

		public static string AddColorThemeButtonText = "Add Color Theme";

		public static string DeleteColorThemeButtonText = "Delete Color Theme";

		public static string WhiteSpaceCaption = "White space";

		public static string LineModificatorCaption = "Line modificator";

		public static string LineSeparatorCaption = "Line separator";

		public static string KeyboardMappingSchemeLabel = "Keyboard mapping scheme:";

		public static string ShowCommandsLabel = "Show commands containing:";

		public static string ShortcutsLabel = "Shortcut(s) for selected command:";

		public static string UseShortcutLabel = "Use new shortcut in:";

		public static string PressShortcutKeysLabel = "Press shortcut key(s):";

		public static string ShortcutCurrentlyUsedLabel = "Shortcut currently used by:";

		public static string SaveSchemeAsButtonText = "Save As...";

		public static string DeleteSchemeButtonText = "Delete";

		public static string RemoveShortcutButtonText = "Remove";

		public static string AssignShortcutsButtonText = "Assign";

		/// <summary>
		/// These seven texts, through SelectAllMenuText, label the default context menu and are
		/// reloaded by ApplyCulture.
		/// </summary>
		public static string UndoMenuText = "Undo";

		public static string RedoMenuText = "Redo";

		public static string CutMenuText = "Cut";

		public static string CopyMenuText = "Copy";

		public static string PasteMenuText = "Paste";

		public static string DeleteMenuText = "Delete";

		public static string SelectAllMenuText = "Select All";
	}
}
