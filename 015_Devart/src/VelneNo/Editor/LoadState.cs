/*
 * Three load states: Unloaded is 0, Loading is 1 and Loaded is 2.
 */
namespace VelneNo.Editor
{
	internal enum LoadState
	{
		Unloaded = 0,
		Loading = 1,
		Loaded = 2
	}
}
