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

        Font Font { get; set; }
        FontStyle Style { get; set; }
        Color TextColor { get; set; }
        Color BorderColor { get; set; }
        Color BackColor { get; set; }
        bool UseCachedMetrics { get; set; }
        int LineHeight { get; }
        int CharWidth { get; }
        void DrawZigzag(Rectangle rect, Color color);
        void DrawTextFormatted(string text, int count, Rectangle rect, int x, int y, bool clipped, bool opaque, int charWidth);
        int VariantMaxGlyphHeight { get; }
        bool IsFixedPitch();
        void BeginDrawing(Graphics target);
        void ApplyScale(int x, int y, float scaleX, float scaleY);
        int MeasureText(string text);
        int MeasureTextRange(string text, int start, int count);
        int MeasureTextFit(string text, int width, out int fitCount, bool exact);
        int MeasureTextFitFull(string text, int start, int count, int width, out int fitCount, bool exact);
        int MeasureChar(char ch, int count);
        int MeasureCharFit(char ch, int width, out int fitCount);
        void FillRect(Rectangle rect);
        void FillRectangle(int x, int y, int width, int height);
        void FillPolygon(Color color, Point[] points);
        void FrameRect(Rectangle rect);
        void FrameRectOutline(int x, int y, int width, int height);
        void DrawBox(int x, int y, int width, int height, Color color);
        void DrawImage(System.Windows.Forms.ImageList images, int index, Rectangle rect);
        void DrawLine(int x1, int y1, int x2, int y2);
        void DrawDashedLine(int x1, int y1, int x2, int y2, Color color, int width, DashStyle style);
        void DrawDottedLine(int x1, int y1, int x2, int y2, Color color);
        void DrawText(string text, int count, int x, int y);
        void DrawTextInRectWrapped(string text, int count, Rectangle rect, bool clipped, bool opaque);
        void DrawTextAt(string text, int count, Rectangle rect, int x, int y, bool clipped, bool opaque);
    }
}
