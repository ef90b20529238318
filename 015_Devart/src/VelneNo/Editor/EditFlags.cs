/*
 * Four bit flags; setting all four yields 15 (0xF).
 */
using System;

namespace VelneNo.Editor
{
	[Flags]
	internal enum EditFlags
	{
		None = 0,
		Flag1 = 1,
		Flag2 = 2,
		Flag3 = 4,
		Flag4 = 8
	}
}
