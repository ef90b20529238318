/*
 * Maps a document's physical lines to the rows an editor view shows, in two layers: outlining
 * markers collapse ranges into a short prefix text, then word-wrap breaks split a row into several
 * visual rows. The markers field owns the collapsible sections. wrapBreaks holds breaks as
 * (offset, row) points, where row is counted after collapsing; GetVisiblePoint undoes both layers
 * and GetVisiblePointNoWrap applies them. Wrapping is computed lazily: EnsureCalculated extends
 * CalculateLines past lastCalculatedLine only as far as a caller needs, and IsInRange clears and
 * recomputes a range after edits or setting changes. Text, search settings, loading and saving go
 * through to the lines object, while the widest visible row is cached and patched per edit by
 * NotifyEdit.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;
using VelneNo.Common;
using VelneNo.Syntax;
using VelneNo.Editor;

namespace VelneNo.Editor
{
    #region Document

    /// <summary>
    /// Serves the view's document, layout, grid, scanner and file interfaces at once; many explicit
    /// interface members forward to a public method whose name differs from the interface member it
    /// serves, so follow the forwarding call rather than the name.
    /// </summary>
    internal class TextBuffer : IDocumentView, IEnumerator, IFileCollection, ICollection, IEnumerable,
                 IIndexState, IGridState, IRegexMatcher, ITextScanner, ILayoutModel, IFileSaver,
                 ITextSink, IFileLoader, ITextSource, IHighlightLayout
    {
        #region Inner classes

        /// <summary>
        /// Orders break points by row, then by offset within the row; AddBreak uses it to find an
        /// equal point or the sorted insert position.
        /// </summary>
        private class PointYXComparer : IComparer
        {
            public int Compare(object offset1, object offset2)
            {
                Point pt1 = (Point)offset1;
                Point pt2 = (Point)offset2;
                int delta = pt1.Y - pt2.Y;
                if (delta == 0)
                    delta = pt1.X - pt2.X;
                return delta;
            }
        }

        /// <summary>
        /// Compares a break's row with a plain row number, so RemoveRange can search by row alone;
        /// offset2 must be a boxed int, not a Point, or the cast throws.
        /// </summary>
        private class PointLineComparer : IComparer
        {
            public int Compare(object offset1, object offset2)
            {
                return ((Point)offset1).Y - (int)offset2;
            }
        }

        /// <summary>
        /// Never returns a negative value: a break at or before the probed point in (row, offset)
        /// order compares as 0 and only later breaks compare as positive. Example: break (10,2)
        /// against point (15,2) gives max(-5,0) = 0, against (5,2) it gives 5.
        /// </summary>
        private class PointOrderComparer : IComparer
        {
            public int Compare(object offset1, object offset2)
            {
                Point pt1 = (Point)offset1;
                Point pt2 = (Point)offset2;
                int delta = pt1.Y - pt2.Y;
                if (delta == 0)
                    delta = Math.Max(pt1.X - pt2.X, 0);
                else
                    delta = Math.Max(delta, 0);
                return delta;
            }
        }

        /// <summary>
        /// Compares breaks with a visual row number instead of a point. For break i on row Y, Y + i
        /// + 1 is the visual row that starts at that break, since each earlier break adds a row;
        /// the comparer evaluates this with owner.searchIndex in the place of i, clamps at zero,
        /// and so gives 0 for breaks whose row is at or above offset2.
        /// </summary>
        private class PointOffsetComparer : IComparer
        {
            EdgeList owner;
            public PointOffsetComparer(EdgeList list)
            {
                owner = list;
            }

            public int Compare(object offset1, object offset2)
            {
                return Math.Max(((Point)offset1).Y + owner.searchIndex + 1 - (int)offset2, 0);
            }
        }

        /// <summary>
        /// Sorted list of word-wrap breaks. Each Point holds X = character offset where a new
        /// visual row starts and Y = row in collapsed coordinates, ordered by Y then X with no
        /// duplicates, so the number of breaks before a point equals the extra visual rows above
        /// it.
        /// </summary>
        private class CollapsedRangeList : EdgeList
        {
            IComparer pointComparer;
            IComparer lineComparer;
            IComparer orderComparer;
            IComparer offsetComparer;
            TextBuffer owner;

            public CollapsedRangeList(TextBuffer buffer)
            {
                this.owner = buffer;
                pointComparer = new PointYXComparer();
                lineComparer = new PointLineComparer();
                this.orderComparer = new PointOrderComparer();
                this.offsetComparer = new PointOffsetComparer(this);
            }

            /// <summary>
            /// Return visible part of line
            /// </summary>
            private void GetVisibleRange(int row, int index, ref int start, ref int length)
            {
                // index is the last break found for the visual row, or -1; row - index - 1 turns
                // the visual row back into a collapsed row. start takes the break's offset only if
                // that break is on the same row, and length becomes the distance to the next break
                // on that row, so the caller's defaults survive for first and last segments.
                // Example, breaks (10,0),(20,0): visual row 0 gives 0 and 10, row 1 gives 10 and
                // 10, row 2 gives 20 and leaves length unchanged.
                if (index >= 0)
                {
                    Point pt_prev = (Point)this[index];
                    if (pt_prev.Y == row - index - 1)
                        start = pt_prev.X;
                }
                if (index + 1 < Count)
                {
                    Point pt_next = (Point)this[index + 1];
                    if (pt_next.Y == row - index - 1)
                        length = pt_next.X - start;
                }
            }

            public void GetSegment(int row, ref int start, ref int length)
            {
                // With no breaks at all, start and length keep the caller's values, meaning the
                // whole row.
                if (Count > 0)
                {
                    int index;
                    // A failed search means no break compares as 0 for this visual row, so -1
                    // selects the first segment of its row.
                    if (!FindRightmost(row, out index, this.offsetComparer))
                        index = -1;

                    this.GetVisibleRange(row, index, ref start, ref length);
                }
            }

            public void ToRealPoint(ref Point position, bool clip, ref bool endOfLine)
            {
                // Wrapping is lazy; the breaks up to this visual row must exist before they are
                // counted.
                this.owner.EnsureCalculated(position.Y, true);

                // to real offset
                int index;
                int source_y = position.Y;
                Point pt;
                // On success index + 1 breaks lie above the position, so subtracting that from Y
                // gives the collapsed row. X is shifted by the break's offset only when the break
                // is on the same row, and int.MaxValue stays as the end-of-line marker. Example,
                // breaks (10,0),(20,0): visual (3,2) becomes (23,0).
                if (FindRightmost(position.Y, out index, this.offsetComparer))
                {
                    pt = (Point)this[index];
                    position.Y -= index + 1;
                    if (pt.Y == position.Y && position.X != int.MaxValue)
                        position.X += pt.X;
                }
                else
                    index = -1;

                endOfLine = false;
                int n_start = 0;
                int n_end = int.MaxValue;
                // Uses the visual row kept in source_y, because position.Y now holds the collapsed
                // row.
                this.GetVisibleRange(source_y, index, ref n_start, ref n_end);
                // n_end stays int.MaxValue on the last segment of a row, where no end-of-line test
                // is made. Otherwise n_start + n_end is the absolute offset of the next break, 20
                // for the segment 10..20; an X at or past it lies beyond this visual row, and clip
                // pulls it back to that offset.
                if (n_end != int.MaxValue)
                {
                    // check if EOL reached
                    endOfLine = position.X >= n_start + n_end;

                    if (clip)
                    {
                        if (endOfLine)
                            position.X = n_start + n_end;
                    }
                }
            }

            public void ToVisualPoint(ref Point position, bool atStart)
            {
                // Breaks must be computed up to this collapsed row before they are counted.
                this.owner.EnsureCalculated(position.Y, false);

                // to modified line number
                int index;
                // orderComparer rates breaks at or before the position as 0, so index lands on the
                // last such break.
                if (FindRightmost(position, out index, this.orderComparer))
                {
                    Point pt = (Point)this[index];
                    // A position exactly on a break belongs to two visual rows, the end of one and
                    // the start of the next. With atStart it is placed at the end of the earlier
                    // row: Y gains only index and X becomes relative to the break before, if that
                    // one is on the same row. Example, breaks (10,0),(20,0) and position (20,0):
                    // atStart gives (10,1), otherwise (0,2).
                    if (atStart && pt.X == position.X && pt.Y == position.Y)
                    {
                        if (index > 0)
                        {
                            pt = (Point)this[index - 1];
                            if (pt.Y == position.Y)
                                position.X -= pt.X;
                        }
                        position.Y += index;
                        return;
                    }
                    // When the last break found sits on an earlier row, the position is in the
                    // first segment of its own row and X stays as is.
                    if (pt.Y == position.Y && position.X != int.MaxValue)
                        position.X -= pt.X;

                    position.Y += index + 1;
                }
            }

            public int ToVisualLine(int line)
            {
                Point pt = new Point(int.MaxValue, line);
                int index;
                if (FindRightmost(pt, out index, this.orderComparer))
                    return line + index + 1;
                return line;
            }

            /// <summary>
            /// Inverse of ToVisualLine for a visual row: subtracting index + 1 removes the rows
            /// added by breaks above it. Example, breaks (10,0),(20,0): visual rows 0, 1 and 2 all
            /// map to row 0, and row 3 maps to 1.
            /// </summary>
            public int ToRealLine(int row)
            {
                // to real line number
                int index;
                if (FindRightmost(row, out index, this.offsetComparer))
                    return row - (index + 1);
                return row;
            }

            /// <summary>
            /// Keeps the list sorted and free of duplicates: an equal point found by
            /// FindInsertIndex is overwritten, otherwise the point is inserted at its sorted
            /// position.
            /// </summary>
            public Point AddBreak(int row, int offset)
            {
                Point pt = new Point(offset, row);

                int index;
                if (this.FindInsertIndex(pt, out index, pointComparer))
                    this[index] = pt;
                else
                    Insert(index, pt);
                return pt;
            }

            /// <summary>
            /// Deletes breaks whose row is in first..last. Because breaks are sorted by row, the
            /// loop walks backward from the last break found for last and returns at the first
            /// break on a row before first.
            /// </summary>
            public void RemoveRange(int first, int last)
            {
                // bin search last element
                int index;
                FindRightmost(last, out index, lineComparer);
                for (int i = Math.Min(index, Count - 1); i >= 0; i--)
                {
                    Point pt = (Point)this[i];
                    int n = pt.Y;
                    if (n >= first && n <= last)
                        RemoveAt(i);
                    else if (n < first)
                        return;
                }
            }
        }

        #endregion Inner classes

        #region Variables

        /// <summary>
        /// Shared cursor of the IEnumerator this buffer implements for itself; -1 means before the
        /// first visible row.
        /// </summary>
        private int enumeratorIndex = -1;
        /// <summary>
        /// When false, marker queries return null or empty lists and position conversions skip the
        /// collapsing layer.
        /// </summary>
        private bool markersEnabled;
        private OutliningMarkers markers;
        /// <summary>
        /// Word-wrap breaks in collapsed-row coordinates; breaks are added only by ProcessLine
        /// during a wrap pass.
        /// </summary>
        private CollapsedRangeList wrapBreaks;
        /// <summary>
        /// wordWrap turns wrapping on; wrapAtMargin makes get_Zoom use the margin width instead of
        /// the view width, and wrapWidth holds the width the current pass measures against.
        /// </summary>
        private bool wordWrap;
        private bool wrapAtMargin;
        private int wrapWidth;
        /// <summary>
        /// Cached widest-row width and its visible row index; maxLineLengthInvalid set to true
        /// makes GetMaxLineLength remeasure every row on its next call.
        /// </summary>
        private int maxLineLength;            //  max length of all visible lines
        private IDocumentNodes lines;
        private IEditorView owner;
        private bool logicalX;
        private int userValue;
        /// <summary>
        /// Scratch list reused by GetDisplayLine to collect one line's collapsed markers, filled
        /// anew on each call.
        /// </summary>
        private ArrayList lineMarkers;
        private EditFlags layoutGrid = EditorDefaults.BracketFlagsValue;

        /// <summary>
        /// Progress of the lazy wrap pass: last physical line processed, the collapsed row after
        /// it, and that row's visual row. -1 means nothing has been calculated yet.
        /// </summary>
        private int lastCalculatedLine = -1;
        private int lastCalculatedRow = -1;
        private int lastCalculatedVisibleRow = -1;
        private char[] tabChars = {'\t'};
        private int maxLineIndex = -1;       //  max line idx
        private bool maxLineLengthInvalid = true;    //  recalculate max line len
        #endregion Variables


        #region Constructor and lifecycle

        /// <summary>
        /// markers and wrapBreaks are created before AddItem, because setting the lines runs a full
        /// rewrap through OnLayoutChanged, which reads both.
        /// </summary>
        public TextBuffer(IEditorView owner, IDocumentNodes lines)
        {
            this.owner = owner;
            markers = new OutliningMarkers(this);
            wrapBreaks = new CollapsedRangeList(this);
            this.lineMarkers = new ArrayList();

            this.AddItem(lines);
        }

        /// <summary>
        /// Copies the physical lines, so the number of items follows lines.Count, not the visible
        /// row count that Count reports.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            lines.CopyTo(array, index);
        }

        /// <summary>
        /// Returns this object without calling Reset, so the shared cursor continues from where it
        /// stands; callers must Reset before enumerating again, and two enumerations at once move
        /// the same cursor.
        /// </summary>
        public IEnumerator GetEnumerator()    // IEnumerable function
        {
            return ((IEnumerator)(this));
        }

        object IEnumerator.Current       // IEnumerator function
        {
            get
            {
                // Yields a visible row's text as NameAt builds it, with collapsed ranges replaced
                // and wrapping applied; null outside the visible rows.
                if (enumeratorIndex >= 0 && enumeratorIndex < this.GetVisibleCount())
                    return this.NameAt(enumeratorIndex);

                return null;
            }
        }

        /// <summary>
        /// Bounded by GetVisibleCount, which does not force the lazy wrap pass, so rows past the
        /// calculated part are not counted.
        /// </summary>
        public bool MoveNext()     // IEnumerator function
        {
            enumeratorIndex++;
            return (enumeratorIndex < this.GetVisibleCount());
        }

        public void Reset()     // IEnumerator function
        {
            // Starts at -1, so the first MoveNext lands on row 0.
            enumeratorIndex = -1;
        }

        /// <summary>
        /// Physical lines plus one row per wrap break minus lines hidden by collapsed markers.
        /// Example: 100 lines, 5 breaks and 10 hidden lines give 95. While wrapping is only partly
        /// computed, only the breaks found so far are counted.
        /// </summary>
        public int GetVisibleCount()
        {
            return lines.Count + wrapBreaks.Count - markers.HiddenLineCount();
        }

        int IDocumentView.GetCount()
        {
            return this.GetVisibleCount();
        }

        /// <summary>
        /// Unlike GetVisibleCount, forces the wrap pass through the last line first, so the count
        /// includes every break.
        /// </summary>
        int ICollection.Count        // ICollection function
        {
            get
            {
                this.MoveCaretToEnd(false);
                return this.GetVisibleCount();
            }
        }

        bool ICollection.IsSynchronized        // ICollection function
        {
            get
            {
                return lines.IsSynchronized;
            }
        }

        object ICollection.SyncRoot            // ICollection function
        {
            get
            {
                return lines.SyncRoot;
            }
        }

        #endregion Constructor and lifecycle

        #region Document interface, ITextDocument

        /// <summary>
        /// Returns one more than End() of the marker found at the position, or 0 when there is none
        /// or markers are off; the create methods pass this value as the decoration of the new
        /// marker.
        /// </summary>
        public int GetLineNumberAt(Point position)
        {
            ITokenInfo token = this.ReadAt(position);
            if (token == null)
                return 0;

            return (token.End() + 1);
        }

        /// <summary>
        /// Line-based create methods span from column 0 of firstLine to int.MaxValue on lastLine,
        /// so whole lines are covered.
        /// </summary>
        public ITokenInfo AddMarkerByLine(int firstLine, int lastLine, int decoration)
        {
            return this.CreateNamedLayoutBetween(new Point(0, firstLine),
                new Point(int.MaxValue, lastLine), decoration, EditorDefaults.EllipsisText);
        }

        ITokenInfo ILayoutModel.CreateLayoutAt(int firstLine, int lastLine, int decoration)
        {
            return this.AddMarkerByLine(firstLine, lastLine, decoration);
        }

        public ITokenInfo AddMarkerRange(int firstLine, int lastLine)
        {
            return this.CreateNamedLayoutBetween(new Point(0, firstLine),
                new Point(int.MaxValue, lastLine),
                this.GetLineNumberAt(new Point(0, firstLine)), EditorDefaults.EllipsisText);
        }

        ITokenInfo ILayoutModel.CreateLayoutSpan(int firstLine, int lastLine)
        {
            return this.AddMarkerRange(firstLine, lastLine);
        }

        public ITokenInfo CreateLayoutBetween(Point firstPosition, Point lastPosition, int decoration)
        {
            return this.CreateNamedLayoutBetween(firstPosition, lastPosition, decoration, EditorDefaults.EllipsisText);
        }

        public ITokenInfo CreateLayoutRange(Point firstPosition, Point lastPosition)
        {
            return this.CreateNamedLayoutBetween(firstPosition, lastPosition, this.GetLineNumberAt(firstPosition), EditorDefaults.EllipsisText);
        }

        public ITokenInfo CreateNamedLayout(int firstLine, int lastLine, string tag)
        {
            return this.CreateNamedLayoutBetween(new Point(0, firstLine),
                new Point(int.MaxValue, lastLine), this.GetLineNumberAt(new Point(0, firstLine)), tag);
        }

        public ITokenInfo CreateNamedLayoutAt(int firstLine, int lastLine, int decoration, string tag)
        {
            return this.CreateNamedLayoutBetween(new Point(0, firstLine),
                new Point(int.MaxValue, lastLine), decoration, tag);
        }

        public ITokenInfo CreateNamedLayoutRange(Point firstPosition, Point lastPosition, string tag)
        {
            return this.CreateNamedLayoutBetween(firstPosition, lastPosition, this.GetLineNumberAt(firstPosition), tag);
        }

        /// <summary>
        /// Every create overload ends here. With markers off nothing is created and null is
        /// returned, so callers must handle null. tag fills the constructor slot that
        /// SetItemsEnabled fills from Prefix(), the text GetDisplayLine shows for a collapsed
        /// marker.
        /// </summary>
        public ITokenInfo CreateNamedLayoutBetween(Point firstPosition, Point lastPosition, int decoration, string tag)
        {
            if (markersEnabled)
            {
                ITokenInfo token = new CheckableItem(markers, firstPosition, lastPosition, decoration, tag);
                markers.Add(token);
                return token;
            }

            return null;
        }

        /// <summary>
        /// Runs whether or not markers are enabled, unlike the query methods.
        /// </summary>
        public void RemoveMarkerAt(Point position)
        {
            markers.RemoveSegmentsAt(position);
        }

        void ILayoutModel.MoveLayoutTo(Point position)
        {
            this.RemoveMarkerAt(position);
        }

        public void RemoveMarkerOnLine(int line)
        {
            markers.RemoveSegmentsAtY(line);
        }

        void ILayoutModel.ScrollLayoutBy(int line)
        {
            this.RemoveMarkerOnLine(line);
        }

        public void ClearMarkers()
        {
            markers.Clear();
        }

        /// <summary>
        /// Marker returned by the segment tree's GetSegmentAt for the position, or null with
        /// markers off.
        /// </summary>
        public ITokenInfo ReadAt(Point position)
        {
            if (markersEnabled)
                return ((SegmentTree)markers).GetSegmentAt(position) as ITokenInfo;
            return null;
        }

        ITokenInfo ILayoutModel.LayoutAtPoint(Point position)
        {
            return this.ReadAt(position);
        }

        /// <summary>
        /// Marker returned by markers.GetSegmentAtYLower for the line; null with markers off.
        /// </summary>
        public ITokenInfo GetMarkerOnLine(int line)
        {
            if (markersEnabled)
                return markers.GetSegmentAtYLower(line) as ITokenInfo;
            return null;
        }

        ITokenInfo ILayoutModel.LayoutAtIndex(int line)
        {
            return this.GetMarkerOnLine(line);
        }

        /// <summary>
        /// Fills list with the markers CollectLowerAtY finds for the line and returns their count;
        /// with markers off the list is emptied and 0 returned. The hit-test and copy methods below
        /// follow the same pattern.
        /// </summary>
        public int IndexOfItem(IList list, int line)
        {
            if (markersEnabled)
            {
                markers.CollectLowerAtY(list, line);
            }
            else
                list.Clear();

            return list.Count;
        }

        public int HitTestItem(IList list, Point position)
        {
            if (markersEnabled)
            {
                ((SegmentTree)markers).CollectAt(list, position);
            }
            else
                list.Clear();

            return list.Count;
        }

        public int HitTestItemRange(IList list, Point startPosition, Point endPosition)
        {
            if (markersEnabled)
            {
                markers.CollectWithin(list, startPosition, endPosition);
            }
            else
                list.Clear();

            return list.Count;
        }

        public int AddItems(IList list)
        {
            if (markersEnabled)
            {
                markers.CopyInto(list);
            }
            else
                list.Clear();

            return list.Count;
        }

        int ILayoutModel.CountItems(IList list)
        {
            return this.AddItems(list);
        }

        /// <summary>
        /// True when a marker is found for the line and its Start() is true.
        /// </summary>
        public bool HasMarkerOnLine(int line)
        {
            ITokenInfo token = this.GetMarkerOnLine(line);
            return (token != null && token.Start());
        }

        bool ILayoutModel.IsIndexVisible(int line)
        {
            return this.HasMarkerOnLine(line);
        }

        /// <summary>
        /// True only for a marker that begins on this line with Start() false, the state
        /// GetDisplayLine draws as collapsed.
        /// </summary>
        public bool IsMarkerStartOnLine(int line)
        {
            ITokenInfo token = this.GetMarkerOnLine(line);
            if (token != null)
            {
                if (((Extent)token).a().Y == line)
                    return (!token.Start());
            }
            return false;
        }

        bool ILayoutModel.IsIndexSelected(int line)
        {
            return this.IsMarkerStartOnLine(line);
        }

        /// <summary>
        /// Only queries markers.IsHidden for the position; no state changes.
        /// </summary>
        public bool MoveLayoutTo(Point position)
        {
            return markers.IsHidden(position);
        }

        bool ILayoutModel.IsPointInLayout(Point position)
        {
            return this.MoveLayoutTo(position);
        }

        /// <summary>
        /// Returns markers.IsLineHidden for the line; ProcessLine uses this result to decide
        /// whether a line produces rows while markers are on.
        /// </summary>
        public bool GetWidths(int line)
        {
            return markers.IsLineHidden(line);
        }

        bool ILayoutModel.IsIndexEditable(int line)
        {
            return this.GetWidths(line);
        }

        /// <summary>
        /// Sets Start(false) on markers that begin on this line and currently have Start() true;
        /// markers collected for the line that begin elsewhere are left alone. The loop runs
        /// between BeginUpdate and EndUpdateAndSort, and the finally block closes the update even
        /// when a marker throws.
        /// </summary>
        public void ToggleLineMarkers(int line)
        {
            ArrayList list = new ArrayList();
            // get bookmark list on line
            this.IndexOfItem(list, line);
            markers.BeginUpdate();
            try
            {
                foreach (ITokenInfo bookmark in list)
                    if (((Extent)bookmark).a().Y == line && bookmark.Start())
                        bookmark.Start(false);
            }
            finally
            {
                markers.EndUpdateAndSort();
            }
        }

        void ILayoutModel.SelectIndex(int line)
        {
            this.ToggleLineMarkers(line);
        }

        /// <summary>
        /// Opposite of ToggleLineMarkers: markers that begin on this line with Start() false get
        /// Start(true), under the same update bracket.
        /// </summary>
        public void EnableLineMarkers(int line)
        {
            ArrayList list = new ArrayList();
            // get bookmark list on line
            this.IndexOfItem(list, line);
            // enable
            markers.BeginUpdate();
            try
            {
                foreach (ITokenInfo bookmark in list)
                    if (((Extent)bookmark).a().Y == line && !bookmark.Start())
                        bookmark.Start(true);
            }
            finally
            {
                markers.EndUpdateAndSort();
            }
        }

        void ILayoutModel.DeselectIndex(int line)
        {
            this.EnableLineMarkers(line);
        }

        /// <summary>
        /// Sets Start(true) on every marker collected for the line, not only those beginning on it,
        /// but only when at least one has Start() false; otherwise no update is opened.
        /// </summary>
        public void ScrollLayoutBy(int line)
        {
            if (!markersEnabled)
                return;

            ArrayList list = new ArrayList();
            // get bookmark list on line
            this.IndexOfItem(list, line);
            bool found = false;
            foreach (ITokenInfo bookmark in list)
            {
                if (!bookmark.Start())
                {
                    found = true;
                    break;
                }
            }
            if (found)
            {
                // enable
                markers.BeginUpdate();
                try
                {
                    foreach (ITokenInfo bookmark in list)
                        bookmark.Start(true);
                }
                finally
                {
                    markers.EndUpdateAndSort();
                }
            }
        }

        void ILayoutModel.ToggleIndex(int line)
        {
            this.ScrollLayoutBy(line);
        }

        /// <summary>
        /// Among markers at the position with Start() false, those not beginning exactly at the
        /// position get Start(true); no update is opened unless at least one such marker exists.
        /// </summary>
        public void LayoutAtPoint(Point position)
        {
            if (!markersEnabled)
                return;

            ArrayList list = new ArrayList();
            // get bookmark list on position
            this.HitTestItem(list, position);
            bool found = false;
            foreach (ITokenInfo bookmark in list)
            {
                if (!bookmark.Start())
                {
                    Point pt = ((Extent)bookmark).a();
                    if (!pt.Equals(position))
                    {
                        found = true;
                        break;
                    }
                }
            }
            if (found)
            {
                // enable
                markers.BeginUpdate();
                try
                {
                    foreach (ITokenInfo bookmark in list)
                        if (!bookmark.Start())
                        {
                            if (!((Extent)bookmark).a().Equals(position))
                                bookmark.Start(true);
                        }
                }
                finally
                {
                    markers.EndUpdateAndSort();
                }
            }
        }

        void ILayoutModel.SelectPoint(Point position)
        {
            this.LayoutAtPoint(position);
        }

        /// <summary>
        /// Gives all markers one state, using the marker under the caret as the reference.
        /// </summary>
        public void SelectAll()
        {
            this.ApplyMarkerChange(markers.ToList(), this.ReadAt(owner.CaretPosition()));
        }

        /// <summary>
        /// Sets every listed marker to the opposite of the reference marker's Start(): true leads
        /// to CountItems, which sets false, and false leads to RemoveItems, which sets true.
        /// Without a reference the first list item serves; an empty list does nothing. Example: the
        /// caret marker has Start() false, so all markers get Start(true).
        /// </summary>
        public void ApplyMarkerChange(IList list, ITokenInfo current)
        {
            if (list.Count == 0)
                return;
            if (current == null)
                current = (ITokenInfo)list[0];

            if (current.Start())
                this.CountItems(list);
            else
                this.RemoveItems(list);
        }

        /// <summary>
        /// Bracket languages only: each marker's Start() becomes true when the syntax document has
        /// a token at the marker start and ShiftBlock returns true for it, else false.
        /// </summary>
        public void InvertSelection()
        {
            if (((TextEditor)owner.Source()).IsBracketLanguage())
            {
                ISyntaxDocument document = owner.Lexer() as ISyntaxDocument;

                markers.BeginUpdate();
                try
                {
                    foreach (ITokenInfo token in markers)
                    {
                        ISyntaxToken node = document.GetTokenAt(((Extent)token).a());
                        token.Start(node != null && document.ShiftBlock(node));
                    }
                }
                finally
                {
                    markers.EndUpdateAndSort();
                }
            }
        }

        /// <summary>
        /// Sets Start(true) on each listed marker; an empty list opens no update.
        /// </summary>
        public void RemoveItems(IList list)
        {
            if (list.Count > 0)
            {
                markers.BeginUpdate();
                try
                {
                    foreach (ITokenInfo token in list)
                        token.Start(true);
                }
                finally
                {
                    markers.EndUpdateAndSort();
                }
            }
        }

        void ILayoutModel.AddItems(IList list)
        {
            this.RemoveItems(list);
        }

        /// <summary>
        /// Sets Start(false) on each listed marker; unlike RemoveItems it opens and closes an
        /// update even for an empty list.
        /// </summary>
        public void CountItems(IList list)
        {
            markers.BeginUpdate();
            try
            {
                foreach (ITokenInfo token in list)
                    token.Start(false);
            }
            finally
            {
                markers.EndUpdateAndSort();
            }
        }

        void ILayoutModel.RemoveItems(IList list)
        {
            this.CountItems(list);
        }

        /// <summary>
        /// All markers get Start(true); Indexes below gives all of them Start(false).
        /// </summary>
        public void EnableSelectedMarkers()
        {
            this.RemoveItems(markers.ToList());
        }

        public void Indexes()
        {
            this.CountItems(markers.ToList());
        }

        void ILayoutModel.ClearSelection()
        {
            this.Indexes();
        }

        public void ReplaceItems(IList list)
        {
            this.SetItemsEnabled(list, false);
        }

        /// <summary>
        /// Rebuilds the whole marker set from list: each entry is copied into a new CheckableItem,
        /// then markers is cleared and the copies added; the copies are taken before Clear, so list
        /// may hold the very markers being replaced. With validate, a true state stays only when no
        /// other marker hides the start point, and a false state takes the Start() of the marker
        /// found exactly at that start, false if none.
        /// </summary>
        public void SetItemsEnabled(IList list, bool validate)
        {
            markers.BeginUpdate();
            try
            {
                ArrayList bookmarks = new ArrayList();
                foreach (ITokenInfo bookmark in list)
                {
                    // determine if we need fix enable
                    bool enable = bookmark.Start();
                    if (validate)
                    {
                        if (enable)
                            enable = markers.HidingMarker(((Extent)bookmark).a()) == null;
                        else
                        {
                            Extent otherMark = markers.GetExactSegment(((Extent)bookmark).a());
                            enable = otherMark != null && ((ITokenInfo)otherMark).Start();
                        }
                    }
                    // just save attributes, we shouldn't work with markers inside iterator
                    bookmarks.Add(new CheckableItem(markers, ((Extent)bookmark).a(), ((Extent)bookmark).b(),
                        bookmark.End(), bookmark.Prefix(), enable));
                }
                markers.Clear();
                foreach (CheckableItem bookmark in bookmarks)
                    markers.Add(bookmark);
            }
            finally
            {
                markers.EndUpdateAndSort();
            }
        }

        /// <summary>
        /// Builds a preview of the marker's content: lines from its start row to its end row,
        /// capped at the last document line, with the end line cut at the end offset. Each line
        /// goes through Extract, the smallest indentation among non-blank lines is stripped, and
        /// lines are joined with CRLF. At most EditorDefaults.DefaultTabStopWidth lines are
        /// counted, and EllipsisString is appended when that cap stopped the loop.
        /// </summary>
        public string FormatLayout(ITokenInfo token)
        {
            string str = string.Empty;
            int n = lines.Count - 1;
            Point pt = ((Extent)token).b();

            int lastLine = Math.Min(n, pt.Y);
            int i = 0;
            int min_indent = -1;
            ArrayList parts = new ArrayList();
            Point pointA = ((Extent)token).a();
            for (int ln = pointA.Y; ln <= lastLine; ln++)
            {
                string part = lines.NameAt(ln);
                if (ln == ((Extent)token).b().Y)
                    part = part.Substring(0, Math.Min(part.Length, ((Extent)token).b().X));
                // On the first line, a start offset inside the leading whitespace becomes 0 so the
                // indentation survives for the minimum-indent step; a start at or past the last
                // non-blank character skips the line entirely, without counting it against the
                // cap.
                if (ln == ((Extent)token).a().Y)
                {
                    Point p = ((Extent)token).a();
                    if (p.X < part.TrimEnd(new char[0]).Length)
                    {
                        Point p2 = ((Extent)token).a();
                        int x = p2.X;
                        if (x <= part.Length - part.TrimStart(new char[0]).Length)
                            x = 0;
                        part = part.Substring(Math.Min(x, part.TrimEnd(new char[0]).Length));
                    }
                    else
                        continue;
                }
                // search minimal indentation
                part = ((ITextBuffer)lines).Extract(part);
                // Blank lines stay in the output but are ignored when finding the minimum
                // indentation; -1 means none found yet.
                if (part.Trim() != string.Empty)
                {
                    if (min_indent == -1)
                        min_indent = part.Length - part.TrimStart(new char[0]).Length;
                    else
                        min_indent = Math.Min(min_indent, part.Length -
                            part.TrimStart(new char[0]).Length);
                }

                parts.Add(part);
                // The last-line test runs before i++, so reaching the marker end never appends the
                // ellipsis.
                if (ln == lastLine)
                    break;
                i++;
                if (i >= EditorDefaults.DefaultTabStopWidth)
                    break;
            }

            // Example with min_indent 4: parts '    foo' and '      bar' become 'foo' and '  bar'.
            // A part no longer than min_indent is kept whole. While str is still empty the next
            // part is taken as the first, so a leading empty part adds no separator.
            foreach (string part in parts)
            {
                if (str == string.Empty)
                    str = min_indent > 0 && min_indent < part.Length ?
                        part.Substring(min_indent) : part;
                else
                    if (min_indent <= 0 || min_indent >= part.Length)
                    str += "\r\n" + part;
                else
                    str += "\r\n" + part.Substring(min_indent);
            }
            if (i >= EditorDefaults.DefaultTabStopWidth)
                str += EditorDefaults.EllipsisString;
            return str;
        }

        /// <summary>
        /// Pass-through pair around markers.BeginUpdate and markers.EndUpdateAndSort; callers must
        /// pair them just as the methods above do.
        /// </summary>
        public int FirstVisibleIndex()
        {
            return markers.BeginUpdate();
        }

        public int LastVisibleIndex()
        {
            return markers.EndUpdateAndSort();
        }

        public virtual void ResetLayout()
        {
            this.SetLayoutValid(false);
        }

        public void RefreshLayout()
        {
            this.SetLayoutGrid(EditorDefaults.BracketFlagsValue);
        }

        /// <summary>
        /// Number of collapsed markers, 0 with markers off.
        /// </summary>
        public int LayoutWidth()
        {
            if (!markersEnabled)
                return 0;

            return markers.CollapsedMarkers().Count;
        }

        public int LayoutHeight()
        {
            return markers.UpdateDepth;
        }

        public bool IsLayoutValid()
        {
            return markersEnabled;
        }

        /// <summary>
        /// Turning markers off clears every marker; turning them on asks the owner's outlining to
        /// RefreshLayout. The owner is repainted in every case, also when the value did not change.
        /// </summary>
        public void SetLayoutValid(bool value)
        {
            if (markersEnabled != value)
            {
                markersEnabled = value;

                if (value == false)
                {
                    // clear attributes
                    this.ClearMarkers();
                }
                else
                {
                    owner.Outlining().RefreshLayout();
                }
            }
            if (owner != null)
            {
                ((EditorPanel)owner).Invalidate();
            }
        }

        public EditFlags LayoutGrid()
        {
            return layoutGrid;
        }

        /// <summary>
        /// An equal value does nothing; otherwise the new value is stored between BeginUpdate and
        /// EndUpdateAndSort, so the markers' end-of-update work sees it.
        /// </summary>
        public void SetLayoutGrid(EditFlags value)
        {
            if (layoutGrid != value)
            {
                markers.BeginUpdate();
                try
                {
                    layoutGrid = value;
                }
                finally
                {
                    markers.EndUpdateAndSort();
                }
            }
        }

        internal void ResetCalculation()
        {
            lastCalculatedLine = -1;
            lastCalculatedVisibleRow = -1;
            lastCalculatedRow = -1;
        }

        /// <summary>
        /// Extends the wrap pass when the request is past what is known, counted in visual rows
        /// when visual is true and in collapsed rows otherwise. The target gains
        /// EditorDefaults.MaxFileSize lines, while int.MaxValue is left alone since adding to it
        /// would overflow. n is the visual row after the last calculated line, found by converting
        /// (int.MaxValue, lastCalculatedLine), and 0 when nothing is calculated yet.
        /// </summary>
        internal void EnsureCalculated(int line, bool visual)
        {
            if (visual && line > lastCalculatedVisibleRow || !visual && line > lastCalculatedRow)
            {
                if (line != int.MaxValue)
                    line += EditorDefaults.MaxFileSize;
                int n = lastCalculatedLine + 1 > 0 ? this.ToVisiblePoint(int.MaxValue, lastCalculatedLine).Y + 1 : 0;

                this.CalculateLines(lastCalculatedLine + 1, line, n);
            }
        }

        #endregion Document interface, ITextDocument


        #region Process lines

        /// <summary>
        /// Computes wrap breaks for physical lines first..last, with row as the visual row where
        /// first starts. Each line that yields rows advances i_rec, the collapsed row breaks are
        /// stored under, and records progress in the lastCalculated fields. When last is
        /// int.MaxValue the pass stops early: in page layout once a page's printable area starts
        /// below the client height, otherwise once i_rec reaches a screen past the scroll position
        /// plus EditorDefaults.MaxFileSize.
        /// </summary>
        private void CalculateLines(int first, int last, int row)
        {
            // Starting wrap width; page layout may replace it per page below.
            wrapWidth = this.get_Zoom();

            // Token arrays are fetched for measuring only when the source has metadata and the
            // painter is not fixed pitch; in that case RemoveLine(last) is called on the source
            // before measuring begins.
            bool b_exist_selection = owner.Source().DocumentMetadata() != null &&
                !owner.Painter().IsFixedPitch();
            if (b_exist_selection)
                owner.Source().RemoveLine(last);

            // normalize input
            int i_start = Math.Max(first, 0);
            int i_end = Math.Min(last, lines.Count - 1);

            int i_rec = i_start;
            // With markers on, the start moves to a visible line and its collapsed row becomes the
            // row under which breaks are stored.
            if (markersEnabled)
            {
                markers.MoveToVisibleLine(ref i_start);
                i_rec = markers.LineToRow(i_start);
            }

            int maxRow = 0;
            Rectangle clientRect = owner.ViewBounds();
            int clientHeight = clientRect.Height;
            int pageIndex = -1;
            IPageGrid pageGrid = owner.Pages();
            if ((int)pageGrid.Alignment() != 0)
            {
                if (i_start > 0)
                    pageIndex = pageGrid.ItemAtCell(0, row).GetPageIndex();
                else
                    pageIndex = 0;
                if (!wrapAtMargin)
                    wrapWidth = ((PageSetupPanel)pageGrid.GetItem(pageIndex)).get_Origin();
            }
            else
            {
                // Rows that fit the view height; a zero line height yields 0 rather than dividing
                // by zero.
                int z = owner.Painter().LineHeight;
                maxRow = owner.Scrolling().get_SelectionStart() + (z != 0 ? (owner.Height / z) : 0)
                    + EditorDefaults.MaxFileSize;
            }

            for (int ln = i_start; ln <= i_end; ln++)
            {
                // A line that ProcessLine skips neither advances i_rec nor counts as calculated.
                if (this.ProcessLine(ln, pageGrid, ref pageIndex, i_rec, ref row, ref wrapWidth, b_exist_selection))
                {
                    i_rec++;
                    // save last updated line and offset
                    lastCalculatedLine = ln;
                    lastCalculatedRow = i_rec;
                    if (last == int.MaxValue)
                    {
                        if ((int)pageGrid.Alignment() != 0)
                        {
                            if (pageGrid.GetItem(pageIndex).get_PrintableArea().Top > clientHeight)
                                break;
                        }
                        else
                        {
                            if (i_rec >= maxRow)
                                break;
                        }
                    }
                }
            }
            // last calculated line in visual coords
            lastCalculatedVisibleRow = wrapBreaks.ToVisualLine(lastCalculatedRow);
        }

        /// <summary>
        /// Moves to the next page once the current page's offset lies before row, then, unless
        /// wrapping at the margin, takes that page's origin width as the wrap width. At most one
        /// page is advanced per call.
        /// </summary>
        private void AdvancePage(IPageGrid pageGrid, ref int pageIndex, int row, ref int width)
        {
            if (pageGrid.GetItem(pageIndex).GetPageOffset() < row)
            {
                pageIndex = pageIndex + 1;
                ((IPageSettings)pageGrid).a(pageIndex, pageIndex, false);
                if (!wrapAtMargin)
                    width = ((PageSetupPanel)pageGrid.GetItem(pageIndex)).get_Origin();
            }
        }

        /// <summary>
        /// Tells the owner which line range changed wrapping, passing the changed flag through.
        /// </summary>
        private void RaiseWrapChanged(bool changed, int first, int last)
        {
            ((IParseListener)owner).OnEvent(this, new LayoutChangeEventArgs(PaintFlags.Flag15, first, last, changed));
        }

        /// <summary>
        /// Always resets lazy progress. The full range 0..int.MaxValue drops every break; a partial
        /// range is converted from physical lines to collapsed rows when markers are on, since
        /// breaks are stored by row.
        /// </summary>
        private void ClearWrapRange(int first, int last)
        {
            this.ResetCalculation();

            if (first == 0 && last == int.MaxValue)
            {
                // reset all
                wrapBreaks.Clear();
                return;
            }
            if (markersEnabled)
            {
                first = markers.LineToRow(first);
                last = markers.LineToRow(last);
            }
            wrapBreaks.RemoveRange(first, last);
        }

        /// <summary>
        /// Splits one line into visual rows and records a break at the start of every row after the
        /// first. Returns false without adding rows when markers are on and GetWidths(line) is
        /// false. An empty line still takes one row; row advances once per visual row, with a page
        /// check before each.
        /// </summary>
        protected virtual bool ProcessLine(int line, IPageGrid pageGrid, ref int pageIndex, int rowIndex, ref int row,
            ref int width, bool hasSelection)
        {
            if (!markersEnabled || this.GetWidths(line))
            {
                string s = string.Empty;
                short[] tokens = null;
                // The display text has collapsed ranges replaced and tabs expanded, so break
                // offsets refer to that text.
                this.GetDisplayLine(line, ref s, ref tokens, hasSelection, true);

                int num = 0;
                int num2 = s.Length;	// current line length
                if (num2 == 0)
                {
                    if (pageIndex >= 0)
                        this.AdvancePage(pageGrid, ref pageIndex, row, ref width);

                    row = row + 1;
                }
                else
                    while (num < num2)	// process all splitted strings
                    {
                        if (pageIndex >= 0)
                            this.AdvancePage(pageGrid, ref pageIndex, row, ref width);

                        // MeasureTextOut reports in nc how many characters from num fit in width.
                        // If the line continues past them, the scan walks back for the longest
                        // fitting prefix whose last character satisfies StartsWithAt and breaks
                        // after it; if none does, nc stays as measured. Example: 25 characters, 12
                        // fit, StartsWithAt true only at index 7, so nc becomes 8 and the break is
                        // at offset 8.
                        int nc;
                        ((IRenderHost)owner).MeasureTextOut(s, tokens, num, -1, width, out nc, true);
                        // preserve word
                        if (num + nc < num2)
                            for (int j = nc; j > 0; j--)
                            {
                                if (this.StartsWithAt(s, num + j - 1))
                                {
                                    nc = j;
                                    break;
                                }
                            }

                        // A width narrower than one character would give 0 and the loop would
                        // never advance, so each row takes at least one character.
                        if (nc <= 0)
                            nc = 1;

                        num += nc;
                        // No break follows the last segment, so a line that fits keeps no breaks.
                        if (num < num2)
                            wrapBreaks.AddBreak(rowIndex, num);

                        row = row + 1;
                    }
                return true;
            }
            return false;
        }

        #endregion Process lines


        #region FastScroll

        /// <summary>
        /// Full rewrap of the whole document through IsInRange(0, int.MaxValue).
        /// </summary>
        public bool IsReadOnly()
        {
            return this.IsInRange(0, int.MaxValue);
        }

        /// <summary>
        /// Recomputes wrapping for physical lines first..last. With wrapping on, the range's breaks
        /// are dropped and recomputed from the visual row after line first - 1; changed is true
        /// when the range spans more than one line or the break count differs. With wrapping off
        /// any existing breaks are dropped. A change widens the reported range to int.MaxValue,
        /// since rows below shift, and the owner is notified either way.
        /// </summary>
        public bool IsInRange(int first, int last)
        {
            bool changed;
            if (wordWrap)
            {
                int num = wrapBreaks.Count;
                int n = (first > 0) ? this.ToVisiblePoint(int.MaxValue, first - 1).Y + 1 : 0;
                this.ClearWrapRange(first, last);
                this.CalculateLines(first, last, n);
                changed = (first != last || wrapBreaks.Count != num);
            }
            else
            {
                changed = wrapBreaks.Count != 0;
                // reset all
                this.ClearWrapRange(0, int.MaxValue);
            }
            if (changed)
                last = int.MaxValue;
            // invalidate region
            this.RaiseWrapChanged(changed, first, last);
            return changed;
        }

        bool IGridState.TryMoveTo(int first, int last)
        {
            return this.IsInRange(first, last);
        }

        /// <summary>
        /// Returns the wrap width last stored by CalculateLines or AdvancePage.
        /// </summary>
        public int GetRowCount()
        {
            return wrapWidth;
        }

        /// <summary>
        /// Margin column count times character width when wrapping at the margin, otherwise the
        /// view width minus the gutter's content width.
        /// </summary>
        public int get_Zoom()
        {
            if (wrapAtMargin)
                return owner.Margin().Width * owner.Painter().CharWidth;

            return owner.ViewBounds().Width - ((GutterControl)owner.Gutter()).GetContentWidth();
        }

        public virtual void Refresh()
        {
            this.IsDirty(false);
        }

        public virtual void Reset2()
        {
            this.SetIsVertical(false);
        }

        public bool get_IsDirty()
        {
            return wordWrap;
        }

        /// <summary>
        /// A change of wordWrap triggers a full rewrap, which clears all breaks when wrapping is
        /// turned off.
        /// </summary>
        public void IsDirty(bool value)
        {
            if (wordWrap != value)
            {
                wordWrap = value;

                this.IsReadOnly();
            }
        }

        void IGridState.set_IsDirty(bool value)
        {
            this.IsDirty(value);
        }

        public bool get_IsLocked()
        {
            return wrapAtMargin;
        }

        /// <summary>
        /// A change of wrapAtMargin needs a rewrap only while wrapping is on, since the width is
        /// unused otherwise.
        /// </summary>
        public void SetIsVertical(bool value)
        {
            if (wrapAtMargin != value)
            {
                wrapAtMargin = value;

                if (wordWrap)
                    this.IsReadOnly();
            }
        }

        void IGridState.set_IsLocked(bool value)
        {
            this.SetIsVertical(value);
        }

        #endregion FastScroll


        #region Text search

        public bool StartsWithAt(string s, int position)
        {
            return ((ITextScanner)lines).StartsWithAt(s, position);
        }

        /// <summary>
        /// Runs StartsWithAt on the display text of visible row line, so position is an offset
        /// within that row.
        /// </summary>
        public bool ReadRange(int line, int position)
        {
            return ((ITextScanner)lines).StartsWithAt(this.NameAt(line), position);
        }

        bool ITextScanner.IsInRange(int line, int position)
        {
            return this.ReadRange(line, position);
        }

        public bool IsDelimiter(char ch)
        {
            return ((ITextScanner)lines).IsDelimiter(ch);
        }

        /// <summary>
        /// Search nearest word above and below
        /// </summary>
        public bool FindSpan(string s, int position, out int start, out int end)
        {
            return ((ITextScanner)lines).FindSpan(s, position, out start, out end);
        }

        /// <summary>
        /// Search nearest word above and below
        /// </summary>
        public bool FindSpanAt(int line, int position, out int start, out int end)
        {
            return this.FindSpan(this.NameAt(line), position, out start, out end);
        }

        /// <summary>
        /// Get word
        /// </summary>
        public string CreateLayoutSpan(int line, int position)
        {
            string s = this.NameAt(line);

            int num, num2;
            // FindSpan reports inclusive bounds, hence the + 1: bounds 4 and 7 yield four
            // characters. No span yields an empty string.
            if (this.FindSpan(s, position, out num, out num2))
                return s.Substring(num, num2 - num + 1);

            return string.Empty;
        }

        string ITextScanner.ReadRange(int line, int position)
        {
            return this.CreateLayoutSpan(line, position);
        }

        public string IsPointInLayout(Point position)
        {
            return this.CreateLayoutSpan(position.Y, position.X);
        }

        string ITextScanner.ReadAt(Point position)
        {
            return this.IsPointInLayout(position);
        }

        /// <summary>
        /// Reset word delimiters
        /// </summary>
        public virtual void ResetTextSeparators()
        {
            // Restores EditorDefaults.PunctuationChars as the lines' word-breaking characters.
            this.Buffer(EditorDefaults.PunctuationChars.ToCharArray());
        }

        void ITextScanner.Rewind()
        {
            this.ResetTextSeparators();
        }

        /// <summary>
        /// Characters breaking words
        /// </summary>
        public char[] GetCharBuffer()
        {
            return lines.Buffer();
        }

        char[] ITextScanner.Buffer()
        {
            return this.GetCharBuffer();
        }

        /// <summary>
        /// Characters breaking words
        /// </summary>
        public void Buffer(char[] chars)
        {
            ((ITextScanner)lines).Buffer(chars);
        }

        /// <summary>
        /// Characters breaking words
        /// </summary>
        public string GetStringBuffer()
        {
            return lines.Text();
        }

        string ITextScanner.Text()
        {
            return this.GetStringBuffer();
        }

        /// <summary>
        /// Characters breaking words
        /// </summary>
        public void SetStringBuffer(string value)
        {
            ((ITextScanner)lines).Text(value);
        }

        void ITextScanner.Text(string value)
        {
            this.SetStringBuffer(value);
        }

        public Hashtable GetLineHashtable()
        {
            return lines.CharTable();
        }

        #endregion Text search


        #region Expand/collapse

        /// <summary>
        /// Restores the lines' index values to the single entry EditorDefaults.DefaultTabCount.
        /// </summary>
        public virtual void ResetIntSeparators()
        {
            this.Indexes(new int[] {EditorDefaults.DefaultTabCount});
        }

        void IIndexState.Begin()
        {
            this.ResetIntSeparators();
        }

        public virtual void ClearSelectionFlag()
        {
            this.SetBoolFlag(false);
        }

        void IIndexState.End()
        {
            this.ClearSelectionFlag();
        }

        public int[] GetIntBuffer()
        {
            return lines.Indexes();
        }

        int[] IIndexState.Indexes()
        {
            return this.GetIntBuffer();
        }

        public void Indexes(int[] values)
        {
            ((IIndexState)lines).Indexes(values);
        }

        public bool GetBoolFlag()
        {
            return lines.IsDirty();
        }

        bool IIndexState.IsDirty()
        {
            return this.GetBoolFlag();
        }

        public void SetBoolFlag(bool value)
        {
            ((IIndexState)lines).IsDirty(value);
        }

        void IIndexState.IsDirty(bool value)
        {
            this.SetBoolFlag(value);
        }

        #endregion Expand/collapse


        #region Open/save

        /// <summary>
        /// Write text to the file.
        /// </summary>
        /// <param name="path">File name.</param>
        /// <returns>Returns result of writing (true - write completed, false -  not completed).</returns>
        public bool SaveToFile(string path)
        {
            return this.SaveToPathWithEncoding(path, ReadMode.Auto, null);
        }

        bool ITextSink.WriteLine(string path)
        {
            return this.SaveToFile(path);
        }

        /// <summary>
        /// Write text to the file with encoding.
        /// </summary>
        /// <param name="path">File name.</param>
        /// <param name="code">Code page.</param>
        /// <returns>Returns result of writing (true - write completed, false - not completed).</returns>
        public bool SaveToFile(string path, Encoding code)
        {
            return this.SaveToPathWithEncoding(path, ReadMode.Auto, code);
        }

        /// <summary>
        /// Write text to the file.
        /// </summary>
        /// <param name="path">File name.</param>
        /// <param name="writeAttribute">Attribute of writing.</param>
        /// <returns>Returns result of writing (true - write completed, false - not completed).</returns>
        public bool SaveToPath(string path, ReadMode writeAttribute)
        {
            return this.SaveToPathWithEncoding(path, writeAttribute, null);
        }

        /// <summary>
        /// Write text to the file with encoding.
        /// </summary>
        /// <param name="path">File name.</param>
        /// <param name="writeAttribute">Attribute of writing.</param>
        /// <param name="code">Code page.</param>
        /// <returns>Returns result of writing (true - write completed, false - not completed).</returns>
        public bool SaveToPathWithEncoding(string path, ReadMode writeAttribute, Encoding code)
        {
            // The result becomes false only when an exception is thrown and logged; the value
            // SaveToWriter returns is not used here.
            bool result = true;

            try
            {
                // FileMode.Create truncates an existing file; FileShare.ReadWrite lets other
                // handles read and write it during the save.
                Stream stream = new FileStream(
                    path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                try
                {
                    // Without an encoding, StreamWriter's default applies, UTF-8 without a byte
                    // order mark.
                    StreamWriter streamWriter = 
                        code != null ? new StreamWriter(stream, code) : new StreamWriter(stream);
                    try
                    {
                        // Line endings of the written file come from GetNewLine, which reads the
                        // lines' get_FileName value.
                        streamWriter.NewLine = this.GetNewLine();
                        this.SaveToWriter(streamWriter, writeAttribute);
                    }
                    finally
                    {
                        streamWriter.Close();
                    }
                }
                finally
                {
                    stream.Close();
                }

                // Reached only after both closes succeed, so an exception while writing skips it.
                lines.Compact();
            }
            catch (Exception ex)
            {
                ErrorLog.Write(ex);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Write text to System.IO.TextWriter
        /// </summary>
        /// <param name="writer">TextWriter instance.</param>
        /// <returns>Returns result of writing (true - write completed, false - not completed).</returns>
        public bool SaveToWriter(TextWriter writer)
        {
            return this.SaveToWriter(writer, ReadMode.Auto);
        }

        /// <summary>
        /// Write text to System.IO.Stream
        /// </summary>
        /// <param name="stream">Stream instance.</param>
        /// <returns>Returns result of writing (true - write completed, false - not completed).</returns>
        public bool SaveToStream(Stream stream)
        {
            return this.SaveToStreamWithEncoding(stream, ReadMode.Auto, null);
        }

        /// <summary>
        /// Newline string
        /// </summary>
        public string GetNewLine()
        {
            return ((IFileCollection)lines).get_FileName();
        }

        string IFileCollection.get_FileName()
        {
            return this.GetNewLine();
        }

        /// <summary>
        /// Newline string
        /// </summary>
        public void SetNewLine(string value)
        {
            ((TextBuffer2)lines).LineSeparator(value);
        }

        void IFileCollection.set_FileName(string value)
        {
            this.SetNewLine(value);
        }

        /// <summary>
        /// Write text to System.IO.TextWriter
        /// </summary>
        /// <param name="writer">TextWriter instance.</param>
        /// <param name="writeAttribute">Attribute of writing.</param>
        /// <returns>Returns result of writing (true - write completed, false - not completed).</returns>
        public bool SaveToWriter(TextWriter writer, ReadMode writeAttribute)
        {
            // DocumentIO writes the lines, set up with the owner and writeAttribute.
            DocumentIO sw = new DocumentIO(owner, lines, writeAttribute);
            return sw.Save(writer);
        }

        /// <summary>
        /// Write text to System.IO.Stream
        /// </summary>
        /// <param name="stream">Stream instance.</param>
        /// <param name="writeAttribute">Attribute of writing.</param>
        /// <returns>Returns result of writing (true - write completed, false - not completed).</returns>
        public bool SaveToStream(Stream stream, ReadMode writeAttribute)
        {
            return this.SaveToStreamWithEncoding(stream, writeAttribute, null);
        }

        /// <summary>
        /// Write text to System.IO.Stream
        /// </summary>
        /// <param name="stream">Stream instance.</param>
        /// <param name="code">Code page.</param>
        /// <returns>Returns result of writing (true - write completed, false - not completed).</returns>
        public bool Save(Stream stream, Encoding code)
        {
            return this.SaveToStreamWithEncoding(stream, ReadMode.Auto, code);
        }

        /// <summary>
        /// Write text to System.IO.Stream
        /// </summary>
        /// <param name="stream">Stream instance.</param>
        /// <param name="writeAttribute">Attribute of writing.</param>
        /// <param name="code">Code page.</param>
        /// <returns>Returns result of writing (true - write completed, false - not completed).</returns>
        public bool SaveToStreamWithEncoding(Stream stream, ReadMode writeAttribute, Encoding code)
        {
            // Closing the StreamWriter also closes the caller's stream, so the stream cannot be
            // used after this returns.
            TextWriter writer = code != null ? new StreamWriter(stream, code) : new StreamWriter(stream);
            try
            {
                return this.SaveToWriter(writer, writeAttribute);
            }
            finally
            {
                writer.Close();
            }
        }


        /// <summary>
        /// Read text from file. 
        /// Returns result of reading (true - read completed, false - not completed).
        /// </summary>
        /// <param name="path">File name.</param>
        public bool WriteLine(string path)
        {
            // Loads the file at path with ReadMode.Auto and no explicit encoding;
            // ITextSource.ReadLine forwards here.
            return this.LoadFromPathWithEncoding(path, ReadMode.Auto, null);
        }

        bool ITextSource.ReadLine(string path)
        {
            return this.WriteLine(path);
        }

        bool ITextSource.Load(string path, Encoding code)
        {
            return this.LoadFromPath(path, code);
        }

        bool ITextSource.Load(Stream stream)
        {
            return this.LoadFromStream(stream);
        }

        /// <summary>
        /// Read text from file. 
        /// Returns result of reading (true - read completed, false - not completed).
        /// </summary>
        /// <param name="path">File name.</param>
        /// <param name="readAttribute">Attribute of read.</param>
        public bool LoadFromPath(string path, ReadMode readAttribute)
        {
            return this.LoadFromPathWithEncoding(path, readAttribute, null);
        }

        /// <summary>
        /// Read text from file. 
        /// Returns result of reading (true - read completed, false - not completed).
        /// </summary>
        /// <param name="path">File name.</param>
        /// <param name="code">Code page.</param>
        public bool LoadFromPath(string path, Encoding code)
        {
            return this.LoadFromPathWithEncoding(path, ReadMode.Auto, code);
        }

        /// <summary>
        /// Read text from file.
        /// </summary>
        /// <param name="path">File name.</param>
        /// <param name="readAttribute">Attribute of read.</param>
        /// <param name="code">Code page.</param>
        /// <returns>Returns result of reading (true - read completed, false - not completed).</returns>
        public bool LoadFromPathWithEncoding(string path, ReadMode readAttribute, Encoding code)
        {
            // Only an exception makes the result false; the outcome of LoadFromReader is not used,
            // and no Compact follows a load.
            bool result = true;

            try
            {
                // FileMode.Open needs an existing file; a missing one throws, is logged, and false
                // is returned.
                Stream stream = new FileStream(
                    path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                try
                {
                    StreamReader streamReader = 
                        code != null ? new StreamReader(stream, code) : new StreamReader(stream);
                    try
                    {
                        this.LoadFromReader(streamReader, readAttribute);
                    }
                    finally
                    {
                        streamReader.Close();
                    }
                }
                finally
                {
                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Write(ex);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Read text from System.IO.TextReader.
        /// Returns result of reading (true - read completed, false - not completed).
        /// </summary>
        /// <param name="reader">TextReader instance.</param>
        public bool LoadFromReader(TextReader reader)
        {
            return this.LoadFromReader(reader, ReadMode.Auto);
        }

        /// <summary>
        /// Read text from System.IO.Stream.
        /// Returns result of reading (true - read completed, false - not completed).
        /// </summary>
        /// <param name="stream">Stream instance.</param>
        public bool LoadFromStream(Stream stream)
        {
            return this.LoadFromStreamWithEncoding(stream, ReadMode.Auto, null);
        }

        /// <summary>
        /// Read text from System.IO.TextReader.
        /// Returns result of reading (true - read completed, false - not completed).
        /// </summary>
        /// <param name="reader">TextReader instance.</param>
        /// <param name="readAttribute">Attribute of read.</param>
        public bool LoadFromReader(TextReader reader, ReadMode readAttribute)
        {
            // DocumentIO fills the lines from the reader, set up with the owner and readAttribute.
            DocumentIO sw = new DocumentIO(owner, lines, readAttribute);
            return sw.Load(reader);
        }

        /// <summary>
        /// Read text from System.IO.Stream
        /// </summary>
        /// <param name="stream">Stream instance.</param>
        /// <param name="readAttribute">Attribute of read.</param>
        public bool LoadFromStream(Stream stream, ReadMode readAttribute)
        {
            return this.LoadFromStreamWithEncoding(stream, readAttribute, null);
        }

        /// <summary>
        /// Read text from System.IO.Stream
        /// </summary>
        /// <param name="stream">Stream instance.</param>
        /// <param name="code">Code page.</param>
        public bool Load(Stream stream, Encoding code)
        {
            return this.LoadFromStreamWithEncoding(stream, ReadMode.Auto, code);
        }

        /// <summary>
        /// Read text from System.IO.Stream
        /// </summary>
        /// <param name="stream">Stream instance.</param>
        /// <param name="readAttribute">Attribute of read.</param>
        /// <param name="code">Code page.</param>
        public bool LoadFromStreamWithEncoding(Stream stream, ReadMode readAttribute, Encoding code)
        {
            // A StreamReader without an encoding reads UTF-8 and detects byte order marks; closing
            // it also closes the caller's stream.
            TextReader reader = code != null ? new StreamReader(stream, code) : new StreamReader(stream);
            try
            {
                return this.LoadFromReader(reader, readAttribute);
            }
            finally
            {
                reader.Close();
            }
        }

        #endregion Open/save


        #region Virtual coordinate transformation

        /// <summary>
        /// Measures visible row line as it is drawn, with collapsed text, expanded tabs and tokens;
        /// negative rows measure 0.
        /// </summary>
        private int MeasureLine(int line)
        {
            if (line < 0)
                return 0;

            string s = string.Empty;
            short[] tokens = null;
            this.GetLineTextForEdit(line, ref s, ref tokens, true);
            return ((IRenderHost)owner).MeasureText(s, tokens, 0, -1);
        }

        /// <summary>
        /// Get non empty line and markers
        /// </summary>
        private void GetDisplayLine(int line, ref string s, ref short[] tokens, bool withTokens, bool expand)
        {
            // With markers on, line first moves to a visible line, its raw text is fetched without
            // tab expansion, and each collapsed marker on it (Start() false) has its range
            // replaced by its Prefix() text, flagged with LayoutFlags.Flag3 in the tokens. Tabs
            // are expanded only after all replacements, so marker offsets refer to unexpanded
            // text.
            if (markersEnabled)
            {
                markers.MoveToVisibleLine(ref line);

                if (this.TryGetLineText(line, ref s, ref tokens, withTokens, false))
                {
                    int lineLength = s.Length;

                    // search prev marker[s] on physical line
                    markers.CollapsedMarkersAt(line, lineMarkers);
                    for (int i = lineMarkers.Count - 1; i >= 0; i--)
                    {
                        // pass through all bookmarks
                        ITokenInfo mark = (ITokenInfo)lineMarkers[i];
                        if (!mark.Start())
                        {
                            string desc = mark.Prefix();

                            // allow to have marks only inside of string
                            int startOffset = 0;
                            int removeLength = 0;
                            // This local shadows the maxLineLength field, which stays untouched.
                            // Offsets are clamped to the shorter of the current text and the
                            // original line, so a marker starting past the end inserts at the end.
                            int maxLineLength = Math.Min(s.Length, lineLength);
                            Point pointA = ((Extent)mark).a();
                            startOffset = Math.Min(pointA.X, maxLineLength);

                            Point pointB = ((Extent)mark).b();
                            // A marker ending on the same line replaces the characters between its
                            // offsets: 'if (x) {a;}' with offsets 7 and 11 and prefix '{...}'
                            // becomes 'if (x) {...}'. The token array is spliced the same way, old
                            // length minus removed plus prefix length.
                            if (pointB.Y == line)
                            {
                                removeLength = Math.Min(maxLineLength - startOffset,
                                    ((Extent)mark).b().X - ((Extent)mark).a().X);
                                s = s.Remove(startOffset, removeLength).
                                    Insert(startOffset, desc);
                                if (withTokens)
                                {
                                    short[] newTokens = 
                                        new short[tokens.Length - removeLength + desc.Length];
                                    Array.Copy(tokens, 0, newTokens, 0, startOffset);
                                    Array.Copy(tokens, startOffset + removeLength,
                                        newTokens, startOffset + desc.Length,
                                        tokens.Length - removeLength - startOffset);
                                    tokens = newTokens;
                                    EditorBuffer.SetAttributes(ref tokens, startOffset, desc.Length,
                                        LayoutFlags.Flag3, true);
                                }
                            }
                            else
                            {
                                // from start of current line to end of bookmark line
                                string endLine = string.Empty;
                                short[] endTokens = null;
                                // A marker ending on a later line joins this line's text before
                                // the start offset, the prefix, and the end line's text from the
                                // end offset on, so the hidden lines vanish from this row.
                                // Example: 'abc{def' with start 3 and end line '}x' ending at 1
                                // gives 'abc' + prefix + 'x'. If the end line is out of range the
                                // row stays unchanged.
                                if (this.TryGetLineText(((Extent)mark).b().Y, ref endLine, ref endTokens, 
                                    withTokens, false))
                                {
                                    Point pointB2 = ((Extent)mark).b();
                                    if (pointB2.X < endLine.Length)
                                        s = s.Substring(0, Math.Min(startOffset, s.Length)) +
                                            desc + endLine.Substring(((Extent)mark).b().X);
                                    else
                                        s = s.Substring(0, Math.Min(startOffset, s.Length)) +
                                            desc;
                                    if (withTokens)
                                    {
                                        // Tokens take the same shape: those before the start, room
                                        // for the prefix, then the end line's tokens from the end
                                        // offset; rest is clamped at zero when the end offset lies
                                        // past that line.
                                        int end_length = endTokens.Length;
                                        Point pointB3 = ((Extent)mark).b();
                                        int rest = Math.Max(end_length - pointB3.X, 0);

                                        short[] newTokens = 
                                            new short[startOffset + desc.Length + rest];
                                        Array.Copy(tokens, 0, newTokens, 0, startOffset);
                                        if (rest > 0)
                                            Array.Copy(endTokens, ((Extent)mark).b().X, newTokens, 
                                                startOffset + desc.Length, rest);
                                        tokens = newTokens;
                                        EditorBuffer.SetAttributes(ref tokens, startOffset, desc.Length,
                                            LayoutFlags.Flag3, true);
                                    }
                                }
                            }
                        }
                    }
                }
                // apply attributes
                if (expand)
                    ((TextBuffer2)lines).ExpandTabsInText(ref s, ref tokens, withTokens && tokens != null);
            }
            else
                this.TryGetLineText(line, ref s, ref tokens, withTokens, expand);
        }

        /// <summary>
        /// Cuts s to start..start+length clamped to the string, and tokens to the same range.
        /// Example: 25 characters with start 20 and length int.MaxValue keep the last 5.
        /// </summary>
        private void ExtractSegment(int start, int length, ref string s, ref short[] tokens, bool withTokens)
        {
            int lineLength = s.Length;
            start = Math.Min(start, lineLength);
            length = Math.Min(length, lineLength - start);
            s = s.Substring(start, length);
            if (withTokens)
            {
                short[] _tokens = new short[length];
                Array.Copy(tokens, start, _tokens, 0, length);
                tokens = _tokens;
            }
        }

        /// <summary>
        /// Return visible part of line
        /// </summary>
        private void GetWrapSegment(int row, ref int start, ref int length)
        {
            // With wrapping off, start and length keep the caller's values.
            if (wordWrap)
                wrapBreaks.GetSegment(row, ref start, ref length);
        }

        /// <summary>
        /// Keeps the cached widest row current after an edit at (x, y) without remeasuring the
        /// document. Nothing is tracked while the cache is already stale or no horizontal scroll
        /// bar is shown. Inserts can only widen rows, so they remeasure and raise the maximum;
        /// deletes touching the widest row make the cache stale, and line breaks or joins above it
        /// shift maxLineIndex by one. Any other kind makes the cache stale.
        /// </summary>
        private void UpdateMaxLineLength(TokenKind kind, int x, int y, int deltaX, int deltaY)
        {
            if (maxLineLengthInvalid || !this.HasScrollBars())
                return;

            Point pointA = this.ToVisiblePoint(x, y);
            int ln = pointA.Y;
            switch (kind)
            {
                case TokenKind.Insert:
                    // simple size changing
                    int compLength = this.MeasureLine(ln);
                    if (maxLineLength < compLength)
                    {
                        maxLineLength = compLength;
                        maxLineIndex = ln;
                    }
                    break;
                // Remeasures every row from the edit start to the visual end point (x + deltaX, y
                // + deltaY).
                case TokenKind.InsertBlock:
                    Point pointB = this.ToVisiblePoint(x + deltaX, y + deltaY);
                    for (int i = pointA.Y, j = pointB.Y; i <= j; i++)
                    {
                        compLength = this.MeasureLine(i);
                        if (maxLineLength < compLength)
                        {
                            maxLineLength = compLength;
                            maxLineIndex = i;
                        }
                    }
                    break;
                case TokenKind.Delete:
                    if (pointA.Y == maxLineIndex)
                    {
                        maxLineLengthInvalid = true;
                    }
                    break;
                // The end point subtracts the deltas, the reverse of InsertBlock.
                case TokenKind.DeleteBlock:
                    Point pointB2 = this.ToVisiblePoint(x - deltaX, y - deltaY);
                    int endLine = pointB2.Y;
                    if (maxLineIndex >= pointA.Y && maxLineIndex <= endLine)
                    {
                        maxLineLengthInvalid = true;
                    }
                    break;
                case TokenKind.UnbreakLine:
                    // insert
                    int insertedLength = this.MeasureLine(ln);
                    if (maxLineLength < insertedLength)
                    {
                        maxLineLength = insertedLength;
                        maxLineIndex = ln;
                    }
                    else
                        if (ln < maxLineIndex)
                    {
                        // A join above the widest row moves it up one row; dropping below 0 leaves
                        // no valid index, so the cache becomes stale.
                        maxLineIndex--;
                        if (maxLineIndex < 0)
                            maxLineLengthInvalid = true;
                    }
                    break;
                case TokenKind.BreakLine:
                    // delete
                    if (ln == maxLineIndex)
                    {
                        maxLineLengthInvalid = true;
                    }
                    else
                        if (ln < maxLineIndex)
                    {
                        maxLineIndex++;
                    }
                    break;
                default:
                    maxLineLengthInvalid = true;
                    break;
            }
        }

        /// <summary>
        /// Forces the wrap pass to the end first, so every visible row exists, then measures each
        /// row; ties keep the earlier row.
        /// </summary>
        private void RecalculateMaxLineLength()
        {
            int num = 0;
            maxLineLength = 0;
            // crawl all document
            this.MoveCaretToEnd(false);
            for (int i = 0; i < this.GetVisibleCount(); i++)
            {
                num = this.MeasureLine(i);
                if (maxLineLength < num)
                {
                    maxLineLength = num;
                    maxLineIndex = i;
                }
            }
            maxLineLengthInvalid = false;
        }

        /// <summary>
        /// Flags each space with LayoutFlags.Flag1 in tokens; TryGetLineText calls it for every
        /// line fetched with tokens.
        /// </summary>
        protected void MarkSpaces(string s, ref short[] tokens)
        {
            for (int i = 0; i < s.Length; i++)
                if (s[i] == ' ')
                    EditorBuffer.SetAttributes(ref tokens, i, 1, LayoutFlags.Flag1, true);
        }

        /// <summary>
        /// Reacts to a marker change. With wrapping on, rows from the marker's start line to the
        /// end are rewrapped, or the whole document when token is null. The event range is the
        /// marker's line when it starts and ends on one line, otherwise its start line to
        /// int.MaxValue, and 0..int.MaxValue with wrapping off or no token. Rewind makes the
        /// widest-row cache stale.
        /// </summary>
        protected internal void OnMarkerSelected(ITokenInfo token)
        {
            int first = 0;
            int last = int.MaxValue;
            if (wordWrap)
            {
                if (token != null)
                {
                    Point pointA = ((Extent)token).a();
                    first = pointA.Y;

                    Point pointA2 = ((Extent)token).a();
                    if (pointA2.Y == ((Extent)token).b().Y)
                    {
                        Point pointB = ((Extent)token).b();
                        last = pointB.Y;
                    }

                    Point pointA3 = ((Extent)token).a();
                    this.IsInRange(pointA3.Y, int.MaxValue);
                }
                else
                {
                    this.IsInRange(0, int.MaxValue);
                }
            }

            this.Rewind();
            ((IParseListener)owner).OnEvent(this, new LayoutChangeEventArgs(PaintFlags.Flag14, first, last, true));
        }

        /// <summary>
        /// Full rewrap plus stale widest-row cache; AddItem calls it when the lines object is
        /// replaced.
        /// </summary>
        protected void OnLayoutChanged()
        {
            this.IsReadOnly();
            this.Rewind();
        }

        /// <summary>
        /// Width tracking matters only with a horizontal scroll bar. &amp;&amp; binds tighter than
        /// ||, so the get_Column() &lt;= 0 test applies only to the two Forced values, while Both
        /// and Horizontal qualify without it. All cases need the owner not to be in word-wrap mode.
        /// </summary>
        protected internal bool HasScrollBars()
        {
            return !owner.IsWordWrap() && (owner.Scrolling().get_ScrollBars() == RichTextBoxScrollBars.Both ||
                owner.Scrolling().get_ScrollBars() == RichTextBoxScrollBars.Horizontal ||
                (owner.Scrolling().get_ScrollBars() == RichTextBoxScrollBars.ForcedBoth ||
                owner.Scrolling().get_ScrollBars() == RichTextBoxScrollBars.ForcedHorizontal) &&
                owner.Scrolling().get_Column() <= 0);
        }

        /// <summary>
        /// Fetches physical line text and, when asked, its tokens with spaces flagged, optionally
        /// with tabs expanded. Returns false and leaves s and tokens unchanged for a line outside
        /// 0..lines.Count - 1.
        /// </summary>
        protected internal bool TryGetLineText(int line, ref string s, ref short[] tokens, bool withTokens, bool expand)
        {
            if (line >= 0 && line < lines.Count)
            {
                IEditorSource source = lines.LastIndexOfChar(line);
                s = source.a();

                if (withTokens)
                {
                    tokens = source.b();
                    this.MarkSpaces(s, ref tokens);
                }
                if (expand)
                    ((TextBuffer2)lines).ExpandTabsInText(ref s, ref tokens, withTokens);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns last line and correct the physical line number.
        /// </summary>
        protected internal int GetLineTextForEdit(int line, ref string s, ref short[] tokens, bool withTokens)
        {
            int num = line;
            if ((wordWrap || markersEnabled) && (wordWrap && wrapBreaks.Count > 0 || markersEnabled))
            {
                // in visual coordinate
                Point pointA = new Point(0, line);

                if (wordWrap)
                {
                    bool flag = false;
                    wrapBreaks.ToRealPoint(ref pointA, false, ref flag);
                }

                if (markersEnabled)
                    markers.ToRealPoint(ref pointA, false);

                // extract visual line
                this.GetDisplayLine(pointA.Y, ref s, ref tokens, withTokens, true);
                // to physical line number
                num = pointA.Y;

                if (wordWrap)
                {
                    int n_start = 0;
                    int n_end = int.MaxValue;
                    this.GetWrapSegment(line, ref n_start, ref n_end);
                    // Both defaults intact mean the row has one segment, so nothing is cut.
                    if (n_start != 0 || n_end != int.MaxValue)
                    {
                        this.ExtractSegment(n_start, n_end, ref s, ref tokens, withTokens && tokens != null);
                    }
                }
            }
            else	// simple extracting
            {
                this.TryGetLineText(line, ref s, ref tokens, withTokens, true);
            }

            return num;
        }

        /// <summary>
        /// Convert from physical position of view to virtual in client
        /// </summary>
        protected internal Point GetVisiblePoint(int x, int y, bool clip, bool atStart, bool logical)
        {
            bool flag = false;
            return this.GetVisiblePoint(x, y, clip, atStart, logical, ref flag);
        }


        /// <summary>
        /// Converts visual (x, y) to physical: undoes wrapping, maps x to an index on the display
        /// line, then undoes collapsing. A row past the last visible row keeps its distance beyond
        /// the owner's line count when the owner draws rulers, otherwise it is clamped to the last
        /// row. endOfLine reports whether x fell past the end of a wrapped row.
        /// </summary>
        protected internal Point GetVisiblePoint(int x, int y, bool clip, bool atStart, bool logical, ref bool endOfLine)
        {
            Point pointA = new Point(x, y);

            // process moving caret out of view area
            int delta = pointA.Y - Math.Max(this.GetVisibleCount() - 1, 0);
            if (delta > 0)
            {
                if ((owner.ViewOptions() & DrawOptions.Rulers) != 0)
                {
                    return new Point(x, Math.Max(owner.Lines().Count - 1, 0) + delta);
                }
            	
                // do not change the coord of physical buffer
                pointA.Y -= delta;
            }

            endOfLine = false;

            if (wordWrap)
            {
                wrapBreaks.ToRealPoint(ref pointA, clip, ref endOfLine);
            }

            if (pointA.X != int.MaxValue)
            {
                string s = string.Empty;
                short[] tokens = null;
                // Display text without tabs expanded; IndexFromColumn, with logical passed
                // through, maps the column into it. int.MaxValue skips the mapping and stays the
                // end marker.
                this.GetDisplayLine(markersEnabled ? markers.RowToLine(pointA.Y) : pointA.Y,
                    ref s, ref tokens, false, false);
                pointA.X = ((TextBuffer2)lines).IndexFromColumn(s, pointA.X, logical);
            }

            if (markersEnabled)
                markers.ToRealPoint(ref pointA, atStart);

            return pointA;
        }

        /// <summary>
        /// Reverse of GetVisiblePoint: applies collapsing, maps X on the display line of the
        /// original line y through the lines' ITextBuffer.StartsWithAt, then applies wrapping,
        /// where atStart picks the row for a point exactly on a break.
        /// </summary>
        protected internal Point GetVisiblePointNoWrap(int x, int y, bool atStart)
        {
            Point pointA = new Point(x, y);
            if (markersEnabled)
            {
                markers.ToVisiblePoint(ref pointA);
            }

            if (pointA.X != int.MaxValue)
            {
                string s = string.Empty;
                short[] tokens = null;
                this.GetDisplayLine(y, ref s, ref tokens, false, false);
                pointA.X = ((ITextBuffer)lines).StartsWithAt(s, pointA.X);
            }

            if (wordWrap)
                wrapBreaks.ToVisualPoint(ref pointA, atStart);

            return pointA;
        }

        protected internal Point GetVisiblePointFromPoint(Point position, bool atStart)
        {
            return this.GetVisiblePointNoWrap(position.X, position.Y, atStart);
        }

        /// <summary>
        /// True when wrapping is off or the lazy pass has reached the last line not hidden by
        /// markers.
        /// </summary>
        protected internal bool HasNoPendingLines()
        {
            return !this.get_IsDirty() || lastCalculatedLine >= lines.Count - markers.HiddenLineCount() - 1;
        }

        /// <summary>
        /// Forces the wrap pass through the last line; with updateOwner, also calls RemoveLine on
        /// the owner's source for the owner's last line.
        /// </summary>
        protected internal void MoveCaretToEnd(bool updateOwner)
        {
            if (wordWrap)
            {
                this.EnsureCalculated(lines.Count - 1, false);
            }
            if (updateOwner)
                owner.Source().RemoveLine(owner.Lines().Count - 1);
        }

        protected internal void InvalidateRegion(Rectangle rect)
        {
            if (markersEnabled)
            {
                ((SegmentTree)markers).RemoveIntersecting(rect);
            }
        }

        /// <summary>
        /// Runs for each edit: markers first drop segments intersecting the edited range, then the
        /// widest-row cache is updated for the edit kind.
        /// </summary>
        protected internal void NotifyEdit(TokenKind kind, int x, int y, int deltaX, int deltaY)
        {
            if (markersEnabled)
            {
                markers.RemoveIntersectingRange(x, y, deltaX, deltaY);
            }

            this.UpdateMaxLineLength(kind, x, y, deltaX, deltaY);
        }

        /// <summary>
        /// Makes the widest-row cache stale; GetMaxLineLength remeasures on its next call.
        /// </summary>
        protected internal void Rewind()
        {
            maxLineLengthInvalid = true;
        }

        #endregion Virtual coordinate transformation


        #region IDocumentableUI

        /// <summary>
        /// Return visible offset and physical line number
        /// </summary>
        public Point GetPointAtLine(int x, int y)
        {
            // Visual to physical without clipping, with atStart and logical both false.
            bool flag = false;
            return this.GetVisiblePoint(x, y, false, false, false, ref flag);
        }

        Point IDocumentView.ReadRange(int x, int y)
        {
            return this.GetPointAtLine(x, y);
        }

        /// <summary>
        /// Return expanded visual position
        /// </summary>
        public Point ToVisiblePoint(int x, int y)
        {
            // Physical to visual; logicalX is passed as atStart, deciding where a point on a wrap
            // break lands.
            return this.GetVisiblePointNoWrap(x, y, logicalX);
        }

        Point IDocumentView.IsInRange(int x, int y)
        {
            return this.ToVisiblePoint(x, y);
        }

        /// <summary>
        /// Return expanded visual position
        /// </summary>
        public Point SelectPoint(Point position)
        {
            return this.GetVisiblePointNoWrap(position.X, position.Y, logicalX);
        }

        Point IDocumentView.MoveLayoutTo(Point position)
        {
            return this.SelectPoint(position);
        }

        /// <summary>
        /// Return visual offset and physical line number
        /// </summary>
        public Point ToRawPoint(Point position)
        {
            return this.GetVisiblePoint(position.X, position.Y, false, false, false);
        }

        Point IDocumentView.LayoutAtPoint(Point position)
        {
            return this.ToRawPoint(position);
        }

        /// <summary>
        /// Token array of visible row line, with spaces and collapsed prefixes flagged and tabs
        /// expanded.
        /// </summary>
        public short[] LayoutAtIndex(int line)
        {
            string s = string.Empty;
            short[] tokens = null;
            this.GetLineTextForEdit(line, ref s, ref tokens, true);
            return tokens;
        }

        short[] IDocumentView.GetWidths(int line)
        {
            return this.LayoutAtIndex(line);
        }

        /// <summary>
        /// Returns the token at the position minus 1, or -1 outside the row's tokens. Example: a
        /// token of 5 gives 4, and a token of 0 also gives -1.
        /// </summary>
        public int GetSegmentValueAt(Point position)
        {
            short[] tokens = this.LayoutAtIndex(position.Y);
            return (tokens != null && position.X >= 0 && position.X < tokens.Length) ?
                tokens[position.X] - 1 : -1;
        }

        int IDocumentView.IsPointInLayout(Point position)
        {
            return this.GetSegmentValueAt(position);
        }

        protected internal bool Buffer()
        {
            return logicalX;
        }

        protected internal void SetLogicalXFlag(bool value)
        {
            logicalX = value;
        }

        protected internal int Text()
        {
            return userValue;
        }

        protected internal void IsIndexVisible(int value)
        {
            userValue = value;
        }

        /// <summary>
        /// Returns max visible line length
        /// </summary>
        public int GetMaxLineLength()
        {
            // Remeasures only when a horizontal scroll bar is shown and the cache is stale;
            // otherwise the cached value is returned as it is.
            if (this.HasScrollBars() && maxLineLengthInvalid)
            {
                this.RecalculateMaxLineLength();
            }
            return maxLineLength;
        }

        int IDocumentView.k()
        {
            return this.GetMaxLineLength();
        }

        /// <summary>
        /// Source document lines
        /// </summary>
        public IDocumentNodes GetLines()
        {
            return lines;
        }

        IDocumentNodes IDocumentView.j()
        {
            return this.GetLines();
        }

        /// <summary>
        /// Source document lines
        /// </summary>
        public void AddItem(IDocumentNodes value)
        {
            // Replacing the lines object triggers a full rewrap and a stale widest-row cache;
            // passing the same object again does nothing.
            if ((object)lines != (object)value)
            {
                lines = value;
                this.OnLayoutChanged();
            }
        }

        /// <summary>
        /// Text of visible row line as displayed: collapsed ranges replaced, tabs expanded and,
        /// with wrapping, only that row's segment.
        /// </summary>
        public string NameAt(int line)
        {
            string s = string.Empty;
            short[] tokens = null;
            this.GetLineTextForEdit(line, ref s, ref tokens, false);
            return s;
        }

        /// <summary>
        /// Get all text
        /// </summary>
        public string GetText()
        {
            // Joins the visible rows, so collapsed ranges appear as their prefix and each wrapped
            // segment gets its own separator. The separator is the lines' get_FileName value; the
            // trailing one is removed only when the builder holds at least two characters.
            StringBuilder sb = new StringBuilder();
            string crlf = ((IFileCollection)lines).get_FileName();
            for (int i = 0; i < this.GetVisibleCount(); i++)
                sb.Append(this.NameAt(i) + crlf);
            if (sb.Length >= 2)
                sb.Remove(sb.Length - crlf.Length, crlf.Length);
            return sb.ToString();
        }

        string IFileCollection.g()
        {
            return this.GetText();
        }

        public void ReadLine(string value)
        {
        }

        /// <summary>
        /// Delegates to TextBuffer2.FindText with this buffer as the IFileCollection and the lines'
        /// CharTable; position is passed by reference, and length and match report the hit.
        /// </summary>
        public bool MatchAt(string text, SearchOptions2 options, Regex expression, ref Point position, out int length,
            out Match match)
        {
            return TextBuffer2.FindText((IFileCollection)this, lines.CharTable(), text, options, expression, ref position, out length, out match);
        }

        /// <summary>
        /// Returns a new DatabaseConnection built from this buffer; ApplyCaretSnapshot later
        /// receives such an object and calls its a method with this buffer.
        /// </summary>
        public object ClearSelection()
        {
            return new DatabaseConnection(this);
        }

        public void ApplyCaretSnapshot(object state)
        {
            ((DatabaseConnection)state).a(this);
        }
        #endregion IDocumentableUI

        #region Outlining (IHighlightLayout)

        // The display lines hold the outline sections, so the view's outlining is this object;
        // the pen that draws the sections is kept here too.
        private Color outlineColor = EditorDefaults.GuideColor;

        /// <summary>
        /// Copies the layout grid, enabled flag and colour in that order, each through its setter,
        /// so each setter's side effects run: a marker update, a clear or an outlining refresh, and
        /// a repaint.
        /// </summary>
        public void CopyHighlightLayout(IHighlightLayout source)
        {
            this.SetLayoutGrid(source.LayoutGrid());
            this.SetLayoutValid(source.IsLayoutValid());
            this.SetHighlightColor(source.HighlightColor());
        }

        /// <summary>Drops the outline sections.</summary>
        public void ClearHighlight()
        {
            this.ClearMarkers();
        }

        /// <summary>Rebuilds the outline sections from the parser.</summary>
        public void ApplyHighlight()
        {
            // RefreshLayout only sets the layout grid back to EditorDefaults.BracketFlagsValue;
            // when it already holds that value, SetLayoutGrid does nothing.
            this.RefreshLayout();
        }

        public Color HighlightColor()
        {
            return outlineColor;
        }

        /// <summary>
        /// Repaints the owner only when the colour actually changes.
        /// </summary>
        public void SetHighlightColor(Color value)
        {
            if (outlineColor != value)
            {
                outlineColor = value;
                if (owner != null)
                    ((EditorPanel)owner).Invalidate();
            }
        }

        #endregion
    }

    #endregion Document
}
