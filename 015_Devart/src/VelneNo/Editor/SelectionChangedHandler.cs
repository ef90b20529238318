using VelneNo.Syntax;

namespace VelneNo.Editor
{
	/// <summary>
	/// Handler shape for selection changes, carrying a CompletionRequest from the Syntax namespace.
	/// </summary>
	internal delegate void SelectionChangedHandler(object sender, VelneNo.Syntax.CompletionRequest e);
}
