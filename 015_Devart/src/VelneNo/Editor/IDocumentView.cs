/*
 * Document view contract that gathers enumeration, collection, file loading and saving, regex
 * matching, scanning and layout roles from many inherited interfaces. It adds range, point and
 * layout queries that return a Point, and per-index short[] widths.
 */
using System.Collections;
using System.Drawing;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	internal interface IDocumentView : System.Collections.IEnumerator, IFileCollection, ICollection, IEnumerable, IIndexState, IGridState, IRegexMatcher, ITextScanner, ILayoutModel, IFileSaver, ITextSink, IFileLoader, ITextSource
	{
		Point IsInRange(int first, int second);

		Point MoveLayoutTo(Point position);

		Point ReadRange(int first, int second);

		Point LayoutAtPoint(Point position);

		int GetCount();

		short[] GetWidths(int index);

		int IsPointInLayout(Point position);

		void AddItem(IDocumentNodes item);

		int k();

		IDocumentNodes j();
	}
}
