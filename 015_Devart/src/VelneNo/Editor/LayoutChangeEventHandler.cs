namespace VelneNo.Editor
{
	/// <summary>
	/// Handler shape carrying LayoutChangeEventArgs as its argument.
	/// </summary>
	internal delegate void LayoutChangeEventHandler(object sender, LayoutChangeEventArgs e);
}
