namespace Devart.EntityDeveloper.Vs
{
	/// <summary>
	/// Kind of code element affected by a rename refactoring.
	/// </summary>
	internal enum RefactoringCodeKind
	{
		/// <summary>
		/// Values are explicit, so anything that stores or compares them as integers keeps working
		/// as long as these numbers stay the same.
		/// </summary>
		ClassName = 0,
		EnumName = 1,
		PropertyName = 2,
		EnumMemberName = 3,
		Namespace = 4
	}
}
