/*
 * Four plain values, Zero through Three, numbered 0 to 3; they are not flags.
 */
namespace VelneNo.Editor
{
	internal enum Orientation
	{
		Zero = 0,
		One = 1,
		Two = 2,
		Three = 3
	}
}
