namespace VelneNo.Editor
{
	/// <summary>
	/// Result of a hit test on the editor view: the text position under a point and what part of
	/// the view it falls on. Flags is set by the caller to ask for the kind of test.
	/// </summary>
	internal struct HitTestInfo
	{
		public ContentFlags Flags;
		public int Column;
		public int Line;
	}
}
