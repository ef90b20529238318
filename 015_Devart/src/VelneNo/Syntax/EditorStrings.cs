/*
 * Collects the fixed English captions, labels, button texts and messages used by the syntax scheme
 * builder and editor dialogs. The fields are public static and not readonly, so any code can
 * replace a text at run time, and later readers get the new value.
 */
namespace VelneNo.Syntax;

internal class EditorStrings
{
	/// <summary>
	/// Holds the same text as BuilderTitle, but the two are separate fields, so changing one leaves
	/// the other as it was.
	/// </summary>
	public static string BuilderTitleShort = "Syntax Scheme Builder";

	public static string EditorTitle = "Syntax Scheme Editor";

	public static string GeneralTab = "General";

	public static string StylesTab = "Styles";

	public static string StatesTab = "States";

	public static string GeneralCaption = "General";

	public static string StylesCaption = "Styles";

	public static string StatesCaption = "States";

	public static string AuthorLabel = "Author:";

	public static string SchemeNameLabel = "Scheme Name:";

	public static string DescriptionHeader = "Description";

	public static string CopyrightLabel = "Copyright:";

	public static string StylePropertiesTitle = "Style Properties";

	public static string NameLabel = "Name:";

	public static string DescriptionLabel = "Description:";

	public static string ForeColorLabel = "Fore Color:";

	public static string BackColorLabel = "Back Color:";

	public static string FontStylesLabel = "Font Styles";

	public static string BoldText = "Bold";

	public static string ItalicText = "Italic";

	public static string UnderlineText = "Underline";

	public static string StrikeOutText = "StrikeOut";

	public static string PlainText = "Plain Text";

	public static string SampleText = "AaBbYyZz";

	public static string StatePropertiesTitle = "State Properties";

	public static string StateNameLabel = "Name:";

	public static string StateDescriptionLabel = "Description:";

	public static string CaseSensitiveLabel = "Case Sensitive";

	public static string BlockPropertiesTitle = "Block Properties";

	public static string BlockNameLabel = "Name:";

	public static string BlockDescriptionHeader = "Description";

	public static string LeaveStateLabel = "Leave State:";

	public static string StyleLabel = "Style:";

	public static string ExpressionsLabel = "Expressions:";

	public static string ReswordSetPropertiesTitle = "Resword Set Properties";

	public static string ReswordSetNameLabel = "Name:";

	public static string ReswordStyleLabel = "Resword Style:";

	public static string ReswordsLabel = "Reswords";

	public static string LoadText = "Load";

	public static string SaveText = "Save";

	public static string ClearText = "Clear";

	/// <summary>
	/// When used as Windows Forms control text, the ampersand marks O as the access key and is not
	/// displayed.
	/// </summary>
	public static string OkText = "&OK";

	public static string CancelText = "Cancel";

	public static string BuilderTitle = "Syntax Scheme Builder";

	public static string ReswordItem = "Resword";

	public static string StyleItem = "Style";

	public static string StateItem = "State";

	public static string BlockItem = "Syntax Block";

	public static string ReswordSetItem = "Resword Set";

	public static string AddText = "Add";

	public static string EditText = "Edit";

	public static string DeleteText = "Delete";

	public static string NewReswordName = "NewResword";

	public static string NewExpressionName = "NewExpression";

	/// <summary>
	/// Format string in which {0} takes the state and {1} the syntax block; for example,
	/// string.Format with "Code" and 2 gives "State Code, Syntax block 2 : LeaveState is empty".
	/// </summary>
	public static string LeaveStateMissingMessage = "State {0}, Syntax block {1} : LeaveState is empty";

	/// <summary>
	/// Uses the same two placeholders as LeaveStateMissingMessage, reporting a block that has no
	/// style.
	/// </summary>
	public static string StyleMissingMessage = "State {0}, Syntax block {1} : Style is empty";

	/// <summary>
	/// Adds {2} for the resword set after the state and block placeholders.
	/// </summary>
	public static string ReswordStyleMissingMessage = "State {0}, Syntax block {1}, ReswordSet {2} : ReswordStyle is empty";

	public static string ExitConfirmMessage = "Exit without changes?";

	public static string ConfirmationCaption = "Confirmation";

	/// <summary>
	/// Title for the prompt about an incomplete scheme; the matching message asks whether to save
	/// anyway.
	/// </summary>
	public static string IncompleteSchemeTitle = "Scheme is incomplete";

	public static string IncompleteSchemeMessage = "Scheme is incomplete. Save changes?";
}
