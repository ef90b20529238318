/*
 * Two bit flags; Flag1 | Flag2 gives 3, and None is 0.
 */
using System;

namespace VelneNo.Editor
{
	[Flags]
	internal enum MarkFlags
	{
		None = 0,
		Flag1 = 1,
		Flag2 = 2
	}
}
