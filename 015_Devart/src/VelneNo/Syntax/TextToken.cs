/*
 * A single-row ISyntaxRange that keeps a text, a tooltip and a start/end extent. The constructor
 * and the Location setter place the end on the start row, a number of columns further equal to the
 * text length. Moving a token therefore discards any end that was set through Bounds or Extent.
 */
namespace VelneNo.Syntax
{
using VelneNo.Common;
using System.Drawing;
internal class TextToken : ISyntaxRange
{
    private string text = string.Empty;
    private string tooltip = string.Empty;
    private VelneNo.Common.Extent bounds = new Segment(0, 0, 0, 0);

    public TextToken()
    {
    }

    public TextToken(Point A_0, string A_1, string A_2)
    {
        this.text = A_1;
        this.tooltip = A_2;
        this.bounds.a(A_0);
        this.bounds.b(new Point(A_0.X + A_1.Length, A_0.Y));
    }

    public override string ToString()
    {
        // An empty text falls back to object.ToString(), which gives the type name.
        if (!(this.text != string.Empty))
        {
            return base.ToString();
        }
        return this.text;
    }

    public string Text
    {
        get
        {
            return this.text;
        }
        // Does not adjust the end; the end follows the new length only on the next Location
        // assignment.
        set
        {
            this.text = value;
        }
    }

    public string Tooltip
    {
        get
        {
            return this.tooltip;
        }
        set
        {
            this.tooltip = value;
        }
    }

    public VelneNo.Common.Extent Bounds
    {
        get
        {
            return this.bounds;
        }
        set
        {
            this.bounds = value;
        }
    }

    public Point Location
    {
        get
        {
            return this.bounds.a();
        }
        set
        {
            this.bounds.a(value);
            this.bounds.b(new Point(value.X + this.text.Length, value.Y));
        }
    }

    /// <summary>
    /// Width and height are end minus start, and setting Extent moves only the end. Example: start
    /// (4, 2) with Size(3, 1) gives end (7, 3).
    /// </summary>
    public Size Extent
    {
        get
        {
            Point point = this.bounds.b();
            return new Size(point.X - this.bounds.a().X, this.bounds.b().Y - this.bounds.a().Y);
        }
        set
        {
            this.bounds.b(new Point(this.bounds.a().X + value.Width, this.bounds.a().Y + value.Height));
        }
    }
}
}
