using System;
using System.Drawing;
using System.Drawing.Printing;

namespace VelneNo.Editor
{
	/// <summary>
	/// What a page of the print layout reads from the layout that owns it: the editor, paper and
	/// margins, colours, the neighbouring pages, and the layout updates a page asks for.
	/// </summary>
	internal interface IPageSettings
	{
		IEditorView GetEditorView();

		AlignMode GetLayoutMode();

		Color GetBorderColor();

		Color GetShadowColor();

		bool GetShowMargins();

		bool IsTransparent(bool page);

		int GetPageCount();

		IPrintLayout GetPage(int index);

		bool GetLandscape();

		Margins GetMargins();

		PaperKind GetPaperKind();

		Size GetPaperSize();

		void UpdatePaperSize(PaperKind kind, ref Size size);

		void UpdatePage(IPrintLayout page, bool immediate);

		void RefreshPage(IPrintLayout page);

		int BeginUpdate();

		int EndUpdate();

		/// <summary>
		/// Lays out the pages from first to last; force redoes pages already laid out.
		/// </summary>
		void a(int first, int last, bool force);

		/// <summary>Dots per inch the pages are laid out in.</summary>
		Size GetResolution();
	}
}
