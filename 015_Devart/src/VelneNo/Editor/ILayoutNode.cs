/*
 * Tree-shaped layout node: children are added one at a time and reported by count and depth. It
 * runs measure, arrange, invalidate, update and layout steps, and DrawBox draws it into an
 * IGraphicsContext within bounds and offsets, with a selected flag. Its text, font, color,
 * position, visibility and enabled state are get and set pairs.
 */
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Editor
{
	internal interface ILayoutNode
	{
		void AddChild(ILayoutNode child);

		int get_ChildCount();

		int get_Depth();

		void Measure();

		void Arrange();

		void Invalidate();

		void Update();

		void Layout();

		void DrawBox(IGraphicsContext context, Rectangle bounds, int x, int y, bool selected);

		string get_Name();

		void set_Name(string value);

		string get_Title();

		void set_Title(string value);

		string get_Label();

		void set_Label(string value);

		Font get_Font();

		void set_Font(Font value);

		Color get_Color();

		void set_Color(Color value);

		Point get_Position();

		void set_Position(Point value);

		bool get_IsVisible();

		void set_IsVisible(bool value);

		bool get_IsEnabled();

		void set_IsEnabled(bool value);
	}
}
