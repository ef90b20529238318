using System;
using Devart.Common;

namespace Devart.Data.Oracle.Design
{
	/// <summary>
	/// What the provider's licence check recorded, as the designers report it.
	/// </summary>
	internal static class SharedResources
	{
		/// <summary>
		/// The failure code of the provider's last licence check, 0 when it recorded none. The check's
		/// argument (the failed step, the assembly or application name, or the registry's refusal)
		/// is both the detail of the error and the value that the messages of codes 2, 6, 7 and 8 take.
		/// </summary>
		public static int GetLastOracleError(out string errorMessage, out string dontShowKey)
		{
			string argument;
			int code = LicenseRegistry.GetInstance().GetLastResult(out argument);
			errorMessage = argument;
			dontShowKey = argument;
			return code;
		}
	}
}
