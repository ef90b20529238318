namespace VelneNo.Editor
{
	/// <summary>
	/// Handler shape carrying de as its argument.
	/// </summary>
	internal delegate void CellChangedHandler(object sender, de e);
}
