using System.Globalization;
using System.Resources;

namespace Devart.Data.Oracle.Design
{
	/// <summary>
	/// The design-time messages (Translator.resx), read in the current UI culture.
	/// </summary>
	internal static class Translator
	{
		private static ResourceManager resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
					resourceManager = new ResourceManager("Devart.Data.Oracle.Design.Translator", typeof(Translator).Assembly);
				return resourceManager;
			}
		}

		private static string Get(string name)
		{
			return ResourceManager.GetString(name, CultureInfo.CurrentUICulture);
		}

		internal static string Oracle_error_1 { get { return Get("Oracle_error_1"); } }
		internal static string Oracle_error_2 { get { return Get("Oracle_error_2"); } }
		internal static string Oracle_error_3 { get { return Get("Oracle_error_3"); } }
		internal static string Oracle_error_4 { get { return Get("Oracle_error_4"); } }
		internal static string Oracle_error_5 { get { return Get("Oracle_error_5"); } }
		internal static string Oracle_error_6 { get { return Get("Oracle_error_6"); } }
		internal static string Oracle_error_7 { get { return Get("Oracle_error_7"); } }
		internal static string Oracle_error_8 { get { return Get("Oracle_error_8"); } }
		internal static string Oracle_error_9 { get { return Get("Oracle_error_9"); } }
		internal static string Connection_to_Oracle_client_failed { get { return Get("Connection_to_Oracle_client_failed"); } }
	}
}
