/*
 * Callback signature that takes a sender and StyleEventArgs.
 */
namespace VelneNo.Editor
{
	internal delegate void ItemHandler(object sender, StyleEventArgs e);
}
