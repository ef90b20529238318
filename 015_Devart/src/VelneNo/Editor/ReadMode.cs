/*
 * Four read modes: Auto is 0, Text is 1, Binary is 2 and Detect is 3.
 */
namespace VelneNo.Editor
{
	internal enum ReadMode
	{
		Auto = 0,
		Text = 1,
		Binary = 2,
		Detect = 3
	}
}
