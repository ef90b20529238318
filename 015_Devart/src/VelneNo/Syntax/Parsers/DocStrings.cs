using System.Drawing;

namespace VelneNo.Syntax.Parsers
{
	/// <summary>
	/// Texts the completion sources put into member descriptions and parameter lists, and the
	/// transparent colour of their image strips.
	/// </summary>
	internal static class DocStrings
	{
		public const string ClassKind = "class";
		public const string EnumKind = "enum";
		public const string InterfaceKind = "interface";
		public const string StructKind = "struct";
		public const string OtherKind = "type";
		public const string IndexParam = "index";
		public const string ValueParam = "value";
		public const string NamespaceLabel = "namespace";
		// Between a member's signature and its XML documentation text.
		public const string DescriptionSeparator = "\r\n";

		public static readonly Color q = Color.Magenta;
	}
}
