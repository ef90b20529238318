/*
 * Callback signature that takes a sender and ChangeEventArgs.
 */
namespace VelneNo.Editor
{
	internal delegate void ItemEventHandler(object sender, ChangeEventArgs e);
}
