/*
 * Callback signature that takes a sender and TextEventArgs.
 */
namespace VelneNo.Editor
{
	internal delegate void LineChangedHandler(object sender, TextEventArgs e);
}
