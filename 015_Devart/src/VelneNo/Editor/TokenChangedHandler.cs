namespace VelneNo.Editor
{
	/// <summary>
	/// Handler shape carrying SyntaxChangeEventArgs as its argument.
	/// </summary>
	internal delegate void TokenChangedHandler(object sender, SyntaxChangeEventArgs e);
}
