using System;

namespace Devart.Data.Oracle.Design
{
	#region OracleLicenseDialogLauncherService
	/// <summary>
	/// Opens the License dialog.
	/// </summary>
	public class OracleLicenseDialogLauncherService
	{
		#region Public methods

		/// <summary>
		/// Opens the License dialog.
		/// </summary>
		/// <param name="applicationObject">The instance of DTE object.</param>
		public static void ActivateLicenseDialog(EnvDTE._DTE applicationObject)
		{
			OracleProviderRegistrar.Register(applicationObject);
		}

		#endregion
	}
	#endregion
}
