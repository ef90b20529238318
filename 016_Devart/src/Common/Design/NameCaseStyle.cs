namespace Devart.Common.Design
{
	/// <summary>How the code wizards turn database names into identifiers. The package wizard's page and the
	/// type wrapper generator name the same styles differently.</summary>
	public enum NameCaseStyle
	{
		/// <summary>The name as the database has it.</summary>
		AsIs,
		/// <summary>Each word capitalized, the rest lowered (EMP_NAME: EmpName).</summary>
		TitleCase,
		LowerCase,
		UpperCase,
		Auto = AsIs,
		Capitalized = TitleCase,
		Lower = LowerCase,
		Upper = UpperCase,
	}
}
