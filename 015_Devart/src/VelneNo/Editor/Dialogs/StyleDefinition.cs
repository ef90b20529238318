/*
 * Holds one editable style entry as a mutable value type. The shorter constructors all chain to
 * the full one, filling in a Color.Empty back color, FontStyle.Regular and IsEnabled false. The
 * two-name form also uses Palette.WindowTextColor as the fore color.
 */
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Editor.Dialogs;

internal struct StyleDefinition
{
	public string Name;

	/// <summary>
	/// DefaultEntries passes the internal name as this value.
	/// </summary>
	public string Description;

	public Color ForeColor;

	public Color BackColor;

	public FontStyle FontStyle;

	public bool IsEnabled;

	public StyleDefinition(string name, string description, Color foreColor, Color backColor, FontStyle fontStyle, bool isEnabled)
	{
		Name = name;
		Description = description;
		ForeColor = foreColor;
		BackColor = backColor;
		FontStyle = fontStyle;
		IsEnabled = isEnabled;
	}

	public StyleDefinition(string name, string description, Color foreColor)
		: this(name, description, foreColor, Color.Empty, FontStyle.Regular, false)
	{
	}

	public StyleDefinition(string name, string description)
		: this(name, description, Palette.WindowTextColor, Color.Empty, FontStyle.Regular, false)
	{
	}

	public StyleDefinition(string name, string description, Color foreColor, Color backColor)
		: this(name, description, foreColor, backColor, FontStyle.Regular, false)
	{
	}
}
