/*
 * Callback that takes one object value and returns nothing.
 */
namespace VelneNo.Editor
{
	internal delegate void ObjectAction(object value);
}
