using VelneNo.Syntax;

namespace VelneNo.Editor
{
	/// <summary>
	/// Handler shape for selection changes, carrying b4 from the Syntax namespace.
	/// </summary>
	internal delegate void SelectionChangedHandler(object sender, VelneNo.Syntax.b4 e);
}
