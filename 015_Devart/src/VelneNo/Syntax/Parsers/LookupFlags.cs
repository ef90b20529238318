using System;

namespace VelneNo.Syntax.Parsers
{
	/// <summary>
	/// What a symbol lookup for completion covers: member kinds, static or instance, visibility,
	/// and how names are qualified. ResolveSymbol returns b or c to say how the word was read.
	/// </summary>
	[Flags]
	internal enum LookupFlags
	{
		None = 0,
		Instance = 0x1,
		Static = 0x2,
		NonPublic = 0x4,
		Private = 0x8,
		Field = 0x10,
		Property = 0x20,
		Method = 0x40,
		Qualified = 0x80,
		FullName = 0x100,
		Imports = 0x200,
		Snippet = 0x400,
		b = 0x800,
		c = 0x1000
	}
}
