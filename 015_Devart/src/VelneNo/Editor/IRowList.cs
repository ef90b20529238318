/*
 * Non-generic list whose rows come back as IIconSource, with a search by key and caption from a
 * start index.
 */
namespace VelneNo.Editor
{
	internal interface IRowList : System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
		void CopyFrom(IRowList source);

		IIconSource GetRow(int index);

		int Count { get; }

		int FindRow(string key, string caption, int startIndex);
	}
}
