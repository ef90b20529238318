/*
 * Holds a span between two points, exposed as Start and End and through the Extent accessors a and
 * b, which SegmentTree uses to sort and nest spans. Size is the offset from start to end; setting
 * it moves the end and keeps the start.
 */
using System.Drawing;

namespace VelneNo.Common
{
    internal class Segment : Extent
    {
        /// <summary>
        /// a starting point of a line
        /// </summary>
        private Point start;

        /// <summary>
        /// an ending point of a line
        /// </summary>
        private Point end;

        public Segment()
        {
        }

        public Segment(Point start, Point end)
        {
            this.start = start;
            this.end = end;
        }

        public Segment(int startX, int startY, int endX, int endY)
        {
            start = new Point(startX, startY);
            end = new Point(endX, endY);
        }

        public Point Start
        {
            get
            {
                return start;
            }
            set
            {
                start = value;
            }
        }

        /// <summary>
        /// The parameterless a returns Start and the one-argument a sets it; b does the same for
        /// End.
        /// </summary>
        Point Extent.a()
        {
            return this.Start;
        }

        void Extent.a(Point value)
        {
            this.Start = value;
        }

        public Point End
        {
            get
            {
                return end;
            }
            set
            {
                end = value;
            }
        }

        Point Extent.b()
        {
            return this.End;
        }

        void Extent.b(Point value)
        {
            this.End = value;
        }

        /// <summary>
        /// Width and height are negative when the end lies left of or above the start.
        /// </summary>
        public Size Size
        {
            get
            {
                return new Size(end.X - start.X, end.Y - start.Y);
            }
            set
            {
                end.X = start.X + value.Width;
                end.Y = start.Y + value.Height;
            }
        }

        /// <summary>
        /// True when the start comes after the end in row-then-column order, and also when both
        /// points are equal.
        /// </summary>
        public bool IsDescending
        {
            get
            {
                return start.Y > end.Y || start.Y == end.Y && !(start.X < end.X);
            }
        }
    }
}
