/*
 * Callback signature that takes a sender and TextEditEventArgs.
 */
namespace VelneNo.Editor
{
	internal delegate void NodeChangedHandler(object sender, TextEditEventArgs e);
}
