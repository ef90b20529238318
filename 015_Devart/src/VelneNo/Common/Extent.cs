using System.Drawing;

namespace VelneNo.Common
{
    /// <summary>
    /// A stretch of text given by its start point (a) and end point (b).
    /// </summary>
    internal interface Extent
    {
        Point a();

        void a(Point value);

        Point b();

        void b(Point value);
    }
}
