/*
 * FontStyle and ForeColor are read through one property and written through a separate Value
 * property.
 */
using System.Drawing;

namespace VelneNo.Editor
{
	internal interface IStyleSpec
	{
		void Apply();

		void Reset();

		void Validate();

		string FontName { get; set; }

		FontStyle FontStyle { get; }

		FontStyle FontStyleValue { set; }

		Color ForeColor { get; }

		Color ForeColorValue { set; }

		bool IsBold { get; set; }
	}
}
