using System.Globalization;

namespace VelneNo.Common
{
	/// <summary>
	/// Loads the editor's localized texts for the current UI culture once per process; the
	/// editor and the syntax components call it when they are created.
	/// </summary>
	internal static class ThemeLoader
	{
		private static bool loaded;

		public static void Initialize()
		{
			if (!loaded)
			{
				loaded = true;
				LocalizedStrings.ApplyCulture(CultureInfo.CurrentUICulture);
			}
		}
	}
}
