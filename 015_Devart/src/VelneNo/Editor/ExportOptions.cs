/*
 * Nineteen option bits from 0x1 to 0x40000, combined with bitwise OR; for example, Option2 |
 * Option5 gives 0x12, and a mask test reads a single bit back.
 */
using System;

namespace VelneNo.Editor
{
	[Flags]
	internal enum ExportOptions
	{
		None = 0,
		Option1 = 1,
		Option2 = 2,
		Option3 = 4,
		Option4 = 8,
		Option5 = 0x10,
		Option6 = 0x20,
		Option7 = 0x40,
		Option8 = 0x80,
		Option9 = 0x100,
		Option10 = 0x200,
		Option11 = 0x400,
		Option12 = 0x800,
		Option13 = 0x1000,
		Option14 = 0x2000,
		Option15 = 0x4000,
		Option16 = 0x8000,
		Option17 = 0x10000,
		Option18 = 0x20000,
		Option19 = 0x40000
	}
}
