/*
 * Keeps an ordered list of lanes. Each lane has an integer StartTime and its own EdgeList of
 * points, and each point carries a Time, an Index and a Rising flag. Lanes are found with
 * EdgeList's FindLeftmost and FindRightmost searches using the nested key comparers, and points
 * are placed inside a lane the same way. The edit methods add, remove and shift lanes and points.
 * ShiftEvents re-sorts the lanes afterwards because it rewrites their start times.
 * FindNextCrossing and FindPreviousCrossing walk lanes and points from a position and keep a
 * counter per Index to find the first unmatched point.
 */
using VelneNo.Common;
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;

namespace VelneNo.Editor
{
    [DefaultMember("Item")]
    internal class AutomationList : EdgeList
    {
        /// <summary>
        /// Orders whole lanes by StartTime and is used only to re-sort after ShiftEvents.
        /// </summary>
        private IComparer laneComparer = new LaneStartComparer();
        /// <summary>
        /// The two search comparers return only 0 or 1 and serve the crossing searches. The two key
        /// comparers return a signed difference and serve exact lookups and insertion.
        /// </summary>
        private IComparer laneSearchComparer = new StartTimeKeyComparer();
        private IComparer pointSearchComparer = new PointTimeComparer();
        private IComparer laneKeyComparer = new LaneStartKeyComparer();
        private IComparer pointKeyComparer = new EventKeyComparer();

        /// <summary>
        /// Removes lanes whose StartTime lies between A_0.Top and A_0.Bottom, both inclusive; the
        /// rectangle's horizontal extent is ignored. The walk goes backwards from the index found
        /// for Bottom, so RemoveAt never shifts a lane that has not yet been visited. Returns true
        /// if at least one lane was removed.
        /// </summary>
        public bool RemoveLanesIn(Rectangle A_0)
        {
            bool flag = false;
            int num;
            this.FindLeftmost(A_0.Bottom, out num, this.laneKeyComparer);
            if (num >= 0)
            {
                // The start is clamped to the last valid index. Lanes above Bottom are passed
                // over, and the first lane below Top ends the walk because lanes are kept in
                // StartTime order.
                for (int i = Math.Min(num, this.Count - 1); i >= 0; i--)
                {
                    AutomationLane lane = this.LaneAt(i);
                    if ((lane.StartTime >= A_0.Top) && (lane.StartTime <= A_0.Bottom))
                    {
                        flag = true;
                        this.RemoveAt(i);
                    }
                    else if (lane.StartTime < A_0.Top)
                    {
                        break;
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Returns false at once when A_3 is 0. Otherwise each lane from the one found at A_1
        /// onward is passed through EdgeList.ClipPoint with A_0..A_3, using its StartTime as a Y
        /// coordinate at X 0. When a lane moves and A_2 is nonzero, its points are clipped too, and
        /// only their X is written back as the new Time.
        /// </summary>
        public bool ShiftEvents(int A_0, int A_1, int A_2, int A_3)
        {
            if (A_3 != 0)
            {
                int num;
                this.FindLeftmost(A_1, out num, this.laneKeyComparer);
                if (num >= 0)
                {
                    bool flag = false;
                    int index = num;
                    while (index < this.Count)
                    {
                        AutomationLane lane = this.LaneAt(index);
                        Point point = new Point(0, lane.StartTime);
                        if (EdgeList.ClipPoint(A_0, A_1, A_2, A_3, ref point, true))
                        {
                            if ((A_2 != 0) && (A_3 != 0))
                            {
                                // Points are clipped before StartTime is overwritten, so each
                                // point is tested against the lane's original row; doing these
                                // steps the other way round would test points against the shifted
                                // row.
                                IEnumerator enumerator = lane.Points.GetEnumerator();
                                while (enumerator.MoveNext())
                                {
                                    AutomationPoint item = (AutomationPoint) enumerator.Current;
                                    Point point2 = new Point(item.Time, lane.StartTime);
                                    if (EdgeList.ClipPoint(A_0, A_1, A_2, A_3, ref point2, true))
                                    {
                                        item.Time = point2.X;
                                    }
                                }
                            }
                            lane.StartTime = point.Y;
                            flag = true;
                        }
                        index++;
                    }
                    if (flag)
                    {
                        // Shifted lanes can pass one another, so the list is re-sorted so that
                        // later lookups see lanes in StartTime order again.
                        this.Sort(this.laneComparer);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Adds a point with Time A_1, Index A_2 and Rising A_3 to the lane whose StartTime is A_0.
        /// When no lane matches, a new lane is inserted at the index the search reports, which
        /// keeps lanes in StartTime order.
        /// </summary>
        public void AddAutomationPoint(int A_0, int A_1, int A_2, bool A_3)
        {
            int num;
            AutomationLane lane;
            if (this.FindRightmost(A_0, out num, this.laneKeyComparer))
            {
                lane = this.LaneAt(num);
            }
            else
            {
                lane = new AutomationLane(A_0);
                this.Insert(num, lane);
            }
            lane.InsertPoint(new AutomationPoint(A_1, A_2, A_3), this.pointKeyComparer);
        }

        /// <summary>
        /// Removes the matching lane together with all of its points, and does nothing when the
        /// search fails.
        /// </summary>
        public void RemoveLane(int A_0)
        {
            int num;
            if (this.FindRightmost(A_0, out num, this.laneKeyComparer))
            {
                this.RemoveAt(num);
            }
        }

        /// <summary>
        /// A_0.Y selects the lane and A_0.X selects the point, and the point's Rising flag is
        /// reported. If either lookup fails, the method returns false and A_1 stays false.
        /// </summary>
        public bool TryGetPointValue(Point A_0, out bool A_1)
        {
            A_1 = false;
            int num;
            if (this.FindRightmost(A_0.Y, out num, this.laneKeyComparer))
            {
                AutomationLane lane = this.LaneAt(num);
                if (lane.FindPoint(A_0.X, out num, this.pointKeyComparer))
                {
                    A_1 = ((AutomationPoint) lane.Points[num]).Rising;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Scans forward from A_0 (X is a Time, Y is a lane StartTime) using one counter per index,
        /// each starting at 1. A rising point adds one and a falling point subtracts one, so a
        /// counter reaches 0 at a falling point that has no rising partner after the start. Example
        /// for index 2 seeing rising, falling, falling: 1, 2, 1, 0, so it stops at the second
        /// falling point. A negative A_1 accepts any index. On success, A_0 and A_1 receive that
        /// point and its index.
        /// </summary>
        public bool FindNextCrossing(ref Point A_0, ref int A_1, int A_2)
        {
            int num;
            if (this.FindRightmost(A_0.Y, out num, this.laneSearchComparer))
            {
                // The Index of every visited point must be below A_2, or the array access throws.
                int[] numArray = new int[A_2];
                for (int i = 0; i < numArray.Length; i++)
                {
                    numArray[i] = 1;
                }
                int index = num;
                while (index < this.Count)
                {
                    AutomationLane lane = this.LaneAt(index);
                    int num3 = 0;
                    // Only the starting lane is entered part-way, just past the point found at
                    // A_0.X; later lanes are scanned from their first point. Reusing num here is
                    // harmless because index already holds the lane position.
                    if (lane.StartTime == A_0.Y)
                    {
                        num3 = lane.Points.FindRightmost(A_0.X, out num, this.pointSearchComparer) ? (num + 1) : 0;
                    }
                    int num4 = num3;
                    while (num4 < lane.Points.Count)
                    {
                        AutomationPoint item = (AutomationPoint) lane.Points[num4];
                        if (item.Rising)
                        {
                            numArray[item.Index]++;
                        }
                        else
                        {
                            numArray[item.Index]--;
                            if (numArray[item.Index] == 0)
                            {
                                if ((A_1 < 0) || (A_1 == item.Index))
                                {
                                    A_0 = new Point(item.Time, lane.StartTime);
                                    A_1 = item.Index;
                                    return true;
                                }
                            }
                        }
                        num4++;
                    }
                    index++;
                }
            }
            return false;
        }

        /// <summary>
        /// Mirrors FindNextCrossing but walks lanes and points backwards. Here falling points add
        /// one and rising points subtract one, so the search stops at a rising point that has no
        /// later falling partner before the start.
        /// </summary>
        public bool FindPreviousCrossing(ref Point A_0, ref int A_1, int A_2)
        {
            int num;
            if (this.FindRightmost(A_0.Y, out num, this.laneSearchComparer))
            {
                int[] numArray = new int[A_2];
                for (int i = 0; i < numArray.Length; i++)
                {
                    numArray[i] = 1;
                }
                int index = num;
                while (index >= 0)
                {
                    AutomationLane lane = this.LaneAt(index);
                    int num3 = lane.Points.Count - 1;
                    // In the starting lane the walk begins at the found point itself, whereas
                    // FindNextCrossing starts one past it. If that point search fails, the
                    // starting lane is skipped entirely (-1), whereas FindNextCrossing would scan
                    // it from the start.
                    if (lane.StartTime == A_0.Y)
                    {
                        num3 = lane.Points.FindRightmost(A_0.X, out num, this.pointSearchComparer) ? num : -1;
                    }
                    int num4 = num3;
                    while (num4 >= 0)
                    {
                        AutomationPoint item = (AutomationPoint) lane.Points[num4];
                        if (!item.Rising)
                        {
                            numArray[item.Index]++;
                        }
                        else
                        {
                            numArray[item.Index]--;
                            if (numArray[item.Index] == 0)
                            {
                                if ((A_1 < 0) || (A_1 == item.Index))
                                {
                                    A_0 = new Point(item.Time, lane.StartTime);
                                    A_1 = item.Index;
                                    return true;
                                }
                            }
                        }
                        num4--;
                    }
                    index--;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null when the item at A_0 is not an AutomationLane.
        /// </summary>
        private AutomationLane LaneAt(int A_0)
        {
            return (base[A_0] as AutomationLane);
        }
        private class LaneStartComparer : IComparer
        {
            public int Compare(object A_0, object A_1)
            {
                return (((AutomationLane) A_0).StartTime - ((AutomationLane) A_1).StartTime);
            }
        }
        private class AutomationLane
        {
            private EdgeList points;
            private int startTime;

            public AutomationLane(int A_0)
            {
                this.points = new EdgeList();
                this.startTime = A_0;
            }

            ~AutomationLane()
            {
                this.points.Clear();
            }

            public bool FindPoint(int A_0, out int A_1, IComparer A_2)
            {
                return this.points.FindInsertIndex(A_0, out A_1, A_2);
            }

            /// <summary>
            /// The point is inserted at the position the Time search reports whether or not the
            /// search matched, so no duplicate check is made.
            /// </summary>
            public void InsertPoint(AutomationPoint A_0, IComparer A_1)
            {
                int num;
                this.points.FindRightmost(A_0.Time, out num, A_1);
                this.points.Insert(num, A_0);
            }

            /// <summary>
            /// Setting StartTime does not reorder the owning list.
            /// </summary>
            public int StartTime
            {
                get
                {
                    return this.startTime;
                }
                set
                {
                    this.startTime = value;
                }
            }

            public EdgeList Points
            {
                get
                {
                    return this.points;
                }
            }
        }

        /// <summary>
        /// Yields 1 when the int key is below the lane's StartTime and 0 otherwise, never a
        /// negative value.
        /// </summary>
        private class StartTimeKeyComparer : IComparer
        {
            public int Compare(object A_0, object A_1)
            {
                if (((int) A_1) < ((AutomationLane) A_0).StartTime)
                {
                    return 1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Gives a signed difference: negative when the lane starts before the key, 0 on an exact
        /// match, positive after it.
        /// </summary>
        private class LaneStartKeyComparer : IComparer
        {
            public int Compare(object A_0, object A_1)
            {
                return (((AutomationLane) A_0).StartTime - ((int) A_1));
            }
        }
        /// <summary>
        /// Compares a point's Time with an int key in the same signed way.
        /// </summary>
        private class EventKeyComparer : IComparer
        {
            public int Compare(object A_0, object A_1)
            {
                return (((AutomationPoint) A_0).Time - ((int) A_1));
            }
        }
        /// <summary>
        /// Index selects the counter in the crossing searches and must stay below their A_2
        /// argument. Rising decides whether a point raises or lowers that counter.
        /// </summary>
        private class AutomationPoint
        {
            public int Time;
            public bool Rising;
            public int Index;

            public AutomationPoint(int A_0, int A_1, bool A_2)
            {
                this.Time = A_0;
                this.Index = A_1;
                this.Rising = A_2;
            }
        }
        /// <summary>
        /// Works like StartTimeKeyComparer but also yields 1 when the key equals Time.
        /// </summary>
        private class PointTimeComparer : IComparer
        {
            public int Compare(object A_0, object A_1)
            {
                if (((int) A_1) <= ((AutomationPoint) A_0).Time)
                {
                    return 1;
                }
                return 0;
            }
        }
    }
}
