/*
 * Byte-sized access flags; Read | Write equals 3, and None is 0.
 */
using System;

namespace VelneNo.Editor
{
	[Flags]
	internal enum FileFlags : byte
	{
		None = 0,
		Read = 1,
		Write = 2
	}
}
