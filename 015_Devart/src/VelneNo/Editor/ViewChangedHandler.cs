namespace VelneNo.Editor
{
	/// <summary>
	/// Handler shape carrying dm as its argument.
	/// </summary>
	internal delegate void ViewChangedHandler(object sender, dm e);
}
