using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace VelneNo.Common
{
    /// <summary>
    /// Drawing surface the editor paints on (GdiRenderer).
    /// </summary>
    internal interface IGraphicsContext
    {
        void ApplyClipRegion(IntPtr region);

        void ClearWorldTransform();

        IntPtr CreateClipRegion(Rectangle rect);

        void EndDrawing();

        void ExcludeClip(Rectangle rect);

        void ExcludeClipRect(int x, int y, int width, int height);

        Graphics GetGraphics();

        Matrix GetTransform();

        void IntersectClipRect(int x, int y, int width, int height);

        void Reset();
    }
}
