using System.Drawing;
using System.Drawing.Printing;

namespace VelneNo.Editor
{
	/// <summary>The saved paper of a page (PageSetupPanel): kind, size, margins, orientation.</summary>
	internal class PageSetupState
	{
		public PaperKind PaperKind;
		public Size PaperSize;
		public Margins Margins;
		public bool Landscape;

		public PageSetupState()
		{
		}

		public PageSetupState(IPrintLayout source)
		{
			PaperKind = source.get_PaperKind();
			PaperSize = source.get_PaperSize();
			Margins = source.get_Margins();
			Landscape = source.get_IsLandscape();
		}

		public void Apply(IPrintLayout target)
		{
			target.set_PaperKind(PaperKind);
			target.set_PaperSize(PaperSize);
			target.set_Margins(Margins);
			target.set_IsLandscape(Landscape);
		}
	}
}
