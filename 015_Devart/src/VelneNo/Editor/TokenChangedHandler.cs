namespace VelneNo.Editor
{
	/// <summary>
	/// Handler shape carrying dj as its argument.
	/// </summary>
	internal delegate void TokenChangedHandler(object sender, dj e);
}
