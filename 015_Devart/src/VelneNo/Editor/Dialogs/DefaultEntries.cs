/*
 * Supplies the default list of editor style entries, each pairing a LocalizedStrings display name
 * with an internal name and colors from EditorDefaults or Palette. Defaults is built once, when
 * the class is first used. ResetDefaults swaps in a freshly built array, so in-place edits to the
 * old array are dropped.
 */
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Editor.Dialogs;

internal class DefaultEntries
{
	/// <summary>
	/// This field is public and writable. StyleDefinition is a struct, so Defaults[i].ForeColor = x
	/// changes the shared entry itself, while reading an entry into a local gives a copy. Code that
	/// kept the old array reference does not see a reset.
	/// </summary>
	public static StyleDefinition[] Defaults = BuildDefaults();

	/// <summary>
	/// Returns a new array on every call, so the caller gets entries that are independent of the
	/// current Defaults.
	/// </summary>
	public static StyleDefinition[] BuildDefaults()
	{
		// Entries built from only two names get Palette.WindowTextColor on an empty back color.
		// Only Comments, Strings and XmlComments are built with IsEnabled true. HyperText alone
		// gets EditorDefaults.UnderlineStyle instead of FontStyle.Regular.
		return new StyleDefinition[]
		{
			new StyleDefinition(LocalizedStrings.SymbolsName, LocalizedStrings.SymbolsInternalName),
			new StyleDefinition(LocalizedStrings.BracesName, LocalizedStrings.BracesInternalName),
			new StyleDefinition(LocalizedStrings.OperatorsName, LocalizedStrings.OperatorsInternalName),
			new StyleDefinition(LocalizedStrings.FunctionsName, LocalizedStrings.FunctionsInternalName),
			new StyleDefinition(LocalizedStrings.ObjectsName, LocalizedStrings.ObjectsInternalName),
			new StyleDefinition(LocalizedStrings.NewObjectsName, LocalizedStrings.NewObjectsInternalName),
			new StyleDefinition(LocalizedStrings.IdentifiersName, LocalizedStrings.IdentsInternalName),
			new StyleDefinition(LocalizedStrings.NumbersName, LocalizedStrings.NumbersInternalName),
			new StyleDefinition(LocalizedStrings.ReswordsName, LocalizedStrings.ReswordsInternalName, EditorDefaults.NumberColor),
			new StyleDefinition(LocalizedStrings.CommentsName, LocalizedStrings.CommentsInternalName, EditorDefaults.StringColor, Color.Empty, FontStyle.Regular, true),
			new StyleDefinition(LocalizedStrings.StringsName, LocalizedStrings.StringsInternalName, EditorDefaults.PreprocessorColor, Color.Empty, FontStyle.Regular, true),
			new StyleDefinition(LocalizedStrings.DirectivesName, LocalizedStrings.DirectivesInternalName, EditorDefaults.CommentTextColor),
			new StyleDefinition(LocalizedStrings.XmlCommentsName, LocalizedStrings.XmlCommentsInternalName, EditorDefaults.OperatorColor, Color.Empty, FontStyle.Regular, true),
			new StyleDefinition(LocalizedStrings.HtmlTagsName, LocalizedStrings.HtmlTagsInternalName, EditorDefaults.KeywordTextColor),
			new StyleDefinition(LocalizedStrings.WhiteSpaceName, LocalizedStrings.WhiteSpaceInternalName),
			new StyleDefinition(LocalizedStrings.LineNumbersName, LocalizedStrings.LineNumbersInternalName, EditorDefaults.KeywordColor),
			new StyleDefinition(LocalizedStrings.HyperTextName, LocalizedStrings.HyperTextInternalName, EditorDefaults.TypeColor, Color.Empty, EditorDefaults.UnderlineStyle, false),
			new StyleDefinition(LocalizedStrings.MisspelledWordsName, LocalizedStrings.SpellingInternalName, EditorDefaults.WarningColor),
			new StyleDefinition(LocalizedStrings.WindowColorName, LocalizedStrings.WindowColorInternalName, Color.Empty, Palette.WindowBackground),
			new StyleDefinition(LocalizedStrings.BraceMatchingName, LocalizedStrings.BraceMatchingInternalName, EditorDefaults.TextColor, EditorDefaults.NoColor),
			new StyleDefinition(LocalizedStrings.GutterPenColorName, LocalizedStrings.GutterPenColorInternalName, EditorDefaults.DisabledTextColor, EditorDefaults.ControlFaceColor),
			new StyleDefinition(LocalizedStrings.LineModificatorChangedName, LocalizedStrings.LineModificatorChangedInternalName, EditorDefaults.WarningHighlightColor, Color.Empty),
			new StyleDefinition(LocalizedStrings.LineModificatorSavedName, LocalizedStrings.LineModificatorSavedInternalName, EditorDefaults.AddedTextColor, Color.Empty),
			new StyleDefinition(LocalizedStrings.LineSeparatorName, LocalizedStrings.LineSeparatorInternalName, EditorDefaults.ControlTextColor, Color.Empty),
			new StyleDefinition(LocalizedStrings.CodeOutlinePenColorName, LocalizedStrings.CodeOutlinePenColorInternalName, EditorDefaults.DarkGutterColor, Color.Empty),
			new StyleDefinition(LocalizedStrings.ActiveSelectionColorName, LocalizedStrings.ActiveSelectionColorInternalName, EditorDefaults.SelectionTextColor, EditorDefaults.SelectionColor),
			new StyleDefinition(LocalizedStrings.InactiveSelectionColorName, LocalizedStrings.InactiveSelectionColorInternalName, EditorDefaults.InactiveTextColor, EditorDefaults.InactiveCaptionColor)
		};
	}

	/// <summary>
	/// Replaces the Defaults reference rather than overwriting its elements, so an array obtained
	/// earlier keeps any edits made to it.
	/// </summary>
	public static void ResetDefaults()
	{
		Defaults = BuildDefaults();
	}
}
