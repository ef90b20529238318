namespace VelneNo.Editor
{
	/// <summary>
	/// Handler shape carrying PrintRequestEventArgs as its argument.
	/// </summary>
	internal delegate void PrintRequestEventHandler(object sender, PrintRequestEventArgs e);
}
