/*
 * Search option bits combine by OR; for example, MatchCase | WholeWord | Wrap gives 0xB, which is
 * 11.
 */
using System;

namespace VelneNo.Editor
{
	[Flags]
	internal enum SearchOptions2
	{
		None = 0,
		MatchCase = 1,
		WholeWord = 2,
		Regex = 4,
		Wrap = 8,
		Backwards = 0x10,
		Highlight = 0x20,
		Replace = 0x40,
		ReplaceAll = 0x80,
		Silent = 0x100,
		Incremental = 0x200,
		Selection = 0x400,
		Multiline = 0x800
	}
}
