namespace VelneNo.Editor
{
	/// <summary>
	/// Handler shape carrying LinkClickedEventArgs as its argument.
	/// </summary>
	internal delegate void LinkClickedEventHandler(object sender, LinkClickedEventArgs e);
}
