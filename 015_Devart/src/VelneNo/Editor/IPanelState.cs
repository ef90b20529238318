/*
 * Panel state with visibility and enablement queries, show and hide, depth, activation, print
 * options and four colors; three reset methods cover the foreground, the border and the print
 * options.
 */
using System.Drawing;

namespace VelneNo.Editor
{
	internal interface IPanelState
	{
		void CopyFrom(IPanelState source);

		bool IsVisible();

		bool IsEnabled();

		void Show();

		void Hide();

		void SetDepth(int depth);

		void Activate();

		PrintFlags PrintOptions { get; set; }

		Color Background { get; set; }

		Color Foreground { get; set; }

		Color Border { get; set; }

		Color Tint { get; set; }

		void ResetForeground();

		void ResetBorder();

		void ResetPrintOptions();
	}
}
