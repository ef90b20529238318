using System.Drawing;

namespace VelneNo.Editor
{
	/// <summary>
	/// Panel visibility, depth and colours; colours are write-only except Tint.
	/// </summary>
	internal interface IPanelState
	{
		/// <summary>
		/// Copies state from another panel of the same contract.
		/// </summary>
		void CopyFrom(IPanelState source);

		bool IsVisible();

		bool IsEnabled();

		void Show();

		void Hide();

		void SetDepth(int depth);

		void Activate();

		void set_PrintOptions(PrintFlags value);

		void set_Background(Color value);

		void set_Foreground(Color value);

		void set_Border(Color value);

		Color get_Tint();

		void set_Tint(Color value);
	}
}
