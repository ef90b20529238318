using System.Drawing;
using VelneNo.Common;
using Xunit;

namespace Security.Tests.P015Editor
{
    // The editor paints through GdiRenderer, whose GDI calls GdiNative serves with System.Drawing.
    [Collection("GDI drawing")]
    public class GdiRendererTests
    {
        [Fact]
        public void PaintsTextAndFillsInsideTheClipOnly()
        {
            using (var bitmap = new Bitmap(120, 30))
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.Clear(Color.White);
                var renderer = new GdiRenderer();
                renderer.Font = new Font(FontFamily.GenericMonospace, 14f);
                renderer.TextColor = Color.Blue;
                using (var g = Graphics.FromImage(bitmap))
                {
                    renderer.BeginDrawing(g);
                    renderer.IntersectClip(new Rectangle(0, 0, 100, 30));
                    renderer.BackColor = Color.Red;
                    renderer.FillRect(new Rectangle(80, 0, 40, 10));
                    renderer.DrawText("SELECT", -1, 0, 8);
                    renderer.EndDrawing();
                }
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(90, 5).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(110, 5).ToArgb());
                int blue = 0;
                for (int x = 0; x < 80; x++)
                    for (int y = 10; y < 30; y++)
                    {
                        Color c = bitmap.GetPixel(x, y);
                        if (c.B > 150 && c.R < 100)
                            blue++;
                    }
                Assert.True(blue > 20, "text pixels: " + blue);
                Assert.True(renderer.MeasureText("SELECT") > renderer.MeasureText("SEL"));
            }
        }
    }
}
