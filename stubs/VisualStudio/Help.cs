// Stand-in for Visual Studio's help viewer interface, which 016's download dialog asks the IDE's
// "Help" object for; outside the IDE no object offers it, so the dialog's Help button does nothing.
namespace Microsoft.VisualStudio.Help.Interop
{
	public interface IHelp
	{
		void DisplayTopicFromURL(string url);
	}
}
