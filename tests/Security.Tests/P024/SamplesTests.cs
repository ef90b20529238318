using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Samples;
using Samples.Geometry;
using Xunit;

namespace Security.Tests.P024
{
  // The sample browser and the geometry demo under xvfb-run; neither needs a server.
  public class SamplesTests
  {
    private static void Pump()
    {
      for (int i = 0; i < 20; i++)
        Application.DoEvents();
    }

    private static int DarkPixels(Control control)
    {
      using (Bitmap bitmap = new Bitmap(control.Width, control.Height))
      {
        control.DrawToBitmap(bitmap, new Rectangle(0, 0, control.Width, control.Height));
        int count = 0;
        for (int x = 0; x < bitmap.Width; x++)
          for (int y = 0; y < bitmap.Height; y++)
            if (bitmap.GetPixel(x, y).GetBrightness() < 0.3f)
              count++;
        return count;
      }
    }

    [Fact]
    public void BrowserListsTheDemosAndShowsTheSelectedOnesControl()
    {
      using (MainForm main = new MainForm("Direct=true;Server=127.0.0.1;Port=1521;SID=orcl;User Id=scott;Password=tiger"))
      {
        main.Show();
        Pump();
        ListBox demos = main.Controls.OfType<ListBox>().Single();
        Assert.Contains("Geometry", demos.Items.Cast<Demo>().Select(d => d.Name));
        demos.SelectedIndex = demos.Items.Cast<Demo>().ToList().FindIndex(d => d is GeometryDemo);
        Pump();
        Panel panel = main.Controls.OfType<Panel>().Single();
        Assert.IsType<GeometryDemoControl>(panel.Controls[0]);
      }
    }

    [Fact]
    public void ShowFigureDrawsAGeometryAndAddsALine()
    {
      using (Form form = new Form())
      {
        GeometryDemoControl control = new GeometryDemoControl();
        control.Dock = DockStyle.Fill;
        form.ClientSize = new Size(400, 300);
        form.Controls.Add(control);
        form.Show();
        Pump();
        ShowFigure figure = control.ShowFigure;
        int axes = DarkPixels(figure);

        // A 2-D polygon geometry (GTYPE 2003) holding a point, a line and a triangle; element
        // offsets are 1-based as in SDO_ELEM_INFO.
        SdoGeometry geometry = new SdoGeometry();
        geometry.SdoGType = 2003;
        geometry.SdoElemInfo = new decimal[] { 1, 1, 1, 3, 2, 1, 7, 1003, 1 };
        geometry.SdoOrdinate = new decimal[] { 5, 5, 10, 10, 60, 40, 20, 20, 80, 20, 50, 60, 20, 20 };
        figure.Figure = geometry;
        figure.Refresh();
        Pump();
        Assert.True(DarkPixels(figure) > axes + 100);
        // Read back, the offsets are 1-based again.
        Assert.Equal(new decimal[] { 1, 1, 1, 3, 2, 1, 7, 1003, 1 }, figure.Figure.SdoElemInfo);

        // Add Line from the context menu, then two left clicks give its ends.
        figure.ContextMenu.MenuItems[1].PerformClick();
        MethodInfo mouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
        mouseDown.Invoke(figure, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 100, 200, 0) });
        mouseDown.Invoke(figure, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 300, 100, 0) });
        Assert.True(figure.Modified);
        SdoGeometry edited = figure.Figure;
        Assert.Equal(new decimal[] { 1, 1, 1, 3, 2, 1, 7, 1003, 1, 15, 2, 1 }, edited.SdoElemInfo);
        Assert.Equal(18, edited.SdoOrdinate.Length);

        // Cleared, then a point and a line, each chosen from the menu a right click brings back:
        // the two kinds make a collection (GTYPE 2004).
        mouseDown.Invoke(figure, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 100, 200, 0) });
        figure.ContextMenu.MenuItems[7].PerformClick();
        figure.ContextMenu.MenuItems[0].PerformClick();
        mouseDown.Invoke(figure, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 100, 200, 0) });
        mouseDown.Invoke(figure, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 100, 200, 0) });
        figure.ContextMenu.MenuItems[1].PerformClick();
        mouseDown.Invoke(figure, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 100, 200, 0) });
        mouseDown.Invoke(figure, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 300, 100, 0) });
        Assert.Equal(new decimal[] { 1, 1, 1, 3, 2, 1 }, figure.Figure.SdoElemInfo);
        Assert.Equal(2004m, figure.Figure.SdoGType);
      }
    }

    [Fact]
    public void ShowFigureDrawsAMultiPolygonAndGivesACompoundPolygonBackAsSet()
    {
      using (Form form = new Form())
      {
        GeometryDemoControl control = new GeometryDemoControl();
        control.Dock = DockStyle.Fill;
        form.ClientSize = new Size(400, 300);
        form.Controls.Add(control);
        form.Show();
        Pump();
        ShowFigure figure = control.ShowFigure;
        int axes = DarkPixels(figure);

        // A multi-polygon (GTYPE 2007) of two triangles is drawn like a polygon's rings.
        SdoGeometry triangles = new SdoGeometry();
        triangles.SdoGType = 2007;
        triangles.SdoElemInfo = new decimal[] { 1, 1003, 1, 9, 1003, 1 };
        triangles.SdoOrdinate = new decimal[] { 1, 1, 4, 1, 2, 4, 1, 1, 6, 6, 9, 6, 7, 9, 6, 6 };
        figure.Figure = triangles;
        Assert.True(DarkPixels(figure) > axes + 100);

        // A point, then a compound polygon (header 1005) of a line and an arc: read back, its
        // pieces are line and arc elements (etype 2) again.
        SdoGeometry compound = new SdoGeometry();
        compound.SdoGType = 2003;
        compound.SdoElemInfo = new decimal[] { 1, 1, 1, 3, 1005, 2, 3, 2, 1, 5, 2, 2 };
        compound.SdoOrdinate = new decimal[] { 1, 1, 2, 2, 8, 2, 10, 6, 2, 2 };
        figure.Figure = compound;
        Assert.True(DarkPixels(figure) > axes);
        Assert.Equal(new decimal[] { 1, 1, 1, 3, 1005, 2, 3, 2, 1, 5, 2, 2 }, figure.Figure.SdoElemInfo);
      }
    }
  }
}
