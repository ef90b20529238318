/*
 * Print layout contract for printing, preview, page count and current page, paper size and kind,
 * margins, orientation, copies and first page. Header and footer are IPrintLayout instances
 * themselves, while preview and content are ILayoutNode trees. SetPrinter attaches an
 * IGraphicsContext, and the origin, printable area, bounds and scale describe the page geometry.
 */
using System.Drawing;
using System.Drawing.Printing;
using VelneNo.Common;

namespace VelneNo.Editor
{
	internal interface IPrintLayout
	{
		void CopyFrom(IPrintLayout source);

		void Print();

		void PrintPreview();

		int get_PageCount();

		int get_CurrentPage();

		void SetPrinter(IGraphicsContext context);

		Rectangle GetPageBounds(bool withMargins);

		void set_PaperSize(Size value);

		/// <summary>
		/// Margins and PaperKind are the System.Drawing.Printing types.
		/// </summary>
		void set_Margins(Margins value);

		void set_PaperKind(PaperKind value);

		bool get_IsLandscape();

		void set_IsLandscape(bool value);

		int get_Copies();

		void set_Copies(int value);

		int get_FirstPage();

		void set_FirstPage(int value);

		bool get_IsColor();

		bool get_IsCollated();

		IPrintLayout get_Header();

		IPrintLayout get_Footer();

		ILayoutNode get_Preview();

		void set_Preview(ILayoutNode value);

		ILayoutNode get_Content();

		void set_Content(ILayoutNode value);

		Point get_Origin();

		Rectangle get_PrintableArea();

		Rectangle get_Bounds();

		int get_Scale();

		void set_ShowMargins(bool value);

		void set_ShowHeaders(bool value);

		Size get_PaperSize();

		Margins get_Margins();

		PaperKind get_PaperKind();

		int GetPageIndex();

		int GetPageOffset();

		bool GetBottomHandleVisible();
	}
}
