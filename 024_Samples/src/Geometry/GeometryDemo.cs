using System;
using System.Data;
using System.Windows.Forms;

namespace Samples.Geometry
{
	/// <summary>
	/// The geometry sample: ShowFigure draws an SDO_GEOMETRY value and edits it with the mouse
	/// (right click for the shapes to add).
	/// </summary>
	public class GeometryDemo : Demo
	{
		private const string descriptionShort = "This sample project demonstrates the SDO_GEOMETRY type: points, lines, rectangles, circles and polygons are drawn from its element info and ordinates.";

		private const string descriptionFull = "This sample project demonstrates the SDO_GEOMETRY type. The ShowFigure control draws a geometry from its SDO_ELEM_INFO and SDO_ORDINATES arrays; right-click it to add a point, line, rectangle, ellipse or polygon, and Clear All to start again.";

		public GeometryDemo()
			: base("Geometry", descriptionShort, descriptionFull)
		{
		}

		protected override BaseDemoControl CreateDemoControl(IDbConnection connection)
		{
			return new GeometryDemoControl();
		}
	}

	/// <summary>The demo panel that holds a ShowFigure.</summary>
	public class GeometryDemoControl : BaseDemoControl
	{
		private readonly ShowFigure showFigure;

		public GeometryDemoControl()
		{
			showFigure = new ShowFigure();
			showFigure.Dock = DockStyle.Fill;
			Controls.Add(showFigure);
		}

		public ShowFigure ShowFigure { get { return showFigure; } }
	}
}
