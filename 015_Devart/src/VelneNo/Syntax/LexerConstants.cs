namespace VelneNo.Syntax
{
	/// <summary>
	/// Token keys, markers, character sets and delays that the lexers, parsers and completion
	/// share.
	/// </summary>
	internal static class LexerConstants
	{
		// Keys of the tokens (ISyntaxPair.Key) that a parser attaches to a node: where its body
		// opens (v) and closes (x), where a reparse of it starts (y), and a mark that the node
		// can be reparsed on its own inside its parent (z).
		public const string v = "BodyStart";
		public const string x = "BodyEnd";
		public const string y = "ParseStart";
		public const string z = "Reparsable";

		// Keys of an outlining region's position and caption.
		public const string PositionKey = "Position";
		public const string CaptionKey = "Caption";

		// Name asked for when a quick-info text is formatted.
		public const string OutputKey = "QuickInfo";

		// Markers around the current parameter in a hint and the line break between a member's
		// signature and description, used where the list shows markup (ISyntaxCollection.IsSorted,
		// which also HTML-escapes generic brackets); and the namespace separator.
		public const string ay = "<b>";
		public const string az = "</b>";
		public const string a0 = "<br>";
		public const string a2 = ".";

		// Language of a snippet unless its settings name another.
		public const string a1 = "csharp";

		// Escape character of the pattern schemes.
		public const string DefaultEscape = "\\";

		// Characters that trigger code completion (ap), smart indentation (ar) and that end an
		// identifier (as) in the C-like languages; and the HTML delimiters.
		public const string ap = ".";
		public const string ar = "{};";
		public const string @as = " \t.,;:(){}[]<>=+-*/%&|^!~?\"'";
		public const string HtmlDelimiters = " \t<>=/\"'&;";

		// What the C# parser supports.
		public const ScanFlags t = ScanFlags.AutoIndent | ScanFlags.Brackets | ScanFlags.Folding | ScanFlags.Highlight | ScanFlags.Completion | ScanFlags.Outline;

		// Delays in milliseconds before a completion list pops up and between list refreshes.
		public const int DefaultDelay = 500;
		public const int RefreshDelay = 100;
	}
}
