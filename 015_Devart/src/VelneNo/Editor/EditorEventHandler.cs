/*
 * Callback signature that takes a sender and an AlertMessageHandler argument.
 */
namespace VelneNo.Editor
{
	internal delegate void EditorEventHandler(object sender, AlertMessageHandler e);
}
