/*
 * Twenty-two combinable bits from 0x1 to 0x200000; Flag1 | Flag22 stores 0x200001, and all of them
 * together give 0x3FFFFF.
 */
using System;

namespace VelneNo.Editor
{
	[Flags]
	internal enum PaintFlags
	{
		None = 0,
		Flag1 = 1,
		Flag2 = 2,
		Flag3 = 4,
		Flag4 = 8,
		Flag5 = 0x10,
		Flag6 = 0x20,
		Flag7 = 0x40,
		Flag8 = 0x80,
		Flag9 = 0x100,
		Flag10 = 0x200,
		Flag11 = 0x400,
		Flag12 = 0x800,
		Flag13 = 0x1000,
		Flag14 = 0x2000,
		Flag15 = 0x4000,
		Flag16 = 0x8000,
		Flag17 = 0x10000,
		Flag18 = 0x20000,
		Flag19 = 0x40000,
		Flag20 = 0x80000,
		Flag21 = 0x100000,
		Flag22 = 0x200000
	}
}
