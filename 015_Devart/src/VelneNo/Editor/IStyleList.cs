/*
 * Non-generic style list whose indexer DefaultMember names Item, with typed style get and set
 * helpers.
 */
using System.Reflection;

namespace VelneNo.Editor
{
	[DefaultMember("Item")]
	internal interface IStyleList : System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
		IStyleSpec GetStyle(int index);

		void SetStyle(int index, IStyleSpec value);
	}
}
