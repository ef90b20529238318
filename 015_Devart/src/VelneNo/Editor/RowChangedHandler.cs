/*
 * Callback signature that takes a sender and TextChangeEventArgs.
 */
namespace VelneNo.Editor
{
	internal delegate void RowChangedHandler(object sender, TextChangeEventArgs e);
}
