/*
 * State shared by the editor form's handlers: the edited connection manager, its connection string
 * builder, and the server-scan flag and thread.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Devart.Data.Oracle;
using Devart.SSIS.Common;
using Microsoft.SqlServer.Dts.Design;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Oracle.Design
{
	/// <summary>
	/// UI form for Devart Oracle Connection Manager
	/// </summary>
	internal partial class ConnectionManagerEditor : System.Windows.Forms.Form
	{
		#region Members

		private ConnectionManager conMgr;
		private ConnectionManagerOptions cm;
		private OracleConnectionStringBuilder builder;
		/// <summary>
		/// True while RefreshControls fills the controls, so their change handlers skip writing the
		/// values back into builder.
		/// </summary>
		private bool bLockUpdate;
		private const string STR_Scanning = "Scanning the network...";
		private bool filledServersList;
		private Thread thScannig;
		private EventHandler cbDataSourceTextChanged;
		#endregion
	}
}
