namespace DiffMatchPatch
{
	/// <summary>
	/// Kind of a diff operation.
	/// </summary>
	public enum Operation
	{
		/// <summary>
		/// Explicit values keep stored or compared diffs stable; EQUAL marks text common to both
		/// inputs.
		/// </summary>
		DELETE = 0,
		INSERT = 1,
		EQUAL = 2
	}
}
