/*
 * Three bit flags; all of them set give 7.
 */
using System;

namespace VelneNo.Editor
{
	[Flags]
	internal enum TagFlags
	{
		None = 0,
		Flag1 = 1,
		Flag2 = 2,
		Flag3 = 4
	}
}
