using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;

namespace VelneNo.Editor
{
	/// <summary>
	/// The gutter of the editor view (GutterControl): line numbers, bookmarks, outlining marks.
	/// </summary>
	internal interface IGutter
	{
		void ResetBackColor();
		void DrawGutter(IGraphicsContext A_0, Rectangle A_1, int A_2);
		void SetShowLineNumbers(bool A_0);
		void SetPadding(int A_0);
		Pen GetBorderPen();
		Color GetBackColor();
		Color GetBorderColor();
		bool GetShowLineNumbers();
		Rectangle GetTextBounds();
		int GetStartLine();
		int GetLeftMarginWidth();
		int GetRightMarginWidth();
		Color GetSeparatorColor();
		Color GetNumberColor();
		StringAlignment GetLineNumberAlignment();
		int GetInnerLeftPadding();
		int GetInnerRightPadding();
		RenderFlags GetOptions();
		ImageList GetImages();
		int GetDefaultImageIndex();
		int GetMarkerImageIndex();
		bool IsHighlightCurrentLine();
		bool GetDrawsBackground();
		Color GetFoldLineColor();
		Color GetFoldBackgroundColor();
		int GetMarkerWidth();
		Color GetMarkerBorderColor();
		Color GetMarkerFillColor();

		Color GetHighlightColor();
		string GetLineNumberFormat();
		void ResetBorderColor();
		void SetHighlightCurrentLine(bool A_0);
		void SetStartLine(int A_0);
		void ResetShowLineNumbers();
		void SetDrawsBackground(bool A_0);
		void SetLeftMarginWidth(int A_0);
		void ResetStartLine();
		void SetRightMarginWidth(int A_0);
		void ResetLeftMarginWidth();
		void SetInnerLeftPadding(int A_0);
		void ResetRightMarginWidth();
		void SetInnerRightPadding(int A_0);
		void ResetSeparatorColor();
		void SetDefaultImageIndex(int A_0);
		void ResetNumberColor();
		void SetMarkerImageIndex(int A_0);
		void ResetLineNumberAlignment();
		void SetMarkerWidth(int A_0);
		void ResetInnerLeftPadding();
		void ResetInnerRightPadding();
		void ResetOptions();
		void ResetDefaultImageIndex();
		void ResetMarkerImageIndex();
		void DisableHighlightCurrentLine();
		void ResetHighlightColor();
		void EnableDrawsBackground();
		void ResetFoldLineColor();
		void ResetFoldBackgroundColor();
		void ResetPadding();
		void ResetMarkerWidth();
		void ResetMarkerBorderColor();
		void ResetMarkerFillColor();
		void ResetLineNumberFormat();
		int GetPadding();
		Brush GetBackBrush();

		void CopyFrom(IGutter A_0);
		void SetOptions(RenderFlags A_0);
		void SetBackColor(Color A_0);
		void SetBorderColor(Color A_0);
		void SetNumberColor(Color A_0);
		void SetHighlightColor(Color A_0);
		void SetMarkerFillColor(Color A_0);
		void SetMarkerBorderColor(Color A_0);
	}
}
