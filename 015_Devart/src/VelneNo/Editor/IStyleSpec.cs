using System.Drawing;

namespace VelneNo.Editor
{
	/// <summary>
	/// Font and colour style that can be applied, reset and validated.
	/// </summary>
	internal interface IStyleSpec
	{
		void Apply();

		void Reset();

		void Validate();

		string get_FontName();

		void set_FontName(string value);

		FontStyle get_FontStyle();

		/// <summary>
		/// Setter names differ from the getters (FontStyleValue, ForeColorValue).
		/// </summary>
		void set_FontStyleValue(FontStyle value);

		Color get_ForeColor();

		void set_ForeColorValue(Color value);

		bool get_IsBold();

		void set_IsBold(bool value);
	}
}
