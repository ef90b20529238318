/*
 * Function shape that maps one string to another string.
 */
namespace VelneNo.Editor
{
	internal delegate string StringTransform(string value);
}
