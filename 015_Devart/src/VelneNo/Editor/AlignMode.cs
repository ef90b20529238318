/*
 * Three alignment choices, Left, Center and Right, numbered 0 through 2.
 */
namespace VelneNo.Editor
{
	internal enum AlignMode
	{
		Left = 0,
		Center = 1,
		Right = 2
	}
}
