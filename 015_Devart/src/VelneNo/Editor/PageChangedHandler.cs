namespace VelneNo.Editor
{
	/// <summary>
	/// Handler shape carrying dh as its argument.
	/// </summary>
	internal delegate void PageChangedHandler(object sender, dh e);
}
