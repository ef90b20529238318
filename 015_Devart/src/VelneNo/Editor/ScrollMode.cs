/*
 * Two-state scroll setting: Off is 0 and On is 1.
 */
namespace VelneNo.Editor
{
	internal enum ScrollMode
	{
		Off = 0,
		On = 1
	}
}
