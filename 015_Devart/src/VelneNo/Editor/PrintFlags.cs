/*
 * Six bit flags; all six set give 0x3F (63).
 */
using System;

namespace VelneNo.Editor
{
	[Flags]
	internal enum PrintFlags
	{
		None = 0,
		Flag1 = 1,
		Flag2 = 2,
		Flag3 = 4,
		Flag4 = 8,
		Flag5 = 0x10,
		Flag6 = 0x20
	}
}
