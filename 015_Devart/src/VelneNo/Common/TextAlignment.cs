namespace VelneNo.Common
{
	/// <summary>
	/// Alignment of text or of an image beside it.
	/// </summary>
	internal enum TextAlignment
	{
		None,
		Near,
		Center,
		Far,
		a
	}
}
