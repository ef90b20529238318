/*
 * Eight bit flags from 0x1 to 0x80; all of them set give 0xFF.
 */
using System;

namespace VelneNo.Editor
{
	[Flags]
	internal enum LayoutFlags
	{
		None = 0,
		Flag1 = 1,
		Flag2 = 2,
		Flag3 = 4,
		Flag4 = 8,
		Flag5 = 0x10,
		Flag6 = 0x20,
		Flag7 = 0x40,
		Flag8 = 0x80
	}
}
