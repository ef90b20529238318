namespace VelneNo.Syntax
{
	/// <summary>
	/// An entry of an IEntryList: a tag set (ExtendedProperty).
	/// </summary>
	internal interface IExtendedProperty : ITagSet
	{
	}
}
