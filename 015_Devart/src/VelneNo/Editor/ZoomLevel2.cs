/*
 * Five plain zoom values, Zoom0 through Zoom4, numbered 0 to 4.
 */
namespace VelneNo.Editor
{
	internal enum ZoomLevel2
	{
		Zoom0 = 0,
		Zoom1 = 1,
		Zoom2 = 2,
		Zoom3 = 3,
		Zoom4 = 4
	}
}
