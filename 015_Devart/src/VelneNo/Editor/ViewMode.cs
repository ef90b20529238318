/*
 * Flags-marked view modes; Compact | Expanded gives 3, a value with no named member.
 */
using System;

namespace VelneNo.Editor
{
	[Flags]
	internal enum ViewMode
	{
		Default = 0,
		Compact = 1,
		Expanded = 2
	}
}
