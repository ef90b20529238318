/*
 * Callback signature that takes a sender and IndexedTextEventArgs.
 */
namespace VelneNo.Editor
{
	internal delegate void StateChangedHandler(object sender, IndexedTextEventArgs e);
}
